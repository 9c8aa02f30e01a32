/*
 * Shows one scene channel as a row with an include check box, a name box, a 0–100 percent
 * intensity slider with a matching text box, and a button for extra settings. Construction only
 * stores the document, the channel assignment and its attribute. The Loaded handler fills the
 * controls from them and picks the button's icon from the zone's or group's output capabilities.
 * Slider and text box edits write back to ChannelAttribute.Intensity in thousandths of a percent
 * and mark the document dirty, and two flags stop model loads and typed text from echoing back.
 * The button only raises OnAdditionalSettingsButtonClicked for the host to handle.
 */
namespace PC_Config_Software.CustomControls {
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using App;
    using LibraryLoaders.ViewModel;
    using Scene;
    using static Utility.ErrorHandler;

    /// <summary>
    /// Interaction logic for ChannelSliderLight.xaml
    /// </summary>
    public partial class ChannelSliderLight {
        public delegate void ButtonClickedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised with this control as sender, so a subscriber can read ChannelAssignment and
        /// ChannelAttribute from it to open the extra settings for this channel.
        /// </summary>
        public event ButtonClickedEventHandler OnAdditionalSettingsButtonClicked;

        /// <summary>
        /// Receives Dirty = true on slider edits and supplies SystemData for the zone and group
        /// lookups in ChannelSlider_Loaded.
        /// </summary>
        private readonly MainDocumentClass mainDocument;


        /// <summary>
        /// When true the row is shown but its editors stay disabled or read-only, including after
        /// the include box is toggled.
        /// </summary>
        private readonly bool displayOnly;

        /// <summary>
        /// True only while DisplaySlider copies the model into the slider and label, so
        /// Slider_ValueChanged returns early. The label's TextChanged runs inside the same window,
        /// so the slider update it chains is ignored too.
        /// </summary>
        private bool updatingFromModel;

        /// <summary>
        /// True only while LabelIntensity_TextChanged pushes typed text into the slider, so
        /// Slider_ValueChanged stores the intensity but does not overwrite the text being typed.
        /// </summary>
        private bool updatingFromLabel;

        /// <summary>
        /// No control values are set here; everything waits for ChannelSlider_Loaded, so the
        /// properties as they stand at load time are what the row shows.
        /// </summary>
        public ChannelSliderLight(MainDocumentClass document, ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute, bool display = false) {
            InitializeComponent();

            mainDocument = document;
            ChannelAssignment = channelAssignment;
            ChannelAttribute = channelAttribute;
            displayOnly = display;
        }

        public ChannelAssignmentModel ChannelAssignment { get; set; }
        public ChannelAttributeModel ChannelAttribute { get; set; }

        /// <summary>
        /// Intensity is stored in thousandths of a percent, so dividing by 1000 gives the slider's
        /// 0–100 scale; for example 55000 shows as 55 and "55%".
        /// </summary>
        private void DisplaySlider() {
            updatingFromModel = true;
            trackBarIntensity.Value = ChannelAttribute.Intensity / 1000;
            labelIntensity.Text = ChannelAttribute.Intensity / 1000 + @"%";
            updatingFromModel = false;

            // Editability follows displayOnly here for dimming channels; non-dimming and shade
            // channels keep their XAML defaults until the include box sets them.
            trackBarIntensity.IsEnabled = !displayOnly;
            labelIntensity.IsReadOnly = displayOnly;
            textBoxChannelName.IsEnabled = !displayOnly;
            buttonOtherConfig.IsEnabled = !displayOnly;
        }

        /// <summary>
        /// Controls what happens when the slider value is altered.
        /// Slider value will always have default increment of 1
        /// intensity has 3 decimals of precision for a range of 0-100.000  (0-100,000)
        /// We can multiply percentage by 1000.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (updatingFromModel) {
                return;
            }

            // Rounding makes the stored value a whole percent: a drag to 42.6 stores 43000, and
            // Math.Round's default to-even rule turns 42.5 into 42000.
            ChannelAttribute.Intensity = (int) Math.Round(trackBarIntensity.Value) * 1000;
            if (!updatingFromLabel) {
                // Writing the label raises LabelIntensity_TextChanged, which parses "43%" back to
                // 43 and sets the slider under updatingFromLabel, so the value settles without the
                // text being rewritten again.
                labelIntensity.Text = Math.Round(trackBarIntensity.Value) + @"%";
            }

