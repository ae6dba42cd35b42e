#if __ANDROID__
#define ANDROID_A
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources;
using VELLATIA.Models;
using static VELLATIA.BL.Static.Resources;
using System.Text;
using VELLATIA.BL.Static.Extensions;
#if ANDROID_A
using Android.Content;
#endif


namespace VELLATIA.BL.Classes
{

    public class SATransmission : IOBDTransmission
    {
        private volatile bool _isDataTransmissionRunning;
        private volatile bool _dataTransmissionThreadRunCondition;
        private OBDResponse _lastReading;
        private readonly IBluetoothConnection _bluetoothConnection;
        private readonly IOBDAdapterManager _obdAdapter;
        private IDataInterpreter _dataInterpreter;
        private List<BluetoothRequest> _requestQueue = new List<BluetoothRequest>();
        public SATransmission(IOBDAdapterManager obdAdapter ,IBluetoothConnection connectionAdapter)
        {
            _obdAdapter = obdAdapter;
            _bluetoothConnection = connectionAdapter;
        }
        public bool IsTransmissionRunning => _isDataTransmissionRunning;

        public OBDResponse LastReading
        {
            get
            {
                return _lastReading;
            }
            set
            {
                _lastReading = value;
                NotifyRecievedDataChanged();
            }
        }

        /// <summary>The smart adapter sends its frames unasked: it polls no requests.</summary>
        public List<BluetoothRequest> SpamRequestList => new List<BluetoothRequest>();

        public event EventHandler ObdTransmissionLost;
        public event EventHandler RecievedDataChanged;
        public event EventHandler RequestQueueFinished;

        private void HandleBrokenConnection()
        {
            _bluetoothConnection.CloseConnection();
            NotifyConnectionLost();
        }

        private void NotifyRequestQueueFinished()
        {
            if (RequestQueueFinished != null)
            {
                RequestQueueFinished(null, EventArgs.Empty);
            }
        }

        private void NotifyConnectionLost()
        {
            if (this.ObdTransmissionLost != null)
            {
                this.ObdTransmissionLost(null, EventArgs.Empty);
            }
        }

        private async void NotifyRecievedDataChanged()
        {
            Task.Run(() => 
            {
                if (this.RecievedDataChanged != null)
                {
                    this.RecievedDataChanged(null, EventArgs.Empty);
                }
            });
        }

        public void AddHighPriorityRequest(BluetoothRequest request)
        {
            lock (_requestQueue)
            {
                if(_requestQueue.Count != 0)
                {
                    _requestQueue.Insert(1, request);
                    return;
                }
                _requestQueue.Add(request);
            }
        }

        public void AddRequestToQueue(BluetoothRequest request)
        {
            lock (_requestQueue)
            {
                _requestQueue.Add(request);
            }
        }

        public async Task<OBDResponse> ImmediateRequest(BluetoothRequest request,int timeoutMs, int errLimit = 3)
        {
            if (_isDataTransmissionRunning)
            {
                Logger.Append("[SATransmission:ImmediateRequest] tried to do that while data transmission were running.",
                    LogLevel.Any);
                return new OBDResponse(request as OBDRequest) { Status = OBDResponseStatus.Error };
            }

            var response = await GetResponse(request, errLimit);
            if (response.Status == OBDResponseStatus.Error)
            {
                _bluetoothConnection.CloseConnection();
            }
            return response;

        }
        public async Task<OBDResponse> ImmediateRequestFast(BluetoothRequest request, int timeoutMs)
        {
            if (_isDataTransmissionRunning)
            {
                Logger.Append("[SATransmission:ImmediateRequest] tried to do that while data transmission were running.",
                    LogLevel.Any);
                return new OBDResponse(request as OBDRequest) { Status = OBDResponseStatus.Error };
            }

            var response = await GetResponse(request,0);
            if (response.Status == OBDResponseStatus.Error)
            {
                _bluetoothConnection.CloseConnection();
            }
            return response;

        }

        public async Task<bool> StartDataTransmission(BluetoothDeviceInfo device,int connectionTries)
        {
            if (await _bluetoothConnection.InitalizeConnectionAsync(device, 5000, connectionTries) && _isDataTransmissionRunning == false)
            {
                try
                {
                    _dataTransmissionThreadRunCondition = true;

                    Task.Run(async () => await TransmissionLoop()).ConfigureAwait(false); // Thread for loop
                    _isDataTransmissionRunning = true;
                    return true;
                }
                catch (Exception exc)
                {
                    Logger.Append(LogLevel.OBD,
                        "[OBDTransmissionProvider.StartDataTransmission]Connection Error", exc);
                    _isDataTransmissionRunning = false;
                    return false;
                }
            }
            return false;
        }

