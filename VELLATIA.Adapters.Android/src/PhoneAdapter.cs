/*
 * Connects phone features to Android. Call places a call to a number, DisplayPicker opens the
 * system contact picker, and ReadAllContacts builds a list of contacts with their phone numbers
 * from the contacts provider. Each of them acts through the activity that
 * ActivityBase.CurrentActivity returns. ReadAllContacts runs one phone query for each contact and
 * keeps that contact's first number. It then sorts the list by name and removes neighbours with
 * the same name and number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight.Views;
using Java.Lang;
using Exception = System.Exception;

namespace VELLATIA.Adapters.Android
{
    public class PhoneAdapter : IPhoneAdapter
    {
        private static IThreadAdapter _threadAdapter;
        /// <summary>
        /// Marks the picker's reply so the activity's result callback can tell it apart from other
        /// results.
        /// </summary>
        private const int CallFromPhoneBookRequestCode = 2;
        private ObservableCollection<PhoneNumber> _phoneBookContacts;

        public PhoneAdapter(IInstanceFactory instanceFactory)
        {
            _threadAdapter = instanceFactory.GetThread();
        }

        public void Call(PhoneNumber contact)
        {
            // ActionCall places the call directly instead of opening the dialer, and Android
            // allows it only with the CALL_PHONE permission.
            var call = new Intent(Intent.ActionCall);
            // The number is appended as it stands, so "5551234" becomes "tel:5551234".
            call.SetData(global::Android.Net.Uri.Parse("tel:" + contact.Number));
            ActivityBase.CurrentActivity.StartActivity(call);
        }
        public void RequestAccess()
        {
            throw new NotImplementedException();
        }

        public void SetPickerSource(object source)
        {
            throw new NotImplementedException();
        }

        public async Task<List<PhoneNumber>> DisplayPicker()
        {
            Intent intent = new Intent(Intent.ActionPick, global::Android.Provider.ContactsContract.Contacts.ContentUri);
            // The chosen contact comes back later through the activity's result with request code
            // 2, not through this method, so the returned list is always empty.
            ActivityBase.CurrentActivity.StartActivityForResult(intent, CallFromPhoneBookRequestCode);
            return new List<PhoneNumber>();
        }

        public List<PhoneNumber> ReadAllContacts()
        {
            var contacts = new List<PhoneNumber>();

            string[] contactProjection =
            {
                global::Android.Provider.ContactsContract.Contacts.InterfaceConsts.Id, global::Android.Provider.ContactsContract.Contacts.InterfaceConsts.DisplayName
            };
            // With no selection, the query returns every contact, and ManagedQuery leaves the
            // cursor's lifecycle to the activity.
            var cursor = ActivityBase.CurrentActivity.ManagedQuery(global::Android.Provider.ContactsContract.Contacts.ContentUri,
                                                                               contactProjection,
                                                                               null,
                                                                               null,
                                                                               null);
            try
            {
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        // Column indexes follow the order in contactProjection: 0 is the id and 1 is
                        // the display name.
                        string id = cursor.GetString(0);
                        string name = cursor.GetString(1);

                        var projection = new[]
                        {
                            global::Android.Provider.ContactsContract.CommonDataKinds.Phone.Number,
                        };
                        // Selects only the Data rows of this contact that are phone numbers. The ?
                        // placeholders are filled in order from whereParameters: the MIME type
                        // first, then the id.
                        string where = global::Android.Provider.ContactsContract.Data.InterfaceConsts.Mimetype +
                                       " = ? AND " + global::Android.Provider.ContactsContract.Data.InterfaceConsts.ContactId + " = ?";
                        string[] whereParameters =
                        {
                            global::Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentItemType, id
                        };
                        var phones = ActivityBase.CurrentActivity.ManagedQuery(global::Android.Provider.ContactsContract.Data.ContentUri, projection, where, whereParameters, null);
                        try
                        {
                            // Only the first phone row is used, and a contact with no number adds
                            // nothing.
                            if (phones.MoveToFirst())
                            {
                                string phoneNumber = phones.GetString(0);
                                contacts.Add(new PhoneNumber()
                                {
                                    Id = Guid.NewGuid().ToString(),
                                    Name = name,
                                    Number = phoneNumber
                                });
                            }
                            while (phones.MoveToNext())
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one contact is logged, and the outer loop goes on with
                            // the next contact.
                            BL.Static.StaticClasses.Logger.Append("[PhoneAdapter.ReadAllContacts]: Exception while reading contact number", ex);
                        }
                        finally
                        {
                            if (phones != null)
                            {
                                // Taking the cursor out of the activity's management before
                                // closing it keeps the activity from handling a cursor that is
                                // already closed.
                                ActivityBase.CurrentActivity.StopManagingCursor(phones);
                                phones.Close();
                            }
                        }
                    }
                    while (cursor.MoveToNext());
                }
            }
            catch (Exception ex)
            {
                // Contacts collected before an outer failure are kept, and they are still sorted
                // and deduplicated below.
                BL.Static.StaticClasses.Logger.Append("[PhoneAdapter.ReadAllContacts]: Exception while reading contacts", ex);
            }

            // Sorting puts equal names next to each other, so the loop below only has to compare
            // neighbours.
            contacts = contacts.OrderBy(number => number.Name).ToList();

            // The index does not advance after a removal, so the new neighbour is also checked.
            // Example: A 1, A 1, A 2 becomes A 1, A 2. Because only neighbours are compared, A 1,
            // A 2, A 1 stays as three entries.
            for (int i = 0; i < contacts.Count - 1;)
            {
                if ((contacts[i].Name == contacts[i + 1].Name) && (contacts[i].Number == contacts[i+1].Number))
                {
                    contacts.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            return contacts;
        }
    }
}
