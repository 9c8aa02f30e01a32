/*
 * Represents a loop step in the script tree. It wraps a LoopModel whose Count sets how many times
 * the step repeats, with zero meaning forever. Changes to Count go through this view model, so
 * bound views refresh and the script is marked dirty. LoadFromXml reads the optional count
 * attribute and then hands each child node to LoadChildNode. SaveToXml opens a Loop element,
 * writes count only when it is nonzero, and follows it with a marker comment.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;

#endregion

namespace PC_Config_Software.Scripts.ViewModel
{
    public class LoopViewModel : TreeViewItemViewModel
    {
        #region Constants and Fields

        public const string XmlNodeName = "Loop";

        /// <summary>
        /// Backing model, created in the constructor and replaced with a fresh copy on the clone
        /// made by DeepCopy.
        /// </summary>
        private LoopModel dataModel;

        #endregion

        #region Constructors and Destructors

        public LoopViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Loop;
            DataModel = new LoopModel();
        }

        #endregion

        #region Properties

        public LoopModel DataModel
        {
            get { return dataModel; }
            // Assigning a new model raises no property change, so bindings to Count or Description
            // are not refreshed by this setter.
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
            // Derived from Count, which is why the Count setter also raises a change for
            // Description; for example Count 0 gives Loop Forever and Count 3 gives Loop 3 Times.
            get { return Count == 0 ? "Loop Forever" : "Loop " + Count + " Times"; }
        }

        public uint Count
        {
            get { return DataModel.Count; }
            set
            {
                if (value != DataModel.Count)
                {
                    DataModel.Count = value;
                    OnPropertyChanged("Count");
                    OnPropertyChanged("Description");
                    // Any real change to Count also flags the script as having unsaved edits.
                    OnPropertyChanged(ScriptDataIsDirtyEvent);
                }
            }
        }

        #endregion

        #region Instance Methods

        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone leaves the copy sharing the original's Children collection and
            // model, so both are replaced before the copy is used.
            var newVm = (LoopViewModel)MemberwiseClone();
            newVm.Children = new ObservableCollection<TreeViewItemViewModel>();
            newVm.DataModel = (LoopModel)DataModel.DeepCopy();

            foreach (var child in Children)
            {
                var item = child.DeepCopy();
                // Each copied child is reparented to the copy so it does not point back into the
                // original tree.
                item.Parent = newVm;
                newVm.Children.Add(item);
            }
            return newVm;
        }

        public override bool IsValid()
        {
            return true;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            var attributeInError = string.Empty;
            var attributeInErrorValue = string.Empty;
            try
            {
                // A missing count attribute leaves Count at whatever the model already holds.
                if (xmlNode.Attributes["count"] != null)
                {
                    attributeInError = "count";
                    attributeInErrorValue = xmlNode.Attributes["count"].Value;
                    // Convert.ToUInt32 throws on text such as -1 or abc; the catch below reports
                    // the attribute name and raw text and returns false, and the child nodes are
                    // then never loaded.
                    Count = Convert.ToUInt32(xmlNode.Attributes["count"].Value);
                }

                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        LoadChildNode(childNode);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error loading a script count from the project file.  The value for " + attributeInError + " which is set to " + attributeInErrorValue + " is invalid.", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, e);
                return false;
            }
            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);

            // Only write the count attribute if it's not zero
            if (Count != 0)
            {
                // Leaving the attribute out is how zero is stored, and LoadFromXml reads its
                // absence back without touching Count.
                writer.WriteAttributeString("count", Count.ToString());
            }
            writer.WriteComment("!@#$%&*()_DO NOT DELETE");
        }

        #endregion
    }
}
