/*
 * Implements IBluetoothAdapter so that connection setup succeeds without hardware. Bluetooth
 * always reads as on, and Checkout and InitalizeConnectionAsync return true. ForceBluetoothEnabled
 * and CloseConnection do nothing. IsConnected is a plain settable flag that no member here
 * changes, so callers set it themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.Models;

namespace VELLATIA.BL.Mocks
{
    /// <summary>
    /// Class for testing of ECUCOM
    /// </summary>
    public class MockBluetoothAdapter : IBluetoothAdapter
    {
        /// <summary>
        /// Get-only with no initializer or assignment, so it stays false.
        /// </summary>
        public bool HadUnauthorizedException { get; }
        /// <summary>
        /// Fixed true whether or not ForceBluetoothEnabled was called.
        /// </summary>
        public bool IsBluetoothOn { get { return true; } }
        public bool IsConnected { get; set; }
        /// <summary>
        /// Builds a new empty list on every get, so items added by a caller are gone on the next
        /// read.
        /// </summary>
        public List<BluetoothDeviceInfo> PairedDevices
        {
            get
            {
                return new List<BluetoothDeviceInfo>();
            }
        }

        /// <summary>
        /// Returns true at once for any timeout, including zero or negative ones.
        /// </summary>
        public bool Checkout(int timeoutMs)
        {
            return true;
        }

        public void ForceBluetoothEnabled()
        {
            
        }

        public void CloseConnection()
        {
           
        }

        /// <summary>
        /// Ignores the device and timeout and completes with true; the body has no await, so the
        /// task finishes synchronously.
        /// </summary>
        public async Task<bool> InitalizeConnectionAsync(BluetoothDeviceInfo device, int timeout = 0)
        {
            return true;
        }

        public BluetoothResult ReadByte(int timeoutMs)
        {
            throw new NotImplementedException();
        }

        public BluetoothResult ReadChar(int timeoutMs)
        {
            throw new NotImplementedException();
        }

        public Task<BluetoothResult> ReadCharAsync(int timeoutMs)
        {
            throw new NotImplementedException();
        }

        public BluetoothResult ReadUnloaded(int timeoutMs)
        {
            throw new NotImplementedException();
        }

        public BluetoothResult ReadUntil(int timeoutMs, char delimeter)
        {
            throw new NotImplementedException();
        }

        public Task<BluetoothResult> ReadUntilAsync(int timeoutMs, int bytes)
        {
            throw new NotImplementedException();
        }

        public Task<BluetoothResult> ReadUntilAsync(int timeoutMs, char delimeter)
        {
            throw new NotImplementedException();
        }

        public Task RefreshStatus(int timeout)
        {
            throw new NotImplementedException();
        }

        public bool SendBytes(byte[] request, int timeoutMs)
        {
            throw new NotImplementedException();
        }

        public bool SendString(string request, int timeoutMs)
        {
            throw new NotImplementedException();
        }
    }
}
