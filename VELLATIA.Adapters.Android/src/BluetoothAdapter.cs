using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using VELLATIA.BL.Static.Extensions;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;
using GalaSoft.MvvmLight.Views;
using Java.Lang;
using Java.Util;
using AndroidBluetoothAdapter = Android.Bluetooth.BluetoothAdapter;
using Exception = System.Exception;
using String = System.String;

namespace VELLATIA.Adapters.Android
{
    /// <summary>
    /// Wraps the platform default Bluetooth adapter and one serial socket with its reader and
    /// writer. Several read methods throw NotImplementedException, so callers must use ReadChar and
    /// ReadUnit.
    /// </summary>
    public class BluetoothAdapter : IBluetoothAdapter
    {
        #region Private

        private BluetoothSocket _socket;
        private StreamReader _streamReader;
        private StreamWriter _streamWriter;
        private BluetoothDeviceInfo _connectedDevice;
        private bool _isConnected;
        /// <summary>
        /// Serial Port Profile UUID, the standard identifier for RFCOMM serial links.
        /// </summary>
        private const string _serialPortProfileUuid = "00001101-0000-1000-8000-00805F9B34FB";
        private readonly AndroidBluetoothAdapter _adapter;

        #endregion Private

        public BluetoothAdapter()
        {
            // DefaultAdapter is null on hardware without Bluetooth; RefreshStatus(int) checks for
            // that, but IsBluetoothOn does not.
            _adapter = AndroidBluetoothAdapter.DefaultAdapter;
            PairedDevices = new List<BluetoothDeviceInfo>();
        }

        public string GetNetworkName()
        {
            if (_connectedDevice != null)
            {
                return _connectedDevice.DisplayName;
            }
            return String.Empty;
        }

        /// <summary>
        ///     Opens the RFCOMM serial link (Serial Port Profile) to the paired device and the reader and
        ///     writer on its streams. Any failure closes what was opened and gives false.
        /// </summary>
        /// <param name="timeout">timeout in ms for connecting, 0 for none.</param>
        public async Task<bool> InitalizeConnectionAsync(BluetoothDeviceInfo device, int timeout = 0)
        {
            CloseConnection();
            try
            {
                _socket = _adapter.GetRemoteDevice(device.HostAddress).CreateRfcommSocketToServiceRecord(UUID.FromString(_serialPortProfileUuid));
                var connecting = Task.Run(() => _socket.Connect());
                await (timeout > 0 ? connecting.TimeoutAfter(timeout) : connecting);

                // One byte per character, so the smart adapter's binary frames pass through the
                // string reads unchanged.
                _streamReader = new StreamReader(_socket.InputStream, Encoding.Latin1, false);
                _streamWriter = new StreamWriter(_socket.OutputStream, Encoding.Latin1);
                _pendingRead = null;
                _pendingPeek = null;
                _connectedDevice = device;
                _isConnected = true;
                Logger.Append("[BluetoothAdapter:InitalizeConnectionAsync] connected to " + device.DisplayName);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Append("[BluetoothAdapter:InitalizeConnectionAsync] failed", ex);
                CloseConnection();
                return false;
            }
        }

        public Task<BluetoothResult> ReadUntilAsync(int timeoutMs, char delimeter)
        {
            return Task.Run(() => ReadUntil(timeoutMs, delimeter));
        }

