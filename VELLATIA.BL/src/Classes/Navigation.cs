/*
 * Wraps a platform navigation service, adding logging, a page-change event and a string parameter
 * that the target page can read afterwards. Every method that moves to a page first calls
 * RaiseNavigatingToPage. That call records CurrentPageName, logs it and fires NavigatingToPage
 * before the service is asked to navigate. Backstack queries and pops pass straight through and do
 * not touch CurrentPageName or the event.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;

namespace VELLATIA.BL.Services
{
    public class Navigation : INavigation
    {
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Receives the target page name before the service navigates.
        /// </summary>
        public event NavigationEventHandler NavigatingToPage;
        private readonly IDispatcherAdapter _dispatcherAdapter;

        /// <summary>
        /// The one-argument Navigate overloads set this to "" and the two-argument ones set it to
        /// the argument. GoBack(), GoBackToController and NavigateToSettings leave it as it was.
        /// </summary>
        public string NavigationParameter { get; private set; }
        public string CurrentPageName { get; private set; }

        private void RaiseNavigatingToPage(string pageName)
        {
            CurrentPageName = pageName;
            StaticClasses.Logger.Append("NAVIGATING TO: ["+pageName+"]", LogLevel.Any);
            NavigatingToPage?.Invoke(pageName);
        }

        public Navigation(INavigationService navigationService, IDispatcherAdapter dispatcherAdapter)
        {
            _navigationService = navigationService;
            _dispatcherAdapter = dispatcherAdapter;
        }


        public void Navigate(string pageName)
        {
            RaiseNavigatingToPage(pageName);
            // Clearing it keeps an argument from an earlier navigation from reaching the new page.
            NavigationParameter = "";
            _navigationService.Navigate(pageName);
        }

        public void Navigate(string pageName, string argument)
        {
            RaiseNavigatingToPage(pageName);
            NavigationParameter = argument;
            _navigationService.Navigate(pageName);
        }

        /// <summary>
        /// The event and the parameter are set on the calling thread; only the service call is
        /// handed to the dispatcher.
        /// </summary>
        public void NavigateUIThread(string pageName)
        {
            RaiseNavigatingToPage(pageName);
            NavigationParameter = "";
            _dispatcherAdapter.Invoke(()=> _navigationService.Navigate(pageName));
        }

        public void NavigateUIThread(string pageName, string argument)
        {
            RaiseNavigatingToPage(pageName);
            NavigationParameter = argument;
            _dispatcherAdapter.Invoke(() => _navigationService.Navigate(pageName));
        }

        public bool CanGoBack
        {
            get { return _navigationService.CanGoBack; }
        }

        public void GoBack()
        {
            // The previous backstack item is read before GoBack, so the event names the page being
            // returned to.
            RaiseNavigatingToPage(_navigationService.BackstackPreviousItem());
            _navigationService.GoBack();
        }

        public void GoBack(string argument)
        {
            // Here the parameter is set before the event fires, so handlers see the new argument;
            // in Navigate(pageName, argument) they still see the old one.
            NavigationParameter = argument;
            RaiseNavigatingToPage(_navigationService.BackstackPreviousItem());
            _navigationService.GoBack();
        }

        public void GoBackToController(string controller)
        {
            // The controller string is reported as the page name.
            RaiseNavigatingToPage(controller);
            _navigationService.GoBackToController(controller);
        }

        public string BackstackPreviousItem()
        {
            return _navigationService.BackstackPreviousItem();
        }

        public string BackstackTopItem()
        {
            return _navigationService.BackstackTopItem();
        }

        /// <summary>
        /// Like the other pops, this leaves CurrentPageName unchanged.
        /// </summary>
        public void PopAllFromBackstack()
        {
            _navigationService.PopAllFromBackstack();
        }

        public bool BackstackEmpty()
        {
            return _navigationService.BackstackEmpty();
        }

        public void PopFromBackstack()
        {
            _navigationService.PopFromBackstack();
        }

        public void NavigateToSettings(SystemPages item)
        {
            // The enum member's name from ToString is used as the page name.
            RaiseNavigatingToPage(item.ToString());
            _navigationService.NavigateToSettings(item);
        }

        public string GetCurrentPage()
        {
            // Comes from the service, not from CurrentPageName.
            return _navigationService.GetCurrentPage();
        }

        public void DisableAnimationForNextNavigation()
        {
            _navigationService.DisableAnimationForNextNavigation();
        }

        public void SetNavigationController(object navigationController)
        {
            _navigationService.SetNavigationController(navigationController);
        }

        public void QueuePopFromBackstackAfterNextNavigation()
        {
            _navigationService.QueuePopFromBackstackAfterNextNavigation();
        }
    }
}
