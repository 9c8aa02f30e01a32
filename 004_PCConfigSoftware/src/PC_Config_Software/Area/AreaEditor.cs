namespace PC_Config_Software.Area
{
    #region References

    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows.Forms;

    using PC_Config_Software.App;
    using PC_Config_Software.OrgTree;
    using PC_Config_Software.Utility;

    #endregion

    /// <summary>
    ///     User Interface Control to Edit Areas
    /// </summary>
    public partial class AreaEditor : UserControl
    {
        /// <summary>
        /// While true, the Dirty setter ignores writes, so filling fields from code does not enable
        /// Save.
        /// </summary>
        private bool suppressDirtyIndicator;
        private bool dirty;

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="AreaEditor" /> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public AreaEditor(MainDocumentClass document)
        {
            this.MainDocument = document;
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the main document.
        /// </summary>
        /// <value>The main document.</value>
        public MainDocumentClass MainDocument
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [dirty].
        /// </summary>
        /// <value><c>true</c> if [dirty]; otherwise, <c>false</c>.</value>
        private bool Dirty
        {
            get
            {
                return this.dirty;
            }

            set
            {
                if (!this.suppressDirtyIndicator)
                {
                    // Keeps the Save button enabled exactly when the editor holds unsaved input.
                    this.buttonSave.Enabled = this.dirty = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Initializes the Area Control with the Stored Data from the Org Tree Node.
        /// </summary>
        /// <param name="node">the Organizational Tree Node selected</param>
        public void Initialize(OrgTreeNode node)
        {
            // This page must have never been used, so set to not dirty
            this.Dirty = false;
            this.comboBoxId.Items.Clear();

            // An existing area may only be renamed: its id is shown alone and locked. Any other
            // node opens the editor in new-area mode.
            if (node.NodeType == Constants.OrgTreeNodeType.Area)
            {
                // Setting SelectedIndex and Text raises handlers that set Dirty, so they are
                // suppressed while the fields are filled.
                this.BeginUpdating();

                AreaModel areaOrg = (AreaModel)node.OrgObject;
                this.comboBoxId.Items.Add(areaOrg.Id);
                this.comboBoxId.SelectedIndex = 0;
                this.comboBoxId.Enabled = false;

                this.textBoxName.Text = areaOrg.Name;
                this.buttonDelete.Enabled = true;
                this.buttonSave.Text = "Update";
                this.labelAreaId.Text = "Area ID:";

                this.EndUpdating();
            }
            else
            {
                // New-area mode is not wrapped in BeginUpdating. Selecting the first id and
                // setting the name therefore leave Save enabled at once.
                byte newAreaId = this.MainDocument.SystemData.Areas.GetNewAreaUniqueId();
                if (newAreaId > 99)
                {
                    ErrorHandler.ErrorMessage(
                        "Too Many Areas Exist, Unable to add a new one",
                        ErrorTypes.InvalidData,
                        MethodBase.GetCurrentMethod().Name,
                        null,
                        TraceEventType.Error);
                    this.Visible = false;
                }

                this.comboBoxId.Items.Add(newAreaId);
                // Offers every other free id above the first one, up to 99. For example, areas
                // 0,1,2,5 give 3, then 4 and 6 to 99.
                for (byte index = (byte)(newAreaId + 1); index < 100; index++)
                {
                    if (this.MainDocument.SystemData.Areas.GetArea(index) == null)
                    {
                        this.comboBoxId.Items.Add(index);
                    }
                }

                this.comboBoxId.SelectedIndex = 0;
                this.comboBoxId.Enabled = true;

                this.textBoxName.Text = "Area " + newAreaId;
                this.buttonDelete.Enabled = false;
                this.buttonSave.Text = "Add";
                this.labelAreaId.Text = "New Area ID:";
            }
        }

        /// <summary>
        ///     Called From the MainForm to coordinate saving the data on Exit
        /// </summary>
        /// <returns></returns>
        public bool OnExit()
        {
            // Saving on exit is left to the document; the result is passed back to the caller.
            return this.MainDocument.SaveDirtyData();
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Saves the data.
        /// </summary>
        private void SaveData()
        {
            // In new-area mode the combo items are boxed bytes, and unboxing needs the exact type.
            // GetArea then receives it widened to int.
            AreaModel area = this.MainDocument.SystemData.Areas.GetArea((byte)this.comboBoxId.SelectedItem);
            if (area != null)
            {
                area.Name = this.textBoxName.Text;
                this.MainDocument.Dirty = true;
            }
            else
            {
                area = new AreaModel() { Id = (byte)this.comboBoxId.SelectedItem, Name = this.textBoxName.Text };
                // Add returns false when an equal area already exists. The document is still
                // marked dirty.
                this.MainDocument.SystemData.Areas.Add(area);
                this.MainDocument.Dirty = true;
            }

            // Clears only the editor's own flag after the change has been handed to the document.
            this.Dirty = false;
        }

        /// <summary>
        ///     Begins the updating.
        /// </summary>
        private void BeginUpdating()
        {
            this.suppressDirtyIndicator = true;
        }

        /// <summary>
        ///     Ends the updating.
        /// </summary>
        private void EndUpdating()
        {
            this.suppressDirtyIndicator = false;
        }

        #endregion

        #region On Event Function Callbacks

        /// <summary>
        ///     Text Changed Event -> Set the Dirty Indication to Save the Data
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void TextBoxName_TextChanged(object sender, EventArgs e)
        {
            this.Dirty = true;
        }

        /// <summary>
        ///     Save Button Pushed -> Save the Data and Hide the Edit Control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            this.SaveData();
            this.Visible = false;
        }

        /// <summary>
        ///     Cancel Button Pushed -> Hide the Edit Control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Cancel_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        /// <summary>
        ///     Button Delete Event -> Remove this Area From the Collection and Hide the Edit Control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            this.MainDocument.SystemData.Areas.Delete((byte)this.comboBoxId.SelectedItem);
            this.Visible = false;
        }

        /// <summary>
        ///     Combo Box Id Select Item Changed -> Fill the Name with the Generic Name "Area &lt;Id&gt;"
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ComboBoxId_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte index = (byte)this.comboBoxId.SelectedItem;
            // Picking another id replaces any typed name with the default "Area <id>".
            this.textBoxName.Text = "Area " + index;
            this.Dirty = true;
        }

        #endregion
    }
}
