/*
 * Simulates an OBD transmission channel. A background loop, started through the thread adapter,
 * takes requests off a queue and answers each one through GetResponse with the request text plus a
 * fixed suffix. Each answer is published through LastReading, which raises RecievedDataChanged on
 * a thread-pool task. When the queue runs empty, the loop raises RequestQueueFinished and refills
 * the queue from the periodic list, based on each entry's Interval and a pass counter. Start sets
 * the run condition before starting the thread, Stop clears it and waits until the loop reports
 * its exit, and immediate requests bypass the queue and are refused while the loop runs.
 */
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using static VELLATIA.BL.Static.StaticClasses;



namespace VELLATIA.BL.Mocks
{
    /// <summary>
    /// The periodic list is shared with the loop thread without locking; queue changes lock the
    /// queue. GetResponse is serialised separately.
    /// </summary>
    public class MockOBDTransmission : IOBDTransmission
    {
        /// <summary>
        /// Pending requests in order, with the head at index 0; the head is removed only after its
        /// response is built, and the list also serves as the lock object for queue changes.
        /// </summary>
        private List<BluetoothRequest> _requestQueue = new List<BluetoothRequest>();
        /// <summary>
        /// Periodic requests copied into the queue whenever the loop finds it empty;
        /// SpamRequestList hands out this same list instance.
        /// </summary>
        private List<BluetoothRequest> _spamRequests = new List<BluetoothRequest>();
        /// <summary>
        /// Set after the thread starts and cleared by the loop when it exits; StopDataTransmission
        /// polls it, and both immediate request methods refuse to run while it is true.
        /// </summary>
        private volatile bool _isDataTransmissionRunning;
        /// <summary>
        /// Checked by the loop at the start of every pass and again when the queue is empty;
        /// clearing it ends the loop.
        /// </summary>
        private volatile bool _dataTransmissionThreadRunCondition;
        private OBDResponse _lastReading;

        private readonly IThreadAdapter _threadAdapter;
        private readonly IDispatcherAdapter _dispatcherAdapter;

        private int _canErrorCounter;
        /// <summary>
        /// Reset to zero by GetResponse on every successful answer.
        /// </summary>
        private int _errMessageCounter;

        /// <summary>
        /// Incremented once per loop pass and used with each periodic request's Interval to decide
        /// whether it is queued on a refill.
        /// </summary>
        private int _loopCounter;

        /// <summary>
        /// Serialises GetResponse between the loop thread and callers of the immediate request
        /// methods.
        /// </summary>
        private object _lock = new Object();

        public MockOBDTransmission(IInstanceFactory instanceFactory, IDispatcherAdapter dispatcherAdapter)
        {
            _threadAdapter = instanceFactory.GetThread();
            _dispatcherAdapter = dispatcherAdapter;
        }

        public List<BluetoothRequest> SpamRequestList
        {
            get { return _spamRequests; }
        }
        
        #region IOBDTransmission Methods
        public bool IsTransmissionRunning
        {
            get { return _isDataTransmissionRunning; }
        }

