/*
 * Shows one channel's name and include flag, plus a two-state switch for non-dimming channels,
 * writing changes back into the ChannelAssignmentModel and ChannelAttributeModel passed in. The
 * constructor only stores references. The Loaded handler fills the controls and snaps the stored
 * intensity to fully off or fully on. It shows the extra-settings button only when the system data
 * reports other attributes for the zone or group. Toggling the switch rewrites the intensity and
 * marks the main document dirty, and the button click is forwarded through
 * OnAdditionalSettingsButtonClicked.
 */
using PC_Config_Software.App;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ChannelTargetTypeEnum = PC_Config_Software.Utility.Constants.ChannelTargetTypeEnum;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Interaction logic for ChannelSliderObvelix.xaml
    /// </summary>
    public partial class ChannelSliderObvelix : UserControl
    {
        public delegate void ButtonClickedEventHandler(object sender, EventArgs e);
        public event ButtonClickedEventHandler OnAdditionalSettingsButtonClicked;

        public ChannelAssignmentModel ChannelAssignment { get; set; }
        public ChannelAttributeModel ChannelAttribute { get; set; }

        private readonly MainDocumentClass mainDocument;
        private readonly bool displayOnly;

        public ChannelSliderObvelix(MainDocumentClass document, ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute, bool display = false)
        {
            InitializeComponent();
            mainDocument = document;
            ChannelAssignment = channelAssignment;
            ChannelAttribute = channelAttribute;
            displayOnly = display;
        }

        private void DisplayButtons()
        {
            // Intensity is snapped to one end: 49999 becomes 0 and shows OFF, while 50000 or 75000
            // become 100000 and show ON.
            if (ChannelAttribute.Intensity < 50000)//OFF
            {
                SetButtonOff();
            }
            else//On
            {
                SetButtonOn();
            }
        }

        private void SetButtonOff()
        {
            // Setting IsChecked raises ObvelixButton_Unchecked only if the switch was on. That
            // handler calls back here once and flags the document dirty, and assigning the same
            // value again raises nothing further.
            ChannelAttribute.Intensity = 0;
            labelIntensity.Text = "OFF";
            obvelixSwitch.IsChecked = false;
        }
        private void SetButtonOn()
        {
            ChannelAttribute.Intensity = 100000;
            labelIntensity.Text = "ON";
            obvelixSwitch.IsChecked = true;
        }

        private void CheckBoxInclude_Unchecked(object sender, RoutedEventArgs e)
        {
            buttonOtherConfig.IsEnabled = false;
            labelIntensity.IsReadOnly = true;
            textBoxChannelName.IsReadOnly = true;
            ChannelAttribute.Include = false;
        }
        private void CheckBoxInclude_Checked(object sender, RoutedEventArgs e)
        {
            buttonOtherConfig.IsEnabled = !displayOnly;
            // The intensity text stays read-only even when the channel is included, because
            // intensity is changed only through the switch.
            labelIntensity.IsReadOnly = true;
            textBoxChannelName.IsReadOnly = displayOnly;
            ChannelAttribute.Include = true;
        }

        private void ChannelSlider_Loaded(object sender, RoutedEventArgs e)
        {
            if (ChannelAssignment != null && ChannelAssignment.TargetType != ChannelTargetTypeEnum.NA)
            {
                // Only non-dimming channels get their intensity normalised and their switch set.
                // Other channels keep the stored intensity as it is.
                if (ChannelAssignment.NonDimming)
                    DisplayButtons();

                checkBoxInclude.IsChecked = ChannelAttribute.Include;
                checkBoxInclude.IsEnabled = !displayOnly;

                //Grab zones/groups names and names from id
                if (ChannelAssignment.TargetType == ChannelTargetTypeEnum.Zone)
                {
                    // The name is set before the attribute lookup, so a failed lookup still shows
                    // the name while the button keeps its previous visibility.
                    try
                    {
                        textBoxChannelName.Text = ChannelAssignment.Name;
                        if(mainDocument.SystemData.HasOtherAttributes(ChannelAssignment.TargetId))
                        {
                            buttonOtherConfig.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Hidden, unlike Collapsed, keeps the button's space in the layout.
                            buttonOtherConfig.Visibility = Visibility.Hidden;
                        }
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
                        // Any exception from the group lookup or its attribute check is caught
                        // below and reported as missing group data for the target id.
                        if(mainDocument.SystemData.Groups.GetGroup(ChannelAssignment.TargetId).HasOtherAttributes(mainDocument.SystemData)) {
                            buttonOtherConfig.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            buttonOtherConfig.Visibility = Visibility.Hidden;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up group record for id: " + ChannelAssignment.TargetId, ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex);
                    }
                }
            }
            else
            {
                // Placeholder for a missing or NA assignment: it shows OFF without calling
                // DisplayButtons and disables every editing control.
                labelIntensity.Text = "OFF";
                textBoxChannelName.Text = "Not Set";
                checkBoxInclude.IsChecked = false;
                checkBoxInclude.IsEnabled = false;
                labelIntensity.IsReadOnly = true;
                textBoxChannelName.IsEnabled = false;
                buttonOtherConfig.IsEnabled = false;
            }
        }

        private void TextBoxChannelName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // As in the Blackout row, "Not Set" is written into Name when the assignment exists
            // but has target type NA.
            if (ChannelAssignment != null)
                ChannelAssignment.Name = textBoxChannelName.Text;
        }

        private void ButtonOtherConfig_Click_1(object sender, RoutedEventArgs e)
        {
            OnAdditionalSettingsButtonClicked?.Invoke(this, e);
        }

        private void ObvelixButton_Checked(object sender, RoutedEventArgs e)
        {
            // Fires both from the user's toggle and from SetButtonOn when it turns the switch on,
            // so a load that flips the switch also marks the document dirty.
            SetButtonOn();
            mainDocument.Dirty = true;
        }

        private void ObvelixButton_Unchecked(object sender, RoutedEventArgs e)
        {
            SetButtonOff();
            mainDocument.Dirty = true;
        }
    }
}
