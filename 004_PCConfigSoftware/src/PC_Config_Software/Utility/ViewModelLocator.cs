/*
 * Sets up MVVM Light's SimpleIoc as the service locator and exposes a handful of view models as
 * properties for views to bind to. The static constructor points ServiceLocator at
 * SimpleIoc.Default and registers each view model type once. Each property registers its type
 * again if it has been removed from the container, then resolves it through
 * ServiceLocator.Current. SimpleIoc returns the same cached instance for an unkeyed type, so
 * repeated reads share one view model.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Transfer.ViewModel;
using PC_Config_Software.Zone.ViewModel;

namespace PC_Config_Software.Utility
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // This must run before any GetInstance call below, because ServiceLocator.Current
            // depends on this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<ChangeZoneIdViewModel>();
            SimpleIoc.Default.Register<ChangeGroupIdViewModel>();
            SimpleIoc.Default.Register<AddDeviceViewModel>();
            SimpleIoc.Default.Register<EthernetConnectionViewModel>();
            SimpleIoc.Default.Register<BACnetClientEditorViewModel>();
            SimpleIoc.Default.Register<GlobalOutputEditorViewModel>();
            SimpleIoc.Default.Register<GroupEditorViewModel>();
        }

        public ChangeZoneIdViewModel ChangeZoneIdViewModel
        {
            get
            {
                // Checking IsRegistered first means Register runs only when the type is missing,
                // for example after it has been unregistered elsewhere. This lets the property
                // still resolve.
                if (!SimpleIoc.Default.IsRegistered<ChangeZoneIdViewModel>())
                {
                    SimpleIoc.Default.Register<ChangeZoneIdViewModel>();
                }
                // Resolved through ServiceLocator.Current rather than SimpleIoc.Default directly.
                // Both reach the same container because of the provider set in the static
                // constructor.
                return ServiceLocator.Current.GetInstance<ChangeZoneIdViewModel>();
            }
        }

        public ChangeGroupIdViewModel ChangeGroupIdViewModel
        {
            get
            {
                if (!SimpleIoc.Default.IsRegistered<ChangeGroupIdViewModel>())
                {
                    SimpleIoc.Default.Register<ChangeGroupIdViewModel>();
                }
                return ServiceLocator.Current.GetInstance<ChangeGroupIdViewModel>();
            }
        }

        public AddDeviceViewModel AddDeviceViewModel
        {
            get
            {
                if (!SimpleIoc.Default.IsRegistered<AddDeviceViewModel>())
                {
                    SimpleIoc.Default.Register<AddDeviceViewModel>();
                }
                return ServiceLocator.Current.GetInstance<AddDeviceViewModel>();
            }
        }

        public EthernetConnectionViewModel EthernetConnectionViewModel
        {
            get
            {
                if (!SimpleIoc.Default.IsRegistered<EthernetConnectionViewModel>())
                {
                    SimpleIoc.Default.Register<EthernetConnectionViewModel>();
                }
                return ServiceLocator.Current.GetInstance<EthernetConnectionViewModel>();
            }
        }

        public BACnetClientEditorViewModel BACnetClientEditorViewModel
        {
            get
            {
                if (!SimpleIoc.Default.IsRegistered<BACnetClientEditorViewModel>())
                {
                    SimpleIoc.Default.Register<BACnetClientEditorViewModel>();
                }
                return ServiceLocator.Current.GetInstance<BACnetClientEditorViewModel>();
            }
        }

        public GlobalOutputEditorViewModel GlobalOutputEditorViewModel
        {
            get
            {
                if (!SimpleIoc.Default.IsRegistered<GlobalOutputEditorViewModel>())
                {
                    SimpleIoc.Default.Register<GlobalOutputEditorViewModel>();
                }
                return ServiceLocator.Current.GetInstance<GlobalOutputEditorViewModel>();
            }
        }
        /// <summary>
        /// Follows the same register-if-missing-then-resolve pattern as the properties above.
        /// </summary>
        public GroupEditorViewModel GroupEditorViewModel
        {
            get
            {
                if (!SimpleIoc.Default.IsRegistered<GroupEditorViewModel>())
                {
                    SimpleIoc.Default.Register<GroupEditorViewModel>();
                }
                return ServiceLocator.Current.GetInstance<GroupEditorViewModel>();
            }
        }
    }
}
