/*
 * Declares the OBD reading side: transmission start and stop, a visible parameter set, immediate
 * requests, and events for data, full packages, a finished request queue, fuel type and lost
 * transmission.
 */
using VELLATIA.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IOBDManager : ITransmittableDevice
    {
        void UpdateVisibleParameterSet(List<ObdDataType> parameterList);

        Task ReadAvaliableRequests();

        SAInterpretedFrame CurrentSAFrame { get; }

        event FuelConsumptionDataEventHandler NewOBDCycleData;

        event EventHandler ObdDataRecieved;

        event EventHandler FullPackageObdDataRecieved;

        event EventHandler ObdRequestQueueFinished;

        event EventHandler FuelTypeRecieved;

        /// <summary>
        /// Redeclares ITransmittableDevice.TransmissionLost and hides it; a single public event in
        /// an implementing class satisfies both.
        /// </summary>
        event EventHandler TransmissionLost;

        void SetAdapterType(OBDDeviceType type);

        Task<bool> StartTransmission();

        void StopTransmission();

        Task StopTransmissionAsync();

        /// <summary>
        /// timeout defaults to 2000 and errLimit to 3, the same error limit as
        /// IOBDTransmission.ImmediateRequest, which names its timeout timeoutMs; fast defaults to
        /// false.
        /// </summary>
        Task<OBDInterpretedResponse> ImmediateRequest(OBDRequest request, int timeout = 2000, int errLimit = 3, bool fast = false);
    }
}
