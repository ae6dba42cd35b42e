/*
 * Tracks the device's current network type for callers such as HttpClient. The constructor
 * registers the instance for connectivity-change broadcasts. Each broadcast starts a background
 * refresh, which reads the active network from ConnectivityManager, reduces it to WiFi,
 * DataConnection or NoneDetected, stores it in ConnectionType and raises StateUpdated.
 * ConnectionType keeps the enum's default value until the first refresh runs.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using VELLATIA.Models;

namespace VELLATIA.Adapters.Android
{
    public class InternetConnectionTypeRecognizer: BroadcastReceiver, IInternetConnectionTypeRecognizer
    {
        /// <summary>
        /// Fetched once in the constructor and read on every refresh, whichever thread the refresh
        /// runs on.
        /// </summary>
        private readonly ConnectivityManager _connectivityManager;
        /// <summary>
        /// Raised after every refresh, even when the type did not change. With runOnNewThread it is
        /// raised on the background thread, so handlers that touch UI must switch threads.
        /// </summary>
        public event EventHandler StateUpdated;

        public InternetConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Registering with the application context ties the receiver to the app's lifetime rather
        /// than to one activity.
        /// </summary>
        public InternetConnectionTypeRecognizer()
        {
            _connectivityManager = (ConnectivityManager) Application.Context.GetSystemService("connectivity");
            Application.Context.RegisterReceiver(this, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));
        }

        /// <summary>
        /// When runOnNewThread is true, the method returns before ConnectionType is updated, so a
        /// read straight afterward can still see the old value. StateUpdated is raised once
        /// ConnectionType is updated.
        /// </summary>
        public void RefreshConnectionTypeManually(bool runOnNewThread)
        {
            if (runOnNewThread)
            {
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    NetworkInfo networkInfo = _connectivityManager.ActiveNetworkInfo;
                    // No active network at all counts as NoneDetected.
                    if (networkInfo == null)
                    {
                        this.ConnectionType = InternetConnectionType.NoneDetected;
                    }
                    else
                    {
                        // Every listed type except Wifi maps to DataConnection, including Ethernet
                        // and Vpn. A type not listed, such as Bluetooth, maps to NoneDetected.
                        switch (networkInfo.Type)
                        {
                            case ConnectivityType.Wifi:
                                this.ConnectionType = InternetConnectionType.WiFi;
                                break;
                            case ConnectivityType.Mobile:
                            case ConnectivityType.MobileMms:
                            case ConnectivityType.MobileSupl:
                            case ConnectivityType.MobileDun:
                            case ConnectivityType.MobileHipri:
                            case ConnectivityType.Wimax:
                            case ConnectivityType.Dummy:
                            case ConnectivityType.Ethernet:
                            case ConnectivityType.Vpn:
                                this.ConnectionType = InternetConnectionType.DataConnection;
                                break;
                            default:
                                this.ConnectionType = InternetConnectionType.NoneDetected;
                                break;
                        }
                    }
                    StateUpdated?.Invoke(this, EventArgs.Empty);
                })).Start();
                return;
            }
            else
            {
                // Same mapping run synchronously on the caller's thread, so ConnectionType is
                // current and StateUpdated has been raised when the method returns.
                NetworkInfo networkInfo = _connectivityManager.ActiveNetworkInfo;
                if (networkInfo == null)
                {
                    this.ConnectionType = InternetConnectionType.NoneDetected;
                }
                else
                {
                    switch (networkInfo.Type)
                    {
                        case ConnectivityType.Wifi:
                            this.ConnectionType = InternetConnectionType.WiFi;
                            break;
                        case ConnectivityType.Mobile:
                        case ConnectivityType.MobileMms:
                        case ConnectivityType.MobileSupl:
                        case ConnectivityType.MobileDun:
                        case ConnectivityType.MobileHipri:
                        case ConnectivityType.Wimax:
                        case ConnectivityType.Dummy:
                        case ConnectivityType.Ethernet:
                        case ConnectivityType.Vpn:
                            this.ConnectionType = InternetConnectionType.DataConnection;
                            break;
                        default:
                            this.ConnectionType = InternetConnectionType.NoneDetected;
                            break;
                    }
                }
                StateUpdated?.Invoke(this, EventArgs.Empty);
            }

            
        }

        /// <summary>
        /// Android calls OnReceive on the main thread, so the refresh is moved to a new thread.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            RefreshConnectionTypeManually(true);
        }
    }
}
