/*
 * Declares the handler type raised when zones change, carrying plain EventArgs.
 */
using System;

namespace PC_Config_Software.Zone
{
    public delegate void ZonesChangedEventHandler(object sender, EventArgs e);
}
