/*
 * Simulates an OBD transmission without contacting any device. Every request is answered after a
 * 100 ms sleep with a fixed reply string chosen by the request's OBD type. StartDataTransmission
 * hands TransmissionLoop to a thread adapter. Each pass of the loop answers either the oldest
 * request queued by AddHighPriorityRequest or the default current-frame request, stores the result
 * in LastReading, raises events and sleeps one second. Two volatile flags link the loop to
 * StopDataTransmission: the run condition asks the loop to end, and the running flag reports that
 * it has. ImmediateRequest and ImmediateRequestFast use the same reply path but refuse while the
 * loop is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;

using VELLATIA.BL.Classes;

namespace VELLATIA.BL.Mocks
{
    public class SAMockTransmission : IOBDTransmission
    {
        /// <summary>
        /// TransmissionLoop clears this on each exit path it takes, and StopDataTransmission waits
        /// until it reads false.
        /// </summary>
        private volatile bool _isDataTransmissionRunning;

        public bool IsTransmissionRunning { get { return _isDataTransmissionRunning; } }

        /// <summary>
        /// Set by StartDataTransmission and cleared by StopDataTransmission. The loop checks it
        /// before each pass, and again after a Disconnect or an exception, to tell a requested stop
        /// from a lost connection.
        /// </summary>
        private volatile bool _dataTransmissionThreadRunCondition;

        /// <summary>
        /// Stays null until the loop stores its first non-Disconnect response.
        /// </summary>
        private OBDResponse _lastReading;

        /// <summary>
        /// Answered on every loop pass that finds the priority queue empty.
        /// </summary>
        private BluetoothRequest _request;

        /// <summary>
        /// Consumed from the front by TransmissionLoop, one request per pass.
        /// </summary>
        private List<BluetoothRequest> _requestQueue = new List<BluetoothRequest>();

        /// <summary>
        /// Makes callers of GetResponse take turns, so a loop pass and an immediate request never
        /// build replies at the same time.
        /// </summary>
        private object _lock = new object();

        private readonly IThreadAdapter _threadAdapter;

        private readonly IDispatcherAdapter _dispatcherAdapter;

        private int noDataCount;

        public SAMockTransmission(IInstanceFactory instanceFactory,
                                  IDispatcherAdapter dispatcherAdapter)
        {
            // The adapter is fetched once, so each start initializes this same adapter again.
            _threadAdapter = instanceFactory.GetThread();
            _dispatcherAdapter = dispatcherAdapter;

            _request = Resources.SARequests.GetCurrentFrame;
        }

        /// <summary>
        /// The device and connectionTries are not read, and the method returns true. The run
        /// condition is set before Start so that the loop's first check lets it enter.
        /// </summary>
        public async Task<bool> StartDataTransmission(BluetoothDeviceInfo device, int connectionTries = 2)
        {
            _threadAdapter.Initalize(TransmissionLoop);

            _dataTransmissionThreadRunCondition = true;

            _threadAdapter.Start();

            _isDataTransmissionRunning = true;

            return true;
        }

        public async Task StopDataTransmission()
        {
            // The loop may be inside a pass of up to about 1.1 s (a 100 ms reply plus a 1000 ms
            // sleep), so the method polls every 50 ms until the loop reports it has left. Only
            // then is the thread stopped.
            _dataTransmissionThreadRunCondition = false;

            while (_isDataTransmissionRunning) await Task.Delay(50);

            _loopCounter = 0;
            _threadAdapter.Stop();
        }

        /// <summary>
        /// Sends a request and returns response, connection is closed afterwards. Use when no transmission is running.
        /// </summary>
        public async Task<OBDResponse> ImmediateRequestFast(BluetoothRequest request,
                                        int timeoutMs)
        {
            OBDResponse response;

            // While the loop runs, this returns a Disconnect response without calling GetResponse.
            // The caller can tell this refusal from a lost connection only through the log.
            if (_isDataTransmissionRunning)
            {
                StaticClasses.Logger.Append(LogLevel.OBD,
                              "[OBDTransmission:SendImmediateAnswerRequestAsync] tried to do that while " +
                              "data transmission were running.");

                response = new OBDResponse(request as OBDRequest);
                response.Status = OBDResponseStatus.Disconnect;

                return response;
            }

            // GetResponse does not read the lifetime, timeout or threshold arguments, so timeoutMs
            // does not change the result.
            response = GetResponse(request, 5, timeoutMs, 2);

            if (response.Status == OBDResponseStatus.Disconnect) return response;

            return response;
        }

        /// <param name="errLimit">amount of errors that may happen before functions throws exception</param>
        public async Task<OBDResponse> ImmediateRequest(BluetoothRequest request,
                                                          int timeoutMs, int errLimit = 3)
        {
            OBDResponse response;

            if (_isDataTransmissionRunning)
            {
                StaticClasses.Logger.Append(
                    LogLevel.OBD,
                    "[OBDTransmission:SendImmediateAnswerRequestAsync] tried to do that while data " +
                    "transmission were running.");

                response = new OBDResponse(request as OBDRequest);
                response.Status = OBDResponseStatus.Disconnect;

                return response;
            }

            // Both outcomes return the same response. errLimit and timeoutMs do not affect it.
            response = GetResponse(request, 5, timeoutMs, 2);
            if (response.Status == OBDResponseStatus.Disconnect) return response;

            return response;
        }

        public event EventHandler RequestQueueFinished;

        private void NotifyRequestQueueFinished()
        {
            // The sender is always null, so handlers cannot tell which transmission raised it.
            if (null != RequestQueueFinished) RequestQueueFinished(null, EventArgs.Empty);
        }

        public event EventHandler ObdTransmissionLost;

        private void NotifyConnectionLost()
        {
            if (null != ObdTransmissionLost) ObdTransmissionLost(null, EventArgs.Empty);
        }

        public event EventHandler RecievedDataChanged;

        /// <summary>
        /// Returns last reading from vehicle. May return null.
        /// </summary>
        public OBDResponse LastReading
        {
            get { return _lastReading; }
            // Every assignment raises RecievedDataChanged, even when the same response is stored
            // again.
            set
            {
                _lastReading = value;
                NotifyRecievedDataChanged();
            }
        }

        private OBDResponse GetResponse(BluetoothRequest request
                                        , int lifetime
                                        , int timeout
                                        , int timeoutThreshold)
        {
            // A non-null request that is not an OBDRequest makes the type checks below throw. The
            // catch then turns that into a Disconnect, which ends the loop.
            OBDResponse response = new OBDResponse(request as OBDRequest);

            if (ReferenceEquals(request, null))
            {
                StaticClasses.Logger.Append(LogLevel.OBD,
                              "[OBD_connection:GetResponse] tried null request...");
                response.Status = OBDResponseStatus.Error;
                return response;
            }

            try
            {
                lock (_lock)
                {


                    // The reply starts empty, so any type not matched below returns an empty
                    // Response that is still marked Correct.
                    response.PID = request.Message;

                    response.Response =
                        "";

                    // The sleep runs inside the lock, so concurrent callers wait their turn for up
                    // to 100 ms each.
                    _threadAdapter.Sleep(100);

                    // Each reply is the request's ExpectedAnswer, a space, then a payload ending
                    // in '>'. The types are distinct, so at most one branch applies.
                    if ((request as OBDRequest).OBDType == ObdDataType.SAValidate)
                    {
                        response.Response = Resources.SARequests.Validate.ExpectedAnswer + " " + Resources.OBDConsts.EcuSmartAdapterValidationMessage + ">";
                    }

                    if ((request as OBDRequest).OBDType == ObdDataType.TroubleCodes)
                    {
                        response.Response = Resources.SARequests.GetErrorCodes.ExpectedAnswer + " P1236;P1382;C1247;>";
                    }

                    if ((request as OBDRequest).OBDType == ObdDataType.FuelType)
                    {
                        response.Response = Resources.SARequests.GetFuelType.ExpectedAnswer + " Gasoline>";
                    }

                    if ((request as OBDRequest).OBDType == ObdDataType.SAGetFrame)
                    {
                        // The frame payload is a fixed semicolon-separated list that is identical
                        // on every call.
                        response.Response = Resources.SARequests.GetCurrentFrame.ExpectedAnswer + " 1;1;21.5215;52.512213;52;0.010;8;1523;56;51;3.21;1.11;92;32;12.2;42;1.3;0.4;-0.21;1.2;42;0.001;0.000;0.23200;0;0;0;>";
                    }

                    response.Status = OBDResponseStatus.Correct;

                    return response;
                }
            }
            catch (Exception ex)
            {
                // Any exception yields Disconnect rather than Error, and TransmissionLoop treats
                // that as a lost connection.
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse_error] main catch:" + ex.Message);

                return new OBDResponse(request as OBDRequest)
                {
                    Status = OBDResponseStatus.Disconnect
                };
            }
        }

        private bool CheckResponseEndsWithEndOfMessage(string line)
        {
            // The method compares only the last character. An empty line indexes -1 and throws.
            return (line[line.Length - 1].ToString() == Resources.Configuration.OBD2EndOfMessageSign);
        }

        /// <summary>
        /// Checks if response contains expected message (or sign, if message is empty).
        /// </summary>
        private bool CheckResponseCorrect(string line, BluetoothRequest request)
        {
            // FreezeFrameData replies must contain both the expected answer and the message. Every
            // other type needs only one of the two.
            if ((request as OBDRequest).OBDType == ObdDataType.FreezeFrameData)
            {
                return (line.Contains(request.ExpectedAnswer) && line.Contains(request.Message));
            }
            else
            {
                return (line.Contains(request.ExpectedAnswer) || line.Contains(request.Message));
            }
        }

        private int _loopCounter;

        public List<BluetoothRequest> SpamRequestList
        {
            // A new empty list is built on each read, so adding to it changes no state.
            get { return new List<BluetoothRequest>(); }
        }

        public void AddRequestToQueue(BluetoothRequest request)
        {
            
        }

        public void AddHighPriorityRequest(BluetoothRequest request)
        {
            // Queued requests are answered before the default request, oldest first, at one per
            // pass.
            _requestQueue.Add(request);
        }

        public void AddSpamRequest(BluetoothRequest request)
        {
            
        }

        public void RemoveSpamRequest(ObdDataType requestType)
        {
        }

        public void ClearSpamRequests()
        {
        }

        private void TransmissionLoop()
        {
            while (_dataTransmissionThreadRunCondition)
            {
                _loopCounter++;
                try
                {
                    OBDResponse response;

                    if(_requestQueue.Count != 0)
                    {
                        // The request is removed only after it has been answered, so it stays at
                        // index 0 while GetResponse runs.
                        response = GetResponse(_requestQueue[0],2,2500,1);
                        _requestQueue.RemoveAt(0);
                    }
                    else
                    {
                        response = GetResponse(_request, 2, 1500, 1);
                    }

                    if (response.Status == OBDResponseStatus.Disconnect)
                    {
                      // A Disconnect that arrives after a stop was requested ends the loop
                      // quietly, without raising ObdTransmissionLost.
                      if (!_dataTransmissionThreadRunCondition)
                        {
                            _isDataTransmissionRunning = false;
                            return;
                        }
                         StaticClasses.Logger.Append(LogLevel.OBD,
                                    "[OBDTransmission:TransmissionLoop] obd response status disconnect");
                          
                        HandleBrokenConnection();
                        _isDataTransmissionRunning = false;
                        return;
                    }

                    LastReading = response;

                    // Raised after every successful pass, including passes that answered only the
                    // default request.
                    NotifyRequestQueueFinished();

                    
                    // Together with the 100 ms reply sleep, this gives about one reading per 1.1
                    // s.
                    _threadAdapter.Sleep(1000);

                }
                catch (Exception ex)
                {
                    _isDataTransmissionRunning = false;
                     // An exception during a requested stop is dropped. The loop condition is then
                     // false, so the loop falls through to the final reset.
                     if (_dataTransmissionThreadRunCondition)
                    {
                        StaticClasses.Logger.Append(LogLevel.OBD,
                                    "[OBDTransmission:TransmissionLoop] exception occured", ex);

                        HandleBrokenConnection();
                        return;
                    }
                }

            }

            _isDataTransmissionRunning = false;
        }

        private void HandleBrokenConnection()
        {
            // The counter is reset before the event so that a restart begins from zero.
            // ObdTransmissionLost is raised on the loop thread.
            _loopCounter = 0;

            NotifyConnectionLost();
        }

        private async void NotifyRecievedDataChanged()
        {
            // The event is raised on the thread pool without awaiting it. Handlers therefore run
            // on another thread and may read a newer LastReading than the one that triggered them.
            Task.Run(() =>
            {
                if (null != RecievedDataChanged) RecievedDataChanged(null, EventArgs.Empty);

            });
        }

    }
}
