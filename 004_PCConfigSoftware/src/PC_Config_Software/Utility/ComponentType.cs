/*
 * Names three component kinds: Device, Controller and Master.
 */
namespace PC_Config_Software.Utility
{
    public enum ComponentType
    {
        Device,
        Controller,
        Master
    }
}
