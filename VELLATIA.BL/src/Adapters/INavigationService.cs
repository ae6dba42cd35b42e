/*
 * Declares page navigation for the view models: going forward by a uri, with or without an
 * argument; going back one page or to a named controller; reading and trimming the back stack; and
 * hooks for the platform's navigation controller and page activities.
 */
using System;
using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// The platform's page navigation and back stack; pages are named by PageNames.
    /// </summary>
    public interface INavigationService
    {
        bool CanGoBack { get; }
        void Navigate(string uri);
        void Navigate(string uri, string argument);
        void GoBack();
        void GoBackToController(string controller);
        string BackstackTopItem();
        string BackstackPreviousItem();
        string GetCurrentPage();
        bool BackstackEmpty();
        void PopFromBackstack();
        void PopAllFromBackstack();
        void QueuePopFromBackstackAfterNextNavigation();
        void NavigateToSettings(SystemPages item);
        void DisableAnimationForNextNavigation();
        void SetNavigationController(object navigationController);
        void SetPageActivity(Type pageType, object activity);
    }
}
