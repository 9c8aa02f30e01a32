/*
 * Edits a fresco node's location and daylight-saving settings in a WPF panel, and writes each
 * change straight into the view model's FrescoModel. The constructor fills the combo boxes in a
 * fixed order so that Initialize can select items by casting stored model values to indexes.
 * Initialize then binds the panel to a hardware node and loads the coordinates, time zone and DST
 * fields, converting coordinates from the model's minutes to degrees. The initializing flag keeps
 * the change handlers and the Dirty setter from writing while code fills the controls. After that,
 * each handler copies its control into the model and sets Dirty, which also marks the main
 * document dirty. The save button rewrites every field in one update bracket and hides the panel.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PC_Config_Software.App;
using PC_Config_Software.Frescos.Model;
using PC_Config_Software.Frescos.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Project;

namespace PC_Config_Software.Frescos.Settings
{
    public partial class LocationSettingControl
    {
        /// <summary>
        /// Maps between time-zone list positions, names and offsets; comTimeZone is filled from it
        /// in order, so a combo index is also a list index.
        /// </summary>
        private readonly TimeZoneList timeZoneList;
        /// <summary>
        /// Assigned by Initialize; the Dirty setter marks it dirty whenever Dirty becomes true.
        /// </summary>
        private MainDocumentClass mainDocument;
        /// <summary>
        /// True while code fills controls; handlers and the Dirty setter then skip their writes, so
        /// loading values neither writes back to the model nor marks the document dirty.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Set by a preview mouse press and cleared after one geolocation selection is applied, so
        /// only a selection the user clicks fills in coordinates and time zone.
        /// </summary>
        private bool isUserInteraction;
        /// <summary>
        /// Last accepted text of each coordinate box; an out-of-range or unparsable edit puts this
        /// text back.
        /// </summary>
        private string preLongitude;
        private string preLatitude;
        /// <summary>
        /// Backing field for Dirty; it only changes while initializing is false.
        /// </summary>
        private bool dirty;

        public LocationSettingControl()
        {
            // Set first so that any handler fired while XAML loads and the combos fill skips its
            // model write.
            initializing = true;
            InitializeComponent();

            // Each time zone is added at the position matching its list index, which
            // GetTimeZoneIndex and GetOffset rely on.
            timeZoneList = new TimeZoneList();

            for (int i = 0; i < timeZoneList.NumberOfTimeZones; i++)
            {
                comTimeZone.Items.Add(timeZoneList.GetName(i));
            }

            // Shares the view model's static location list; CombbGeolocation_SelectionChanged
            // casts each item to GeoLocationModel.
            combbGeolocation.ItemsSource = GeoLocationsViewModel.Locations;

            // SelectedIndex is cast to and from DSTActivationMode, which matches only while the
            // enum values run from 0 without gaps in this name order.
            foreach (string item in Enum.GetNames(typeof(DSTActivationMode)))
            {
                comboBoxDST.Items.Add(item);
            }

            // Index 0 is Last and 1 to 5 are the ordinal weeks; the model's week byte is this
            // index.
            comboBoxDST1Week.Items.Add("Last");
            comboBoxDST1Week.Items.Add("1st");
            comboBoxDST1Week.Items.Add("2nd");
            comboBoxDST1Week.Items.Add("3rd");
            comboBoxDST1Week.Items.Add("4th");
            comboBoxDST1Week.Items.Add("5th");

            comboBoxDST2Week.Items.Add("Last");
            comboBoxDST2Week.Items.Add("1st");
            comboBoxDST2Week.Items.Add("2nd");
            comboBoxDST2Week.Items.Add("3rd");
            comboBoxDST2Week.Items.Add("4th");
            comboBoxDST2Week.Items.Add("5th");

            // Sunday is index 0, and the index is what the model stores as the day byte.
            comboBoxDST1Day.Items.Add("Sunday");
            comboBoxDST1Day.Items.Add("Monday");
            comboBoxDST1Day.Items.Add("Tuesday");
            comboBoxDST1Day.Items.Add("Wednesday");
            comboBoxDST1Day.Items.Add("Thursday");
            comboBoxDST1Day.Items.Add("Friday");
            comboBoxDST1Day.Items.Add("Saturday");

            comboBoxDST2Day.Items.Add("Sunday");
            comboBoxDST2Day.Items.Add("Monday");
            comboBoxDST2Day.Items.Add("Tuesday");
            comboBoxDST2Day.Items.Add("Wednesday");
            comboBoxDST2Day.Items.Add("Thursday");
            comboBoxDST2Day.Items.Add("Friday");
            comboBoxDST2Day.Items.Add("Saturday");

            // January is index 0, so the month byte is zero-based: March is stored as 2.
            comboBoxDST1Month.Items.Add("January");
            comboBoxDST1Month.Items.Add("February");
            comboBoxDST1Month.Items.Add("March");
            comboBoxDST1Month.Items.Add("April");
            comboBoxDST1Month.Items.Add("May");
            comboBoxDST1Month.Items.Add("June");
            comboBoxDST1Month.Items.Add("July");
            comboBoxDST1Month.Items.Add("August");
            comboBoxDST1Month.Items.Add("September");
            comboBoxDST1Month.Items.Add("October");
            comboBoxDST1Month.Items.Add("November");
            comboBoxDST1Month.Items.Add("December");

            comboBoxDST2Month.Items.Add("January");
            comboBoxDST2Month.Items.Add("February");
            comboBoxDST2Month.Items.Add("March");
            comboBoxDST2Month.Items.Add("April");
            comboBoxDST2Month.Items.Add("May");
            comboBoxDST2Month.Items.Add("June");
            comboBoxDST2Month.Items.Add("July");
            comboBoxDST2Month.Items.Add("August");
            comboBoxDST2Month.Items.Add("September");
            comboBoxDST2Month.Items.Add("October");
            comboBoxDST2Month.Items.Add("November");
            comboBoxDST2Month.Items.Add("December");

            // Dirty is reset only after initializing is cleared, because the setter ignores writes
            // before that; with false it never touches mainDocument, which is still null here.
            initializing = false;
            Dirty = false;
        }

        /// <summary>
        /// Writes are ignored while initializing. Setting true also marks the main document dirty;
        /// setting false clears only this panel's flag and leaves the document's flag as it is.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return dirty;
            }
            set
            {
                if (initializing == false)
                {
                    dirty = value;
                    if (value)
                    {
                        mainDocument.Dirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Bound as DataContext; its FrescoModel is the object every handler edits. It stays null
        /// until Initialize, and handlers that test it skip their model write before then.
        /// </summary>
        public FrescoEditorViewModel Master { get; set; }

        /// <summary>
        /// Intialize Frescoss 
        /// </summary>
        public void Initialize(MainDocumentClass document, HardwareNode node, FrescoEditorViewModel frescoEditorViewModel)
        {
            // Must run before the user edits anything, since it assigns Master and mainDocument,
            // which the handlers use.
            initializing = true;

            DataContext = Master = frescoEditorViewModel;

            // The second argument is true only for a node with no parent in the hardware tree.
            Master.SetFrescoModel(((FrescoModel)node.DataObject), node.Parent == null);

            mainDocument = document;

            // Convert.ToString formats with the current culture, as the text handlers parse with
            // CurrentCulture, so the loaded text parses back to the same degrees.
            latitudeText.Text = Convert.ToString(GeoLocationsViewModel.ConvertMinutesToDegrees(Master.FrescoModel.Latitude));
            longitudeText.Text = Convert.ToString(GeoLocationsViewModel.ConvertMinutesToDegrees(Master.FrescoModel.Longitude));
            // The handlers skip these while initializing, so the loaded text is recorded here as
            // the one an invalid first edit returns to.
            preLatitude = latitudeText.Text;
            preLongitude = longitudeText.Text;

            // Turns the stored offset back into a list position; GetOffset does the reverse when
            // storing.
            int pos = timeZoneList.GetTimeZoneIndex(Master.FrescoModel.TimeZone);
            comTimeZone.SelectedIndex = pos;

            // Selecting a mode fires ComboBoxDST_SelectionChanged, which enables or disables the
            // DST controls even now; only its model write is skipped while initializing.
            comboBoxDST.SelectedIndex = (int)Master.FrescoModel.DSTActivationMode;
            // Each stored byte is used directly as an index into the order the constructor built,
            // e.g. month 0 selects January.
            comboBoxDST1Month.SelectedIndex = (int)Master.FrescoModel.GetDSTMonth(0);
            comboBoxDST2Month.SelectedIndex = (int)Master.FrescoModel.GetDSTMonth(1);
            comboBoxDST1Week.SelectedIndex = (int)Master.FrescoModel.GetDSTWeekOfMonth(0);
            comboBoxDST2Week.SelectedIndex = (int)Master.FrescoModel.GetDSTWeekOfMonth(1);
            comboBoxDST1Day.SelectedIndex = (int)Master.FrescoModel.GetDSTDayOfWeek(0);
            comboBoxDST2Day.SelectedIndex = (int)Master.FrescoModel.GetDSTDayOfWeek(1);
            // One up-down control serves both DST rules, so only rule 0's offset is loaded.
            numericUpDownDST1Offset1.Value = Master.FrescoModel.GetDSTTimeOffset(0);

            combbGeolocation.Focus();

            initializing = false;
        }

        /// <summary>
        /// update data 
        /// </summary>
        private void UpdateData()
        {
            // Every field is rewritten from the controls between BeginUpdate and
            // EndUpdateAndFireEvent, including ones the handlers have already stored.
            Master.FrescoModel.BeginUpdate();

            double latitude;
            double longitude;
            // The TryParse results are ignored: text that fails to parse leaves 0, so an empty box
            // or a lone '-' stores a coordinate of 0, as the text handlers also do.
            Double.TryParse(latitudeText.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out latitude);
            Double.TryParse(longitudeText.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out longitude);

            // Degrees go back through ConvertDegreesToMinutes and are cast to short for the model.
            Master.FrescoModel.Latitude = (short)GeoLocationsViewModel.ConvertDegreesToMinutes(latitude);
            Master.FrescoModel.Longitude = (short)GeoLocationsViewModel.ConvertDegreesToMinutes(longitude);
            // The selected list position is turned back into an offset by the same list that
            // filled the combo.
            Master.FrescoModel.TimeZone = (short)timeZoneList.GetOffset(comTimeZone.SelectedIndex);

            Master.FrescoModel.DSTActivationMode = (DSTActivationMode)comboBoxDST.SelectedIndex;
            Master.FrescoModel.SetDSTMonth(0, (byte)comboBoxDST1Month.SelectedIndex);
            Master.FrescoModel.SetDSTMonth(1, (byte)comboBoxDST2Month.SelectedIndex);
            Master.FrescoModel.SetDSTWeekOfMonth(0, (byte)comboBoxDST1Week.SelectedIndex);
            Master.FrescoModel.SetDSTWeekOfMonth(1, (byte)comboBoxDST2Week.SelectedIndex);
            Master.FrescoModel.SetDSTDayOfWeek(0, (byte)comboBoxDST1Day.SelectedIndex);
            Master.FrescoModel.SetDSTDayOfWeek(1, (byte)comboBoxDST2Day.SelectedIndex);
            // An empty up-down box stores 0, as an empty coordinate does.
            Master.FrescoModel.SetDSTTimeOffset(0, (ushort)numericUpDownDST1Offset1.Value.GetValueOrDefault());
            // Both DST rules get the same offset from the single up-down control.
            Master.FrescoModel.SetDSTTimeOffset(1, (ushort)numericUpDownDST1Offset1.Value.GetValueOrDefault());

          Master.FrescoModel.EndUpdateAndFireEvent();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
           // Hiding the panel does not undo anything; edits were already written to the model by
           // the handlers, and this call rewrites them all at once.
           UpdateData();
            Visibility = Visibility.Hidden;
        }

        private void CombbGeolocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection counts only after a preview mouse press, so selection changes made by
            // code, such as setting ItemsSource, leave the coordinates alone.
            if (initializing == false)
            {
                if (isUserInteraction)
                {
                    GeoLocationModel currentGeoLocation = (GeoLocationModel)combbGeolocation.SelectedItem;

                    if (currentGeoLocation != null)
                    {
                        // Setting these texts and the time-zone index fires the text and time-zone
                        // handlers, which check the ranges and store the values in the model.
                        latitudeText.Text = Convert.ToString(GeoLocationsViewModel.GetGeoLocationLatitudeDegrees(currentGeoLocation));
                        longitudeText.Text = Convert.ToString(GeoLocationsViewModel.GetGeoLocationLongitudeDegrees(currentGeoLocation));
                        comTimeZone.SelectedIndex = timeZoneList.GetTimeZoneIndex(currentGeoLocation.TimeZone);
                    }

                    // Dirty is set even when the selection was cleared to null and nothing was
                    // copied.
                    Dirty = true;
                    // Cleared so that a later selection change without a new mouse press is
                    // ignored.
                    isUserInteraction = false;
                }
            }
        }

        private void ComboBoxDST_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mode index 1 is the only one that enables the DST rule controls; every other index
            // disables them.
            if (comboBoxDST.SelectedIndex == 1)
            {
                StartTimeHour.IsEnabled = true;
                StartTimeMinute.IsEnabled = true;
                StartTimeAMPM.IsEnabled = true;
                EndTimeHour.IsEnabled = true;
                EndTimeMinute.IsEnabled = true;
                EndTimeAMPM.IsEnabled = true;
                StartOfDayHour.IsEnabled = true;
                StartOfDayMinute.IsEnabled = true;
                StartOfDayAMPM.IsEnabled = true;
                comboBoxDST1Week.IsEnabled = true;
                comboBoxDST1Day.IsEnabled = true;
                comboBoxDST1Month.IsEnabled = true;
                comboBoxDST2Week.IsEnabled = true;
                comboBoxDST2Day.IsEnabled = true;
                comboBoxDST2Month.IsEnabled = true;
                numericUpDownDST1Offset1.IsEnabled = true;
            }
            else
            {
                StartTimeHour.IsEnabled = false;
                StartTimeMinute.IsEnabled = false;
                StartTimeAMPM.IsEnabled = false;
                EndTimeHour.IsEnabled = false;
                EndTimeMinute.IsEnabled = false;
                EndTimeAMPM.IsEnabled = false;
                StartOfDayHour.IsEnabled = false;
                StartOfDayMinute.IsEnabled = false;
                StartOfDayAMPM.IsEnabled = false;
                comboBoxDST1Week.IsEnabled = false;
                comboBoxDST1Day.IsEnabled = false;
                comboBoxDST1Month.IsEnabled = false;
                comboBoxDST2Week.IsEnabled = false;
                comboBoxDST2Day.IsEnabled = false;
                comboBoxDST2Month.IsEnabled = false;
                numericUpDownDST1Offset1.IsEnabled = false;
            }

            // The enable step above runs even while initializing so the controls match the loaded
            // mode; only the model write and Dirty wait for a user change.
            if (initializing == false)
            {
                Master.FrescoModel.DSTActivationMode = (DSTActivationMode)comboBoxDST.SelectedIndex;
                Dirty = true;
            }
        }

        private void ComTimeZone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Time-zone selection can change before Initialize binds a model, so Master is checked
            // as well.
            if ((Master != null) && (initializing == false))
            {
                Master.FrescoModel.TimeZone = (short)timeZoneList.GetOffset(comTimeZone.SelectedIndex);
                Dirty = true;
            }
        }

        private void LongitudeText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text or a lone '-' stores 0 so the user can clear the box or begin a negative
            // number. Text that parses within -180 to 180 becomes the new preLongitude and is
            // stored. Anything else reverts to preLongitude.
            if (initializing == false)
            {
                if (string.IsNullOrEmpty(longitudeText.Text) || longitudeText.Text == "-")
                {
                    Master.FrescoModel.Longitude = 0;
                    Dirty = true;
                }
                else
                {
                    double value;
                    if (Double.TryParse(longitudeText.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                    {
                        if (value <= 180 && value >= -180)
                        {
                            preLongitude = longitudeText.Text;

                            if ((Master != null) && (initializing == false))
                            {
                            Master.FrescoModel.Longitude = (short)GeoLocationsViewModel.ConvertDegreesToMinutes(Convert.ToDouble(longitudeText.Text));
                                Dirty = true;
                            }
                        }
                        else
                        {
                            // Setting Text runs this handler again with the old accepted text,
                            // which passes and is stored again; e.g. typing 181 after 18 puts back
                            // 18.
                            longitudeText.Text = preLongitude;
                        }
                    }
                    else
                    {
                        // Text that does not parse, such as 1-2, which the input filter lets
                        // through, reverts the same way.
                        longitudeText.Text = preLongitude;
                    }
                }
            }
        }

        private void LatitudeText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same rules as longitude, with the range -90 to 90 and preLatitude as the text to
            // restore.
            if (initializing == false)
            {
                if (string.IsNullOrEmpty(latitudeText.Text) || latitudeText.Text == "-")
                {
                    Master.FrescoModel.Latitude = 0;
                    Dirty = true;
                }
                else
                {
                    double value;
                    if (Double.TryParse(latitudeText.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                    {
                        if (value <= 90 && value >= -90)
                        {
                            preLatitude = latitudeText.Text;

                            if ((Master != null) && (initializing == false))
                            {
                            Master.FrescoModel.Latitude = (short)GeoLocationsViewModel.ConvertDegreesToMinutes(Convert.ToDouble(latitudeText.Text));
                                Dirty = true;
                            }
                        }
                        else
                        {
                            // For example, typing 91 after 9 fails the range test, and the box
                            // returns to 9.
                            latitudeText.Text = preLatitude;
                        }
                    }
                    else
                    {
                        latitudeText.Text = preLatitude;
                    }
                }
            }
        }

        private void ChkAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the DST mode combo on click.
            comboBoxDST.Focus();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Arms the geolocation handler, which uses one selection and then clears the flag.
            isUserInteraction = true;
        }

        private void LatLongText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Lets the current culture's decimal separator, which the handlers parse with, and the
            // minus sign through; every other character must parse as an integer.
            if ((e.Text == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) || (e.Text == "-"))
            {
                return;
            }

            int valueAsInt;
            // Handled set to true drops the input: a single digit parses and passes, while a
            // letter fails and is dropped. Pasted text does not come through here, and the
            // TextChanged handlers revert it if it is invalid.
            e.Handled = !int.TryParse(e.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out valueAsInt);
        }

        private void ComboBoxDST1Week_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the selected index as rule 0's week byte and marks the panel dirty; the other
            // DST handlers below follow the same pattern.
            if (initializing == false)
            {
                if (Master != null)
                {
                    Master.FrescoModel.SetDSTWeekOfMonth(0, (byte)comboBoxDST1Week.SelectedIndex);
                }
                Dirty = true;
            }
        }

        private void ComboBoxDST2Week_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rule 1's week, from the second week combo.
            if (initializing == false)
            {
                if (Master != null)
                {
                    Master.FrescoModel.SetDSTWeekOfMonth(1, (byte)comboBoxDST2Week.SelectedIndex);
                }
                Dirty = true;
            }
        }

        private void ComboBoxDST1Day_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rule 0's day of week, with Sunday as 0.
            if (initializing == false)
            {
                if (Master != null)
                {
                    Master.FrescoModel.SetDSTDayOfWeek(0, (byte)comboBoxDST1Day.SelectedIndex);
                }
                Dirty = true;
            }
        }

        private void ComboBoxDST2Day_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rule 1's day of week, with Sunday as 0.
            if (initializing == false)
            {
                if (Master != null)
                {
                    Master.FrescoModel.SetDSTDayOfWeek(1, (byte)comboBoxDST2Day.SelectedIndex);
                }
                Dirty = true;
            }
        }

        private void ComboBoxDST1Month_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rule 0's month, zero-based, so October is stored as 9.
            if (initializing == false)
            {
                if (Master != null)
                {
                    Master.FrescoModel.SetDSTMonth(0, (byte)comboBoxDST1Month.SelectedIndex);
                }
                Dirty = true;
            }
        }

        private void ComboBoxDST2Month_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rule 1's month, zero-based like rule 0's.
            if (initializing == false)
            {
                if (Master != null)
                {
                    Master.FrescoModel.SetDSTMonth(1, (byte)comboBoxDST2Month.SelectedIndex);
                }
                Dirty = true;
            }
        }

        private void NumericUpDownDST1Offset1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (initializing == false)
            {
                if (Master != null)
                {
                    // The one control sets the same offset for both rules; an empty control stores
                    // 0.
                    Master.FrescoModel.SetDSTTimeOffset(0, (ushort)numericUpDownDST1Offset1.Value.GetValueOrDefault());
                    Master.FrescoModel.SetDSTTimeOffset(1, (ushort)numericUpDownDST1Offset1.Value.GetValueOrDefault());
                }
                Dirty = true;
            }
        }
    }
}
