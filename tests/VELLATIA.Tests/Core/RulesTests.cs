/*
 * Covers the form validators, the unit converter, the start-up version check and the smart
 * adapter's frame check, each run against fakes or the in-memory settings. Validators report a
 * failure by throwing ValidationException from their constructors, so a single helper turns that
 * into a message. The classes that touch settings join the shared collection, whose fixture keeps
 * settings in memory. Values written there, such as the unit choice or the last known minimal
 * versions, carry over between the tests of a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.BL.Validators;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;
using Xunit;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.Tests.Core
{
    /// <summary>
    /// The sign-in, registration and connection forms' checks; a check passes when it throws nothing.
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// Returns null when the validator's constructor returns normally, otherwise the
        /// ValidationException message. Any other exception is not caught and fails the test.
        /// </summary>
        private static string Failure(Action validate)
        {
            try
            {
                validate();
                return null;
            }
            catch (ValidationException ex)
            {
                return ex.Message;
            }
        }

        [Fact]
        public void SignInAndRecoveryChecks()
        {
            // An empty address has its own message. The address with no dot after the @ and the
            // one with a doubled dot both fail with the not-valid message.
            Assert.Null(Failure(() => new EmailValidator("driver@example.com")));
            Assert.Equal(AppResources.MessageBoxEmailCannotBeEmpty, Failure(() => new EmailValidator("")));
            Assert.Equal(AppResources.MessageBoxEmailNotValid, Failure(() => new EmailValidator("driver@example")));
            Assert.Equal(AppResources.MessageBoxEmailNotValid, Failure(() => new EmailValidator("dri..ver@example.com")));
            // An 8-character password containing a digit passes. Letters only, 4 characters or 21
            // characters all fail with the same message.
            Assert.Null(Failure(() => new PasswordValidator("abcdefg1")));
            Assert.Equal(AppResources.MessageBoxPasswordNotValid, Failure(() => new PasswordValidator("abcdefgh")));
            Assert.Equal(AppResources.MessageBoxPasswordNotValid, Failure(() => new PasswordValidator("abc1")));
            Assert.Equal(AppResources.MessageBoxPasswordNotValid, Failure(() => new PasswordValidator("abcdefghij1234567890x")));
            Assert.Null(Failure(() => new DriverCodeValidator("123456789")));
            // A driver code of 8 digits and one containing a letter get different messages.
            Assert.Equal(AppResources.MessageBoxDriverCode9Digits, Failure(() => new DriverCodeValidator("12345678")));
            Assert.Equal(AppResources.MessageBoxDriverCodeOnlyNumbers, Failure(() => new DriverCodeValidator("12345678a")));
        }

        [Fact]
        public void RegistrationChecks()
        {
            // The four-argument form takes an e-mail, a name, a surname and an 8-digit adapter
            // number. A hyphenated name is refused as not only letters. The three-argument form
            // compares two passwords.
            Assert.Null(Failure(() => new DriverRegisterValidator("anna@example.com", "Anna", "Smith", "12345678")));
            Assert.Equal(AppResources.MessageBoxEmailNotValid, Failure(() => new DriverRegisterValidator("anna", "Anna", "Smith", "12345678")));
            Assert.Equal(AppResources.MessageBoxNameOrSurnameOnlyLetters, Failure(() => new DriverRegisterValidator("anna@example.com", "Anne-Marie", "Smith", "12345678")));
            Assert.Equal(AppResources.MessageBoxNameOrSurnameNotEntered, Failure(() => new DriverRegisterValidator("anna@example.com", "Anna", null, "12345678")));
            Assert.Equal(AppResources.MessageBoxAdapterNumber8Digits, Failure(() => new DriverRegisterValidator("anna@example.com", "Anna", "Smith", "1234567")));
            Assert.Equal(AppResources.MessageBoxAdapterNumberInvalid, Failure(() => new DriverRegisterValidator("anna@example.com", "Anna", "Smith", "1234567a")));
            Assert.Equal(AppResources.MessageBoxBothPasswordsMustMatch, Failure(() => new DriverRegisterValidator("anna@example.com", "abcdefg1", "abcdefg2")));
        }

        [Fact]
        public void AdapterAddressChecks()
        {
            Assert.Null(Failure(() => new IPAddressValidator("192.168.0.10")));
            // An octet above 255 and an address with three parts fail. The port is refused at 0
            // and at 65536.
            Assert.NotNull(Failure(() => new IPAddressValidator("256.1.1.1")));
            Assert.NotNull(Failure(() => new IPAddressValidator("10.0.0")));
            Assert.Null(Failure(() => new IPPortValidator("35000")));
            Assert.NotNull(Failure(() => new IPPortValidator("0")));
            Assert.NotNull(Failure(() => new IPPortValidator("65536")));
        }
    }

    [Collection("Core services")]
    public class UnitConversionTests
    {
        /// <summary>
        /// The unit choice is written before the converter is built, and it stays in the shared
        /// in-memory settings for later tests.
        /// </summary>
        private static ApplicationUnitsConverter ConverterFor(ApplicationUnits stored)
        {
            StaticClasses.Settings.Write(SettingsKeys.ApplicationUnits, stored);
            return new ApplicationUnitsConverter();
        }

        [Fact]
        public void ImperialConvertsReadingsAndAverages()
        {
            var units = ConverterFor(ApplicationUnits.Imperial);

            // The conversions traced: 100 °C is 100*9/5+32 = 212 °F, 100 km/h is 62.14 mph, 8
            // l/100km is 235.21/8 = 29.40 mpg, 50 l is 13.21 US gallons and 10 km is 6.21 miles.
            Assert.Equal(212, units.ConvertValue(ObdDataType.CoolantTemperature, 100), 2);
            Assert.Equal(62.14, units.ConvertValue(ObdDataType.Speed, 100), 2);
            Assert.Equal(29.40, units.ConvertValue(AveragesNames.FuelConsumptionPer100km, 8), 2);
            Assert.Equal(13.21, units.ConvertValue(AveragesNames.FuelBurnt, 50), 2);
            Assert.Equal(6.21, units.ConvertValue(AveragesNames.TraveledDistance, 10), 2);
            Assert.Equal(new[] { "°F", "mph", "mpg", "gal/h" },
                new[] { units.GetTemperature(), units.GetSpeed(), units.GetFuelConsumptionPerDistance(), units.GetFuelConsumptionPerTime() });
        }

        [Fact]
        public void MetricKeepsValues()
        {
            var units = ConverterFor(ApplicationUnits.Metric);

            Assert.Equal(100, units.ConvertValue(ObdDataType.CoolantTemperature, 100));
            Assert.Equal(8, units.ConvertValue(AveragesNames.FuelConsumptionPer100km, 8));
            Assert.Equal(new[] { "°C", "km/h", "l/100km", "l" },
                new[] { units.GetTemperature(), units.GetSpeed(), units.GetFuelConsumptionPerDistance(), units.GetVolume() });
        }

        [Fact]
        public void UnsetUnitsAreTakenFromTheRegionAndKept()
        {
            // Writing Unset makes the converter choose units from the machine's region, set
            // GlobalVariables.Units and store the choice. The expected value therefore depends on
            // the region of the machine running the test.
            ConverterFor(ApplicationUnits.Unset);

            var expected = System.Globalization.RegionInfo.CurrentRegion.IsMetric ? ApplicationUnits.Metric : ApplicationUnits.Imperial;
            Assert.Equal(expected, GlobalVariables.Units);
            Assert.Equal(expected, StaticClasses.Settings.Read<ApplicationUnits>(SettingsKeys.ApplicationUnits));
        }
    }

    /// <summary>The start-up check of the installed version against the API's minimal version.</summary>
    [Collection("Core services")]
    public class VersionComparisonTests
    {
        /// <summary>
        /// Builds the comparer over three fakes and blocks on its task. A null server list makes
        /// the API call return a failed task, as when the server is down. The device reports the
        /// version followed by the platform name. The connection type is answered through its
        /// property getter, get_ConnectionType.
        /// </summary>
        private static int Check(string installed, Dictionary<MobilePlatform, string> server, InternetConnectionType connection = InternetConnectionType.WiFi)
        {
            GlobalVariables.CurrentPlatform = MobilePlatform.Android;
            var api = Fake<ICommonApiConnector>.With((name, args) => name != "GetMinimalSupportedMobileVersion" ? null
                : server == null ? Task.FromException<Dictionary<MobilePlatform, string>>(new Exception("server down")) : Task.FromResult(server));
            var device = Fake<IDeviceDataProvider>.With((name, args) => name == "GetApplicationVersion" ? installed + " Android" : null);
            var network = Fake<IInternetConnectionTypeRecognizer>.With((name, args) => name == "get_ConnectionType" ? (object)connection : null);
            return new ApplicationVersionComparer(api, device, network).CheckApiVersionCompatibileTask().Result;
        }

        private static Dictionary<MobilePlatform, string> Minimal(string android)
        {
            return new Dictionary<MobilePlatform, string> { { MobilePlatform.Android, android }, { MobilePlatform.IPhone, "9.0" } };
        }

        [Theory]
        [InlineData("1.4.2", "1.4.0", 1)]
        [InlineData("1.4.2", "1.4.2", 1)]
        [InlineData("1.9.0", "1.10.0", -1)]
        [InlineData("2.0", "1.10.5", 1)]
        public void InstalledVersionIsComparedNumerically(string installed, string minimal, int expected)
        {
            // Versions are compared part by part as numbers, so 1.9.0 is below 1.10.0, and 2.0 is
            // above 1.10.5 on its first part.
            Assert.Equal(expected, Check(installed, Minimal(minimal)));
        }

        [Fact]
        public void LastKnownMinimumIsUsedOffline()
        {
            // These calls must run in this order. The first stores 1.5 as the last known Android
            // minimum. The next two fall back to it when the server fails, whether offline or on
            // Wi-Fi. Once the stored list lacks Android, the result is 0.
            Assert.Equal(-1, Check("1.4", Minimal("1.5")));
            Assert.Equal(-1, Check("1.4", null, InternetConnectionType.NoneDetected));
            Assert.Equal(1, Check("1.6", null));
            StaticClasses.Settings.Write(SettingsKeys.AllowedApplicationVersions, new Dictionary<MobilePlatform, string> { { MobilePlatform.IPhone, "1.0" } });
            Assert.Equal(0, Check("1.4", null, InternetConnectionType.NoneDetected));
        }

        [Fact]
        public void ServerListWithoutThisPlatformIsAnError()
        {
            var iphoneOnly = new Dictionary<MobilePlatform, string> { { MobilePlatform.IPhone, "1.0" } };
            // The comparer's exception surfaces through .Result wrapped in an AggregateException,
            // hence ThrowsAny rather than Throws.
            Assert.ThrowsAny<Exception>(() => Check("1.4", iphoneOnly));
        }
    }

    /// <summary>The smart adapter's binary replies end with a CRC-32 of the text before it, then '>'.</summary>
    [Collection("Core services")]
    public class SmartAdapterFrameTests
    {
        /// <summary>
        /// Crc holds the four checksum characters that belong to Frame exactly as written. Changing
        /// either one breaks the match.
        /// </summary>
        private const string Frame = "ED:SA:GetFramesRange 1 1 012345678901234567890123456789012345678901234567890123456789";
        private const string Crc = "\u00B6\u00D7\u006F\u000D";

        /// <summary>
        /// Runs one request through SATransmission. The adapter accepts every send and answers with
        /// the given reply. The result also reports whether CloseConnection was called on the
        /// connection fake.
        /// </summary>
        private static OBDResponseStatus Read(string reply, out bool closed)
        {
            var wasClosed = false;
            var adapter = Fake<IBluetoothAdapter>.With((name, args) => name == "SendString" ? (object)true
                : name == "ReadUntilAsync" ? Task.FromResult(new BluetoothResult(reply, false)) : null);
            var manager = Fake<IOBDAdapterManager>.With((name, args) => name == "GetInstance" ? adapter : null);
            var connection = Fake<IBluetoothConnection>.With((name, args) => { wasClosed |= name == "CloseConnection"; return null; });
            var status = new SATransmission(manager, connection).ImmediateRequest(SARequests.GetPackages(1, 1), 1500, 1).Result.Status;
            closed = wasClosed;
            return status;
        }

        [Fact]
        public void FrameWithMatchingCrcIsAccepted()
        {
            Assert.Equal(OBDResponseStatus.Correct, Read(Frame + Crc + ">", out var closed));
            Assert.False(closed);
        }

        [Fact]
        public void DamagedFrameIsRejectedAndTheLinkClosed()
        {
            // Changing one digit keeps the length but breaks the checksum, so the reply is refused
            // and the link is closed.
            Assert.Equal(OBDResponseStatus.Error, Read(Frame.Replace("01234", "01235") + Crc + ">", out var closed));
            Assert.True(closed);
        }
    }
}
