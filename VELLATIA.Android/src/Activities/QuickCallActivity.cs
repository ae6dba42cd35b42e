/*
 * Shows the saved phone numbers from the shared call view model and lets the user call one by
 * tapping it. It also has an edit mode in which checked rows can be deleted. OnCreate inflates the
 * layout, wires the button commands and registers the activity with the navigation service.
 * InitializeLists runs on every resume and after each delete, and rebuilds both list adapters and
 * the property bindings. The view model's EditContactsMode flag decides which action bar, list and
 * add button are visible. Row positions in both lists are used as indexes into Vm.Contacts.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Android.Activities;
using VELLATIA.Android.UILogic;
using VELLATIA.Models.ApiModels;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using static VELLATIA.Adapters.Android.NavigationService;
using static VELLATIA.BL.Static.StaticClasses;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class QuickCallActivity : ActivityBaseEx, AdapterView.IOnItemClickListener
    {
        #region Attributes

        /// <summary>
        /// Holds the binding objects created in InitializeLists so they stay referenced for as long
        /// as the activity lives.
        /// </summary>
        private List<Binding> _bindings;

        private Button _buttonActionBarClose;
        private Button _buttonActionBarCloseSelection;
        private Button _addContactButton;
        private Button _buttonActionBarEdit;
        private Button _phoneBookButton;
        private ListView _contactsListView;
        private ListView _contactsSelectionListView;
        private LinearLayout _emptyState;
        private Button _buttonActionBarDelete;
        private RelativeLayout _actionBarContentNormal;
        private RelativeLayout _actionBarContentSelection;

        #endregion

        #region Properties

        /// <summary>
        /// Each access reads the call view model from the app's locator, so every member here works
        /// on whatever instance the locator returns.
        /// </summary>
        public static CallViewModel Vm => App.Locator.Call;

        /// <summary>
        /// Each view property looks up its view by resource id on first access and caches it in the
        /// backing field. These must not be read before SetContentView, because until then
        /// FindViewById finds nothing.
        /// </summary>
        public ListView ContactsListView => _contactsListView ?? (_contactsListView = FindViewById<ListView>(Resource.Id.contactsListView));

        public ListView ContactsSelectionListView => _contactsSelectionListView ?? (_contactsSelectionListView = FindViewById<ListView>(Resource.Id.contactsSelectionListView));

        public Button ButtonActionBarClose => _buttonActionBarClose ?? (_buttonActionBarClose = FindViewById<Button>(Resource.Id.buttonActionBarClose));

        public Button ButtonActionBarCloseSelection => _buttonActionBarCloseSelection ?? (_buttonActionBarCloseSelection = FindViewById<Button>(Resource.Id.buttonActionBarCloseSelection));

        public Button AddContactButton => _addContactButton ?? (_addContactButton = FindViewById<Button>(Resource.Id.addContactButton));

        public Button PhoneBookButton => _phoneBookButton ?? (_phoneBookButton = FindViewById<Button>(Resource.Id.phoneBookButton));

        public Button ButtonActionBarEdit => _buttonActionBarEdit ?? (_buttonActionBarEdit = FindViewById<Button>(Resource.Id.buttonActionBarEdit));

        public Button ButtonActionBarDelete => _buttonActionBarDelete ?? (_buttonActionBarDelete = FindViewById<Button>(Resource.Id.buttonActionBarDelete));

        public LinearLayout EmptyState => _emptyState ?? (_emptyState = FindViewById<LinearLayout>(Resource.Id.emptyState));

        public RelativeLayout ActionBarContentNormal => _actionBarContentNormal ?? (_actionBarContentNormal = FindViewById<RelativeLayout>(Resource.Id.actionBarContentNormal));

        public RelativeLayout ActionBarContentSelection => _actionBarContentSelection ?? (_actionBarContentSelection = FindViewById<RelativeLayout>(Resource.Id.actionBarContentSelection));

        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            #region Make sure that subscriptions are not repeated
            // Clearing drops any bindings this instance already holds if OnCreate runs again on
            // the same object.
            if (_bindings == null)
            {
                _bindings = new List<Binding>();
            }

            _bindings.Clear();

            #endregion

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.CallPage);

            // Must follow SetContentView, since the button properties look up views in the
            // inflated layout.
            InitializeBindings();

            #region Register view to navigation service
            // Registers this instance under its type so the navigation service can reach the live
            // activity for this page.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(QuickCallActivity), this);

            #endregion
        }

        protected override void OnNavigatedTo()
        {
            Vm.NavigatedTo();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Rebuilding on each resume makes both lists reflect Vm.Contacts as it is when the
            // screen comes back.
            InitializeLists();
        }

        private void InitializeBindings()
        {
            #region Bind
            ButtonActionBarClose.SetCommand("Click", Vm.GoBackCmd);
            AddContactButton.SetCommand("Click", Vm.AddContactCmd);
            ButtonActionBarEdit.SetCommand("Click", Vm.EnableEditContacts);
            ButtonActionBarCloseSelection.SetCommand("Click", Vm.DisableEditContacts);
            // The phone book button has no view-model command and navigates directly by page name.
            PhoneBookButton.SetCommand("Click", new RelayCommand(() => Navigation.Navigate(PageNames.PhoneBookPage)));
            ButtonActionBarDelete.SetCommand("Click", new RelayCommand(() => 
            { 
                // After the selected numbers are removed, the lists are rebuilt so both adapters
                // show the shortened contact collection.
                Vm.RemoveSelectedNumbers.Execute(null);
                InitializeLists();
            }));

            #endregion
        }

        private void InitializeLists()
        {
            // Initialize native android elements
            DeleteContactsArrayAdapter deleteContactsArrayAdapter = new DeleteContactsArrayAdapter(this, Vm, ContactsSelectionListView);

            #region Bind
            // Tapping a row in the selection list raises ItemClick with that row's position, which
            // OnSelectionItemClick mirrors into Vm.SelectedContacts.
            deleteContactsArrayAdapter.ItemClick += OnSelectionItemClick;

            ContactsSelectionListView.Adapter = deleteContactsArrayAdapter;
            // GetAdapter builds an adapter over Vm.Contacts that calls GetContactsAdapter to
            // produce each row's view.
            ContactsListView.Adapter = Vm.Contacts.GetAdapter(GetContactsAdapter); // Syntactic sugar in C# is amazing isn't it?
            ContactsListView.OnItemClickListener = this;

            // When NoContactsVisibility is true, the empty-state layout is shown and the next
            // binding disables Edit; when it is false, the layout is gone and Edit is enabled.
            _bindings.Add(
                this.SetBinding(() => Vm.NoContactsVisibility, () => EmptyState.Visibility).ConvertSourceToTarget(b => (b == true) ? ViewStates.Visible : ViewStates.Gone)
            );

            _bindings.Add(
                this.SetBinding(() => Vm.NoContactsVisibility, () => ButtonActionBarEdit.Enabled).ConvertSourceToTarget(b => (b == false))
            );

            // EditContactsMode true hides the normal bar, the plain list and the add button, and
            // shows the selection bar and the selectable list. False reverses every one of these.
            _bindings.Add(
                this.SetBinding(() => Vm.EditContactsMode, () => ActionBarContentNormal.Visibility).ConvertSourceToTarget(b => (b == true) ? ViewStates.Gone : ViewStates.Visible)
            );

            _bindings.Add(
                this.SetBinding(() => Vm.EditContactsMode, () => ActionBarContentSelection.Visibility).ConvertSourceToTarget(b => (b == false) ? ViewStates.Gone : ViewStates.Visible)
            );

            _bindings.Add(
                this.SetBinding(() => Vm.EditContactsMode, () => ContactsSelectionListView.Visibility).ConvertSourceToTarget(b => (b == false) ? ViewStates.Gone : ViewStates.Visible)
            );

            _bindings.Add(
                this.SetBinding(() => Vm.EditContactsMode, () => ContactsListView.Visibility).ConvertSourceToTarget(b => (b == true) ? ViewStates.Gone : ViewStates.Visible)
            );

            _bindings.Add(
                this.SetBinding(() => Vm.EditContactsMode, () => AddContactButton.Visibility).ConvertSourceToTarget(b => (b == true) ? ViewStates.Gone : ViewStates.Visible)
            );

            // Delete is enabled only while something is selected: a count of 0 gives false, and a
            // count of 2 gives true.
            _bindings.Add(
                this.SetBinding(() => Vm.SelectedContacts.Count, () => ButtonActionBarDelete.Enabled).ConvertSourceToTarget(i => (i > 0))
            );

            #endregion
        }

        private void OnSelectionItemClick(object sender, int position)
        {
            // The list view's checked state at this position decides between adding and removing.
            // Because position indexes Vm.Contacts, the selection list must show contacts in the
            // same order.
            bool isChecked = ContactsSelectionListView.CheckedItemPositions.Get(position);
            if (isChecked)
            {
                Vm.SelectedContacts.Add(Vm.Contacts[position]);
            }
            else
            {
                Vm.SelectedContacts.Remove(Vm.Contacts[position]);
            }
        }

        #region Methods

        /// <summary>
        /// A fresh row is inflated on every call, without reusing the passed convertView, and its
        /// number and name labels are filled from the phone number.
        /// </summary>
        private View GetContactsAdapter(int position, PhoneNumber phoneNumber, View convertView)
        {
            convertView = LayoutInflater.Inflate(Resource.Layout.ContactViewTemplate, null);
            convertView.FindViewById<TextView>(Resource.Id.contactViewPhoneNumberLabel).Text = phoneNumber.Number;
            convertView.FindViewById<TextView>(Resource.Id.contactViewContactNameLabel).Text = phoneNumber.Name;

            return convertView;
        }

        /// <summary>
        /// Tapping a row in the normal list calls the contact at the same position in Vm.Contacts.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            Vm.Call(Vm.Contacts[position]);
        }

        #endregion

    }
}
