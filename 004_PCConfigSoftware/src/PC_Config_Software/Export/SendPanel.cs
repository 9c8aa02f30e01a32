/*
 * Sends a binary to hardware: when the base panel raises TransferData, a modal SendBinaryForm
 * opens aimed at the selected drive for Mark64 transfers, or at the discovered controller
 * otherwise. An OK result makes MainDocument add the hardware.
 */
using System;
using System.Windows.Forms;
using FrescoService.Network;
using PC_Config_Software.Transfer;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Export
{
    public class SendPanel : TransferPanel
    {
        public SendPanel() : base(false)
        {
            InitializeComponent();
        }

        protected override void ButtonCancel_Click(object sender, EventArgs e)
        {
            MainDocument.CancelPressed();
        }

        /// <summary>
        /// Hooks the send handler to the base panel's TransferData event.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Name = nameof(SendPanel);
            TransferData += SendPanel_TransferData;
            ResumeLayout(false);
        }
    
        private void SendPanel_TransferData(object sender, EventArgs e)
        {
            ErrorHandler.SumarizeMessages = true;
            EnableButtons(false);
            SendBinaryForm sendForm = null;
            try {
                if (TransferType == TransferType.Mark64) {
                    // With no target, summarizing stops and the buttons come back before
                    // returning, so the panel stays usable and no dialog opens.
                    if (SelectedDrive == null) {
                        ErrorHandler.SumarizeMessages = false;
                        EnableButtons(true);
                        return;
                    }
                    sendForm = new SendBinaryForm(MainDocument, SelectedDrive);
                }
                else {
                    if (DiscoveredController == null) {
                        ErrorHandler.SumarizeMessages = false;
                        EnableButtons(true);
                        return;
                    }
                    sendForm = new SendBinaryForm(MainDocument, DiscoveredController);
                }
                // Summarizing ends first so messages gathered while building the form are shown
                // before the modal dialog.
                ErrorHandler.SumarizeMessages = false;
                ErrorHandler.DisplaySummarizedMessages();
                var result = sendForm.ShowDialog(this);
                EnableButtons(true);
                if (result == DialogResult.OK) {
                    MainDocument.DoHardwareAdd();
                }
            }
            finally {
                // ShowDialog leaves the form undisposed on close; it is null after an early
                // return.
                sendForm?.Dispose();
            }
        }
    }
}
