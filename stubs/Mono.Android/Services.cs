// Stand-in for Android.Bluetooth, Android.Locations, Android.Net, Android.Provider and Android.Database of
// Xamarin's Mono.Android: paired devices from $ANDROID_BONDED_DEVICES ("NAME=HOST:PORT;...") whose RFCOMM sockets
// are TCP connections to HOST:PORT, a location manager fed by the host, the connectivity manager (Wi-Fi unless
// the host says otherwise), and the contacts provider read from $ANDROID_CONTACTS (lines "NAME;NUMBER").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Android.App;
using Android.Database;
using Android.OS;

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private static readonly BluetoothAdapter Instance = new BluetoothAdapter();

        public static BluetoothAdapter DefaultAdapter => Instance;

        /// <summary>
        /// Always true here, whereas Android reports whether the Bluetooth radio is actually
        /// switched on.
        /// </summary>
        public bool IsEnabled => true;

        /// <summary>The devices named in $ANDROID_BONDED_DEVICES, e.g. "OBDII=127.0.0.1:35000;SmartAdapter=127.0.0.1:35001".</summary>
        public ICollection<BluetoothDevice> BondedDevices =>
            (Environment.GetEnvironmentVariable("ANDROID_BONDED_DEVICES") ?? "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(d => d.Split('=', 2)).Where(d => d.Length == 2)
                .Select(d => new BluetoothDevice(d[0], d[1])).ToList();

        /// <summary>
        /// Any string is accepted as an address here, and an address not in the bonded list gives a
        /// device with a null name; Android throws for a string that is not a valid hardware
        /// address.
        /// </summary>
        public BluetoothDevice GetRemoteDevice(string address) =>
            BondedDevices.FirstOrDefault(d => d.Address == address) ?? new BluetoothDevice(null, address);
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }

        /// <summary>HOST:PORT of the device here.</summary>
        public string Address { get; }

        /// <summary>
        /// The UUID is ignored here: the socket simply targets the device's HOST:PORT, where
        /// Android uses the UUID to find the service record on the remote device.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(Address);
    }

    /// <summary>The serial link, carried over a TCP connection to the device's HOST:PORT.</summary>
    public class BluetoothSocket : Java.Lang.Object
    {
        private readonly string _address;
        private readonly TcpClient _client = new TcpClient();

        internal BluetoothSocket(string address) { _address = address; }

        public bool IsConnected => _client.Connected;

        public Stream InputStream => _client.GetStream();

        public Stream OutputStream => _client.GetStream();

        /// <summary>Blocks until connected; throws Java.IO.IOException when the device cannot be reached.</summary>
        public void Connect()
        {
            var colon = _address.LastIndexOf(':');
            try { _client.Connect(_address.Substring(0, colon), int.Parse(_address.Substring(colon + 1))); }
            catch (Exception e) when (e is SocketException || e is FormatException || e is ArgumentException || e is ObjectDisposedException)
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout", e);
            }
        }

        public void Close() => _client.Close();
    }
}

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
        public float Bearing { get; internal set; }
        /// <summary>Metres per second.</summary>
        public float Speed { get; internal set; }
        public float Accuracy { get; internal set; }
    }

    /// <summary>The GPS provider is on; its fixes come from the host (ActivityThread.FeedLocation).</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();
        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();
        private Location _last;

        public IList<string> AllProviders => new List<string> { GpsProvider };

        public bool IsProviderEnabled(string provider) => provider == GpsProvider;

        /// <summary>
        /// The provider, minimum time and minimum distance are all ignored here, so every
        /// registered listener gets every fix that Deliver hands out, and registering the same
        /// listener twice keeps one entry.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (_listeners)
                if (!_listeners.Contains(listener)) _listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners) _listeners.Remove(listener);
        }

        /// <summary>
        /// The provider is ignored here: whatever was last delivered is returned, and before any
        /// fix that is null.
        /// </summary>
        public Location GetLastKnownLocation(string provider) => _last;

        /// <summary>The bearing is the direction from the previous fix, in degrees from north.</summary>
        internal void Deliver(double latitude, double longitude, float speed, float accuracy)
        {
            var bearing = _last == null ? 0 : (float)((Math.Atan2(longitude - _last.Longitude, latitude - _last.Latitude) * 180 / Math.PI + 360) % 360);
            _last = new Location { Latitude = latitude, Longitude = longitude, Speed = speed, Bearing = bearing, Accuracy = accuracy };
            List<ILocationListener> listeners;
            lock (_listeners) listeners = _listeners.ToList();
            foreach (var listener in listeners) listener.OnLocationChanged(_last);
        }
    }
}

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        MobileMms = 2,
        MobileSupl = 3,
        MobileDun = 4,
        MobileHipri = 5,
        Wimax = 6,
        Dummy = 8,
        Ethernet = 9,
        Vpn = 17
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public ConnectivityType Type { get; internal set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null when the host switched the network off.</summary>
        public NetworkInfo ActiveNetworkInfo => ActivityThread.Network is ConnectivityType type ? new NetworkInfo { Type = type } : null;
    }

    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        bool MoveToNext();
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
    }

    /// <summary>The phone book: one contact per distinct NAME in $ANDROID_CONTACTS, with its numbers.</summary>
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
            }
        }

        public static class Data
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data");

            public static class InterfaceConsts
            {
                public const string Mimetype = "mimetype";
                public const string ContactId = "contact_id";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public const string Number = "data1";
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
            }
        }

        /// <summary>Rows of the table the URI names, filtered by "COLUMN = ? AND ..." with its arguments.</summary>
        internal static ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs)
        {
            var path = Environment.GetEnvironmentVariable("ANDROID_CONTACTS");
            var lines = string.IsNullOrEmpty(path) || !File.Exists(path) ? new string[0] : File.ReadAllLines(path);
            var entries = lines.Select(l => l.Split(';')).Where(p => p.Length >= 2 && p[0].Trim().Length > 0).ToList();
            var names = entries.Select(e => e[0].Trim()).Distinct().ToList();
            var rows = uri == Contacts.ContentUri
                ? names.Select((n, i) => new Dictionary<string, string> { ["_id"] = (i + 1).ToString(), ["display_name"] = n })
                : entries.Select(e => new Dictionary<string, string>
                {
                    ["contact_id"] = (names.IndexOf(e[0].Trim()) + 1).ToString(),
                    ["mimetype"] = CommonDataKinds.Phone.ContentItemType,
                    ["data1"] = e[1].Trim()
                });
            var conditions = (selection ?? "").Split(" AND ", StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('=')[0].Trim()).ToList();
            // Only a selection of the form "COLUMN = ? AND COLUMN = ?" is understood, with the
            // i-th argument matched by exact string equality; Android's provider accepts full SQL
            // here.
            rows = rows.Where(r => conditions.Select((c, i) => r.TryGetValue(c, out var v) && v == selectionArgs[i]).All(ok => ok));
            // A null projection makes this throw here, whereas Android treats a null projection as
            // a request for all columns.
            return new Cursor(rows.Select(r => projection.Select(c => r.TryGetValue(c, out var v) ? v : null).ToArray()).ToList());
        }

        private class Cursor : Java.Lang.Object, ICursor
        {
            private readonly List<string[]> _rows;
            private int _position = -1;

            public Cursor(List<string[]> rows) { _rows = rows; }

            public bool MoveToFirst() => (_position = 0) < _rows.Count;

            public bool MoveToNext() => ++_position < _rows.Count;

            public string GetString(int columnIndex) => _rows[_position][columnIndex];

            public void Close() => _rows.Clear();
        }
    }
}
