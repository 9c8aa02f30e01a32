using System.Collections.Generic;
using System.Linq;
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.DMX
{
    /// <summary>
    /// The devices on a DMX slot grid. Devices whose slots overlap are marked Overlapped and drawn
    /// over the span they cover together. Slot numbers given to the lookups are 1-based.
    /// </summary>
    public class DMXCellManager
    {
        public List<DMXCellNode> DmxDeviceToCellMap { get; } = new List<DMXCellNode>();

        public void ClearCells() => DmxDeviceToCellMap.Clear();

        public void Add(int cellNumber, int footprint, HardwareNode node)
        {
            DmxDeviceToCellMap.Add(new DMXCellNode(cellNumber, footprint, node));
            MarkOverlaps();
        }

        /// <summary>The devices whose first slot is the slot.</summary>
        public List<DMXCellNode> GetCellByHead(int slotNumber) =>
            DmxDeviceToCellMap.Where(c => c.CellNumber == slotNumber - 1).ToList();

        /// <summary>The devices that cover the slot.</summary>
        public List<DMXCellNode> GetCellsByBody(int slotNumber) =>
            DmxDeviceToCellMap.Where(c => c.CellNumber <= slotNumber - 1 && slotNumber - 1 < c.CellNumber + c.Footprint).ToList();

        public IEnumerable<string> GetDeviceNames(int slotNumber) => GetCellsByBody(slotNumber).Select(c => c.Node.Text);

        /// <summary>Groups the devices, in slot order, into runs whose spans touch one another.</summary>
        private void MarkOverlaps()
        {
            var cells = DmxDeviceToCellMap.OrderBy(c => c.CellNumber).ToList();
            for (int first = 0; first < cells.Count;)
            {
                int end = cells[first].CellNumber + cells[first].Footprint;
                int last = first;
                while (last + 1 < cells.Count && cells[last + 1].CellNumber < end)
                {
                    last++;
                    end = System.Math.Max(end, cells[last].CellNumber + cells[last].Footprint);
                }
                for (int i = first; i <= last; i++)
                {
                    cells[i].Overlapped = last > first;
                    cells[i].VirtualCellNumber = cells[first].CellNumber;
                    cells[i].VirtualFootprint = end - cells[first].CellNumber;
                }
                first = last + 1;
            }
        }
    }
}
