/*
 * Android sign-in screen that ties a driver code field, a sign-in button and a progress overlay to
 * the sign-in view model. OnCreate prepares the binding list, inflates the layout, wires the
 * bindings and the button command, then registers this instance with the navigation service.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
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
	public class SignInB2BActivity : ActivityBaseEx
	{
		/// <summary>
		/// Holds each binding for the activity's lifetime; it is cleared rather than replaced if
		/// OnCreate runs again.
		/// </summary>
		private List<Binding> _bindings;
		private Button _signInButton;
		private EditText _driverCodeEditText;
		private FrameLayout _progressBarFrameLayout;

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

			// The layout must be set before InitializeBindings, because the view getters call
			// FindViewById and would get null otherwise.
			SetContentView(Resource.Layout.SignInB2BView);
			InitializeBindings();

			SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof (SignInB2BActivity), this);
		}

		protected override void OnNavigatedTo()
		{
			Vm.NavigatedTo();
		}

		private void InitializeBindings()
		{
			_bindings.Add(this.SetBinding(() => Vm.PersonalCode, () => DriverCodeEditText.Text, BindingMode.TwoWay));
			_bindings.Add(this.SetBinding(() => Vm.SignInButtonEnabled, () => SignInButton.Enabled, BindingMode.TwoWay));
			// A true flag shows the overlay; false uses Gone, so the hidden overlay takes no
			// layout space.
			_bindings.Add(this.SetBinding(() => Vm.SigningInOverlayVisible, () => ProgressBarFrameLayout.Visibility, BindingMode.Default).ConvertSourceToTarget(b=> b ? ViewStates.Visible : ViewStates.Gone));
			SignInButton.SetCommand("Click", Vm.SignIn);
		}

		public SignInViewModel Vm
		{
			// Comes from the app-wide locator, not created by this activity.
			get { return App.Locator.SignIn; }
		}

		public EditText DriverCodeEditText
		{
			// Finds the view on first use and caches it in the field.
			get { return _driverCodeEditText ?? (_driverCodeEditText = FindViewById<EditText>(Resource.Id.driverCodeEditText)); }
		}

		public Button SignInButton
		{
			get { return _signInButton ?? (_signInButton = FindViewById<Button>(Resource.Id.signInButton)); }
		}

		public FrameLayout ProgressBarFrameLayout
		{
			get { return _progressBarFrameLayout ?? (_progressBarFrameLayout = FindViewById<FrameLayout>(Resource.Id.progressBarFrameLayout)); }
		}
	}
}
