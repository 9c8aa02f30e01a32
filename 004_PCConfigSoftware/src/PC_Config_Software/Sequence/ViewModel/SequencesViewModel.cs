using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using FrescoUI.Utility;
using PC_Config_Software.App;

namespace PC_Config_Software.Sequence.ViewModel
{
    /// <summary>
    /// Main ViewModel for sequence data. Controls all available commands/context menu options.
    /// Contains all sequences and passes in Data Model from main application.
    /// </summary>
    public class SequencesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// XML Node name for Sequence Data
        /// </summary>
        public const string XmlNodeName = "SequenceCollection";
        /// <summary>
        /// Not a real property. It is the change notice raised for any sequence data change, and
        /// listeners treat it as a request to regenerate the step file.
        /// </summary>
        public const string SequenceDataChangedEvent = "SequencesUpdated";

        private SystemDataModel systemData;
        private List<SequenceViewModel> bindableCurrentSequence;

        private SequenceViewModel currentSequence;

        private DelegateCommand addCommand;
        private DelegateCommand deleteCommand;
        private DelegateCommand expandCommand;
        private DelegateCommand collapseCommand;
        private DelegateCommand pasteCommand;
        private DelegateCommand cutCommand;
        private DelegateCommand copyCommand;
        private DelegateCommand searchCommand;
        private DelegateCommand moveUpCommand;
        private DelegateCommand moveDownCommand;
        private DelegateCommand moveLeftCommand;
        private DelegateCommand moveRightCommand;

        private DelegateCommand addSequenceCommand;
        private DelegateCommand deleteSequenceCommand;

        /// <summary>
        /// Sequences, Clear and LoadFromXml work directly on systemData.SequenceCollection, so
        /// edits here land in the shared data model.
        /// </summary>
        public SequencesViewModel(SystemDataModel systemData)
        {
            this.systemData = systemData;
        }

        /// <summary>
        /// This constructor leaves systemData null. Members that read it need the other
        /// constructor.
        /// </summary>
        public SequencesViewModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Commands
        /// <summary>
        /// Adds a new sequence item of the selected type to the sequence.
        /// </summary>
        public ICommand AddCommand
        {
            // Created once on first read and reused, so every binding gets the same command
            // instance. All command properties below follow this pattern.
            get
            {
                if (addCommand == null)
                {
                    addCommand = new DelegateCommand(AddNewItem, CanExecuteAdd);
                }
                return addCommand;
            }
        }

