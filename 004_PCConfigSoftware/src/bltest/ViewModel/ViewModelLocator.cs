using bltest.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using CommonServiceLocator;


namespace bltest.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before any GetInstance call, since ServiceLocator.Current reads from this
            // provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Registering again throws in SimpleIoc, so creating a second locator would fail here.
            SimpleIoc.Default.Register<MainViewModel>();
        }
        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                // SimpleIoc returns one shared instance per type, so every binding to Main sees
                // the same view model.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
