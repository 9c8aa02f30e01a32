namespace PC_Config_Software.CustomControls
{
    partial class AttributeSlider
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.trackBarIntensity = new System.Windows.Forms.TrackBar();
            this.labelIntensity = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarIntensity)).BeginInit();
            this.SuspendLayout();
            // 
            // trackBarIntensity
            // 
            this.trackBarIntensity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.trackBarIntensity.Location = new System.Drawing.Point(18, 23);
            this.trackBarIntensity.Margin = new System.Windows.Forms.Padding(0);
            this.trackBarIntensity.Maximum = 100;
            this.trackBarIntensity.Name = "trackBarIntensity";
            this.trackBarIntensity.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBarIntensity.Size = new System.Drawing.Size(56, 105);
            this.trackBarIntensity.TabIndex = 42;
            this.trackBarIntensity.TickFrequency = 20;
            this.trackBarIntensity.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackBarIntensity.Scroll += new System.EventHandler(this.TrackBarIntensity_Scroll);
            // 
            // labelIntensity
            // 
            this.labelIntensity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelIntensity.AutoSize = true;
            this.labelIntensity.Location = new System.Drawing.Point(24, 128);
            this.labelIntensity.Name = "labelIntensity";
            this.labelIntensity.Size = new System.Drawing.Size(36, 17);
            this.labelIntensity.TabIndex = 48;
            this.labelIntensity.Text = "50%";
            this.labelIntensity.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(3, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(82, 23);
            this.labelName.TabIndex = 43;
            this.labelName.Text = "ChanName\r\n";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // AttributeSlider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelIntensity);
            this.Controls.Add(this.trackBarIntensity);
            this.Name = "AttributeSlider";
            this.Size = new System.Drawing.Size(84, 147);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarIntensity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TrackBar trackBarIntensity;
        private System.Windows.Forms.Label labelIntensity;
        private System.Windows.Forms.Label labelName;
    }
}
