/*
 * Answers the SignalR hub's request for the active driver with the latest accurate GPS fix. The
 * constructor subscribes to Hub_GetActiveDriver and attaches the handler, so replies are sent only
 * while a provider has been created. Each matching call builds an ActiveDriverModel and sends it
 * back through Client_UpdateDriver.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.SignalR;
using System;

namespace VELLATIA.BL.Classes
{
    public class LiveViewProvider
    {
        private readonly IGpsInterpreter _gpsInterpreter;
        private readonly ISignalRAdapter _signalRAdapter;

        public LiveViewProvider(IGpsInterpreter gpsInterpreter, ISignalRAdapter signalRAdapter)
        {
            _gpsInterpreter = gpsInterpreter;
            _signalRAdapter = signalRAdapter;
            _signalRAdapter.SubscribeToMethod(SignalRAdapter.Hub_GetActiveDriver);
            _signalRAdapter.CallRecieved += SignalRAdapter_CallRecieved;
        }

        private async void SignalRAdapter_CallRecieved(object sender, SignalREventArgs args)
        {
            // Calls for other hub methods, or arriving before any accurate fix exists, get no
            // reply.
            if(args.MethodName == SignalRAdapter.Hub_GetActiveDriver && _gpsInterpreter.LastAccurateData != null)
            {
                ActiveDriverModel model;
                // Both branches copy the same position, heading and UTC time; without a current
                // vehicle, VehicleId is Guid.Empty.
                if (GlobalVariables.Vehicle != null)
                {
                    model = new ActiveDriverModel()
                    {
                        Latitude = _gpsInterpreter.LastAccurateData.Latitude,
                        Longitude = _gpsInterpreter.LastAccurateData.Longitude,
                        Heading = _gpsInterpreter.LastAccurateData.Heading,
                        Date = DateTime.UtcNow,
                        VehicleId = GlobalVariables.Vehicle.Id
                    };
                }
                else
                {
                    model = new ActiveDriverModel()
                    {
                        Latitude = _gpsInterpreter.LastAccurateData.Latitude,
                        Longitude = _gpsInterpreter.LastAccurateData.Longitude,
                        Heading = _gpsInterpreter.LastAccurateData.Heading,
                        Date = DateTime.UtcNow,
                        VehicleId = Guid.Empty
                    };
                }
                // The handler is async void, so the code that raised CallRecieved does not wait
                // for this send to finish.
                await _signalRAdapter.InvokeMethod(SignalRAdapter.Client_UpdateDriver, new object[] { model });
            }
        }
    }
}
