using Android.App;
using Android.Widget;
using VELLATIA.VM;

namespace VELLATIA.Android.UILogic
{
    /// <summary>
    /// Lists the quick-call contacts for the edit mode's selection, as AddContactsArrayAdapter lists the phone book.
    /// </summary>
    public class DeleteContactsArrayAdapter : AddContactsArrayAdapter
    {
        public DeleteContactsArrayAdapter(Activity activity, CallViewModel vm, ListView listView)
            : base(activity, vm.Contacts, listView)
        {
        }
    }
}
