/*
 * A WinForms control that serves as the project start page. It offers buttons to create, open,
 * import or merge a project, fields for the current project's name, system name, designer,
 * contact, notes and encryption flag, and links to recently used files. It works on the
 * MainDocumentClass assigned through MainDocument, which must be set before the control loads.
 * Each field handler writes the edit straight into MainDocument.SystemData.Project and marks the
 * document dirty unless disableDirtyFlag is set. Turning encryption on asks for a passphrase and
 * stores it under the project's Id in MainDocument.Passphrases; turning it off removes that entry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using Core.Security;
using FrescoUI;
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Project
{
    public class ProjectEditor : UserControl
    {
        /// <summary>
        /// Backing field for MainDocument, shared by every handler below; it stays null until the
        /// property is assigned.
        /// </summary>
        private MainDocumentClass mainDocument;
        /// <summary>
        /// While true, SetDirty does nothing. LoadData sets it from its argument for the duration
        /// of a load and clears it at the end.
        /// </summary>
        private bool disableDirtyFlag;

        private IContainer components;
        private CheckBox enableEncryption;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label labelEncrypt;
        private Label label2;
        private TextBox textBoxProjectName;
        private TextBox textBoxSystemName;
        private TextBox textBoxDesigner;
        private TextBox textBoxContact;
        private Button buttonPassphrase;
        private TextBox textBoxNotes;
        private Button buttonNewProject;
        private Button buttonOpenProject;
        private Button buttonImport;
        private Button buttonMerge;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label3;
        private Label labelEditor;
        private Label label5;
        private FlowLayoutPanel flowLayoutPanelRecentProjects;
        private Label labelBackgroundColor;
        private Label labelBackgroundColor1;
        private TableLayoutPanel tableLayoutPanel2;

        public ProjectEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning a non-null document subscribes FillList to its recent-file list. Assigning
        /// null only stores the null.
        /// </summary>
        public virtual MainDocumentClass MainDocument
        {
            get => this.mainDocument;

            set
            {
                this.mainDocument = value;
                if (this.mainDocument != null)
                {
                    // Removing before adding leaves one subscription if the same document is
                    // assigned twice, so the list is rebuilt once per change.
                    this.MainDocument.MRUFileList.PropertyChanged -= this.MRUFileList_CollectionChanged;
                    this.MainDocument.MRUFileList.PropertyChanged += this.MRUFileList_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Carries the project's IsEncrypted value. It is raised when LoadData shows a project and
        /// after every change of the encryption checkbox.
        /// </summary>
        public event EventHandler<bool> EncryptionCheckboxChanged;

        /// <summary>
        /// With an ArchiveFile, copies the project into the fields and shows the editor; without
        /// one, clears the fields and hides the editor. setDirty false keeps writes made during the
        /// load from marking the document dirty.
        /// </summary>
        public void LoadData(bool setDirty)
        {
            this.disableDirtyFlag = !setDirty;

            if (this.MainDocument.ArchiveFile != null)
            {
                ViewModel.ProjectViewModel p = this.MainDocument.SystemData.Project;

                // A blank name is taken from the archive file name, so an archive named Site1.arc
                // gives the name Site1. This assignment bypasses SetDirty.
                if (string.IsNullOrEmpty(p.Name))
                {
                    p.Name = Path.GetFileNameWithoutExtension(MainDocument.ArchiveFile);
                }
                this.labelEditor.Visible = true;
                this.tableLayoutPanel2.Visible = true;
                this.buttonMerge.Enabled = true;
                this.EncryptionCheckboxChanged?.Invoke(this, p.IsEncrypted);
                this.textBoxProjectName.Focus();

                // Handlers are detached while fields are filled, so filling them does not write
                // back into the project, call EnableMenu or SetDirty. Setting the checkbox with
                // its handler attached would open the passphrase dialog or remove the stored
                // passphrase.
                this.textBoxNotes.TextChanged -= this.TextBoxNotes_TextChanged;
                this.textBoxContact.TextChanged -= this.TextBoxContact_TextChanged;
                this.textBoxDesigner.TextChanged -= this.TextBoxDesigner_TextChanged;
                this.textBoxSystemName.TextChanged -= this.TextBoxSystemName_TextChanged;
                this.textBoxProjectName.TextChanged -= this.TextBoxProjectName_TextChanged;
                this.enableEncryption.CheckedChanged -= this.EnableEncryption_CheckedChanged;

                this.textBoxNotes.Text = p.Notes;
                this.textBoxDesigner.Text = p.Designer;
                this.textBoxSystemName.Text = p.SystemName;
                this.buttonPassphrase.Visible = p.IsEncrypted;
                this.enableEncryption.Checked = p.IsEncrypted;
                this.textBoxContact.Text = p.ContactName;
                this.textBoxProjectName.Text = p.Name;

                // Reattached only after every field holds the project's values.
                this.enableEncryption.CheckedChanged += this.EnableEncryption_CheckedChanged;
                this.textBoxProjectName.TextChanged += this.TextBoxProjectName_TextChanged;
                this.textBoxSystemName.TextChanged += this.TextBoxSystemName_TextChanged;
                this.textBoxDesigner.TextChanged += this.TextBoxDesigner_TextChanged;
                this.textBoxContact.TextChanged += this.TextBoxContact_TextChanged;
                this.textBoxNotes.TextChanged += this.TextBoxNotes_TextChanged;

            }
            else
            {
                // ClearData runs with handlers attached, so the blanks are written into
                // SystemData.Project. Unchecking a checked box here runs
                // EnableEncryption_CheckedChanged, which removes the project's passphrase entry.
                this.ClearData();
                this.labelEditor.Visible = false;
                this.tableLayoutPanel2.Visible = false;
                this.buttonMerge.Enabled = false;
                this.buttonNewProject.Focus();
            }

            // Reset in both branches, so later user edits mark the document dirty whatever
            // setDirty was.
            this.disableDirtyFlag = false;
        }

        /// <summary>
        /// Returns without change if SaveDirtyData returns false or no archive path is chosen. The
        /// blank ProjectViewModel is set before ArchiveFile, so LoadData sees an empty name and
        /// fills it from the file name.
        /// </summary>
        public void NewProject()
        {
            if (!this.MainDocument.SaveDirtyData())
            {
                return;
            }

            try
            {
                string archiveName = FileManager.GetAskSaveArchive(string.Empty);
                if (!(archiveName is null))
                {
                    this.MainDocument.SystemData.Project = new ViewModel.ProjectViewModel();
                    this.MainDocument.ArchiveFile = archiveName;
                    this.MainDocument.DoNewAction();
                    this.LoadData(true);
                    // Runs after LoadData has reattached handlers and cleared disableDirtyFlag, so
                    // a differing value passes through TextBoxProjectName_TextChanged into the
                    // project.
                    this.textBoxProjectName.Text = Path.GetFileNameWithoutExtension(this.MainDocument.ArchiveFile);
                }
            }
            catch (Exception ex)
            {
                // The project may already have been replaced when an exception is reported here.
                ErrorHandler.ErrorMessage("Error creating new project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Rebuilds the link list on any PropertyChanged raised by the recent-file list.
        /// </summary>
        private void MRUFileList_CollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            this.FillList();
        }

        private void FillList()
        {
            // Paths whose file no longer exists are removed from the recent list instead of
            // shown. Each removal raises the list's change event, which runs this again, so they
            // are removed from a copy, before the panel is cleared and filled.
            foreach (string item in this.MainDocument.MRUFileList.Collection.ToList())
            {
                if (!File.Exists(item))
                {
                    this.MainDocument.MRUFileList.Remove(item);
                }
            }

            // Layout is suspended so adding many links causes one layout pass at ResumeLayout.
            this.flowLayoutPanelRecentProjects.SuspendLayout();
            this.flowLayoutPanelRecentProjects.Controls.Clear();
            foreach (string item in this.MainDocument.MRUFileList.Collection.ToSeq())
            {
                LinkLabel ll = new LinkLabel
                {
                    AutoSize = true,
                    Text = item
                };

                ll.LinkClicked -= this.LinkedLabelClicked;
                ll.LinkClicked += this.LinkedLabelClicked;
                // LinkedLabelClicked reads the path back from Tag.
                ll.Tag = item;
                this.flowLayoutPanelRecentProjects.Controls.Add(ll);
            }

            this.flowLayoutPanelRecentProjects.ResumeLayout();
        }

        private void ClearData()
        {
            this.textBoxProjectName.Text = string.Empty;
            this.textBoxContact.Text = string.Empty;
            this.textBoxDesigner.Text = string.Empty;
            this.textBoxNotes.Text = string.Empty;
            this.textBoxSystemName.Text = string.Empty;
            this.enableEncryption.Checked = false;
        }

        /// <summary>
        /// Every field handler marks the document dirty through this method, so one flag controls
        /// them all.
        /// </summary>
        private void SetDirty()
        {
            if (!this.disableDirtyFlag)
            {
                this.MainDocument.Dirty = true;
            }
        }

        /// <summary>
        /// Unlike the other fields, a name change also refreshes the main menu on every keystroke.
        /// </summary>
        private void TextBoxProjectName_TextChanged(object sender, EventArgs e)
        {
            this.MainDocument.SystemData.Project.Name = this.textBoxProjectName.Text;
            this.MainDocument.EnableMenu();
            this.SetDirty();
        }

        private void TextBoxSystemName_TextChanged(object sender, EventArgs e)
        {
            this.MainDocument.SystemData.Project.SystemName = this.textBoxSystemName.Text;
            this.SetDirty();
        }

        private void TextBoxDesigner_TextChanged(object sender, EventArgs e)
        {
            this.MainDocument.SystemData.Project.Designer = this.textBoxDesigner.Text;
            this.SetDirty();
        }

        private void TextBoxContact_TextChanged(object sender, EventArgs e)
        {
            this.MainDocument.SystemData.Project.ContactName = this.textBoxContact.Text;
            this.SetDirty();
        }

        private void PassphraseButton_Clicked(object sender, EventArgs e)
        {
            // Cancelling a passphrase change does nothing, so the existing passphrase and checkbox
            // stay as they are.
            this.ShowPassphraseDialog(() => { return; });
        }

        private void EnableEncryption_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox drives both the project's flag and the visibility of the Change
            // Passphrase button.
            this.MainDocument.SystemData.Project.IsEncrypted = this.buttonPassphrase.Visible = this.enableEncryption.Checked;

            // Detaching first keeps Checked = false from re-entering this handler, which would
            // remove passphrases and raise the event a second time.
            var cancelAction = new Action(() =>
                                          {
                                              this.enableEncryption.CheckedChanged -= this.EnableEncryption_CheckedChanged;

                                              this.MainDocument.SystemData.Project.IsEncrypted = this.buttonPassphrase.Visible = this.enableEncryption.Checked = false;

                                              this.enableEncryption.CheckedChanged += this.EnableEncryption_CheckedChanged;
                                          });

            // Checking opens the dialog, and cancelling it reverts to unchecked. Unchecking
            // removes the project's entry and marks the document dirty.
            if (this.enableEncryption.Checked)
            {
                this.ShowPassphraseDialog(cancelAction);
            }
            else
            {
                this.MainDocument.Passphrases = SecurityModule.RemoveProject(this.MainDocument.Passphrases, this.MainDocument.SystemData.Project.Id);
                this.SetDirty();
            }

            // Raised after the dialog closes, so receivers get false when a cancel has reverted
            // the box.
            this.EncryptionCheckboxChanged?.Invoke(this, this.MainDocument.SystemData.Project.IsEncrypted);
        }

        /// <summary>
        /// A null password means the dialog was dismissed, and cancelMenu runs. Otherwise the
        /// encrypted string and hash are stored together under Project.Id, and the using block
        /// disposes the SecureString once both are derived.
        /// </summary>
        private void ShowPassphraseDialog(Action cancelMenu)
        {
            using (SecureString password = new PassphraseDialog("Please enter a passphrase for the project. It is recommended that you use the same passphrase used to secure the Fresco(s). This will be used to secure the project file, which allows editing of User Accounts and exporting to Frescos using the same passphrase").ShowDialog(x => x.Password, AppWindow.MainApp))
            {
                if (password is null)
                {
                    cancelMenu();
                    return;
                }

                (EncryptedString key, EncryptedHash hash) = (SecurityModule.ToEncryptedString(password), SecurityModule.ToEncryptedHash(password));

                // AddOrUpdateProject returns the passphrase collection, which is assigned back.
                this.MainDocument.Passphrases = SecurityModule.AddOrUpdateProject(this.MainDocument.Passphrases, this.MainDocument.SystemData.Project.Id, (key, hash));

                this.SetDirty();
            }
        }

        private void TextBoxNotes_TextChanged(object sender, EventArgs e)
        {
            this.MainDocument.SystemData.Project.Notes = this.textBoxNotes.Text;
            this.SetDirty();
        }

        /// <summary>
        /// Clears CreateNewProject before opening, as every action here except New Project does.
        /// </summary>
        internal void ButtonOpenProject_Click(object sender, EventArgs e)
        {
            this.MainDocument.MainForm.CreateNewProject = false;
            this.MainDocument.DoOpenAction(null);
        }

        internal void ButtonNewProject_Click(object sender, EventArgs e)
        {
            this.MainDocument.MainForm.CreateNewProject = true;
            this.NewProject();
        }

        private void LinkedLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string fileName = ((LinkLabel)sender).Tag.ToString();
            this.MainDocument.MainAppForm.CreateNewProject = false;
            this.MainDocument.DoOpenAction(fileName);
        }

        /// <summary>
        /// Order matters here. ArchiveFile is nulled so LoadData(false) takes the cleared branch
        /// and hides the editor. Dirty is reset, then the chosen path is set and the project loaded
        /// from binary before the import runs. EnableMenu runs even when no path is chosen.
        /// </summary>
        internal void ButtonImport_Click(object sender, EventArgs e)
        {
            this.MainDocument.MainForm.CreateNewProject = false;
            try
            {
                if (!this.MainDocument.SaveDirtyData())
                {
                    return;
                }

                this.MainDocument.ClearEditors();

                string archiveName = FileManager.GetAskSaveArchive(string.Empty);
                if (archiveName != null)
                {
                    // False selects building a new project; ButtonMerge_Click sets true to merge
                    // into the open one.
                    this.MainDocument.MergeImport = false;
                    this.MainDocument.ArchiveFile = null;
                    this.MainDocument.ClearAllData();
                    this.LoadData(false);
                    this.MainDocument.Dirty = false;
                    this.Refresh();
                    this.MainDocument.ArchiveFile = archiveName;
                    this.MainDocument.SystemData.Project.LoadFromBinary();

                    this.MainDocument.DoImportAction();
                }
                this.MainDocument.EnableMenu();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Unable to import data.", ErrorTypes.GeneralError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Critical);
            }
        }

        /// <summary>
        /// Keeps the current archive and data. LoadData enables this button only while an
        /// ArchiveFile is set.
        /// </summary>
        internal void ButtonMerge_Click(object sender, EventArgs e)
        {
            this.MainDocument.MainForm.CreateNewProject = false;
            if (!this.MainDocument.SaveDirtyData())
            {
                return;
            }

            this.MainDocument.MergeImport = true;
            this.MainDocument.DoImportAction();
        }

        /// <summary>
        /// The DesignMode check lets the designer show the control without a document. Without a
        /// document at run time, it reports an error and closes the host form. The recent list is
        /// filled before the project fields.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                if (this.MainDocument == null)
                {
                    ErrorHandler.ErrorMessage("Main Document has not been assigned", ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Critical);
                    ((Form)this.TopLevelControl).Close();
                    return;
                }
                this.FillList();
                this.LoadData(false);
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing; base disposal always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Buttons sit in the even columns of tableLayoutPanel1, with 30-pixel
        /// spacers between them and a final column that takes the remaining width. The rows hold
        /// the source header, a 10-pixel band, the editor header, the editor, a band, and the
        /// recent-projects header and list. The change handlers attached here are the ones LoadData
        /// detaches and reattaches.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label3 = new Label();
            this.enableEncryption = new CheckBox();
            this.buttonMerge = new Button();
            this.buttonNewProject = new Button();
            this.buttonOpenProject = new Button();
            this.buttonImport = new Button();
            this.labelEditor = new Label();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.label2 = new Label();
            this.textBoxProjectName = new TextBox();
            this.textBoxNotes = new TextBox();
            this.textBoxSystemName = new TextBox();
            this.textBoxDesigner = new TextBox();
            this.buttonPassphrase = new Button();
            this.label11 = new Label();
            this.label13 = new Label();
            this.labelEncrypt = new Label();
            this.textBoxContact = new TextBox();
            this.label14 = new Label();
            this.label12 = new Label();
            this.label5 = new Label();
            this.flowLayoutPanelRecentProjects = new FlowLayoutPanel();
            this.labelBackgroundColor = new Label();
            this.labelBackgroundColor1 = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = Color.FromArgb(133, 143, 154);
            this.tableLayoutPanel1.ColumnCount = 10;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonMerge, 8, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonNewProject, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOpenProject, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonImport, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelEditor, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanelRecentProjects, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelBackgroundColor, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelBackgroundColor1, 0, 4);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(10, 10);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.Size = new Size(980, 595);
            this.tableLayoutPanel1.TabIndex = 46;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = Color.Black;
            this.label3.Dock = DockStyle.Fill;
            this.label3.Font = WinFormFonts.Header5BoldFont;
            this.label3.ForeColor = Color.White;
            this.label3.Location = new Point(0, 0);
            this.label3.Margin = new Padding(0);
            this.label3.Name = "label3";
            this.label3.Padding = new Padding(10, 0, 0, 0);
            this.label3.Size = new Size(137, 40);
            this.label3.TabIndex = 0;
            this.label3.Text = "Project Source";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonMerge
            // 
            this.buttonMerge.Anchor = AnchorStyles.None;
            this.buttonMerge.AutoSize = true;
            this.buttonMerge.Location = new Point(760, 2);
            this.buttonMerge.Margin = new Padding(2);
            this.buttonMerge.Name = "buttonMerge";
            this.buttonMerge.Size = new Size(179, 36);
            this.buttonMerge.TabIndex = 45;
            this.buttonMerge.Text = "Import Data from a Fresco Device \r\nand merge into a Project";
            this.buttonMerge.UseVisualStyleBackColor = true;
            this.buttonMerge.Click += this.ButtonMerge_Click;
            // 
            // buttonNewProject
            // 
            this.buttonNewProject.Anchor = AnchorStyles.None;
            this.buttonNewProject.AutoSize = true;
            this.buttonNewProject.Location = new Point(169, 2);
            this.buttonNewProject.Margin = new Padding(2);
            this.buttonNewProject.Name = "buttonNewProject";
            this.buttonNewProject.Size = new Size(163, 36);
            this.buttonNewProject.TabIndex = 40;
            this.buttonNewProject.Text = "Create a New Project";
            this.buttonNewProject.UseVisualStyleBackColor = true;
            this.buttonNewProject.Click += this.ButtonNewProject_Click;
            // 
            // buttonOpenProject
            // 
            this.buttonOpenProject.Anchor = AnchorStyles.None;
            this.buttonOpenProject.AutoSize = true;
            this.buttonOpenProject.Location = new Point(366, 2);
            this.buttonOpenProject.Margin = new Padding(2);
            this.buttonOpenProject.Name = "buttonOpenProject";
            this.buttonOpenProject.Size = new Size(163, 36);
            this.buttonOpenProject.TabIndex = 42;
            this.buttonOpenProject.Text = "Open an Existing Project File";
            this.buttonOpenProject.UseVisualStyleBackColor = true;
            this.buttonOpenProject.Click += this.ButtonOpenProject_Click;
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = AnchorStyles.None;
            this.buttonImport.AutoSize = true;
            this.buttonImport.Location = new Point(563, 2);
            this.buttonImport.Margin = new Padding(2);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new Size(163, 36);
            this.buttonImport.TabIndex = 43;
            this.buttonImport.Text = "Import Data from a Fresco \r\nDevice to build a new Project";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += this.ButtonImport_Click;
            // 
            // labelEditor
            // 
            this.labelEditor.BackColor = Color.Black;
            this.tableLayoutPanel1.SetColumnSpan(this.labelEditor, 10);
            this.labelEditor.Dock = DockStyle.Fill;
            this.labelEditor.Font = WinFormFonts.Header5BoldFont;
            this.labelEditor.ForeColor = Color.White;
            this.labelEditor.Location = new Point(0, 50);
            this.labelEditor.Margin = new Padding(0);
            this.labelEditor.Name = "labelEditor";
            this.labelEditor.Padding = new Padding(10, 0, 0, 0);
            this.labelEditor.Size = new Size(980, 40);
            this.labelEditor.TabIndex = 8;
            this.labelEditor.Text = "Project Editor";
            this.labelEditor.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 5;
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 10);
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.textBoxProjectName, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonPassphrase, 2, 4);
            this.tableLayoutPanel2.Controls.Add(this.enableEncryption, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.textBoxNotes, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.textBoxSystemName, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.textBoxDesigner, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.label11, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.label13, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.textBoxContact, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.labelEncrypt, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.label14, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.label12, 0, 2);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(5, 90);
            this.tableLayoutPanel2.Margin = new Padding(5, 0, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.Padding = new Padding(0, 0, 0, 5);
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 14F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 14F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 14F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 14F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 14F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 14F));
            this.tableLayoutPanel2.Size = new Size(975, 200);
            this.tableLayoutPanel2.TabIndex = 51;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Font = WinFormFonts.ExtraSmallBoldFont;
            this.label2.ForeColor = Color.White;
            this.label2.Location = new Point(5, 11);
            this.label2.Margin = new Padding(5, 0, 0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(98, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Project Name:";
            // 
            // textBoxProjectName
            // 
            this.textBoxProjectName.Anchor = AnchorStyles.Left;
            this.textBoxProjectName.Font = WinFormFonts.ExtraSmallFont;
            this.textBoxProjectName.Location = new Point(109, 8);
            this.textBoxProjectName.Name = "textBoxProjectName";
            this.textBoxProjectName.Size = new Size(228, 22);
            this.textBoxProjectName.TabIndex = 0;
            this.textBoxProjectName.TextChanged += this.TextBoxProjectName_TextChanged;
            // 
            // textBoxNotes
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.textBoxNotes, 2);
            this.textBoxNotes.Dock = DockStyle.Fill;
            this.textBoxNotes.Font = WinFormFonts.ExtraSmallFont;
            this.textBoxNotes.Location = new Point(109, 156);
            this.textBoxNotes.Margin = new Padding(3, 0, 3, 0);
            this.textBoxNotes.Multiline = true;
            this.textBoxNotes.Name = "textBoxNotes";
            this.textBoxNotes.ScrollBars = ScrollBars.Vertical;
            this.textBoxNotes.Size = new Size(863, 39);
            this.textBoxNotes.TabIndex = 35;
            this.textBoxNotes.TextChanged += this.TextBoxNotes_TextChanged;
            // 
            // textBoxSystemName
            // 
            this.textBoxSystemName.Anchor = AnchorStyles.Left;
            this.textBoxSystemName.Font = WinFormFonts.ExtraSmallFont;
            this.textBoxSystemName.Location = new Point(109, 47);
            this.textBoxSystemName.Name = "textBoxSystemName";
            this.textBoxSystemName.Size = new Size(228, 22);
            this.textBoxSystemName.TabIndex = 32;
            this.textBoxSystemName.TextChanged += this.TextBoxSystemName_TextChanged;
            // 
            // textBoxDesigner
            // 
            this.textBoxDesigner.Anchor = AnchorStyles.Left;
            this.textBoxDesigner.Font = WinFormFonts.ExtraSmallFont;
            this.textBoxDesigner.Location = new Point(109, 86);
            this.textBoxDesigner.Name = "textBoxDesigner";
            this.textBoxDesigner.Size = new Size(228, 22);
            this.textBoxDesigner.TabIndex = 33;
            this.textBoxDesigner.TextChanged += this.TextBoxDesigner_TextChanged;
            // 
            // label11
            // 
            this.label11.Anchor = AnchorStyles.Left;
            this.label11.AutoSize = true;
            this.label11.Font = WinFormFonts.ExtraSmallBoldFont;
            this.label11.ForeColor = Color.White;
            this.label11.Location = new Point(5, 50);
            this.label11.Margin = new Padding(5, 0, 0, 0);
            this.label11.Name = "label11";
            this.label11.Size = new Size(99, 16);
            this.label11.TabIndex = 7;
            this.label11.Text = "System Name:";
            // 
            // label13
            // 
            this.label13.Anchor = AnchorStyles.Left;
            this.label13.AutoSize = true;
            this.label13.Font = WinFormFonts.ExtraSmallBoldFont;
            this.label13.ForeColor = Color.White;
            this.label13.Location = new Point(5, 128);
            this.label13.Margin = new Padding(5, 0, 0, 0);
            this.label13.Name = "label13";
            this.label13.Size = new Size(101, 16);
            this.label13.TabIndex = 9;
            this.label13.Text = "Contact Name:";
            // 
            // textBoxContact
            // 
            this.textBoxContact.Anchor = AnchorStyles.Left;
            this.textBoxContact.Font = WinFormFonts.ExtraSmallFont;
            this.textBoxContact.Location = new Point(109, 125);
            this.textBoxContact.Name = "textBoxContact";
            this.textBoxContact.Size = new Size(228, 22);
            this.textBoxContact.TabIndex = 34;
            this.textBoxContact.TextChanged += this.TextBoxContact_TextChanged;
            // 
            // labelEncrypt
            // 
            this.labelEncrypt.Anchor = AnchorStyles.Left;
            this.labelEncrypt.AutoSize = true;
            this.labelEncrypt.Font = WinFormFonts.ExtraSmallBoldFont;
            this.labelEncrypt.ForeColor = Color.White;
            this.labelEncrypt.Location = new Point(5, 128);
            this.labelEncrypt.Margin = new Padding(5, 0, 0, 0);
            this.labelEncrypt.Name = "labelEncrypt";
            this.labelEncrypt.Size = new Size(101, 16);
            this.labelEncrypt.TabIndex = 9;
            this.labelEncrypt.Text = "Encryption:";
            // 
            // buttonPassphrase
            // 
            this.buttonPassphrase.Anchor = AnchorStyles.Left;
            this.buttonPassphrase.Font = WinFormFonts.ExtraSmallFont;
            this.buttonPassphrase.Location = new Point(109, 125);
            this.buttonPassphrase.Name = "textBoxPassphrase";
            this.buttonPassphrase.Size = new Size(228, 22);
            this.buttonPassphrase.TabIndex = 34;
            this.buttonPassphrase.Text = "Change Passphrase";
            this.buttonPassphrase.Click += this.PassphraseButton_Clicked;
            this.buttonPassphrase.AutoSize = true;
            this.buttonPassphrase.Margin = new Padding(2);
            this.buttonPassphrase.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.Anchor = AnchorStyles.Left;
            this.label14.AutoSize = true;
            this.label14.Font = WinFormFonts.ExtraSmallBoldFont;
            this.label14.ForeColor = Color.White;
            this.label14.Location = new Point(3, 167);
            this.label14.Name = "label14";
            this.label14.Size = new Size(96, 16);
            this.label14.TabIndex = 10;
            this.label14.Text = "Project Notes:";
            // 
            // label12
            // 
            this.label12.Anchor = AnchorStyles.Left;
            this.label12.AutoSize = true;
            this.label12.Font = WinFormFonts.ExtraSmallBoldFont;
            this.label12.ForeColor = Color.White;
            this.label12.Location = new Point(5, 89);
            this.label12.Margin = new Padding(5, 0, 0, 0);
            this.label12.Name = "label12";
            this.label12.Size = new Size(68, 16);
            this.label12.TabIndex = 8;
            this.label12.Text = "Designer:";
            // 
            // label5
            // 
            this.label5.BackColor = Color.Black;
            this.tableLayoutPanel1.SetColumnSpan(this.label5, 10);
            this.label5.Dock = DockStyle.Fill;
            this.label5.Font = WinFormFonts.Header5BoldFont;
            this.label5.ForeColor = Color.White;
            this.label5.Location = new Point(0, 300);
            this.label5.Margin = new Padding(0);
            this.label5.Name = "label5";
            this.label5.Padding = new Padding(10, 0, 0, 0);
            this.label5.Size = new Size(980, 40);
            this.label5.TabIndex = 48;
            this.label5.Text = "Recent Projects";
            this.label5.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanelRecentProjects
            // 
            this.flowLayoutPanelRecentProjects.AutoScroll = true;
            this.flowLayoutPanelRecentProjects.BackColor = Color.FromArgb(133, 143, 154);
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanelRecentProjects, 10);
            this.flowLayoutPanelRecentProjects.Dock = DockStyle.Fill;
            this.flowLayoutPanelRecentProjects.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanelRecentProjects.Location = new Point(0, 340);
            this.flowLayoutPanelRecentProjects.Margin = new Padding(0);
            this.flowLayoutPanelRecentProjects.Name = "flowLayoutPanelRecentProjects";
            this.flowLayoutPanelRecentProjects.Size = new Size(980, 255);
            this.flowLayoutPanelRecentProjects.TabIndex = 1;
            this.flowLayoutPanelRecentProjects.WrapContents = false;
            // 
            // labelBackgroundColor
            // 
            this.labelBackgroundColor.AutoSize = true;
            this.labelBackgroundColor.BackColor = Color.FromArgb(73, 85, 109);
            this.tableLayoutPanel1.SetColumnSpan(this.labelBackgroundColor, 10);
            this.labelBackgroundColor.Dock = DockStyle.Fill;
            this.labelBackgroundColor.Location = new Point(0, 40);
            this.labelBackgroundColor.Margin = new Padding(0);
            this.labelBackgroundColor.Name = "labelBackgroundColor";
            this.labelBackgroundColor.Size = new Size(980, 10);
            this.labelBackgroundColor.TabIndex = 49;
            // 
            // labelBackgroundColor1
            // 
            this.labelBackgroundColor1.AutoSize = true;
            this.labelBackgroundColor1.BackColor = Color.FromArgb(73, 85, 109);
            this.tableLayoutPanel1.SetColumnSpan(this.labelBackgroundColor1, 10);
            this.labelBackgroundColor1.Dock = DockStyle.Fill;
            this.labelBackgroundColor1.Location = new Point(0, 290);
            this.labelBackgroundColor1.Margin = new Padding(0);
            this.labelBackgroundColor1.Name = "labelBackgroundColor1";
            this.labelBackgroundColor1.Size = new Size(980, 10);
            this.labelBackgroundColor1.TabIndex = 50;
            // 
            // enableEncryption
            // 
            this.enableEncryption.AutoSize = true;
            this.enableEncryption.Location = new Point(661, 251);
            this.enableEncryption.Name = "enableEncryption";
            this.enableEncryption.Size = new Size(150, 29);
            this.enableEncryption.TabIndex = 36;
            this.enableEncryption.Text = "Enable Project Encryption";
            this.enableEncryption.UseVisualStyleBackColor = true;
            this.enableEncryption.CheckedChanged += this.EnableEncryption_CheckedChanged;
            // 
            // ProjectEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.FromArgb(73, 85, 109);
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "ProjectEditor";
            this.Padding = new Padding(10);
            this.Size = new Size(1000, 615);
            this.Load += this.OnLoad;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
