/*
 * Lets the user pick a city and a daylight-saving on/off choice, then computes today's sunrise and
 * sunset and writes everything back into the ScheduleViewModel held in DataContext. On load, the
 * stored city index is selected in the geolocation combo. Its SelectionChanged handler copies that
 * city's longitude, latitude and zone from the choice tables into private fields and the text
 * boxes, while the DST radio buttons set a 0/1 flag. OK copies those fields into the
 * AstronomicSettingsModel, rebuilds its DST begin and end records from the model's own properties,
 * computes the sun times and replaces the model. The static tables at the end supply keyed choice
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fresco.Utils.ViewModel;

namespace Fresco.Utils.SettingsDlg
{
    /// <summary>
    /// Interaction logic for SettingsDlgView.xaml
    /// </summary>
    public partial class SettingsDlgView : Window
    {
        /// <summary>
        /// 1 when the DST-on radio button was last checked, 0 otherwise. OK stores it as the
        /// model's Flags, which CalculateSunRiseSet reads to decide whether to add an hour.
        /// </summary>
        private ushort _dstOn = 0;
        private MessageBoxButton _Buttons;
        private MessageBoxResult _Result;
        /// <summary>
        /// These start at the same values Window_Loaded puts into a new model when none exists, so
        /// OK saves consistent values even if no selection event has run. Longitude and latitude
        /// are kept in the choice tables' units, which the dialog divides by 60 for display and
        /// calculation.
        /// </summary>
        private short _longitude = 5042;
        private short _latitude = 2021;
        private short _timezone = -300;
        private short _cityIndex = 119;

        public SettingsDlgView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sunrise and sunset as minutes after midnight in local time. Both are 0 when the
        /// calculation reports an error or a time reaches 1440 or more.
        /// </summary>
        public struct CalSunRiseSet
        {
            public ushort sunrise { get; set; }
            public ushort sunset { get; set; }
        }

        #region Properties

        /// <summary>
        /// Setting the button set immediately updates which of the two buttons are shown.
        /// </summary>
        internal MessageBoxButton Buttons
        {
            get { return _Buttons; }
            set
            {
                _Buttons = value;
                SetButtonsVisibility();
            }
        }

        /// <summary>
        /// Only the Cancel handler assigns this here, so closing through OK leaves whatever value
        /// was set before.
        /// </summary>
        internal MessageBoxResult Result
        {
            get { return _Result; }
            set { _Result = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// OK shows only the OK button, OKCancel shows both, YesNo hides both and YesNoCancel shows
        /// only Cancel. Any other value leaves visibility as it was.
        /// </summary>
        internal void SetButtonsVisibility()
        {
            switch (_Buttons)
            {
                case MessageBoxButton.OK:
                    btnOk.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    btnOk.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    btnOk.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnOk.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Visible;
                    break;
            }
        }

        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            this.Close();
        }

        #endregion

        #region Event Handlers

        private void AllCheckBoxes_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
            }
        }

        /// <summary>
        /// DragMove requires the left button to be down, hence the state check; it lets the user
        /// move the window by pressing on it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        #endregion

        /// <summary>
        /// These two handlers keep _dstOn in step with whichever DST radio button is checked. When
        /// a stored model exists, Window_Loaded checks one of them, which sets the flag before the
        /// user touches anything.
        /// </summary>
        private void DSTon_Checked(object sender, RoutedEventArgs e)
        {
            _dstOn = 1;
        }

        private void DSToff_Checked(object sender, RoutedEventArgs e)
        {
            _dstOn = 0;
        }

        /// <summary>
        /// The choice tables are keyed from 1, so the combo's zero-based index is shifted by one
        /// before every lookup. Each value is applied only if its key exists, so a city missing
        /// from a table keeps the previous value for that field. For example, a stored longitude of
        /// 4500 shows as "75" and 4530 as "75.5".
        /// </summary>
        private void geolocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            
            if (combo != null)
            {
                // This unshifted index is what OK saves as the model's Index and what
                // Window_Loaded selects again next time.
                _cityIndex = (short)combo.SelectedIndex;
                 
                if(CollectionData_Longitude.GetChoices().ContainsKey(combo.SelectedIndex + 1))
                {
                    longitudeText.Text = (CollectionData_Longitude.GetChoices()[combo.SelectedIndex + 1] / 60d).ToString("0.##");
                    _longitude = CollectionData_Longitude.GetChoices()[combo.SelectedIndex + 1];
                }

                if (CollectionData_Latitude.GetChoices().ContainsKey(combo.SelectedIndex + 1))
                {
                    latitudeText.Text = (CollectionData_Latitude.GetChoices()[combo.SelectedIndex + 1] / 60d).ToString("0.##");
                    _latitude = CollectionData_Latitude.GetChoices()[combo.SelectedIndex + 1];
                }

                if (CollectionData_TimeZone.GetChoices().ContainsKey(combo.SelectedIndex + 1))
                {
                    // Zone values use the same whole-hour or signed hhmm keys as
                    // CollectionData_UTC_timezone. A value not in that table changes neither the
                    // zone combo nor _timezone.
                    short value = CollectionData_TimeZone.GetChoices()[combo.SelectedIndex + 1];

                    if (CollectionData_UTC_timezone.GetChoices().ContainsKey(value))
                    {
                        comTimeZone.SelectedValue = value;
                        _timezone = value;
                    }
                }

            }
        }

        /// <summary>
        /// Setting geolocation.SelectedIndex raises SelectionChanged when it differs from the
        /// current selection, and that handler fills the longitude, latitude and zone fields for
        /// the city. A null DataContext leaves the dialog with its field defaults.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel viewModel = (ScheduleViewModel)this.DataContext;

            if (viewModel != null)
            {
                // With no stored settings, a default model is created with DST off and the same
                // city index, position and zone as the field initialisers.
                if (viewModel.AstronomicSettings == null)
                {
                    geolocation.SelectedIndex = 119;
                    AstronomicSettingsModel model = new AstronomicSettingsModel(0, 119, 5042, 2021, -300, 2, 2, 0, 2, 0, 10, 1, 0, 2, 0, "", "", "");
                    viewModel.AstronomicSettings = model;
                }
                else
                {
                    geolocation.SelectedIndex = (int)(viewModel.AstronomicSettings.Index);
                    // Checking a radio button raises its Checked handler, so _dstOn follows the
                    // stored Flags.
                    if (viewModel.AstronomicSettings.Flags == 1)
                    {
                        DSTon.IsChecked = true;
                    }
                    else
                    {
                        DSToff.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here: Flags is written before CalculateSunRiseSet runs, because that
        /// method reads the DST flag and DST dates from this same model through DataContext. The
        /// DST begin and end records are built from the model's separate month, week, day,
        /// change-time and offset properties, so those must already hold the wanted values.
        /// </summary>
        private void btnOk_Click_1(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel viewModel = (ScheduleViewModel)this.DataContext;
            
            if (viewModel != null)
            {
                AstronomicSettingsModel thisSettings = viewModel.AstronomicSettings;

                if (thisSettings != null)
                {
                    thisSettings.Index = _cityIndex;
                    thisSettings.Longitude = _longitude;
                    thisSettings.Latitude = _latitude;
                    thisSettings.TimeZone = _timezone;

                    byte month, week_of_month, day_of_week;
                    ushort time_of_change, time_offset;

                    thisSettings.Flags = _dstOn;

                    month = thisSettings.Month_begin;
                    time_of_change = thisSettings.Time_of_change_begin;
                    week_of_month = thisSettings.Week_of_month_begin;
                    day_of_week = thisSettings.Day_of_week_begin;
                    time_offset = thisSettings.Time_offset_begin; 

                    dst_t dst_begin = new dst_t{ month = month, time_of_change = time_of_change, week_of_month = week_of_month, day_of_week = day_of_week, time_offset = time_offset };
                    thisSettings.Dst_begin = dst_begin;


                    month = thisSettings.Month_end;
                    time_of_change = thisSettings.Time_of_change_end;
                    week_of_month = thisSettings.Week_of_month_end;
                    day_of_week = thisSettings.Day_of_week_end;
                    time_offset = thisSettings.Time_offset_end;

                    dst_t dst_end = new dst_t { month = month, time_of_change = time_of_change, week_of_month = week_of_month, day_of_week = day_of_week, time_offset = time_offset };
                    thisSettings.Dst_end = dst_end;

                    // The sun times are formatted by the Utilities converters as hour, colon,
                    // minute, space and AM/PM text. They are stored both on the current model and
                    // in its replacement.
                    CalSunRiseSet res = CalculateSunRiseSet(_latitude, _longitude, _timezone);
                    
                    string sunrise = Utilities.MinutesToHrConverter(res.sunrise) + ":" + Utilities.MinutesToMinConverter(res.sunrise) + " " + Utilities.MinutesToAmpmConverter(res.sunrise);
                    string sunset = Utilities.MinutesToHrConverter(res.sunset) + ":" + Utilities.MinutesToMinConverter(res.sunset) + " " + Utilities.MinutesToAmpmConverter(res.sunset);
                        
                    thisSettings.Sunrise = sunrise;
                    thisSettings.Sunset = sunset;
                    // The model in the view model is then replaced by a new instance built from
                    // the same values.
                    viewModel.AstronomicSettings = null;
                    viewModel.AstronomicSettings = new AstronomicSettingsModel(_dstOn, _cityIndex, _longitude, _latitude, _timezone, dst_begin.month, dst_begin.week_of_month, dst_begin.day_of_week, dst_begin.time_of_change, dst_begin.time_offset, dst_end.month, dst_end.week_of_month, dst_end.day_of_week, dst_end.time_of_change, dst_end.time_offset, "", sunrise, sunset);
                }
            }
            // The changed flag is raised even when there was no view model or no settings to
            // update.
            this.Close();
            Utilities.AstroChanged = true;
        }

        /// <summary>
        /// Needs a ScheduleViewModel whose AstronomicSettings is set; otherwise both results are
        /// zero. Latitude and longitude are divided by 60 before Utilities.SunRiseSet, which takes
        /// longitude before latitude and uses today's date from DateTime.Now.
        /// </summary>
        public SettingsDlgView.CalSunRiseSet CalculateSunRiseSet(short latitude, short longitude, short tz)
        {
            SettingsDlgView.CalSunRiseSet res = new SettingsDlgView.CalSunRiseSet();
            
            double trise = 0, tset = 0, lat = 0, lon = 0;
            byte tmp1 = 0;
            ushort timeOffset = 0;

            ScheduleViewModel viewModel = (ScheduleViewModel)this.DataContext;

            if (viewModel != null)
            {
                AstronomicSettingsModel thisSettings = viewModel.AstronomicSettings;

                if (thisSettings != null)
                {
                    DateTime now = DateTime.Now;

                    // With DST enabled, being at the DST end takes precedence and adds nothing.
                    // Otherwise, being at the DST begin or inside the DST period adds 60 minutes.
                    // With DST disabled, the offset stays 0.
                    if (thisSettings.Flags == 1)
                    {
                        if (Utilities.isDstEnd(thisSettings) == true)
                        {
                            timeOffset = 0;
                        }
                        else if ((Utilities.isDstBegin(thisSettings) == true) || (Utilities.isDST(thisSettings) == true))
                        {
                            timeOffset = 60;
                        }
                    }

                    lat = latitude / 60d;
                    lon = longitude / 60d;

                    Utilities.SunRise_Set parameter = Utilities.SunRiseSet((uint)now.Year, (byte)now.Month, (byte)now.Day, lon, lat);
                    
                    trise = parameter.trise;
                    tset = parameter.tset;
                    tmp1 = parameter.rc;

                    if (tmp1 == 0) // non-error
                    {
                        // trise and tset are hours, so multiplying by 60 gives minutes, and the
                        // zone (whole hours or signed hhmm digits) is converted to minutes too. For example, trise 11.5 with zone -5 and no
                        // daylight saving gives 690 - 300 = 390, which is 6:30 AM.
                        int tzMinutes = (tz >= 100 || tz <= -100) ? ((tz / 100) * 60) + (tz % 100) : tz * 60;
                        res.sunrise = (ushort)((trise*60) + timeOffset + tzMinutes);
                        res.sunset = (ushort)((tset*60) + timeOffset + tzMinutes);

                        // Times at or past midnight are set to 0 rather than wrapped. For example,
                        // tset 23 with zone +2 gives 1380 + 120 = 1500, which is stored as 0.
                        if (res.sunrise>= 1440) //Over 24 hrs
                        {
                            res.sunrise = 0;
                        }

                        if(res.sunset >=1440) //Over 24 hrs
                        {
                            res.sunset = 0;
                        }
                    }
                    else
                    {
                        res.sunrise = 0;
                        res.sunset = 0;
                    }
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Each table's GetChoices builds a new dictionary on every call, so callers get independent
    /// copies.
    /// </summary>
    public static class CollectionData_Time_of_change
    {
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>
                {
                    {1,"Midnight"},
                    {2,"1 AM"},
                    {3,"2 AM"},
                    {4,"3 AM"},
                    {6,"4 AM"},
                    {7,"5 AM"},
                    {8,"6 AM"}
                };
        }
    }

    public static class CollectionData_Day_of_week
    {
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>
                {
                    {1,"Last"},
                    {2,"1st"},
                    {3,"2nd"},
                    {4,"3rd"},
                    {6,"4th"},
                    {7,"5th"},
                    {8,"6th"}
                };
        }
    }

    public static class CollectionData_Week_of_month
    {
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>
                {
                    {1,"Sunday"},
                    {2,"Monday"},
                    {3,"Tuesday"},
                    {4,"Wednesday"},
                    {6,"Thursday"},
                    {7,"Friday"},
                    {8,"Saturday"}
                };
        }
    }

    public static class CollectionData_Month
    {
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>
                {
                    {1,"January"},
                    {2,"February"},
                    {3,"March"},
                    {4,"April"},
                    {5,"May"},
                    {6,"June"},
                    {7,"July"},
                    {8,"August"},
                    {9,"September"},
                    {10,"October"},
                    {11,"November"},
                    {12,"December"}
                };
        }
    }

    /// <summary>
    /// Keys are whole-hour offsets from -12 to 13, or signed hhmm digits for zones with minutes,
    /// such as 530 or -430. CalculateSunRiseSet tells them apart by a magnitude of at least 100, so
    /// 545 becomes 5 × 60 + 45 = 345 minutes and -430 becomes -240 - 30 = -270.
    /// </summary>
    public static class CollectionData_UTC_timezone
    {
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>
                {
                    { -12, "(UTC-12:00) International Date Line West" },
                    { -11, "(UTC-11:00) Coordinated Universal Time -11" },
                    { -10, "(UTC-10:00) Hawaii" },
                    { -9, "(UTC-09:00) Alaska" },
                    { -8, "(UTC-08:00) Pacific Time (US and Canada)" },
                    { -7, "(UTC-07:00) Mountain Time (US and Canada)" },
                    { -6, "(UTC-06:00) Central Time (US and Canada)" },
                    { -5, "(UTC-05:00) Eastern Time (US and Canada)" },
                    { -430, "(UTC-04:30) Caracas" },
                    { -4, "(UTC-04:00) Atlantic Time (Canada)" },
                    { -330, "(UTC-03:30) Newfoundland" },
                    { -3, "(UTC-03:00) Brasilia, Greenland, Cayenne, Fortaleza, Buenos Aires" },
                    { -2, "(UTC-02:00) Mid-Atlantic" },
                    { -1, "(UTC-01:00) Azores, Cabo Verde Is." },
                    { 0, "(UTC) Casablanca, Dublin, Edinburgh, Lisbon, London,  Monrovia, Reykjavik" },
                    { 1, "(UTC+01:00) Amsterdam, Berlin, Bern, Belgrade, Bratislava, Budapest, Prague" },
                    { 2, "(UTC+02:00) Athens, Bucharest, Cairo, Damascus, Minsk" },
                    { 3, "(UTC+03:00) Baghdad, Kuwait, Kaliningrad, Nairobi, Riyadh" },
                    { 330, "(UTC+03:30) Tehran" },
                    { 4, "(UTC+04:00)  Abu Dhabi, Muscat, Moscow, St. Petersburg, Volgograd" },
                    { 430, "(UTC+04:30) Kabul" },
                    { 5, "(UTC+05:00) Islamabad, Karachi, Tashkent" },
                    { 530, "(UTC+05:30) Chennai, Kolkata, Mumbai, New Delhi, Sri Jayawardenepura" },
                    { 545, "(UTC+05:45) Kathmandu" },
                    { 6, "(UTC+06:00) Astana, Dhaka, Ekaterinburg" },
                    { 630, "(UTC+06:30) Yangon (Rangoon)" },
                    { 7, "(UTC+07:00) Bangkok, Hanoi, Jakarta, Novosibirsk" },
                    { 8, "(UTC+08:00) Beijing, Chongqing, Hong Kong, Kuala Lumpur, Singapore, Urumqi" },
                    { 9, "(UTC+09:00) Osaka, Sapporo, Tokyo, Seoul" },
                    { 930, "(UTC+09:30) Adelaide, Darwin" },
                    { 10, "(UTC+10:00) Brisbane, Canberra, Guam, Hobart, Port Moresby" },
                    { 11, "(UTC+11:00) Solomon Is., New Caledonia, Vladivostok" },
                    { 12, "(UTC+12:00) Auckland,  Fiji, Magadan, Wellington" },
                    { 13, "(UTC+13:00) Nuku'alofa" },
                };
        }
    }
}
