/*
 * Answers SignalR requests for the active driver with the device's current position. The
 * constructor subscribes to the hub method and attaches a handler to CallRecieved. For each call
 * with a matching name, the handler sends an update built from the last accurate GPS fix and the
 * global vehicle and driver ids.
 */
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models.SignalR;
using System;

namespace VELLATIA.BL.Classes
{
    public class SignalRLocationProvider : ISignalRLocationProvider
    {
        private ISignalRAdapter _signalR;
        private IGpsInterpreter _gps;

        public SignalRLocationProvider(ISignalRAdapter signalRAdapter, IGpsInterpreter gps)
        {
            _gps = gps;
            _signalR = signalRAdapter;
            _signalR.SubscribeToMethod(SignalRAdapter.Hub_GetActiveDriver);
            // The handler sees every received call, so it filters on the method name itself.
            _signalR.CallRecieved += _signalR_CallRecieved;
        }

        private void _signalR_CallRecieved(object sender, SignalREventArgs args)
        {
            if (args.MethodName == SignalRAdapter.Hub_GetActiveDriver)
            {
                // No update is sent unless a last accurate fix exists, the GPS reports accuracy
                // and a vehicle is set. Date is stamped in UTC when the update is built.
                if (_gps.LastAccurateData != null && _gps.IsAccurate && GlobalVariables.Vehicle != null)
                {
                    _signalR.InvokeMethod(SignalRAdapter.Client_UpdateDriver, new ActiveDriverModel()
                    {
                        Latitude = _gps.LastAccurateData.Latitude,
                        Longitude = _gps.LastAccurateData.Longitude,
                        Heading = _gps.LastAccurateData.Heading,
                        Date = DateTime.UtcNow,
                        VehicleId =  GlobalVariables.Vehicle.Id,
                        DriverId = GlobalVariables.DriverId
                    });
                }
            }
        }
    }
}
