/*
 * Links one channel's shade value in the models to a WPF slider, a percent text box, a name box,
 * an include check box and an extra-settings button. ChannelSlider_Loaded fills the controls from
 * ChannelAssignment and ChannelAttribute and sets which of them can be edited. Slider and text
 * edits write back to the models: the slider handler writes ChannelAttribute.Shade and the percent
 * text, and the text handler moves the slider. The shared initializing flag keeps these setup-time
 * writes from marking the document as changed.
 */
using PC_Config_Software.App;
using PC_Config_Software.Scene;
using System;
using System.Windows;
using System.Windows.Controls;
using PC_Config_Software.Utility;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Interaction logic for ChannelSliderShade.xaml
    /// </summary>
    public partial class ChannelSliderShade : UserControl
    {

        private readonly MainDocumentClass mainDocument;

        /// <summary>
        /// Set once in the constructor; when true, the editing controls are locked or disabled by
        /// the Loaded and Checked handlers.
        /// </summary>
        private readonly bool displayOnly;
        /// <summary>
        /// True only while ChannelSlider_Loaded runs, so SliderShades_ValueChanged skips setting
        /// mainDocument.Dirty for values loaded from the model.
        /// </summary>
        private bool initializing;

        /// <summary>
        /// Only stores its arguments; the controls are filled later, in ChannelSlider_Loaded.
        /// </summary>
        public ChannelSliderShade(MainDocumentClass document,ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute,bool display=false)
        {
            InitializeComponent();
            mainDocument = document;
            ChannelAssignment = channelAssignment;
            ChannelAttribute = channelAttribute;
            displayOnly = display;
        }

		public delegate void ButtonClickedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised with this control as the sender, so a listener can read ChannelAssignment and
        /// ChannelAttribute from it.
        /// </summary>
        public event ButtonClickedEventHandler OnAdditionalSettingsButtonClicked;

        public ChannelAssignmentModel ChannelAssignment { get; set; }
        public ChannelAttributeModel ChannelAttribute { get; set; }

        /// <summary>
        /// Setting sliderShade.Value here runs SliderShades_ValueChanged, which writes the rounded
        /// value back to Shade and the percent text.
        /// </summary>
        private void DisplayShade()

        {
            sliderShade.Value = ChannelAttribute.Shade / 1;
            labelIntensity.Text = ChannelAttribute.Shade / 1 + "%";
            labelIntensity.IsReadOnly = !displayOnly;
            textBoxChannelName.IsEnabled = !displayOnly;
            buttonOtherConfig.IsEnabled = !displayOnly;
            sliderShade.Visibility = Visibility.Visible;
            labelIntensity.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Clearing the box locks the percent and name boxes, disables the button and stores
        /// Include as false.
        /// </summary>
        private void CheckBoxInclude_Unchecked(object sender, RoutedEventArgs e)
        {
            buttonOtherConfig.IsEnabled = false;
            labelIntensity.IsReadOnly = true;
            textBoxChannelName.IsReadOnly = true;
            ChannelAttribute.Include = false;
        }

        /// <summary>
        /// Checking the box unlocks editing again unless the control is display-only.
        /// </summary>
        private void CheckBoxInclude_Checked(object sender, RoutedEventArgs e)
        {
            buttonOtherConfig.IsEnabled = !displayOnly;
            labelIntensity.IsReadOnly = displayOnly;
            textBoxChannelName.IsReadOnly = displayOnly;
            ChannelAttribute.Include= true;
        }

        /// <summary>
        /// Setting IsChecked and the name text below also runs their change handlers, which write
        /// the same values back into the models.
        /// </summary>
        private void ChannelSlider_Loaded(object sender, RoutedEventArgs e)
        {
            initializing = true;
            if (ChannelAssignment != null && (ChannelAssignment.TargetType != Constants.ChannelTargetTypeEnum.NA))
            {
                if (ChannelAssignment.ShadeChannel)
                {                   
                    DisplayShade();
                }
                // IsChecked is set in both branches, because only shade channels show the slider.
                checkBoxInclude.IsChecked = ChannelAttribute.Include;
                checkBoxInclude.IsEnabled = !displayOnly;
                if (ChannelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
                {
                    //Zone
                    try
                    {
                        textBoxChannelName.Text = ChannelAssignment.Name;                   
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up zone record for id: " + ChannelAssignment.TargetId, ErrorTypes.MissingData,System.Reflection.MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                        initializing = false;
                        return;
                    }
                }
                else if (ChannelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Group)
                {
                    try
                    {
                        textBoxChannelName.Text = ChannelAssignment.Name;
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up group record for id: " + ChannelAssignment.TargetId, ErrorTypes.MissingData, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                        initializing = false;
                        return;
                    }
                }

            }
            else
            {
                //Not initialized so shut it down
                labelIntensity.Text = 0 + "%";
                // A missing assignment, or one with target type NA, shows a placeholder and
                // disables every input.
                textBoxChannelName.Text = "Not Set";
                checkBoxInclude.IsChecked = false;
                checkBoxInclude.IsEnabled = false;
                labelIntensity.IsReadOnly = true;
                textBoxChannelName.IsEnabled = false;
                buttonOtherConfig.IsEnabled = false;
            }

            // The catch branches clear the flag before returning, so it cannot stay true after a
            // failed name lookup.
            initializing = false;
        }

        /// <summary>
        /// Each keystroke writes straight into ChannelAssignment.Name.
        /// </summary>
        private void TextBoxChannelName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ChannelAssignment != null)
            {
                ChannelAssignment.Name = textBoxChannelName.Text;
            }
        }

        private void SliderShades_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // For example, a slider value of 42.6 stores Shade 43 and sets the text to "43%". That
            // text change moves the slider to 43, which runs this handler again with the same
            // text, so the loop ends.
            ChannelAttribute.Shade = (int)Math.Round(sliderShade.Value);
            labelIntensity.Text = Math.Round(sliderShade.Value).ToString() + "%";
            // Only changes made by the user after loading mark the document as changed.
            if (!initializing)
            {
                mainDocument.Dirty = true;
            }         
            
        }

        private void ButtonOtherConfig_Click_1(object sender, RoutedEventArgs e)
        {
            OnAdditionalSettingsButtonClicked?.Invoke(this, e);
        }

        /// <summary>
        /// For example, "75%" drops its last character to give 75, and the slider moves to 75.
        /// </summary>
        private void LabelIntensity_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = labelIntensity.Text;
            // Only the final character is removed, so the "%" is expected at the end.
            if (text.Contains("%"))
            {
                text = text.Remove(text.Length-1);
            }

            double result;
            if (double.TryParse(text, out result))
            {
                double newIntensity = Convert.ToDouble(result);
                // Text that cannot be parsed, or a value outside 0–100, leaves the slider where it
                // is.
                if (newIntensity >= 0 && newIntensity <= 100)
                {
                    sliderShade.Value = newIntensity;
                }
            }


            
        }
    }
}
