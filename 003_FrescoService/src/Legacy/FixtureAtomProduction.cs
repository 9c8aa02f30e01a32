/*
 * Production test fixture for one networked controller. The constructor registers the named tests
 * with their kinds. Startup loads settings into fields and opens a network connection the first
 * time it runs. Connect calls Startup, broadcasts a discovery request and requires exactly one
 * reply. It then records that controller's address and physical address for the tests and
 * publishes both through Set. Every test talks to targetaddress, so Connect or a targetaddress
 * setting must come first. Serialize writes a serial number and a MAC to the target.
 */
using System;

using FrescoService.Network;
using FrescoService.Data;
using FrescoService.Services;

using AT = FrescoService.Legacy;
using FrescoService.Utility;

using Ionic.Zip;

namespace FrescoService.Legacy
{
	public class FixtureAtomProduction : FSTestFixture
	{
		FrescoApplication connection;

		const byte CONFIG_CHANNEL_DMX = 0;
		const byte CONFIG_CHANNEL_DALRIRIO = 1;
		const uint CONFIG_FADE = 0;
		const int CONFIG_DELAY = 250;
		const int CONFIG_HOLD = 500;
		const int CONFIG_ATTEMPTS = 3;
		/// <summary>
		/// Ten readings taken 500 ms apart make one GetProximity call last at least five seconds.
		/// </summary>
		const int CONFIG_PROXIMITY_READINGS = 10;
		const int CONFIG_READING_INTERVAL = 500; // msec

		uint myaddress = 0xFFFF0000;
		/// <summary>
		/// Startup passes this to Get for the clientport setting, and the result also becomes the
		/// protocol port.
		/// </summary>
		ushort myipport = 61680;
		string myipaddress = "";
		string myipinterface = "";

		uint targetaddress;
		byte[] targetphysical = new byte[6];

		string targetfilesystem = "";
		string targetport = "";
		string targetfirmware = "";
			
		string firmwarename = "";
		string pathrequired = "";
		string pathconfiguration = "";

		ushort proximitymin;
		ushort proximitymax;
		
		public FixtureAtomProduction()
		{
			InitFixture("AtomProduction");

			// Initialize tests.
			InitTest("Hardware", "Program", TestProgram, FSTestType.Automatic);
			InitTest("Hardware", "Firmware", TestFirmware, FSTestType.Automatic);
			InitTest("Hardware", "Clock", TestClock, FSTestType.Automatic);
			InitTest("Hardware", "DMX", TestDMX, FSTestType.Manual);
			InitTest("Hardware", "dalriRio", TestDALRIRIO, FSTestType.Manual);
			InitTest("Hardware", "Proximity", TestProximity, FSTestType.Automatic);
			InitTest("Hardware", "Bluetooth", TestBluetooth, FSTestType.Manual);
			InitTest("Hardware", "Audio", TestAudio, FSTestType.Manual);
			InitTest("Hardware", "Manual Reset", TestManualReset, FSTestType.Manual);
			InitTest("Hardware", "Format", TestFormat, FSTestType.Automatic);
		}
		
		public bool Connect()
		{
			Startup();
			
			// Replies gather in Session.Connections during the three-second wait. The count is
			// read only after the wait.
			connection.WhoIs();
			System.Threading.Thread.Sleep(3000);
			
			if (connection.Session.Connections.Length == 0)
				return false; // no controller responded
			
			if (connection.Session.Connections.Length > 1)
				return false; // too many controllers responded
			
			if (connection.Session.Connections.Length == 1)
			{
				targetaddress = connection.Session.Connections[0].ControllerAddress;
				connection.ControllerPropertyGet(targetaddress, PropertyType.PROPERTY_PHYSICAL_ADDRESS,ref targetphysical);
			}
			// Set variables in library for subsequent tests.
			Set("targetaddress", "0x" + targetaddress.ToString("X8"));
			// Formats the six bytes as dash-separated hex pairs.
			Set("targetphysical", BitConverter.ToString(targetphysical));
			
			return true;
		}
		
		/// <summary>
		/// controlleraddress must decode to at least four bytes and physicaladdress to at least
		/// six, or the indexing throws. The parsed uint is only used for the trace line.
		/// </summary>
		public bool Serialize(string controlleraddress, string physicaladdress)
		{
			byte[] addr = FSUtility.HexStringToByteArray(controlleraddress);
			byte[] phys = FSUtility.HexStringToByteArray(physicaladdress);
			
			uint addr4 = uint.Parse(controlleraddress, System.Globalization.NumberStyles.HexNumber);
			
			System.Diagnostics.Trace.WriteLine(string.Format("Serialized SERIAL:{0} ({1}) MAC:{2}", BitConverter.ToString(addr), addr4, BitConverter.ToString(phys)));
			
			// Sends the address bytes in reverse order of addr as test slot 1. The six MAC bytes
			// go unchanged as slot 2.
			connection.TestSet(targetaddress, 1, new byte[] {addr[3], addr[2], addr[1], addr[0]} );
			connection.TestSet(targetaddress, 2, new byte[] {phys[0], phys[1], phys[2], phys[3], phys[4], phys[5]} );

			return true;
		}

