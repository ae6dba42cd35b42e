/*
 * Shows the registration page and keeps its widgets in step with the shared registration view
 * model. OnCreate inflates the layout, then InitializeBindings wires the text fields, the Next
 * button, the overlay and the page switch to view model properties and commands. After that, it
 * registers this instance with the navigation service. The bound widgets are found lazily through
 * cached properties, so the layout must be set before any of them is read.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    /// <summary>
    /// Registration form: e-mail, first name, last name and adapter id, two-way bound to the view
    /// model, with an overlay while the request runs. The view model shows success as page 1
    /// (SelectedPage), which swaps the form for the success content and its sign-in button.
    /// </summary>
    [Activity]
    public class RegisterMPActivity : ActivityBaseEx
    {
        /// <summary>
        /// Holds every Binding created in InitializeBindings, which keeps a strong reference to
        /// each one for as long as the activity lives.
        /// </summary>
        private List<Binding> _bindings;

        /// <summary>
        /// Re-read from the locator on each access rather than stored, so every binding and command
        /// goes to whatever instance the locator hands out.
        /// </summary>
        public RegisterViewModelMP Vm => App.Locator.RegisterMP;

        private Button _buttonActionBarUpButton;
        /// <summary>
        /// Caches the first view found. If this runs before SetContentView and the lookup returns
        /// null, nothing is cached and the next access tries again; the other view properties below
        /// work the same way.
        /// </summary>
        public Button ButtonActionBarUpButton => _buttonActionBarUpButton ??
                                       (_buttonActionBarUpButton = FindViewById<Button>(Resource.Id.buttonActionBarUpButton));

        private LinearLayout _registerForm;
        public LinearLayout RegisterForm => _registerForm ??
                                       (_registerForm = FindViewById<LinearLayout>(Resource.Id.registerForm));

        private EditText _emailEditText;
        public EditText EmailEditText => _emailEditText ??
                                       (_emailEditText = FindViewById<EditText>(Resource.Id.email_edittext));

        private EditText _firstNameEditText;
        public EditText FirstNameEditText => _firstNameEditText ??
                                       (_firstNameEditText = FindViewById<EditText>(Resource.Id.firstName_edittext));

        private EditText _lastNameEditText;
        public EditText LastNameEditText => _lastNameEditText ??
                                       (_lastNameEditText = FindViewById<EditText>(Resource.Id.lastName_edittext));

        private EditText _adapterIdEditText;
        public EditText AdapterIdEditText => _adapterIdEditText ??
                                       (_adapterIdEditText = FindViewById<EditText>(Resource.Id.adapterId_edittext));

        private Button _nextButton;
        public Button NextButton => _nextButton ??
                                       (_nextButton = FindViewById<Button>(Resource.Id.next_button));

        private LinearLayout _registerSuccess;
        public LinearLayout RegisterSuccess => _registerSuccess ??
                                       (_registerSuccess = FindViewById<LinearLayout>(Resource.Id.registerSuccess));

        private Button _signInButton;
        public Button SignInButton => _signInButton ??
                                       (_signInButton = FindViewById<Button>(Resource.Id.sign_in_button));

        private FrameLayout _progressBarFrameLayout;
        public FrameLayout ProgressBarFrameLayout => _progressBarFrameLayout ??
                                       (_progressBarFrameLayout = FindViewById<FrameLayout>(Resource.Id.progressBarFrameLayout));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Reuses the list if OnCreate runs again on the same instance, so bindings from an
            // earlier call are not kept alongside new ones.
            if (_bindings == null)
            {
                _bindings = new List<Binding>();
            }
            else
            {
                _bindings.Clear();
            }

            // Must come before InitializeBindings, because every view property looks up its widget
            // in this inflated layout.
            SetContentView(Resource.Layout.RegisterMPLayout);

            InitializeBindings();

            // Lets the navigation service map this page type to the running instance once its
            // bindings are in place.
            SimpleIoc.Default.GetInstance<INavigationService>()
                .SetPageActivity(typeof(RegisterMPActivity), this);
        }

        /// <summary>
        /// Clears the form each time the page is shown.
        /// </summary>
        protected override void OnNavigatedTo()
        {
            Vm.NavigatedTo();
        }

        private void InitializeBindings()
        {
            ButtonActionBarUpButton.SetCommand(nameof(Button.Click), Vm.GoBackCommand);

            // Two-way, so typing updates the view model and any value the view model sets, such as
            // a cleared field, shows in the box; the next three lines do the same.
            _bindings.Add(this.SetBinding(() => Vm.Email, () => EmailEditText.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.FirstName, () => FirstNameEditText.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.LastName, () => LastNameEditText.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.AdapterId, () => AdapterIdEditText.Text, BindingMode.TwoWay));

            _bindings.Add(this.SetBinding(() => Vm.NextButtonEnabled, () => NextButton.Enabled, BindingMode.TwoWay));

            // For example, true shows the overlay and false makes it Gone, so it takes no layout
            // space.
            _bindings.Add(this.SetBinding(() => Vm.RegisteringOverlayVisible, () => ProgressBarFrameLayout.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            // Page 0 is the form, page 1 the success content.
            _bindings.Add(this.SetBinding(() => Vm.SelectedPage, () => RegisterForm.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(page => page == 0 ? ViewStates.Visible : ViewStates.Gone));
            // Works together with the binding above. With SelectedPage 0 the form shows and the
            // success content is Gone; with 1 it is the reverse. Any other value hides both.
            _bindings.Add(this.SetBinding(() => Vm.SelectedPage, () => RegisterSuccess.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(page => page == 1 ? ViewStates.Visible : ViewStates.Gone));

            NextButton.SetCommand(nameof(Button.Click), Vm.Next);
            // Sign-in is only reachable from the success content, since its container is hidden
            // while SelectedPage is 0.
            SignInButton.SetCommand(nameof(Button.Click), Vm.SuccessNext);
        }
    }
}
