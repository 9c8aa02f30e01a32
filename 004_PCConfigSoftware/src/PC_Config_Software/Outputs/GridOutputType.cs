/*
 * Lists the output categories by which an output grid can be filtered.
 */
namespace PC_Config_Software.Outputs
{
    public enum GridOutputType
    {
        All,
        Dimmers,
        Relays,
        DMX,
        BACnet,
        Shades,
        AVI
    }
}
