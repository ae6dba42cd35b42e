/*
 * Shows a connection guide screen whose up button navigates back and whose settings link opens the
 * system Bluetooth settings page. OnCreate inflates the layout, attaches both click commands and
 * registers the activity with the navigation service.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Android.Activities
{
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class ConnectionGuideActivity : ActivityBaseEx
    {
        private Button _buttonActionBarUpButton;
        private TextView _buttonGoToSettings;

        /// <summary>
        /// Both views are looked up on first access and cached, so they are only valid after
        /// SetContentView.
        /// </summary>
        public Button ButtonActionBarUpButton => _buttonActionBarUpButton ?? (_buttonActionBarUpButton = FindViewById<Button>(Resource.Id.buttonActionBarUpButton));
        public TextView ButtonGoToSettings => _buttonGoToSettings ?? (_buttonGoToSettings = FindViewById<TextView>(Resource.Id.buttonGoToSettings));


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ConnectionGuide);

            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(ConnectionGuideActivity), this);
        }

        private void InitializeBindings()
        {
            // Each button gets a new RelayCommand wrapping a single navigation call; neither
            // command has a can-execute condition.
            ButtonActionBarUpButton.SetCommand("Click", new RelayCommand(() =>
            {
                Navigation.GoBack();
            }));
            ButtonGoToSettings.SetCommand("Click", new RelayCommand(() =>
            {
                Navigation.NavigateToSettings(SystemPages.BluetoothSettings);
            }));
        }
    }
}
