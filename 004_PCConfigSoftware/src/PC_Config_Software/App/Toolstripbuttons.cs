/*
 * A WPF toolbar control that turns presses on its buttons into public events and lets the hosting
 * window enable, disable or check those buttons by a short string key. Each private handler
 * forwards to a protected virtual On method that raises the matching event with EventArgs.Empty.
 * Subclasses can override those On methods to change or suppress the raising. The ADR button is
 * the exception: its handler invokes its event directly. The host subscribes to the events it
 * cares about and calls the three key-based methods to keep button state in step with what the
 * user may do next.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PC_Config_Software.App {
    /// <summary>
    ///     Interaction logic for Toolstripbuttons.xaml
    /// </summary>
    public partial class Toolstripbuttons : UserControl {
        /// <summary>
        /// InitializeComponent builds the buttons declared in the control's markup, so the btn
        /// fields used below are null until this has run and must not be touched from field
        /// initializers.
        /// </summary>
        public Toolstripbuttons() => this.InitializeComponent();

        /// <summary>
        /// Each event has no payload, so a subscriber learns only which button fired it and must
        /// read any context from its own state; an event with no subscribers is simply skipped by
        /// the null-conditional invoke.
        /// </summary>
        public event EventHandler ExecuteMethod_Zones;
        public event EventHandler ExecuteMethod_Group;
        public event EventHandler ExecuteMethod_Rooms;
        public event EventHandler ExecuteMethod_NewSchedule;
        public event EventHandler ExecuteMethod_Script;
        public event EventHandler ExecuteMethod_Proj;
        public event EventHandler ExecuteMethod_HW;
        public event EventHandler ExecuteMethod_Save;
        public event EventHandler ExecuteMethod_Input;
        public event EventHandler ExecuteMethod_Output;
        public event EventHandler ExecuteMethod_Send;
        public event EventHandler ExecuteMethod_DMX;
        public event EventHandler ExecuteMethod_Mapping;
        public event EventHandler ExecuteMethod_BACnet;
        /// <summary>
        /// Raised straight from BtnADR_Click rather than through a protected On method, so
        /// overriding in a subclass cannot intercept it.
        /// </summary>
        public event EventHandler ExecuteMethod_ADR;

        /// <summary>
        /// Keys are matched case-sensitively and exactly, so "Save" or " save" falls through every
        /// case and changes nothing, with no exception or feedback; the same holds for the two
        /// methods below.
        /// </summary>
        public void EnableButton(string btn) {
            switch (btn) {
                // Enabling a button that is already enabled is harmless, so callers may repeat
                // this without tracking the current state.
                case "save":
                    this.btnSave.IsEnabled = true;
                    break;
                case "hw":
                    this.btnHW.IsEnabled = true;
                    break;
                case "group":
                    this.btnGroup.IsEnabled = true;
                    break;
                case "zone":
                    this.btnZones.IsEnabled = true;
                    break;
                case "room":
                    this.btnRooms.IsEnabled = true;
                    break;
                case "input":
                    this.btnInput.IsEnabled = true;
                    break;
                case "output":
                    this.btnOutput.IsEnabled = true;
                    break;
                case "dmx":
                    this.btnDMX.IsEnabled = true;
                    break;
                case "script":
                    this.btnScripts.IsEnabled = true;
                    break;
                // The "export" key only toggles availability here; no click handler for this
                // button appears in this class, so enabling it raises nothing from this control.
                case "export":
                    this.btnExport.IsEnabled = true;
                    break;
                case "mapping":
                    this.btnMapping.IsEnabled = true;
                    break;
                case "bacnet":
                    this.btnBACnet.IsEnabled = true;
                    break;
                case "adr":
                    this.btnADR.IsEnabled = true;
                    break;
                case "newschedule":
                    this.btnNewScheduler.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors EnableButton key for key; "proj" and any key for the send button are accepted by
        /// neither method, so those buttons keep whatever enabled state the markup gives them.
        /// </summary>
        public void DisableButton(string btn) {
            switch (btn) {
                case "save":
                    this.btnSave.IsEnabled = false;
                    break;
                case "hw":
                    this.btnHW.IsEnabled = false;
                    break;
                case "group":
                    this.btnGroup.IsEnabled = false;
                    break;
                case "zone":
                    this.btnZones.IsEnabled = false;
                    break;
                case "room":
                    this.btnRooms.IsEnabled = false;
                    break;
                case "input":
                    this.btnInput.IsEnabled = false;
                    break;
                case "output":
                    this.btnOutput.IsEnabled = false;
                    break;
                case "dmx":
                    this.btnDMX.IsEnabled = false;
                    break;
                case "newschedule":
                    this.btnNewScheduler.IsEnabled = false;
                    break;
                case "script":
                    this.btnScripts.IsEnabled = false;
                    break;
                case "export":
                    this.btnExport.IsEnabled = false;
                    break;
                case "mapping":
                    this.btnMapping.IsEnabled = false;
                    break;
                case "bacnet":
                    this.btnBACnet.IsEnabled = false;
                    break;
                case "adr":
                    this.btnADR.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Only sets IsChecked to true and never clears the other buttons, so any "one checked at a
        /// time" behaviour has to come from the buttons themselves or the caller. Unlike the two
        /// methods above, it accepts "proj" but not "save".
        /// </summary>
        public void SetCheckedButton(string btn) {
            switch (btn) {
                case "proj":
                    this.btnProj.IsChecked = true;
                    break;
                case "hw":
                    this.btnHW.IsChecked = true;
                    break;
                case "group":
                    this.btnGroup.IsChecked = true;
                    break;
                case "zone":
                    this.btnZones.IsChecked = true;
                    break;
                case "room":
                    this.btnRooms.IsChecked = true;
                    break;
                case "input":
                    this.btnInput.IsChecked = true;
                    break;
                case "output":
                    this.btnOutput.IsChecked = true;
                    break;
                case "dmx":
                    this.btnDMX.IsChecked = true;
                    break;
                // Setting IsChecked from false to true makes WPF raise the Checked event, which
                // runs BtnNewScheduler_Checked and so fires ExecuteMethod_NewSchedule; calling
                // SetCheckedButton("newschedule") from inside that event's handler therefore
                // re-raises it only if the button was unchecked in between.
                case "newschedule":
                    this.btnNewScheduler.IsChecked = true;
                    break;
                case "script":
                    // Same as "newschedule": checking the scripts button programmatically fires
                    // ExecuteMethod_Script. The buttons wired to Click do not raise their events
                    // when checked this way.
                    this.btnScripts.IsChecked = true;
                    break;
                case "export":
                    this.btnExport.IsChecked = true;
                    break;
                case "mapping":
                    this.btnMapping.IsChecked = true;
                    break;
                case "bacnet":
                    this.btnBACnet.IsChecked = true;
                    break;
                case "adr":
                    this.btnADR.IsChecked = true;
                    break;
            }
        }


        /// <summary>
        /// The null-conditional invoke reads the delegate once, so a subscriber removed on another
        /// thread between the check and the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnExecuteMethod_Zones() {
            this.ExecuteMethod_Zones?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Group() {
            this.ExecuteMethod_Group?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Rooms() {
            this.ExecuteMethod_Rooms?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_NewSchedule() {
            this.ExecuteMethod_NewSchedule?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Script() {
            this.ExecuteMethod_Script?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Proj() {
            this.ExecuteMethod_Proj?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_HW() {
            this.ExecuteMethod_HW?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Save() {
            this.ExecuteMethod_Save?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Input() {
            this.ExecuteMethod_Input?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Output() {
            this.ExecuteMethod_Output?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The send button has an event and handler but no key in the enable, disable or check
        /// methods, so its state cannot be driven from the host through them.
        /// </summary>
        protected virtual void OnExecuteMethod_Send() {
            this.ExecuteMethod_Send?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_DMX() {
            this.ExecuteMethod_DMX?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_Mapping() {
            this.ExecuteMethod_Mapping?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExecuteMethod_BACnet() {
            this.ExecuteMethod_BACnet?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Click handlers fire for user presses, and also for Button.Click raised through
        /// automation, but not for IsChecked changes made in code.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Save();
        }

        private void BtnSend_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Send();
        }

        private void BtnProj_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Proj();
        }

        private void BtnHW_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_HW();
        }

        private void BtnInput_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Input();
        }

        private void BtnOutput_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Output();
        }

        private void BtnDMX_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_DMX();
        }

        private void BtnZones_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Zones();
        }

        private void BtnGroup_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Group();
        }

        private void BtnRooms_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Rooms();
        }

        /// <summary>
        /// Wired to Checked instead of Click, so this fires whenever the button becomes checked, by
        /// the user or by SetCheckedButton, and does not fire when a press unchecks it.
        /// </summary>
        private void BtnNewScheduler_Checked(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_NewSchedule();
        }

        /// <summary>
        /// Like the scheduler handler, this reacts to the button becoming checked. A second press
        /// that unchecks it raises no event.
        /// </summary>
        private void BtnScripts_Checked(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Script();
        }

        private void BtnMapping_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_Mapping();
        }

        private void BtnBACnet_Click(object sender, RoutedEventArgs e) {
            this.OnExecuteMethod_BACnet();
        }

        /// <summary>
        /// Invokes the event directly with the same null-conditional pattern, bypassing any
        /// protected hook, so it behaves like the other buttons except that a subclass cannot
        /// override it.
        /// </summary>
        private void BtnADR_Click(object sender, RoutedEventArgs e) {
            this.ExecuteMethod_ADR?.Invoke(this, EventArgs.Empty);
        }
    }
}