        /// <summary>
        /// Waits 300 ms and then starts the loop only if it is not already running. Returns false
        /// when it is already running or when starting the thread throws. The method contains no
        /// await, so it completes synchronously.
        /// </summary>
        public async Task<bool> StartDataTransmission(BluetoothDeviceInfo device, int connectionTries = 2)
        {
            _threadAdapter.Sleep(300);

            if (!_isDataTransmissionRunning)
            {
                try
                {
                    _threadAdapter.Initalize(TransmissionLoop);
                    // Set before Start so the new thread does not see a false run condition on its
                    // first check and exit at once.
                    _dataTransmissionThreadRunCondition = true;
                    _threadAdapter.Start();
                    _isDataTransmissionRunning = true;

                    return true;
                }
                catch (Exception e)
                {
                    Logger.Append(LogLevel.OBD, "[OBDTransmissionProvider.StartDataTransmission]Connection Error", e);
                    _isDataTransmissionRunning = false;

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the periodic list first so the loop cannot refill the queue, then asks the loop
        /// to end. Requests still queued stay in the queue.
        /// </summary>
        public async Task StopDataTransmission()
        {
            ClearSpamRequests();
            _dataTransmissionThreadRunCondition = false;

            // Returns immediately if the loop never started; otherwise it checks every 50 ms until
            // the loop clears the flag on its way out.
            while (_isDataTransmissionRunning)
            {
                await Task.Delay(50);
            }
            _threadAdapter.Stop();
            _threadAdapter.Sleep(300);
        }

        public void AddRequestToQueue(BluetoothRequest request)
        {
            if (request == null)
            {
                Logger.Append(LogLevel.OBD, "[OBDOjrzyn:AddRequestToQueue] tried to add null request");
                return;
            }

            lock (_requestQueue)
            {
                _requestQueue.Add(request);
            }
        }

        /// <summary>
        /// Inserts high prioryty request after first element in queue.
        /// </summary>
        /// <param name="request"></param>
        public void AddHighPriorityRequest(BluetoothRequest request)
        {
            if (request == null)
            {
                Logger.Append(LogLevel.OBD, "[OBDOjrzyn:AddHighPriorityRequest] tried to add null request");
                return;
            }

            lock (_requestQueue)
            {
                // On an empty queue this inserts at index 0, and otherwise at index 1 behind the
                // head that may be in progress; for example, queue [A,B] plus X becomes [A,X,B].
                _requestQueue.Insert(Math.Min(1, _requestQueue.Count), request);
            }
        }

        /// <summary>
        /// Refused with a Disconnect status while the loop runs; otherwise it answers directly
        /// through GetResponse and pauses 300 ms after a Disconnect result.
        /// </summary>
        public async Task<OBDResponse> ImmediateRequest(BluetoothRequest request, int timeoutMs, int errLimit)
        {
            
            if (_isDataTransmissionRunning)
            {
                Logger.Append(LogLevel.OBD, "[OBDTransmission:SendImmediateAnswerRequestAsync] tried to do that while data transmission were running.");
                return new OBDResponse(request as OBDRequest) { Status = OBDResponseStatus.Disconnect };
            }

            var tmpResponse = GetResponse(request, lifetime: 5, timeout: timeoutMs, timeoutThreshold: 2);
            if (tmpResponse.Status == OBDResponseStatus.Disconnect)
            {
                _threadAdapter.Sleep(300);
            }

            return tmpResponse;
}

        /// <summary>
        /// DO NOT USE WHEN DATA TRANSMISSION IS RUNNING. PROBLEM!
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeoutMs"></param>
        /// <returns></returns>
        public async Task<OBDResponse> ImmediateRequestFast(BluetoothRequest request, int timeoutMs)
        {
            if (_isDataTransmissionRunning)
            {
                Logger.Append(LogLevel.OBD, "[OBDTransmission:SendImmediateAnswerRequestAsync] tried to do that while data transmission were running.");
                return new OBDResponse(request as OBDRequest) { Status = OBDResponseStatus.Disconnect };
            }

            var tmpResponse = GetResponse(request, lifetime: 5, timeout: timeoutMs, timeoutThreshold: 2);

            return tmpResponse;
        }

        public event EventHandler RequestQueueFinished;
        public event EventHandler ObdTransmissionLost;

        /// <summary>
        /// The periodic list keeps one copy of each request as judged by Contains, but the request
        /// is queued once right away even when it is already listed.
        /// </summary>
        public void AddSpamRequest(BluetoothRequest request)
        {
            if (request == null)
            {
                Logger.Append(LogLevel.OBD, "[OBDOjrzyn:AddSpamRequest] tried to add null request");
                return;
            }

            if (!_spamRequests.Contains(request))
            {
                _spamRequests.Add(request);
            }

            lock (_requestQueue)
            {
                _requestQueue.Add(request);
            }
        }

        /// <summary>
        /// FindAll builds a separate list, so removing entries during the foreach is allowed; all
        /// entries of the given type are removed, but copies already in the queue are kept.
        /// </summary>
        public void RemoveSpamRequest(ObdDataType requestType)
        {
            if (_spamRequests == null)
            {
                return;
            }

            foreach (var spamRequest in _spamRequests.FindAll(p => (p as OBDRequest).OBDType == requestType))
            {
                _spamRequests.Remove(spamRequest);
            }
        }

        /// <summary>
        /// Copies already placed in the queue are not removed.
        /// </summary>
        public void ClearSpamRequests()
        {
            _spamRequests.Clear();
        }

        public event EventHandler RecievedDataChanged;

        /// <summary>
        /// Every assignment raises RecievedDataChanged, even when the same response is assigned
        /// again.
        /// </summary>
        public OBDResponse LastReading
        {
            get { return _lastReading; }
            set
            {
                _lastReading = value;
                NotifyRecievedDataChanged();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Holds _lock, sleeps 100 ms and answers with the request message followed by " MOCKED",
        /// for example "ABC" becomes "ABC MOCKED" with status Correct. A null request gives Error,
        /// and any exception gives a fresh Disconnect response.
        /// </summary>
        private OBDResponse GetResponse(BluetoothRequest request, int lifetime, int timeout, int timeoutThreshold)
        {
            var response = new OBDResponse(request as OBDRequest);

            if (request == null)
            {
                Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] tried null request...");
                response.Status = OBDResponseStatus.Error;
                return response;
            }

            try
            {
                lock (_lock)
                {
                    response.PID = request.Message;
                    response.Response = "";

                    _threadAdapter.Sleep(100);

                    var tmp = new BluetoothResult("", true);

                    tmp = new BluetoothResult(request.Message + " MOCKED", false);

                    response.Response += tmp.StringResult;

                    _errMessageCounter = 0;
                    response.Status = OBDResponseStatus.Correct;
                    return response;
                }

            }
            catch (Exception e)
            {
                Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse_error] main catch:" + e.Message);
                return new OBDResponse(request as OBDRequest) { Status = OBDResponseStatus.Disconnect };
            }
        }

        /// <summary>
        /// Compares the last character with the configured end sign; an empty line throws because
        /// index -1 is read.
        /// </summary>
        private bool CheckResponseEndsWithEndOfMessage(string line)
        {
            return line[line.Length - 1].ToString() == Resources.Configuration.OBD2EndOfMessageSign;
        }

        /// <summary>
        /// Case-insensitive, and a line containing CAN is excluded so that CAN ERROR is reported by
        /// CheckResponseCanError instead.
        /// </summary>
        private bool CheckResponseErr(string line)
        {
            return line.ToUpper().Contains("ERR") && !line.ToUpper().Contains("CAN");
        }

        private bool CheckResponseCanError(string line)
        {
            return line.ToUpper().Contains("CAN ERROR");
        }

        /// <summary>
        /// VIN responses must contain both the expected answer and the echoed message; other types
        /// need only one of the two.
        /// </summary>
        private bool CheckResponseCorrect(string line, BluetoothRequest request)
        {
            if ((request as OBDRequest).OBDType == ObdDataType.VIN)
            {
                return line.Contains(request.ExpectedAnswer) && line.Contains(request.Message);
            }

            return (line.Contains(request.ExpectedAnswer) || line.Contains(request.Message));
        }

        private void TransmissionLoop()
        {
            while (_dataTransmissionThreadRunCondition)
            {
                _loopCounter++;
                try
                {
                    if (_requestQueue.Count == 0)
                    {
                        NotifyRequestQueueFinished();

                        // After int overflow the counter goes negative; resetting it keeps the
                        // modulo below meaningful.
                        if (_loopCounter < 0)
                        {
                            _loopCounter = 0;
                        }

                        lock (_requestQueue)
                        {
                            // Interval 0 queues the request on every refill and also keeps the
                            // modulo from dividing by zero; with Interval 3, a refill at counter 6
                            // queues it and one at counter 7 does not.
                            for (var i = 0; i < _spamRequests.Count; i++)
                            {
                                if (_spamRequests[i].Interval == 0)
                                {
                                    _requestQueue.Add(_spamRequests[i]);
                                }
                                else if (_loopCounter % _spamRequests[i].Interval == 0)
                                {
                                    _requestQueue.Add(_spamRequests[i]);
                                }
                            }
                        }
                    }

                    // Sleeps briefly when nothing is queued, then starts the next pass. A stop
                    // request seen here clears the running
                    // flag, which StopDataTransmission polls before stopping the thread.
                    if (_requestQueue.Count == 0)
                    {
                        if (!_dataTransmissionThreadRunCondition)
                        {
                            _isDataTransmissionRunning = false;
                            return;
                        }

                        _threadAdapter.Sleep(100);
                        continue;
                    }

                    // The head is read under the lock, but the response is built outside it, so
                    // producers can add requests meanwhile; the head is removed only afterwards,
                    // which is why high-priority inserts go to index 1.
                    BluetoothRequest head;
                    lock (_requestQueue)
                    {
                        head = _requestQueue[0];
                    }
                    var tmpResponse = GetResponse(head, lifetime: 3, timeout: 2500, timeoutThreshold: 1);
                    lock (_requestQueue)
                    {
                        _requestQueue.RemoveAt(0);
                    }

                    LastReading = tmpResponse;
                }
                catch (Exception e)
                {
                    // If a stop was requested, the exception is dropped, and the next pass sees
                    // the cleared run condition and exits. Otherwise the loop logs the exception,
                    // raises ObdTransmissionLost after 300 ms and ends.
                    _isDataTransmissionRunning = false;
                    if (_dataTransmissionThreadRunCondition)
                    {
                        Logger.Append(LogLevel.OBD, "[OBDTransmission:TransmissionLoop] exception occured", e);
                        HandleBrokenConnection();
                        return;
                    }
                }
            }
            // Normal exit after the run condition was cleared at the top of a pass.
            _isDataTransmissionRunning = false;
        }

        private void HandleBrokenConnection()
        {
            _threadAdapter.Sleep(300);
            NotifyConnectionLost();
        }

        /// <summary>
        /// Raised synchronously on the loop thread with a null sender, so handlers delay the refill
        /// that follows.
        /// </summary>
        private void NotifyRequestQueueFinished()
        {
            if (RequestQueueFinished != null)
            {
                RequestQueueFinished(null, EventArgs.Empty);
            }
        }

        private void NotifyConnectionLost()
        {
            if (ObdTransmissionLost != null)
            {
                ObdTransmissionLost(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handlers run on a thread-pool task that is not awaited, so the loop goes on at once and
        /// a handler may read a LastReading newer than the one that triggered it.
        /// </summary>
        private async void NotifyRecievedDataChanged()
        {
            Task.Run(() =>
            {
                if (RecievedDataChanged != null)
                {
                    RecievedDataChanged(null, EventArgs.Empty);
                }
            });
        }

        #endregion
    }
}
