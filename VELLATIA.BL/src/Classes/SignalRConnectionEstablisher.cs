/*
 * Decides whether the SignalR client should be connected and connects or disconnects it to match.
 * Start and StopConnection, a wifi-limit setting change, a SignalR state change and an internet
 * type update all end in UpdateConnection. It weighs the requested flag, incognito mode, the
 * LimitToWifi setting and the current connection type.
 */
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Threading.Tasks;
using VELLATIA.BL.Static;
using VELLATIA.Models.ApiModels;
using VELLATIA.Adapters;

namespace VELLATIA.BL.Classes
{
    public class SignalRConnectionEstablisher : ISignalRConnectionEstablisher
    {
        private bool _shouldBeConnected;
        private ISignalRAdapter _signalR;
        private IInternetConnectionTypeRecognizer _internetRecognizer;
        /// <summary>
        /// Previous SignalR state, kept so the state handler can tell a failed start apart from
        /// other transitions.
        /// </summary>
        private ConnectionState _lastConnectionState = ConnectionState.Disconnected;

        public SignalRConnectionEstablisher(ISignalRAdapter signalR, IInternetConnectionTypeRecognizer internetRecognizer)
        {
            _signalR = signalR;
            _signalR.ConnectionStateChanged += _signalR_ConnectionStateChanged;
            _internetRecognizer = internetRecognizer;
            _internetRecognizer.StateUpdated += _internetRecognizer_StateUpdated;
        }

        private async void _signalR_ConnectionStateChanged(object sender, EventArgs e)
        {
            var previous = _lastConnectionState;
            _lastConnectionState = _signalR.ConnectionState;
            // A start that failed is not retried at once; later triggers try again.
            if (previous == ConnectionState.Connecting && _lastConnectionState == ConnectionState.Disconnected)
            {
                return;
            }
            await UpdateConnection();
        }

        public async void NotifyWifiLimitSettingChanged()
        {
            await UpdateConnection();
        }

        /// <summary>
        /// Sets the requested state before evaluating, so later triggers keep honoring it after
        /// network changes.
        /// </summary>
        public async Task StartConnection()
        {
            _shouldBeConnected = true;
            await UpdateConnection();
        }

        public async Task StopConnection()
        {
            _shouldBeConnected = false;
            await UpdateConnection();
        }

        private async void _internetRecognizer_StateUpdated(object sender, EventArgs e)
        {
            // Each update schedules its own re-evaluation after five minutes, which then uses the
            // connection type current at that time.
            await Task.Delay(TimeSpan.FromMinutes(5));
            await UpdateConnection();
        }

        private async Task UpdateConnection()
        {
            var limit = Settings.Read<bool>(SettingsKeys.LimitToWifi);
            var connect = false;
            // Example: with LimitToWifi on and only a data connection, connect stays false, so a
            // Connected client is disconnected.
            if (_shouldBeConnected && !GlobalVariables.IncognitoMode)
            {
                if (limit && _internetRecognizer.ConnectionType == InternetConnectionType.WiFi)
                {
                    connect = true;
                }
                else if (!limit)
                {
                    if (_internetRecognizer.ConnectionType == InternetConnectionType.WiFi || _internetRecognizer.ConnectionType == InternetConnectionType.DataConnection)
                    {
                        connect = true;
                    }
                }
            }
            // Only a Disconnected client is connected and only a Connected one is disconnected; in
            // any other state nothing is done.
            if (connect && _signalR.ConnectionState == ConnectionState.Disconnected)
            {
                await _signalR.Connect();
            }
            else if (!connect && _signalR.ConnectionState == ConnectionState.Connected)
            {
                _signalR.Disconnect();
            }
        }
    }
}
