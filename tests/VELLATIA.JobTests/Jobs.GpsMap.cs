using System.Linq;
using Android.App;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>The scripts run on the shown map page so far, once the last one is as wanted.</summary>
        private string[] MapScripts(string last) =>
            Phone.WaitFor("map script " + last, () => ActivityThread.WebContent("webview").Scripts is var s && s.LastOrDefault() == last ? s.ToArray() : null);

        private void WaitForOverlay(bool shown) =>
            Phone.WaitFor("no-signal overlay " + shown, () => (Phone.View("frameLayout_noGpsSignal") != null) == shown ? "" : null);

        /// <summary>
        /// Job 8: a GPS-only drive (no adapter): the dashboard shows GPS speed, trip time and distance; the map page built
        /// from the embedded web content follows the fixes; a lost fix shows the no-signal overlay; the large map zooms and
        /// its centring button follows a drag; the route, its GPS data and its info reach the API.
        /// </summary>
        [Fact, Order(500)]
        public void AGpsDriveFollowsTheFixesOnTheMapAndIsSent()
        {
            Phone.Tap("DrivePageListItemDrivingMode");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(1);
            Assert.Equal("GPS", Phone.WaitForView("DrivePageListItemDrivingModeName").Text);
            var seen = Phone.Requests.Length;
            Phone.Tap("ButtonStartDrive");
            Phone.WaitForActivity("DashboardActivity");
            Assert.Equal(new[] { "setAndroid()", "setLockedZoomLevel()" }, MapScripts("setLockedZoomLevel()"));
            var page = ActivityThread.WebContent("webview").Page;
            Assert.Contains("Leaflet 1.9.4", page);
            Assert.Contains("function setCenter(lat, lon, center)", page);
            WaitForOverlay(true);

            for (var i = 0; i < 4; i++) ActivityThread.FeedLocation(52.2297 + i * 0.0005, 21.0122, 50);
            MapScripts("setCenter('52.2312', '21.0122', '1')");
            WaitForOverlay(false);
            Phone.WaitFor("GPS speed, trip time and distance", () => Phone.View("centralFieldTextView").Text == "50"
                && Phone.View("field1TextView").Text == "0:00" && Phone.View("field2TextView").Text != "n/a" ? "" : null);
            var route = Phone.WaitFor("the route's GPS flag", () => Phone.Requests.Skip(seen).FirstOrDefault(l => l.EndsWith("/SetGps 200")))
                .Split(' ')[1].Replace("/SetGps", "");
            ActivityThread.FeedLocation(52.2317, 21.0122, 30, 200);
            WaitForOverlay(true);

            Phone.Tap("mapIsSmallButton");
            Phone.WaitForActivity("MapActivity");
            MapScripts("setUnlockedZoomLevel()");
            ActivityThread.FeedLocation(52.2322, 21.0122, 50);
            MapScripts("setCenter('52.2322', '21.0122', '1')");
            Assert.Null(Phone.View("frameLayout_noGpsSignal"));
            VELLATIA.Android.App.Locator.Main.NotificationFromScriptOccured("leaflet_dragstart").Wait();
            MapScripts("disableCentering()");
            Phone.Tap("centerMapReserveButton");
            MapScripts("enableCentering()");
            Phone.WaitFor("the centring button gone", () => Phone.View("centerMapReserveButton") == null ? "" : null);

            ActivityThread.Back();
            Phone.WaitForActivity("DashboardActivity");
            MapScripts("setLockedZoomLevel()");
            ActivityThread.Back();
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
            Phone.WaitForActivity("NewRouteActivity");
            Phone.WaitForRequest("POST " + route + "/Info 200");
            Phone.WaitForRequest("POST " + route + "/Data/mini 200");
        }
    }
}
