using GalaSoft.MvvmLight;
using System.Net.Sockets;
using System.Windows.Threading;

namespace bltest.ViewModel
{
    /// <summary>
    /// State for the main view; it has no members yet, so bindings to it resolve nothing.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
        }
    }
}
