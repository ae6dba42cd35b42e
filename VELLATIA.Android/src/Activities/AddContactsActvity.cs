/*
 * Lets the user tick phone-book contacts in a checkable list and submit them through the view
 * model's AddContactsCmd. OnCreate inflates the layout, binds the loader overlay and both
 * action-bar buttons, and registers the activity with the navigation service. The list is built in
 * InitializeLists, which runs after Vm.NavigatedTo finishes and on every resume. Each tap adds or
 * removes the contact at that position in Vm.SelectedContacts, and a binding enables the add
 * button only while that collection holds at least one item.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using static VELLATIA.Adapters.Android.NavigationService;
using GalaSoft.MvvmLight.Helpers;
using VELLATIA.VM;
using System.Collections.Generic;
using VELLATIA.Android.UILogic;
using VELLATIA.Adapters;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class AddContactsActvity : ActivityBaseEx
    {
        private ListView _contactsListView;
        private Button _buttonActionBarClose;
        private Button _addContactsButton;
        private FrameLayout _actionLoader;
        /// <summary>
        /// Keeps each Binding created here referenced for the activity's lifetime; InitializeLists
        /// appends one more every time it gets past its guard.
        /// </summary>
        private List<Binding> _bindings;
        public static AddContactsViewModel Vm => App.Locator.AddContacts;
        /// <summary>
        /// Each view property looks up its view on first access and caches it, so it only works
        /// after SetContentView has run.
        /// </summary>
        public ListView ContactsListView => _contactsListView ?? (_contactsListView = FindViewById<ListView>(Resource.Id.contactLstView));
        public Button ButtonActionBarClose => _buttonActionBarClose ?? (_buttonActionBarClose = FindViewById<Button>(Resource.Id.buttonActionBarClose));
        public Button AddContactsButton => _addContactsButton ?? (_addContactsButton = FindViewById<Button>(Resource.Id.buttonActionBarCheck));
        public FrameLayout ActionLoader => _actionLoader ?? (_actionLoader = FindViewById<FrameLayout>(Resource.Id.actionLoader));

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
            // The layout must be set before InitializeBindings, because the bindings reach the
            // views through FindViewById.
            SetContentView(Resource.Layout.AddContacts);
            InitializeBindings();
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(AddContactsActvity), this);
        }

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
           // Shows the loader while Vm.OverlayVisibility is true and collapses it (Gone, not
           // Invisible) while it is false.
           _bindings.Add(this.SetBinding(() => Vm.OverlayVisibility, () => ActionLoader.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            ButtonActionBarClose.SetCommand("Click", Vm.GoBackCmd);
            AddContactsButton.SetCommand("Click",Vm.AddContactsCmd);
        }

        private void InitializeLists()
        {
            // While the overlay is up the adapter is not built; the next resume or navigation
            // retries.
            if (Vm.OverlayVisibility)
            {
                return;
            }
            var arrayAdapter = new AddContactsArrayAdapter(this,Vm, ContactsListView);
            arrayAdapter.ItemClick += (sender, position) =>
            {
                // The position is used both as the list row and as the index into
                // Vm.PhoneBookContacts, so row 3 being checked adds PhoneBookContacts[3].
                if (ContactsListView.CheckedItemPositions.Get(position))
                {
                    Vm.SelectedContacts.Add(Vm.PhoneBookContacts[position]);
                }
                else
                {
                    Vm.SelectedContacts.Remove(Vm.PhoneBookContacts[position]);
                }
            };
            ContactsListView.Adapter = arrayAdapter;

            // Count 0 disables the add button; count 2 converts to true and enables it.
            _bindings.Add(this.SetBinding(() => Vm.SelectedContacts.Count, () => AddContactsButton.Enabled).ConvertSourceToTarget(i => i > 0));
        }

        private void OnContactItemClick(object sender,int position)
        {
            if (ContactsListView.CheckedItemPositions.Get(position))
            {
                Vm.SelectedContacts.Add(Vm.PhoneBookContacts[position]);
            }
            else
            {
                Vm.SelectedContacts.Remove(Vm.PhoneBookContacts[position]);
            }
        }
    }
}
