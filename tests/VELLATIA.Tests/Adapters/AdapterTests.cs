/*
 * Runs the app's Android adapters against real files, loopback sockets and a small in-process HTTP
 * server, and checks what each one returns or throws. The private Server class answers every HTTP
 * request with a set status and body, after an optional delay, and records the last request it
 * read. The HTTP client tests use it to check both the exception mapping and the bytes that were
 * sent. The Bluetooth test plays the device itself with a TcpListener, writing to the accepted
 * socket while the adapter reads. Tests that change the network or the event handlers put them
 * back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Net;
using VELLATIA.Adapters.Android;
using VELLATIA.BL.Static.Extensions;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using Xunit;
using BluetoothAdapter = VELLATIA.Adapters.Android.BluetoothAdapter;
using HttpClient = VELLATIA.Adapters.Android.HttpClient;

namespace VELLATIA.Tests.Adapters
{
    /// <summary>
    /// The Android adapters (001) through the Android stand-in: settings, local files, the API client's
    /// error mapping and the Bluetooth serial link, each against real disk and sockets. They run in the
    /// non-parallel collection because they switch the phone's network and use the registered Logger.
    /// </summary>
    [Collection("Core services")]
    public class AdapterTests
    {
        [Fact]
        public void SettingsAreWrittenToSharedPreferencesAndReadBack()
        {
            // A fresh Guid in the key stops values left by earlier runs from being read back.
            var key = "test-" + Guid.NewGuid();
            new SettingsService().WriteValue(key, new List<int> { 3, 1, 2 });
            new SettingsService().WriteValue(key + "-text", "abc");

            // Reading goes through an instance other than the ones that wrote.
            var settings = new SettingsService();
            Assert.Equal(new List<int> { 3, 1, 2 }, settings.ReadValue<List<int>>(key));
            Assert.Equal("abc", settings.ReadValue<string>(key + "-text"));
            // A missing key is expected to read as null, not as 0.
            Assert.Null(settings.ReadValue<int>(key + "-missing"));
        }

        [Fact]
        public async Task DataStorerKeepsRoutesAndDataPackagesOnDisk()
        {
            var storer = new DataStorer();
            // The date is fixed so the next assertions can check that DateTime comes back
            // unchanged.
            var route = new Route { Id = Guid.NewGuid(), VehicleId = Guid.NewGuid(), DateTime = new DateTime(2026, 5, 1, 8, 30, 0) };
            // The two packages hold one and two items, so the flattened numbers 1, 2, 3 show the
            // queue order, and the single-item first dequeue shows the package boundaries survive.
            var packages = new Queue<List<FullDataModel>>();
            packages.Enqueue(new List<FullDataModel> { new FullDataModel { Number = 1, RouteId = route.Id } });
            packages.Enqueue(new List<FullDataModel> { new FullDataModel { Number = 2, RouteId = route.Id }, new FullDataModel { Number = 3, RouteId = route.Id } });

            await storer.SaveRoutesAsync(new List<Route> { route });
            await storer.SaveDataPackagesAsync(packages);

            // New DataStorer instances read the saved files back.
            var routes = await new DataStorer().GetRoutesAsync();
            Assert.Equal(route.Id, Assert.Single(routes).Id);
            Assert.Equal(route.DateTime, routes[0].DateTime);
            var loaded = await new DataStorer().GetDataPackagesAsync();
            Assert.Equal(new[] { 1, 2, 3 }, loaded.SelectMany(p => p).Select(d => d.Number));
            Assert.Single(loaded.Dequeue());

            // A file that holds no JSON reads as empty; clearing removes what was saved.
            File.WriteAllText(Application.Context.GetFileStreamPath("RoutesData.json").AbsolutePath, "{ broken");
            Assert.Empty(await storer.GetRoutesDataAsync());
            // Both routes and data packages saved above must be gone after clearing.
            await storer.ClearAllFiles();
            Assert.Empty(await storer.GetRoutesAsync());
            Assert.Empty(await storer.GetDataPackagesAsync());
        }

        /// <summary>
        /// Each row pairs an HTTP status with the exception the client must throw; 404 is expected
        /// to map to NoInternetConnectionException.
        /// </summary>
        [Theory]
        [InlineData(401, typeof(WrongCredentialsException))]
        [InlineData(400, typeof(BadRequestException))]
        [InlineData(404, typeof(NoInternetConnectionException))]
        public async Task ApiErrorStatusesBecomeTheAppsExceptions(int status, Type expected)
        {
            // Server gives every request this status, so the GET and the POST below meet the same
            // mapping.
            using (var server = new Server(status))
            {
                var client = new HttpClient(new InternetConnectionTypeRecognizer());
                await Assert.ThrowsAsync(expected, () => client.Get<string>(server.Url + "Driver/x/Vehicles", 5000));
                await Assert.ThrowsAsync(expected, () => client.Post(server.Url + "Route/Register", new { A = 1 }, 5000));
            }
        }

        [Fact]
        public async Task ApiSuccessTimeoutAndUnreachableServer()
        {
            using (var server = new Server(200, "{\"Android\":\"1.2.3\"}"))
            {
                var client = new HttpClient(new InternetConnectionTypeRecognizer());
                var versions = await client.Get<Dictionary<string, string>>(server.Url + "API/Version/Supported/Mobile", 5000);
                Assert.Equal("1.2.3", versions["Android"]);
                await client.Post(server.Url + "Route/Register", new { Name = "x" }, 5000);
                // LastRequest holds method, content type and body, so this checks the anonymous
                // object went out as JSON with the application/json type.
                Assert.Equal("POST application/json {\"Name\":\"x\"}", server.LastRequest);
            }

            // Every reply is held for 3000 ms; disposing the server cancels that wait.
            using (var silent = new Server(200, delayMs: 3000))
            {
                var recognizer = new InternetConnectionTypeRecognizer();
                int updates = 0;
                // The counter is checked after the manual refresh below.
                recognizer.StateUpdated += (sender, args) => Interlocked.Increment(ref updates);
                var client = new HttpClient(recognizer);
                // 300 ms is far below the 3000 ms delay, so with a network the call ends in the
                // app's TimeoutException, named in full to avoid System.TimeoutException.
                await Assert.ThrowsAsync<Models.CustomExceptions.TimeoutException>(() => client.Get<string>(silent.Url + "a", 300));

                // Without a network the same timeout means no connection.
                ActivityThread.SetNetwork(null);
                try
                {
                    // Refreshing at once makes the recognizer see the removed network before the
                    // next request.
                    recognizer.RefreshConnectionTypeManually(false);
                    Assert.Equal(InternetConnectionType.NoneDetected, recognizer.ConnectionType);
                    Assert.NotEqual(0, updates);
                    await Assert.ThrowsAsync<NoInternetConnectionException>(() => client.Get<string>(silent.Url + "a", 300));
                }
                finally
                {
                    // Wifi is restored even when an assertion fails, because the collection's
                    // tests share the phone's network.
                    ActivityThread.SetNetwork(ConnectivityType.Wifi);
                }
            }

            // FreePort releases the port before returning, so nothing listens there, and the
            // refused connection must map to NoInternetConnectionException.
            var closedPort = Server.FreePort();
            await Assert.ThrowsAsync<NoInternetConnectionException>(() =>
                new HttpClient(new InternetConnectionTypeRecognizer()).Get<string>("http://127.0.0.1:" + closedPort + "/a", 5000));
        }

        [Fact]
        public async Task StreamUploadSendsTheStreamAfterItsMetadataAndMapsAFailedUpload()
        {
            using (var server = new Server(200, "\"clip-1\""))
            {
                await new HttpClient(new InternetConnectionTypeRecognizer()).StreamUpload(server.Url + "Upload", new { Name = "clip" },
                    new MemoryStream(Encoding.UTF8.GetBytes("frames")), 5000);
                // LastRequest keeps only the latest request, so finding the stream's text here
                // shows the stream was sent last.
                Assert.Equal("POST application/json frames", server.LastRequest);
            }
            // The first request gets 200 and any later one 400, so the expected
            // BadRequestException shows a failure after the first request is mapped too.
            using (var server = new Server(200, "\"clip-1\"", laterStatus: 400))
                await Assert.ThrowsAsync<BadRequestException>(() => new HttpClient(new InternetConnectionTypeRecognizer())
                    .StreamUpload(server.Url + "Upload", new { Name = "clip" }, new MemoryStream(new byte[] { 1 }), 5000));
        }

        [Fact]
        public void B2BEventsReportTheFirstStartAsALaunchAndALaterReturnAsAnActivation()
        {
            var raised = new List<string>();
            var events = new B2BApplicationEventsProvider();
            // The current handlers are saved so the finally block can put them back.
            var (launched, activated) = (events.ApplicationLaunched, events.ApplicationActivated);
            events.ApplicationLaunched = (sender, args) => raised.Add("launched");
            events.ApplicationActivated = (sender, args) => raised.Add("activated");
            try
            {
                // The sequence is start, focus, blur, stop, start, focus; only two events are
                // expected, so the first focus counts as the launch, the focus after stop and
                // restart as the activation, and losing focus raises nothing.
                events.HandleOnStart();
                events.HandleOnWindowFocusChanged(true);
                events.HandleOnWindowFocusChanged(false);
                events.HandleOnStop();
                events.HandleOnStart();
                events.HandleOnWindowFocusChanged(true);
                Assert.Equal(new[] { "launched", "activated" }, raised);
            }
            finally
            {
                (events.ApplicationLaunched, events.ApplicationActivated) = (launched, activated);
            }
        }

        [Fact]
        public async Task BluetoothSendsCommandsAndReadsRepliesUpToThePrompt()
        {
            // Port 0 lets the system choose a free port; the adapter uses the resulting loopback
            // address as the device address.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var adapter = new BluetoothAdapter();
            // Accepting begins before the connect is awaited and is awaited after it, giving the
            // test the other end of the adapter's socket.
            var accepting = listener.AcceptTcpClientAsync();
            Assert.True(await adapter.InitalizeConnectionAsync(new BluetoothDeviceInfo("OBDII", "OBDII", null, address, address), 5000));
            using (var peer = await accepting)
            {
                var stream = peer.GetStream();
                // Latin1 maps each byte to one character, so the reader sees exactly the bytes
                // written.
                var reader = new StreamReader(stream, Encoding.Latin1);
                Assert.True(adapter.IsConnected && adapter.Checkout(500));

                Assert.True(adapter.SendString("01 0C\r\n", 500));
                Assert.Equal("01 0C", await reader.ReadLineAsync());
                // The first bytes of the reply are sent before the read starts and the rest 100 ms
                // later, so the read must keep what arrived early and join the two writes.
                await Send(stream, new byte[] { 0x34, 0x31, 0x20 });
                var reading = adapter.ReadUntilAsync(2000, '>');
                await Task.Delay(100);
                await Send(stream, Encoding.ASCII.GetBytes("0C 1A F8\r\n\r\n>"));
                var reply = await reading;
                Assert.False(reply.TimedOut);
                // The result runs up to and includes the prompt character.
                Assert.Equal("41 0C 1A F8\r\n\r\n>", reply.StringResult);

                // Binary frames keep every byte: one character per byte.
                await Send(stream, new byte[] { 0x00, 0x80, 0xFF, 0x3E });
                Assert.Equal(new byte[] { 0x00, 0x80, 0xFF, 0x3E }, adapter.ReadUntil(1000, '>').StringResult.GetBytes());

                // A reply cut short comes back as timed out; the next read goes on from where it stopped.
                await Send(stream, Encoding.ASCII.GetBytes("NO DA"));
                // No prompt arrives within 300 ms, so the read ends on its time limit with what it
                // has.
                var partial = adapter.ReadUntil(300, '>');
                Assert.True(partial.TimedOut);
                Assert.Equal("NO DA", partial.StringResult);
                await Send(stream, Encoding.ASCII.GetBytes("TA\r\n>"));
                Assert.Equal("TA\r\n>", adapter.ReadUntil(1000, '>').StringResult);
            }
            adapter.CloseConnection();
            Assert.False(adapter.IsConnected);
            listener.Stop();

            var unreachable = "127.0.0.1:" + Server.FreePort();
            // The same adapter, reused after closing, reports a connect to a port with no listener
            // as false.
            Assert.False(await adapter.InitalizeConnectionAsync(new BluetoothDeviceInfo("OBDII", "OBDII", null, unreachable, unreachable), 5000));
            Assert.False(adapter.IsConnected);
        }

        private static Task Send(NetworkStream stream, byte[] bytes) => stream.WriteAsync(bytes, 0, bytes.Length);

        /// <summary>An HTTP server on 127.0.0.1 answering every request with one status (laterStatus after the first) and body, after a delay.</summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();

            public Server(int status, string body = "\"ok\"", int delayMs = 0, int? laterStatus = null)
            {
                // HttpListener prefixes must end in a slash.
                Url = "http://127.0.0.1:" + FreePort() + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // The accept loop ends when Close makes GetContextAsync throw.
                Task.Run(async () =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = await _listener.GetContextAsync(); }
                        catch (Exception) { return; }
                        // Each request runs on its own task, so a delayed reply does not hold up
                        // accepting the next one.
                        _ = Task.Run(async () =>
                        {
                            var text = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                            // With several requests in flight, LastRequest is whichever finished
                            // reading last.
                            LastRequest = context.Request.HttpMethod + " " + context.Request.ContentType + " " + text;
                            // Cancellation from Dispose is swallowed so the handler still goes on
                            // to answer.
                            try { await Task.Delay(delayMs, _stop.Token); } catch (TaskCanceledException) { }
                            // The counter picks the status: with status 200 and laterStatus 400,
                            // request 1 gets 200 and requests 2, 3 and on get 400; with no
                            // laterStatus all get status.
                            context.Response.StatusCode = Interlocked.Increment(ref _requests) == 1 ? status : laterStatus ?? status;
                            var bytes = Encoding.UTF8.GetBytes(body);
                            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                            context.Response.Close();
                        });
                    }
                });
            }

            public string Url { get; }

            public string LastRequest { get; private set; }

            private int _requests;

            /// <summary>
            /// Binding port 0 and stopping at once yields a port that nothing is listening on.
            /// </summary>
            public static int FreePort()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
            }

            public void Dispose()
            {
                // Cancelling first ends the pending delays, and closing the listener then stops
                // the accept loop.
                _stop.Cancel();
                _listener.Close();
            }
        }
    }
}
