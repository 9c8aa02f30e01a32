/*
 * Pairs a sequence element with a header that holds its Name. The constructor always creates a
 * header. DeepCopy clones the sequence, then replaces the shared header reference with the
 * header's own DeepCopy, which in turn copies Name.
 */
using System;

namespace PC_Config_Software.Sequence.Model
{
    public class SequenceModel : SubTaskModel
    {
        private SequenceHeaderModel sequenceHeader;

        public SequenceModel()
            : base()
        {
            this.sequenceHeader = new SequenceHeaderModel();
        }

        public SequenceHeaderModel Header
        {
            get { return this.sequenceHeader; }
            set { this.sequenceHeader = value; }
        }

        public override SubTaskModel DeepCopy()
        {
            var retval = (SequenceModel)this.MemberwiseClone();

            // The Header setter accepts null, and a null header makes this line throw
            // NullReferenceException, so a header must be assigned before copying.
            retval.Header = (SequenceHeaderModel) this.Header.DeepCopy();

            return retval;
        }

    }

    public class SequenceHeaderModel : SubTaskModel
    {
        public SequenceHeaderModel()
            : base()
        {
        }

        public String Name
        {
            get;
            set;
        }

        public override SubTaskModel DeepCopy()
        {
            var retval = (SequenceHeaderModel)this.MemberwiseClone();

            // Name - string - need to manually copy this as string are always copied by reference.
            if (retval.Name != null)
            {
                retval.Name = String.Copy(this.Name);
            }
            return retval;
        }
    }
}
