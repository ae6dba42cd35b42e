/*
 * Shows the registration success screen, sends its button click to RegisterViewModel's SuccessNext
 * command, and registers this instance with the navigation service under its own type.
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
    public class RegisterSuccessActivity : ActivityBaseEx
    {
        public RegisterViewModel Vm => App.Locator.Register;


        private Button _nextButton;
        /// <summary>
        /// The property is named NextButton but looks up the sign_in_button id in
        /// RegisterSuccessLayout.
        /// </summary>
        public Button NextButton => _nextButton ??
                                       (_nextButton = FindViewById<Button>(Resource.Id.sign_in_button));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.RegisterSuccessLayout);
            // Must follow SetContentView, since NextButton finds its view in the inflated layout.
            InitializeBindings();
            SimpleIoc.Default.GetInstance<INavigationService>()
                .SetPageActivity(typeof(RegisterSuccessActivity), this);
        }

        protected override void OnNavigatedTo()
        {
            // Hands the base class's navigated-to hook on to the view model.
            Vm.NavigatedTo();
        }

        private void InitializeBindings()
        {
            NextButton.SetCommand(nameof(Button.Click), Vm.SuccessNext);
        }
    }
}