		protected override void Startup()
		{
			Get("targetaddress", ref targetaddress);
			Get("myaddress", ref myaddress);
			Get("interfaceip", ref myipinterface);
			Get("clientport", ref myipport);
			Get("clientip", ref myipaddress);
			
			Get("firmwarename", ref firmwarename);
			Get("pathrequired", ref pathrequired);
			Get("pathconfiguration", ref pathconfiguration);
			
			Get("proximitymin", ref proximitymin);
			Get("proximitymax", ref proximitymax);
			
			// The connection is built only once. Later Startup calls only reload the settings, so
			// a changed interface or port has no effect after the first call.
			if (connection == null)
			{
				// The controllers' port is the clientport setting.
				FsProtocol.FS_PORT = myipport;
				IpLink link = new IpLink("Test Adapter", myipinterface, "255.255.255.0");
				
				connection = new FrescoApplication();
				connection.Open(link);
			}
		}

		protected override void Shutdown() 
		{
		}
			
		private bool TestBluetooth()
		{
			connection.BluetoothOn(targetaddress);
			return true;
		}
		
		private bool TestManualReset()
		{
			return true;
		}

		private bool ControllerReset(uint controlleraddress)
		{
			connection.ControllerReset(controlleraddress);

			return true;
		}
		
		/// <summary>
		/// These ref parameters hide the fields of the same name, so the results go to the caller's
		/// variables. Any failed reading returns false and leaves the outputs unchanged.
		/// </summary>
		private bool GetProximity(uint controlleraddress, ref ushort proximitymin, ref ushort proximitymax, ref ushort proximityavg)
		{
			ushort[] readings = new ushort[CONFIG_PROXIMITY_READINGS];

			// Starting at the extremes lets the first reading set both the minimum and the
			// maximum.
			ushort reading_min = 65535;
			ushort reading_max = 0;
			ushort reading_avg = 0;
			uint reading_sum = 0;

			// Store proximity readings.
			for (int i = 0; i < CONFIG_PROXIMITY_READINGS; i++)
			{
				if (!connection.ProximityGet(controlleraddress, ref readings[i]))
					return false;
				
				System.Diagnostics.Trace.WriteLine(string.Format("Proximity reading #{0} = {1}", i, readings[i]));
				
				if (readings[i] < reading_min) reading_min = readings[i];
				if (readings[i] >= reading_max) reading_max = readings[i];

				System.Threading.Thread.Sleep(CONFIG_READING_INTERVAL);
			}

			// Calculate average.
			for (int i = 0; i < CONFIG_PROXIMITY_READINGS; i++)
			{
				reading_sum = reading_sum + readings[i];
			}
			// Integer division truncates. Readings summing to 1005 give an average of 100. A uint
			// sum cannot overflow here, since 10 × 65535 fits.
			reading_avg = (ushort) (reading_sum / CONFIG_PROXIMITY_READINGS);

			proximitymin = reading_min;
			proximitymax = reading_max;
			proximityavg = reading_avg;

			return true;
		}
		
		private bool SetAudioOn(uint controlleraddress)
		{
			return connection.AudioOn(controlleraddress);
		}
		
		/// <summary>
		/// One full-on then full-off cycle, with each level held for 500 ms, always on
		/// targetaddress.
		/// </summary>
		private bool ChannelSetIntensity(byte channelid, uint fade)
		{
			if (!connection.ChannelSetIntensity(targetaddress, channelid, fade, 0xFF))
				return false;
			
			System.Threading.Thread.Sleep(CONFIG_HOLD);
			
			if (!connection.ChannelSetIntensity(targetaddress, channelid, fade, 0x00))
				return false;
			
			System.Threading.Thread.Sleep(CONFIG_HOLD);
			
			return true;
		}
		
		private bool SetDateTime(uint controlleraddress, DateTime dt)
		{
			byte month = (byte)dt.Month;
			byte day = (byte)dt.Day;
			ushort year = (ushort)dt.Year;
			byte hour = (byte)dt.Hour;
			byte minute = (byte)dt.Minute;
			byte second = (byte)dt.Second;
			byte curmonth = 0, curday = 0, curhour = 0, curminute = 0;
			ushort curyear = 0;
			byte cursecond = 0;
				
			// ClockSet's result is not checked. Success is judged only by reading the clock back.
			connection.ClockSet(controlleraddress, month, day, year, hour, minute, second);

			if (!connection.ClockGet(controlleraddress, ref curmonth, ref curday, ref curyear, ref curhour, ref curminute, ref cursecond))
				return false;
			// Only the year, month, hour and minute are compared. The day and second read back are
			// ignored.
			if (curyear != year) return false;
			if (curmonth != month) return false;
			if (curhour != hour) return false;
			if (curminute != minute) return false;
			
			return true;
		}

