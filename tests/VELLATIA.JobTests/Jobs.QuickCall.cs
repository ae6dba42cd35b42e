using System.Linq;
using Android.App;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Static;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>The names a contact list shows, top down, once it shows count rows.</summary>
        private string[] ContactRows(string nameId, int count) =>
            Phone.WaitFor(count + " contacts", () => Phone.Screen().Where(v => v.Id == nameId).Select(v => v.Text).ToArray() is var rows
                && rows.Length == count ? rows : null);

        /// <summary>Waits for the intent that the phone hands to the dialer.</summary>
        private void WaitForCall(string number) =>
            Phone.WaitFor("a call to " + number, () => ActivityThread.OutsideIntents.LastOrDefault() == "android.intent.action.CALL tel:" + number ? "" : null);

        /// <summary>
        /// Job 10: from the dashboard's quick-call button, the empty list; the phone book (the phone's contacts) calls a
        /// contact; two checked contacts are added, kept in settings (a restarted app reads them), one is removed in edit
        /// mode and a tap calls the other.
        /// </summary>
        [Fact, Order(700)]
        public void QuickCallContactsAreAddedFromThePhoneBookRemovedAndCalled()
        {
            Phone.WaitForActivity("NewRouteActivity");
            if (!Phone.WaitForView("ButtonStartDrive").Enabled)
            {
                Phone.Tap("DrivePageListItemDrivingMode");
                Phone.WaitForDialog();
                ActivityThread.AnswerDialog(1);
            }
            Phone.WaitFor("the start button on", () => Phone.View("ButtonStartDrive")?.Enabled == true ? "" : null);
            StartDrive();
            // In OBD mode the dashboard connects to the adapter first (leaving it meanwhile starts a second connection).
            if (GlobalVariables.ApplicationMode.IsOBD()) WaitForLiveValues();
            Phone.Tap("tab:Chart");
            Phone.Tap("chartQuickCallButton");
            Phone.WaitForView("emptyState");
            Assert.False(Phone.View("buttonActionBarEdit").Enabled);

            Phone.Tap("phoneBookButton");
            Assert.Equal(new[] { "Anna Nowak", "Jan Kowalski", "Roadside Assistance" }, ContactRows("Text1", 3));
            ActivityThread.ItemClick("PhoneBookList", 1);
            WaitForCall("+48 601 300 400");
            ActivityThread.Back();

            Phone.Tap("addContactButton");
            ContactRows("contactViewContactNameLabel", 3);
            ActivityThread.ItemClick("contactLstView", 0);
            ActivityThread.ItemClick("contactLstView", 2);
            Phone.Tap("buttonActionBarCheck");
            Phone.WaitForActivity("QuickCallActivity");
            Assert.Equal(new[] { "Anna Nowak", "Roadside Assistance" }, ContactRows("contactViewContactNameLabel", 2));
            Assert.Equal(new[] { "Anna Nowak", "Roadside Assistance" }, new PhoneManager(null).QuickCallContacts.Select(c => c.Name));

            Phone.Tap("buttonActionBarEdit");
            ActivityThread.ItemClick("contactsSelectionListView", 1);
            Phone.Tap("buttonActionBarDelete");
            Assert.Equal(new[] { "Anna Nowak" }, ContactRows("contactViewContactNameLabel", 1));
            ActivityThread.ItemClick("contactsListView", 0);
            WaitForCall("+48 600 100 200");

            Phone.Tap("buttonActionBarClose");
            Phone.WaitForActivity("DashboardActivity");
            ActivityThread.Back();
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
            Phone.WaitForActivity("NewRouteActivity");
        }
    }
}
