/*
 * Lets a user view and edit one channel's name, include flag and shade percentage, writing each
 * change straight back into the ChannelAssignmentModel and ChannelAttributeModel instances passed
 * in. The constructor only stores references, and the Loaded handler fills the controls. After
 * that, the slider, the percent text box and the name box keep the models in step. The slider and
 * the percent text box drive each other, and every slider change flags the main document as dirty.
 * With display set, editing stays disabled or read-only.
 */
using PC_Config_Software.App;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using ChannelTargetTypeEnum = PC_Config_Software.Utility.Constants.ChannelTargetTypeEnum;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Interaction logic for ChannelSliderBlackout.xaml
    /// </summary>
    public partial class ChannelSliderBlackout : UserControl
    {
        public delegate void ButtonClickedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised with this control as sender so the host can open further settings for this
        /// channel.
        /// </summary>
        public event ButtonClickedEventHandler OnAdditionalSettingsButtonClicked;

        public ChannelAssignmentModel ChannelAssignment { get; set; }
        public ChannelAttributeModel ChannelAttribute { get; set; }

        private readonly MainDocumentClass mainDocument;
        private readonly bool displayOnly;

        public ChannelSliderBlackout(MainDocumentClass document, ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute, bool display = false)
        {
            InitializeComponent();
            mainDocument = document;
            ChannelAssignment = channelAssignment;
            ChannelAttribute = channelAttribute;
            displayOnly = display;
        }

        /// <summary>
        /// Only called for shade channels. Setting the slider here raises SliderShades_ValueChanged
        /// when the value differs, which also marks the document dirty.
        /// </summary>
        private void DisplayShade()
        {
            sliderShadeBlackout.Value = (ChannelAttribute.Shade / 1);
            labelShade.Text = (ChannelAttribute.Shade / 1).ToString() + "%";
            labelShade.IsReadOnly = displayOnly;
            textBoxChannelName.IsEnabled = !displayOnly;
            buttonOtherConfig.IsEnabled = !displayOnly;
        }

        private void CheckBoxInclude_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking locks the row whatever displayOnly is, and clears Include in the model.
            buttonOtherConfig.IsEnabled = false;
            labelShade.IsReadOnly = true;
            textBoxChannelName.IsReadOnly = true;
            ChannelAttribute.Include = false;
        }
        private void CheckBoxInclude_Checked(object sender, RoutedEventArgs e)
        {
            // Restores editability unless display-only. This also runs when the Loaded handler
            // sets IsChecked to true from the model.
            buttonOtherConfig.IsEnabled = !displayOnly;
            labelShade.IsReadOnly = displayOnly;
            textBoxChannelName.IsReadOnly = displayOnly;
            ChannelAttribute.Include = true;
        }

        private void ChannelSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // A missing assignment or a target type of NA falls through to a placeholder row with
            // every editing control disabled.
            if (ChannelAssignment != null && ChannelAssignment.TargetType != ChannelTargetTypeEnum.NA)
            {
                if (ChannelAssignment.ShadeChannel)
                    DisplayShade();

                // ChannelAttribute must be non-null here, because it is read without a check
                // whenever the assignment is valid.
                checkBoxInclude.IsChecked = ChannelAttribute.Include;
                checkBoxInclude.IsEnabled = !displayOnly;

                //Grab zones/groups names and names from id
                if (ChannelAssignment.TargetType == ChannelTargetTypeEnum.Zone)
                {
                    // An exception while setting the name is reported as missing zone data, tagged
                    // with the current method name, instead of stopping the load.
                    try
                    {
                        textBoxChannelName.Text = ChannelAssignment.Name;
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up zone record for id: " + ChannelAssignment.TargetId, ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex);
                    }
                }
                else if (ChannelAssignment.TargetType == ChannelTargetTypeEnum.Group)
                {
                    try
                    {
                        textBoxChannelName.Text = ChannelAssignment.Name;
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up group record for id: " + ChannelAssignment.TargetId, ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex);
                    }
                }
            }
            else
            {
                labelShade.Text = 0 + "%";
                textBoxChannelName.Text = "Not Set";
                checkBoxInclude.IsChecked = false;
                checkBoxInclude.IsEnabled = false;
                labelShade.IsReadOnly = true;
                textBoxChannelName.IsEnabled = false;
                buttonOtherConfig.IsEnabled = false;
            }
        }

        private void TextBoxChannelName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When the assignment exists but has target type NA, the placeholder text "Not Set"
            // from the Loaded handler is written into Name as well.
            if (ChannelAssignment != null)
                ChannelAssignment.Name = textBoxChannelName.Text;
        }

        private void SliderShades_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Math.Round rounds halves to even, so 45.6 stores 46 and 2.5 stores 2. The label is
            // then rewritten to match, which re-enters LabelShade_TextChanged with the rounded
            // number.
            ChannelAttribute.Shade = (int)(Math.Round(sliderShadeBlackout.Value));
            labelShade.Text = (Math.Round(sliderShadeBlackout.Value)).ToString() + "%";
            mainDocument.Dirty = true;
        }

        private void ButtonOtherConfig_Click_1(object sender, RoutedEventArgs e)
        {
            OnAdditionalSettingsButtonClicked?.Invoke(this, e);
        }

        private void LabelShade_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, "45%" loses its last character to give 45 and moves the slider. A
            // non-number such as "abc", or a value outside 0 to 100 such as 150, leaves the slider
            // unchanged.
            string shade = labelShade.Text;
            if(shade.Contains("%"))
            {
                shade = shade.Remove(shade.Length - 1);
            }
            if (Double.TryParse(shade, out var _))
            {
                double doubleShade = Convert.ToDouble(shade);
                if (doubleShade >= 0 && doubleShade <= 100)
                {
                    sliderShadeBlackout.Value = doubleShade;
                }
            }
        }
    }
}
