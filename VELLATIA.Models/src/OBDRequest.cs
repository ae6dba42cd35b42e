/*
 * Defines request types sent over Bluetooth: one tagged only with a data type, and an OBD request
 * whose constructor builds the outgoing message and the expected reply header from mode and PID.
 */
using Newtonsoft.Json;

namespace VELLATIA.Models
{
    public class SARequest : BluetoothRequest
    {
        public ObdDataType OBDType { get; set; }
    }


    public class OBDRequest : BluetoothRequest
    {
        public ObdDataType OBDType { get; set; }
        public int Mode { get; set; }

        public int PID { get; set; }

        public bool ReadsOnlyWhenSelected { get; set; }

        public OBDRequest(ObdDataType type, int mode, int pid, int responseBytesCount = 0,
                          int interval = 0, int priority = 0)
        {
            OBDType = type;
            Mode = mode;
            PID = pid;

            // The PID is written as uppercase hex and padded to two digits, so mode 1 with PID 12
            // gives message "01 0C" and expected answer "41 0C".
            var pidStr = pid.ToString("X");

            if (pidStr.Length == 1)
                pidStr = "0" + pidStr;

            Message = "0" + mode + " " + pidStr;
            ExpectedAnswer = "4" + mode + " " + pidStr;
            ResponseBytesCount = responseBytesCount;
            Interval = interval;
            Priority = priority;
        }

        /// <summary>
        /// Message and answer are taken verbatim; Mode, PID, byte count and interval keep their
        /// defaults.
        /// </summary>
        public OBDRequest(ObdDataType type, string message, string answer, int priority = 0)
        {
            OBDType = type;
            Message = message;
            ExpectedAnswer = answer;
            Priority = priority;
        }

        public OBDRequest()
        {
        }
    }
}
