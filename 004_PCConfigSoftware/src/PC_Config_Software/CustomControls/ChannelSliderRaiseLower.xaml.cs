/*
 * Shows one scene channel as a row whose value is changed with a raise/lower control instead of a
 * slider, covering shade channels as well as intensity. Shade is held as a whole percent and
 * intensity in thousandths of a percent. Both flow into channelRaiseLower and the percent text box
 * when the control loads, and back out when the control's value changes, which marks the document
 * dirty. The extra-settings button is hidden for shade channels and for targets without other
 * attributes, and a click only raises OnAdditionalSettingsButtonClicked.
 */
namespace PC_Config_Software.CustomControls {
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using App;
    using Scene;
    using static Utility.ErrorHandler;

    /// <summary>
    /// Interaction logic for ChannelSliderRaiseLower.xaml
    /// </summary>
    public partial class ChannelSliderRaiseLower {
        public delegate void ButtonClickedEventHandler(object sender, EventArgs e);
        public event ButtonClickedEventHandler OnAdditionalSettingsButtonClicked;

        private readonly MainDocumentClass mainDocument;

        private readonly bool displayOnly;

        public ChannelSliderRaiseLower(MainDocumentClass document, ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute, bool display = false) {
            InitializeComponent();

            mainDocument = document;
            ChannelAssignment = channelAssignment;
            ChannelAttribute = channelAttribute;
            displayOnly = display;

            // ShadeChannel is read during construction, so channelAssignment must not be null here
            // even though Loaded checks for null.
            if (ChannelAssignment.ShadeChannel) {
                buttonOtherConfig.Visibility = Visibility.Hidden;
            } else {
                buttonOtherConfig.Visibility = Visibility.Visible;
            }
        }

        public ChannelAssignmentModel ChannelAssignment { get; set; }
        public ChannelAttributeModel ChannelAttribute { get; set; }

        /// <summary>
        /// Unlike the light row, this runs for shade channels too: Shade 40 shows as 40 and "40%",
        /// and Intensity 40000 shows the same way.
        /// </summary>
        private void DisplaySlider() {
            if (ChannelAssignment.ShadeChannel) {
                channelRaiseLower.NumValue = ChannelAttribute.Shade / 1;
                labelIntensity.Text = ChannelAttribute.Shade / 1 + @"%";
            } else {
                channelRaiseLower.NumValue = ChannelAttribute.Intensity / 1000;
                labelIntensity.Text = ChannelAttribute.Intensity / 1000 + @"%";
            }

            channelRaiseLower.IsEnabled = !displayOnly;
            labelIntensity.IsReadOnly = displayOnly;
            textBoxChannelName.IsEnabled = !displayOnly;
            buttonOtherConfig.IsEnabled = !displayOnly;
        }

        /// <summary>
        /// Controls what happens when the channelRaiseLower value is altered.
        /// intensity has 3 decimals of precision for a range of 0-100.000  (0-100,000)
        /// We can multiply percentage by 1000.
        /// </summary>
        private void ChannelRaiseLower_Num_TextChanged(object sender, RoutedEventArgs e) {
            if (ChannelAssignment.ShadeChannel) {
                ChannelAttribute.Shade = channelRaiseLower.NumValue;
            } else {
                // NumValue 40 stores Intensity 40000 for a dimming channel or Shade 40 for a shade
                // channel.
                ChannelAttribute.Intensity = channelRaiseLower.NumValue * 1000;
            }

            // Setting the label raises LabelIntensity_TextChanged, which parses the same number
            // back and assigns it to NumValue again.
            labelIntensity.Text = channelRaiseLower.NumValue + @"%";

            mainDocument.Dirty = true;
        }

        private void CheckBoxInclude_Unchecked(object sender, RoutedEventArgs e) {
            buttonOtherConfig.IsEnabled = false;
            channelRaiseLower.IsEnabled = false;
            labelIntensity.IsReadOnly = true;
            textBoxChannelName.IsReadOnly = true;
            // Include is cleared without marking the document dirty.
            ChannelAttribute.Include = false;
        }

