/*
 * Exposes one shared DailyAssignViewModel, created with the class and returned by a read-only
 * static property.
 */
namespace Fresco.Utils
{
    public class MainVM
    {
        static private DailyAssignViewModel _dailyAssignViewModelInstance = new DailyAssignViewModel();
        public static DailyAssignViewModel DailyAssignViewModelInstance { get { return _dailyAssignViewModelInstance; } }
    }
}
