/*
 * Shows the account recovery screen and ties its widgets to RecoveryViewModel through MVVM Light
 * bindings and commands. Each widget is looked up from the inflated layout on first use and cached
 * in a field, so the content view must be set before any view property is read. OnCreate inflates
 * the layout and wires the email text, the Next button's enabled state, the progress overlay and
 * two click commands. It then registers this instance with the navigation service.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using static VELLATIA.Adapters.Android.NavigationService;
using Android.Content.PM;
using VELLATIA.VM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Uri = Android.Net.Uri;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class RecoveryActivity : ActivityBaseEx
    {
        /// <summary>
        /// Holds the bindings made in InitializeBindings so they stay referenced as long as the
        /// activity does; if OnCreate runs again on the same instance, the list is cleared rather
        /// than replaced.
        /// </summary>
        private List<Binding> _bindings;

        public RecoveryViewModel Vm => App.Locator.Recovery;

        private Button _buttonActionBarUpButton;
        public Button ButtonActionBarUpButton => _buttonActionBarUpButton ??
                                       (_buttonActionBarUpButton = FindViewById<Button>(Resource.Id.buttonActionBarUpButton));



        private Button _nextButton;
        public Button NextButton => _nextButton ??
                                       (_nextButton = FindViewById<Button>(Resource.Id.next_button));



        private EditText _emailEditText;
        public EditText EmailEditText => _emailEditText ??
                                       (_emailEditText = FindViewById<EditText>(Resource.Id.email_edittext));



        private FrameLayout _progressBarFrameLayout;
        public FrameLayout ProgressBarFrameLayout => _progressBarFrameLayout ??
                                       (_progressBarFrameLayout = FindViewById<FrameLayout>(Resource.Id.progressBarFrameLayout));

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

            SetContentView(Resource.Layout.RecoveryLayout);

            // Must come after SetContentView, because before it the view lookups return null and
            // setting a command or binding on them would fail.
            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>()
                .SetPageActivity(typeof(RecoveryActivity), this);
        }

        private void InitializeBindings()
        {
            ButtonActionBarUpButton.SetCommand(nameof(Button.Click), Vm.GoBackCommand);

            _bindings.Add(this.SetBinding(() => Vm.Email, () => EmailEditText.Text, BindingMode.TwoWay));

            // The Next button's Enabled state is driven by Vm.NextButtonEnabled.
            _bindings.Add(this.SetBinding(() => Vm.NextButtonEnabled, () => NextButton.Enabled, BindingMode.TwoWay));

            // The overlay follows Vm.RecoveringOverlayVisible in one direction only: true maps to
            // Visible, and false maps to Gone, which also removes the frame from the layout pass.
            _bindings.Add(this.SetBinding(() => Vm.RecoveringOverlayVisible, () => ProgressBarFrameLayout.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            NextButton.SetCommand(nameof(Button.Click), Vm.Next);
        }
    }
}
