using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// Base for update-tree nodes. A node that lazy-loads holds one shared placeholder child until
    /// it is first expanded.
    /// </summary>
    public abstract class TreeViewItemViewModel : ViewModelBase
    {
        /// <summary>
        /// A single instance is shared by every node; HasDummyChild identifies it by reference.
        /// </summary>
        private static readonly DummyChildLeaf DummyChild = new DummyChildLeaf();

        public enum TaskItemType
        {
            NotSet, Task, Sequence, Condition, ConditionTrue, ConditionFalse, Loop, Exit, Node, OnEnd, Signal, Step, Add, Comment, NewStep, Script, Wait, Set, Get, Controller
        }

        /// <summary>Raised (as a property name) when an edit makes the scripts need saving.</summary>
        public const string ScriptDataIsDirtyEvent = "EVENT_SCRIPT_DATA_IS_DIRTY";
        public const string SequenceDataIsDirtyEvent = "EVENT_SEQUENCE_DATA_IS_DIRTY";

        private TaskItemType udpateType;
        public TaskItemType DataType
        {
            get => udpateType;
            set
            {
                if (udpateType != value)
                {
                    udpateType = value;
                    RaisePropertyChanged(nameof(DataType));
                }
            }
        }

        private ObservableCollection<TreeViewItemViewModel> children = new ObservableCollection<TreeViewItemViewModel>();
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get => children;
            set
            {
                // HasDummyChild and IsLastStep read Children, so they are raised when the
                // collection is replaced. Adding or removing items raises neither.
                if (!Equals(children, value))
                {
                    children = value;
                    RaisePropertyChanged(nameof(HasDummyChild));
                    RaisePropertyChanged(nameof(IsLastStep));
                    RaisePropertyChanged(nameof(Children));
                }
            }
        }

        public bool HasDummyChild => Children.Count > 0 && Children[0] == DummyChild;

        public static readonly bool LazyLoadActive = false;

        /// <summary>
        /// Assigned through the property so IsLastStep and Parent notifications fire.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            Parent = parent;
            if (lazyLoadChildren)
            {
                Children.Add(DummyChild);
            }
        }

        protected TreeViewItemViewModel()
        {
        }

        private bool isExpanded;
        // MVVM: When the user clicks on the header "+" then "-" expander, MVVM Light needs the expanded state to change.
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));

                    // Expand all the way up to the root.
                    if (isExpanded && Parent != null)
                    {
                        // Each parent repeats this on its own parent, so expansion climbs to the
                        // root. It stops at the first ancestor that is already expanded.
                        Parent.IsExpanded = true;
                    }

                    // Lazy load the child items, if necessary.
                    if (HasDummyChild)
                    {
                        // The placeholder is removed before LoadChildren so the subclass fills an
                        // empty list. Loading happens only once, because collapsing does not
                        // restore the placeholder.
                        Children.Remove(DummyChild);
                        LoadChildren();
                    }
                }
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsLastStep
        {
            get
            {
                // With three siblings, the node at index 2 gives np = 2, so it is last; index 0 is
                // not. A node without a parent makes np null and always counts as last.
                var index = Parent?.Children.IndexOf(this);
                var np = Parent?.Children.Count - 1;
                return (!(index < np) || np == null);
            }
        }

        TreeViewItemViewModel parent;
        // View the parent form this item to check if we are at the bottom of the tree.
        public TreeViewItemViewModel Parent
        {
            get => parent;
            set
            {
                if (!Equals(parent, value))
                {
                    parent = value;
                    // IsLastStep depends on the parent's children, so it is refreshed when the
                    // parent changes.
                    RaisePropertyChanged(nameof(IsLastStep));
                    RaisePropertyChanged(nameof(Parent));
                }
            }
        }

        /// <summary>
        /// Invoked when the child items need to be loaded on demand.
        /// Subclasses can override this to populate the Children collection.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }

        /// <summary>
        /// Implementations must give the copy its own Children, re-parented to the copy.
        /// </summary>
        public abstract TreeViewItemViewModel DeepCopy();

        /// <summary>The script controller this node belongs to: the nearest of itself and its ancestors that is one.</summary>
        public ScriptControllerViewModel Controller
        {
            get
            {
                for (var node = this; node != null; node = node.Parent)
                    if (node is ScriptControllerViewModel controller) return controller;
                return null;
            }
        }

        protected void OnPropertyChanged(string propertyName) => RaisePropertyChanged(propertyName);

        /// <summary>False when the node's settings are incomplete or contradictory.</summary>
        public virtual bool IsValid() => true;

        public virtual bool LoadFromXml(XmlNode xmlNode) => true;

        public virtual void SaveToXml(XmlWriter writer)
        {
        }

        /// <summary>The steps a script file holds, by their XML element name, each made under its parent.</summary>
        private static readonly Dictionary<string, Func<TreeViewItemViewModel, TreeViewItemViewModel>> ChildTypes = new Dictionary<string, Func<TreeViewItemViewModel, TreeViewItemViewModel>>
        {
            [ScriptViewModel.XmlNodeName] = parent => new ScriptViewModel(parent),
            [CommentViewModel.XmlNodeName] = parent => new CommentViewModel(parent),
            [ConditionViewModel.XmlNodeName] = parent => new ConditionViewModel(parent),
            [TrueViewModel.XmlNodeName] = parent => new TrueViewModel(parent),
            [FalseViewModel.XmlNodeName] = parent => new FalseViewModel(parent),
            [SetViewModel.XmlNodeName] = parent => new SetViewModel(parent),
            [GetViewModel.XmlNodeName] = parent => new GetViewModel(parent),
            [WaitViewModel.XmlNodeName] = parent => new WaitViewModel(parent),
            [LoopViewModel.XmlNodeName] = parent => new LoopViewModel(parent),
            [ExitViewModel.XmlNodeName] = parent => new ExitViewModel(parent),
            [OnEndViewModel.XmlNodeName] = parent => new OnEndViewModel(parent),
        };

        /// <summary>A new step of the kind saved under this element name (a TaskItemType of the same name).</summary>
        protected static TreeViewItemViewModel CreateChild(string name, TreeViewItemViewModel parent) => ChildTypes[name](parent);

        /// <summary>Reads a child node of the XML element into a new child of this node; false when its kind is unknown or fails to load.</summary>
        protected bool LoadChildNode(XmlNode xmlNode)
        {
            // A comment step is saved as an XML comment; the marker comment that keeps a step's
            // element from being empty is no step.
            var name = xmlNode.NodeType != XmlNodeType.Comment ? xmlNode.Name
                : xmlNode.Value == "!@#$%&*()_DO NOT DELETE" ? null : CommentViewModel.XmlNodeName;
            if (name == null) return true;
            if (!ChildTypes.TryGetValue(name, out var create)) return false;
            var child = create(this);
            var loaded = child.LoadFromXml(xmlNode);
            Children.Add(child);
            return loaded;
        }
    }
    public class DummyChildLeaf : TreeViewItemViewModel
    {
        public DummyChildLeaf()
        {
        }
        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone shares the Children reference with the original, so the clone gets a
            // new collection of copied, re-parented children. The clone's own Parent still points
            // at the original's parent.
            var clone = (DummyChildLeaf)MemberwiseClone();
            clone.Children = new ObservableCollection<TreeViewItemViewModel>();
            foreach (var item in Children)
            {
                var c = item.DeepCopy();
                c.Parent = clone;
                clone.Children.Add(c);
            }
            return clone;
        }
    }
}
