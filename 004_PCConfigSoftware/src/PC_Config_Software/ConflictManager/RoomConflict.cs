/*
 * A one-row WinForms control lets the user decide how one conflicting room in an area is handled:
 * skip it, overwrite the existing room, or give it a new room id. The caller reads the choice back
 * through Resolution and UpdateController. Choosing a new id opens a modal picker that refuses any
 * id already taken in the same area. The picked id is written into the shared newAreaRooms list in
 * place of this control's previous pick, so any later picker that reads that list treats it as
 * reserved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Core;
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Room;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;

namespace PC_Config_Software.ConflictManager
{
    public class RoomConflict : UserControl, IConflictControlInterface
    {
        #region Fields

        /// <summary>
        /// Room assignments chosen while resolving conflicts. This is the caller's own list, not a
        /// copy, so adds and removes made here are visible to the caller and to anything else
        /// holding the same list.
        /// </summary>
        private readonly List<AreaRoom> newAreaRooms;

        /// <summary>
        /// The id most recently picked for this room. It is 0 until the first pick, and the
        /// NewRoomId setter uses it to find the entry it replaces.
        /// </summary>
        private uint newRoomId;

        /// <summary>
        /// Room assignments already in use. This list is only read here, to build the set of
        /// reserved ids for this area.
        /// </summary>
        private readonly List<AreaRoom> usedAreaRooms;

        #endregion

        #region Constructors

        public RoomConflict ( AreaModel area, RoomModel room, List<AreaRoom> usedAreaRooms, List<AreaRoom> newAreaRooms )
        {
            this.Area = area;
            this.Room = room;
            this.usedAreaRooms = usedAreaRooms;
            this.newAreaRooms = newAreaRooms;

            // InitializeComponent must run before the label and radio buttons are touched, because
            // it creates them and wires their CheckedChanged handlers.
            InitializeComponent ( );

            // Checking the Ignore button next raises OnRadioButtonIgnoreCheckedChanged, which
            // disables the Update Controllers box, so a new control starts with that box greyed
            // out.
            labelObjectName.Text = room.Name;
            // don't import selected by default
            this.radioButtonIgnore.Checked = true;
        }

        #endregion

        #region Properties

        public AreaModel Area { get; }

        /// <summary>
        /// Setting the id swaps this control's entry in newAreaRooms: it removes the pairing of
        /// this area with the previous id, as matched by AreaRoom equality, then adds the pairing
        /// with the new id and updates the button caption. Example: area 5 with previous id 0, set
        /// to 3, tries to remove (5, 0) and adds (5, 3); setting 7 next tries to remove (5, 3) and
        /// adds (5, 7).
        /// </summary>
        public uint NewRoomId
        {
            get { return this.newRoomId; }
            set
            {
                // remove last
                var areaRoom = new AreaRoom( ) { Area = Area.Id, Room = this.newRoomId };
                // The removal must happen before the field is overwritten, because afterwards the
                // old id is gone and the stale pairing can no longer be built.
                this.newAreaRooms.Remove ( areaRoom );

                // update new room ID
                this.newRoomId = value;

                //  insert in new order
                areaRoom.Area = Area.Id;
                // The same local object is refilled with the new id and then added to the list.
                areaRoom.Room = this.newRoomId;
                this.newAreaRooms.Add ( areaRoom );
                // The caption shows whatever RoomNumberConvert.RoomLetter returns for the new id,
                // so the user sees the current pick on the button.
                buttonReassign.Text = "Room " + RoomNumberConvert.RoomLetter ( this.newRoomId );
            }
        }

        /// <summary>
        /// The getter checks Ignore, then Overwrite, then Reassign. Radio buttons in one container
        /// are mutually exclusive, so at most one matches, and Invalid is returned only when none
        /// is checked.
        /// </summary>
        public ConflictResolution Resolution
        {
            get
            {
                if ( radioButtonIgnore.Checked ) return ConflictResolution.Ignore;
                if ( radioButtonOverwrite.Checked ) return ConflictResolution.Overwrite;
                if ( radioButtonReassign.Checked ) return ConflictResolution.Update;
                return ConflictResolution.Invalid;
            }
            set
            {
                // Any value other than the three listed, such as Invalid, leaves the radio buttons
                // unchanged.
                switch ( value )
                {
                    case ConflictResolution.Ignore:
                        radioButtonIgnore.Checked = true;
                        break;
                    case ConflictResolution.Overwrite:
                        radioButtonOverwrite.Checked = true;
                        break;
                    case ConflictResolution.Update:
                        radioButtonReassign.Checked = true;
                        break;
                }
            }
        }

        public RoomModel Room { get; }

        /// <summary>
        /// Reflects only the current state of the check box.
        /// </summary>
        public bool UpdateController => checkBoxUpdateControllers.Checked;

        #endregion

        #region Methods

        #region Methods: Events

        /// <summary>
        /// Lets the user change a pick already made; the button is enabled only while Reassign is
        /// selected.
        /// </summary>
        private void ButtonReassign_Click ( object sender, EventArgs e )
        {
            SelectNewRoom ( );
        }

        /// <summary>
        /// This handler runs both when Reassign becomes checked and when it becomes unchecked. Only
        /// the checked case enables the controller box and opens the picker at once, while the
        /// button and label follow the checked state in both cases.
        /// </summary>
        private void RadioButtonReassign_CheckedChanged ( object sender, EventArgs e )
        {
            if ( radioButtonReassign.Checked )
            {
                checkBoxUpdateControllers.Enabled = true;
                SelectNewRoom ( );
            }

            buttonReassign.Enabled = radioButtonReassign.Checked;
            labelChangeTo.Enabled = radioButtonReassign.Checked;
        }

        /// <summary>
        /// Collects the ids reserved in this area from both lists and keeps reopening the picker
        /// until the user chooses an id outside that set. The only way out of the loop is such a
        /// choice.
        /// </summary>
        private void SelectNewRoom ( )
        {
            // Distinct drops ids that appear in both lists. The result also contains this
            // control's own current pick, since it sits in newAreaRooms, so picking the same id
            // again is refused. Example: used rooms {1, 2} plus new room {3} in this area give [1,
            // 2, 3].
            var reservedRooms = usedAreaRooms
                .Where ( a => Area.Id == a.Area )
                .Select ( a => a.Room )
                .Concat (
                    newAreaRooms
                        .Where ( a => Area.Id == a.Area )
                        .Select ( a => a.Room ) )
                .Distinct ( )
                .ToList ( );

            // Continuing the example: choosing 2 shows "already in use" and reopens the picker,
            // while choosing 4 ends the loop and sets NewRoomId to 4.
            uint ? newRoomId = null;
            do
            {
                // Each pass shows a fresh modal picker owned by the main window, seeded with the
                // current id and the reserved list. The result is read through the selector on the
                // view model's RoomId.
                newRoomId = new SelectRoomView ( new SelectRoomViewModel ( FirmwareObjType.OBJ_TYPE_ROOM, this.newRoomId, reservedRooms ) )
                    .ShowDialog<SelectRoomView, uint ? > ( x => x.Model.RoomId, AppWindow.MainApp );

                // A null result means no id was chosen; the user is told and the picker opens
                // again.
                if ( !newRoomId.HasValue )
                {
                    System.Windows.MessageBox.Show ( "Please select a room ID", "Error", MessageBoxButton.OK, MessageBoxImage.Hand );
                    // In a do-while, continue jumps to the while test, which is true for null, so
                    // the loop repeats without reaching the reserved check.
                    continue;
                }

                // A reserved id only triggers the message here; the while condition below is what
                // forces another pass.
                if ( reservedRooms.Contains ( newRoomId.Value ) == true )
                {
                    System.Windows.MessageBox.Show ( "Room ID is already in use", "Error", MessageBoxButton.OK, MessageBoxImage.Hand );
                }
            } while ( newRoomId.HasValue == false || reservedRooms.Contains ( newRoomId.Value ) == true );
            
            // This line is reached only with a value that is not reserved, so reading Value cannot
            // fail. The setter then updates newAreaRooms and the caption.
            NewRoomId = newRoomId.Value;
        }

        /// <summary>
        /// Only the checked transition matters here; unchecking Ignore leaves the box alone, and
        /// the handler of whichever button became checked sets it instead.
        /// </summary>
        private void OnRadioButtonIgnoreCheckedChanged ( object sender, EventArgs e )
        {
            if ( radioButtonIgnore.Checked )
                checkBoxUpdateControllers.Enabled = false;
        }

        /// <summary>
        /// Same rule as for Ignore: overwriting keeps the room id, so the controller option is
        /// disabled.
        /// </summary>
        private void OnRadioButtonOverwriteCheckedChanged ( object sender, EventArgs e )
        {
            if ( radioButtonOverwrite.Checked )
                checkBoxUpdateControllers.Enabled = false;
        }

        #endregion

        #region Methods: Initialization

        #region Methods: Initialization: IDisposable

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose ( bool disposing )
        {
            // When disposing is false the call comes from a finalizer, so managed components are
            // left alone and only the base cleanup runs.
            if ( disposing && ( components != null ) )
            {
                components.Dispose ( );
            }
            base.Dispose ( disposing );
        }

        #endregion

        #region Initialization

        private void InitializeComponent ( )
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelObjectName = new System.Windows.Forms.Label();
            this.radioButtonIgnore = new System.Windows.Forms.RadioButton();
            this.radioButtonOverwrite = new System.Windows.Forms.RadioButton();
            this.radioButtonReassign = new System.Windows.Forms.RadioButton();
            this.buttonReassign = new System.Windows.Forms.Button();
            this.labelChangeTo = new System.Windows.Forms.Label();
            this.checkBoxUpdateControllers = new System.Windows.Forms.CheckBox();
            // Layout is suspended on the panel and the control while children are added, then
            // resumed once at the end to avoid repeated relayouts.
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // The seven columns hold the name, three radio buttons, the "Change to:" label, the
            // button and the check box. Columns 4 and 6 use the default ColumnStyle, which sizes
            // to content, and the rest share the remaining width by percent.
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20.00001F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.labelObjectName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonIgnore, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonOverwrite, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonReassign, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonReassign, 5, 0);
            // The label is placed in column 4 and the button in column 5, so "Change to:" appears
            // before the button even though it is added after it.
            this.tableLayoutPanel1.Controls.Add(this.labelChangeTo, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxUpdateControllers, 6, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(636, 29);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelObjectName
            // 
            this.labelObjectName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelObjectName.AutoSize = true;
            this.labelObjectName.Font = App.WinFormFonts.ExtraSmallBoldFont;
            this.labelObjectName.Location = new System.Drawing.Point(3, 8);
            this.labelObjectName.Name = "labelObjectName";
            this.labelObjectName.Size = new System.Drawing.Size(84, 13);
            this.labelObjectName.TabIndex = 0;
            this.labelObjectName.Text = "Sample Name";
            // 
            // radioButtonIgnore
            // 
            this.radioButtonIgnore.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.radioButtonIgnore.AutoSize = true;
            this.radioButtonIgnore.Location = new System.Drawing.Point(93, 6);
            this.radioButtonIgnore.Name = "radioButtonIgnore";
            this.radioButtonIgnore.Size = new System.Drawing.Size(84, 17);
            this.radioButtonIgnore.TabIndex = 1;
            this.radioButtonIgnore.TabStop = true;
            this.radioButtonIgnore.Text = "Do Not Import";
            this.radioButtonIgnore.UseVisualStyleBackColor = true;
            this.radioButtonIgnore.CheckedChanged += new System.EventHandler(this.OnRadioButtonIgnoreCheckedChanged);
            // 
            // radioButtonOverwrite
            // 
            this.radioButtonOverwrite.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.radioButtonOverwrite.AutoSize = true;
            this.radioButtonOverwrite.Location = new System.Drawing.Point(183, 6);
            this.radioButtonOverwrite.Name = "radioButtonOverwrite";
            this.radioButtonOverwrite.Size = new System.Drawing.Size(84, 17);
            this.radioButtonOverwrite.TabIndex = 2;
            this.radioButtonOverwrite.TabStop = true;
            this.radioButtonOverwrite.Text = "Overwrite existing";
            this.radioButtonOverwrite.UseVisualStyleBackColor = true;
            this.radioButtonOverwrite.CheckedChanged += new System.EventHandler(this.OnRadioButtonOverwriteCheckedChanged);
            // 
            // radioButtonReassign
            // 
            this.radioButtonReassign.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.radioButtonReassign.AutoSize = true;
            this.radioButtonReassign.Location = new System.Drawing.Point(273, 6);
            this.radioButtonReassign.Name = "radioButtonReassign";
            this.radioButtonReassign.Size = new System.Drawing.Size(84, 17);
            this.radioButtonReassign.TabIndex = 3;
            this.radioButtonReassign.TabStop = true;
            this.radioButtonReassign.Text = "Reassign room ID";
            this.radioButtonReassign.UseVisualStyleBackColor = true;
            this.radioButtonReassign.CheckedChanged += new System.EventHandler(this.RadioButtonReassign_CheckedChanged);
            // 
            // buttonReassign
            // 
            this.buttonReassign.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonReassign.AutoSize = true;
            // The button starts disabled to match the default Ignore choice;
            // RadioButtonReassign_CheckedChanged enables it.
            this.buttonReassign.Enabled = false;
            this.buttonReassign.Location = new System.Drawing.Point(428, 3);
            this.buttonReassign.Name = "buttonReassign";
            this.buttonReassign.Size = new System.Drawing.Size(84, 23);
            this.buttonReassign.TabIndex = 4;
            this.buttonReassign.Text = "Change Room ID";
            this.buttonReassign.UseVisualStyleBackColor = true;
            this.buttonReassign.Click += new System.EventHandler(this.ButtonReassign_Click);
            // 
            // labelChangeTo
            // 
            this.labelChangeTo.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelChangeTo.AutoSize = true;
            // Disabled for the same reason as the reassign button, and toggled by the same
            // handler.
            this.labelChangeTo.Enabled = false;
            this.labelChangeTo.Location = new System.Drawing.Point(363, 8);
            this.labelChangeTo.Name = "labelChangeTo";
            this.labelChangeTo.Size = new System.Drawing.Size(59, 13);
            this.labelChangeTo.TabIndex = 5;
            this.labelChangeTo.Text = "Change to:";
            // 
            // checkBoxUpdateControllers
            // 
            this.checkBoxUpdateControllers.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.checkBoxUpdateControllers.AutoSize = true;
            this.checkBoxUpdateControllers.Location = new System.Drawing.Point(519, 6);
            this.checkBoxUpdateControllers.Name = "checkBoxUpdateControllers";
            this.checkBoxUpdateControllers.Size = new System.Drawing.Size(113, 17);
            this.checkBoxUpdateControllers.TabIndex = 6;
            this.checkBoxUpdateControllers.Text = "Update Controllers";
            this.checkBoxUpdateControllers.UseVisualStyleBackColor = true;
            // 
            // RoomConflict
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // A transparent background lets the parent's colour show through each conflict row.
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "RoomConflict";
            this.Size = new System.Drawing.Size(636, 29);
            // Layout is resumed without an immediate pass, then PerformLayout runs once on the
            // inner panel and then on the control.
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion

        #endregion

        #region Components

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelObjectName;
        private System.Windows.Forms.RadioButton radioButtonIgnore;
        private System.Windows.Forms.RadioButton radioButtonOverwrite;
        private System.Windows.Forms.RadioButton radioButtonReassign;
        private System.Windows.Forms.Button buttonReassign;
        private System.Windows.Forms.Label labelChangeTo;
        private System.Windows.Forms.CheckBox checkBoxUpdateControllers;

        #endregion
    }
}
