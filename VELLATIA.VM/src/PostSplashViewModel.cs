/*
 * Runs a version check once the view is navigated to: it keeps the splash shown, awaits the
 * injected comparer, and either stops on the splash when an update is required or moves on to the
 * setup page. SplashVisibility notifies bindings of each change.
 */
using System.Threading.Tasks;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using GalaSoft.MvvmLight;

namespace VELLATIA.VM
{
    public class PostSplashViewModel : ViewModelBase
    {
        /// <summary>
        /// Only this comparer result blocks startup; any other value continues to the setup page.
        /// </summary>
        private const int RequireApplicationUpdate = -1;

        private readonly IApplicationVersionComparer _applicationVersionComparer;

        private bool _splashVisibility = true;

        public PostSplashViewModel(IApplicationVersionComparer applicationVersionComparer)
        {
            _applicationVersionComparer = applicationVersionComparer;
        }

        public async Task NavigatedTo()
        {
            Logger.Append("[PostSplashViewModel:NavigatedTo] started", LogLevel.Any);
            SplashVisibility = true;

            int initializationResult = await _applicationVersionComparer.CheckApiVersionCompatibileTask();

            // When an update is required, the splash is hidden and navigation is skipped.
            if (initializationResult == RequireApplicationUpdate)
            {
                Logger.Append("[PostSplashViewModel:NavigatedTo] Have to update app", LogLevel.Any);
                SplashVisibility = false;
                return;
            }
             
            // This must precede Navigate so it affects that navigation.
            Navigation.DisableAnimationForNextNavigation();
            Navigation.Navigate(PageNames.SetupPage);
        }

        public bool SplashVisibility
        {
            get { return _splashVisibility; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _splashVisibility = value;
                RaisePropertyChanged(() => SplashVisibility);
            }
        }

    }
}
