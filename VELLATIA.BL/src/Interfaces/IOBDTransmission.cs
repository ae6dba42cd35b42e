/*
 * Declares the request channel to an OBD device: a normal queue, a high-priority path, awaited
 * immediate requests with a millisecond timeout, and a spam request list. Received data, lost
 * transmission and a finished queue are reported through events.
 */
using VELLATIA.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IOBDTransmission
    {
        List<BluetoothRequest> SpamRequestList { get; }
        bool IsTransmissionRunning { get; }

        OBDResponse LastReading { get; }

        /// <summary>
        /// connectionTries defaults to 2, and the result is a bool.
        /// </summary>
        Task<bool> StartDataTransmission(BluetoothDeviceInfo device, int connectionTries = 2);
        Task StopDataTransmission();

        void AddRequestToQueue(BluetoothRequest request);
        void AddHighPriorityRequest(BluetoothRequest request);
        /// <summary>
        /// errLimit defaults to 3, while the fast variant takes only a timeout.
        /// </summary>
        Task<OBDResponse> ImmediateRequest(BluetoothRequest request, int timeoutMs, int errLimit = 3);
        Task<OBDResponse> ImmediateRequestFast(BluetoothRequest request, int timeoutMs);

        void AddSpamRequest(BluetoothRequest request);
        /// <summary>
        /// Removal is by ObdDataType rather than by request instance.
        /// </summary>
        void RemoveSpamRequest(ObdDataType requestType);
        void ClearSpamRequests();

        event EventHandler RecievedDataChanged;
        event EventHandler ObdTransmissionLost;
        event EventHandler RequestQueueFinished;
    }
}
