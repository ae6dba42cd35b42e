/*
 * Shows the B2C sign-in form. The email and password fields, the enabled state of the sign-in
 * button and a progress overlay are bound to the sign-in view model, and the button and two links
 * run its commands. OnCreate resets the binding list, sets the layout, binds, and then registers
 * the activity with the navigation service. When the screen is navigated to, it calls the view
 * model's NavigatedTo without awaiting it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Android.Activities
{
    [Activity]
	public class SignInB2CActivity : ActivityBaseEx
    {
		public SignInViewModel Vm => App.Locator.SignIn;

		/// <summary>
		/// Keeps the bindings referenced for the life of the activity. OnCreate clears the list
		/// before it is filled again.
		/// </summary>
		List<Binding> _bindings;

        Button _buttonActionBarUpButton;
        public Button ButtonActionBarUpButton => _buttonActionBarUpButton ?? (_buttonActionBarUpButton = FindViewById<Button>(Resource.Id.buttonActionBarUpButton));

        EditText _emailEditText;
        public EditText EmailEditText => _emailEditText ?? (_emailEditText = FindViewById<EditText>(Resource.Id.email));

        EditText _passwordEditText;
        public EditText PasswordEditText => _passwordEditText ?? (_passwordEditText = FindViewById<EditText>(Resource.Id.password));

        Button _signInButton;
        public Button SignInButton => _signInButton ?? (_signInButton = FindViewById<Button>(Resource.Id.signInButton));

        TextView _forgotPasswordLinkTextView;
        public TextView ForgotPasswordLinkTextView => _forgotPasswordLinkTextView ?? (_forgotPasswordLinkTextView = FindViewById<TextView>(Resource.Id.forgotPasswordLink));

        TextView _needAccountLinkTextView;
        public TextView NeedAccountLinkTextView => _needAccountLinkTextView ?? (_needAccountLinkTextView = FindViewById<TextView>(Resource.Id.needAccountLink));

        FrameLayout _progressBarFrameLayout;
        public FrameLayout ProgressBarFrameLayout => _progressBarFrameLayout ?? (_progressBarFrameLayout = FindViewById<FrameLayout>(Resource.Id.progressBarFrameLayout));

		protected override void OnCreate(Bundle bundle)
        {
			base.OnCreate(bundle);

			if (_bindings == null)
			{
				_bindings = new List<Binding>();
			}
			else
			{
				_bindings.Clear();
			}


			// Must come before InitializeBindings, because every view property looks up its widget
			// in this layout.
			SetContentView(Resource.Layout.screen_signinB2C);

            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(SignInB2CActivity), this);
        }

        /// <summary>
        /// The call is not awaited, so this override returns while NavigatedTo may still be
        /// running.
        /// </summary>
        protected override void OnNavigatedTo()
        {
			this.Vm.NavigatedTo();
		}

        void InitializeBindings()
        {
            ButtonActionBarUpButton.SetCommand("Click", Vm.GoBackCommand);

			// Two-way bindings copy each edit in the field into the view model and copy view-model
			// changes back into the field.
			this._bindings.Add(this.SetBinding(() => this.Vm.Email, () => this.EmailEditText.Text, BindingMode.TwoWay));
			this._bindings.Add(this.SetBinding(() => this.Vm.Password, () => this.PasswordEditText.Text, BindingMode.TwoWay));
			this._bindings.Add(this.SetBinding(() => this.Vm.SignInButtonEnabled, () => this.SignInButton.Enabled, BindingMode.TwoWay));
			// While sign-in is in progress the overlay is Visible; otherwise it is Gone and takes
			// up no layout space.
			this._bindings.Add(
				this.SetBinding(() => this.Vm.SigningInOverlayVisible, () => this.ProgressBarFrameLayout.Visibility)
					.ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

			// Clicks on the button and on the two links only run view-model commands; the view
			// model decides what each one does.
			SignInButton.SetCommand("Click", Vm.SignIn);
			ForgotPasswordLinkTextView.SetCommand("Click", Vm.RecoverPassword);
			NeedAccountLinkTextView.SetCommand("Click", Vm.Register);
		}

	}
}
