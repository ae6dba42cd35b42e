using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using VELLATIA.Models.ApiModels;
using VELLATIA.VM;

namespace VELLATIA.Android.UILogic
{
    /// <summary>
    /// Lists the phone book's contacts for the add page (and, through DeleteContactsArrayAdapter, the quick-call
    /// contacts for the edit mode's selection). The list takes several choices: a tap toggles the row's checked state in the
    /// ListView, marks the row as activated when checked, and then raises ItemClick with its
    /// position, so handlers read CheckedItemPositions after the toggle.
    /// </summary>
    public class AddContactsArrayAdapter : BaseAdapter<PhoneNumber>, AdapterView.IOnItemClickListener
    {
        private readonly Activity _activity;
        private readonly ListView _listView;
        private readonly IList<PhoneNumber> _contacts;

        public event EventHandler<int> ItemClick;

        /// <summary>
        /// The contacts are read once here, so positions keep pointing at the same rows while the
        /// adapter lives.
        /// </summary>
        public AddContactsArrayAdapter(Activity activity, AddContactsViewModel vm, ListView listView)
            : this(activity, vm.PhoneBookContacts, listView)
        {
        }

        protected AddContactsArrayAdapter(Activity activity, IList<PhoneNumber> contacts, ListView listView)
        {
            _activity = activity;
            _listView = listView;
            _contacts = contacts;

            _listView.ChoiceMode = ChoiceMode.Multiple;
            _listView.OnItemClickListener = this;
        }

        public override PhoneNumber this[int position] => _contacts[position];

        public override int Count => _contacts.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.ContactViewTemplate, null);
            view.FindViewById<TextView>(Resource.Id.contactViewContactNameLabel).Text = _contacts[position].Name;
            view.FindViewById<TextView>(Resource.Id.contactViewPhoneNumberLabel).Text = _contacts[position].Number;
            view.Activated = _listView.CheckedItemPositions.Get(position);
            return view;
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            view.Activated = _listView.CheckedItemPositions.Get(position);
            ItemClick?.Invoke(this, position);
        }
    }
}
