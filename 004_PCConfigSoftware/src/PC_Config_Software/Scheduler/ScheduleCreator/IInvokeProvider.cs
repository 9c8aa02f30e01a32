/*
 * Declares an internal class that has no fields, properties or methods.
 */
namespace PC_Config_Software.Scheduler.ScheduleCreator {
    internal class IInvokeProvider {

    }
}
