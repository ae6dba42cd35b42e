/*
 * Exposes two navigation-bar commands that open the settings page or the full menu page, unless
 * IsLocked is set. Each one first resets the shared GlobalVariables.CustomFieldToUpdate to -1.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.BL.Static;

namespace VELLATIA.VM
{
    public class NavigationBarViewModel : ViewModelBase
    {

        #region Constructors

        public NavigationBarViewModel()
        {
        }

        #endregion

        #region Public Properties

        public bool IsLocked { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Every read of this getter builds a new RelayCommand. IsLocked is checked when the
        /// command runs, not when it is created, so setting it later still blocks a command that is
        /// already bound.
        /// </summary>
        public RelayCommand GoToSettings
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (IsLocked) { return; }
                    GlobalVariables.CustomFieldToUpdate = -1;
                    Navigation.Navigate(BL.Static.Resources.PageNames.SettingsPage);
                });
            }
        }

        public RelayCommand GoToFullMenu
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (IsLocked) { return; }
                    GlobalVariables.CustomFieldToUpdate = -1;
                    Navigation.Navigate(BL.Static.Resources.PageNames.FullMenuPage);
                });
            }
        }

        #endregion

    }
}
