/*
 * Stands in for a real Bluetooth link by implementing IBluetoothConnection with fixed answers. It
 * always reports that it is connected and that Bluetooth is on, accepts every connect and send,
 * and reads back an empty successful result, so callers can run without an adapter. No state is
 * kept between calls, so any order of calls gives the same results.
 */
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;

using System;
using System.Collections.Generic;

using System.Threading.Tasks;

namespace VELLATIA.BL.Classes
{
    public class SAMockBluetoothConnection : IBluetoothConnection
    {
        public bool IsConnected
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Ignores allDevices and returns two fixed entries. The first uses the adapter display
        /// name constant, so code that matches on that name finds a device.
        /// </summary>
        public async Task<List<BluetoothDeviceInfo>> GetPairedOBDDevicesListAsync(List<BluetoothDeviceInfo> allDevices)
        {
            var devices = new List<BluetoothDeviceInfo>();
            devices.Add(new BluetoothDeviceInfo(OBDConsts.EcuSmartAdapterDisplayName, "dsa", "dsa", "dsa", "dsa", null));
            devices.Add(new BluetoothDeviceInfo("dsa", "dsa", "dsa", "dsa", "dsa", null));
            return devices;
        }

        public async Task<bool> InitalizeConnectionAsync(BluetoothDeviceInfo device, int timeoutMs, int tries)
        {
            return true;

        }

        public void CloseConnection()
        {
        }

        public bool Send(BluetoothRequest request, int timeoutMs)
        {
            return true;
        }

        public bool Checkout()
        {
            return false;
        }

        public async Task<bool> IsBluetoothOn()
        {
            return true;
        }

        public BluetoothResult Read(int timeoutMs, bool hasExpectedLength = false, BluetoothRequest forRequest = null)
        {
            return new BluetoothResult("", true);
        }

        public bool InitalizeConnection(BluetoothDeviceInfo device, int timeoutMs, int tries)
        {
            throw new NotImplementedException();
        }

    }
}
