/*
 * Keeps one ScriptControllerViewModel per controller that has scripts, and follows the tree's
 * selection so that the toolbox commands act on the current controller's selected node. Select
 * makes the node's controller current and moves the dirty-event handler to that controller and to
 * its selected item. OnScriptDataChanged passes only that event on as this object's own
 * PropertyChanged. AddScript creates a controller's entry on its first script, LoadFromXml
 * rebuilds the entries from saved ScriptController elements and adds their placeholder nodes, and
 * SaveToXml writes every entry inside one ScriptCollection element.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// The scripts of the project: one ScriptControllerViewModel per controller that has scripts.
    /// Saved in the project XML as "ScriptCollection".
    /// </summary>
    public class ScriptsViewModel : INotifyPropertyChanged
    {
        public const string XmlNodeName = "ScriptCollection";

        /// <summary>
        /// Frescos reads the hardware tree from here on every access, so its list follows the
        /// controllers currently in that tree.
        /// </summary>
        private readonly SystemDataModel systemData;

        public ScriptsViewModel(SystemDataModel systemData)
        {
            this.systemData = systemData;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ScriptControllerViewModel> Scripts { get; } = new ObservableCollection<ScriptControllerViewModel>();

        /// <summary>The controllers of the hardware tree, which can hold scripts.</summary>
        public IList<FrescoModel> Frescos => systemData.HardwareNodes.GetListOfNodes(HardwareNodeType.ZENROTROController)
            .Select(n => n.DataObject).OfType<FrescoModel>().ToList();

        /// <summary>The controllers that hold a script.</summary>
        public IEnumerable<FrescoModel> FrescosWithScripts => Frescos.Where(f => GetScriptController(f.HotelNumber)?.Children.OfType<ScriptViewModel>().Any() == true);

        /// <summary>The script controller with this hotel number ("network.controller"), or null.</summary>
        public ScriptControllerViewModel GetScriptController(string hotelNumber) => Scripts.FirstOrDefault(s => s.HotelNumber == hotelNumber);

        /// <summary>
        /// currentScriptController and watchedItem are the two objects OnScriptDataChanged is
        /// subscribed to. They change only through CurrentScriptController and Select, which each
        /// remove the old handler before adding the new one.
        /// </summary>
        private ScriptControllerViewModel currentScriptController;
        private TreeViewItemViewModel watchedItem;
        private FrescoModel selectedFresco;

        /// <summary>The controller of the node selected in the tree; the wizards edit its SelectedItem.</summary>
        public ScriptControllerViewModel CurrentScriptController
        {
            get => currentScriptController;
            private set
            {
                if (currentScriptController == value) return;
                // Unsubscribing the old controller before subscribing the new one leaves a single
                // handler, on the current controller only.
                if (currentScriptController != null) currentScriptController.PropertyChanged -= OnScriptDataChanged;
                currentScriptController = value;
                if (value != null) value.PropertyChanged += OnScriptDataChanged;
                OnPropertyChanged(nameof(CurrentScriptController));
            }
        }

        /// <summary>The controller the toolbox adds a script to.</summary>
        public FrescoModel SelectedFresco
        {
            get => selectedFresco;
            set { selectedFresco = value; OnPropertyChanged(nameof(SelectedFresco)); }
        }

        /// <summary>Called by the tree when its selection changes: the node's controller becomes the current one.</summary>
        public void Select(TreeViewItemViewModel node)
        {
            var controller = node?.Controller;
            // Clearing the old controller's selection first lets its SelectedItem setter delete a
            // step left invalid there before the selection moves to another controller.
            if (currentScriptController != null && currentScriptController != controller) currentScriptController.SelectedItem = null;
            CurrentScriptController = controller;
            // Selecting a "click to add" node puts a new step in its place and selects that step,
            // so the watched item is read back from the controller rather than taken from node.
            if (controller != null) controller.SelectedItem = node;
            if (watchedItem != null) watchedItem.PropertyChanged -= OnScriptDataChanged;
            watchedItem = controller?.SelectedItem;
            if (watchedItem != null) watchedItem.PropertyChanged += OnScriptDataChanged;
        }

        /// <summary>A new script on the chosen controller, whose script controller is made on its first script.</summary>
        public ScriptViewModel AddScript(FrescoModel fresco)
        {
            // When no entry matches, one is created from the controller's ids, for example network
            // 1 and controller 2, and the script it gets is that entry's first, with id 1.
            var controller = GetScriptController(fresco.HotelNumber);
            if (controller == null)
            {
                controller = new ScriptControllerViewModel(this, fresco.NetworkId, fresco.ControllerId);
                Scripts.Add(controller);
            }
            return controller.AddScript();
        }

        private void OnScriptDataChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names from the controller or the step are ignored, so listeners here
            // see only the dirty event and this object's own properties.
            if (e.PropertyName == TreeViewItemViewModel.ScriptDataIsDirtyEvent) OnPropertyChanged(e.PropertyName);
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #region Commands of the toolbox

        private ICommand addScriptCommand, deleteCommand, cutCommand, copyCommand, pasteCommand, moveUpCommand, moveDownCommand, addVariableCommand;

        /// <summary>
        /// Null when no controller is current or nothing is selected; each command's can-execute
        /// test checks the controller before its action uses it.
        /// </summary>
        private TreeViewItemViewModel Selected => CurrentScriptController?.SelectedItem;

        public ICommand AddScriptCommand => addScriptCommand ?? (addScriptCommand = new DelegateCommand(o => Show(AddScript(SelectedFresco)), o => SelectedFresco != null));

        /// <summary>Expands the new script's controller and selects the script.</summary>
        private static void Show(ScriptViewModel script)
        {
            script.IsExpanded = true;
            script.IsSelected = true;
        }

        public ICommand DeleteCommand => deleteCommand ?? (deleteCommand = new DelegateCommand(o => CurrentScriptController.DeleteItem(Selected), o => CurrentScriptController?.CanDelete() == true));

        public ICommand CutCommand => cutCommand ?? (cutCommand = new DelegateCommand(o => CurrentScriptController.CutItem(Selected), o => CurrentScriptController?.CanCut() == true));

        public ICommand CopyCommand => copyCommand ?? (copyCommand = new DelegateCommand(o => CurrentScriptController.CopyItem(Selected), o => CurrentScriptController?.CanCopy() == true));

        /// <summary>
        /// Paste puts a copy before the selected node, or at the top of its steps when that node
        /// holds a list of steps. A script pastes only before another script.
        /// </summary>
        public ICommand PasteCommand => pasteCommand ?? (pasteCommand = new DelegateCommand(o => CurrentScriptController.PasteItem(Selected), o => CurrentScriptController?.CanPaste() == true));

        /// <summary>
        /// -1 moves up and 1 moves down. CanMove refuses a place outside the list, or one held by
        /// the end step, a "click to add" node or a new step.
        /// </summary>
        public ICommand MoveUpCommand => moveUpCommand ?? (moveUpCommand = new DelegateCommand(o => CurrentScriptController.Move(Selected, -1), o => CurrentScriptController?.CanMove(Selected, -1) == true));

        public ICommand MoveDownCommand => moveDownCommand ?? (moveDownCommand = new DelegateCommand(o => CurrentScriptController.Move(Selected, 1), o => CurrentScriptController?.CanMove(Selected, 1) == true));

        /// <summary>Adds the variable named by the parameter to the current controller.</summary>
        public ICommand AddVariableCommand => addVariableCommand ?? (addVariableCommand = new DelegateCommand(
            o => { CurrentScriptController.VariableNames.Add((string)o); OnPropertyChanged(TreeViewItemViewModel.ScriptDataIsDirtyEvent); },
            o => CurrentScriptController != null && !string.IsNullOrWhiteSpace(o as string) && !CurrentScriptController.VariableNames.Contains((string)o)));

        #endregion

        public void Clear()
        {
            // Select(null) first removes both subscriptions and clears the current selection, so
            // no handler stays on a controller about to be dropped. The "Clear" name lets
            // listeners tell a reset from a dirty event.
            Select(null);
            Scripts.Clear();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Clear"));
        }

        /// <summary>False when a controller element lacks its ids or a step failed to load; the rest still loads.</summary>
        public bool LoadFromXml(XmlNode node)
        {
            var loaded = true;
            foreach (XmlNode child in node.ChildNodes)
            {
                // Children with any other name are skipped.
                if (child.Name != ScriptControllerViewModel.XmlNodeName) continue;
                // A missing or non-byte id fails the parse; for example, controller="300" exceeds
                // 255. The element is then skipped and the result turns false. When Attributes is
                // null the first parse already fails, so the second lookup, written without ?., is
                // never reached.
                if (!byte.TryParse(child.Attributes?["network"]?.Value, out var networkId) ||
                    !byte.TryParse(child.Attributes["controller"]?.Value, out var controllerId))
                {
                    loaded = false;
                    continue;
                }
                var controller = new ScriptControllerViewModel(this, networkId, controllerId);
                loaded &= controller.LoadFromXml(child);
                // Placeholders are added after loading because they are never saved; without them
                // the loaded lists would have no "click to add" node.
                ScriptControllerViewModel.AddPlaceholders(controller);
                // Entries are appended, so a load without Clear keeps the earlier ones alongside.
                Scripts.Add(controller);
            }
            return loaded;
        }

        public void SaveToXml(XmlWriter writer)
        {
            // Each controller writes its whole element, variables and scripts included, inside
            // this one.
            writer.WriteStartElement(XmlNodeName);
            foreach (var controller in Scripts) controller.SaveToXml(writer);
            writer.WriteEndElement();
        }
    }
}
