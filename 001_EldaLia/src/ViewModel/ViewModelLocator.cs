using CommonServiceLocator;
using Core;
using EldaLia.ViewModel;
using GalaSoft.MvvmLight.Ioc;

namespace EldaLia.ViewModel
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
            // This must run before Main is read, since Main resolves through ServiceLocator.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // SimpleIoc hands back the same instance on every GetInstance, so MainViewModel is
            // built once, on first access to Main.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public static MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
    }
}