        public async Task StopDataTransmission()
        {
            _dataTransmissionThreadRunCondition = false;

            while (_isDataTransmissionRunning)
            {
                await Task.Delay(50);
            }
            _bluetoothConnection.CloseConnection();
        }

        private async Task TransmissionLoop()
        {
            try
            {
                while (this._dataTransmissionThreadRunCondition)
                {
                    BluetoothRequest request;
                    lock (_requestQueue)
                    {
                        if (_requestQueue.Count != 0)
                        {
                            request = _requestQueue[0];
                        }
                        else
                        {
                            request = SARequests.GetFramesFromLast(SASynchronizer.SACurrentPackage + 1);
                        }
                    }
                    var response = await GetResponse(request, 6);

                    if (response.Status != OBDResponseStatus.Correct) //In case of connection lost
                    {
                        if (this._dataTransmissionThreadRunCondition)
                        {
                            Logger.Append("[SATransmission:TransmissionLoop] obd response status disconnect",LogLevel.Any);
                            HandleBrokenConnection();
                        }
                        this._isDataTransmissionRunning = false;
                        break;
                    }
                    lock (_requestQueue)
                    {
                        if (_requestQueue.Count != 0 && _requestQueue[0] == request)
                        {
                            _requestQueue.RemoveAt(0);
                        }
                    }
                    this.LastReading = response;


                    await Task.Delay(450);
                }
                _isDataTransmissionRunning = false;
            }
            catch (Exception exc)
            {
                _isDataTransmissionRunning = false;
                if (_dataTransmissionThreadRunCondition)
                {
                    Logger.Append(LogLevel.OBD, "[OBDTransmission:TransmissionLoop] exception occured", exc);
                    HandleBrokenConnection();

                }

            }
        }

        private async Task<OBDResponse> GetResponse(BluetoothRequest request, int tries)
        {
            for (int i = 0; i < tries; i++)
            {
                if (Write(request))
                {
                    var response = await ReadOBDType(request);
                    if (response.Status == OBDResponseStatus.Correct)
                    {
                        return response;
                    }
                    await Task.Delay(100);
                }
            }
            return new OBDResponse(request as OBDRequest) { Status = OBDResponseStatus.Error };
        }

        private bool Write(BluetoothRequest request)
        {
            var result = _obdAdapter.GetInstance().SendString(request.Message + "\r\n", 500);
            Logger.Append(string.Format("[sa_transmission:sent] {0}: {1}", result, request.Message), LogLevel.Any);
            return result;
        }
        private async Task<OBDResponse> ReadOBDType(BluetoothRequest request)
        {

            OBDResponse obdResponse = new OBDResponse(request as OBDRequest);
            obdResponse.Status = OBDResponseStatus.Error;
            BluetoothResult result = await _obdAdapter.GetInstance().ReadUntilAsync(1500, '>');
            obdResponse.Response = result.StringResult;
            if (!result.TimedOut &&
                result.StringResult.Contains(request.ExpectedAnswer))
            {
                obdResponse.Status = OBDResponseStatus.Correct;

                if (request.IsByteData && CheckCRCCorrect(result.StringResult) == false)
                {
                    Logger.Append("crc fault",LogLevel.Any);
                    obdResponse.Status = OBDResponseStatus.Error;
                }
            }
            if ((request as OBDRequest).OBDType == ObdDataType.SAGetFramesRange || (request as OBDRequest).OBDType == ObdDataType.SAGetFramesFromLast)
            {
                string toLog = result.StringResult;
                var splited = result.StringResult.Split(' ');
                if (splited.Length >= 2)
                {

                    toLog = $"{splited[0]} {splited[1]} of length: {result.StringResult.Length}";
                }
                Logger.Append("[sa_transmission:read] " + (obdResponse.Status == OBDResponseStatus.Correct).ToString() + ": " + toLog + " \r\n", LogLevel.Any);
            }
            else
            {
                Logger.Append("[sa_transmission:read] " + (obdResponse.Status == OBDResponseStatus.Correct).ToString() + ": " + result.StringResult + "\r\n", LogLevel.Any);
            }
            return obdResponse;
        }

        private bool CheckCRCCorrect(string line)
        {
            try
            {
                UInt32 recievedCRC = BitConverter.ToUInt32(line.Substring(line.Length - 5, 4).GetBytes(), 0);
                UInt32 checkCRC = line.Substring(0, line.Length - 5).GetBytes().GetCRC32ND();

                return recievedCRC == checkCRC;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>Every value comes in the frames: a parameter shown on the dashboard adds no request.</summary>
        public void AddSpamRequest(BluetoothRequest request)
        {
        }

        public void ClearSpamRequests()
        {
            throw new NotImplementedException();
        }

        public void RemoveSpamRequest(ObdDataType requestType)
        {
            throw new NotImplementedException();
        }
    }
}
