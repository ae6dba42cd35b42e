/*
 * Tests the app's connectors against the ApiServer and azurite provided by the Backend class
 * fixture. SignIn writes the personal code candidate and the driver id to the shared static
 * settings, and the later connector calls in the same test depend on those values. Dispose resets
 * both keys and the personal code, so each test starts signed out whatever the one before it did.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters.Android;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Mocks;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using Xunit;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.Tests.Api
{
    /// <summary>
    /// The app's API client side (001 HttpClient under 003's connectors, 001 BlobAdapter) against the
    /// ApiServer and azurite, started on free ports.
    /// </summary>
    [Collection("Core services")]
    public class ApiConnectorTests : IClassFixture<Backend>, IDisposable
    {
        private readonly Backend _backend;
        private readonly B2CApiConnector _b2c;
        private readonly CommonApiConnector _common;

        public ApiConnectorTests(Backend backend)
        {
            _backend = backend;
            // One client serves both connectors, so they share whatever the sign-in leaves in the
            // settings.
            var http = new HttpClient(new InternetConnectionTypeRecognizerMock());
            _b2c = new B2CApiConnector(http, null);
            _common = new CommonApiConnector(http, null);
        }

        // Signs in as B2CUserAuthorizationProvider.LogIn does: the code is the candidate until ids arrive.
        private async Task<IdsBatch> SignIn()
        {
            // Step one exchanges email and password for a personal code. It is stored only as a
            // candidate until SetPersonalCode confirms it and returns the ids.
            var code = await _b2c.GetPersonalCode(new GetPersonalCodeModel { Email = Backend.Email, Password = Backend.Password });
            StaticClasses.Settings.Write(SettingsKeys.PersonalCodeCandidate, code);
            var ids = await _b2c.SetPersonalCode(code);
            // Later driver calls are routed by this id, as the /Driver/{id}/Vehicles line checked
            // below shows.
            StaticClasses.Settings.Write(SettingsKeys.DriverId, ids.Ids["driver"]);
            return ids;
        }

        [Fact]
        public async Task SignInGivesThePersonalCodeAndIdsAndAWrongPasswordIsRefused()
        {
            // A wrong password fails before any code or id is written.
            await Assert.ThrowsAsync<WrongCredentialsException>(() =>
                _b2c.GetPersonalCode(new GetPersonalCodeModel { Email = Backend.Email, Password = "wrong" }));

            var ids = await SignIn();

            Assert.NotEqual(Guid.Empty, ids.Ids["person"]);
            Assert.NotEqual(Guid.Empty, ids.Ids["company"]);
            // The code now opens the driver's own data.
            Assert.Empty(await _b2c.GetVehicles());
            // Confirms on the server's log that the request used the new driver id and succeeded.
            _backend.Api.WaitForLine("GET /Driver/" + ids.Ids["driver"] + "/Vehicles 200", TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task ACompanyDriverSignsInByPersonalCodeAndGetsTheCompanyVehicles()
        {
            var ids = await SignIn();
            // The same code then serves as the company driver's login.
            var code = StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCodeCandidate);
            await _b2c.AddVehicle(new VehicleModel { Manufacturer = "Iveco", Model = "Daily" });
            var b2b = new B2BApiConnector(new HttpClient(new InternetConnectionTypeRecognizerMock()), new DeviceDataProvider());
            var vehicles = new VehicleDataProvider(b2b, _common, null);
            // Registered only for this test and unregistered in finally, so no other test sees the
            // registration.
            SimpleIoc.Default.Register<IInsightsManager>(() => new InsightsManager(null, null, null));
            try
            {
                var login = new B2BUserAuthorizationProvider(vehicles, new DriverAveragesProvider(_common), b2b, _common, null, null);

                // LogIn reports failure as the message text and success as "", which is why both
                // are compared as strings.
                Assert.Equal(AppResources.MessageBoxInvalidLoginCredentialsB2B, await login.LogIn("WRONG-CODE"));
                Assert.False(login.LoggedIn);

                Assert.Equal("", await login.LogIn(code));
                Assert.True(login.LoggedIn);
                Assert.Equal(ids.Ids["mobile"], StaticClasses.Settings.Read<Guid>(SettingsKeys.DeviceId));
                Assert.Equal("Daily", Assert.Single(vehicles.Vehicles).Model);
                _backend.Api.WaitForLine("GET /Company/" + ids.Ids["company"] + "/Vehicle 200", TimeSpan.FromSeconds(5));
            }
            finally
            {
                SimpleIoc.Default.Unregister<IInsightsManager>();
                // Removes the added vehicle, because the class fixture keeps the account, and the
                // sign-in test expects no vehicles.
                foreach (var vehicle in await _b2c.GetVehicles())
                    await _b2c.RemoveVehicle(vehicle);
            }
        }

        [Fact]
        public async Task AFileUploadedThroughTheBlobAdapterArrives()
        {
            await SignIn();
            var blobs = new BlobAdapter(new ApplicationDataAdapter(), new Zipper(), _common);
            // A GUID in the name keeps repeated runs from reading an older blob of the same name.
            var name = "2026-01-01_" + Guid.NewGuid().ToString("N") + "_Android.txt";

            Assert.True(await blobs.SendFile(new MemoryStream(Encoding.UTF8.GetBytes("log line")), name, "mobilelogs", null));

            var sas = await _common.GetBlobSasUrl("mobilelogs");
            // The SAS URL addresses the container, so the blob name goes in before the query, as
            // .../mobilelogs?sig becomes .../mobilelogs/name?sig.
            var blob = sas.Insert(sas.IndexOf('?'), "/" + name);
            using (var reader = new System.Net.Http.HttpClient())
                Assert.Equal("log line", await reader.GetStringAsync(blob));
        }

        public void Dispose()
        {
            // Clears the sign-in state so the next test begins without a code or driver id.
            StaticClasses.Settings.Reset(SettingsKeys.PersonalCodeCandidate);
            StaticClasses.Settings.Reset(SettingsKeys.DriverId);
            StaticClasses.Settings.Reset(SettingsKeys.PersonalCode);
        }
    }
}
