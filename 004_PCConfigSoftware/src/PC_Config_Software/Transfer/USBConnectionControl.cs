using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;

namespace PC_Config_Software.Transfer
{
    /// <summary>
    /// Picks a controller's drive: the removable drives, and any folder chosen that stands for one.
    /// Its action button raises PropertyChanged with the drive's path (ending with a separator) as
    /// the property name.
    /// </summary>
    public class USBConnectionControl : UserControl, INotifyPropertyChanged
    {
        private readonly Label labelTitle = new Label { Dock = DockStyle.Top, Height = 40, BackColor = System.Drawing.Color.Black, ForeColor = System.Drawing.Color.White, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly ListBox listBoxDrives = new ListBox { Dock = DockStyle.Fill };
        private readonly Label labelInfo = new Label { Dock = DockStyle.Bottom, Height = 50 };
        private readonly Button buttonAction = new Button { Text = "OK", AutoSize = true };
        private readonly Button buttonFolder = new Button { Text = "Choose a folder...", AutoSize = true };
        private readonly Button buttonRefresh = new Button { Text = "Refresh", AutoSize = true };

        public USBConnectionControl()
        {
            Font = WinFormFonts.SmallFont;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.AddRange(new Control[] { buttonAction, buttonFolder, buttonRefresh });
            Controls.Add(listBoxDrives);
            Controls.Add(labelInfo);
            Controls.Add(buttons);
            Controls.Add(labelTitle);
            buttonRefresh.Click += (s, e) => RefreshDrives();
            buttonFolder.Click += (s, e) => ChooseFolder();
            buttonAction.Click += (s, e) => { if (SelectedDrive != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(SelectedDrive)); };
            listBoxDrives.SelectedIndexChanged += (s, e) => PrintDriveInfo();
            RefreshDrives();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get => labelTitle.Text; set => labelTitle.Text = value; }

        public bool ShowTitle { get => labelTitle.Visible; set => labelTitle.Visible = value; }

        public string ButtonText { get => buttonAction.Text; set => buttonAction.Text = value; }

        /// <summary>The drive or folder picked, ending with a separator; null while none is.</summary>
        public string SelectedDrive => listBoxDrives.SelectedItem as string;

        /// <summary>Lists the removable drives that are ready, keeping the folders chosen.</summary>
        public void RefreshDrives()
        {
            var folders = listBoxDrives.Items.Cast<string>().Where(Directory.Exists).ToList();
            listBoxDrives.Items.Clear();
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady).Select(d => d.RootDirectory.FullName).Union(folders))
                listBoxDrives.Items.Add(drive);
            // The drive that holds a controller's INFO.TXT is picked.
            listBoxDrives.SelectedItem = listBoxDrives.Items.Cast<string>().FirstOrDefault(d => File.Exists(d + "INFO.TXT"));
        }

        private void ChooseFolder()
        {
            using (var dialog = new FolderBrowserDialog { Description = "The folder that stands for the controller's drive" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                var folder = dialog.SelectedPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!listBoxDrives.Items.Contains(folder)) listBoxDrives.Items.Add(folder);
                listBoxDrives.SelectedItem = folder;
            }
        }

        /// <summary>Shows the firmware and serial number of the picked drive's INFO.TXT.</summary>
        public void PrintDriveInfo()
        {
            var info = SelectedDrive == null ? null : InfoTxtModel.ReadFile(SelectedDrive + "INFO.TXT");
            labelInfo.Text = SelectedDrive == null ? "No drive selected." :
                info == null ? "No controller information (INFO.TXT) on " + SelectedDrive :
                $"Firmware {info.FirmwareVersion}, serial number {info.SerialID:X8}";
        }

        public void ShowPleaseWait(bool show, string text = "Please wait...")
        {
            if (show) labelInfo.Text = text;
            else PrintDriveInfo();
            UseWaitCursor = show;
            Application.DoEvents();
        }
    }
}
