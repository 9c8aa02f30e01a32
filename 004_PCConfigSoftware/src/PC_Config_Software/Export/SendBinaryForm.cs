/*
 * Shows a modal progress dialog that runs a project transfer on a BackgroundWorker and reports the
 * outcome. The constructor taking a drive path sends over USB. The one taking a discovered
 * controller sends over the network through an EthernetExport created in the Load handler, because
 * it needs the screen the form is on. The worker starts when the form is shown, after Load, so
 * that exporter exists before DoWork runs. The completion handler picks the message and a stored
 * dialog result, and the Close button, hidden until then, hands that result back to the caller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.Transfer;
using PC_Config_Software.Transfer.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Export
{
    public class SendBinaryForm : Form
    {
        /// <summary>
        /// Non-null selects the USB transfer in DoWork and the USB success message; otherwise the
        /// network transfer is used.
        /// </summary>
        private readonly string frescoDrive;
        private readonly DiscoveredControllerViewModel selectedController;
        private readonly MainDocumentClass mainDocument;
        /// <summary>
        /// Created only by the drive constructor; the controller constructor leaves it null.
        /// </summary>
        private readonly USBExport usbExport;
        private EthernetExport ethernetExport;
        /// <summary>
        /// Filled by SaveBinaryToUSB through its ref parameter and read afterwards to pick the USB
        /// success message by firmware version.
        /// </summary>
        private InfoTxtModel infoTxt;
        private IContainer components;
        private ProgressBar progressBar1;
        private BackgroundWorker backgroundWorker1;
        private Button buttonClose;
        private Label labelCurrentOperation;
        private TableLayoutPanel tableLayoutPanel1;

        public SendBinaryForm(MainDocumentClass document, string drive)
        {
            this.mainDocument = document;
            this.frescoDrive = drive;
            this.ethernetExport = null;

            this.Font = WinFormFonts.ExtraSmallFont;
            this.InitializeComponent();

            this.Text = "Transferring Project";
            this.usbExport = new USBExport(document, this.ClientRectangle);
            this.labelCurrentOperation.Text = string.Empty;
            this.buttonClose.Visible = false;
            this.progressBar1.Visible = true;

            this.InitializeBackgroundWorker();
        }

        public SendBinaryForm(MainDocumentClass document, DiscoveredControllerViewModel discoveredController)
        {
            this.mainDocument = document;
            this.selectedController = discoveredController;
            this.frescoDrive = null;

            this.InitializeComponent();

            this.Text = "Transferring Project";
            this.labelCurrentOperation.Text = string.Empty;
            this.buttonClose.Visible = false;
            this.progressBar1.Visible = true;

            this.InitializeBackgroundWorker();
        }

        public bool Successful { get; private set; }

        /// <summary>
        /// Stored by the completion handler and applied to DialogResult only when Close is clicked,
        /// so the dialog stays open until then.
        /// </summary>
        private DialogResult Result { get; set; }

        private void InitializeBackgroundWorker()
        {
            this.backgroundWorker1.DoWork += this.BackgroundWorker1_DoWork;
            this.backgroundWorker1.RunWorkerCompleted += this.BackgroundWorker1_RunWorkerCompleted;
            this.backgroundWorker1.ProgressChanged += this.BackgroundWorker1_ProgressChanged;
        }

        /// <summary>
        /// Runs on the worker thread. With neither a drive nor a controller, Successful stays false
        /// and completion reports a failure.
        /// </summary>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            if (this.frescoDrive != null)
            {
                this.Successful = this.usbExport.SaveBinaryToUSB(this.frescoDrive, worker, e, ref infoTxt);
            }
            else if (this.selectedController != null)
            {
                this.Successful = this.ethernetExport.SaveBinaryToEthernet(this.selectedController, worker, e);
            }
        }

        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progressBar1.Visible = false;
            // An exception takes priority, then cancellation, then the Successful flag, giving
            // Retry, Cancel or OK as Result.
            if (e.Error != null)
            {
                this.Result = DialogResult.Retry;

                if (e.Error is IncompatibleVersionException)
                {
                    ShowIncompatibleVersion(e.Error.Message);
                }
                else
                {
                    ErrorHandler.ErrorMessage(e.Error.Message, ErrorTypes.GeneralError, "Export", e.Error, System.Diagnostics.TraceEventType.Critical);
                }

                this.labelCurrentOperation.Text = "Failed to send the project. Please check the connection settings and retry\n";
            }
            else if (e.Cancelled)
            {
                this.Result = DialogResult.Cancel;
                this.labelCurrentOperation.Text = "Transfer Canceled";
            }
            else if (this.Successful)
            {
                this.Result = DialogResult.OK;

                if (this.frescoDrive != null)
                {
                    // Firmware below 107.0 needs a manual reset from the station menu, while 107.0
                    // and above restarts when the cable is unplugged; for example, 106.5 gets the
                    // first message.
                    if(infoTxt.NumericFirmwareVersion < new Version("107.0"))
                        this.labelCurrentOperation.Text = "Project transfer successful!\n\nPlease eject the Fresco drive from your computer, remove the cable, and from the Fresco station select Menu>Setup>Reset. Reboot may take up to 2 minutes. ";
                    else
                        this.labelCurrentOperation.Text = "Project transfer successful!\n\nPlease unplug the micro-USB cable to restart the device. Reboot may take up to 2 minutes. ";
                }
                else if (ethernetExport.WasReset)
                    this.labelCurrentOperation.Text = "The project has been transferred.\n\nFresco has been reset and the new programming is in effect\n";
                else
                    this.labelCurrentOperation.Text = "The project has been transferred.\n\nThe update will take affect after the first reset.\n";
            }
            else
            {
                this.Result = DialogResult.Retry;
                this.labelCurrentOperation.Text = "Failed to send the project. Please check the connection settings and retry\n";
            }

            this.buttonClose.Visible = true;
        }

        /// <summary>The WPF box in a method of its own, so the rest of the completion runs where WPF does not.</summary>
        private static void ShowIncompatibleVersion(string message)
        {
            System.Windows.MessageBox.Show(message, "Incompatible Touchscreen Firmware Version",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
        }

        private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, so the controls can be updated directly.
            this.progressBar1.Value = e.ProgressPercentage;
            this.labelCurrentOperation.Text = (string)e.UserState;
        }

        private void ProgressForm_Shown(object sender, EventArgs e)
        {
            // Started from Shown rather than the constructor, so Load has already created
            // ethernetExport.
            this.backgroundWorker1.RunWorkerAsync();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = this.Result;
            this.Close();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            var rect = System.Windows.Forms.Screen.FromControl(this);
            // Screen.FromControl gives the monitor holding most of this form, and EthernetExport
            // centres its dialogs on it.
            this.ethernetExport = new EthernetExport(this.mainDocument, rect);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar1 = new ProgressBar();
            this.backgroundWorker1 = new BackgroundWorker();
            this.buttonClose = new Button();
            this.labelCurrentOperation = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.progressBar1, 2);
            this.progressBar1.Location = new System.Drawing.Point(6, 93);
            this.progressBar1.Margin = new Padding(2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(351, 22);
            this.progressBar1.TabIndex = 1;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom;
            this.tableLayoutPanel1.SetColumnSpan(this.buttonClose, 2);
            this.buttonClose.Location = new System.Drawing.Point(153, 119);
            this.buttonClose.Margin = new Padding(2);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(56, 22);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += this.ButtonClose_Click;
            // 
            // labelCurrentOperation
            // 
            this.labelCurrentOperation.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.labelCurrentOperation.Location = new System.Drawing.Point(6, 4);
            this.labelCurrentOperation.Margin = new Padding(2, 0, 2, 0);
            this.labelCurrentOperation.Name = "labelCurrentOperation";
            this.labelCurrentOperation.Size = new System.Drawing.Size(346, 87);
            this.labelCurrentOperation.TabIndex = 0;
            this.labelCurrentOperation.Text = "label1";
            this.labelCurrentOperation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonClose, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelCurrentOperation, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new Padding(4);
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(363, 147);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // SendBinaryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(363, 147);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendBinaryForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Transferring Project";
            this.Load += this.OnLoad;
            this.Shown += this.ProgressForm_Shown;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
