/*
 * Declares contact handling with separate phone-book and quick-call lists, batch add and delete by
 * list, and calls through the phone book or to a given PhoneNumber.
 */
using VELLATIA.Models.ApiModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IPhoneManager
    {
        List<PhoneNumber> PhoneBookContacts { get; }

        List<PhoneNumber> QuickCallContacts { get; }

        Task AddContactFromPhoneBook();

        void AddContacts(List<PhoneNumber> phoneNumbers);

        Task CallFromPhoneBook();

        void CallToContact(PhoneNumber number);

        void DeleteContacts(List<PhoneNumber> phoneNumbers);
    }
}
