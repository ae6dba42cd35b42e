/*
 * Holds one interpreted frame: a timestamp, values keyed by data type, OBD responses and flags for
 * which sensor data it contains.
 */
using System;
using System.Collections.Generic;

namespace VELLATIA.Models
{
    public class SAInterpretedFrame
    {
        public int Id
        {
            // Read from the SASequenceId entry and truncated to int; throws if AllData is null or
            // lacks that key.
            get { return (int)AllData[ObdDataType.SASequenceId]; }
        }

        public DateTime TimeStamp { get; set; }
        public Dictionary<ObdDataType, double> AllData { get; set; }
        public List<OBDInterpretedResponse> OBDData { get; set; }

        public bool HasGPSData { get; set; }
        public bool HasOBDData { get; set; }
        public bool HasAccelerometerData { get; set; }
        public bool HasGyroscopeData { get; set; }

        public bool AccelerometerEvent { get; set; }
    }
}
