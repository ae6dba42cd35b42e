/*
 * Drives the sign-in, vehicle list and add-vehicle view models through their properties and
 * commands, with fakes for their services. Dialogs and navigation land in the shared fixture's
 * lists, which each constructor clears. This is needed because xUnit builds a new test class
 * instance per test but keeps one fixture for the whole collection. The fakes answer with tasks
 * that are already complete, so the checks can follow Execute directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.VM;
using Xunit;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.Tests.Core
{
    /// <summary>B2C sign-in with e-mail and password (the configured model).</summary>
    [Collection("Core services")]
    public class SignInViewModelTests
    {
        private readonly CoreServices _services;
        private readonly List<string> _logins = new List<string>();
        private string _loginResult = "";

        public SignInViewModelTests(CoreServices services)
        {
            _services = services;
            _services.Clear();
            GlobalVariables.CurrentPlatform = MobilePlatform.Android;
        }

        /// <summary>
        /// Records each LogIn call as its arguments joined by spaces and answers with _loginResult.
        /// The successful case uses the empty result.
        /// </summary>
        private SignInViewModel NewViewModel()
        {
            var authorization = Fake<IUserAuthorizationProvider>.With((name, args) =>
            {
                if (name != "LogIn")
                    return null;
                _logins.Add(string.Join(" ", args));
                return Task.FromResult(_loginResult);
            });
            return new SignInViewModel(authorization, null);
        }

        [Fact]
        public void ButtonIsEnabledOnlyWithEmailAndPasswordAndNoOverlay()
        {
            var vm = NewViewModel();
            // With neither field set, the button starts disabled.
            vm.NavigatedTo();
            Assert.False(vm.SignInButtonEnabled);

            vm.Email = "driver@example.com";
            Assert.False(vm.SignInButtonEnabled);
            vm.Password = "secret123";
            Assert.True(vm.SignInButtonEnabled);

            // While the overlay is shown, the button stays disabled, even after the password
            // changes again.
            vm.SigningInOverlayVisible = true;
            vm.Password = "secret1234";
            Assert.False(vm.SignInButtonEnabled);
        }

        [Fact]
        public void InvalidEntryIsRefusedWithoutCallingTheServer()
        {
            var vm = NewViewModel();
            // EmailValidator refuses this address, so LogIn is never called and the generic
            // invalid-credentials text is shown.
            vm.Email = "driver@example";
            vm.Password = "secret123";

            vm.SignIn.Execute(null);

            Assert.Empty(_logins);
            Assert.Equal(new[] { AppResources.MessageBoxInvalidCredentialsContentText }, _services.Messages);
        }

        [Fact]
        public void WrongPasswordIsShownAndCleared()
        {
            // The server's B2C wrong-credentials text is shown as the generic dialog text. The
            // password is then cleared and the overlay hidden, and no page is opened.
            _loginResult = AppResources.MessageBoxInvalidLoginCredentialsB2C;
            var vm = NewViewModel();
            vm.Email = "driver@example.com";
            vm.Password = "wrongpass1";

            vm.SignIn.Execute(null);

            Assert.Equal(new[] { "driver@example.com wrongpass1" }, _logins);
            Assert.Equal(new[] { AppResources.MessageBoxInvalidCredentialsContentText }, _services.Messages);
            Assert.Equal("", vm.Password);
            Assert.False(vm.SigningInOverlayVisible);
            Assert.DoesNotContain(_services.Navigations, n => n.StartsWith("Navigate"));
        }

        [Fact]
        public void SignInFromSetupOpensTheStartPageAlone()
        {
            // The back stack names the setup page. After a successful sign-in, the start page is
            // opened and then the back stack is emptied, in that order.
            _services.PreviousPage = PageNames.SetupPage;
            var vm = NewViewModel();
            vm.Email = "driver@example.com";
            vm.Password = "secret123";

            vm.SignIn.Execute(null);

            Assert.Empty(_services.Messages);
            Assert.Equal(new[] { "Navigate " + PageNames.StartPage, "PopAllFromBackstack" }, _services.Navigations);
        }
    }

    /// <summary>The vehicle list allows at most 3 vehicles.</summary>
    [Collection("Core services")]
    public class SelectVehicleViewModelTests
    {
        private readonly CoreServices _services;

        public SelectVehicleViewModelTests(CoreServices services)
        {
            _services = services;
            _services.Clear();
        }

        /// <summary>
        /// Vehicles is a property, so the fake answers its getter, get_Vehicles. The other services
        /// are passed as null.
        /// </summary>
        private static SelectVehicleViewModel WithVehicles(int count)
        {
            var vehicles = Enumerable.Range(0, count).Select(i => new VehicleModel { Id = Guid.NewGuid(), Model = "Car" + i }).ToList();
            var provider = Fake<IVehicleDataProvider>.With((name, args) => name == "get_Vehicles" ? vehicles : null);
            return new SelectVehicleViewModel(null, provider, null);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(2, true)]
        [InlineData(3, false)]
        public async Task AddingIsEnabledBelowThreeVehicles(int count, bool enabled)
        {
            var vm = WithVehicles(count);

            await vm.NavigatedTo();

            // The add button is enabled for 0 to 2 vehicles, and the empty-list notice shows only
            // for 0.
            Assert.Equal(enabled, vm.AddCarEnabled);
            Assert.Equal(count == 0, vm.NoCarsVisibility);
        }

        [Fact]
        public void FourthVehicleIsRefusedAndThirdOpensTheForm()
        {
            // With 3 vehicles the command shows the limit message and does not navigate. With 2 it
            // opens the form. The lists are not cleared in between, so the first step's message is
            // still the only one.
            WithVehicles(3).AddVehicle.Execute(null);
            Assert.Equal(new[] { AppResources.MessageBoxOnly3CarsAllowed }, _services.Messages);
            Assert.Empty(_services.Navigations);

            WithVehicles(2).AddVehicle.Execute(null);
            Assert.Equal(new[] { "Navigate " + PageNames.AddEditCarPage }, _services.Navigations);
        }
    }

    /// <summary>The add-vehicle form: which fields it needs, and what it sends.</summary>
    [Collection("Core services")]
    public class AddEditVehicleViewModelTests
    {
        private readonly CoreServices _services;
        private readonly List<VehicleModel> _added = new List<VehicleModel>();
        private Exception _addFailure;

        public AddEditVehicleViewModelTests(CoreServices services)
        {
            _services = services;
            _services.Clear();
        }

        private AddEditVehicleViewModel NewViewModel()
        {
            // Each AddVehicle call is recorded before it is answered, so a refused vehicle still
            // appears in _added. _addFailure selects a failed task instead of a completed one.
            var api = Fake<IInstanceApiConnector>.With((name, args) =>
            {
                if (name != "AddVehicle")
                    return null;
                _added.Add((VehicleModel)args[0]);
                return _addFailure == null ? Task.CompletedTask : Task.FromException(_addFailure);
            });
            var trie = Fake<IAvailableTrieListProvider>.With((name, args) => null);
            return new AddEditVehicleViewModel(api, Fake<IVehicleDataProvider>.With((name, args) => null), null, trie);
        }

        [Fact]
        public void SavingNeedsMakeModelYearInRangeAndFuel()
        {
            // Each field enables the next: make, then model, then year. The save button also needs
            // a fuel type.
            var vm = NewViewModel();
            Assert.False(vm.IsModelInputEnabled);

            vm.Make = "Skoda";
            Assert.True(vm.IsModelInputEnabled);
            vm.Model = "Octavia";
            Assert.True(vm.IsYearInputEnabled);
            vm.ProductionYear = "2015";
            Assert.False(vm.AddVehicleButtonEnabled);
            vm.FuelType = 3;
            Assert.True(vm.AddVehicleButtonEnabled);

            // 1899 and two years ahead are refused, while next year is allowed. Text that is not a
            // number is wiped to an empty string, and so is an engine size that includes a unit.
            vm.ProductionYear = "1899";
            Assert.False(vm.AddVehicleButtonEnabled);
            vm.ProductionYear = (DateTime.Now.Year + 1).ToString();
            Assert.True(vm.AddVehicleButtonEnabled);
            vm.ProductionYear = (DateTime.Now.Year + 2).ToString();
            Assert.False(vm.AddVehicleButtonEnabled);
            vm.ProductionYear = "twenty";
            Assert.Equal("", vm.ProductionYear);
            Assert.False(vm.AddVehicleButtonEnabled);
            vm.Engine = "1.6 l";
            Assert.Equal("", vm.Engine);
        }

        [Fact]
        public void ValidVehicleIsSentAndTheFormCloses()
        {
            var vm = NewViewModel();
            vm.Make = "Skoda";
            vm.Model = "Octavia";
            vm.ProductionYear = "2015";
            vm.FuelType = 3;
            vm.Engine = "1.6";

            vm.AddCarCommand.Execute(null);

            // Fuel type 3 is sent as LPG and the engine size 1.6 litres as 1600. The form closes
            // with GoBack once the call completes.
            var sent = Assert.Single(_added);
            Assert.Equal(new object[] { "Skoda", "Octavia", 2015, FuelTypes.LPG, "1600" },
                new object[] { sent.Manufacturer, sent.Model, sent.ProductionDate.Year, sent.FuelTypeEnum, sent.Engine });
            Assert.Equal(new[] { "GoBack" }, _services.Navigations);
        }

        [Fact]
        public void ServerRefusalOfAFourthVehicleIsShown()
        {
            // A BadRequestException from AddVehicle is shown as the three-vehicle limit message,
            // and the form stays open.
            _addFailure = new BadRequestException("Bad Request.", null);
            var vm = NewViewModel();
            vm.Make = "Skoda";
            vm.Model = "Octavia";
            vm.ProductionYear = "2015";
            vm.FuelType = 1;

            vm.AddCarCommand.Execute(null);

            Assert.Single(_added);
            Assert.Equal(new[] { AppResources.MessageBoxOnly3CarsAllowed }, _services.Messages);
            Assert.Empty(_services.Navigations);
        }
    }
}
