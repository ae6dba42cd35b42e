using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using GalaSoft.MvvmLight.Ioc;
using OxyPlot.Series;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Tests;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>The phone's pairing with the fixture's ELM327 alone (the smart adapter is tried first otherwise).</summary>
        private string ElmPairing => "OBDII=127.0.0.1:" + Regex.Match(Phone.Obd.WaitForLine("ObdAdapter ready", Phone.Timeout), @"elm (\d+)").Groups[1].Value;

        private static void Pair(string devices) => Environment.SetEnvironmentVariable("ANDROID_BONDED_DEVICES", devices);

        /// <summary>For the drive jobs run alone: the seeded driver signs in and adds a car when the earlier jobs have not.</summary>
        private void SignedInWithACar()
        {
            Phone.WaitFor("the setup or start page", () => Phone.Activity is "SetupActivity" or "NewRouteActivity" ? "" : null);
            if (Phone.Activity == "SetupActivity")
            {
                Phone.Tap("signInButton");
                Phone.Type("email", Backend.Email);
                Phone.Type("password", Backend.Password);
                Phone.Tap("signInButton");
                Phone.WaitForActivity("NewRouteActivity");
            }
            if (SimpleIoc.Default.GetInstance<IVehicleDataProvider>().Vehicles.Count > 0) return;
            Phone.Tap("DrivePageListItemCar");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
            AddCar("Skoda", "Fabia", "2015", 0);
            Rows(1);
            Phone.Tap("ButtonActionBarUpButton");
            Phone.WaitFor("the car on the start page", () => Phone.View("DrivePageListItemCarName")?.Text == "Skoda Fabia" ? "" : null);
        }

        /// <summary>Picks the OBD mode; the automatic connection initialises the adapter and shows its name.</summary>
        private void ConnectObd(StandInProcess adapter)
        {
            int before = adapter.Lines.Count(l => l.Contains("] 01 40 =>"));
            ChooseObdMode();
            Phone.WaitFor("the adapter initialised", () => adapter.Lines.Count(l => l.Contains("] 01 40 =>")) > before ? "" : null);
            Phone.WaitFor("connected to OBDII", () => Phone.View("DrivePageStateConnectedDeviceName")?.Text == "OBDII" ? "" : null);
        }

        /// <summary>Picks the OBD mode once the menu is closed and no connection runs (the app ignores it meanwhile).</summary>
        private void ChooseObdMode()
        {
            if (Phone.WaitForView("ButtonActionBarHamburger") != null && Phone.View("NavigationDrawer") != null)
                Phone.Tap("ButtonActionBarHamburger");
            Phone.WaitFor("no connection running", () => Phone.View("DrivePageStateConnecting") == null ? "" : null);
            Phone.Tap("DrivePageListItemDrivingMode");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
        }

        /// <summary>Starts the drive; the adapter's trouble codes read at its start are shown first (Back).</summary>
        private void StartDrive()
        {
            bool codesKnown = GlobalVariables.ApplicationMode.IsOBD();
            Phone.Tap("ButtonStartDrive");
            if (codesKnown)
            {
                Phone.WaitForActivity("OverviewActivity");
                ActivityThread.Back();
            }
            Phone.WaitForActivity("DashboardActivity");
        }

        /// <summary>GPS fixes eastwards from the adapter's start point, ~30 m apart, until done() holds.</summary>
        private void DriveUntil(string what, Func<bool> done)
        {
            double lon = 21.0122;
            Phone.WaitFor(what, () =>
            {
                ActivityThread.FeedLocation(52.2297, lon += 0.0005, 60);
                Thread.Sleep(400);
                return done() ? "" : null;
            });
        }

        /// <summary>The dashboard shows the adapter's live values in its quick-view fields (it is connected).</summary>
        private void WaitForLiveValues() => Phone.WaitFor("live values", () => new[] { "centralFieldTextView", "field1TextView", "field2TextView" }
            .All(id => double.TryParse(Phone.View(id)?.Text, out _)) ? "" : null);

        private static Guid RouteId => GlobalVariables.CurrentRouteData.RouteId;

        /// <summary>Back on the dashboard, confirmed: the route ends and the start page shows.</summary>
        private void EndRoute()
        {
            ActivityThread.Back();
            Assert.Equal(AppResources.MessageBoxDoYouWantToExitAndEndTheTrip, Phone.WaitForDialog().Message);
            ActivityThread.AnswerDialog(0);
            Phone.WaitForActivity("NewRouteActivity");
        }

        /// <summary>The route's requests reached the API in the app's order: register, data, SetGps, info.</summary>
        private void AssertRouteOrder(Guid route)
        {
            var lines = Phone.Requests.ToList();
            int register = lines.FindIndex(l => l == "POST /Route/Register 200");
            int data = lines.FindIndex(l => l == "POST /Route/" + route + "/Data/mini 200");
            int gps = lines.FindIndex(l => l == "PUT /Route/" + route + "/SetGps 200");
            int info = lines.FindIndex(l => l == "POST /Route/" + route + "/Info 200");
            Assert.True(register >= 0 && register < data && data < info && register < gps && gps < info, string.Join("\n", lines));
        }

        /// <summary>
        /// Jobs 5-6: the OBD mode connects to the paired adapter; the drive shows live values in the quick-view fields,
        /// the chart and the eco-driving control; GPS fixes start the route; the pickers change a field and the chart;
        /// ending the route sends its register, data packages, SetGps and info, and the adapter's trouble codes.
        /// </summary>
        [Fact, Order(300)]
        public void ADriveFromConnectionToRouteInfoReachesTheApi()
        {
            SignedInWithACar();
            Pair(ElmPairing);
            ConnectObd(Phone.Obd);
            Assert.All(new[] { "] AT Z =>", "] AT RV =>", "] 01 0C =>" }, c => Assert.Contains(Phone.Obd.Lines, l => l.Contains(c)));

            StartDrive();
            WaitForLiveValues();
            Phone.WaitFor("chart points", () => App().Main.ChartPlotModel.Series.OfType<DataPointSeries>().Any(s => s.Points.Count > 0) ? "" : null);
            Phone.WaitFor("eco-driving data", () => App().EcoDrivingControl.CurrentData.RPM >= 800 ? "" : null);

            DriveUntil("the route registered", () => Phone.Requests.Contains("POST /Route/Register 200"));
            var route = RouteId;
            DriveUntil("a data package", () => Phone.Requests.Contains("POST /Route/" + route + "/Data/mini 200"));
            Phone.WaitForRequest("POST /Vehicle/" + GlobalVariables.Vehicle.Id + "/error 200");

            Phone.Tap("quickViewLargeField");
            Phone.Tap("CoolantTemperatureFieldPickerButton");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
            Phone.WaitFor("coolant in the large field", () => Phone.View("centralFieldHeaderTextView")?.Text == AppResources.SelectItemListItemCoolantTemperatureTitle ? "" : null);
            Phone.Tap("tab:Chart");
            Phone.Tap("chartPlotView");
            Phone.Tap("RPMFieldPickerButton");
            Phone.WaitFor("rpm on the chart", () => Phone.View("chartHeaderTextView")?.Text == AppResources.SelectItemListItemRpmTitle ? "" : null);
            Assert.Equal((10, 4), (StaticClasses.Settings.Read<int>(Resources.SettingsKeys.CustomFieldLargeValueObdMode),
                StaticClasses.Settings.Read<int>(Resources.SettingsKeys.ChartSelectedValueObdMode)));
            // The fuel used, a gasoline engine's field, is counted for the car's gasoline.
            Phone.Tap("quickViewSmallField1");
            Phone.Tap("FuelConsumptionFieldPickerButton");
            Phone.WaitFor("the fuel used", () => Phone.View("field1HeaderTextView")?.Text == AppResources.SelectItemListItemFuelBurntTitle
                && double.TryParse(Phone.View("field1TextView").Text, out _) ? "" : null);

            EndRoute();
            Phone.WaitForRequest("POST /Route/" + route + "/Info 200");
            AssertRouteOrder(route);
            Assert.Empty(ActivityThread.Errors);
        }

        /// <summary>Job 5: with the adapter stopped the connection fails and counts down to a retry; Retry connects once it runs.</summary>
        [Fact, Order(310)]
        public void WithTheAdapterStoppedTheConnectionFailsAndARetryConnects()
        {
            SignedInWithACar();
            int port = StandIns.FreePort();
            Pair("OBDII=127.0.0.1:" + port);
            ChooseObdMode();
            int seconds = int.Parse(Phone.WaitForView("DrivePageStateErrorRetryInSeconds").Text);
            Phone.WaitFor("the count going down", () => int.TryParse(Phone.View("DrivePageStateErrorRetryInSeconds")?.Text, out var s) && s < seconds ? "" : null);
            Assert.NotNull(Phone.View("DrivePageErrorStateListitemSelectDevice"));

            using var adapter = StandIns.ObdAdapter(port, 0);
            Phone.Tap("DrivePageErrorStateListitemSelectRetry");
            Phone.WaitFor("connected to OBDII", () => Phone.View("DrivePageStateConnectedDeviceName")?.Text == "OBDII" ? "" : null);
            adapter.WaitForLine("] 01 0C =>", Phone.Timeout);
        }

        /// <summary>
        /// Job 6: with the API down during a drive, the route, its packages and its info are kept on disk
        /// (ANDROID_DATA_DIR) and the start page says so; once the API is back the next sync sends them in order.
        /// </summary>
        [Fact, Order(320)]
        public void DataOfADriveWithTheApiDownIsKeptOnDiskAndSentAtTheNextSync()
        {
            SignedInWithACar();
            Pair(ElmPairing);
            ConnectObd(Phone.Obd);
            StartDrive();
            Phone.Backend.StopApi();
            DriveUntil("the route started", () => RouteManager.NewRouteStarted && RouteId != Guid.Empty);
            var route = RouteId.ToString();
            DriveUntil("some distance", () => GlobalVariables.CurrentRouteData.Distance > 0.2);
            EndRoute();

            string File(string name) => System.IO.File.ReadAllText(Path.Combine(Phone.DataDir, "files", name));
            var packages = Path.Combine(Phone.DataDir, "app_Packages");
            Assert.Contains(route, File("Routes.json"));
            Assert.Contains(route, File("RoutesData.json"));
            Assert.Contains(Directory.GetFiles(packages), f => System.IO.File.ReadAllText(f).Contains(route));
            Phone.WaitFor("data unsent on the start page", () => Phone.View("DrivePageSyncStatusState")?.Text is var t
                && (t == AppResources.SynchronizationStatusNoInternetConnection || t == AppResources.SynchronizationStatusUnsynchronized) ? "" : null);

            Phone.Backend.StartApi();
            Phone.WaitForRequest("POST /Route/" + route + "/Info 200");
            AssertRouteOrder(Guid.Parse(route));
            Phone.WaitFor("synchronized", () => Phone.View("DrivePageSyncStatusState")?.Text == AppResources.SynchronizationStatusSynchronized ? "" : null);
            Assert.Equal("[]", File("RoutesData.json"));
            Assert.Empty(Directory.GetFiles(packages));
        }

        private static VM.ViewModelLocator App() => VELLATIA.Android.App.Locator;
    }
}
