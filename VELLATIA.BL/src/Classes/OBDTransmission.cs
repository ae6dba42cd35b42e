/*
 * Runs a request/response exchange with an OBD device over a Bluetooth connection. After
 * StartDataTransmission opens the connection, a background thread runs TransmissionLoop: it takes
 * the head of the locked request queue, sends it through GetResponse, publishes the result through
 * LastReading (which raises RecievedDataChanged on a thread-pool task) and then removes it. When
 * the queue is empty, the loop raises RequestQueueFinished and refills the queue from the cyclic
 * list according to each request's Interval. GetResponse sorts what it reads into Correct, Error,
 * Reconnect or Disconnect, and the loop ends on either of the last two. StopDataTransmission
 * clears the run flag and waits until the loop reports that it has exited; the immediate-request
 * methods are refused while the loop runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using System.Diagnostics;

namespace VELLATIA.BL.Classes
{
    ///<summary>
    ///Klasa odpowiada za dostęp do transmisji OBD. Okresowe zapytania, czy natychmiastowe pytania.
    ///Zawiera pętlę w której sterownik wykonuje pytania i odbiera dane
    ///</summary>
    public class OBDTransmission : IOBDTransmission
    {
        /// <summary>
        /// Set true only after the thread has started, and set false by the loop on each of its
        /// exits. StopDataTransmission polls it, and the immediate-request methods refuse to send
        /// while it is true.
        /// </summary>
        private volatile bool _isDataTransmissionRunning;
        /// <summary>
        /// Cleared only by StopDataTransmission. The loop checks it at the top of each pass, while
        /// waiting on an empty queue and before reporting a broken connection, so a requested stop
        /// ends the loop without raising ObdTransmissionLost.
        /// </summary>
        private volatile bool _dataTransmissionThreadRunCondition;
        private OBDResponse _lastReading;
        private readonly IThreadAdapter _threadAdapter;
        private readonly IBluetoothConnection _obdConnection;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private readonly IOBDAdapterManager _adapterManager;
        /// <summary>
        /// Passed to GetResponse as timeoutThreshold for loop requests: 2 in DiagnosticMode,
        /// otherwise 1.
        /// </summary>
        private int _regularTransmissionTimeoutThreshold;
        private int _canErrorCounter;
        private int _errMessageCounter;
        /// <summary>
        /// Reset to 0 at the start of each GetResponse call. It counts both timed-out reads and
        /// reads that failed with an identifier exception.
        /// </summary>
        private volatile int timeoutCount;
        /// <summary>
        /// Incremented once per loop pass, so each processed request advances it, not only each
        /// refill. Cyclic requests are re-queued when it is divisible by their Interval.
        /// </summary>
        private int _loopCounter;
        /// <summary>
        /// A field, so it carries over when the loop ends and is started again. Only a Correct
        /// response resets it; Error responses leave it unchanged.
        /// </summary>
        private volatile int _reconnectCounter;

        /// <summary>
        /// Each add, insert, head read and removal happens under _lock. The loop keeps the request
        /// it is working on at index 0 until its response has been handled.
        /// </summary>
        private List<BluetoothRequest> _requestQueue = new List<BluetoothRequest>();
        /// <summary>
        /// Not guarded by _lock. The loop reads it only when the queue has drained, and requests
        /// are never removed from it by the loop.
        /// </summary>
        private List<BluetoothRequest> _spamRequests = new List<BluetoothRequest>();

        /// <summary>
        /// If a call saw at least this many timeouts before a correct answer, GetResponse makes one
        /// extra long read before returning.
        /// </summary>
        private int _timeoutsResendLimit = 5;
        private int _timeoutKickSendAt = 1;

        object _lock = new object();

        #region COntstructor, Props

        ///<summary>Konstruktor inicjalizujący klasę. Ustawia zależności od innych klas</summary>
        public OBDTransmission(IOBDAdapterManager adapterManager, IBluetoothConnection connectionAdapter, IInstanceFactory instanceFactory, IDispatcherAdapter dispatcherAdapter)
        {
            _adapterManager = adapterManager;
            // The thread adapter is obtained once, so every Start/Stop cycle reuses the same
            // instance.
            _threadAdapter = instanceFactory.GetThread();
            _obdConnection = connectionAdapter;
            _dispatcherAdapter = dispatcherAdapter;
        }

        ///<summary>Lista zapytań wysyłanych cyklicznie w pętli transmisji. (Nie jest z niej robione usuwanie zapytań</summary>
        public List<BluetoothRequest> SpamRequestList { get { return _spamRequests; } }

        ///<summary>True jeżeli pętla transmisji działa, false w przeciwnym wypadku</summary>
        public bool IsTransmissionRunning { get { return _isDataTransmissionRunning; } }

        #endregion Constructor, Props

        #region Loop

        ///<summary>Odnawia połączenie z obd, zeruje licznik i uruchamia wątek transmisji</summary>
        public async Task<bool> StartDataTransmission(BluetoothDeviceInfo device, int connectionTries = 2)
        {
            // The connection is reinitialized even when the loop is already running; in that case
            // the method then returns false without starting anything.
            if (await _obdConnection.InitalizeConnectionAsync(device, 5000, connectionTries))
            {
                if (!_isDataTransmissionRunning)
                {
                    try
                    {
                        // The run condition must be true before Start, because the loop's while
                        // condition is checked immediately and would otherwise exit at once.
                        _threadAdapter.Initalize(TransmissionLoopSync);
                        _dataTransmissionThreadRunCondition = true;

                        _threadAdapter.Start();

                        if (GlobalVariables.ApplicationMode == ApplicationMode.DiagnosticMode)
                            _regularTransmissionTimeoutThreshold = 2;
                        else
                            _regularTransmissionTimeoutThreshold = 1;

                        _isDataTransmissionRunning = true;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmissionProvider.StartDataTransmission]Connection Error", ex);
                        _isDataTransmissionRunning = false;

                        return false;
                    }
                }
            }

            return false;
        }

        ///<summary>Zatrzymuje pętlę transmisji i czyści kolejkę zapytań.</summary>
        public async Task StopDataTransmission()
        {
            ClearSpamRequests();

            //////czekamy na zakończenie wątku!
            _dataTransmissionThreadRunCondition = false;

            // Polls every 50 until the loop sets the flag false. If the loop was never started, it
            // continues at once. Only the cyclic list is emptied; requests already queued stay in
            // _requestQueue.
            while (_isDataTransmissionRunning)
                await Task.Delay(50);

            _threadAdapter.Stop();

            // Closed only after the loop has stopped, so the loop does not read from a closed
            // connection during normal shutdown.
            _obdConnection.CloseConnection();
        }

        #endregion Loop

        #region Queue management

        ///<summary>Dodaje zapytanie na koniec kolejki pętli transmisji.</summary>
        public void AddRequestToQueue(BluetoothRequest request)
        {
            if (request == null)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBDDorrovex:AddRequestToQueue] tried to add null request");
                return;
            }

            lock (_lock) _requestQueue.Add(request);
        }

        ///<summary>Dodaje zapytanie natychmiast drugie do wysłania w pętli transmisji.</summary>
        public void AddHighPriorityRequest(BluetoothRequest request)
        {
            if (request == null)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBDDorrovex:AddHighPriorityRequest] tried to add null request");
                return;
            }

            // Inserts at index 1 so that the head, which the loop may be processing and will
            // remove by RemoveAt(0), keeps its place. For example, [A,B] becomes [A,X,B], and an
            // empty queue takes X at index 0.
            lock (_lock) _requestQueue.Insert(Math.Min(1, _requestQueue.Count), request);
        }

        ///<summary>Wysyła natychmiast zapytanie (nie opłaca się stosować podczas trybu wysokiej prędkości) - ignoruje wszystkie elementy kolejki. Bazuje na timeoucie normalnym.</summary>
        public async Task<OBDResponse> ImmediateRequestFast(BluetoothRequest request, int timeoutMs)
        {
            if (_isDataTransmissionRunning)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmission:SendImmediateAnswerRequestAsync] tried to do that while data transmission were running.");

                return new OBDResponse(request as OBDRequest)
                {
                    Status = OBDResponseStatus.Disconnect
                };
            }

            // Uses a threshold of 1, an error limit of 1 and no reconnect, so a second timed-out
            // read already gives Disconnect instead of Reconnect.
            var res = await GetResponse(request, 5, timeoutMs, 1, 1, false);

            // A Disconnect result closes the connection here, because no loop is running to do it.
            if (res.Status == OBDResponseStatus.Disconnect)
                _obdConnection.CloseConnection();

            return res;
        }

        ///<summary>Wysyła natychmiast zapytanie (nie opłaca się stosować podczas trybu wysokiej prędkości) - ignoruje wszystkie elementy kolejki</summary>
        public async Task<OBDResponse> ImmediateRequest(BluetoothRequest request, int timeoutMs, int errLimit = 3)
        {
            if (_isDataTransmissionRunning)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmission:SendImmediateAnswerRequestAsync] tried to do that while data transmission were running.");

                return new OBDResponse(request as OBDRequest)
                {
                    Status = OBDResponseStatus.Disconnect
                };
            }

            // Same as the fast variant, but allows 3 timeouts and a caller-chosen error-message
            // limit.
            var res = await GetResponse(request, 5, timeoutMs, 3, errLimit, false);

            if (res.Status == OBDResponseStatus.Disconnect)
                _obdConnection.CloseConnection();

            return res;
        }

        ///<summary>Dodaje zapytanie na listę zapytań cyklicznych w pętli transmisji</summary>
        public void AddSpamRequest(BluetoothRequest request)
        {
            if (request == null)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBDDorrovex:AddSpamRequest] tried to add null request");
                return;
            }

            // Duplicates are judged by List.Contains, meaning Equals. The request is queued again
            // even when it was already in the cyclic list, so repeated calls queue it repeatedly.
            if (!_spamRequests.Contains(request))
                _spamRequests.Add(request);

            lock (_lock) _requestQueue.Add(request);
        }

        public void RemoveSpamRequest(ObdDataType requestType)
        {
            if (this._spamRequests != null)
            {
                // Iterates the separate list that FindAll returns, so removing from _spamRequests
                // does not change the list being enumerated. Entries already in the request queue
                // are not touched.
                foreach (var i in _spamRequests.FindAll(p => (p as OBDRequest).OBDType == requestType))
                {
                    _spamRequests.Remove(i);
                }
            }
        }

        ///<summary>Usuwa wszystkie zapytania cykliczne z pętli transmisji (nie usuwa tych z kolejki)</summary>
        public void ClearSpamRequests()
        {
            _spamRequests.Clear();
        }

        #endregion Queue management

        #region Event management

        ///<summary>Akcja wywoływana po odebraniu danych w pętli transmisji</summary>
        public event EventHandler RecievedDataChanged;

        ///<summary>Akcja wywoływana po tym jak żadne zapytanie z wysłanych w pętli transmisji nie dostało odpowiedzi</summary>
        public event EventHandler RequestQueueFinished;

        ///<summary>Akcja wywoływana po wykryciu utraty połączenia z urządzeniem w pętli transmisji</summary>
        public event EventHandler ObdTransmissionLost;

        ///<summary>Ostatnia odpowiedź odebrana w pętli transmisji</summary>
        public OBDResponse LastReading
        {
            get { return _lastReading; }

            // Every assignment, including one with a Reconnect status, raises RecievedDataChanged
            // asynchronously.
            set
            {
                _lastReading = value;
                NotifyRecievedDataChanged();
            }
        }
        #endregion Event management

        /// <summary>
        /// Sends one request, then reads repeatedly until the accumulated text can be classified.
        /// lifetime limits empty reads and unmatched complete lines, timeoutThreshold limits
        /// timeouts, and errMessageLimit limits ERR replies. The method contains no await, so its
        /// task is already complete when it returns.
        /// </summary>
        private async Task<OBDResponse> GetResponse(BluetoothRequest bluetoothRequest, int lifetime, int baseTimeout, int timeoutThreshold, int errMessageLimit = 3, bool allowsReconnect = true)
        {
            // A request that is not an OBDRequest becomes null here and is answered with Error
            // without being sent.
            OBDRequest request = bluetoothRequest as OBDRequest;

            OBDResponse response = new OBDResponse(request);

            int requestTimeout = baseTimeout;

            if (request == null)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] tried null request...");

                response.Status = OBDResponseStatus.Error;
                return response;
            }

            try
            {
                BluetoothResult result = new BluetoothResult("", true);
                timeoutCount = 0;

                //sety pomocnicze
                int noDataCount = 0;
                int unmatchedDataCount = 0;
                int loopCount = 0;

                response.PID = request.Message;
                response.Response = "";

                // A failed initial send ends the call with Disconnect before any read.
                if (!_obdConnection.Send(request, baseTimeout))
                {
                    StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] so it timed out");

                    response.Status = OBDResponseStatus.Disconnect;
                    return response;
                }

                while (true)
                {
                    // Once the first timeout has occurred and the previous read timed out, the
                    // read timeout grows by 1500 for later reads; the loop's 2500 becomes 4000.
                    if (timeoutCount == 1 && result.TimedOut)
                    {
                        requestTimeout += 1500;
                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] increasing request timeout to " + requestTimeout);
                    }

                    loopCount += 1;

                    result = new VELLATIA.Models.BluetoothResult("", true);

                    try
                    {
                        result = _obdConnection.Read(requestTimeout, false, request);
                    }
                    catch (Exception ex)
                    {
                        // Only exceptions whose message or inner message contains "identifier" are
                        // absorbed and counted as timeouts. Any other exception is rethrown to the
                        // outer catch, which maps it to Reconnect or Disconnect.
                        if (!ex.Message.Contains("identifier") && (ex.InnerException == null || !ex.InnerException.Message.Contains("identifier")))
                        {
                            StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] its not identifier error so throwing it");
                            throw;
                        }

                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] its identifier error so adding timeout counter");

                        if (++timeoutCount > timeoutThreshold)
                        {
                            response.Status = OBDResponseStatus.Disconnect;
                            return response; //if its an identifier error (device disconnects) then break and return error
                        }

                        _threadAdapter.Sleep(600);
                    }

                    // Text from a timed-out read is kept. In DiagnosticMode it is discarded again
                    // just before the resend.
                    if (result.TimedOut) //good msg received but its a "request resend"
                    {
                        if (!string.IsNullOrEmpty(result.StringResult))
                            response.Response += result.StringResult;

                        timeoutCount++;

                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] timeoutCount is " + timeoutCount);

                        // DiagnosticMode resends the request after each timeout until the
                        // threshold is exceeded. Other modes reread without resending, waiting 250
                        // between reads.
                        if (GlobalVariables.ApplicationMode == ApplicationMode.DiagnosticMode)
                        {
                            if (timeoutCount > timeoutThreshold)
                            {
                                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] exceeded timeoutThreshold");

                                response.Status = OBDResponseStatus.Disconnect;
                                return response;
                            }

                            response.Response = "";

                            if (!_obdConnection.Send(request, baseTimeout))
                            {
                                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] retry of sending the request failed, disconnecting");

                                response.Status = OBDResponseStatus.Disconnect;
                                return response;
                            }
                        }
                        else
                        {
                            // Example with the loop's threshold of 1 in normal mode: the first
                            // timeout brings the count to 1 and a reread with 4000; a second
                            // timeout brings it to 2 and returns Reconnect.
                            if (timeoutCount <= timeoutThreshold)
                            {
                                _threadAdapter.Sleep(250);
                                continue;
                            }

                            if (allowsReconnect)
                            {
                                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] timeout count exceeded limit, so retrying connection");

                                response.Status = OBDResponseStatus.Reconnect;
                                return response;
                            }

                            StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] timeout count exceeded limit, but not allowed to reconnect, disconnecting");

                            response.Status = OBDResponseStatus.Disconnect;
                            return response;
                        }
                    }
                    else if (string.IsNullOrEmpty(result.StringResult))
                    {
                        // Empty but not timed-out reads are tolerated lifetime times; with the
                        // loop's lifetime of 3, the fourth gives Error.
                        if (++noDataCount > lifetime)
                        {
                            StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] exceeded noDataCount");
                            response.Status = OBDResponseStatus.Error;

                            return response;
                        }

                        _threadAdapter.Sleep(600);
                    }
                    else
                    {
                        // Order matters: "BUS ERROR" also contains "ERR", so it is checked before
                        // the generic ERR branch and gives Reconnect instead of counting toward
                        // the error-message limit.
                        if (CheckResponseCanError(result.StringResult))
                        {
                            response.Status = OBDResponseStatus.Error;
                            response.Response = result.StringResult;

                            return response;
                        }

                        if (CheckResponseBusError(result.StringResult))
                        {
                            response.Status = OBDResponseStatus.Reconnect;
                            response.Response = result.StringResult;

                            return response;
                        }

                        if (CheckResponseErr(result.StringResult))
                        {
                            // _errMessageCounter is a field, so it builds up across requests. It
                            // is reset only when a complete line ending in the end sign arrives.
                            // Below the limit the same read is repeated after 250 ms. The check
                            // uses "<", so a counter already at or above the limit stops
                            // retrying.
                            if (++_errMessageCounter < errMessageLimit)
                            {
                                _threadAdapter.Sleep(250);
                                continue;
                            }

                            StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] err limit exceeded");

                            // The message box is shown through the dispatcher adapter, because
                            // this code runs on the transmission thread.
                            _dispatcherAdapter.Invoke(
                            () =>
                            StaticClasses.MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxUnplugReplug,
                            LocalizedResources.Resources.AppResources.MessageBoxUnplugReplugCaption));

                            response.Response = result.StringResult;
                            response.Status = OBDResponseStatus.Disconnect;

                            return response;
                        }

                        //if there is nothing to instantly parse then just consume the result and wait for the end of the line to do the parsing
                        if (!CheckResponseEndsWithEndOfMessage(result.StringResult))
                        {
                            StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] missing ready sign");

                            if (result.StringResult.Contains("SEARCH"))
                                _threadAdapter.Sleep(600);

                            response.Response += result.StringResult;
                        }
                        else
                        {
                            // A complete line is judged on all text gathered so far, so an answer
                            // split over several reads is matched as a whole.
                            response.Response += result.StringResult;
                            _errMessageCounter = 0;

                            if (CheckResponseCorrect(response.Response, request))
                            {
                                if (_canErrorCounter > 0)
                                    _canErrorCounter--;

                                // The extra read with 5500 is made only for its side effect, and
                                // its result is discarded.
                                if (timeoutCount >= _timeoutsResendLimit)
                                {
                                    StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] flushing resend cache:");
                                    _obdConnection.Read(5500, false, request);
                                }

                                response.Status = OBDResponseStatus.Correct;
                                return response;
                            }
                            else
                            {
                                unmatchedDataCount++;

                                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] unmatchedDataCount increased to " + unmatchedDataCount);

                                // In DiagnosticMode the first unmatched complete line already
                                // returns Error; otherwise it takes lifetime+1 unmatched lines.
                                if (unmatchedDataCount > lifetime || GlobalVariables.ApplicationMode == ApplicationMode.DiagnosticMode)
                                {
                                    StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse] unmatchedDataCount exceeded");
                                    response.Status = OBDResponseStatus.Error;

                                    return response;
                                }
                            }
                        }
                    }

                    // Pause between reads for every branch that falls through without continue or
                    // return.
                    _threadAdapter.Sleep(250);
                }
            }
            catch (Exception ex)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBD_connection:GetResponse_error] main catch:", ex);

                // A fresh response is returned, so any text gathered so far is dropped. The
                // "broken pipe" match ignores case.
                if (ex.Message.ToLower().Contains("broken pipe"))
                    return new OBDResponse(request) { Status = OBDResponseStatus.Reconnect };

                return new OBDResponse(request) { Status = OBDResponseStatus.Disconnect };
            }
        }

        private bool CheckResponseEndsWithEndOfMessage(string line)
        {
            // GetResponse calls this only after ruling out empty text, so there is always a last
            // character. The last character is compared as a string with the configured end sign.
            return line[line.Length - 1].ToString() == Static.Resources.Configuration.OBD2EndOfMessageSign;
        }

        private bool CheckResponseErr(string line)
        {
            // Excludes lines containing CAN, so a CAN error never reaches the ERR handling.
            return line.ToUpper().Contains("ERR") && !line.ToUpper().Contains("CAN");
        }

        private bool CheckResponseCanError(string line)
        {
            return line.ToUpper().Contains("CAN ERROR");
        }

        private bool CheckResponseBusError(string line)
        {
            return line.ToUpper().Contains("BUS ERROR");
        }

        private bool CheckResponseCorrect(string line, BluetoothRequest request)
        {
            // A line counts as correct if it contains the expected answer or echoes the request
            // message.
            return (line.Contains(request.ExpectedAnswer) || line.Contains(request.Message));
        }

        private async Task TransmissionLoop()
        {
            // The thread-naming call goes through the dispatcher adapter.
            _dispatcherAdapter.NameCurrentThread("TransmissionLoopThread");

            while (_dataTransmissionThreadRunCondition)
            {
                _loopCounter += 1;

                try
                {
                    // A drained queue raises RequestQueueFinished on this thread, before the
                    // refill.
                    if (_requestQueue.Count == 0)
                    {
                        NotifyRequestQueueFinished();

                        // Resets the counter to 0 if it has become negative after wrapping past
                        // int.MaxValue, so the modulo below is never negative.
                        if (_loopCounter < 0)
                            _loopCounter = 0;

                        for (int i = 0; i < _spamRequests.Count; i++)
                        {
                            // Interval 0 means the request is re-queued on every refill, which
                            // also avoids a modulo by zero. Interval 5 is re-queued when the
                            // counter is 10 but not when it is 11.
                            if (_spamRequests[i].Interval == 0)
                                lock (_lock) _requestQueue.Add(_spamRequests[i]);
                            else if (_loopCounter % _spamRequests[i].Interval == 0)
                            {
                                lock (_lock) _requestQueue.Add(_spamRequests[i]);
                            }
                        }
                    }

                    // Covers the case where the refill queued nothing. The run flag is checked
                    // every 100, so a stop is noticed while the loop is idle.
                    while (_requestQueue.Count == 0)
                    {
                        if (!_dataTransmissionThreadRunCondition)
                        {
                            _isDataTransmissionRunning = false;
                            return;
                        }

                        _threadAdapter.Sleep(100);
                    }

                    BluetoothRequest head;
                    // The head is only read here, not removed, so a high-priority insert lands
                    // behind it.
                    lock (_lock) head = _requestQueue[0];

                    // GetResponse completes synchronously, so this await continues on the same
                    // thread and the whole loop stays on the started thread. Loop requests allow
                    // reconnect, with lifetime 3 and base timeout 2500.
                    OBDResponse response = await GetResponse(head, 3, 2500, _regularTransmissionTimeoutThreshold);

                    if (response.Status == OBDResponseStatus.Disconnect)
                    {
                        if (!_dataTransmissionThreadRunCondition)
                        {
                            _isDataTransmissionRunning = false;
                            return;
                        }

                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmission:TransmissionLoop] obd response status disconnect");

                        // Closes the connection and raises ObdTransmissionLost, unless an
                        // unhandled exception has already been flagged globally.
                        HandleBrokenConnection();

                        _isDataTransmissionRunning = false;
                        return;
                    }
                    else if (response.Status == OBDResponseStatus.Reconnect)
                    {
                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmission:TransmissionLoop] obd response status reconnect");
                        _reconnectCounter += 1;

                        // The third Reconnect counted since the last Correct resets the counter
                        // and is treated as a broken connection. The first two publish the reading
                        // and end the loop, leaving the connection open and the head still queued.
                        if (_reconnectCounter > 2)
                        {
                            _reconnectCounter = 0;

                            if (!_dataTransmissionThreadRunCondition)
                            {
                                _isDataTransmissionRunning = false;
                                return;
                            }

                            StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmission:TransmissionLoop] _reconnectCounter is more than 2 so disconnecting.");

                            HandleBrokenConnection();
                            _isDataTransmissionRunning = false;

                            return;
                        }

                        LastReading = response;
                        _isDataTransmissionRunning = false;
                        return;
                    }

                    if (_reconnectCounter != 0 && response.Status == OBDResponseStatus.Correct) // reset reconnect counter on Success obd response
                        _reconnectCounter = 0;

                    // Correct and Error responses are both published, and the head is then
                    // removed.
                    LastReading = response;
                    lock (_lock) _requestQueue.RemoveAt(0);
                }
                catch (Exception ex)
                {
                    // If a stop was requested, the exception is swallowed; the while condition is
                    // then false, so the loop falls through to its final line.
                    _isDataTransmissionRunning = false;

                    if (_dataTransmissionThreadRunCondition)
                    {
                        StaticClasses.Logger.Append(LogLevel.OBD, "[OBDTransmission:TransmissionLoop] exception occured", ex);
                        System.Diagnostics.Debugger.Break();

                        HandleBrokenConnection();
                        return;
                    }
                }
            }

            _isDataTransmissionRunning = false;
        }

        private void HandleBrokenConnection()
        {
            // When the global unhandled-exception flag is set, the connection is neither closed
            // nor reported here.
            if (GlobalVariables.UnhandledExceptionOccured)
                return;

            _obdConnection.CloseConnection();
            NotifyConnectionLost();
        }

        private void NotifyRequestQueueFinished()
        {
            // Handlers receive a null sender and run synchronously on the transmission thread.
            if (RequestQueueFinished != null)
                RequestQueueFinished(null, EventArgs.Empty);
        }

        private void NotifyConnectionLost()
        {
            if (ObdTransmissionLost != null)
                ObdTransmissionLost(null, EventArgs.Empty);
        }

        private async void NotifyRecievedDataChanged()
        {
            // Not awaited, so handlers run on the thread pool and can overlap with later readings.
            // They should read LastReading themselves, since it may already hold a newer response.
            Task.Run(() => OnRecievedDataChanged());
        }

        private async void TransmissionLoopSync()
        {
            // Gives the thread adapter a parameterless void entry point; the loop's own catch
            // handles per-request exceptions.
            await TransmissionLoop();
        }

        private void OnRecievedDataChanged()
        {
            if (RecievedDataChanged != null)
                RecievedDataChanged(null, EventArgs.Empty);
        }
    }
}
