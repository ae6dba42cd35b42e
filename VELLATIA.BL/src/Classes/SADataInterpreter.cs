/*
 * Decodes text replies from an adapter into typed results: validation flags, fuel type, trouble
 * codes, a frame id, or binary sensor frames. Run is the entry point. It passes the request type
 * and raw text to Compute, which splits the text into tokens and chooses a branch for that type.
 * The frame branches cut the payload into 60-character packages. Interpret then decodes each
 * package field by field, following BinaryMap, into the shared _allData dictionary, and a returned
 * frame keeps that dictionary. A new frame updates CurrentFrame, which also pushes its id to
 * SASynchronizer. Some branches also notify the injected synchronizer and raise NewFrame.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using VELLATIA.BL.Static.Extensions;
using VELLATIA.Models;
using System.Collections.ObjectModel;
using static VELLATIA.BL.Static.StaticClasses;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Interfaces;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Keeps the most recent frame and decoded field values between calls, so results depend on the
    /// order in which replies are interpreted.
    /// </summary>
    public class SADataInterpreter : IDataInterpreter
    {
        /// <summary>
        /// Static, so every instance shares it; it is set only by a matching SAValidate reply, to
        /// that reply's third item.
        /// </summary>
        public static string VehicleTag;

        /// <summary>
        /// Gets NotifyNewFrame calls after single-frame and from-last frame reads.
        /// </summary>
        private ISASynchronizer _saSynchronizer;

        /// <summary>
        /// Describes the layout of one package. Interpret walks the entries in enumeration order
        /// and moves its offset forward by each entry's Length, so the entry order is the field
        /// order in the frame.
        /// </summary>
        public Dictionary<ObdDataType, SABinaryInfo> BinaryMap;

        /// <summary>
        /// Characters per package. It equals the sum of the first constructor arguments in
        /// BinaryMap (4+8+4+4+2+4+1+2+... = 60), so the two must change together.
        /// </summary>
        private int _packageLength;

        /// <summary>
        /// Holds the values of the latest decode, keyed by type. ResetAllData replaces it at the
        /// start of each Interpret, and a successful frame keeps this same dictionary as its
        /// AllData.
        /// </summary>
        private Dictionary<ObdDataType, double> _allData;

        private SAInterpretedFrame _currentFrame;

        public SAInterpretedFrame CurrentFrame
        {
            get { return _currentFrame; }
            // The setter also writes the frame's Id to the static SASynchronizer.SACurrentPackage,
            // so the value must not be null.
            set
            {
                _currentFrame = value;
                SASynchronizer.SACurrentPackage = _currentFrame.Id;
            }
        }

        /// <summary>
        /// Built from _allData, so it reflects the last package Interpret touched, which can differ
        /// from CurrentFrame when a later package in a range fails to decode.
        /// </summary>
        public GpsData CurrentGpsData
        {
            get
            {
                return new GpsData(_allData);
            }
        }

        /// <summary>
        /// Reads from CurrentFrame, so it throws until a frame has been decoded; the three keys
        /// always exist because ResetAllData seeds them.
        /// </summary>
        public AccelerometerData CurrentAccelerometerData
        {
            get
            {
                return new AccelerometerData
                {
                    X = CurrentFrame.AllData[ObdDataType.SAAccelX],
                    Y = CurrentFrame.AllData[ObdDataType.SAAccelY],
                    Z = CurrentFrame.AllData[ObdDataType.SAAccelZ]
                };
            }
        }

        /// <summary>
        /// Same source and precondition as the accelerometer data, with the gyro axes stored as
        /// cumulative values.
        /// </summary>
        public GyroscopeData CurrentGyroscopeData
        {
            get
            {
                return new GyroscopeData
                {
                    CumulativeX = CurrentFrame.AllData[ObdDataType.SAGyroX],
                    CumulativeY = CurrentFrame.AllData[ObdDataType.SAGyroY],
                    CumulativeZ = CurrentFrame.AllData[ObdDataType.SAGyroZ]
                };
            }
        }

        public SADataInterpreter(ISASynchronizer saSynchronizer)
        {
            _packageLength = 60;
            _allData = new Dictionary<ObdDataType, double>();
            // The first argument is the byte length, and the lengths sum to the 60-character
            // package. The second is the divisor applied after decoding, e.g. 10000 for latitude.
            // Timestamp and EngineIntakeAirTemp, the only keys Interpret decodes specially, are
            // also the only entries with false as the third argument.
            BinaryMap = new Dictionary<ObdDataType, SABinaryInfo>
            {
                { ObdDataType.SASequenceId, new SABinaryInfo(4, 1, true, false, true) },
                { ObdDataType.SATimestamp, new SABinaryInfo(8, 1, false, false, false) },
                { ObdDataType.SAGPSLatitude, new SABinaryInfo(4, 10000, true, false, false)},
                { ObdDataType.SAGPSLongitude, new SABinaryInfo(4, 10000, true, false, false) },
                { ObdDataType.Altitude, new SABinaryInfo(2, 1, true, false, false) },
                { ObdDataType.SAGPSLastTraveledMeters, new SABinaryInfo(4, 1000, true, false, true) }, // metres in the frame, km in the route
                { ObdDataType.SAGPSSpeed, new SABinaryInfo(1, 1, true, false, false) },
                { ObdDataType.RPM, new SABinaryInfo(2, 1, true, true, true)},
                { ObdDataType.Speed, new SABinaryInfo(1, 1, true, true, false) },
                { ObdDataType.RunTime, new SABinaryInfo(1, 1, true, true, false) },
                { ObdDataType.CoolantTemperature, new SABinaryInfo(2, 100, true, true, true) },
                { ObdDataType.ThrottlePosition, new SABinaryInfo(1, 1, true, true, false) },
                { ObdDataType.EngineIntakeAirTemp, new SABinaryInfo(1, 1, false, true, false)},
                { ObdDataType.EngineLoad, new SABinaryInfo(1, 1, true, true, false)},
                { ObdDataType.Airflow, new SABinaryInfo(2, 100, true, true, true)},
                { ObdDataType.AbsThrottle, new SABinaryInfo(1, 1, true, true, false)},
                { ObdDataType.FuelLevel, new SABinaryInfo(2, 10000, true, true, true)},
                { ObdDataType.Consumption, new SABinaryInfo(1, 1, true, true, false)},
                { ObdDataType.FuelRate, new SABinaryInfo(1, 1, true, true, false)},
                { ObdDataType.AdvancedTiming, new SABinaryInfo(1, 1, true, true, false)},
                { ObdDataType.CommandedEgr, new SABinaryInfo(1, 1, true, true, false)},
                { ObdDataType.LongFuelTrim, new SABinaryInfo(2, 200, true, true, true)},
                { ObdDataType.SAAccelX, new SABinaryInfo(2, 1000, true, false, false)},
                { ObdDataType.SAAccelY, new SABinaryInfo(2, 1000, true, false, false)},
                { ObdDataType.SAAccelZ, new SABinaryInfo(2, 1000, true, false, false)},
                { ObdDataType.SAGyroX, new SABinaryInfo(2, 1000, true, false, false)},
                { ObdDataType.SAGyroY, new SABinaryInfo(2, 1000, true, false, false)},
                { ObdDataType.SAGyroZ, new SABinaryInfo(2, 1000, true, false, false)},
                { ObdDataType.GsmStrength, new SABinaryInfo(1, 1, true, false, false)}
            };
            _saSynchronizer = saSynchronizer;
        }

        /// <summary>
        /// Null data is reported as Unsupported without calling Compute. Otherwise, a non-null
        /// result from Compute becomes Value with the request's type, and null means Unsupported.
        /// responseFor supplies that type and is dereferenced for any non-null data.
        /// </summary>
        public OBDInterpretedResponse Run(string data, OBDRequest responseFor = null)
        {
            OBDInterpretedResponse toReturn = new OBDInterpretedResponse();
            toReturn.OriginalResponse = data;

            if (data == null)
            {
                Logger.Append("[DataInterpreter:Run] tried to interpret null data", LogLevel.Any);
                toReturn.Status = OBDInterpretedStatus.Unsupported;
                return toReturn;
            }

            object computed = Compute(responseFor.OBDType, data);
            if (computed != null)
            {
                toReturn.Type = responseFor.OBDType;
                toReturn.Value = computed;
            }
            else
            {
                Logger.Append("[DataInterpreter:Run] couldnt find type for request " + data, LogLevel.Any);
                toReturn.Status = OBDInterpretedStatus.Unsupported;
            }
            return toReturn;
        }

        private Object Compute(ObdDataType type, string data)
        {
            List<string> items = new List<string>();
            // Trailing '>' characters are removed before the text is split on single spaces.
            data = data.TrimEnd('>');
            string[] lines = data.Split(' ');
            // Binary frame payloads can contain spaces, so for the two multi-frame types every
            // token from the third on is joined back into one item. For example, "A B xx yy" gives
            // the single item "xx yy", and fewer than three tokens returns null.
            if (type == ObdDataType.SAGetFramesRange || type == ObdDataType.SAGetFramesFromLast)
            {
                if (lines.Count() > 0)
                {
                    if (lines.Length > 2)
                    {
                        string result = lines[2];
                        if (lines.Length > 3)
                        {
                            for (int i = 3; i < lines.Length; ++i)
                            {
                                result += " " + lines[i];
                            }
                        }
                        items.Add(result);
                    }
                    else
                    {
                        return null;
                    }

                }
            }
            else
            {
                // Other types drop only the first token and keep each remaining token as its own
                // item, so "X Diesel" yields the items ["Diesel"].
                for (int i = 1; i < lines.Length; ++i)
                {
                    items.Add(lines[i]);
                }
            }

            // Each branch returns null when the item count does not fit, which Run reports as
            // Unsupported.
            if (type == ObdDataType.SAValidate)
            {
                if (items.Count == 3)
                {
                    // Validation expects three items: the expected message, a mode flag where "0"
                    // turns SASynchronizer.LiveDataMode on, and the vehicle tag. The flag and tag
                    // change only when the message matches, and the bool is returned either way.
                    bool toReturn = items[0] == OBDConsts.EcuSmartAdapterValidationMessage;
                    if (toReturn)
                    {
                        SASynchronizer.LiveDataMode = items[1] == "0";
                        VehicleTag = items[2];
                    }
                    return toReturn;
                }
            }
            else if (type == ObdDataType.TroubleCodes)
            {
                if (items.Count == 1)
                {
                    // An item containing "Empty" means no stored codes. Any other item is parsed
                    // as a ';'-separated list.
                    if (items[0].Contains("Empty"))
                    {
                        return new ObservableCollection<OBDTroubleCode>();
                    }
                    else
                    {
                        return GetTroubleCodes(items[0]);
                    }
                }
            }
            else if (type == ObdDataType.FuelType)
            {
                if (items.Count == 1)
                {
                    // Fuel type matching is exact and case-sensitive. Anything unrecognised maps
                    // to FuelTypes.Unknown.
                    if (items[0] == "Gasoline")
                        return FuelTypes.Gasoline;
                    else if (items[0] == "Diesel")
                        return FuelTypes.Diesel;
                    else if (items[0] == "LPG")
                        return FuelTypes.LPG;
                    else
                        return FuelTypes.Unknown;
                }

            }
            else if (type == ObdDataType.SAGetFrame)
            {
                if (items.Count == 1)
                {
                    // A decoded frame becomes CurrentFrame, and then the synchronizer and the
                    // NewFrame listeners are told, in that order. A frame that does not decode
                    // falls through to null.
                    SAInterpretedFrame newFrame = Interpret(items[0]);

                    if (newFrame != null)
                    {
                        CurrentFrame = newFrame;
                        _saSynchronizer.NotifyNewFrame(CurrentFrame);
                        if (NewFrame != null)
                            NewFrame(this, EventArgs.Empty);
                        return CurrentFrame;
                    }

                }
            }
            else if (type == ObdDataType.SAGetFramesRange)
            {
                List<SAInterpretedFrame> resultOfOperation = new List<SAInterpretedFrame>();
                bool overrideCacheForFirst = true;
                foreach (string item in items)
                {
                    // SplitInParts cuts the payload into 60-character chunks. A shorter trailing
                    // chunk fails the length check and is skipped.
                    List<string> packages = item.SplitInParts(_packageLength).ToList();
                    foreach (string package in packages)
                    {
                        if (package.Length == _packageLength)
                        {
                            // Only the first package is decoded with timestamp logging, because
                            // the flag turns false after one call whether or not that package
                            // decodes.
                            SAInterpretedFrame newFrame = Interpret(package, overrideCacheForFirst);
                            overrideCacheForFirst = false;
                            if (newFrame != null)
                            {
                                resultOfOperation.Add(newFrame);
                            }
                        }
                    }
                }
                // CurrentFrame moves to the last decoded frame, but this branch neither notifies
                // the synchronizer nor raises NewFrame. An empty list is still a non-null result,
                // so Run treats it as a success.
                if (resultOfOperation.Count > 0)
                {
                    CurrentFrame = resultOfOperation.Last();
                }
                return resultOfOperation;
            }
            else if (type == ObdDataType.SAGetFramesFromLast)
            {
                // Decodes exactly like the range read, then finishes with notifications.
                List<SAInterpretedFrame> resultOfOperation = new List<SAInterpretedFrame>();
                bool overrideCacheForFirst = true;
                foreach (string item in items)
                {
                    List<string> packages = item.SplitInParts(_packageLength).ToList();
                    foreach (string package in packages)
                    {
                        if (package.Length == _packageLength)
                        {
                            SAInterpretedFrame newFrame = Interpret(package, overrideCacheForFirst);
                            overrideCacheForFirst = false;
                            if (newFrame != null)
                            {
                                resultOfOperation.Add(newFrame);
                            }
                        }
                    }
                }
                if (resultOfOperation.Count > 0)
                {
                    CurrentFrame = resultOfOperation.Last();
                    if (NewFrame != null)
                        NewFrame(this, EventArgs.Empty);
                }
                // The synchronizer is notified even when nothing new decoded, as long as an
                // earlier frame exists, so it receives the previous CurrentFrame again.
                if (CurrentFrame != null)
                    _saSynchronizer.NotifyNewFrame(CurrentFrame);
                return resultOfOperation;
            }
            else if (type == ObdDataType.SAGetCurrentFrameId)
            {
                if (items.Count == 1)
                {
                    // Int32.Parse throws FormatException on non-numeric text instead of returning
                    // null.
                    return Int32.Parse(items[0]);
                }
            }

            return null;
        }

        /// <summary>
        /// Raised with empty arguments after CurrentFrame changes in the single-frame and from-last
        /// reads; listeners read CurrentFrame themselves.
        /// </summary>
        public event EventHandler NewFrame;

        /// <summary>
        /// Decodes one package. It returns null when every byte is zero or the timestamp falls
        /// outside DateTime's range. The log flag makes it log the decoded timestamp.
        /// </summary>
        private SAInterpretedFrame Interpret(string data, bool log = false)
        {
            int start = 0;
            SAInterpretedFrame newFrame = new SAInterpretedFrame();
            List<OBDInterpretedResponse> interpretedResponses = new List<OBDInterpretedResponse>();

            bool hasData = false;

            // Each package gets a fresh dictionary, so the AllData of an earlier frame is not
            // overwritten.
            ResetAllData();

            foreach (var binaryPart in BinaryMap)
            {
                // data must be at least 60 characters long, or Substring throws partway through
                // the map.
                string section = data.Substring(start, binaryPart.Value.Length);

                byte[] binaryPartData = new byte[binaryPart.Value.Length];
                bool foundData = false;
                for (int i = 0; i < binaryPart.Value.Length; ++i)
                {
                    // Each character carries one byte; the cast keeps the low 8 bits of the char.
                    binaryPartData[i] = (byte)section[i];
                    // A field whose bytes are all 0xFF counts as absent, leaving foundData false.
                    // Any other byte marks the field present.
                    if (binaryPartData[i] != Byte.MaxValue)
                        foundData = true;

                    // hasData covers the whole package, so a package made only of zero bytes
                    // yields null.
                    if (binaryPartData[i] != 0)
                        hasData = true;
                }

                double value = 0;

                // BitConverter reads multi-byte fields in the platform's byte order, and 1-byte
                // fields take the raw byte. The result is then divided, e.g. latitude raw 523456 /
                // 10000 = 52.3456 and coolant raw 2150 / 100 = 21.5.
                if (binaryPart.Value.SimpleMultiplication)
                {
                    if (binaryPartData.Length == 8)
                    {
                        if (binaryPart.Value.IsUnsigned)
                        {
                            value = BitConverter.ToUInt64(binaryPartData, 0);
                        }
                        else
                        {
                            value = BitConverter.ToInt64(binaryPartData, 0);
                        }
                    }
                    else if (binaryPartData.Length == 4)
                    {
                        if (binaryPart.Value.IsUnsigned)
                        {
                            value = BitConverter.ToUInt32(binaryPartData, 0);
                        }
                        else
                        {
                            value = BitConverter.ToInt32(binaryPartData, 0);
                        }
                    }
                    else if (binaryPartData.Length == 2)
                    {
                        if (binaryPart.Value.IsUnsigned)
                        {
                            value = BitConverter.ToUInt16(binaryPartData, 0);
                        }
                        else
                        {
                            value = BitConverter.ToInt16(binaryPartData, 0);
                        }
                    }
                    else
                        value = binaryPartData[0];
                    value /= binaryPart.Value.Multipler;
                }
                else
                {
                    if (binaryPart.Key == ObdDataType.SATimestamp)
                    {
                        // The eight bytes are read as an Int64 count of milliseconds, and
                        // multiplying by 10000 turns it into DateTime ticks.
                        long timestampTicks = BitConverter.ToInt64(binaryPartData, 0) * 10000;
                        if (timestampTicks >= DateTime.MinValue.Ticks && timestampTicks <= DateTime.MaxValue.Ticks)
                        {
                            // Adds 1600 years to the DateTime built from those ticks. That
                            // DateTime has Kind Unspecified, so ToUniversalTime treats it as local
                            // time. The timestamp entry in _allData stays 0, because value is not
                            // set here.
                            newFrame.TimeStamp = new DateTime(timestampTicks).AddYears(1600).ToUniversalTime();
                            if (log)
                                Logger.Append("of timestamp: " + newFrame.TimeStamp, LogLevel.Any);
                        }
                        else
                        {
                            // Out-of-range ticks reject the whole package even if the other fields
                            // were valid; _allData keeps the fields decoded before this one.
                            Logger.Append("Ticks should be: ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks", LogLevel.Any);
                            return null;
                        }
                    }
                    else if (binaryPart.Key == ObdDataType.EngineIntakeAirTemp)
                    {
                        // Stored as the raw byte minus 40 with no divisor, so 90 becomes 50 and 0
                        // becomes -40.
                        value = binaryPartData[0] - 40;
                    }
                }

                // Every mapped key is written, including 0 for fields that are absent or not
                // decoded, so AllData never lacks a mapped key.
                _allData[binaryPart.Key] = value;

                // Each OBD entry adds one response in map order. A present field is Correct with
                // its value, and an all-0xFF field is Unsupported with 0.
                if (binaryPart.Value.IsOBDData)
                {
                    if (foundData)
                    {
                        interpretedResponses.Add(new OBDInterpretedResponse()
                        {
                            Type = binaryPart.Key,
                            Value = value,
                            Status = OBDInterpretedStatus.Correct
                        });
                        newFrame.HasOBDData = true;
                    }
                    else
                    {
                        interpretedResponses.Add(new OBDInterpretedResponse()
                        {
                            Type = binaryPart.Key,
                            Value = 0d,
                            Status = OBDInterpretedStatus.Unsupported
                        });
                    }
                }
                else if (binaryPart.Key == ObdDataType.SAGPSLongitude && foundData)
                {
                    // GPS presence is judged from the longitude field alone.
                    newFrame.HasGPSData = true;
                }

                start += binaryPart.Value.Length;
            }

            if (hasData)
            {
                // The frame takes the _allData instance itself, so CurrentGpsData and this frame
                // read the same values until the next Interpret.
                newFrame.AllData = _allData;
                if (!newFrame.HasGPSData)
                {
                    // Without GPS, the travelled distance is replaced by OBDManager's estimate
                    // from OBD speed (truncated to int) and the frame timestamp, overriding any
                    // decoded value.
                    newFrame.AllData[ObdDataType.SAGPSLastTraveledMeters] = OBDManager.GetLastTraveledDistanceFromSpeed((int)newFrame.AllData[ObdDataType.Speed], newFrame.TimeStamp);
                }
                newFrame.OBDData = interpretedResponses;
                return newFrame;
            }
            return null;
        }

        /// <summary>
        /// Splits on ';' and skips empty pieces, so "X1;X2;" gives two codes. Any exception is
        /// logged and rethrown.
        /// </summary>
        private ObservableCollection<OBDTroubleCode> GetTroubleCodes(string data)
        {
            try
            {
                ObservableCollection<OBDTroubleCode> codes = new ObservableCollection<OBDTroubleCode>();
                string[] datas = data.Split(';');
                foreach (string item in datas)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;
                    codes.Add(new OBDTroubleCode()
                    {
                        Code = item,
                        Description = GetDTCDescription(item),
                    });
                }
                return codes;
            }
            catch (Exception ex)
            {
                Logger.Append("[DataInterpreter.ComputeTroubleCodes] overall catch", ex);
                throw;
            }
        }

        private string GetDTCDescription(string code)
        {
            // Splitting on CR and LF separately leaves empty lines between CRLF pairs; they never
            // match because the codes passed in are non-empty.
            string[] dtcs = OBDConsts.DTCCodes.Split('\r', '\n');
            foreach (string dtc in dtcs)
            {
                // The first line with this prefix wins, so a code that is a prefix of a longer one
                // matches whichever line comes first.
                if (dtc.StartsWith(code))
                {
                    // The description is everything after the first six characters of the matching
                    // line.
                    return dtc.Substring(6);
                }
            }
            return "Unknown Code";
        }

        /// <summary>
        /// Every key in BinaryMap gets a value, and so do the GPS heading and accuracy that a frame
        /// does not carry (0, unknown), so indexers such as the accelerometer and gyroscope lookups
        /// and GpsData never miss on a decoded frame.
        /// </summary>
        private void ResetAllData()
        {
            // A new dictionary instead of Clear, because the previous frame still holds the old
            // one as its AllData.
            _allData = new Dictionary<ObdDataType, double>();
            _allData[ObdDataType.SASequenceId] = 0.0;
            _allData[ObdDataType.SATimestamp] = 0.0;
            _allData[ObdDataType.SAGPSLatitude] = 0.0;
            _allData[ObdDataType.SAGPSLongitude] = 0.0;
            _allData[ObdDataType.SAGPSHeading] = 0.0;
            _allData[ObdDataType.SAGPSAccuracy] = 0.0;
            _allData[ObdDataType.Altitude] = 0.0;
            _allData[ObdDataType.SAGPSLastTraveledMeters] = 0.0;
            _allData[ObdDataType.Speed] = 0.0;
            _allData[ObdDataType.RPM] = 0.0;
            _allData[ObdDataType.SAGPSSpeed] = 0.0;
            _allData[ObdDataType.RunTime] = 0.0;
            _allData[ObdDataType.CoolantTemperature] = 0.0;
            _allData[ObdDataType.ThrottlePosition] = 0.0;
            _allData[ObdDataType.EngineIntakeAirTemp] = 0.0;
            _allData[ObdDataType.EngineLoad] = 0.0;
            _allData[ObdDataType.Airflow] = 0.0;
            _allData[ObdDataType.AbsThrottle] = 0.0;
            _allData[ObdDataType.FuelLevel] = 0.0;
            _allData[ObdDataType.Consumption] = 0.0;
            _allData[ObdDataType.FuelRate] = 0.0;
            _allData[ObdDataType.AdvancedTiming] = 0.0;
            _allData[ObdDataType.CommandedEgr] = 0.0;
            _allData[ObdDataType.LongFuelTrim] = 0.0;
            _allData[ObdDataType.SAAccelX] = 0.0;
            _allData[ObdDataType.SAAccelY] = 0.0;
            _allData[ObdDataType.SAAccelZ] = 0.0;
            _allData[ObdDataType.SAGyroX] = 0.0;
            _allData[ObdDataType.SAGyroY] = 0.0;
            _allData[ObdDataType.SAGyroZ] = 0.0;
            _allData[ObdDataType.GsmStrength] = 0.0;
        }
    }
}
