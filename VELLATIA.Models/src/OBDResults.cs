/*
 * Holds Bluetooth request and result shapes plus OBD response, trouble code and route history
 * records. A request's ResponseCharLength estimates how many characters a reply spans from its
 * message, expected answer and byte count; a result records either text or one byte together with
 * timeout and empty flags.
 */
using System;
using Newtonsoft.Json;

namespace VELLATIA.Models
{
    public class BluetoothResult
    {
        public BluetoothResult(string result, bool timedOut)
        {
            TimedOut = timedOut;
            StringResult = result;
        }

        public BluetoothResult(byte result, bool timedOut, bool empty)
        {
            TimedOut = timedOut;
            ByteResult = result;
        }

        public BluetoothResult(string result, bool timedOut, bool empty)
        {
            TimedOut = timedOut;
            StringResult = result;
            Empty = empty;
        }

        public byte ByteResult { get; set; }

        public string StringResult { get; set; }

        public bool TimedOut { get; set; }
        public bool Empty { get; set; }
        public int ExpectedLength { get; set; }
    }

    public class BluetoothRequest
    {
        public string Message { get; set; }
        public string ExpectedAnswer { get; set; }
        public int Interval { get; set; }
        public int Priority { get; set; }

        public bool IsByteData { get; set; }

        public int ResponseBytesCount { get; set; }
        public int ResponseCharLength
        {
            get
            {
                // A zero byte count returns 0 before Message or ExpectedAnswer are read.
                if (ResponseBytesCount == 0)
                    return 0;
                // Each byte counts as three characters; message "01 0C", answer "41 0C" and 2
                // bytes give 5 + 5 + 6 + 5 = 21.
                return (Message.Length + ExpectedAnswer.Length) + ResponseBytesCount * 3 + 5;
            }
        }
    }

    public class OBDResponse
    {
        /// <summary>
        /// PID and Response start as empty strings rather than null; Status keeps its enum default
        /// until set.
        /// </summary>
        public OBDResponse(OBDRequest request)
        {
            OriginalRequest = request;
            PID = "";
            Response = "";
        }

        public string PID { get; set; }
        public string Response { get; set; }

        public OBDResponseStatus Status { get; set; }

        public OBDRequest OriginalRequest { get; private set; }
    }

    public class OBDTroubleCode
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime Timestamp { get; set; }
        public bool StillOccuring { get; set; }
    }

    public class RouteHistoryItem
    {
        public RouteHistoryItem()
        {
        }

        /// <summary>
        /// Copies only Id and DateTime from the API route; Initialized and Synchronized start
        /// false.
        /// </summary>
        public RouteHistoryItem(ApiModels.Route route)
        {
            Id = route.Id;
            DateTime = route.DateTime;
        }

        public Guid Id { get; set; }
        public DateTime DateTime { get; set; }
        public bool Initialized { get; set; }
        public bool Synchronized { get; set; }
    }
}