            // Values set by DisplaySlider while loading are ignored above, so loading the control
            // does not mark the document dirty.
            mainDocument.Dirty = true;
        }

        /// <summary>
        /// Locks the editors and clears Include; unlike slider edits, this does not set Dirty.
        /// </summary>
        private void CheckBoxInclude_Unchecked(object sender, RoutedEventArgs e) {
            buttonOtherConfig.IsEnabled = false;
            trackBarIntensity.IsEnabled = false;
            labelIntensity.IsReadOnly = true;
            textBoxChannelName.IsReadOnly = true;
            ChannelAttribute.Include = false;
        }

        /// <summary>
        /// Re-enables editing only when the control is not display-only, so toggling include cannot
        /// unlock a display-only row.
        /// </summary>
        private void CheckBoxInclude_Checked(object sender, RoutedEventArgs e) {
            buttonOtherConfig.IsEnabled = !displayOnly;
            trackBarIntensity.IsEnabled = !displayOnly;
            labelIntensity.IsReadOnly = displayOnly;
            textBoxChannelName.IsReadOnly = displayOnly;
            ChannelAttribute.Include = true;
        }

        /// <summary>
        /// A null assignment or an NA target falls to the else branch and shows a disabled "Not
        /// Set" row. Otherwise the include state, the name and the extra-settings button are filled
        /// in according to the target type.
        /// </summary>
        private void ChannelSlider_Loaded(object sender, RoutedEventArgs e) {
            if (ChannelAssignment != null && ChannelAssignment.TargetType != Utility.Constants.ChannelTargetTypeEnum.NA) {
                // Only dimming, non-shade channels load their intensity into the slider; other
                // channel kinds keep the slider's XAML value.
                if (!ChannelAssignment.NonDimming) {
                    if (!(ChannelAssignment.ShadeChannel)) {
                        DisplaySlider();
                    }
                }

                // Setting IsChecked raises Checked or Unchecked, which enables (unless display-only)
                // or disables the controls and writes Include back, overriding what DisplaySlider set.
                checkBoxInclude.IsChecked = ChannelAttribute.Include;
                checkBoxInclude.IsEnabled = !displayOnly;

                // Zones and groups differ only in how output capabilities are found; the icon
                // choice below is the same in both branches.
                if (ChannelAssignment.TargetType == Utility.Constants.ChannelTargetTypeEnum.Zone) {
                    try {
                        textBoxChannelName.Text = ChannelAssignment.Name;

                        if (mainDocument.SystemData.HasOtherAttributes(ChannelAssignment.TargetId)) {
                            buttonOtherConfig.Visibility = Visibility.Visible;
                            OutputCapabilityViewModel oc = mainDocument.SystemData.GetZoneOutputCapability(ChannelAssignment.TargetId);

                            // Icons are tested from most features to fewest, and the first match
                            // wins: colour (Color or RGB), colour temperature (ColorTemp or
                            // DeltaUV) and movement (Pan, Tilt or Zoom). For example, RGB plus Pan
                            // with no colour temperature gives Icon_RGB-Mov. If none match, the
                            // button keeps its current background.
                            if ((oc.ColorSupported || oc.RGBSupported) && (oc.ColorTempSupported || oc.DeltaUVSupported) && (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported)) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource =
                                        new BitmapImage(new Uri(@"pack://application:,,,/Resources/All3_Grad.png"))
                                    };
                            } else if ((oc.ColorSupported || oc.RGBSupported) && (oc.ColorTempSupported || oc.DeltaUVSupported)) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_RGB-TW.png"))
                                    };
                            } else if ((oc.ColorSupported || oc.RGBSupported) && (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported)) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_RGB-Mov.png"))
                                    };
                            } else if ((oc.ColorTempSupported || oc.DeltaUVSupported) && (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported)) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_TW-Mov.png"))
                                    };
                            } else if (oc.ColorSupported || oc.RGBSupported) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_RGB.png"))
                                    };
                            } else if (oc.ColorTempSupported || oc.DeltaUVSupported) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_TW.png"))
                                    };
                            } else if (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported) {
                                buttonOtherConfig.Background = new ImageBrush {
                                    ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_Mov.png"))
                                    };
                            }
                        } else {
                            buttonOtherConfig.Visibility = Visibility.Hidden;
                        }
                    } catch (Exception ex) {
                        // A failed lookup is reported through ErrorMessage, and anything after the
                        // failing call in the try block is skipped.
                        ErrorMessage("Error looking up zone record for id: " + ChannelAssignment.TargetId, Utility.ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }
                } else if (ChannelAssignment.TargetType == Utility.Constants.ChannelTargetTypeEnum.Group) {
                    try {
                        textBoxChannelName.Text = ChannelAssignment.Name;

                        var group = mainDocument.SystemData.Groups.GetGroup(ChannelAssignment.TargetId);

                        // A missing group hides the button instead of throwing.
                        if (group == null) {
                            buttonOtherConfig.Visibility = Visibility.Hidden;
                        } else {
                            OutputCapabilityViewModel oc = group.OutputCapability(mainDocument.SystemData);

                            // The same capability object decides both whether the button shows and
                            // which icon it gets.
                            if (group.HasOtherAttributes(oc)) {
                                buttonOtherConfig.Visibility = Visibility.Visible;

                                if ((oc.ColorSupported || oc.RGBSupported) && (oc.ColorTempSupported || oc.DeltaUVSupported) && (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported)) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/All3_Grad.png"))
                                    };
                                } else if ((oc.ColorSupported || oc.RGBSupported) && (oc.ColorTempSupported || oc.DeltaUVSupported)) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_RGB-TW.png"))
                                    };
                                } else if ((oc.ColorSupported || oc.RGBSupported) && (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported)) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_RGB-Mov.png"))
                                    };
                                } else if ((oc.ColorTempSupported || oc.DeltaUVSupported) && (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported)) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_TW-Mov.png"))
                                    };
                                } else if (oc.ColorSupported || oc.RGBSupported) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_RGB.png"))
                                    };
                                } else if (oc.ColorTempSupported || oc.DeltaUVSupported) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_TW.png"))
                                    };
                                } else if (oc.PanSupported || oc.TiltSupported || oc.ZoomSupported) {
                                    buttonOtherConfig.Background = new ImageBrush {
                                        ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Icon_Mov.png"))
                                    };
                                }
                            } else {
                                buttonOtherConfig.Visibility = Visibility.Hidden;
                            }
                        }
                    } catch (Exception ex) {
                        ErrorMessage("Error looking up group record for id: " + ChannelAssignment.TargetId, Utility.ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }
                }
            } else {
                trackBarIntensity.Value = 0;
                labelIntensity.Text = @"0%";
                // ChannelAssignment can be non-null here when its target is NA, and then this text
                // is written into its Name through TextBoxChannelName_TextChanged.
                textBoxChannelName.Text = @"Not Set";
                checkBoxInclude.IsChecked = false;
                trackBarIntensity.IsEnabled = false;
                checkBoxInclude.IsEnabled = false;
                labelIntensity.IsReadOnly = true;
                textBoxChannelName.IsEnabled = false;
                buttonOtherConfig.IsEnabled = false;
            }
        }

        private void TextBoxChannelName_TextChanged(object sender, TextChangedEventArgs e) {
            if (ChannelAssignment != null) {
                // Each keystroke updates the model name directly, and the document is not marked
                // dirty by it.
                ChannelAssignment.Name = textBoxChannelName.Text;
            }
        }

        private void ButtonOtherConfig_Click_1(object sender, RoutedEventArgs e) {
            OnAdditionalSettingsButtonClicked?.Invoke(this, e);
        }

        private void TrackBarIntensity_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Preview events tunnel before the slider handles the mouse, so the panel is tinted
            // translucent white (alpha 85 of 255) for as long as the button is held.
            stk.Background = new SolidColorBrush(Color.FromArgb(85, 255, 255, 255));
        }

        private void TrackBarIntensity_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            stk.Background = Brushes.Transparent;
        }

        private void LabelIntensity_TextChanged(object sender, TextChangedEventArgs e) {
            string check = labelIntensity.Text;
            // Only the last character is dropped, so "50%" becomes "50"; text with % anywhere else
            // then fails to parse.
            if (check.Contains("%")) {
                check = check.Remove(check.Length - 1);
            }

            if (double.TryParse(check, out double num)) {
                double convertTo_Double = Convert.ToDouble(check);

                // Unparsable, empty or out-of-range text is ignored, leaving the slider and stored
                // intensity unchanged. Decimals are accepted here but rounded when stored, so
                // "42.7" stores 43000 while the text stays as typed.
                if (convertTo_Double >=0 && convertTo_Double <= 100) {
                    // Setting Value triggers Slider_ValueChanged, which leaves this text as typed.
                    updatingFromLabel = true;
                    trackBarIntensity.Value = convertTo_Double;
                    updatingFromLabel = false;
                } 
            }
        }
    }
}
