/*
 * Shows the first-run setup screen with a sign-in button and a register button, each bound to a
 * command on the setup view model. After the layout is set and the commands are wired, the
 * activity registers itself with the navigation service. On navigation it awaits the view model's
 * NavigatedTo.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using VELLATIA.VM;
using static VELLATIA.Adapters.Android.NavigationService;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    [Activity]
	public class SetupActivity : ActivityBaseEx
	{
		public SetupViewModel Vm => App.Locator.Setup;

        Button _signInButton;
        public Button SignInButton => _signInButton ?? (_signInButton = FindViewById<Button>(Resource.Id.signInButton));

        Button _registerButton;
        public Button RegisterButton => _registerButton ?? (_registerButton = FindViewById<Button>(Resource.Id.registerButton));
		
        TextView _jumpInTextView;
        Button _buttonContinueAnonymous;

        /// <summary>
        /// The layout has to be in place before InitializeBindings, because the button properties
        /// look up their views by id.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.screen_setup);

            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(SetupActivity), this);
        }

        /// <summary>
        /// Being async void, the override returns to its caller at the first await while
        /// NavigatedTo continues.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            await Vm.NavigatedTo();
        }

		void InitializeBindings()
		{
			SignInButton.SetCommand("Click", Vm.SignIn);
			RegisterButton.SetCommand("Click", Vm.Register);
		}
	}
}
