/*
 * Finds serial ports that belong to Fresco devices. Find takes each port name the system reports
 * and asks WMI for Win32_PnPEntity devices whose caption contains that name after an opening
 * parenthesis. Each match whose caption contains "Fresco" becomes an FSPort holding the port name
 * and the full caption.
 */
using System;
using System.IO.Ports;

using System.Collections.Generic;

using System.Management;

namespace FrescoService.Legacy
{
    /// <summary>
    /// --------------------------------------------
    /// FSTerminal Object
    /// --------------------------------------------
    /// </summary>
    public class FSTerminal
    {
        public static FSPort[] Find()
        {
            List<FSPort> ports = new List<FSPort>();

            string fresco_port_name         = "";   // will hold com1, com2... or com n

            string[] portNames = System.IO.Ports.SerialPort.GetPortNames();
            if (portNames == null)
            {
                return ports.ToArray();
            }

            foreach (string portName in portNames)
            {
                // A failing WMI query for one port is swallowed so the remaining ports are still
                // checked.
                try
                {
                    // Doubles backslashes and escapes single quotes so the port name can sit
                    // inside the quoted WQL LIKE string below.
                    string escaped = portName.Replace("\\", "\\\\").Replace("'", "\\'");

                    using (ManagementObjectSearcher MOS = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE Caption like '%(" + escaped + "%'"))
                    {
                        foreach (ManagementObject mo in MOS.Get())
                        {
                            if (mo["Caption"].ToString().Contains("Fresco"))
                            {
                                fresco_port_name = mo["Caption"].ToString();
                                ports.Add(new FSPort(portName, fresco_port_name));
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
            }

            return ports.ToArray();
        }

    }
}
