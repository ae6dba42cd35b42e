using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.BL.Interfaces;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>The driver's vehicles on the API, read as another phone of the driver would (the app's connector).</summary>
        private static List<VehicleModel> ApiVehicles() =>
            SimpleIoc.Default.GetInstance<IInstanceApiConnector>().GetVehicles().GetAwaiter().GetResult();

        /// <summary>The models the car list shows, top down, once it shows count rows.</summary>
        private string[] Rows(int count) =>
            Phone.WaitFor(count + " rows", () => Phone.Screen().Where(v => v.Id == "MRLetter").Select(v => v.Text).ToArray() is var rows
                && rows.Length == count ? rows : null);

        /// <summary>Fills the add page (fuel: an item of the fuel type dialog) and saves.</summary>
        private void AddCar(string make, string model, string year, int fuel, bool save = true)
        {
            Phone.Tap("AddVehicleButton");
            Phone.Type("EditCarListItemMakeField", make);
            Phone.Type("EditCarListItemModelField", model);
            Phone.Type("EditCarListItemYearField", year);
            Phone.Tap("EditCarListItemFuelType");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(fuel);
            if (save) Phone.Tap("ButtonActionBarCheck");
        }

        /// <summary>Opens row n of the car list and deletes that car.</summary>
        private void DeleteCar(int n)
        {
            ActivityThread.ItemClick("VehicleListView", n);
            Phone.Tap("ButtonActionBarDelete");
            Answer(AppResources.DeleteVehiclePagePopupHeader, 1, "ProgressBarFrameLayout");
            Phone.WaitForActivity("ManageVehiclesActivity");
        }

        /// <summary>Job 4: the car manager lists the API's cars; a car is added (advanced fields too), edited and deleted.</summary>
        [Fact, Order(200)]
        public void VehiclesAreAddedEditedAndDeleted()
        {
            OpenMenu();
            Phone.Tap("ListItemCarManager");
            Phone.WaitForView("EmptyStateLinearLayout");

            AddCar("Skoda", "Octavia", "2015", 0, false);
            ActivityThread.Check("ButtonToogleShowAdvanced", true);
            Phone.Type("EditCarListItemPlateNumbersField", "WA12345");
            Phone.Type("EditCarListItemVinNumberField", "TMBJJ7NE8F0123456");
            Phone.Type("EditCarListItemEngineCapacityField", "1.6");
            Phone.Type("EditCarListItemEnginePowerField", "110");
            Phone.Tap("ButtonActionBarCheck");
            Assert.Equal(new[] { "Octavia" }, Rows(1));
            Assert.Null(Phone.View("EmptyStateLinearLayout"));
            var car = Assert.Single(ApiVehicles());
            Assert.Equal(("Skoda", "WA12345", "TMBJJ7NE8F0123456", "1600", (short?)110, 2015, "gasoline"),
                (car.Manufacturer, car.RegistrationNumber, car.VIN, car.Engine, car.EnginePower, car.ProductionDate.Year, car.FuelType.ToLower()));

            ActivityThread.ItemClick("VehicleListView", 0);
            Phone.Type("EditCarListItemModelField", "");
            Assert.False(Phone.View("ButtonActionBarCheck").Enabled);
            Phone.Type("EditCarListItemModelField", "Superb");
            Phone.Tap("ButtonActionBarCheck");
            Assert.Equal(new[] { "Superb" }, Rows(1));
            Assert.Equal("Superb", Assert.Single(ApiVehicles()).Model);

            AddCar("Fiat", "Panda", "2010", 1);
            Assert.Equal(new[] { "Superb", "Panda" }, Rows(2));
            DeleteCar(1);
            Assert.Equal(new[] { "Superb" }, Rows(1));
            Assert.Equal("Superb", Assert.Single(ApiVehicles()).Model);
        }

        /// <summary>
        /// Job 4: a car registered elsewhere without gears or fuel opens with the pickers at their placeholder, not at the
        /// car edited before, and is saved without them; a delete the API misses keeps the page open.
        /// </summary>
        [Fact, Order(205)]
        public void EditingACarWithoutGearsKeepsNoEarlierChoiceAndAFailedDeleteKeepsThePage()
        {
            var api = SimpleIoc.Default.GetInstance<IInstanceApiConnector>();
            api.AddVehicle(new VehicleModel { Manufacturer = "Opel", Model = "Astra", GearCount = 6, GearBoxType = "manual", FuelTypeEnum = FuelTypes.Diesel }).Wait();
            api.AddVehicle(new VehicleModel { Manufacturer = "Opel", Model = "Corsa", ProductionDate = new DateTime(2018, 1, 1) }).Wait();
            ActivityThread.ItemClick("VehicleListView", 0);
            Phone.Tap("ButtonActionBarCheck");
            Assert.Equal(new[] { "Superb", "Astra", "Corsa" }, Rows(3));

            ActivityThread.ItemClick("VehicleListView", 1);
            Assert.Equal(AppResources.AddCarPageFuelTypeDiesel, Phone.WaitForView("EditCarListItemFuelTypeDescription").Text);
            Phone.Tap("ButtonActionBarClose");
            ActivityThread.ItemClick("VehicleListView", 2);
            Assert.Equal(AppResources.AddCarPageListPickerSelectValue, Phone.WaitForView("EditCarListItemFuelTypeDescription").Text);
            Assert.False(Phone.View("ButtonActionBarCheck").Enabled);
            Phone.Tap("EditCarListItemFuelType");
            Phone.WaitForDialog();
            ActivityThread.AnswerDialog(0);
            Phone.Tap("ButtonActionBarCheck");
            Rows(3);
            var corsa = ApiVehicles().Single(v => v.Model == "Corsa");
            Assert.Equal((null, null, "gasoline"), (corsa.GearCount, corsa.GearBoxType, corsa.FuelType.ToLower()));

            ActivityThread.ItemClick("VehicleListView", 2);
            Phone.Tap("ButtonActionBarDelete");
            Phone.Backend.StopApi();
            Answer(AppResources.DeleteVehiclePagePopupHeader, 1, "ProgressBarFrameLayout");
            Assert.Equal(AppResources.MessageBoxNoInternetConnectionPleaseEnsure, Phone.WaitForDialog().Message);
            ActivityThread.AnswerDialog(0);
            Phone.Backend.StartApi();
            Assert.Equal("AddVehicleActivity", Phone.Activity);
            Phone.Tap("ButtonActionBarClose");
            DeleteCar(2);
            DeleteCar(1);
            Assert.Equal(new[] { "Superb" }, Rows(1));
        }

        /// <summary>
        /// Job 4: three cars at most: the add button goes off at three, and a car saved after another phone added the
        /// third is refused with the app's message. One car is left, and the start page drives it (the drive job uses it).
        /// </summary>
        [Fact, Order(210)]
        public void AFourthVehicleIsRefusedAndTheStartPageShowsTheOneLeft()
        {
            AddCar("Fiat", "Panda", "2010", 1);
            AddCar("Opel", "Astra", "2012", 2);
            Assert.Equal(new[] { "Superb", "Panda", "Astra" }, Rows(3));
            Assert.False(Phone.View("AddVehicleButton").Enabled);
            DeleteCar(2);

            AddCar("Fiat", "500", "2020", 0, false);
            SimpleIoc.Default.GetInstance<IInstanceApiConnector>().AddVehicle(new VehicleModel { Manufacturer = "Opel", Model = "Corsa" }).Wait();
            Phone.Tap("ButtonActionBarCheck");
            Assert.Equal(AppResources.MessageBoxOnly3CarsAllowed, Phone.WaitForDialog().Message);
            ActivityThread.AnswerDialog(0);
            Assert.Equal(new[] { "Superb", "Panda", "Corsa" }, ApiVehicles().Select(v => v.Model));

            SimpleIoc.Default.GetInstance<IInstanceApiConnector>().RemoveVehicle(ApiVehicles().Last()).Wait();
            Phone.Tap("ButtonActionBarClose");
            DeleteCar(1);
            Assert.Equal(new[] { "Superb" }, Rows(1));
            Phone.Tap("ButtonActionBarUpButton");
            Phone.Tap("DrivePageListItemCar");
            Assert.Equal("Skoda Superb\nWA12345", Phone.WaitForDialog().Choices[0]);
            ActivityThread.AnswerDialog(0);
            Phone.WaitFor("the car on the start page", () => Phone.View("DrivePageListItemCarName")?.Text == "Skoda Superb" ? "" : null);
        }
    }
}
