/*
 * Bare MvvmLight view model served by the locator; its constructor runs no work in either mode.
 */
using GalaSoft.MvvmLight;

namespace Fresco.Utils.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            if (IsInDesignMode)
            {
            }
            else
            {
            }
        }
    }
}
