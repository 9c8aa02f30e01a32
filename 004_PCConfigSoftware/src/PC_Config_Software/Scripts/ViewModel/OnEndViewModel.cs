/*
 * Represents the On End block of a script, a container step with no settings of its own: its
 * content is its children. LoadFromXml passes each child node to LoadChildNode and reports a file
 * error and returns false if any of them throws. SaveToXml opens an OnEnd element and writes a
 * marker comment after it, with no attributes.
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
    public class OnEndViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "OnEnd";

        #region Constants and Fields

        /// <summary>
        /// Created in the constructor; DeepCopy gives the copy its own instance.
        /// </summary>
        private OnEndModel dataModel;

        #endregion

        #region Constructors and Destructors

        public OnEndViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.OnEnd;
            DataModel = new OnEndModel();
        }

        #endregion

        #region Properties

        public OnEndModel DataModel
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

        /// <summary>
        /// Fixed text, static because nothing about this step varies between instances.
        /// </summary>
        public static string Description
        {
            get { return "On End"; }
        }

        #endregion

        #region Instance Methods

        public override TreeViewItemViewModel DeepCopy()
        {
            var newVm = (OnEndViewModel)MemberwiseClone();
            // Replaced because MemberwiseClone would leave the copy sharing the original's child
            // list.
            newVm.Children = new ObservableCollection<TreeViewItemViewModel>();
            newVm.DataModel = (OnEndModel)DataModel.DeepCopy();

            foreach (var child in Children)
            {
                var item = child.DeepCopy();
                // Reparenting keeps each copied child pointing at the new OnEnd rather than the
                // original.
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
            try
            {
                // An empty OnEnd element has no child nodes and loads successfully with no
                // children.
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
                // An exception from any child load ends the loop, so children after the failing
                // node are not loaded and the method returns false.
                ErrorHandler.ErrorMessage("Error loading a script OnEnd step from the project file.  The attribute " + attributeInError + " encountered an unexpected type", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, e);
                return false;
            }
            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // Unlike Loop, no attributes follow the start element.
            writer.WriteStartElement(XmlNodeName);
            
            writer.WriteComment("!@#$%&*()_DO NOT DELETE");
        }

        #endregion
    }
}
