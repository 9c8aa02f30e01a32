namespace PC_Config_Software.Import
{
    partial class ImportPanel
    {
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ImportPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ImportPanel";
            this.TransferData += new System.EventHandler(this.ImportPanel_TransferData);
            this.ResumeLayout(false);
        }
    }
}
