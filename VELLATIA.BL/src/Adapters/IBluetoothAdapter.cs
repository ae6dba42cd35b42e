/*
 * Declares the Bluetooth link the business layer talks to. It covers the switch state, paired
 * devices, connecting and closing, and sending or reading data with per-call timeouts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// The serial Bluetooth link to the OBD adapter: paired devices, connection, reads and writes with timeouts.
    /// </summary>
    public interface IBluetoothAdapter
    {
        bool IsConnected { get; set; }
        bool IsBluetoothOn { get; }
        bool HadUnauthorizedException { get; }
        List<BluetoothDeviceInfo> PairedDevices { get; }
        Task<bool> InitalizeConnectionAsync(BluetoothDeviceInfo device, int timeout = 0);
        void ForceBluetoothEnabled();
        Task RefreshStatus(int timeout);
        void CloseConnection();
        /// <summary>
        /// The send, Checkout and read members take timeouts in milliseconds and return bool or
        /// BluetoothResult directly. Only ReadChar and ReadUntil also have Task-returning variants.
        /// </summary>
        bool SendString(string request, int timeoutMs);
        bool SendBytes(byte[] request, int timeoutMs);
        bool Checkout(int timeoutMs);
        BluetoothResult ReadChar(int timeoutMs);
        Task<BluetoothResult> ReadCharAsync(int timeoutMs);
        BluetoothResult ReadByte(int timeoutMs);
        BluetoothResult ReadUnloaded(int timeoutMs);
        BluetoothResult ReadUntil(int timeoutMs, char delimeter);
        Task<BluetoothResult> ReadUntilAsync(int timeoutMs, char delimeter);
    }
}
