using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;
using VELLATIA.Adapters.Android;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Mocks;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using VELLATIA.Tests.Core;
using Xunit;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.Tests.Obd
{
    /// <summary>
    /// Connecting to the car's adapter (job 5) and reading it, through the app's own code joined as App.Init
    /// and the ViewModelLocator join it: 001's BluetoothAdapter over the Android stand-in's paired devices
    /// (ANDROID_BONDED_DEVICES), 003's AutomaticConnectionProvider, OBDManager, BluetoothConnection,
    /// OBDTransmission / SATransmission and their interpreters, against the ObdAdapter stand-in.
    /// </summary>
    [Collection("Core services")]
    public sealed class ObdAdapterTests : IDisposable
    {
        private readonly int _elmPort = StandIns.FreePort();
        private readonly int _saPort = StandIns.FreePort();
        private readonly StandInProcess _adapter;
        private readonly BluetoothAdapter _bluetooth = new BluetoothAdapter();
        private readonly BluetoothConnection _connection;
        private readonly OBDManager _obdManager;
        private readonly AutomaticConnectionProvider _provider;
        private readonly List<Action> _undo = new List<Action>();
        /// <summary>
        /// Kept so that Dispose can put back the platform the constructor replaces with Android.
        /// </summary>
        private readonly MobilePlatform _platform = GlobalVariables.CurrentPlatform;

        public ObdAdapterTests(CoreServices services)
        {
            // The CoreServices fixture is shared by the whole collection, so dialogs, navigations
            // and answers left by earlier tests are reset here.
            services.Clear();
            GlobalVariables.CurrentPlatform = MobilePlatform.Android;
            // Written to the fixture's in-memory settings, so every test starts from this list.
            StaticClasses.Settings.Write(SettingsKeys.OBDDevicesNames, new List<string> { "obd", "elm" });
            // Start blocks until "ObdAdapter ready" appears. The --start coordinates come back as
            // the first frame's GPS values in the smart-adapter test.
            _adapter = StandIns.ObdAdapter(_elmPort, _saPort, "--dtc P0133,C0300 --start 52.2297,21.0122");

            var adapterManager = new OBDAdapterManager(_bluetooth, null, null);
            _connection = new BluetoothConnection(adapterManager);
            // A null answer becomes the return type's default, so every synchronizer call returns
            // a default value or a completed task.
            var synchronizer = Fake<ISASynchronizer>.With((name, args) => null);
            Swap<IOBDAdapterManager>(adapterManager);
            Swap<IBluetoothConnection>(_connection);
            Swap<IInstanceFactory>(new InstanceFactory());
            Swap<IDispatcherAdapter>(new DispatcherAdapterMock());
            Swap<ISASynchronizer>(synchronizer);
            // The provider registers the interpreter and transmission of the adapter type it finds.
            Swap<IDataInterpreter>(null);
            Swap<IOBDTransmission>(null);

            _obdManager = new OBDManager(null, null, null, null, null, null, null, null, null, null, null, null);
            var transmission = new OBDTransmission(adapterManager, _connection, new InstanceFactory(), new DispatcherAdapterMock());
            _provider = new AutomaticConnectionProvider(new DispatcherAdapterMock(), _connection, _obdManager, null,
                adapterManager, transmission, null, null, synchronizer);
        }

        private void Swap<T>(T mine) where T : class
        {
            var theirs = SimpleIoc.Default.IsRegistered<T>() ? SimpleIoc.Default.GetInstance<T>() : null;
            SimpleIoc.Default.Unregister<T>();
            // Unlike the fixture's Swap, a null leaves the type unregistered. The undo still
            // removes whatever is registered by then and restores the earlier registration.
            if (mine != null)
                SimpleIoc.Default.Register<T>(() => mine);
            _undo.Add(() =>
            {
                SimpleIoc.Default.Unregister<T>();
                if (theirs != null)
                    SimpleIoc.Default.Register<T>(() => theirs);
            });
        }

        private async Task<AutomaticConnectionAction> ConnectWithPaired(string devices)
        {
            // Entries take the form Name=host:port separated by semicolons, as the tests build
            // them; RefreshStatus runs before the provider so the adapter sees the new list.
            Environment.SetEnvironmentVariable("ANDROID_BONDED_DEVICES", devices);
            await _bluetooth.RefreshStatus();
            return await _provider.Run();
        }

        /// <summary>The value the adapter printed for its last answer to the command, e.g. "rpm" of "01 0C".</summary>
        private int Sent(string command, string value)
        {
            // Last is used because a command can be sent more than once; "01 0C" appears twice in
            // the expected sequence. If nothing matches value=digits, int.Parse gets an empty
            // string and throws.
            var line = _adapter.Lines.Last(l => l.Contains("] " + command + " => "));
            return int.Parse(Regex.Match(line, value + "=(\\d+)").Groups[1].Value);
        }

        [Fact]
        public async Task PairedElm327IsInitialisedAndReadsTheCarsRpmAndSpeed()
        {
            // The Headset entry points at port 1, where nothing answers, and the test expects the
            // provider to pass it over and accept OBDII.
            var action = await ConnectWithPaired("Headset=127.0.0.1:1;OBDII=127.0.0.1:" + _elmPort);

            Assert.Equal(AutomaticConnectionAction.Success, action);
            Assert.Equal("OBDII", AutomaticConnectionProvider.AcceptedDevice.DisplayName);
            var rpm = await _obdManager.ImmediateRequest(OBDRequests.RPM);
            var speed = await _obdManager.ImmediateRequest(OBDRequests.Speed);
            // The adapter's console lines come in order, and may come after its replies.
            _adapter.WaitForLine("] 01 0D => ", TimeSpan.FromSeconds(5));

            // Substring(8, ...) drops the eight-character "[elm#1] " prefix and keeps the command
            // up to " => ". For example "[elm#1] AT Z => ..." yields "AT Z".
            Assert.Equal(new[] { "AT Z", "AT RV", "AT DP", "01 0C", "AT @2", "01 00", "01 20", "01 40", "01 0C", "01 0D" },
                _adapter.Lines.Where(l => l.StartsWith("[elm#1] ") && l.Contains(" => "))
                    .Select(l => l.Substring(8, l.IndexOf(" => ") - 8)));
            Assert.Equal((ObdDataType.RPM, OBDInterpretedStatus.Correct), (rpm.Type, rpm.Status));
            Assert.Equal(Sent("01 0C", "rpm"), rpm.Value);
            Assert.Equal((ObdDataType.Speed, OBDInterpretedStatus.Correct), (speed.Type, speed.Status));
            Assert.Equal(Sent("01 0D", "speed"), speed.Value);
        }

        [Fact]
        public async Task SmartAdapterIsValidatedAndItsRecordedFramesPassTheCrcCheck()
        {
            var action = await ConnectWithPaired("SmartAdapter=127.0.0.1:" + _saPort);

            Assert.Equal(AutomaticConnectionAction.Success, action);
            // Compared as a plain string, exactly as the provider exposes it.
            Assert.Equal("0", _provider.AdapterTag);
            // As SASynchronizer.Synchronize reads them: the current frame's id, then the frames up to it.
            _adapter.WaitForLine("] ED:SA:Validate", TimeSpan.FromSeconds(5));
            await Task.Delay(1500);
            // The connection is reopened to the accepted device, and this must succeed before the
            // frame requests below.
            Assert.True(await _connection.InitalizeConnectionAsync(AutomaticConnectionProvider.AcceptedDevice, 2500, 1));
            var id = await _obdManager.ImmediateRequest(SARequests.GetCurrentFrameId, 2000, 1);
            var frames = await _obdManager.ImmediateRequest(SARequests.GetPackages(1, (int)id.Value), 2000, 7);
            _connection.CloseConnection();

            // At least two frames must be recorded before the reads, otherwise the range check
            // proves little.
            Assert.True((int)id.Value >= 2);
            Assert.Equal(OBDInterpretedStatus.Correct, frames.Status);
            var list = (List<SAInterpretedFrame>)frames.Value;
            Assert.Equal(Enumerable.Range(1, (int)id.Value), list.Select(f => f.Id));
            var first = list[0];
            Assert.Equal(800, first.AllData[ObdDataType.RPM]);
            Assert.Equal(12, first.AllData[ObdDataType.AdvancedTiming]);
            Assert.Equal(52.2297, first.AllData[ObdDataType.SAGPSLatitude]);
            Assert.Equal(21.0122, first.AllData[ObdDataType.SAGPSLongitude]);
            // The timestamp is compared in UTC and must fall within the last minute.
            Assert.InRange(first.TimeStamp, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        public void Dispose()
        {
            _connection.CloseConnection();
            _adapter.Dispose();
            _undo.ForEach(undo => undo());
            GlobalVariables.CurrentPlatform = _platform;
        }
    }
}
