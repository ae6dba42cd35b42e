/*
 * Wraps a SignalR client hub connection so the rest of the program can connect, call hub methods
 * and receive server calls as .NET events. Connect builds a HubConnection carrying the personal
 * code (plus a device id in the B2B model), attaches the state handler, creates the hub proxy and
 * subscribes each method name recorded by SubscribeToMethod before starting. Incoming calls go
 * from proxy subscriptions through SignalRAdapter_Received to CallRecieved with the method name
 * and first argument. State changes go from the connection through the ConnectionState setter,
 * which logs them and raises ConnectionStateChanged, and InvokeMethod sends only while that cached
 * state is Connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json.Linq;
using VELLATIA.BL.Interfaces;
using VELLATIA.Adapters;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using System.IO;

namespace VELLATIA.BL.Classes
{
    public class SignalRAdapter : ISignalRAdapter
    {
        #region global
        public static string Hub_UpdateDriverQuestion = "UpdateDriverQuestion";
        public static string Client_GetAnswer = "GetAnswer";
        public static string Hub_GetActiveDriver = "GetActiveDriver";
        public static string Client_UpdateDriver = "UpdateDriver";
        #endregion

        #region Fields
        IDeviceDataProvider _deviceDataProvider;
        IHubProxy _proxy;
        HubConnection _connection;
        /// <summary>
        /// Mirrors the last state the connection reported; it starts as Disconnected so the first
        /// Connect call goes ahead.
        /// </summary>
        private ConnectionState _connectionState;
        #endregion

        #region properties
        public ConnectionState ConnectionState
        {
            get { return _connectionState; }
            // Writes here come from Connection_StateChanged, so each reported transition is logged
            // and announced; the constructor sets the field directly, so construction raises no
            // event.
            private set
            {
                _connectionState = value;
                Logger.Append("SIGNALR: " + value);
                NotifyConnectionStateChanged();
            }
        }

        #endregion




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataProvider"></param>
        public SignalRAdapter(
            IDeviceDataProvider deviceDataProvider)
        {
            _deviceDataProvider = deviceDataProvider;
            _connectionState = ConnectionState.Disconnected;
        }

        public delegate void SignalREventHandler(object sender, SignalREventArgs args);
        public event SignalREventHandler CallRecieved;
        public event EventHandler ConnectionStateChanged;

        #region public methods
        public async Task Connect()
        {
            // In incognito mode no connection is built and the state stays Disconnected, so
            // InvokeMethod returns false.
            if (!GlobalVariables.IncognitoMode)
            {
                // While Connecting, Connected or Reconnecting, Connect does nothing, so an
                // existing connection is not replaced; the state returns to Disconnected only
                // through a StateChanged report.
                if (_connectionState == ConnectionState.Disconnected)
                {
                    var params_ = new Dictionary<string, string>();

                    // These pairs are sent as query-string values with each request of the
                    // connection.
                    params_.Add("Code", StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode));
                    if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
                    {
                        var deviceId = _deviceDataProvider.GetUniqueDeviceIdForSignalR();
                        params_.Add("DeviceId", deviceId);

                        _connection = new HubConnection("http://hub-b2b.example:8888/", params_);

                    }
                    else if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
                    {
                        _connection = new HubConnection("http://hub-b2c.example:8888/", params_);

                    }

                    _connection.StateChanged -= Connection_StateChanged;
                    _connection.StateChanged += Connection_StateChanged;
                    _connection.TraceLevel = TraceLevels.All;
                    _connection.TraceWriter = new MyWriter();
                    // The SignalR client needs hub proxies created and handlers subscribed before
                    // Start, so this proxy and its subscriptions come first.
                    _proxy = _connection.CreateHubProxy("EcuDexHub");

                    // Replays every recorded method name on the new proxy, so names subscribed
                    // before connecting, or on an earlier connection, receive calls on this one.
                    foreach (var method in _subscribedMethods)
                    {
                        _proxy.Subscribe(method).Received -= (obj) => SignalRAdapter_Received(obj, method);
                        _proxy.Subscribe(method).Received += (obj) => SignalRAdapter_Received(obj, method);
                    }

                    try
                    {

                        // Start failures are logged and not rethrown; the caller's task completes
                        // either way and the resulting state arrives through StateChanged.
                        await _connection.Start();
                    }

                    catch (HttpClientException _httpClientException)
                    {
                        // HttpClientException carries the server's HTTP response; its body is read
                        // synchronously so the server's message ends up in the log.
                        var message = _httpClientException.Response.Content.ReadAsStringAsync().Result;
                        Logger.Append("[SignalRAdapter:Connect] exception message: " + message + ",exception object:", _httpClientException);

                    }

                    catch (Exception _exception)
                    {
                        Logger.Append("[SignalRAdapter:Connect] thrown", _exception);
                    }



                }
            }
        }

        public async Task Disconnect()
        {
            // Disposal is queued on the thread pool and the returned task does not wait for it.
            Task.Run(DisposeConnection);
        }
        void DisposeConnection()
        {
            _connection.Dispose();
        }

        #region AUTO CODE

        //list of methods to subscribe after reconnect
        List<string> _subscribedMethods = new List<string>();

        /// <summary>
        /// subscribe to specific signalr method
        /// </summary>
        /// <param name="methodName"> signalR method name</param>
        public void SubscribeToMethod(string methodName)
        {
            // The name is stored whatever the state, so the next Connect subscribes it; a name
            // passed twice is stored twice and gets one Received handler per copy in Connect.
            _subscribedMethods.Add(methodName);

            // Outside Disconnected the proxy from Connect exists, so the subscription is added to
            // it immediately.
            if (_connectionState != ConnectionState.Disconnected)
            {
                _proxy.Subscribe(methodName).Received -= (obj) => SignalRAdapter_Received(obj, methodName);
                _proxy.Subscribe(methodName).Received += (obj) => SignalRAdapter_Received(obj, methodName);
            }
        }

        /// <summary>
        /// invoke signalR method methodName is method name and args are the method argument list
        /// </summary>
        /// <param name="methodName">name of method to call on Hub</param>
        /// <param name="args">ordered list of arguments to pass to method</param>
        public async Task<bool> InvokeMethod(string methodName, params object[] args)
        {
            // Returns true only after the hub invocation completes without an exception; a failed
            // invocation is logged and gives false, as does any state other than Connected.
            if (_connectionState == ConnectionState.Connected)
            {
                try
                {
                    await _proxy.Invoke(methodName, args);
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Append("[SignalRAdapter:InvokeMethod] couldnt invoke signalR method " + methodName, e);
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first argument is forwarded: a server call with arguments (a, b) raises
        /// CallRecieved with Data a, and a call with no arguments gives Data null.
        /// </summary>
        void SignalRAdapter_Received(IList<JToken> obj, String identifier)
        {
            if (obj.Count > 0)
            {
                NotifyCallRecieved(identifier, obj[0]);
            }
            else
            {
                NotifyCallRecieved(identifier);
            }
        }

        void Connection_StateChanged(StateChange obj)
        {
            // Assigning through the property rather than the field is what triggers the log entry
            // and ConnectionStateChanged.
            ConnectionState = obj.NewState;
        }

        void NotifyCallRecieved(string methodName, JToken data = null)
        {
            if (CallRecieved != null)
            {
                CallRecieved(this, new SignalREventArgs(methodName, data));
            }
        }

        void NotifyConnectionStateChanged()
        {
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Immutable payload of CallRecieved: the subscribed method name and the first argument of the
    /// call, or null.
    /// </summary>
    public class SignalREventArgs : EventArgs
    {
        readonly string _methodName;
        readonly JToken _data;
        public SignalREventArgs(string methodName, JToken data)
        {
            _methodName = methodName;
            _data = data;
        }

        public string MethodName { get { return _methodName; } }
        public JToken Data { get { return _data; } }
    }

    /// <summary>
    /// Serves as the connection's TraceWriter; it collects written characters into outString and
    /// clears it whenever a carriage return is written, while reporting BigEndianUnicode as its
    /// encoding.
    /// </summary>
    public class MyWriter : TextWriter
    {
        public override Encoding Encoding
        {
            get { return Encoding.BigEndianUnicode; }
        }

        string outString = "";

        public override void Write(char value)
        {
            outString = outString + value;
            if (value == '\r')

            {
                outString = "";
            }

        }
    }
}
