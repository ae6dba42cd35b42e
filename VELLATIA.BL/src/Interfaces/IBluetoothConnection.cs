/*
 * Declares a Bluetooth link to an OBD adapter. It filters paired devices and opens a connection
 * synchronously or asynchronously, with a timeout in milliseconds and a try count. It also sends
 * requests and reads results with timeouts, closes the link, and checks whether Bluetooth is on.
 */
using VELLATIA.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IBluetoothConnection
    {
        bool Checkout();
        Task<List<BluetoothDeviceInfo>> GetPairedOBDDevicesListAsync(List<BluetoothDeviceInfo> allDevices);
        bool IsConnected { get; }
        Task<bool> InitalizeConnectionAsync(BluetoothDeviceInfo device, int timeoutMs, int tries);
        bool InitalizeConnection(BluetoothDeviceInfo device, int timeoutMs, int tries);
        void CloseConnection();
        bool Send(BluetoothRequest request, int timeoutMs);
        BluetoothResult Read(int timeoutMs, bool hasExpectedLength = false, BluetoothRequest forRequest = null);
        Task<bool> IsBluetoothOn();
    }
}
