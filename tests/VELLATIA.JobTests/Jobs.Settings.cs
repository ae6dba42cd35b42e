using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Widget;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Android.UILogic.CustomComponents;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using Xunit;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        private const string SyncLine = "[AutomaticConnectionProvider:UpdateOBDNames] called";

        /// <summary>The app's log (in its data folder), null while it is being uploaded.</summary>
        private string LogText()
        {
            var log = Directory.GetFiles(Path.Combine(Phone.DataDir, "files"), "log.txt", SearchOption.AllDirectories).Single();
            try { return File.ReadAllText(log); }
            catch (IOException) { return null; }
        }

        /// <summary>How often the app's log holds the text, -1 while the log is being uploaded.</summary>
        private int LogCount(string text) => LogText()?.Split(text).Length - 1 ?? -1;

        private void WaitForSyncStatus(string text) =>
            Phone.WaitFor("sync status " + text, () => Phone.View("DrivePageSyncStatusState")?.Text == text ? "" : null);

        /// <summary>
        /// Job 12: the background sync zipped the app's log (kept in the app's data folder) and uploaded it to blob storage;
        /// once it went up, a later sync does not send it again.
        /// </summary>
        [Fact, Order(800)]
        public void TheSyncUploadsTheZippedLogOnce()
        {
            Phone.WaitForActivity("NewRouteActivity");
            const string sent = "Sending logs file successful: True";
            Phone.WaitFor("the log sent since the last drive and a sync after it", () => LogText() is var text && text != null &&
                text.LastIndexOf(sent) > text.LastIndexOf("[StartViewModel:StartDriveCmd]") && text.LastIndexOf(SyncLine) > text.LastIndexOf(sent) ? "" : null);
            int index = StaticClasses.Settings.Read<int>(SettingsKeys.LogIndex), syncs = LogCount(SyncLine);
            var name = DateTime.Now.ToString("yyyy-MM-dd") + "_" + StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) + "_" + index + "_Android";
            var sas = SimpleIoc.Default.GetInstance<ICommonApiConnector>().GetBlobSasUrl("mobilelogs").GetAwaiter().GetResult();
            using (var http = new System.Net.Http.HttpClient())
            using (var zip = new ZipArchive(new MemoryStream(http.GetByteArrayAsync(sas.Insert(sas.IndexOf('?'), "/" + name + ".zip")).Result)))
            using (var entry = new StreamReader(zip.Entries.Single(e => e.Name == name + ".txt").Open()))
                Assert.Contains("NAVIGATING TO: [StartPage]", entry.ReadToEnd());

            OpenMenu();
            Phone.Tap("ListItemSettings");
            Phone.Tap("ButtonActionBarUpButton");
            Phone.WaitFor("another sync", () => LogCount(SyncLine) > syncs ? "" : null);
            Assert.Equal(index, StaticClasses.Settings.Read<int>(SettingsKeys.LogIndex));
        }

        /// <summary>Job 13: the eco-control test page, which a developer opens: the bars show their names, the seek bar sets the rpm, a held button widens its bar and counts.</summary>
        [Fact, Order(810)]
        public void TheEcoControlTestPageDrivesTheBarsAndCountsWhileAButtonIsHeld()
        {
            ActivityThread.StartActivity("EcoControlTestActivity");
            var control = (EcoDrivingControl)Phone.WaitForView("ecoView").View;
            float Weight(string bar) => ((LinearLayout.LayoutParams)Phone.View(bar).View.LayoutParameters).Weight;
            Assert.Equal(new[] { "Idle", "Engine braking", "Sudden acceleration", "Sudden braking" },
                Phone.Screen().Where(v => v.Id == "eco_counter_bar_text_view" || v.Id == "eco_indicator_bar_text_view").Select(v => v.Text));

            ActivityThread.Seek("seekBarRpm", 40);
            Assert.Equal("2000", Phone.View("eco_bar_rpm_number").Text);
            // The dashboard sets the optimum line after the rpm: moved above it, the red bar turns green.
            ActivityThread.Invoke(() => control.RpmOptimumValue = 2300);
            Assert.Equal(Color.ParseColor("#39B54A"), ((ColorDrawable)Phone.View("eco_bar_current_value_line").View.Background).Color);
            ActivityThread.Touch("buttonIdle", true);
            Assert.True(control.IdleEnabled);
            Assert.Equal(new[] { 28f, 9f, 9f }, new[] { Weight("eco_driving_control_idle_bar"), Weight("eco_driving_control_engine_breakign_bar"), Weight("eco_driving_control_sudden_breaking_bar") });
            Phone.WaitFor("2 s of idling", () => control.IdleTimerValue >= 2 ? "" : null);
            ActivityThread.Touch("buttonIdle", false);
            Assert.False(control.IdleEnabled);
            Assert.Equal(0, control.IdleTimerValue);
            Assert.Equal(14f, Weight("eco_driving_control_idle_bar"));

            ActivityThread.Touch("buttonVBreak", true);
            Assert.True(control.SuddenBreakingEnabled);
            ActivityThread.Touch("buttonVBreak", false);
            ActivityThread.Back();
            Phone.WaitForActivity("NewRouteActivity");
        }

        /// <summary>
        /// Job 11, the last job (later ones would need the account): manage cars and about (name, version, links) open;
        /// the units are kept for the next start; Wi-Fi only is kept and holds the sync back on a mobile network; sign-out
        /// clears the account and the local data and leaves the start page signed out.
        /// </summary>
        [Fact, Order(890)]
        public void SettingsKeepUnitsAndWiFiOnlyAndSignOutClearsTheAccount()
        {
            Phone.WaitForActivity("NewRouteActivity");
            OpenMenu();
            Phone.Tap("ListItemSettings");
            Phone.Tap("SettingsListItemManageCars");
            Phone.WaitForActivity("ManageVehiclesActivity");
            Phone.Tap("ButtonActionBarUpButton");
            Phone.Tap("ButtonActionBarAbout");
            Assert.Equal(GlobalVariables.GetApplicationName() + " for Android", Phone.WaitForView("textViewAboutApplicationName").Text);
            Assert.StartsWith("1.0.0", Phone.View("textViewAboutApplicationVersion").Text);
            Phone.Tap("linearLayoutReview");
            Phone.WaitFor("the store link", () => ActivityThread.OutsideIntents.LastOrDefault() == "android.intent.action.VIEW http://play.google.com/store/apps/details?id=" + Application.Context.PackageName ? "" : null);
            Phone.Tap("buttonActionBarUpButton");

            Phone.Tap("SettingsListItemUnits");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(1);
            Assert.Equal(AppResources.SettingsPageUnitsSettingImperial, Phone.View("SettingsListItemUnitsSubtitle").Text);
            Phone.WaitForView("BadgeRestart");
            Phone.Tap("SettingsListItemLimitToWifi");
            Answer(AppResources.MessageBoxUseWifiTitle, 0);
            Phone.WaitFor("Wi-Fi only on", () => Phone.View("SettingsListItemLimitToWifiCheckBox").Checked == true ? "" : null);

            ActivityThread.SetNetwork(ConnectivityType.Mobile);
            int syncs = LogCount(SyncLine);
            Phone.Tap("ButtonActionBarUpButton");
            Answer(AppResources.MessageBoxChangesAfterAppRestartCaption, 0);
            Assert.Equal("mph", new ApplicationUnitsConverter().GetSpeed());
            WaitForSyncStatus(AppResources.SynchronizationStatusWaitingForWiFi);
            Assert.Equal(syncs, LogCount(SyncLine));
            ActivityThread.SetNetwork(ConnectivityType.Wifi);
            Phone.WaitFor("the sync on Wi-Fi", () => LogCount(SyncLine) > syncs ? "" : null);

            Assert.True(File.Exists(Path.Combine(Phone.DataDir, "files", "Routes.json")));
            OpenMenu();
            Phone.Tap("ListItemSettings");
            Phone.Tap("SettingsListItemSignOut");
            Answer(AppResources.MessageBoxSignOutTitle, 0);
            Phone.WaitForActivity("NewRouteActivity");
            Phone.WaitForView("DisabledFeaturesHelperText");
            Assert.Equal("", StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode));
            Assert.False(StaticClasses.Settings.Read<bool>(SettingsKeys.LimitToWifi));
            Assert.False(File.Exists(Path.Combine(Phone.DataDir, "files", "Routes.json")));
        }
    }
}
