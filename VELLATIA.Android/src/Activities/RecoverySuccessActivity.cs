/*
 * Shows the recovery success screen and sends the sign-in button's click to SuccessNext on the
 * view model, which it reads from the same locator property as the recovery screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Helpers;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class RecoverySuccessActivity : ActivityBaseEx
    {
        public RecoveryViewModel Vm => App.Locator.Recovery;


        private Button _signInButton;
        public Button SignInButton => _signInButton ??
                                       (_signInButton = FindViewById<Button>(Resource.Id.sign_in_button));
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout must be inflated before InitializeBindings, since SignInButton finds its
            // view in it.
            SetContentView(Resource.Layout.RecoverySuccessLayout);

            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>()
                .SetPageActivity(typeof(RecoverySuccessActivity), this);
        }

        /// <summary>
        /// Hands the base class's navigated-to hook on to the view model.
        /// </summary>
        protected override void OnNavigatedTo()
        {
            Vm.NavigatedTo();
        }

        private void InitializeBindings()
        {
            SignInButton.SetCommand(nameof(Button.Click), Vm.SuccessNext);
        }
    }
}
