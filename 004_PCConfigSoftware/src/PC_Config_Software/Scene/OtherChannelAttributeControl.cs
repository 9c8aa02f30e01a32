/*
 * Windows Forms control that builds editors for a channel's advanced attributes, based on what the
 * channel's zone or group target reports it can output. Initialize must be called after
 * construction; it stores the document and attribute model, then rebuilds the contents. Color,
 * color temperature and delta-UV editors are stacked in one nested panel, while focus, pan, tilt
 * and zoom sliders each get their own auto-sized column. Editor events write the chosen values
 * straight back into the attribute model.
 */
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Utility;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace PC_Config_Software.Scene
{
    public class OtherChannelAttributeControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set by Initialize; the capability lookups and the color dialog handler both read it.
        /// </summary>
        private MainDocumentClass mainDocument;
        private System.Windows.Forms.GroupBox groupBoxOtherChannelAttributes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelAttributes;
        /// <summary>
        /// The model that the event handlers update, kept from the last Initialize call.
        /// </summary>
        private ChannelAttributeModel channelAttribute;

        public OtherChannelAttributeControl()
        {
            InitializeComponent();
        }

        public void Initialize(MainDocumentClass document, ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute)
        {
            // Both fields must be assigned before DisplayAttributeSliders, because the lookups and
            // the handlers it wires up use them.
            mainDocument = document;
            this.channelAttribute = channelAttribute;

            DisplayAttributeSliders(channelAssignment, channelAttribute);
        }

        private void DisplayAttributeSliders(ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute)
        {
            // Clears earlier editors so that a repeated Initialize does not stack a second set.
            tableLayoutPanelAttributes.Controls.Clear();
            
            // Created by whichever of the color, color temperature or delta-UV editors is added
            // first; later ones reuse it.
            TableLayoutPanel sliderPanel = null;

            OutputCapabilityViewModel channelCapability = null;
            if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone) {
                try {
                    channelCapability = mainDocument.SystemData.GetZoneOutputCapability(channelAssignment.TargetId);
                } catch (Exception error) {
                    ErrorHandler.ErrorMessage("Error looking up zone record for id: " + channelAssignment.TargetId, ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, error, TraceEventType.Error);
                    return; 
                }
            } else if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Group) {
                try {
                    // If the group id is not found, calling OutputCapability on the result throws,
                    // and the catch below logs it and leaves the panel empty.
                    channelCapability = mainDocument.SystemData.Groups.GetGroup(channelAssignment.TargetId).OutputCapability(mainDocument.SystemData);
                } catch (Exception error) {
                    ErrorHandler.ErrorMessage("Error looking up group record for id: " + channelAssignment.TargetId, ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, error, TraceEventType.Error);
                    return; 
                }
            } else {
                // Target types other than zone or group show no editors.
                return; // Invalid target type
            }

            if (channelCapability.ColorSupported) {
                if (sliderPanel == null) {
                    sliderPanel = new TableLayoutPanel();
                    tableLayoutPanelAttributes.Controls.Add(sliderPanel);
                    sliderPanel.Height = tableLayoutPanelAttributes.Height;
                }
                // The button starts with the channel's current color, and its click handler opens
                // the color dialog.
                GetColorButton colorButton = new GetColorButton(channelAttribute.MyColor);
                colorButton.Text = "Set Color";
                colorButton.Click -= new EventHandler(ColorButton_Click);
                colorButton.Click += new EventHandler(ColorButton_Click);
                RowStyle rowStyle = new RowStyle(SizeType.AutoSize);
                sliderPanel.RowStyles.Add(rowStyle);
                sliderPanel.Controls.Add(colorButton);
                groupBoxOtherChannelAttributes.Visible = true;
            }

            if (channelCapability.ColorTempSupported) {
                if (sliderPanel == null) {
                    sliderPanel = new TableLayoutPanel();
                    tableLayoutPanelAttributes.Controls.Add(sliderPanel);
                    sliderPanel.Height = tableLayoutPanelAttributes.Height;
                }
                ColorTempSliderUserControl.ColorTempSliderAssembly colorTempSlider = new ColorTempSliderUserControl.ColorTempSliderAssembly();
                colorTempSlider.ColorTempChanged -= new ColorTempSliderUserControl.ValueChangedEventHandler(ColorTemp_ColorTempChanged);
                colorTempSlider.ColorTempChanged += new ColorTempSliderUserControl.ValueChangedEventHandler(ColorTemp_ColorTempChanged);
                colorTempSlider.Width = 200;
                // The slider range comes from the target's display range, and its start value
                // comes from the stored attribute; the title shows the value in kelvin.
                colorTempSlider.Minimum = channelCapability.ColorTempRange.DisplayLow;
                colorTempSlider.Maximum = channelCapability.ColorTempRange.DisplayHigh;
                colorTempSlider.Value = channelAttribute.ColorTemp;
                colorTempSlider.Title = "Color Temperature (" + colorTempSlider.Value.ToString() + "K)";
                RowStyle rowStyle = new RowStyle(SizeType.AutoSize);
                sliderPanel.RowStyles.Add(rowStyle);
                sliderPanel.Controls.Add(colorTempSlider);
            }

            if (channelCapability.DeltaUVSupported) {
                if (sliderPanel == null) {
                    sliderPanel = new TableLayoutPanel();
                    sliderPanel.Height = tableLayoutPanelAttributes.Height;
                    tableLayoutPanelAttributes.Controls.Add(sliderPanel);
                }
                // Takes the display range low, the display range high and the current delta-UV, in
                // that order.
                DeltaUVSliderControl deltaUVSlider = new DeltaUVSliderControl(channelCapability.DeltaUVRange.DisplayLow, channelCapability.DeltaUVRange.DisplayHigh, channelAttribute.DeltaUV);
                deltaUVSlider.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(DeltaUVSlider_DeltaUVChanged);
                deltaUVSlider.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DeltaUVSlider_DeltaUVChanged);
                deltaUVSlider.Width = 200;
                RowStyle rowStyle = new RowStyle(SizeType.AutoSize);
                sliderPanel.RowStyles.Add(rowStyle);
                sliderPanel.Controls.Add(deltaUVSlider);
            }

            if (channelCapability.FocusSupported) {
                // Each of these sliders binds directly to the attribute model and capability. It
                // gets its own auto-sized column; the main panel's AddColumns grow style lets it
                // widen past its two designer columns.
                AttributeSlider focusSlider = new AttributeSlider(Constants.ChannelAttribute.Focus, channelAttribute, channelCapability, false);
                focusSlider.Height = tableLayoutPanelAttributes.Height;
                ColumnStyle columnStyle = new ColumnStyle(SizeType.AutoSize);
                tableLayoutPanelAttributes.ColumnStyles.Add(columnStyle);
                tableLayoutPanelAttributes.Controls.Add(focusSlider);
                groupBoxOtherChannelAttributes.Visible = true;
            }

            if (channelCapability.PanSupported) {
                AttributeSlider panSlider = new AttributeSlider(Constants.ChannelAttribute.Pan, channelAttribute, channelCapability, false);
                panSlider.Height = tableLayoutPanelAttributes.Height;
                ColumnStyle columnStyle = new ColumnStyle(SizeType.AutoSize);
                tableLayoutPanelAttributes.ColumnStyles.Add(columnStyle);
                tableLayoutPanelAttributes.Controls.Add(panSlider);
                groupBoxOtherChannelAttributes.Visible = true;
            }

            if (channelCapability.TiltSupported) {
                AttributeSlider tiltSlider = new AttributeSlider(Constants.ChannelAttribute.Tilt, channelAttribute, channelCapability, false);
                tiltSlider.Height = tableLayoutPanelAttributes.Height;
                ColumnStyle columnStyle = new ColumnStyle(SizeType.AutoSize);
                tableLayoutPanelAttributes.ColumnStyles.Add(columnStyle);
                tableLayoutPanelAttributes.Controls.Add(tiltSlider);
                groupBoxOtherChannelAttributes.Visible = true;
            }

            if (channelCapability.ZoomSupported) {
                AttributeSlider zoomSlider = new AttributeSlider(Constants.ChannelAttribute.Zoom, channelAttribute, channelCapability, false);
                zoomSlider.Height = tableLayoutPanelAttributes.Height;
                ColumnStyle columnStyle = new ColumnStyle(SizeType.AutoSize);
                tableLayoutPanelAttributes.ColumnStyles.Add(columnStyle);
                tableLayoutPanelAttributes.Controls.Add(zoomSlider);
                groupBoxOtherChannelAttributes.Visible = true;
            }
        }

        /// <summary>
        /// The dialog is modal. Only when withColor reports a choice are the returned red, green
        /// and blue applied to the model and the button; otherwise the stored color stays as it
        /// was.
        /// </summary>
        private void ColorButton_Click(object sender, EventArgs e)
        {
            mainDocument.ColorSelector.ShowDialog();
            mainDocument.ColorSelector.Visible = false;
            if (mainDocument.ColorSelector.withColor() == true) {
                // FromArgb with three components yields a fully opaque color.
                channelAttribute.MyColor = System.Drawing.Color.FromArgb(mainDocument.ColorSelector.returnColor().red, mainDocument.ColorSelector.returnColor().green, mainDocument.ColorSelector.returnColor().blue);
                GetColorButton colorButton = (GetColorButton)sender;
                colorButton.SetColor(channelAttribute.MyColor);
            }
        }

        private void DeltaUVSlider_DeltaUVChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs on any property change the slider raises and copies its current value into the
            // model.
            DeltaUVSliderControl slider = (DeltaUVSliderControl)sender;
            channelAttribute.DeltaUV = slider.Value;
        }

        private void ColorTemp_ColorTempChanged(object sender, ColorTempSliderUserControl.ColorTempChangedEventArgs e)
        {
            ColorTempSliderUserControl.ColorTempSliderAssembly slider = (ColorTempSliderUserControl.ColorTempSliderAssembly)sender;
            // Keeps the title text in step with the value before storing it in the model.
            slider.Title = "Color Temperature (" + slider.Value.ToString() + "K)";
            channelAttribute.ColorTemp = slider.Value;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when disposing is true; the base
            // class handles the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxOtherChannelAttributes = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelAttributes = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxOtherChannelAttributes.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxOtherChannelAttributes
            // 
            this.groupBoxOtherChannelAttributes.Controls.Add(this.tableLayoutPanelAttributes);
            this.groupBoxOtherChannelAttributes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxOtherChannelAttributes.Location = new System.Drawing.Point(0, 0);
            this.groupBoxOtherChannelAttributes.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxOtherChannelAttributes.Name = "groupBoxOtherChannelAttributes";
            this.groupBoxOtherChannelAttributes.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxOtherChannelAttributes.Size = new System.Drawing.Size(300, 169);
            this.groupBoxOtherChannelAttributes.TabIndex = 13;
            this.groupBoxOtherChannelAttributes.TabStop = false;
            this.groupBoxOtherChannelAttributes.Text = "Advanced Attributes";
            // 
            // tableLayoutPanelAttributes
            // 
            this.tableLayoutPanelAttributes.ColumnCount = 2;
            this.tableLayoutPanelAttributes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelAttributes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelAttributes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelAttributes.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            this.tableLayoutPanelAttributes.Location = new System.Drawing.Point(2, 15);
            this.tableLayoutPanelAttributes.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanelAttributes.Name = "tableLayoutPanelAttributes";
            this.tableLayoutPanelAttributes.RowCount = 1;
            this.tableLayoutPanelAttributes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelAttributes.Size = new System.Drawing.Size(296, 152);
            this.tableLayoutPanelAttributes.TabIndex = 0;
            // 
            // OtherChannelAttributeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.groupBoxOtherChannelAttributes);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OtherChannelAttributeControl";
            this.Size = new System.Drawing.Size(300, 169);
            this.groupBoxOtherChannelAttributes.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
