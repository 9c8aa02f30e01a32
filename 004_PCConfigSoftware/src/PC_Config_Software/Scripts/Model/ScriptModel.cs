/*
 * Sub-task model for a script, with an ID, a startup choice and a name, each paired with a Has
 * flag.
 */
using System;
using System.ComponentModel;

namespace PC_Config_Software.Scripts.Model
{
    public class ScriptModel : SubTaskModel
    {
        /// <summary>
        /// The numbers are explicit, so yes is 0 and therefore the enum's default.
        /// </summary>
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum StartUp : int
        {
            [Description("Yes")]
            yes = 0,
            [Description("No")]
            no = 1,
        };

        internal UInt32 ID { get; set; }
        internal StartUp Start { get; set; }   
        internal string Name { get; set; }

        /// <summary>
        /// All three flags start false in the constructor, and nothing in this class sets them to
        /// true.
        /// </summary>
        internal bool HasID { get; set; }
        internal bool HasStart { get; set; }
        internal bool HasName { get; set; }

        public ScriptModel()
        {
            this.HasID = false;
            this.HasName = false;
            this.HasStart = false;
        }

        /// <summary>
        /// MemberwiseClone copies the numeric, enum and flag values; Name then gets its own string
        /// through String.Copy, but only when it is not null.
        /// </summary>
        public override SubTaskModel DeepCopy()
        {
            ScriptModel other = (ScriptModel)this.MemberwiseClone();
            if (other.Name != null)
                other.Name = String.Copy(this.Name);

            return other;
        }
    }
}
