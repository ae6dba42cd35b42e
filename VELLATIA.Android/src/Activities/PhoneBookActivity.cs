/*
 * Lists phone-book contacts from the Call view model and places a call to the tapped contact. A
 * loader overlay follows OverlayVisibility, and the action-bar button runs the view model's back
 * command. The list adapter and visibility bindings are set up after the view model's NavigatedTo
 * finishes and again on each resume, but only while the loader is hidden. The empty-state panel
 * and the list are bound to the same flag with opposite converters, so one of them is shown at a
 * time.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters.Android;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.LocalizedResources.Resources;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.VM;
using System.Collections.Generic;
using AdapterView = Android.Widget.AdapterView;
using VELLATIA.Adapters;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class PhoneBookActivity : ActivityBaseEx, AdapterView.IOnItemClickListener
    {
        private List<Binding> _bindings;
        private LinearLayout _emptyState;
        private ListView _phoneBookList;
        private Button _buttonActionBarHamburger;
        private FrameLayout _actionLoader;


        public CallViewModel Vm => App.Locator.Call;
        public LinearLayout EmptyState => _emptyState ?? (_emptyState = FindViewById<LinearLayout>(Resource.Id.EmptyState));
        public Button ButtonActionBarHamburger => _buttonActionBarHamburger ?? (_buttonActionBarHamburger = FindViewById<Button>(Resource.Id.ButtonActionBarHamburger));
        public ListView PhoneBookList => _phoneBookList ?? (_phoneBookList = FindViewById<ListView>(Resource.Id.PhoneBookList));
        public FrameLayout ActionLoader => _actionLoader ?? (_actionLoader = FindViewById<FrameLayout>(Resource.Id.ActionLoader));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _bindings = _bindings == null ? new List<Binding>() : _bindings;
            _bindings.Clear();

            SetContentView(Resource.Layout.PhoneBook);

            InitializeBindings();

            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(PhoneBookActivity), this);
        }

        /// <summary>
        /// InitializeLists runs after the await so that contacts loaded by NavigatedTo are shown.
        /// If the overlay is still visible at that point, it returns without setting up the list.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            await Vm.NavigatedTo();
            InitializeLists();
        }

        protected override void OnResume()
        {
            base.OnResume();
            InitializeLists();
        }

        private void InitializeBindings()
        {
            // Loading indicator
            _bindings.Add(SetBinding(() => Vm.OverlayVisibility, () => ActionLoader.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            // Button
            ButtonActionBarHamburger.SetCommand(nameof(ButtonActionBarHamburger.Click), Vm.GoBackCmd);
        }

        /// <summary>
        /// While the loader overlay is visible, nothing is set up. The list is only built on a
        /// later resume or navigation call.
        /// </summary>
        private void InitializeLists()
        {
            if (Vm.OverlayVisibility)
            {
                return;
            }

            // Set the adapter
            PhoneBookList.Adapter = Vm.PhoneBookContacts.GetAdapter(GetContactsAdapter);
            PhoneBookList.OnItemClickListener = this;
            // When NoPhoneBookContactsVisibility is true, the empty panel is Visible and the list
            // is Gone. When it is false, the reverse applies.
            _bindings.Add(SetBinding(() => Vm.NoPhoneBookContactsVisibility, () => EmptyState.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(SetBinding(() => Vm.NoPhoneBookContactsVisibility, () => PhoneBookList.Visibility).ConvertSourceToTarget(b => !b ? ViewStates.Visible : ViewStates.Gone));

        }

        /// <summary>
        /// Inflates a new two-line row on every call, with the contact name in Text1 and the number
        /// in Text2.
        /// </summary>
        private View GetContactsAdapter(int position, PhoneNumber phoneNumber, View convertView)
        {
            convertView = LayoutInflater.Inflate(Resource.Layout.SimpleTwoRowText, null);
            convertView.FindViewById<TextView>(Resource.Id.Text2).Text = phoneNumber.Number;
            convertView.FindViewById<TextView>(Resource.Id.Text1).Text = phoneNumber.Name;
            return convertView;
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // The tapped position indexes PhoneBookContacts, and that PhoneNumber is passed to the
            // view model's Call.
            Vm.Call(Vm.PhoneBookContacts[position]);
        }
    }
}
