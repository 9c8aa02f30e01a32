/*
 * Hosts a SceneEditorControl in a dialog for editing one scene of a room. Every PropertyChanged
 * from the editor sets both this form's Dirty flag and the main document's. Done asks the editor
 * to apply its data through FixData, shows any failure messages, then closes. The window's
 * position, size and state are kept in application Settings, where -1 marks an unset value; Load
 * restores them and FormClosing stores them, in both cases only while ScreenUtils reports the form
 * fully on screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Properties;
using PC_Config_Software.Utility;
using Environment = System.Environment;

namespace PC_Config_Software.Scene
{
    public class AddSceneForm : Form
    {
        private readonly MainDocumentClass mainDocument;
        private IContainer components;
        private Button buttonDone;
        private SceneEditorControl sceneEditorControl1;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Room, scene and mainDocument must be non-null or an ArgumentNullException is thrown;
        /// room is only passed on to the editor control.
        /// </summary>
        public AddSceneForm(MainDocumentClass mainDocument, Room.RoomModel room, SceneModel scene)
        {
            if (room == null)
                throw new ArgumentNullException("room", "Room cannot be null");
            Scene = scene ?? throw new ArgumentNullException("scene", "Scene cannot be null");
            this.mainDocument = mainDocument ?? throw new ArgumentNullException("mainDocument", "MainDocument cannot be null");
            Font = WinFormFonts.ExtraSmallFont;
            InitializeComponent();
            if (!Scene.Valid)
            {
                // Saftey clause, ensures valid date if a scene is somehow loaded with an invalid record
                Scene.Valid = true;
                Dirty = true;
            }

            // Runs after the Valid correction above, so the editor is initialized with the
            // corrected scene.
            sceneEditorControl1.Initialize(this.mainDocument, room, scene);
            // window title is scene name
            Text = "Edit Scene (" + Scene.Name + ")";
            // Removing the handler before adding it keeps it attached only once.
            sceneEditorControl1.PropertyChanged -= SceneEditorControl1_PropertyChanged;
            sceneEditorControl1.PropertyChanged += SceneEditorControl1_PropertyChanged;
        }

        public bool Dirty { get; set; }
        public SceneModel Scene { get; set; }

        private void SceneEditorControl1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dirty = true;
            mainDocument.Dirty = true;
        }

        private void ButtonDone_Click(object sender, EventArgs e)
        {
            // FixData returns messages for changes it could not make; null or an empty list means
            // none failed. The form closes in either case.
            List<string> failedDatabaseChanges = sceneEditorControl1.FixData();
            if (failedDatabaseChanges != null && failedDatabaseChanges.Count > 0)
            {
                ShowErrors(failedDatabaseChanges);
            }
            Close();
        }

        // In a method of its own: Mono refuses a whole method that names the WPF message box.
        private static void ShowErrors(List<string> failedDatabaseChanges)
        {
            System.Windows.MessageBox.Show("Errors were encountered while making scene modifications" + Environment.NewLine + string.Join(Environment.NewLine, failedDatabaseChanges), "Scene Modification");
        }

        /// <summary>
        /// Recentres the form and writes -1 to both stored settings, so the next Load skips
        /// restoring position and size.
        /// </summary>
        private void ResetScreen()
        {
            AutoSize = true;
            CenterToScreen();
            WindowState = FormWindowState.Normal;

            Properties.Settings.Default.SceneEditorScreenPosition = new Point(-1, -1);
            Properties.Settings.Default.SceneEditorScreenSize = new Size(-1, -1);
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Position is restored only when both X and Y are set, but size is restored when either
        /// dimension is set: a stored size of (-1, 400) is still applied. If the result is not
        /// fully on screen, ResetScreen undoes it.
        /// </summary>
        private void AddSceneForm_Load(object sender, EventArgs e)
        {
            if (Settings.Default.SceneEditorScreenPosition.X != -1)
            {
                if (Settings.Default.SceneEditorScreenPosition.Y != -1)
                {
                    Location = Settings.Default.SceneEditorScreenPosition;
                }
            }

            WindowState = Settings.Default.SceneEditorWindowState;

            if (Settings.Default.SceneEditorScreenSize.Height != -1 || Settings.Default.SceneEditorScreenSize.Width != -1)
            {
                Size = Settings.Default.SceneEditorScreenSize;
            }

            if (!ScreenUtils.IsAllOnScreen(this))
            {
                ResetScreen();
            }
        }

        /// <summary>
        /// When the form is not fully on screen nothing is saved, and the previously stored values
        /// remain.
        /// </summary>
        private void AddSceneForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ScreenUtils.IsAllOnScreen(this))
            {
                Settings.Default.SceneEditorScreenPosition = Location;
                Settings.Default.SceneEditorScreenSize = Size;
                Settings.Default.SceneEditorWindowState = WindowState;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// One table column: the editor fills the first row and takes all spare height, and the
        /// Done button sits in an auto-sized row below it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSceneForm));
            this.buttonDone = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.sceneEditorControl1 = new PC_Config_Software.Scene.SceneEditorControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDone
            // 
            this.buttonDone.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonDone.AutoSize = true;
            this.buttonDone.Location = new System.Drawing.Point(523, 514);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(56, 29);
            this.buttonDone.TabIndex = 6;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            this.buttonDone.Click += new System.EventHandler(this.ButtonDone_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.sceneEditorControl1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonDone, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1102, 546);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // sceneEditorControl1
            // 
            this.sceneEditorControl1.AutoSize = true;
            this.sceneEditorControl1.CurrentSceneId = -1;
            this.sceneEditorControl1.CurrentSceneName = null;
            this.sceneEditorControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sceneEditorControl1.Location = new System.Drawing.Point(0, 0);
            this.sceneEditorControl1.Margin = new System.Windows.Forms.Padding(0);
            this.sceneEditorControl1.Name = "sceneEditorControl1";
            this.sceneEditorControl1.Scene = null;
            this.sceneEditorControl1.Size = new System.Drawing.Size(1102, 511);
            this.sceneEditorControl1.TabIndex = 14;
            // 
            // AddSceneForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.ClientSize = new System.Drawing.Size(1122, 566);
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "AddSceneForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddSceneForm_FormClosing);
            this.Load += new System.EventHandler(this.AddSceneForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
