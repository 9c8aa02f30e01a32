/*
 * Pairs one hardware node with the duplicate-serial error text for its row.
 */
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.Mapping.Model
{
    public class MappingModel
    {
        public HardwareNode Hardware { get; set; }
        public string ErrorMessage { get; set; }
    }
}
