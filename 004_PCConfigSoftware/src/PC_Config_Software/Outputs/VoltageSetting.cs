/*
 * Lazily builds and caches the two voltage option lists used by the Low Set and High Set editors.
 * Each Key is the stored number and each Value is the label shown. Each list is built on first
 * access, after which every caller receives the same list object.
 */
using System;
using System.Collections.Generic;

namespace PC_Config_Software.Outputs
{
    public static class VoltageSetting
    {
        private static List<KeyValuePair<int, string>> lowVoltageSettings = null;
        private static List<KeyValuePair<int, string>> highVoltageSettings = null;

        public static List<KeyValuePair<int, string>> LowVoltageSettings
        {
            get
            {
                if (lowVoltageSettings == null)
                {
                    lowVoltageSettings = new List<KeyValuePair<int, string>>();
                    // Key = 7 + i, so Keys run from 7 to 100 and each label is the Key divided by
                    // 10. For example, i = 0 gives Key 7 and "0.7 Volts". The "0.0" format follows
                    // the current culture's decimal separator.
                    for (int i = 0; i < 94; i++) //94 settings from 0.7 to 10.0
                    {
                        KeyValuePair<int, string> kvp = new KeyValuePair<int, string>(
                            7 + i, ((7m + i) / 10m).ToString("0.0") + " Volts");
                        lowVoltageSettings.Add(kvp);
                    }
                }

                return lowVoltageSettings;
            }
        }

        public static List<KeyValuePair<int, string>> HighVoltageSettings
        {
            get
            {
                if (highVoltageSettings == null)
                {
                    highVoltageSettings = new List<KeyValuePair<int, string>>();
                    for (int i = 0; i < 111; i++) //111 settings from 10 to 120
                    {
                        // Key = 10 + i, in volts from 10 to 120. The label also shows that value
                        // scaled by 277/120 and floored. For example, Key 10 gives 10 × 277 / 120
                        // = 23.08, which floors to "10V/23V (120V/277V)", and Key 120 gives
                        // "120V/277V (120V/277V)".
                        KeyValuePair<int, string> kvp = new KeyValuePair<int, string>(
                            10 + i, (10 + i).ToString() + "V/" + Math.Floor((10m + i) * 277m / 120m * 10m / 10m).ToString("0") + "V (120V/277V)");
                        highVoltageSettings.Add(kvp);
                    }
                }

                return highVoltageSettings;
            }
        }
    }
}
