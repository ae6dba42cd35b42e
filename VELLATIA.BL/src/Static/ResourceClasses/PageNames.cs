/*
 * Holds string names of the application's pages as members of one class, each value spelled the
 * same as its member.
 */
using Resources = VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Static;


namespace VELLATIA.BL.Static.ResourceClasses
{
    public class PageNames
    {
        /// <summary>
        /// Computed on every read rather than stored, so it follows
        /// ApplicationConfiguration.ApplicationModel at the moment of access.
        /// </summary>
        public string SignInPage
        { 
            get
            {
                // Only the exact B2B value picks "SignInPageB2B". Every other model value,
                // including any added later, falls through to "SignInPageB2C".
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
                {
                    return "SignInPageB2B";
                }
                else
                {
                    return "SignInPageB2C";
                }
            }
        }

        /// <summary>
        /// The remaining names are public fields, not properties or constants, so any holder of an
        /// instance can reassign them. They are also invisible to property reflection. Each starts
        /// out equal to its own member name, and a rename should keep the two matching.
        /// </summary>
        public string AztecPage = "AztecPage";
        public string WelcomePage = "WelcomePage";
        public string MainPage = "MainPage";
        public string AboutPage = "AboutPage";
        public string AutomaticConnectionPage = "AutomaticConnectionPage";
        public string CallPage = "CallPage";
        public string DriverStatsPage = "DriverStatsPage";
        public string EmergencyPage = "EmergencyPage";
        public string EnableBluetoothPage = "EnableBluetoothPage";
        public string LoginPage = "LoginPage";
        public string SelectVehiclePage = "SelectVehiclePage";
        public string NotificationPage = "NotificationPage";
        public string OdometerCheckPage = "OdometerCheckPage";
        public string RecordingManagerPage = "RecordingManagerPage";
        public string SettingsPage = "SettingsPage";
        public string VideoPreviewPage = "VideoPreviewPage";
        public string FieldPickerPage = "FieldPickerPage";
        public string ChartPickerPage = "ChartPickerPage";
        public string MapPage = "MapPage";
        public string PairingManualPage = "PairingManualPage";
        /// <summary>
        /// AddCarPage, EditCarPage and AddEditCarPage are three separate names, and nothing here
        /// links them to one another.
        /// </summary>
        public string AddCarPage = "AddCarPage";
        public string EditCarPage = "EditCarPage"; 
        public string AddEditCarPage = "AddEditCarPage"; 
        public string TermsOfUsePage = "TermsOfUsePage";
        public string ThirdPartyNotesPage = "ThirdPartyNotesPage";
        public string PrivacyPolicyPage = "PrivacyPolicyPage";
        public string MultipleDevicesPage = "MultipleDevicesPage";
        public string StartPage = "StartPage";
        public string SetupPage = "SetupPage";
        public string AddContactsPage = "AddContactsPage";
        public string UnitsPage = "UnitsPage";
        public string CameraSettingPage = "CameraSettingPage";
        public string PhoneBookPage = "PhoneBookPage";
        public string PostSplashPage = "PostSplashPage";
        public string RegisterPage = "RegisterPage";
        public string RegisterSuccessPage = "RegisterSuccessPage";
        public string RecoveryPage = "RecoveryPage";
        public string RecoverySuccessPage = "RecoverySuccessPage";
        public string LogBrowserPage = "LogBrowserPage";
        public string SuccessPage = "SuccessPage";
        public string FullMenuPage = "FullMenuPage";
        public string TripsPage = "TripsPage";
        public string ErrorCodesPage = "ErrorCodesPage";
        public string AccountPage = "AccountPage";
        public string ConnectionGuidePage = "ConnectionGuidePage";
        public string TripDetailsPage = "TripDetailsPage";
        
    }
}
