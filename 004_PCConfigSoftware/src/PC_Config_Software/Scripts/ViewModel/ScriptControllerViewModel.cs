using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// The scripts of one controller (by network and controller id): the root of its script tree,
    /// whose children are ScriptViewModels, and the names of its variables.
    /// </summary>
    public class ScriptControllerViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "ScriptController";

        private readonly ScriptsViewModel owner;

        public ScriptControllerViewModel(ScriptsViewModel owner, byte networkId, byte controllerId)
            : base(null, false)
        {
            this.owner = owner;
            NetworkId = networkId;
            ControllerId = controllerId;
            DataType = TaskItemType.Controller;
        }

        public ScriptsViewModel Owner => owner;

        /// <summary>The controller's ids, which follow its renumbering (HardwareNodeCollection.UpdateAllNetworkIds, UpdateAllControllerIds).</summary>
        public byte NetworkId { get; set; }
        public byte ControllerId { get; set; }

        public string HotelNumber => $"{NetworkId}.{ControllerId}";

        /// <summary>The controller's name and hotel number; the hotel number alone when the hardware has no such controller.</summary>
        public string NameAndHotel => owner.Frescos.FirstOrDefault(f => f.NetworkId == NetworkId && f.ControllerId == ControllerId)?.NameAndHotel ?? HotelNumber;

        /// <summary>Variable names by number: variable 1 is the first.</summary>
        public ObservableCollection<string> VariableNames { get; private set; } = new ObservableCollection<string>();

        public ScriptViewModel GetScript(uint scriptId) => Children.OfType<ScriptViewModel>().FirstOrDefault(s => s.ID == scriptId);

        #region Editing the tree

        private TreeViewItemViewModel selectedItem;
        private TreeViewItemViewModel clipboard;

        /// <summary>
        /// The node the editor shows. Leaving a step that fails IsValid deletes it (the tree view
        /// has asked first); selecting a "click to add" node puts a new step in its place.
        /// </summary>
        public TreeViewItemViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem == value) return;
                var left = selectedItem;
                selectedItem = value;
                if (left != null && left.Parent != null && left.Parent.Children.Contains(left) && !left.IsValid())
                {
                    ScriptsModule.DeleteScriptNode(left);
                    OnPropertyChanged(ScriptDataIsDirtyEvent);
                }
                if (value is AddViewModel add)
                {
                    var step = new NewStepViewModel(add.Parent);
                    add.Parent.Children.Insert(add.Parent.Children.IndexOf(add), step);
                    selectedItem = step;
                    step.IsSelected = true;
                }
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>Script, Loop, True and False hold steps in a list; a Condition holds only its True and False.</summary>
        private static bool HoldsSteps(TreeViewItemViewModel node) => node != null &&
            (node.DataType == TaskItemType.Script || node.DataType == TaskItemType.Loop ||
             node.DataType == TaskItemType.ConditionTrue || node.DataType == TaskItemType.ConditionFalse);

        /// <summary>A script or a step the user wrote, which can be deleted, moved, cut and copied.</summary>
        private static bool IsMovable(TreeViewItemViewModel node) => node != null && node.Parent != null &&
            (node.DataType == TaskItemType.Script || HoldsSteps(node.Parent) &&
             node.DataType != TaskItemType.OnEnd && node.DataType != TaskItemType.Add && node.DataType != TaskItemType.NewStep);

        public bool CanCut() => IsMovable(SelectedItem);

        public bool CanCopy() => CanCut();

        public bool CanDelete() => IsMovable(SelectedItem) || SelectedItem?.DataType == TaskItemType.NewStep;

        /// <summary>A script goes before another script; a step goes before a step or at the top of a list of steps.</summary>
        public bool CanPaste(TreeViewItemViewModel source, TreeViewItemViewModel target)
        {
            if (source == null || target == null || target.Controller != this) return false;
            if (source.DataType == TaskItemType.Script) return target.DataType == TaskItemType.Script;
            return source.DataType != TaskItemType.Controller && (HoldsSteps(target) || HoldsSteps(target.Parent));
        }

        public bool CanPaste() => CanPaste(clipboard, SelectedItem);

        /// <summary>Takes the item out of the tree and keeps it for PasteItem; a list left without its "click to add" node gets it back.</summary>
        public void CutItem(TreeViewItemViewModel item)
        {
            if (selectedItem == item) selectedItem = null;
            ScriptsModule.DeleteScriptNode(item);
            AddPlaceholders(item.Parent);
            clipboard = item;
            OnPropertyChanged(ScriptDataIsDirtyEvent);
        }

        public void CopyItem(TreeViewItemViewModel item) => clipboard = item.DeepCopy();

        /// <summary>Puts a copy of the kept item before the target, or at the top of the target's steps.</summary>
        public void PasteItem(TreeViewItemViewModel target)
        {
            if (!CanPaste(clipboard, target)) return;
            var item = clipboard.DeepCopy();
            if (item is ScriptViewModel script && GetScript(script.ID) != null) script.ID = NextScriptId;
            var into = clipboard.DataType != TaskItemType.Script && HoldsSteps(target);
            var parent = into ? target : target.Parent;
            item.Parent = parent;
            parent.Children.Insert(into ? 0 : parent.Children.IndexOf(target), item);
            AddPlaceholders(item);
            OnPropertyChanged(ScriptDataIsDirtyEvent);
        }

        public void DeleteItem(TreeViewItemViewModel item)
        {
            if (selectedItem == item) selectedItem = null;
            ScriptsModule.DeleteScriptNode(item);
            AddPlaceholders(item.Parent);
            OnPropertyChanged(ScriptDataIsDirtyEvent);
        }

        /// <summary>Moves the item one place up or down among its siblings, never below the end step or the add node.</summary>
        public bool CanMove(TreeViewItemViewModel item, int by)
        {
            if (!IsMovable(item)) return false;
            var siblings = item.Parent.Children;
            var to = siblings.IndexOf(item) + by;
            return to >= 0 && to < siblings.Count && IsMovable(siblings[to]);
        }

        public void Move(TreeViewItemViewModel item, int by)
        {
            if (!CanMove(item, by)) return;
            var siblings = item.Parent.Children;
            var from = siblings.IndexOf(item);
            siblings.Move(from, from + by);
            OnPropertyChanged(ScriptDataIsDirtyEvent);
        }

        private uint NextScriptId => Children.OfType<ScriptViewModel>().Select(s => s.ID).DefaultIfEmpty(0u).Max() + 1;

        /// <summary>A new script with the next free id, its end step and its "click to add" node.</summary>
        public ScriptViewModel AddScript()
        {
            var script = new ScriptViewModel(this) { ID = NextScriptId };
            script.Children.Add(new OnEndViewModel(script));
            Children.Add(script);
            AddPlaceholders(script);
            OnPropertyChanged(ScriptDataIsDirtyEvent);
            return script;
        }

        /// <summary>
        /// Puts the step of the chosen kind where the new step stands; a condition comes with its
        /// True and False.
        /// </summary>
        public TreeViewItemViewModel ReplaceNewStep(NewStepViewModel newStep, TaskItemType stepType)
        {
            var parent = newStep.Parent;
            var step = CreateChild(stepType.ToString(), parent);
            if (step is ConditionViewModel)
            {
                step.Children.Add(new TrueViewModel(step));
                step.Children.Add(new FalseViewModel(step));
            }
            parent.Children[parent.Children.IndexOf(newStep)] = step;
            if (selectedItem == newStep) selectedItem = null;
            AddPlaceholders(step);
            var next = parent.Children.IndexOf(step) + 1;
            if (stepType == TaskItemType.Exit && next < parent.Children.Count && parent.Children[next] is AddViewModel) parent.Children.RemoveAt(next);
            OnPropertyChanged(ScriptDataIsDirtyEvent);
            return step;
        }

        /// <summary>
        /// Gives each list of steps below the node a "click to add" node at its end (before a
        /// script's end step), except after an Exit. They are never saved.
        /// </summary>
        public static void AddPlaceholders(TreeViewItemViewModel node)
        {
            foreach (var child in node.Children) AddPlaceholders(child);
            if (!HoldsSteps(node) || node.Children.Any(c => c.DataType == TaskItemType.Add)) return;
            var end = node.Children.Count > 0 && node.Children[node.Children.Count - 1].DataType == TaskItemType.OnEnd ? node.Children.Count - 1 : node.Children.Count;
            if (end > 0 && node.Children[end - 1].DataType == TaskItemType.Exit) return;
            node.Children.Insert(end, new AddViewModel(node));
        }

        #endregion

        public override TreeViewItemViewModel DeepCopy()
        {
            var copy = new ScriptControllerViewModel(owner, NetworkId, ControllerId) { VariableNames = new ObservableCollection<string>(VariableNames) };
            foreach (var child in Children)
            {
                var childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }
            return copy;
        }

        /// <summary>The controller's part of the scripts file (Scripts.xml) that it runs: as the project holds it.</summary>
        public void SaveToFresco(XmlWriter writer) => SaveToXml(writer);

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            var loaded = true;
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                if (childNode.Name == "Variable") VariableNames.Add(childNode.Attributes?["name"]?.Value ?? string.Empty);
                else loaded &= LoadChildNode(childNode);
            }
            return loaded;
        }

        /// <summary>Writes the whole element: the variables, then the scripts with their steps.</summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("network", NetworkId.ToString());
            writer.WriteAttributeString("controller", ControllerId.ToString());
            foreach (var name in VariableNames)
            {
                writer.WriteStartElement("Variable");
                writer.WriteAttributeString("name", name);
                writer.WriteEndElement();
            }
            foreach (var child in Children) ScriptsModule.SaveScriptNode(writer, child);
            writer.WriteEndElement();
        }
    }
}
