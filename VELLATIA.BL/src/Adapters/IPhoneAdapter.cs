/*
 * Declares phone access: calling a number, asking for contact permission, and reading contacts
 * through an awaited picker or all at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Phone calls and the phone book.
    /// </summary>
    public interface IPhoneAdapter
    {
        void Call(PhoneNumber contact);
        void RequestAccess();
        void SetPickerSource(object source);
        Task<List<PhoneNumber>> DisplayPicker();
        List<PhoneNumber> ReadAllContacts();
    }
}