		// Do we have a programming file system?
		private bool TestProgram()
		{
			string[] filesystems = null;
			
			filesystems = FSFileSystem.Find();
			
			if (filesystems == null || filesystems.Length == 0)
				return false; // no drives found
				
			if (filesystems.Length > 1)
				return false; // too many drives found
				
			targetfilesystem = filesystems[0];

			// Erases the single detected drive, then copies the required files and then the
			// configuration files onto it. Any step failing stops the test.
			if (!FSFileSystem.Erase(targetfilesystem))
				return false;
				
			if (!FSFileSystem.Copy(pathrequired, targetfilesystem))
				return false;
				
			if (!FSFileSystem.Copy(pathconfiguration, targetfilesystem))
				return false;
				
			return true;
		}
		
		// Do we respond on a network?
		private bool TestFirmware()
		{
			string boot = "";
			string main = "";
			string name = "";
			
			if (!connection.Version(targetaddress, ref boot, ref main, ref name))
			{
				Comment(string.Format("Target timeout."));
				return false; // factory firmware did not respond
			}

			// Only the boot string is compared with firmwarename. main and name are read but not
			// used.
			targetfirmware = boot;
			
			if (targetfirmware != firmwarename)
			{
				Comment(string.Format("Target is {0}, expecting {1}.", targetfirmware, firmwarename));
				return false; // target is not programmed with required firmware
			}
			
			return true;
		}
		
		// Can we reset its time?
		private bool TestClock()
		{
			// Set time for POR
			int hour = -4;
			DateTime now = DateTime.Now;
			
			// Adjust for daylight savings time.
			if (TimeZoneInfo.Local.IsDaylightSavingTime(now))
				hour = -4;
			else
				hour = -5;
			
			DateTime target = DateTime.UtcNow.AddHours(hour);
			
			return SetDateTime(targetaddress, target);
		}
		
		private bool TestProximity()
		{
			ushort reading1 = 0;
			ushort reading2 = 0;
			ushort reading3 = 0;
			
			if (!GetProximity(targetaddress, ref reading1, ref reading2, ref reading3))
				return false; // no response
					
			// reading1 is the minimum and reading2 the maximum. The test passes only if every
			// reading lies within the configured limits. For example, readings from 40 to 60 pass
			// with limits of 30 and 80. The average is not used.
			if (reading1 < proximitymin || reading2 > proximitymax)
				return false; // read fail
					
			return true;
		}
		
		private bool TestAudio()
		{
			if (!SetAudioOn(targetaddress))
				return false;
			
			return true;
		}

		// Does the unit report itself as a USB-serial device?
		private bool TestUSB()
		{
			// Requires exactly one serial port and stores its name in targetport.
			FSPort[] ports = null;
			
			ports = FSTerminal.Find();
			
			if (ports == null || ports.Length == 0)
				return false; // no ports found
				
			if (ports.Length > 1)
				return false; // too many ports found
				
			targetport = ports[0].Name;
			
			return true;
		}

		// Can we command the DMX channel?
		private bool TestDMX()
		{
			byte channelid = CONFIG_CHANNEL_DMX;
			
			// Three on/off cycles with a 250 ms pause after each take about 3.75 seconds. The
			// first failure ends the test.
			for (int i = 0; i < CONFIG_ATTEMPTS; i++)
			{
				if (!ChannelSetIntensity(channelid, CONFIG_FADE))
					return false;
					
				System.Threading.Thread.Sleep(CONFIG_DELAY);
			}
			
			return true;
		}
		
		// Can we command the dalriRio channel
		private bool TestDALRIRIO()
		{
			byte channelidDALRIRIO = CONFIG_CHANNEL_DALRIRIO;
			
			// Same cycle as the DMX test, but on channel 1.
			for (int i = 0; i < CONFIG_ATTEMPTS; i++)
			{
				if (!ChannelSetIntensity(channelidDALRIRIO, CONFIG_FADE))
					return false;
					
				System.Threading.Thread.Sleep(CONFIG_DELAY);
			}
			
			return true;
		}
		
		private bool TestFormat()
		{
			// Same drive detection and erase as TestProgram, without copying any files.
			string[] filesystems = null;
			
			filesystems = FSFileSystem.Find();
			
			if (filesystems == null || filesystems.Length == 0)
				return false; // no drives found
				
			if (filesystems.Length > 1)
				return false; // too many drives found
				
			targetfilesystem = filesystems[0];

			if (!FSFileSystem.Erase(targetfilesystem))
				return false;
			
			return true;
		}
	}
}
