/*
 * Builds the main editing window and routes the user between pages and hardware editors. The
 * constructor makes the controls, creates the document over them and wires the tree, grids and
 * editors to it. It then adds the WPF toolbar if WPF is available, restores the saved window
 * geometry and opens the project page. Each page is created the first time it is shown and then
 * kept; leaving a page is blocked if SaveLocalData fails. Clicking a tree node replaces the editor
 * beside the tree, and closing the form saves the window geometry only after the document agrees
 * to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Project;
using PC_Config_Software.Properties;

namespace PC_Config_Software.App
{
    /// <summary>
    /// The main window: the File menu over MainDocumentClass's actions, one page per SelectedPage
    /// (switched by ProcessTabChange, the View menu and, where WPF runs, the Toolstripbuttons
    /// toolbar) and the hardware tree with the editor of the selected node. The tree controls are
    /// built before the document, because MainDocumentClass reads NodeList and AreaNodeList.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// The View menu lists pages in this declaration order, because InitializeComponent builds
        /// it with Enum.GetValues; each item's text is the name without "Tab", except Import and
        /// Send.
        /// </summary>
        public enum SelectedPage { ProjectTab, HardwareTab, RoomsTab, ZonesTab, GroupTab, InputTab, OutputTab, DMXTab, ScheduleTab, ScriptTab, MappingTab, BACnetTab, ADRTab, ImportPanelTab, SendPanelTab }

        /// <summary>Toolbar key of each page (Toolstripbuttons' Enable/Disable/SetCheckedButton); Import has none.</summary>
        static readonly Dictionary<SelectedPage, string> ToolbarKeys = new Dictionary<SelectedPage, string>
        {
            { SelectedPage.ProjectTab, "proj" }, { SelectedPage.HardwareTab, "hw" }, { SelectedPage.RoomsTab, "room" },
            { SelectedPage.ZonesTab, "zone" }, { SelectedPage.GroupTab, "group" }, { SelectedPage.InputTab, "input" },
            { SelectedPage.OutputTab, "output" }, { SelectedPage.DMXTab, "dmx" }, { SelectedPage.ScheduleTab, "newschedule" },
            { SelectedPage.ScriptTab, "script" }, { SelectedPage.MappingTab, "mapping" }, { SelectedPage.BACnetTab, "bacnet" },
            { SelectedPage.ADRTab, "adr" }, { SelectedPage.SendPanelTab, "export" },
        };

        /// <summary>
        /// Shared with every page and editor through their Initialize calls or MainDocument
        /// properties.
        /// </summary>
        readonly MainDocumentClass doc;
        /// <summary>
        /// Filled lazily by ProcessTabChange; a page is hidden rather than disposed when another is
        /// shown, so its state survives.
        /// </summary>
        readonly Dictionary<SelectedPage, Control> pages = new Dictionary<SelectedPage, Control>();
        /// <summary>
        /// One item per SelectedPage, filled in InitializeComponent, so EnableMenus and
        /// ProcessTabChange can reach every View entry.
        /// </summary>
        readonly Dictionary<SelectedPage, ToolStripMenuItem> pageItems = new Dictionary<SelectedPage, ToolStripMenuItem>();
        /// <summary>
        /// Null until the first ProcessTabChange, so the constructor's switch to ProjectTab is not
        /// skipped by the "already current" check.
        /// </summary>
        SelectedPage? currentPage;
        bool updating;
        /// <summary>
        /// The control now in editorPanel; SelectEditor disposes it before putting in the next.
        /// </summary>
        Control editor;
        /// <summary>The WPF toolbar in its ElementHost; null where WPF cannot load.</summary>
        Control toolbar;

        public MainForm()
        {
            InitializeComponent();

            doc = new MainDocumentClass(this);
            FileManager.Init();
            hardwareTree.Initialize(doc);
            hardwareTree.NodeClicked += (o, e) => SelectEditor((HardwareNode)e.Node);
            orgEditorControl.Initialize(doc);
            zoneTreeView.Initialize(doc);
            inputGridViewControl.Initialize(doc);
            // The grids refill from the document each time they become visible, so changes made on
            // other pages show up when the page is reopened.
            inputGridViewControl.VisibleChanged += (o, e) => { if (inputGridViewControl.Visible) inputGridViewControl.FillDataGrid(doc, doc.SystemData.Inputs.Collection, true); };
            outputGridViewControl.Initialize(doc);
            outputGridViewControl.VisibleChanged += (o, e) => { if (outputGridViewControl.Visible) outputGridViewControl.FillDataGrid(doc, doc.SystemData.Outputs.Collection); };
            unassignedOutputList.MainDocument = doc;
            projectEditor.MainDocument = doc;
            // Opening, saving or closing a project changes ArchiveFile, which refreshes the
            // enabled menus and the title.
            doc.PropertyChanged += (o, e) => { if (e.PropertyName == "ArchiveFile") EnableMenus(); };

            if (WpfHost.Available)
            {
                toolbar = WpfHost.Toolbar(this, doc);
                Controls.Add(toolbar);
                toolbar.BringToFront();
                menuStrip.SendToBack();
            }

            // A saved position of (-1, -1) means none was stored, so the default start position is
            // kept.
            Size = Settings.Default.ScreenSize;
            if (Settings.Default.ScreenPosition != new Point(-1, -1))
            {
                StartPosition = FormStartPosition.Manual;
                Location = Settings.Default.ScreenPosition;
            }
            // A window closed while minimized reopens as Normal.
            WindowState = Settings.Default.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : Settings.Default.WindowState;

            // Runs before EnableMenus, whose SetDirty call sets the title.
            ProcessTabChange(SelectedPage.ProjectTab);
            EnableMenus();
        }

        #region Members the document and the editors use

        public TreeNodeCollection NodeList => hardwareTree.Nodes;

        public TreeNodeCollection AreaNodeList => orgEditorControl.AreaTreeNodes;

        public HardwareNode SelectedHardwareNode
        {
            get => hardwareTree.SelectedNode as HardwareNode;
            set => hardwareTree.SelectedNode = value;
        }

        /// <summary>Suspends the tree's redraw while the document changes many nodes.</summary>
        public bool Updating
        {
            set
            {
                // Repeated sets of the same value are ignored, so every BeginUpdate is matched by
                // exactly one EndUpdate.
                if (updating == value) return;
                updating = value;
                if (value) hardwareTree.BeginUpdate(); else hardwareTree.EndUpdate();
            }
        }

        /// <summary>Set by the project page: true for New, false for Open, Import, Merge and recent files.</summary>
        public bool CreateNewProject { get; set; }

        /// <summary>The Schedules page's load (true for a new project) and save, set when WpfHost makes the page.</summary>
        public Action<bool> LoadSchedules { get; set; }

        public Action SaveSchedules { get; set; }

        /// <summary>Shows the page; a visible editor that refuses to give up its data keeps the current one.</summary>
        public void ProcessTabChange(SelectedPage page)
        {
            // Choosing the current page again does nothing, and SaveLocalData runs only when the
            // page actually changes.
            if (currentPage == page) return;
            if (!SaveLocalData()) return;

            if (!pages.TryGetValue(page, out var control))
            {
                control = CreatePage(page);
                control.Dock = DockStyle.Fill;
                pages[page] = control;
                pagePanel.Controls.Add(control);
                // The setting is a fraction of the width. For example, 0.3 on a 1000-pixel panel
                // gives 300 pixels, set once when the page is first built.
                if (page == SelectedPage.HardwareTab) hardwareSplit.SplitterDistance = (int)(pagePanel.ClientSize.Width * Settings.Default.HardwareTabSplitterDistance);
                if (page == SelectedPage.ZonesTab) zoneSplit.SplitterDistance = pagePanel.ClientSize.Width / 2;
                // Hidden first, so showing it raises VisibleChanged: the zone page builds its tree then.
                control.Visible = false;
            }
            currentPage = page;
            // Only the chosen page stays visible, and its VisibleChanged handler refreshes its
            // data.
            foreach (var p in pages) p.Value.Visible = p.Key == page;
            foreach (var item in pageItems) item.Value.Checked = item.Key == page;
            // ImportPanelTab has no toolbar key, so the toolbar's checked button is left unchanged
            // for it.
            if (toolbar != null && ToolbarKeys.TryGetValue(page, out var key)) WpfHost.SetChecked(toolbar, key);
        }

        /// <summary>Shows the editor of the node's type beside the tree; null leaves it blank.</summary>
        public void SelectEditor(HardwareNode node)
        {
            // The old editor is removed and disposed before the new one is made, so only one
            // editor is kept alive.
            if (editor != null)
            {
                editorPanel.Controls.Remove(editor);
                editor.Dispose();
                editor = null;
            }
            editorHeader.Text = node?.Text ?? string.Empty;
            editor = CreateEditor(node);
            if (editor != null)
            {
                editor.Dock = DockStyle.Fill;
                editorPanel.Controls.Add(editor);
                editor.BringToFront();
            }
        }

        /// <summary>
        /// The editor of the node's type: dalriRio devices DalriRio/DalriRioEditor, the DMX bus its
        /// controller's DMX/DMXSlotControl (both WinForms); ZENROTRO controllers
        /// Frescos/SettingsControl, the Add nodes the add-device buttons, relay panels
        /// RelayPanelEditorView, BACnet devices BACnetClientEditorView (WPF, so blank where WPF does
        /// not run).
        /// </summary>
        Control CreateEditor(HardwareNode node)
        {
            if (node == null) return null;
            // The virtual flag divides dalriRio devices: real ones get the WinForms editor, and
            // virtual ones fall through to the WPF relay panel editor below.
            if (node.NodeType == Utility.Constants.HardwareNodeType.DalriRioDevice && !node.DataObject.IsVirtual)
            {
                var dalriRio = new DalriRio.DalriRioEditor(doc);
                dalriRio.Initialize(node);
                return dalriRio;
            }
            if (node.NodeType == Utility.Constants.HardwareNodeType.Bus && node.DataObject.Bus == Utility.Constants.BusTypes.DMX)
            {
                // The DMX slot editor works on the controller, which is the bus node's parent.
                return new DMX.DMXSlotControl(doc) { ControllerNode = node.Parent };
            }
            // Without WPF only the two WinForms cases above have an editor.
            if (!WpfHost.Available) return null;
            switch (node.NodeType)
            {
                case Utility.Constants.HardwareNodeType.ZENROTROController:
                    return WpfHost.ControllerEditor(doc, node);
                case Utility.Constants.HardwareNodeType.DalriRioDevice:
                    return WpfHost.RelayPanelEditor(doc, node);
                case Utility.Constants.HardwareNodeType.AddMaster:
                case Utility.Constants.HardwareNodeType.AddController:
                case Utility.Constants.HardwareNodeType.AddDalriRio:
                case Utility.Constants.HardwareNodeType.AddDMX:
                    return WpfHost.AddNodeEditor(this, doc, node);
                case Utility.Constants.HardwareNodeType.BACnetBusDevice:
                    return WpfHost.BACnetClientEditor(doc, node);
                default:
                    return null;
            }
        }

        /// <summary>False when the visible editor refuses to give up its changes.</summary>
        public bool SaveLocalData() => currentPage != SelectedPage.RoomsTab || orgEditorControl.SaveLocalData();

        /// <summary>Pages, Save and Send need an open project; the title names it.</summary>
        public void EnableMenus()
        {
            // ProjectAssigned decides the enabled state of everything below.
            var open = doc.ProjectAssigned();
            // The project page stays reachable, so a project can be created or opened.
            foreach (var item in pageItems.Where(i => i.Key != SelectedPage.ProjectTab)) item.Value.Enabled = open;
            saveItem.Enabled = saveAsItem.Enabled = sendItem.Enabled = mergeItem.Enabled = open;
            if (toolbar != null)
            {
                // Every page key except "proj", plus "save", follows the open state; "export" is
                // the Send button.
                foreach (var key in ToolbarKeys.Values.Concat(new[] { "save" }).Where(k => k != "proj")) WpfHost.Enable(toolbar, key, open);
            }
            SetDirty(doc.Dirty);
        }

        public void SetDirty(bool dirty)
        {
            // doc may be null, and without a name no star is shown. For example, "Office" with
            // changes gives "Fresco Studio - Office *".
            var name = doc?.GetDocumentName();
            Text = "Fresco Studio" + (string.IsNullOrEmpty(name) ? string.Empty : " - " + name + (dirty ? " *" : string.Empty));
        }

        /// <summary>After Open or an import: the project page shows the new data and the hardware page the tree.</summary>
        public void SetGUIForNewProject()
        {
            projectEditor.LoadData(false);
            // LoadSchedules is null until the Schedules page has been built, so the schedules load
            // only if that page exists.
            LoadSchedules?.Invoke(CreateNewProject);
            SelectEditor(null);
            EnableMenus();
            // A new project stays on its settings page, while an opened or imported one goes to
            // the hardware tree.
            ProcessTabChange(CreateNewProject ? SelectedPage.ProjectTab : SelectedPage.HardwareTab);
        }

        public void NewDataImported()
        {
            // The Add nodes are rebuilt and the networks expanded before the GUI is refreshed, so
            // the hardware page shows the imported tree.
            doc.SystemData.HardwareNodes.UpdateAddNodes();
            doc.ExpandNetworks();
            SetGUIForNewProject();
        }

        /// <summary>Cancel on the import or send page returns to the project page.</summary>
        public void CancelPressed() => ProcessTabChange(SelectedPage.ProjectTab);

        #endregion

        /// <summary>
        /// The WinForms pages are the controls already built in InitializeComponent. DMX, Import
        /// and Send pages are made new, and WPF pages come from WpfHost or a label when WPF is not
        /// running.
        /// </summary>
        Control CreatePage(SelectedPage page)
        {
            switch (page)
            {
                case SelectedPage.ProjectTab:
                    return projectEditor;
                case SelectedPage.HardwareTab:
                    return hardwareSplit;
                case SelectedPage.RoomsTab:
                    return orgEditorControl;
                case SelectedPage.ZonesTab:
                    return zoneSplit;
                case SelectedPage.ScriptTab:
                    return WpfHost.Available ? WpfHost.ScriptEditor(doc.SystemData.ScriptVM) : PageLabel("Scripts: Scripts/ScriptEditorView is WPF, which does not run here.");
                case SelectedPage.ScheduleTab:
                    return WpfHost.Available ? WpfHost.Schedules(this, doc) : PageLabel("Schedules: the scheduler (Fresco/Scheduler) is WPF, which does not run here.");
                case SelectedPage.GroupTab:
                    return WpfHost.Available ? WpfHost.GroupEditor(doc) : PageLabel("Groups: Group/View/GroupEditorView is WPF, which does not run here.");
                case SelectedPage.BACnetTab:
                    return WpfHost.Available ? WpfHost.BACnetGrid(doc) : PageLabel("BACnet: BACNet/View/BACnetGridView is WPF, which does not run here.");
                case SelectedPage.ADRTab:
                    return WpfHost.Available ? WpfHost.AdrEditor(doc) : PageLabel("ADR: ADR/ADREditorView is WPF, which does not run here.");
                case SelectedPage.InputTab:
                    return inputGridViewControl;
                case SelectedPage.OutputTab:
                    return outputGridViewControl;
                case SelectedPage.DMXTab:
                    var dmx = new DMX.DMXSlotControl(doc);
                    // The DMX page picks its controller again each time it is shown, following the
                    // current tree selection.
                    dmx.VisibleChanged += (o, e) =>
                    {
                        if (dmx.Visible && DmxController() is HardwareNode controller) dmx.ControllerNode = controller;
                    };
                    return dmx;
                case SelectedPage.MappingTab:
                    return WpfHost.Available ? WpfHost.MappingView(doc) : PageLabel("Mapping: its view is WPF, which does not run here.");
                case SelectedPage.ImportPanelTab:
                    return new Import.ImportPanel { MainDocument = doc };
                case SelectedPage.SendPanelTab:
                    return new Export.SendPanel { MainDocument = doc };
                default:
                    throw new ArgumentOutOfRangeException(nameof(page));
            }
        }

        /// <summary>The DMX page's controller: the selected node's, else the first with a DMX bus.</summary>
        HardwareNode DmxController()
        {
            // A node qualifies when one of its direct children is a DMX bus.
            bool hasDmx(HardwareNode n) => n.Nodes.Cast<HardwareNode>().Any(b => b.NodeType == Utility.Constants.HardwareNodeType.Bus && b.DataObject.Bus == Utility.Constants.BusTypes.DMX);
            // Walks from the selected node up to the root, so selecting a bus or device under a
            // controller still finds that controller.
            for (var node = SelectedHardwareNode; node != null; node = node.Parent)
            {
                if (hasDmx(node)) return node;
            }
            // With no selection match, the first qualifying node from Descendants over the whole
            // tree is used, or null if there is none.
            return HardwareModule.Descendants(NodeList).FirstOrDefault(hasDmx);
        }

        static Label PageLabel(string text) => new Label { Text = text, TextAlign = ContentAlignment.MiddleCenter, Font = WinFormFonts.MediumFont };

        #region Menu

        void OpenRecentFiles(object sender, EventArgs e)
        {
            // The list is rebuilt each time the menu opens, and files that no longer exist are
            // left out.
            recentItem.DropDownItems.Clear();
            foreach (var file in doc.MRUFileList.Collection.Where(File.Exists))
            {
                recentItem.DropDownItems.Add(file, null, (o, a) =>
                {
                    // Set before opening, so SetGUIForNewProject moves to the hardware page.
                    CreateNewProject = false;
                    doc.DoOpenAction(file);
                });
            }
            // The disabled placeholder keeps the submenu from opening empty.
            if (recentItem.DropDownItems.Count == 0) recentItem.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call runs the FormClosing handlers first, so their Cancel is respected
            // before any save prompt.
            base.OnFormClosing(e);
            // Closing stops if the rooms editor keeps its changes or the document's save-changes
            // step returns false.
            if (e.Cancel || !SaveLocalData() || !doc.SaveDirtyData())
            {
                e.Cancel = true;
                return;
            }
            Settings.Default.WindowState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
            // RestoreBounds is used when the window is maximized, so the saved size and position
            // are those of the normal window.
            var bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Settings.Default.ScreenSize = bounds.Size;
            Settings.Default.ScreenPosition = bounds.Location;
            Settings.Default.Save();
        }

        #endregion

        #region Controls

        /// <summary>
        /// Created in InitializeComponent; pages are only added to pagePanel later, by
        /// ProcessTabChange.
        /// </summary>
        MenuStrip menuStrip;
        ToolStripMenuItem saveItem, saveAsItem, sendItem, mergeItem, recentItem;
        Panel pagePanel;
        ProjectEditor projectEditor;
        SplitContainer hardwareSplit;
        HardwareTree.HardwareTree hardwareTree;
        OrgTree.OrgEditorControl orgEditorControl;
        SplitContainer zoneSplit;
        Zone.ZoneTreeView zoneTreeView;
        Zone.UnassignedOutputList unassignedOutputList;
        Inputs.InputGridViewControl inputGridViewControl;
        Outputs.OutputGridViewControl outputGridViewControl;
        Label editorHeader;
        Panel editorPanel;

        /// <summary>
        /// Builds the page controls and menus but shows no page; the constructor's ProcessTabChange
        /// does that. Moving the hardware splitter stores its distance as a fraction of the width,
        /// which ProcessTabChange uses again. Each View item's handler captures its own page value,
        /// so clicking it opens that page.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();
            hardwareTree = new HardwareTree.HardwareTree { Dock = DockStyle.Fill, Font = WinFormFonts.SmallFont, BackColor = Utility.Constants.ColorBackground };
            orgEditorControl = new OrgTree.OrgEditorControl();
            projectEditor = new ProjectEditor();
            editorHeader = new Label { Dock = DockStyle.Top, Height = 40, BackColor = Color.Black, ForeColor = Color.White, Font = WinFormFonts.Header5BoldFont, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10, 0, 0, 0) };
            editorPanel = new Panel { Dock = DockStyle.Fill };
            hardwareSplit = new SplitContainer { Dock = DockStyle.Fill };
            hardwareSplit.SplitterMoved += (o, e) => Settings.Default.HardwareTabSplitterDistance = (double)hardwareSplit.SplitterDistance / hardwareSplit.Width;
            hardwareSplit.Panel1.Controls.Add(hardwareTree);
            hardwareSplit.Panel2.Controls.Add(editorPanel);
            hardwareSplit.Panel2.Controls.Add(editorHeader);
            zoneTreeView = new Zone.ZoneTreeView { Dock = DockStyle.Fill };
            unassignedOutputList = new Zone.UnassignedOutputList { Dock = DockStyle.Fill };
            zoneSplit = new SplitContainer { Dock = DockStyle.Fill };
            zoneSplit.Panel1.Controls.Add(zoneTreeView);
            zoneSplit.Panel2.Controls.Add(unassignedOutputList);
            inputGridViewControl = new Inputs.InputGridViewControl();
            inputGridViewControl.Grid.Dock = DockStyle.Fill;
            outputGridViewControl = new Outputs.OutputGridViewControl();
            pagePanel = new Panel { Dock = DockStyle.Fill };

            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("&New...", null, (o, e) => projectEditor.ButtonNewProject_Click(o, e), Keys.Control | Keys.N));
            file.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, (o, e) => projectEditor.ButtonOpenProject_Click(o, e), Keys.Control | Keys.O));
            file.DropDownItems.Add(saveItem = new ToolStripMenuItem("&Save", null, (o, e) => doc.DoSaveAction(), Keys.Control | Keys.S));
            file.DropDownItems.Add(saveAsItem = new ToolStripMenuItem("Save &As...", null, (o, e) => doc.DoSaveOrExportAsAction(doc.GetDocumentName())));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(new ToolStripMenuItem("&Import from a device...", null, (o, e) => projectEditor.ButtonImport_Click(o, e)));
            file.DropDownItems.Add(mergeItem = new ToolStripMenuItem("&Merge from a device...", null, (o, e) => projectEditor.ButtonMerge_Click(o, e)));
            file.DropDownItems.Add(sendItem = new ToolStripMenuItem("Sen&d to a device...", null, (o, e) => doc.DoSendAction()));
            // FactoryReset hides itself when done; under Mono a hidden modal form leaves its owner
            // disabled, so hiding it ends the dialog as closing it does.
            file.DropDownItems.Add(new ToolStripMenuItem("Factory &reset...", null, (o, e) =>
            {
                using (var reset = new FactoryReset.FactoryReset(doc))
                {
                    reset.VisibleChanged += (s, a) => { if (!reset.Visible) reset.DialogResult = DialogResult.Cancel; };
                    reset.ShowDialog(this);
                }
            }));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(recentItem = new ToolStripMenuItem("&Recent projects"));
            recentItem.DropDownItems.Add("(none)");
            recentItem.DropDownOpening += OpenRecentFiles;
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (o, e) => Close()));

            var view = new ToolStripMenuItem("&View");
            foreach (SelectedPage page in Enum.GetValues(typeof(SelectedPage)))
            {
                var name = page == SelectedPage.ImportPanelTab ? "Import" : page == SelectedPage.SendPanelTab ? "Send" : page.ToString().Replace("Tab", string.Empty);
                view.DropDownItems.Add(pageItems[page] = new ToolStripMenuItem(name, null, (o, e) => ProcessTabChange(page)));
            }
            menuStrip = new MenuStrip();
            menuStrip.Items.AddRange(new ToolStripItem[] { file, view });

            Controls.Add(pagePanel);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            Text = "Fresco Studio";
            MinimumSize = new Size(800, 600);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
