/*
 * Records one module reported by a panel inventory: its long and short addresses, its type, and
 * the local time it was last seen, which Update moves forward when the module is reported again.
 */
namespace FrescoService.Legacy
{
    using System;


    public class FSConnectionPanelStatus
    {
        public DateTime Current { get; private set; }

        public string ModuleType { get; }

        public uint LongAddress { get; }

        public byte ShortAddress { get; set; }

        public FSConnectionPanelStatus(uint longaddress, byte shortaddress, string moduletype)
        {
            this.LongAddress = longaddress;
            this.ShortAddress = shortaddress;
            this.ModuleType = moduletype;
            this.Current = DateTime.Now;
        }

        public void Update()
        {
            Current = DateTime.Now;
        }
    }
}