        private void CheckBoxInclude_Checked(object sender, RoutedEventArgs e) {
            // Editing is restored only when not display-only, matching the state DisplaySlider
            // sets.
            buttonOtherConfig.IsEnabled = !displayOnly;
            channelRaiseLower.IsEnabled = !displayOnly;
            labelIntensity.IsReadOnly = displayOnly;
            textBoxChannelName.IsReadOnly = displayOnly;
            ChannelAttribute.Include = true;
        }

        private void ChannelSlider_Loaded(object sender, RoutedEventArgs e) {
            if (ChannelAssignment != null && ChannelAssignment.TargetType != Utility.Constants.ChannelTargetTypeEnum.NA) {
                // Only non-dimming channels skip loading the value; shade channels are loaded
                // here.
                if (!ChannelAssignment.NonDimming) {
                    DisplaySlider();
                }

                checkBoxInclude.IsChecked = ChannelAttribute.Include;
                checkBoxInclude.IsEnabled = !displayOnly;

                if (ChannelAssignment.TargetType == Utility.Constants.ChannelTargetTypeEnum.Zone) {
                    try {
                        textBoxChannelName.Text = ChannelAssignment.Name;

                        // The button shows only when the zone has other attributes and the channel
                        // is not a shade channel.
                        if (mainDocument.SystemData.HasOtherAttributes(ChannelAssignment.TargetId) && !ChannelAssignment.ShadeChannel) {
                            buttonOtherConfig.Visibility = Visibility.Visible;
                        } else {
                            buttonOtherConfig.Visibility = Visibility.Hidden;
                        }
                    } catch (Exception ex) {
                        ErrorMessage("Error looking up zone record for id: " + ChannelAssignment.TargetId, Utility.ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }
                } else if (ChannelAssignment.TargetType == Utility.Constants.ChannelTargetTypeEnum.Group) {
                    try {
                        textBoxChannelName.Text = ChannelAssignment.Name;

                        // The result of GetGroup is used directly, so a missing group throws
                        // inside the try and is reported by the catch, leaving the visibility the
                        // constructor chose.
                        if (mainDocument.SystemData.Groups.GetGroup(ChannelAssignment.TargetId)
                                .HasOtherAttributes(mainDocument.SystemData) &&
                            !ChannelAssignment.ShadeChannel) {
                            buttonOtherConfig.Visibility = Visibility.Visible;
                        } else {
                            buttonOtherConfig.Visibility = Visibility.Hidden;
                        }
                    } catch (Exception ex) {
                        ErrorMessage("Error looking up group record for id: " + ChannelAssignment.TargetId, Utility.ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }
                }
            } else {
                channelRaiseLower.NumValue = 0;
                labelIntensity.Text = @"0%";
                // As in the light row, with an NA target this text is copied into
                // ChannelAssignment.Name by the name box's handler.
                textBoxChannelName.Text = @"Not Set";
                checkBoxInclude.IsChecked = false;
                channelRaiseLower.IsEnabled = false;
                checkBoxInclude.IsEnabled = false;
                labelIntensity.IsReadOnly = true;
                textBoxChannelName.IsEnabled = false;
                buttonOtherConfig.IsEnabled = false;
            }
        }

        private void TextBoxChannelName_TextChanged(object sender, TextChangedEventArgs e) {
            if (ChannelAssignment != null) {
                ChannelAssignment.Name = textBoxChannelName.Text;
            }
        }

        private void ButtonOtherConfig_Click_1(object sender, RoutedEventArgs e) {
            OnAdditionalSettingsButtonClicked?.Invoke(this, e);
        }

        private void LabelIntensity_TextChanged(object sender, TextChangedEventArgs e) {
            string check = labelIntensity.Text;
            if (check.Contains("%")) {
                check = check.Remove(check.Length - 1);
            }

            // Only whole numbers are accepted, so "42.5%" is ignored, and values outside 0–100 are
            // ignored as well.
            if (int.TryParse(check, out int num)) {
                int convertTo_Double = Convert.ToInt32(check);

                if (convertTo_Double >=0 && convertTo_Double <= 100) {
                    channelRaiseLower.NumValue = convertTo_Double;
                } 
            }
        }
    }
}
