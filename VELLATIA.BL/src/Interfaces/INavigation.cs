/*
 * Declares page navigation by page-name string, with optional string arguments, UI-thread
 * variants, and backstack queries and edits. NavigationParameter and the NavigatingToPage event
 * expose navigation state to other code.
 */
using VELLATIA.BL.Classes;
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface INavigation
    {
        event NavigationEventHandler NavigatingToPage;

        string CurrentPageName { get; }
        
        void Navigate(string pageName);

        string NavigationParameter { get; }

        void Navigate(string pageName, string argument);

        void NavigateUIThread(string pageName);

        void GoBackToController(string controller);

        void NavigateUIThread(string pageName, string argument);

        /// <summary>
        /// Callers can check CanGoBack or BackstackEmpty before calling GoBack or PopFromBackstack.
        /// </summary>
        bool CanGoBack { get; }

        void GoBack();

        void GoBack(string argument);

        string BackstackPreviousItem();

        string BackstackTopItem();

        void PopAllFromBackstack();

        bool BackstackEmpty();

        void PopFromBackstack();

        /// <summary>
        /// Settings navigation takes a SystemPages value rather than a page-name string.
        /// </summary>
        void NavigateToSettings(SystemPages item);

        string GetCurrentPage();

        void DisableAnimationForNextNavigation();

        /// <summary>
        /// Takes the controller as object, so no platform type appears in this signature.
        /// </summary>
        void SetNavigationController(object navigationController);

        void QueuePopFromBackstackAfterNextNavigation();

    }
}