        public Task<BluetoothResult> ReadCharAsync(int timeoutMs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Reads up to and including the delimiter. When the time runs out or the link ends, the
        ///     text read so far comes back marked as timed out.
        /// </summary>
        public BluetoothResult ReadUntil(int timeoutMs, char delimeter)
        {
            var text = new StringBuilder();
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            try
            {
                do
                {
                    var read = ReadWithin((int)(deadline - DateTime.UtcNow).TotalMilliseconds);
                    if (read < 0)
                    {
                        return new BluetoothResult(text.ToString(), true);
                    }
                    text.Append((char)read);
                }
                // A binary reply, "COMMAND LENGTH BYTES", ends LENGTH bytes after its header; its bytes may hold the delimiter.
                while (text[text.Length - 1] != delimeter || (text.ToString().Split(' ') is var words && words.Length > 2 && int.TryParse(words[1], out var length) && text.Length <= words[0].Length + words[1].Length + 2 + length));
            }
            catch (System.TimeoutException)
            {
                return new BluetoothResult(text.ToString(), true);
            }
            return new BluetoothResult(text.ToString(), false);
        }

        private Task<int> _pendingRead;

        /// <summary>
        ///     One character (-1 at the end of the link). A read that outlasts its time is kept and
        ///     handed to the next call, so no character is lost.
        /// </summary>
        private int ReadWithin(int timeoutMs)
        {
            _pendingRead = _pendingRead ?? Task.Run(() => _streamReader.Read());
            if (!_pendingRead.Wait(System.Math.Max(timeoutMs, 0)))
            {
                throw new System.TimeoutException("reading by bluetooth timed out");
            }
            var read = _pendingRead.Result;
            _pendingRead = null;
            return read;
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        public BluetoothResult ReadUnloaded(int timeoutMs)
        {
            throw new NotImplementedException();
        }

        public bool IsBluetoothOn
        {
            get { return _adapter.IsEnabled; }
        }

        public void ForceBluetoothEnabled()
        {
            var requestBluetoothOn = new Intent(AndroidBluetoothAdapter.ActionRequestEnable);
            ActivityBase.CurrentActivity.StartActivityForResult(requestBluetoothOn, 0);
        }

        /// <summary>
        /// Replaced with a new list on every refresh, so a reference held by a caller goes stale
        /// and is never updated in place.
        /// </summary>
        public List<BluetoothDeviceInfo> PairedDevices { get; private set; }

        /// <summary>
        ///     Refreshes what Bluetooth devices have been paired with the device
        /// </summary>
        public async Task RefreshStatus()
        {
            try
            {
                // BondedDevices can fail while the radio is off; the catch below turns that case
                // into a logged empty result.
                System.Collections.Generic.ICollection<BluetoothDevice> pairedDevicies =  _adapter.BondedDevices;
                PairedDevices = new List<BluetoothDeviceInfo>();
                foreach (BluetoothDevice device in pairedDevicies)
                {
                    Logger.Append("[ConnectionAdapter.RefreshStatus] paired device called " + device.Name + " was found");
                    // The name and the address each fill two fields; the two nulls are left unset
                    // for paired but unconnected devices.
                    PairedDevices.Add(new BluetoothDeviceInfo(device.Name, device.Name, null, device.Address, device.Address, null));
                }
            }
            catch (Exception ex)
            {
                // An exception only counts as expected when Bluetooth is off; any other failure is
                // rethrown to the caller.
                if (!IsBluetoothOn)
                {
                    Logger.Append("[BluetoothAdapter:RefreshStatus] bluetooth off", ex);
                    return;
                }
                throw;
            }
        }

        /// <summary>
        ///     Refreshes what Bluetooth devices have been paired with the device
        /// </summary>
        /// <param name="timeout">timeout in ms.</param>
        public async Task RefreshStatus(int timeout)
        {
            // Checked here rather than in the constructor, so building the adapter on a device
            // without Bluetooth does not throw.
            if (_adapter == null)
            {
                Logger.Append("[BluetoothAdapter:RefreshStatus] No bluetooth module or it's broken");
                throw new NoBluetoothOrBrokenException("No bluetooth module or it's broken", null);
            }
            try
            {
                // A timeout is logged and swallowed, so PairedDevices may still hold the previous
                // or a partly filled list.
                await RefreshStatus().TimeoutAfter(timeout);
            }
            catch (Models.CustomExceptions.TimeoutException ex)
            {
                Logger.Append("[BluetoothAdapter:RefreshStatus] timed out", ex);
            }
        }

        /// <summary>
        ///     Close socket
        /// </summary>
        public void CloseConnection()
        {
            Logger.Append("[ConnectionAdapter:CloseConnection] started");

            // Cleared first, so GetNetworkName returns empty even if a close step below throws.
            _connectedDevice = null;
            // Each resource is closed in its own try, so one failure does not keep the rest from
            // being released.
            try
            {
                if (_socket != null)
                {
                    _socket.Close();
                    _socket.Dispose();
                    _socket = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Append("[ConnectionAdapter:CloseConnection] failed on _socket with exception", ex);
            }
            try
            {
                if (_streamReader != null)
                {
                    // The reader and writer fields are not set to null, so after closing they
                    // still point at disposed streams.
                    _streamReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Append("[ConnectionAdapter:CloseConnection] failed on _streamReader with exception", ex);
            }
            try
            {
                if (_streamWriter != null)
                {
                    _streamWriter.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Append("[ConnectionAdapter:CloseConnection] failed on _streamWriter with exception", ex);
            }
            _isConnected = false;
            Logger.Append("[ConnectionAdapter:CloseConnection] completed");
        }

        readonly object _lock = new object();

        public bool SendString(string request, int timeoutMs)
        {
            // Serialises writes so that concurrent requests do not interleave on the stream.
            lock (_lock)
            {
                try
                {
                    // Throws NullReferenceException when no connection was opened; only
                    // TimeoutException is caught, and timeoutMs is not used.
                    _streamWriter.Write(request);
                    _streamWriter.Flush();
                }
                catch (System.TimeoutException ex)
                {
                    Logger.Append("[BluetoothAdapter:Send]", ex);
                    return false;
                }
                return true;
            }
        }

        private Task<int> _pendingPeek;

        public BluetoothResult ReadChar(int timeoutMs)
        {
            UInt32 load = 0;
            try
            {
                // Peek runs on a worker so the wait can end after timeoutMs. On timeout the peek
                // keeps running and the next call waits for that same peek instead of starting
                // another one.
                Task<int> peek = _pendingPeek ?? Task.Run(() => _streamReader.Peek());
                _pendingPeek = null;
                if (!peek.Wait(timeoutMs))
                {
                    _pendingPeek = peek;
                    throw new System.TimeoutException("streamReader peek method time out.");
                }
                load = (UInt32)peek.Result;
            }
            catch (Exception ex)
            {
                // Any failure, including the timeout, becomes a result whose second argument is
                // true.
                return new BluetoothResult("", true); ;
            }

            // A peeked value of 0 is returned as a result with its third flag set and no data.
            // Peek's -1 casts to UInt32.MaxValue and goes on to ReadUnit.
            if (load == 0)
            {
                return new BluetoothResult("", false, true);
            }
            else
            {
                return new BluetoothResult(ReadUnit(timeoutMs), false);
            }
        }


        /// <summary>
        ///     Whether the link to the adapter is still open.
        /// </summary>
        public bool Checkout(int timeoutMs)
        {
            return _isConnected && _socket != null && _socket.IsConnected;
        }


        public string ReadUnit(int timeoutMs)
        {
            // Reads one char on a worker task. On timeout the read keeps running and the next
            // call waits for that same read instead of starting another one.
            Task<int> read = _pendingRead ?? Task.Run(() => _streamReader.Read());
            _pendingRead = null;
            if (!read.Wait(timeoutMs))
            {
                _pendingRead = read;
                throw new System.TimeoutException("reading char by bluetooth timed out");
            }

            return ((char)read.Result).ToString();
        }

        public bool SurpressConnectionFailure { get { return false; } set { } }
        public bool HadUnauthorizedException { get; }

        public bool SendBytes(byte[] request, int timeoutMs)
        {
            throw new System.NotImplementedException();
        }

        public BluetoothResult ReadByte(int timeoutMs)
        {
            try
            {
                var read = ReadWithin(timeoutMs);
                return read < 0 ? new BluetoothResult(0, true, false) : new BluetoothResult((byte)read, false, false);
            }
            catch (System.TimeoutException)
            {
                return new BluetoothResult(0, true, false);
            }
        }
    }
}
