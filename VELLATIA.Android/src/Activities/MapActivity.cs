/*
 * Shows a map screen: OnCreate inflates the layout, takes the map control from the shared main
 * view model into it, and registers the activity with the navigation service. Back presses notify
 * the view model first.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Java.Lang;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;
using VELLATIA.Android.UILogic.CustomComponents;
using static VELLATIA.Adapters.Android.NavigationService;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class MapActivity : ActivityBaseEx
    {
        private LinearLayout _mainLinearLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // This must run before MainLinearLayout is read, because that lookup searches this
            // layout.
            SetContentView(Resource.Layout.MapLayout);

            // map control creation
            MainLinearLayout.AddView((MapControlSkobbler)Vm.TakeOffMapControlInstance(true));
            
            SimpleIoc.Default.GetInstance<INavigationService>()
                .SetPageActivity(typeof(MapActivity), this);
        }

        public override void OnBackPressed()
        {
            // Runs before the base handling, which closes the activity.
            Vm.NavigatingBackFromMap();
            base.OnBackPressed();
        }

        public MainViewModel Vm => App.Locator.Main;

        /// <summary>
        /// Looked up on first access and then cached in the field.
        /// </summary>
        public LinearLayout MainLinearLayout => _mainLinearLayout
                ?? (_mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.MainLinearLayout));        
    }
}
