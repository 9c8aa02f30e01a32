using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.DMX
{
    /// <summary>
    /// A DMX device's place on the slot grid: its first slot (0-based) and footprint, and the span
    /// drawn for it, which for overlapping devices is the span of all that overlap.
    /// </summary>
    public class DMXCellNode
    {
        public DMXCellNode(int cellNumber, int footprint, HardwareNode node)
        {
            CellNumber = VirtualCellNumber = cellNumber;
            Footprint = VirtualFootprint = footprint;
            Node = node;
        }

        public int CellNumber { get; }

        public int Footprint { get; }

        public HardwareNode Node { get; }

        public bool Overlapped { get; set; }

        public int VirtualCellNumber { get; set; }

        public int VirtualFootprint { get; set; }
    }
}
