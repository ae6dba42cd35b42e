/*
 * Drives the app's overview page after the earlier jobs on the same app. Starting a drive with the
 * ELM adapter paired opens the errors tab with the adapter's trouble code. The test then adds a
 * second car and compares the overview's figures for the first car with the API's own statistics.
 * It checks that the second car shows empty states, opens the first car's last route, and deletes
 * the second car so that one car is left again.
 */
using System.Linq;
using Android.App;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>
        /// Waits for the view rather than reading it once, so a missing view fails with the screen
        /// dump instead of a null reference.
        /// </summary>
        private string Text(string id) => Phone.WaitForView(id).Text;

        /// <summary>
        /// Job 9: a drive of a car whose trouble code is known opens the overview on its errors tab (the navigation
        /// parameter): the code and its description, none remembered. The overview shows the API's statistics of the car
        /// in the chosen (metric) units, another car picked has none; the routes list opens a trip's details.
        /// </summary>
        [Fact, Order(600)]
        public void TheOverviewShowsTheApisStatisticsTheRoutesAndTheTroubleCodes()
        {
            Pair(ElmPairing);
            ConnectObd(Phone.Obd);
            Phone.Tap("ButtonStartDrive");
            Phone.WaitForActivity("OverviewActivity");
            // The statistics layout is absent because the navigation parameter opened the errors
            // tab, not the statistics one.
            Assert.Null(Phone.View("linearLayoutStatistics"));
            // P0133 is the code the ObdAdapter was started with in Phone's constructor (--dtc
            // P0133).
            Assert.Equal(("P0133", "O2 Sensor Circuit Slow Response (Bank 1 Sensor 1)"), (Text("textView_errorCode"), Text("textView_errorDescription")));
            Phone.WaitForView("emptystate_textViewErrors_rememberedHeader");
            ActivityThread.Back();
            Phone.WaitForActivity("DashboardActivity");
            EndRoute();

            OpenMenu();
            Phone.Tap("ListItemCarManager");
            AddCar("Fiat", "Panda", "2010", 1);
            // Waits until both cars are listed before leaving, so the overview's car picker has
            // the second car.
            Rows(2);
            Phone.Tap("ButtonActionBarUpButton");
            OpenMenu();
            Phone.Tap("ListItemOverview");
            var car = GlobalVariables.Vehicle;
            // Reads the same statistics straight from the API, blocking on the task, as the
            // expected values.
            var api = SimpleIoc.Default.GetInstance<ICommonApiConnector>().GetVehicleStatistics(car.Id).GetAwaiter().GetResult();
            Assert.Equal(car.ToString(), Text("button_select_car"));
            // The app formats distance and speed to one decimal and fuel to two, with metric units
            // (km, l).
            Assert.Equal((api["Distance"].Value.ToString("0.0"), "km", api["FuelBurnt"].Value.ToString("0.00"), "l", api["OBDSpeed"].Value.ToString("0.0")),
                (Text("textViewDistanceDrivenValue"), Text("textViewDistanceDrivenUnit"), Text("textViewFuelConsumedValue"),
                 Text("textViewFuelConsumedUnit"), Text("textViewAverageSpeedValue")));

            Phone.Tap("button_select_car");
            // Each choice's first line is make and model, as in the start page's "Skoda
            // Superb\nWA12345".
            Assert.Equal("Fiat Panda", Phone.WaitForDialog().Choices[1].Split('\n')[0]);
            ActivityThread.AnswerDialog(1);
            Phone.WaitForView("emptystate_linearLayoutStatistics");
            Phone.Tap("tab:Routes");
            Phone.WaitForView("emptystate_frameLayoutRoutes");
            Phone.Tap("tab:Errors");
            Assert.Null(Phone.View("textView_errorCode"));

            Phone.Tap("button_select_car");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
            Phone.Tap("tab:Routes");
            var trips = SimpleIoc.Default.GetInstance<IRouteManager>().RoutesHistoryData[car.Id];
            // Waits until the list shows one route_subtitle row for each entry of the car's route
            // history, then returns those rows.
            var rows = Phone.WaitFor(trips.Count + " routes", () => Phone.Screen().Where(v => v.Id == "route_subtitle").ToList() is var r && r.Count == trips.Count ? r : null);
            ActivityThread.ItemClick("list_frameLayoutRoutes", rows.Count - 1);
            Phone.WaitForActivity("RouteDetailsActivity");
            // A row's text is the trip's distance followed by its duration in brackets, as the
            // details page shows them.
            Assert.Equal(rows.Last().Text, Text("distanceDrivenValue") + " (" + Text("timeDriven") + ")");
            Assert.Equal(trips.Last().ApiModel.DateTime.ToString("t"), Text("routeStartTime"));

            // The route details and overview pages use different up-button ids, so each page is
            // left with its own id.
            Phone.Tap("buttonActionBarUp");
            Phone.Tap("button_actionbar_up");
            OpenMenu();
            Phone.Tap("ListItemCarManager");
            // Row 1 is the Fiat added above, which leaves only the Skoda for the later jobs.
            DeleteCar(1);
            Phone.Tap("ButtonActionBarUpButton");
            Phone.WaitForActivity("NewRouteActivity");
        }
    }
}
