using PC_Config_Software.Frescos.Model;
using PC_Config_Software.Utility;
using System;
using System.Diagnostics;
using System.Reflection;

namespace PC_Config_Software.Frescos.ViewModel
{
	public static class GeoLocationsViewModel
	{
		static GeoLocationsViewModel()
		{
			Locations = new SortableBindingList<GeoLocationModel>();
			LoadGeoLocations();
		}

		private static GeoLocationModel defaultLocation;

		public static SortableBindingList<GeoLocationModel> Locations { get; }

		public static void SetDefaultLocation(FrescoModel model)
		{
			if (defaultLocation == null)
			{
				foreach (GeoLocationModel location in Locations)
				{
					// Only the first location whose name contains this text is used and then
					// cached; if none matches, the model is left unchanged and the next call
					// searches again.
					if (location.Name.ToUpper().IndexOf("CONYERS") != -1)
					{
						model.Latitude = location.Latitude;
						model.Longitude = location.Longitude;
						model.LocationIndex = 0;
						model.GeographicLocation = (PC_Config_Software.Model.FixedLengthString)location.Name;
						model.TimeZone = location.TimeZone;
						defaultLocation = location;

						return;
					}
				}
			}
			else
			{
				model.Latitude = defaultLocation.Latitude;
				model.Longitude = defaultLocation.Longitude;
				model.LocationIndex = 0;
				model.GeographicLocation = (PC_Config_Software.Model.FixedLengthString)defaultLocation.Name;
				model.TimeZone = defaultLocation.TimeZone;
			}
		}
		/// <summary>
		/// Converts minutes to degrees by taking a
		/// minutes value and dividing it
		/// by sixty and ending in 2 decimal places.
		/// The input is given in 1/60th of a degree
		/// and the output is returned as a degree to
		/// 2 decimal places.
		/// </summary>
		/// <param name="minuteValue">The value to convert.</param>
		public static double ConvertMinutesToDegrees(int minuteValue)
		{
			double retVal = 0.0;
			try
			{
				// Rounds to two decimals, e.g. 5045 minutes gives 84.0833, then 8408.33, then
				// 8408, then 84.08.
				retVal = minuteValue / 60.0;
				retVal *= 100;
				retVal = Math.Round(retVal);
				retVal /= 100;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorMessage("Unable to convert minutes to degrees.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
			}

			return retVal;
		}
		/// <summary>
		/// Return the number of loaded locations.
		/// </summary>
		public static int GetGeoLocationCount()
		{
			return Locations.Count;
		}
		/// <summary>
		/// Get the longitude in degrees for the specified location.
		/// </summary>
		/// <param name="location">The location whose longitude will be returned.</param>
		public static double GetGeoLocationLongitudeDegrees(GeoLocationModel location)
		{
			if (location == null)
			{
				ErrorHandler.ErrorMessage("Invalid location selected.", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
				return 0.0;
			}
			return ConvertMinutesToDegrees(location.Longitude);
		}
		/// <summary>
		/// Get the latitude of the specified location.
		/// </summary>
		/// <param name="location">The location whose latitude will be returned.</param>
		public static double GetGeoLocationLatitudeDegrees(GeoLocationModel location)
		{
			if (location == null)
			{
				ErrorHandler.ErrorMessage("Invalid location selected.", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
				return 0.0;
			}
			return ConvertMinutesToDegrees(location.Latitude);
		}
		/// <summary>
		/// Converts degrees into  minutes.
		/// </summary>
		public static int ConvertDegreesToMinutes(double degreeValue)
		{
			int retVal = 0;
			try
			{
				// Rounds to the nearest minute, e.g. 84.08 gives 5044.8, then 5045.
				retVal = (int)Math.Round(degreeValue * 60);
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorMessage("Unable to convert degrees to minutes.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
			}

			return retVal;
		}
		private static void LoadGeoLocations()
		{
			using (System.IO.StreamReader sr = new System.IO.StreamReader(ResourceIO.GetResourceStream("geo_loc.txt")))
			{
				string line = String.Empty;
				// Remove file header info.
				sr.ReadLine();
				while ((line = sr.ReadLine()) != null)
				{
					GeoLocationModel model = new GeoLocationModel()
					{
						Name = GetGeoLocationName(line),
						Latitude = GetGeoLocationLatitude(line),
						Longitude = GetGeoLocationLongitude(line),
						TimeZone = GetGeoLocTimeZone(line)
					};
					Locations.Add(model);
				}
			}
		}

		private static string GetGeoLocationName(string s)
		{
			// A line without a tab gives -1 here and Substring throws.
			int j = s.IndexOf("\t", 0);
			return s.Substring(0, j);
		}

		private static short GetGeoLocationLatitude(string s)
		{
			int l = 0, n = -1;
			for (int i = 0; i < 3; i++)
			{
				// Field parsing: each pass starts after the previous tab, so three passes isolate
				// the third tab-delimited field (index 2).
				l = n + 1;
				n = s.IndexOf("\t", l);
			}
			// Throws if the field is not a whole number within short range; the load has no catch,
			// so one bad line aborts the static constructor.
			return Convert.ToInt16(s.Substring(l, n - l));
		}

		private static short GetGeoLocationLongitude(string s)
		{
			int l = 0, n = -1;
			// Two passes select the second field (index 1), so in each line longitude comes before
			// latitude.
			for (int i = 0; i < 2; i++)
			{
				l = n + 1;
				n = s.IndexOf("\t", l);
			}
			return Convert.ToInt16(s.Substring(l, n - l));
		}

		private static short GetGeoLocTimeZone(string s)
		{
			int l = 0, n = -1;
			// Four passes reach the fifth field, which is read to the end of the line because it
			// has no trailing tab.
			for (int i = 0; i < 4; i++)
			{
				l = n + 1;
				n = s.IndexOf("\t", l);
			}
			return Convert.ToInt16(s.Substring(l, s.Length - l));
		}
	}
}
