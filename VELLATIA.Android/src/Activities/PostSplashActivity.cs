/*
 * Shows the post-splash screen, fading in a progress bar while the view model's NavigatedTo runs.
 * SplashVisibility switches between the splash layout and an update-app panel with opposite
 * converters, so exactly one of them is visible. The update button opens this app's store listing,
 * then navigates back.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters.Android;
using static VELLATIA.Adapters.Android.NavigationService;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    [Activity(Theme = "@style/PostSplashPage")]
    public class PostSplashActivity : ActivityBaseEx
    {
        private Button _updateAppButton;
        private RelativeLayout _splashLayout;
        private RelativeLayout _updateApp;
        private ProgressBar _progressBar;
        
        public PostSplashViewModel Vm => App.Locator.PostSplash;
        public Button UpdateAppButton => _updateAppButton ?? (_updateAppButton = FindViewById<Button>(Resource.Id.UpdateAppButton));
        public RelativeLayout SplashLayout => _splashLayout ?? (_splashLayout = FindViewById<RelativeLayout>(Resource.Id.SplashLayout));
        public RelativeLayout UpdateApp => _updateApp ?? (_updateApp = FindViewById<RelativeLayout>(Resource.Id.UpdateApp));
        public ProgressBar ProgressBar => _progressBar ?? (_progressBar = FindViewById<ProgressBar>(Resource.Id.ProgressBar));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PostSplash);

            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(PostSplashActivity), this);
        }

        protected override async void OnNavigatedTo()
        {
            // Animates a value from 0 to 1 over 2000 ms and copies it to the progress bar's alpha,
            // fading it from transparent to opaque.
            var animator = global::Android.Animation.ValueAnimator.OfFloat(0, 1);
            animator.SetDuration(2000);
            animator.Update += (s, e) =>
            {
                ProgressBar.Alpha = (float)e.Animation.AnimatedValue;
            };
            animator.Start();

            // The animation is started before the await, so it plays while the view model does its
            // work.
            await Vm.NavigatedTo();
        }

        private void InitializeBindings()
        {
            SetBinding(() => Vm.SplashVisibility, () => SplashLayout.Visibility)
            .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone);

            // A false SplashVisibility shows the update panel and hides the splash layout. A true
            // value does the opposite.
            SetBinding(() => Vm.SplashVisibility, () => UpdateApp.Visibility)
            .ConvertSourceToTarget(b => !b ? ViewStates.Visible : ViewStates.Gone);

            UpdateAppButton.SetCommand(nameof(UpdateAppButton.Click), new RelayCommand(() =>
            {
                // Builds a view intent for the store details page, using this app's package name
                // as the id, then leaves this page.
                Intent viewIntent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + ApplicationContext.PackageName));
                StartActivity(viewIntent);
                Navigation.GoBack();
            }));
        }
    }
}
