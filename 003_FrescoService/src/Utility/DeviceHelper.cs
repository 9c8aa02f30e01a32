/*
 * Turns device model names into display text. GetMarketingName runs a name through an ordered
 * chain of regex rewrites, then swaps hyphens for spaces, giving the space-separated form that the
 * description table's keys use. GetModelDescription finds a table key that the name starts with
 * and treats the rest as a suffix of space-led tokens. It appends a phrase for each recognised
 * token and, for one device family, a parsed light spec. The description tables are rebuilt on
 * each call, while the rewrite rules and MarketingNames are static fields shared by every caller.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace FrescoService.Utility
{
	public static class DeviceHelper
	{
		/// <summary>
		/// Rules run in listed order, each on the output of the one before. "nCM-PDT" matches the
		/// first rule because neither -9 nor -10 follows, so it becomes "nCM-PDT-9"; "nCM-PDT-10"
		/// is left alone. "nPP-16" becomes "nPP16" and "nBridge-8" becomes "nBRG-8". The last four
		/// rules expand a lone one-letter token: "nPOD-W" becomes "nPOD-WH" because a hyphen counts
		/// as a word boundary, but the A in "nPanel-4A" is untouched because it follows a digit.
		/// </summary>
		private static readonly OrderedDictionary<Regex, string> MarketingNameTransforms =
			new OrderedDictionary<Regex, string>
			{
				{ new Regex(@"^(nRM[R]?|nCM[R]?[B]?)-PDT(?!-9)(?!-10)(-.*)?$", RegexOptions.Compiled), @"$1-PDT-9$2" },
				{ new Regex(@"^nWV-PDT(-(?!16).*)?$", RegexOptions.Compiled), @"nWV-PDT-16$1" },
				{ new Regex(@"^(n[PS]P)-(16)\b", RegexOptions.Compiled), @"$1$2" },
				{ new Regex(@"^nSP-5\b", RegexOptions.Compiled), @"nSP5" },
				{ new Regex(@"^nBridge\b", RegexOptions.Compiled), @"nBRG" },
				{ new Regex(@"\bA\b", RegexOptions.Compiled), @"AL" },
				{ new Regex(@"\bG\b", RegexOptions.Compiled), @"GY" },
				{ new Regex(@"\bI\b", RegexOptions.Compiled), @"IV" },
				{ new Regex(@"\bW\b", RegexOptions.Compiled), @"WH" }
			};

		/// <summary>
		/// The lambda given to DefaultDictionary maps a model name to its marketing name. For
		/// example, "nSP-5-480" becomes "nSP5-480" through the nSP-5 rule, and then "nSP5 480" when
		/// hyphens turn into spaces.
		/// </summary>
		private static readonly DefaultDictionary<string, string> MarketingNames =
			new DefaultDictionary<string, string>(
				modelName =>
				{
					foreach (var transform in MarketingNameTransforms)
					{
						// Regex.Replace rewrites every match, not just the first; the rules
						// anchored with ^ can match at most once because no multiline option is
						// set.
						modelName = transform.Key.Replace(modelName, transform.Value);
					}

					return modelName.Replace('-', ' ');
				});

		public static string GetModelDescription(string modelName)
		{
			// Keys are tested as prefixes of modelName. Longer keys sit ahead of the shorter keys
			// they extend: "nGWY2 GFX" comes before "nGWY2", which comes before "nGWY", and "nCM
			// PC ADC" comes before "nCM PC". Keep that order when adding entries, since a shorter
			// key placed first is also a prefix of the longer name.
			var plainDescriptions = new OrderedDictionary<string, string>
			{
				{"nAR 40", "Auxiliary Relay - 40 VAC/VDC"},
				{"nPP16", "Power/Relay Pack: 120/277 VAC"},
				{"nSP5 480", "Slave Relay Pack: 5A @ 208/240/480 VAC"},
				{"nSP5 D", "Dimming Slave Pack: 5A @ 120/277/347 VAC"},
				{"nSP5 2P", "Secondary Relay Pack: 2 Pole, 5 Amps"},
				{"nPanel 4A", "Cabinet w/ 4 Relays (120/277/347 VAC) & 4 Dimming Outputs (0-10 VDC)"},
				{"nPanel 4B", "Cabinet w/ 4 Relays (120/277/347 VAC) & 4 Dimming Outputs (0-10 VDC)"},
				{"nPanel 2 480", "Cabinet w/ 2 Relays (208/240/480 VAC) & 4 Dimming Outputs (0-10 VDC)"},
				{"nSP5 PCD", "Secondary Relay Pack w/ Phase Ctrl Dimming"},
				{"nEPP5", "Embedded Power Pack: 5A @ 120/277 VAC"},
				{"nESP5", "Embedded Secondary Pack: 5A @ 120/277 VAC"},
				{"nSHADE", "Pulse On/Off Shade Control Pack"},
				{"nARI", "Auxiliary Relay w/ Inverse Logic"},
				{"REN127 NM1", "Street Light Control, 2.4GHz, 120V-277V"},
				{"REN480 NM1", "Street Light Control, 2.4GHz, 480V"},
				{"REN127 CM1", "Street Light Control, 2.4GHz, 120V-277V, Deco Utility"},
				{"REN347 NM1", "Street Light Control, 2.4GHz, 347V"},
				{"DCM127 NX1", "Street Light Control, 2.4GHz, 120V-277V LED Dimmer"},
				{"REG127 ENL", "Ethernet Gateway – dalriRio Enabled"},
				{"RTR ENL", "Transceiver Embedded in Gateway – dalriRio Enabled"},
				{"nBRG 4", "Bridge - 4 Port"},
				{"nBRG 8", "Bridge - 8 Port"},
				{"nGWY2 GFX", "Gateway 2: Graphic Touch Screen"},
				{"nGWY2", "Gateway 2: CPU Unit"},
				{"nGWY", "Gateway w/ SensorView Software"},
				{"nLink", "dalriRio to WIFI Uplink Device"},
				{"nPS 150", "Power Supply, CAT-5, 150mA"},
				{"nPS 80", "Power Supply, 40mA x 2 ports: 120/277 VAC"},
				{"nEPS60 LED LC", "Power Supply with LED Dimming/Lumen Compensation"},
				{"nEPS60", "Power Supply, 30mA x 2 ports: 120/277 VAC"},
				{"nESR PDT 7", "Micro 360° Embedded Sensor/Relay Pack - Line Voltage, Dual Technology (PDT)"},
				{"nESR 7", "Micro 360° Embedded Sensor/Relay Pack - Line Voltage, Passive Infrared (PIR)"},
				{"nCM 10", "Extended Range 360° Sensor - Ceiling Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nCM ADC", "Automatic Dimming Control Photocell - Ceiling Mount, Low Voltage"},
				{"nCMR 10", "Extended Range 360° Sensor - Ceiling Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nCMR 6", "High Bay Sensor - Ceiling Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nCM 6", "High Bay Sensor - Ceiling Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nHW 13", "Hallway - Wall Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nCM PC ADC", "Combination On/Off & Automatic Dimming Control Photocell - Ceiling Mount, Low Voltage"},
				{"nCM PC", "On/Off Photocell - Ceiling Mount, Low Voltage"},
				{"nCMR PC ADC", "Combination On/Off & Automatic Dimming Control Photocell - Ceiling Mount, Line Voltage"},
				{"nCMR PC", "On/Off Photocell - Ceiling Mount, Line Voltage"},
				{"nCM PDT 10", "Extended Range 360° Sensor - Ceiling Mount, Low Voltage, Dual Technology (PDT)"},
				{"nCM PDT 9", "Standard Range 360° Sensor - Ceiling Mount, Low Voltage, Dual Technology (PDT)"},
				{"nCMR 9", "Standard Range 360° Sensor - Ceiling Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nSP16", "Secondary Relay Pack: 16 Amps"},
				{"nCM 9", "Standard Range 360° Sensor - Ceiling Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nCMR PDT 10", "Extended Range 360° Sensor - Ceiling Mount, Line Voltage, Dual Technology (PDT)"},
				{"nCMR PDT 9", "Standard Range 360° Sensor - Ceiling Mount, Line Voltage, Dual Technology (PDT)"},
				{"nWV 16", "Wide View Sensor - Corner Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nWV PDT 16", "Wide View Sensor - Corner Mount, Low Voltage, Dual Technology (PDT)"},
				{"nES", "Micro 360° Sensor - Embedded, Low Voltage"},
				{"nRM 10", "Extended Range 360° Sensor - Recessed Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nRM 50", "High Bay Aisleway Sensor - Recessed Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nRM 6", "High Bay 360° Sensor - Recessed Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nRM 9", "Standard Range 360° Sensor - Recessed Mount, Low Voltage, Passive Infrared (PIR)"},
				{"nRM ADC", "Automatic Dimming Control Photocell - Recessed Mount, Low Voltage"},
				{"nRM PC ADC", "Combination On/Off & Automatic Dimming Control Photocell - Recessed Mount, Low Voltage"},
				{"nRM PC", "On/Off Photocell - Recessed Mount, Low Voltage"},
				{"nRM PDT 10", "Extended Range 360° Sensor - Recessed Mount, Low Voltage, Dual Technology (PDT)"},
				{"nRM PDT 9", "Standard Range 360° Sensor - Recessed Mount, Low Voltage, Dual Technology (PDT)"},
				{"nRMR 10", "Extended Range 360° Sensor - Recessed Mount, Line Voltage, Passive Infrared (PIR)" },
				{"nRMR 50", "High Bay Aisleway Sensor - Recessed Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nRMR 6", "High Bay 360° Sensor - Recessed Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nRMR 9", "Standard Range 360° Sensor - Recessed Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nRMR PC ADC", "Combination On/Off & Automatic Dimming Control Photocell - Recessed Mount, Line Voltage"},
				{"nRMR PC", "On/Off Photocell - Recessed Mount, Line Voltage"},
				{"nRMR PDT 10", "Extended Range 360° Sensor - Recessed Mount, Line Voltage, Dual Technology (PDT)"},
				{"nRMR PDT 9", "Standard Range 360° Sensor - Recess Mount, Line Voltage, Dual Technology (PDT)"},
				{"nCMRB 6", "High Bay 360° Sensor - Fixture Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nCMRB 9", "Standard Range 360° Sensor - Fixture Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nCMRB 10", "Extended Range 360° Sensor - Fixture Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nCMB", "High Bay 360° Sensor - Fixture Mount, Passive Infrared (PIR)"},
				{"nCMRB PC", "On/Off Photocell - Fixture Mount, Line Voltage"},
				{"nHMRB 10", "High Bay End-of-Aisle Sensor - Fixture Mount, Line Voltage, Passive Infrared (PIR)"},
				{"nIO LED LC", "Digital Luminaire Interface Device"},
				{"nIO LEDG LC", "Digital Luminaire Interface Device"},
				{"nIO LED EZB", "Digital Luminaire Interface Device (eldoLED)"},
				{"nIO X", "dalriRio External Digital System Interface"},
				{"nIO 1S", "dalriRio Universal Input Interface"},
				{"nIO", "Universal Input/Output/Dimming Device"},
				{"nEIO", "Linear Embedded nIO"},
				{"nTERM", "Biasing Bus Terminator"},
				{"nWSD PDT", "Wall Switch Decorator Sensor - Dual Technology (PDT)"},
				{"nPODR", "WallPod w/ Relay"},
				{"nPODS", "WallPod - Scene Controller"},
				{"nPODMR", "Push-button WallPod w/ Relay"},
				{"nPODM", "Push-button WallPod"},
				{"nPOD GFX", "WallPod - Graphical"},
				{"nWSD", "Wall Switch Decorator Sensor - Passive Infrared (PIR)"},
				{"nWSX", "Wall Switch Decorator Sensor - Passive Infrared (PIR)"},
				{"nPOD", "WallPod"},
				{"Fresco", "Fresco Panel"}
			};

			// modelName.StartsWith is the predicate, so a key counts only as a case-sensitive
			// leading prefix of the full name. When Find yields null, the method returns null
			// rather than partial text.
			var key = CollectionHelper.Find(plainDescriptions.Keys, modelName.StartsWith);
			if (key == null)
			{
				return null;
			}

			// Whatever follows the key is the suffix. For names in the space-separated form it
			// starts with a space, which the " {key}\b" patterns below need. Tokens already folded
			// into a key, such as "2P" in "nSP5 2P", are not read again.
			string suffix = modelName.Remove(0, key.Length), description = plainDescriptions[key];
			var sb = new StringBuilder(description);

			var richDescriptions = new OrderedDictionary<string, string>();
			richDescriptions.Add("LV", "Low Voltage");
			richDescriptions.Add("480", "480 VAC");
			richDescriptions.Add("347", "347 VAC");
			// mainSep starts true when the base text already holds a hyphen, so the first extra
			// phrase joins with ", " instead of " - "; after any append it stays true. For
			// example, "nPP16 480" has the hyphen-free base "Power/Relay Pack: 120/277 VAC" and
			// gains " - 480 VAC".
			var mainSep = description.Contains("-");
			foreach (var entry in richDescriptions)
			{
				// Keys are interpolated unescaped; all of them are plain letters and digits, so
				// they match literally. " 347" is found in " 347 D", but " 3" is not.
				if (Regex.IsMatch(suffix, $@" {entry.Key}\b"))
				{
					sb.Append(mainSep ? ", " : " - ");
					sb.Append(entry.Value);
					mainSep = true;
				}//end IF MATCH
			}//end FOREACH


            // Options are checked in this table's order, not in the order their tokens appear, so
            // appended phrases follow the table.
            var modelOptions = new OrderedDictionary<string, string>();
            modelOptions.Add("L400","(400 Device Limit)");
			modelOptions.Add("KO", "Knock Out Mount");
			modelOptions.Add("IM", "Current Monitoring");
			modelOptions.Add("V", "Vandal");
            modelOptions.Add("NL", "Nightlight");
            modelOptions.Add("3", "347 VAC");
			modelOptions.Add("DX", "Dimming Control W/O wires");
			modelOptions.Add("P", "Photocell");
			modelOptions.Add("D", "Dimming");
			modelOptions.Add("ADC", "Photocell w/ Automatic Dimming");
			modelOptions.Add("IV", "Ivory");
			modelOptions.Add("GY", "Gray");
			modelOptions.Add("AL", "Almond");
			modelOptions.Add("WH", "White");
			modelOptions.Add("DZ", "Dual Zone Photocell");
			modelOptions.Add("LT", "Low Temp");
			modelOptions.Add("2W", "2-Wire For use with dimming incandescent lamps and two wire dimmable fluorescent ballast");
			modelOptions.Add("3W", "3-Wire For use with three wire dimmable fluorescent ballast only");
			modelOptions.Add("2P", "2-Channel");
			modelOptions.Add("4P", "4-Channel");
			modelOptions.Add("2SB", "Two Scenes w/ Blink Warning");
			modelOptions.Add("4SB", "Four Scenes w/ Blink Warning");
			modelOptions.Add("2S", "Scene Controller Two Button");
			modelOptions.Add("4S", "Scene Controller Four Button");
			modelOptions.Add("ER", "Emergency");
			modelOptions.Add("NLI", "Normally Low Input");
			modelOptions.Add("WIFI", "Wifi enabled");
			modelOptions.Add("MLV", "Magnetic Low Voltage");
			modelOptions.Add("50HZ", "50Hz Line Voltage Frequency");
			modelOptions.Add("ADCX", "Automatic Dimming Without Wires");
			modelOptions.Add("LVR", "Louver Control");
            modelOptions.Add("CH51", "Auto On Ch 5 & 1");
            modelOptions.Add("SA", "Semi Automatic");
            modelOptions.Add("SA2", "Semi Automatic Ch2");
            modelOptions.Add("SA4", "Semi Automatic Ch4");
            modelOptions.Add("ELV", "Electronic Low Voltage");
            modelOptions.Add("RLX", "Raise/Lower Interface");
            modelOptions.Add("PS", "Self Powered");
            modelOptions.Add("LP", "Line Powered");
            modelOptions.Add("MLO", "Multi-Level Operation");
            modelOptions.Add("N80", "Lumen Compensation");
            modelOptions.Add("4L", "Four Levels");
            modelOptions.Add("2L", "Two Levels");

            // optSep puts ": " before the first option and ", " before each later one. For
            // example, "nPP16 480 D" gives "Power/Relay Pack: 120/277 VAC - 480 VAC: Dimming".
            var optSep = false;
			foreach (var entry in modelOptions)
			{
				// The trailing \b keeps a key from matching inside a longer token. " SA\b" fails
				// on " SA2" because 2 is a word character, and " 2S\b" fails on " 2SB", so each
				// name yields one phrase from those pairs.
				if (Regex.IsMatch(suffix, $@" {entry.Key}\b"))
				{
					sb.Append(optSep ? ", " : ": ");
					sb.Append(entry.Value);
					optSep = true;
				}//end IF MATCH
			}//end FOREACH

			// The pattern runs on the whole modelName, unanchored, with an optional " ER" token;
			// group 1 takes capital letters and group 2 a size like "2x4". For example, "nIO LED
			// LC ER AB2x4" appends ", ABLED, 2x4" after the ": Emergency" option text.
			var linearLight = Regex.Match(modelName, @"nIO LED LC(?: ER)? ([A-Z]+)(\d+x\d+)");
			if (linearLight.Success)
			{
				sb.AppendFormat(", {0}LED, {1}", linearLight.Groups[1].Value, linearLight.Groups[2].Value);
			}//end IF SUCCESS

			return sb.ToString();
		}

		public static string GetMarketingName(string modelName)
		{
			// The value comes from MarketingNames, built with the rewrite lambda above.
			return MarketingNames[modelName];
		}
	}
}
