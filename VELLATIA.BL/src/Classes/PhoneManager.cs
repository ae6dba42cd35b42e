/*
 * Keeps a quick-call list of phone numbers persisted in Settings and forwards picking and calling
 * to the phone adapter. The list is read once at construction, and AddContacts and DeleteContacts
 * change it and write it straight back. The device phone book is fetched from the adapter on first
 * access and then cached.
 */
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;

namespace VELLATIA.BL.Classes
{
    public class PhoneManager : IPhoneManager
    {
        private IPhoneAdapter _adapter;
        private List<PhoneNumber> _phoneBookContacts;

        public PhoneManager(IPhoneAdapter adapter)
        {
            _adapter = adapter;
            QuickCallContacts = Settings.Read<List<PhoneNumber>>(SettingsKeys.CompanyPhoneNumbers);
        }

        public List<PhoneNumber> QuickCallContacts { get; private set; }

        public List<PhoneNumber> PhoneBookContacts
        {
            get
            {
                if (_phoneBookContacts == null)
                {
                    // A non-null result is cached, so later reads do not query the adapter again.
                    _phoneBookContacts = _adapter.ReadAllContacts();
                }
                return _phoneBookContacts;
            }
            private set
            {
                _phoneBookContacts = value;
            }
        }

        public void CallToContact(PhoneNumber number)
        {
            _adapter.Call(number);
        }

        public async Task AddContactFromPhoneBook()
        {
            List<PhoneNumber> pickedNumbers = await _adapter.DisplayPicker();
            if (pickedNumbers == null || pickedNumbers.Count == 0)
                return;
            AddContacts(pickedNumbers);
        }

        public async Task CallFromPhoneBook()
        {
            List<PhoneNumber> pickedNumbers = await _adapter.DisplayPicker();
            if (pickedNumbers == null || pickedNumbers.Count == 0)
                return;
            // Only the first picked number is called.
            _adapter.Call(pickedNumbers.FirstOrDefault());
        }

        public void AddContacts(List<PhoneNumber> phoneNumbers)
        {
            foreach (PhoneNumber number in phoneNumbers)
            {
                // Numbers are compared by Number only; because the check runs against the growing
                // list, a number repeated within phoneNumbers is added once.
                if (QuickCallContacts.Exists(q => q.Number == number.Number) == false)
                {
                    QuickCallContacts.Add(number);
                }
            }
            // Sorting builds a new list and replaces the property's reference before it is saved.
            QuickCallContacts = QuickCallContacts.OrderBy(p => p.Name).ToList();
            SaveChanges();
        }

        public void DeleteContacts(List<PhoneNumber> phoneNumbers)
        {
            foreach (PhoneNumber number in phoneNumbers)
            {
                // Removes the first stored entry with the same Number; numbers not present are
                // skipped.
                PhoneNumber exists = QuickCallContacts.Find(q => q.Number == number.Number);
                if (exists != null)
                {
                    QuickCallContacts.Remove(exists);
                }
            }
            SaveChanges();
        }

        private void SaveChanges()
        {
            Settings.Write(SettingsKeys.CompanyPhoneNumbers, QuickCallContacts);
        }
    }
}
