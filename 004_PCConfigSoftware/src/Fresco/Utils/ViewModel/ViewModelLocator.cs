/*
 * Registers the view models with the SimpleIoc container and exposes each one through a getter.
 * The constructor points ServiceLocator at SimpleIoc.Default and must run before any getter is
 * read. Each getter asks the container, which by default creates an instance on first request and
 * returns that same one afterwards, so views bound to the same property share state.
 */
using GalaSoft.MvvmLight.Ioc;
using Fresco.Utils.ViewModel;
using CommonServiceLocator;

namespace Fresco.Utils.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<ScheduleViewModel>();
            SimpleIoc.Default.Register<_Event_ViewModel>();
            SimpleIoc.Default.Register<EventListViewModel>();
            SimpleIoc.Default.Register<_Schedule_EventGroupViewModel>();
        }

        /// <summary>
        /// Property names differ from type names, so bindings must use ScheduleEventGroup, Main,
        /// ScheduleViewModel, EventViewModel or EventListViewModel.
        /// </summary>
        public _Schedule_EventGroupViewModel ScheduleEventGroup
        {
            get
            {
                return ServiceLocator.Current.GetInstance<_Schedule_EventGroupViewModel>();
            }
        }


        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public ScheduleViewModel ScheduleViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ScheduleViewModel>();
            }
        }

        public _Event_ViewModel EventViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<_Event_ViewModel>();
            }
        }

        public EventListViewModel EventListViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EventListViewModel>();
            }
        }
        public static void Cleanup()
        {
        }
    }
}
