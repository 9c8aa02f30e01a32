/*
 * Represents the false branch of a condition in a script's step tree, holding a FalseModel and its
 * own child steps. Loading passes each child XML node to LoadChildNode. Any exception during that
 * loop is reported through ErrorHandler as a file error, and the load then returns false. DeepCopy
 * gives the copy its own children collection and data model and points each copied child at it.
 * Saving opens an element named False and writes a fixed comment into it.
 */
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;
using System;
using System.Reflection;
using System.Xml;

namespace PC_Config_Software.Scripts.ViewModel
{
    public class FalseViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "False";

        #region Private Member Variables
        FalseModel dataModel;

        #endregion

        #region Constructor
        public FalseViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.ConditionFalse;
            DataModel = new FalseModel();
        }
        #endregion

        #region Properties

        public FalseModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value == dataModel)
                    return;

                this.dataModel = value;
            }
        }

        /// <summary>
        /// Static, so it returns the same text for every instance, the XML node name "False".
        /// </summary>
        public static string Description
        {
            get
            {
                return XmlNodeName;
            }
        }
        #endregion

        public override TreeViewItemViewModel DeepCopy()
        {
            FalseViewModel newItem = (FalseViewModel)this.MemberwiseClone();
            newItem.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            newItem.DataModel = (FalseModel)this.DataModel.DeepCopy();
            foreach (var child in this.Children)
            {
                var childCopy = child.DeepCopy();
                // Each copied child must point at the new item so that parent walks, such as the
                // loop search in ExitViewModel, follow the copied tree rather than the original
                // one.
                childCopy.Parent = newItem;
                newItem.Children.Add(childCopy);
            }

            return newItem;
        }

        public override bool IsValid()
        {
            return true;
        }
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            string attribName = string.Empty;

            try
            {
                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode child in xmlNode.ChildNodes)
                    {
                        LoadChildNode(child);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading a script false step from the project file.  The attribute " + attribName + " encountered an unexpected type", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return false;
            }


            return true;
        }
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteComment("!@#$%&*()_DO NOT DELETE");
        }
    }
}