        /// <summary>
        /// Deletes the currently selected sequence item. If currently an item
        /// in a task or case collection, delete the collection too.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new DelegateCommand(DeleteItem, CanExecuteDelete);
                }
                return deleteCommand;
            }
        }

        /// <summary>
        /// Moves the selected sequence node up one list position.
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                if (moveUpCommand == null)
                {
                    moveUpCommand = new DelegateCommand(MoveItemUp, CanExecuteMoveItemUp);
                }
                return moveUpCommand;
            }
        }

        /// <summary>
        /// Moves the selected sequence node down one list position.
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                if (moveDownCommand == null)
                {
                    moveDownCommand = new DelegateCommand(MoveItemDown, CanExecuteMoveItemDown);
                }
                return moveDownCommand;
            }
        }

        /// <summary>
        /// Moves the selected sequence node to the right if a child of a sequence.
        /// </summary>
        public ICommand MoveRightCommand
        {
            get
            {
                if (moveRightCommand == null)
                {
                    moveRightCommand = new DelegateCommand(MoveItemRight, CanExecuteMoveItemRight);
                }
                return moveRightCommand;
            }
        }

        /// <summary>
        /// Moves the selected sequence node to the left if not a top level node.
        /// </summary>
        public ICommand MoveLeftCommand
        {
            get
            {
                if (moveLeftCommand == null)
                {
                    moveLeftCommand = new DelegateCommand(MoveItemLeft, CanExecuteMoveItemLeft);
                }
                return moveLeftCommand;
            }
        }

        /// <summary>
        /// Add a new empty sequence template.
        /// </summary>
        public ICommand NewSequenceCommand
        {
            get
            {
                if (addSequenceCommand == null)
                {
                    // No predicate is given, so a new sequence can always be added, even when none
                    // is loaded.
                    addSequenceCommand = new DelegateCommand(AddSequence);
                }
                return addSequenceCommand;
            }
        }

        /// <summary>
        /// Delete the current sequence template.
        /// </summary>
        public ICommand DeleteSequenceCommand
        {
            get
            {
                if (deleteSequenceCommand == null)
                {
                    deleteSequenceCommand = new DelegateCommand(DeleteSequence, CanExecuteDeleteSequence);
                }
                return deleteSequenceCommand;
            }
        }

        /// <summary>
        /// Expands all nodes.
        /// </summary>
        public ICommand ExpandCommand
        {
            get
            {
                if (expandCommand == null)
                {
                    expandCommand = new DelegateCommand(ExpandNodes, CanExecuteExpand);
                }
                return expandCommand;
            }
        }

        /// <summary>
        /// Collapses all nodes.
        /// </summary>
        public ICommand CollapseCommand
        {
            get
            {
                if (collapseCommand == null)
                {
                    collapseCommand = new DelegateCommand(CollapseNodes, CanExecuteCollapse);
                }
                return collapseCommand;
            }
        }

        /// <summary>
        /// Cuts the selected sequence node, moves it to the clipboard, and deletes it.
        /// </summary>
        public ICommand CutCommand
        {
            get
            {
                if (cutCommand == null)
                {
                    cutCommand = new DelegateCommand(Cut, CanExecuteCut);
                }
                return cutCommand;
            }
        }

        /// <summary>
        /// Copies the sequence node and any child nodes.
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new DelegateCommand(Copy, CanExecuteCopy);
                }
                return copyCommand;
            }
        }

        /// <summary>
        /// Finds a string in the sequence.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                if (searchCommand == null)
                {
                    searchCommand = new DelegateCommand(Search, CanExecuteSearch);
                }
                return searchCommand;
            }
        }

        /// <summary>
        /// Paste the clipboard contents into the selected sequence.
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                if (pasteCommand == null)
                {
                    pasteCommand = new DelegateCommand(Paste, CanExecutePaste);
                }
                return pasteCommand;
            }
        }
        #endregion

        /// <summary>
        /// Current selected sequence, need to also update view model so the treeview 
        /// only has one sequence visible - needed due to the expanding/collapsing the nodes
        /// </summary>
        public SequenceViewModel CurrentSequence
        {
            get { return currentSequence; }
            set
            {
                if (currentSequence != null)
                {
                    // Unhook before replacing, so dirty notices from the previous sequence stop
                    // raising SequencesUpdated here. Its selected item is also cleared so it is
                    // not still marked selected when that sequence is shown again.
                    currentSequence.PropertyChanged -= OnCurrentSequencePropertyChanged;
                    if (currentSequence.SelectedItem != null)
                        currentSequence.SelectedItem.IsSelected = false;
                }
                currentSequence = value;
                // A null value hooks nothing and empties the tree.
                if (value != null)
                {
                    currentSequence.PropertyChanged += OnCurrentSequencePropertyChanged;
                    // List<T> raises no collection notices, so a new one-element list plus the
                    // property notice is what makes the tree rebind. Only the current sequence is
                    // ever shown in it.
                    BindableCurrentSequence = new List<SequenceViewModel> { currentSequence };
                }
                else
                    BindableCurrentSequence = null;

                NotifyPropertyChanged("CurrentSequence");
            }
        }

        /// <summary>
        /// Bound by the tree in place of CurrentSequence. It holds at most one sequence, or null.
        /// </summary>
        public List<SequenceViewModel> BindableCurrentSequence
        {
            get { return bindableCurrentSequence; }
            set
            {
                bindableCurrentSequence = value;
                NotifyPropertyChanged("BindableCurrentSequence");
            }
        }

        /// <summary>
        /// Collection of Sequences for the combobox
        /// </summary>
        public ObservableCollection<SequenceViewModel> Sequences
        {
            get { return systemData.SequenceCollection; }
            set 
            {
                systemData.SequenceCollection = value;
                // Replacing the collection raises SequencesUpdated rather than "Sequences", so the
                // replacement counts as a data change.
                NotifyPropertyChanged(SequenceDataChangedEvent);
            }
        }

        public SystemDataModel SystemData
        {
            get { return systemData; }
        }

        /// <summary>
        /// Clear Sequence Data
        /// </summary>
        public void Clear()
        {
            // CurrentSequence and the change notice are left as they are. A caller that clears
            // must reset the selection itself.
            systemData.SequenceCollection.Clear();
        }

        public void NotifyPropertyChanged(string name)
        {
            // PropertyChanged is null until something subscribes, and notices raised before then
            // are dropped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Invoked when loading a .fsq - load all sequences that were written to the .fst template file.
        /// </summary>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            // Each child node is read as one sequence. An element without children leaves the
            // collection and CurrentSequence untouched.
            if (xmlNode.HasChildNodes)
            {
                // Get all child nodes, all the sequence checklist(s) we will have
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    SequenceViewModel model = new SequenceViewModel();
                    model.LoadFromXml(node);
                    // Loaded sequences are appended, not replaced. Sequences already in the
                    // collection stay, and index 0 chosen below is the first of the whole
                    // collection, which may not be the first one loaded.
                    systemData.SequenceCollection.Add(model);
                }

                // Set current sequence to the first one in collection.
                CurrentSequence = systemData.SequenceCollection[0];
            }

            // Returns true on every path, including an empty element.
            return true;
        }
        /// <summary>
        /// Writes all sequence data to an XML document.
        /// </summary>
        public void SaveToXml(XmlWriter writer)
        {
            // Writes the shape LoadFromXml reads: one SequenceCollection element with one child
            // per sequence. An empty collection still writes the empty element.
            writer.WriteStartElement(XmlNodeName);

            foreach (SequenceViewModel model in Sequences)
                model.SaveToXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Hooked only to the current sequence by the CurrentSequence setter, so dirty notices from
        /// other sequences are not forwarded. Other property names, such as selection or expansion,
        /// are ignored.
        /// </summary>
        private void OnCurrentSequencePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the data in the current sequence or if an item deleted - need to notify the TEST STEP generator
            // that the sequencing TEST STEP file must be regenerated
            if (e.PropertyName == "SequenceDataIsDirty")
            {
                NotifyPropertyChanged(SequenceDataChangedEvent);
            }
        }

        /// <summary>
        /// Will add a new sequence item - will not cause re-load of FST. Will notify if item added altered sequence
        /// so we can send message to main screen that FST needs to be regenerated.
        /// </summary>
        private void AddNewItem(object obj)
        {
            // Nothing is added unless an item is selected in the current sequence.
            if (CurrentSequence != null && CurrentSequence.SelectedItem != null)
            {
                // Special case - selected an empty sequence - if so we should add to the sequence
                // rather than adding after the (sequence)
                if (CurrentSequence.SelectedItem.DataType == TreeViewItemViewModel.TaskItemType.Sequence)
                {
                    // The notice is raised only when the add reports that the sequence changed.
                    // The other edit commands follow the same rule.
                    if (currentSequence.AddNewItemToEnd())
                        NotifyPropertyChanged(SequenceDataChangedEvent);
                }
                else if (currentSequence.AddNewItemAfterSelectedNode())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
            }
        }
        /// <summary>
        /// Will delete the selected sequence items. If it was in a test or case collection as well it will
        /// also delete that collection. Will notify if item or collection was deleted so we can send message to
        /// main screen that FST needs to be regenerated.
        /// </summary>
        private void DeleteItem(object obj)
        {
            // DeleteCurrentItem returns false when nothing was removed, and then no regeneration
            // is requested.
            if (currentSequence != null)
                if (currentSequence.DeleteCurrentItem())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Moves a selected node up one position in the list. Will notify if list changed
        /// so we can send message to main screen that FST needs to be regenerated.
        /// </summary>
        private void MoveItemUp(object obj)
        {
            if (currentSequence != null)
                if (currentSequence.MoveCurrentItemUp())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Command predicate to determine if can add a sequence item.
        /// </summary>
        private bool CanExecuteAdd(object obj)
        {
            // Both the sequence and its own rule must allow the action. With no current sequence,
            // every item command is disabled.
            return CurrentSequence != null && CurrentSequence.CanAdd();
        }
        /// <summary>
        /// Command predicate to determine if can execute delete.
        /// </summary>
        private bool CanExecuteDelete(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanDelete();
        }
        /// <summary>
        /// Command predicate to determine if can execute item move.
        /// </summary>
        private bool CanExecuteMoveItemUp(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanMoveItemUp();
        }
        /// <summary>
        /// Moves a selected node down one position in the list. Will notify if list changed
        /// so we can send message to main screen that FST needs to be regenerated.
        /// </summary>
        private void MoveItemDown(object obj)
        {
            if (currentSequence != null)
                if (currentSequence.MoveCurrentItemDown())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Command predicate to determine if can execute item move.
        /// </summary>
        private bool CanExecuteMoveItemDown(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanMoveItemDown();
        }

        /// <summary>
        /// Moves a selected node to the right and makes it a child of the previous node. Will notify if list changed
        /// so we can send message to main screen that FST needs to be regenerated.
        /// </summary>
        private void MoveItemRight(object obj)
        {
            if (currentSequence != null)
                if (currentSequence.MoveCurrentItemRight())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Command predicate to determine if can execute item move.
        /// </summary>
        private bool CanExecuteMoveItemRight(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanMoveItemRight();
        }
        /// <summary>
        /// Moves a selected node to the left - a child of other nodes. Will notify if list changed
        /// so we can send message to main screen that FST needs to be regenerated.
        /// </summary>
        private void MoveItemLeft(object obj)
        {
            if (currentSequence != null)
                if (currentSequence.MoveCurrentItemLeft())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Command predicate to determine if can execute item move.
        /// </summary>
        private bool CanExecuteMoveItemLeft(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanMoveItemLeft();
        }
        /// <summary>
        /// Invokes collapse to shrink all nodes.
        /// </summary>
        private void CollapseNodes(object obj)
        {
            // Collapse and expand change only view state, so neither raises SequencesUpdated.
            if (CurrentSequence != null)
                CurrentSequence.Collapse();
        }
        /// <summary>
        /// Command predicate to determine if can execute collapse.
        /// </summary>
        private bool CanExecuteCollapse(object obj)
        {
            // Available whenever a sequence is shown, whether or not an item is selected.
            if (CurrentSequence != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Invokes expand to expand all nodes.
        /// </summary>
        private void ExpandNodes(object obj)
        {
            // The sequence is passed as its own starting node, so expansion begins at the root.
            if (currentSequence != null)
                currentSequence.Expand(currentSequence);
        }
        /// <summary>
        /// Command predicate to determine if can execute expand.
        /// </summary>
        private bool CanExecuteExpand(object obj)
        {
            if (CurrentSequence != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Will paste clipboard contents (previously copied or cut items) onto the selected item. Will only paste
        /// items to the same type of node(s). Will notify if data was changed so can signal regeneration of FST.
        /// </summary>
        private void Paste(object obj)
        {
            if (currentSequence != null)
                if (currentSequence.PasteItem())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Command predicate to determine if execute paste can be used.
        /// </summary>
        private bool CanExecutePaste(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanPaste();
        }
        /// <summary>
        /// Will cut the current selected sequence item to the clipboard and then delete it. Last cut data put in
        /// clipboard.
        /// </summary>
        private void Cut(object obj)
        {
            if (currentSequence != null)
                if (currentSequence.CutCurrentItem())
                    NotifyPropertyChanged(SequenceDataChangedEvent);
        }
        /// <summary>
        /// Command predicate to determine if can cut items
        /// </summary>
        private bool CanExecuteCut(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanCut();
        }
        /// <summary>
        /// Copy the currently highlighted sequence node into the clipboard.
        /// </summary>
        private void Copy(object obj)
        {
            // Copying only fills the clipboard and leaves the sequence unchanged, so no notice is
            // raised.
            if (currentSequence != null)
                currentSequence.CopyCurrentItem();
        }
        /// <summary>
        /// Command predicate to determine if can execute copy.
        /// </summary>
        private bool CanExecuteCopy(object obj)
        {
            return CurrentSequence != null && CurrentSequence.CanCopy();
        }
        /// <summary>
        /// Search for a string in the sequence - currently does nothing.
        /// </summary>
        private void Search(object obj)
        {
        }
        /// <summary>
        /// Command predicate to determine if can execute search.
        /// </summary>
        private bool CanExecuteSearch(object obj)
        {
            return false;
        }

        /// <summary>
        /// Add a new sequence to the template.
        /// </summary>
        private void AddSequence(object obj)
        {
            SequenceViewModel model = new SequenceViewModel();
            // The name is fixed. Each new sequence gets the same name until the user changes it.
            model.Name = "New Sequence";
            Sequences.Add(model);

            // Selecting the new sequence hooks its dirty notices and shows it in the tree.
            CurrentSequence = model;
            CurrentSequence.IsSelected = true;

            // Adding even an empty sequence changes the saved data, so the notice is always
            // raised.
            NotifyPropertyChanged(SequenceDataChangedEvent);
        }

        private void DeleteSequence(object obj)
        {
            if (CurrentSequence != null)
            {
                // Only OK deletes. Any other result leaves the sequences and the selection
                // unchanged.
                if (System.Windows.MessageBox.Show("Delete sequence " + CurrentSequence.Name + "?", "Delete Sequence",
                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation ) == MessageBoxResult.OK)
                {
                    // Remove first, while CurrentSequence still holds the reference. Clearing it
                    // first would leave nothing to remove.
                    Sequences.Remove(CurrentSequence);
                    // Unhooks dirty notices and empties the tree. No other sequence is selected
                    // afterwards.
                    CurrentSequence = null;
                    NotifyPropertyChanged(SequenceDataChangedEvent);
                }
            }
        }

        private bool CanExecuteDeleteSequence(object obj)
        {
            if (CurrentSequence != null)
                return true;
            else
                return false;
        }
    }
}
