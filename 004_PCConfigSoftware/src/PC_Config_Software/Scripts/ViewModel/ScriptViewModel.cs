/*
 * Presents one script as a tree node backed by a ScriptModel whose id, name and startup setting
 * pass straight through. Each setter updates the model and raises change notifications for the
 * derived Description and IDAndName text plus ScriptDataIsDirtyEvent. Loading reads the id, start
 * and name attributes in that order, hands each child node to LoadChildNode and then makes sure
 * the last child is an end step; saving opens a Script element with the same three attributes.
 * DeepCopy clones the node with its own model and re-parented child copies.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;
using Core;

namespace PC_Config_Software.Scripts.ViewModel
{
    public class ScriptViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "Script";

        /// <summary>
        /// This is the Data Model for the script.
        /// </summary>
        private ScriptModel dataModel;

        /// <summary>
        /// Initializes a new instance of the ScriptViewModel class.
        /// </summary>
        public ScriptViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Script;
            // HasName is set up front so Description shows the name, or its fallback, from the
            // start. The Start setter marks HasStart only when the value differs from the model's
            // current one, so the next assignment may leave it unset.
            DataModel = new ScriptModel { HasName = true };
            Start = ScriptModel.StartUp.no;
        }

        /// <summary>
        /// Gets or sets the data model for this view model.
        /// </summary>
        public ScriptModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value != dataModel)
                {
                    dataModel = value;
                }
            }
        }

        public string Description
        {
            get
            {
                // Starting from null means a script with none of the three flags returns null
                // rather than an empty string. Concatenation treats the null as empty, so with
                // HasID and HasName set, ID 3 and no name the result is "ID: 3 Script 3 ",
                // trailing space included.
                string result = null;

                if (DataModel.HasID)
                {
                    result += "ID: " + ID + " ";
                }

                if (DataModel.HasName)
                {
                    result += Name + " ";
                }

                if (DataModel.HasStart)
                {
                    result += "Run on Startup: " + Start.GetDescription() + " ";
                }

                return result;
            }
        }

        public string Name
        {
            get
            {
                // An empty name falls back to the id, so ID 7 shows as "Script 7"; SaveToXml
                // writes this getter, so the fallback text is what gets saved.
                if (string.IsNullOrEmpty(DataModel.Name))
                {
                    return "Script " + ID;
                }

                return DataModel.Name;
            }

            set
            {
                DataModel.Name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("Description");
                OnPropertyChanged("IDAndName");
                OnPropertyChanged(ScriptDataIsDirtyEvent);
            }
        }

        public uint ID
        {
            get
            {
                return DataModel.ID;
            }

            set
            {
                DataModel.ID = value;
                DataModel.HasID = true;
                OnPropertyChanged("ID");
                OnPropertyChanged("Description");
                OnPropertyChanged("IDAndName");
                OnPropertyChanged(ScriptDataIsDirtyEvent);
            }
        }

        public string IDAndName
        {
            get
            {
                return ID + " - " + Name;
            }
        }

        public ScriptModel.StartUp Start
        {
            get
            {
                return DataModel.Start;
            }

            set
            {
                if (value != DataModel.Start)
                {
                    DataModel.Start = value;
                    DataModel.HasStart = true;
                    OnPropertyChanged("Start");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(ScriptDataIsDirtyEvent);
                }
            }
        }

        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone shares every reference with the original, so Children is replaced
            // before copies are added; adding to the shared collection would change the original's
            // children. Parent still points at the original's parent.
            ScriptViewModel copy = (ScriptViewModel)MemberwiseClone();
            copy.Children = new ObservableCollection<TreeViewItemViewModel>();

            copy.DataModel = (ScriptModel)DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel copyChild = child.DeepCopy();
                copyChild.Parent = copy;
                copy.Children.Add(copyChild);
            }

            return copy;
        }

        public override bool IsValid()
        {
            return true;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            string attribute = string.Empty;
            string badAttributeValue = string.Empty;

            try
            {
                // attribute and badAttributeValue are updated before each conversion so the catch
                // can name the value that failed. Each setter raises its change and dirty
                // notifications while loading, and values set before a failure stay set.
                if (xmlNode.Attributes["id"] != null)
                {
                    attribute = "id";
                    badAttributeValue = xmlNode.Attributes["id"].Value;
                    // Convert.ToUInt32 throws for text such as "-1" or "abc", which ends the load
                    // through the catch with a false result.
                    ID = Convert.ToUInt32(xmlNode.Attributes["id"].Value);
                }

                if (xmlNode.Attributes["start"] != null)
                {
                    attribute = "start";
                    badAttributeValue = xmlNode.Attributes["start"].Value;
                    Start =
                        (ScriptModel.StartUp)Enum.Parse(typeof(ScriptModel.StartUp), xmlNode.Attributes["start"].Value, true);
                }

                if (xmlNode.Attributes["name"] != null)
                {
                    attribute = "name";
                    badAttributeValue = xmlNode.Attributes["name"].Value;
                    Name = xmlNode.Attributes["name"].Value;
                }

                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        LoadChildNode(childNode);
                    }
                }

                // Fixup : Add a End node if we don't have one.
                var childCount = Children.Count;
                // Only the last child is checked: a script whose children end in anything other
                // than an end step, or that has no children at all, gets a new OnEndViewModel
                // appended, so an empty Script element loads with one child.
                if (childCount > 0)
                {
                    if (Children[childCount - 1].DataType != TaskItemType.OnEnd)
                    {
                        var endNode = new OnEndViewModel(this);
                        Children.Add(endNode);
                    }
                }
                else
                {
                    var endNode = new OnEndViewModel(this);
                    Children.Add(endNode);
                }
            }
            catch (Exception ex)
            {
                PC_Config_Software.Utility.ErrorHandler.ErrorMessage(
                    "Error loading a script task from the project file.  The value for "
                    + attribute + " which is set to " + badAttributeValue + " is invalid.",
                    ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex,
                    System.Diagnostics.TraceEventType.Error);
                return false;
            }

            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // The element is opened but not closed here, so children and the end tag are written
            // after this returns.
            writer.WriteStartElement(XmlNodeName);

            writer.WriteAttributeString("id", ID.ToString());
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("start", Start.ToString());
        }
    }
}
