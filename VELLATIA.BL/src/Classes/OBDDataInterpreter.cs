/*
 * Turns raw text replies from an OBD adapter into typed values. Run picks the used request whose
 * message or expected answer appears in the reply, sets an error or unsupported status from marker
 * strings, and otherwise hands the cleaned text to Compute. Compute reduces the reply to its last
 * all-hex segment, turns that into byte values and decodes them according to the request's data
 * type. Helpers decode trouble codes, PID support bitmaps, voltage, VIN and position text. The
 * list of used requests is read from OBDManager, and the lookup text for trouble codes is read
 * from OBDConsts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models;
using static VELLATIA.BL.Static.StaticClasses;
using System.Globalization;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Static.Extensions;
using System.Collections.ObjectModel;

namespace VELLATIA.BL.Classes
{
    public class OBDDataInterpreter : IDataInterpreter
    {
        /// <summary>
        /// Kept private; callers read it only through the explicit IDataInterpreter property below.
        /// </summary>
        private SAInterpretedFrame CurrentFrame { get; set; }

        #region IDataInterpreter members

        public event EventHandler NewFrame;

        /// <summary>
        /// Explicit implementation, so the frame is visible only through an IDataInterpreter
        /// reference and stays read-only there.
        /// </summary>
        SAInterpretedFrame IDataInterpreter.CurrentFrame
        {
            get { return CurrentFrame; }
        }

        public GpsData CurrentGpsData { get; private set; }

        public AccelerometerData CurrentAccelerometerData { get; private set; }

        public GyroscopeData CurrentGyroscopeData { get; private set; }

        /// <summary>
        /// Run the interpreter
        /// </summary>
        public OBDInterpretedResponse Run(string data, OBDRequest responseFor = null)
        {
            // A result is always returned, so callers test Status instead of checking for null.
            OBDInterpretedResponse result = new OBDInterpretedResponse();
            result.OriginalResponse = data;
            // check if we got some data
            if (data == null)
            {
                Logger.Append("[DataInterpreter:Run] tried to interpret null data", LogLevel.Any);
                result.Status = OBDInterpretedStatus.Error;
                return result;
            }
            // The request messages and status markers are compared against this uppercased copy,
            // while OriginalResponse keeps the text exactly as received.
            string uppercaseData = data.ToUpper();

            #region Search for request by response message

            // We search by response because some OBD2 requests uses the same request value, but they have different responses.

            // Find requests with the given response
            var possibleRequests = OBDManager.UsedRequests.FindAll(p => uppercaseData.Contains(p.Message));
            // if we didn't find anything, search by the expected answer
            if (possibleRequests.Count == 0)
                possibleRequests = OBDManager.UsedRequests.FindAll(p => uppercaseData.Contains(p.ExpectedAnswer));

            // When neither search finds a match, the result keeps its default content, with Status
            // set to Error and no Value.
            if (possibleRequests.Count > 0)
            {
                OBDRequest used;
                if (possibleRequests.Count > 1)// we need to filter the requests
                {
                    // OrderBy is stable, so among requests with equal top Priority the one found
                    // last in UsedRequests wins.
                    used = possibleRequests.OrderBy(p => p.Priority).Last();
                    // A trouble-code request overrides the priority choice only when the reply
                    // contains both its message and its expected answer.
                    var troubleCodesRequest = possibleRequests.Find(p => p.OBDType == ObdDataType.TroubleCodes);
                    if (troubleCodesRequest != null && uppercaseData.Contains(troubleCodesRequest.Message) && uppercaseData.Contains(troubleCodesRequest.ExpectedAnswer))
                        used = troubleCodesRequest;
                }
                else
                    used = possibleRequests[0];

                // Rebuilt around the chosen request, which replaces the bare result made above, so
                // OriginalResponse has to be set again.
                result = new OBDInterpretedResponse(used);
                result.OriginalResponse = data;

                #region Identify errors and exceptions

                // The markers are checked in this order, so a reply containing the Stopped marker
                // is an Error even if it also contains a no-data or unknown marker.
                if (uppercaseData.Contains(OBDConsts.Stopped))
                    result.Status = OBDInterpretedStatus.Error;

                else if (uppercaseData.Contains(OBDConsts.NoData) || uppercaseData.Contains(OBDConsts.Unknown))
                    result.Status = OBDInterpretedStatus.Unsupported;

                else
                {
                    // The Searching marker is removed so that it does not break the hex parsing in
                    // Compute.
                    if (uppercaseData.Contains(OBDConsts.Searching))
                        uppercaseData = uppercaseData.Replace(OBDConsts.Searching, "");


                    // Compute returns null when the byte count or text format does not fit the
                    // type; that null is what turns the status into Error.
                    result.Value = Compute(used.OBDType, uppercaseData);
                    if (result.Value != null)
                        result.Status = OBDInterpretedStatus.Correct;
                    else
                        result.Status = OBDInterpretedStatus.Error;
                }
                #endregion
            }
            else
            {
                Logger.Append("[DataInterpreter:Run] couldnt find type for request " + data, LogLevel.Any);
                result.Status = OBDInterpretedStatus.Error;
            }
            #endregion

            return result;// if nothing found, will return the empty result.
        }


        /// <summary>
        /// Numeric types are decoded from the last all-hex segment of the reply, for example "41 0C
        /// 1A F8". The value is read from the final bytes, and the byte count has to match exactly,
        /// or the method returns null. Text types such as voltage, VIN and protocol checks work on
        /// the whole reply instead.
        /// </summary>
        private object Compute(ObdDataType type, string data)
        {
            string trimmedHex = TrimHex(data.ToUpper());
            var decData = GetDecFromHex(trimmedHex);

            if (decData == null) return null;

            if (type == ObdDataType.RPM)
            {
                // Example: 41 0C 1A F8 gives (26*256 + 248) / 4 = 1726.
                if (decData.Count == 4)
                    return (int)(((decData[decData.Count - 2] * 256) + (decData[decData.Count - 1])) / 4.0);
            }
            else if (type == ObdDataType.Speed)
            {
                // Returns the byte boxed as an int, whereas AirPressure below returns a double.
                if (decData.Count == 3)
                    return decData[decData.Count - 1];
            }
            else if (type == ObdDataType.AirPressure)
            {
                if (decData.Count == 3)
                    return (double)decData[decData.Count - 1];
            }
            else if (type == ObdDataType.CoolantTemperature)
            {
                // Offset of 40, so 0x7B (123) becomes 83.0 and 0x00 becomes -40.0.
                if (decData.Count == 3)
                    return decData[decData.Count - 1] - 40.0;
            }
            else if (type == ObdDataType.Airflow)
            {
                if (decData.Count == 4)
                    return ((decData[decData.Count - 2] * 256) + (decData[decData.Count - 1])) / 100.0;
            }
            else if (type == ObdDataType.ThrottlePosition || type == ObdDataType.WarmUpsCounter || type == ObdDataType.DistanceWithCCOn || type == ObdDataType.DistanceWithMil
                || type == ObdDataType.ClearTroubleCodes || type == ObdDataType.RelativeThrottle || type == ObdDataType.FuelLevel || type == ObdDataType.CommandedEvaporativePurge){
                // The percentage is truncated to an int: 0xFF gives 100 and 0x80 gives 12800/255 =
                // 50.19, which becomes 50.
                if (decData.Count == 3)
                    return (int)((decData[decData.Count - 1] * 100) / 255.0);
            }
            else if (type == ObdDataType.EngineLoad)
            {
                // Same scale as the group above, but kept as a double, so 0x80 gives about 50.196.
                if (decData.Count == 3)
                    return (decData[decData.Count - 1] * 100) / 255.0;
            }
            else if (type == ObdDataType.FuelPressure)
            {
                if (decData.Count == 3)
                    return decData[decData.Count - 1] * 3.0;
            }
            else if (type == ObdDataType.FuelRate)
            {
                // Example: 0x01 0x90 (400) gives 400 * 0.05 = 20.0.
                if (decData.Count == 4)
                    return ((decData[decData.Count - 2] * 256) + (decData[decData.Count - 1])) * 0.05;
            }
            else if (type == ObdDataType.Lambda)
            {
                // Reads the two bytes that come before the last two. Example: 80 00 gives 32768 /
                // 32768 = 1.0.
                if (decData.Count == 6) // 3(header, pid) + 3(voltage, voltage, status)
                    return ((decData[decData.Count - 4] * 256.0) + (decData[decData.Count - 3])) / 32768;
            }
            else if (type == ObdDataType.FuelType)
            {
                if (decData.Count == 3)
                {
                    switch (decData[decData.Count - 1])
                    {
                        case 0x00: return FuelTypes.Gasoline;
                        case 0x01: return FuelTypes.Diesel;
                        case 0x04: return FuelTypes.Electric;
                        case 0x05: return FuelTypes.Hybrid;
                        // Any code that is not listed falls back to Gasoline, so this branch never
                        // returns null once three bytes are present.
                        default: return FuelTypes.Gasoline;
                    }
                }
            }
            else if (type == ObdDataType.ShortFuelTrim || type == ObdDataType.LongFuelTrim)
            {
                // 0x80 maps to 0, 0x00 to -100.0 and 0xFF to 127*100/128 = 99.21875.
                if (decData.Count == 3)
                    return ((decData[decData.Count - 1] - 128) * 100) / 128.0;
            }
            else if (type == ObdDataType.Lat)
            {
                return GetPositionGpsMock(data);
            }
            else if (type == ObdDataType.Lon)
            {
                return GetPositionGpsMock(data);
            }
            else if (type == ObdDataType.TroubleCodes)
                return GetTroubleCodes(data);

            else if (type == ObdDataType.VIN)
                return GetVehicleLabel(data);

            else if (type == ObdDataType.AdapterVoltageRead)
            {
                // Example: "ATRV\r12.6V\r\r>" splits into "ATR", "12.6" and empty pieces. "ATR" is
                // skipped because it contains "at", and 12.6 is returned.
                var vArray = data.Split(new char[] { 'V', '\r', '\n' });
                for (int i = 0; i < vArray.Length; i++)
                {
                    vArray[i] = vArray[i].Trim();
                    if (!string.IsNullOrEmpty(vArray[i]) && !vArray[i].ToLower().Contains("at") && !vArray[i].Contains(">"))
                    {
                        try
                        {
                            #region Catch double convertion
                            double retVal;
                            retVal = vArray[i].ToDouble();
                            return retVal;
                            #endregion
                        }
                        catch (DoubleParseException)
                        {
                            // A segment that does not parse is passed over, and the next one is
                            // tried.
                            continue;// just continue the loop;
                        }
                    }
                }
                Logger.Append("Failed to parse voltage string to double", LogLevel.Any);
                return null;
            }
            else if (type == ObdDataType.SoftReset)
            {
                // When none of these markers is present, control falls through to the final null,
                // which gives an Error status.
                if (data.Contains("ELM") || data.Contains("OBD") || data.Contains("STN"))
                    return true;
            }
            else if (type == ObdDataType.SetProtocolAuto)
            {
                if (data.Contains("OK"))
                    return true;
            }
            else if (type == ObdDataType.GetProtocol)
            {
                // Returns false rather than null, so Run reports Correct with the value false.
                if (data.Contains("AUTO"))
                    return true;
                else return false;
            }
            else if (type == ObdDataType.PidAvaliability20 || type == ObdDataType.PidAvaliability40 || type == ObdDataType.PidAvaliability60)
            {
                // The reply is expected to be "41 PID b1 b2 b3 b4"; tokens 2–5 are the four bitmap
                // bytes, and a shorter reply throws IndexOutOfRangeException here.
                var newData = trimmedHex.Split(' ');
                return GetSupportedPidsFromHex(newData[2] + newData[3] + newData[4] + newData[5]);
            }          

            return null;
        }

        /// <summary>
        /// Each bit, read from the most significant end, marks one PID, counted from 1 within the
        /// block. Example: "BE1FA813" begins with B = 1011, so positions 1, 3 and 4 are supported.
        /// </summary>
        private List<int> GetSupportedPidsFromHex(string data)
        {
            List<int> supportedRequests = new List<int>();

            // Convert.ToString drops leading zeros, so the binary string is padded back to four
            // digits per hex digit, keeping each bit at its PID position.
            var binDigit = Convert.ToString(Convert.ToInt64(data, 16), 2).PadLeft(data.Length * 4, '0');
            for (int i = 0; i < binDigit.Length; i++)
                if (binDigit[i] == '1')
                    supportedRequests.Add(i + 1);
            return supportedRequests;
        }

        /// <summary>
        /// Returns an empty collection when the reply does not contain the trouble-code expected
        /// answer. Any exception is logged and rethrown.
        /// </summary>
        private ObservableCollection<OBDTroubleCode> GetTroubleCodes(string data)
        {
            try
            {

            
            #region Summary

            // The first letter identifies the sender of the diagnostic code:
            // P: Powertrain
            // C: Chassis
            // B: Body
            // U: Network

            #endregion

            ObservableCollection<OBDTroubleCode> troubelCodes = new ObservableCollection<OBDTroubleCode>();
            if (!data.Contains(OBDRequests.TroubleCodes.ExpectedAnswer)) return troubelCodes;

            // for example
            //43 01 08 00 00 00 00
            // Means: 01 08

            string c1 = "x";
            string c2 = "x";
            char sender = 'x';
            // ignore skips the response header at the start of a line; on indexed multi-line
            // replies, nextIgnored then also skips the token after it.
            bool ignore = false;
            bool isFirstLine = true;
            foreach (string line in data.Split(new char[] { '\r', '\n' }))
            {
                string[] tmp = line.Split(new char[] { ':' });
                bool hasIndex = tmp.Length > 1;
                string content = tmp.Last();
                if (ValidateHex(content))
                {
                    // Lines with five or fewer byte values are skipped, so short frames give no
                    // codes.
                    if (GetDecFromHex(content).Count <= 5) continue;
                    bool nextIgnored = false;
                    // nextNumber restarts at 2 for each line, so the first token kept on a line is
                    // always taken as the high byte c1.
                    int nextNumber = 2;

                    // Lines with no index, and the first indexed line, start with header bytes.
                    // Later indexed lines carry code bytes right after the colon.
                    if (!hasIndex || isFirstLine)
                        ignore = true;
                    isFirstLine = false;

                    foreach (string s in content.Split(new char[] { ' ' }))
                    {
                        if (s == "") continue;
                        if (nextIgnored)
                        {
                            nextIgnored = false;
                            continue;
                        }
                        if (ignore) { if (hasIndex) nextIgnored = true; ignore = false; continue; }
                        if (nextNumber == 1){ nextNumber = 2; c2 = s; }
                        else { nextNumber = 1; c1 = s; }
                        
                        // A code is built only once both bytes of a pair are filled. The "x"
                        // sentinel marks a byte that has not been filled yet.
                        if (c2 != "x" && c1 != "x")
                        {
                            // "00 00" means no code
                            if (c1 != "00" || c2 != "00")
                            {
                                // The high nibble of the first byte selects the sender in steps of
                                // four. Example: 4A 12 has nibble 4, giving C and "0A", so the
                                // code is "C0A12"; D2 has nibble 13, giving U and "12".
                                int first = GetDecFromHex("0" + c1[0])[0];
                                if (first < 4)
                                    sender = 'P';
                                else if (first < 8)
                                {
                                    sender = 'C';
                                    c1 = (first - 4) + c1[1].ToString();
                                }
                                else if (first < 12)
                                {
                                    sender = 'B';
                                    c1 = (first - 8) + c1[1].ToString();
                                }
                                else
                                {
                                    sender = 'U';
                                    c1 = (first - 12) + c1[1].ToString();
                                }

                                string dtc = sender + c1 + c2;
                                troubelCodes.Add(new OBDTroubleCode() { Code = dtc, Description = GetDTCDescription(dtc) });
                            }
                            // Resetting both bytes makes the next two tokens start a new pair.
                            c1 = c2 = "x";
                        }
                    }
                }
            }
            return troubelCodes;
            }
            catch (Exception ex)
            {
                Logger.Append("[DataInterpreter.ComputeTroubleCodes] overall catch", ex);
                throw;
            }
        }

        /// <summary>
        /// Finds the first line of the OBDConsts lookup text that starts with the code, and drops
        /// its first six characters: the five-character code plus one more.
        /// </summary>
        private string GetDTCDescription(string code)
        {
            foreach (string s in OBDConsts.DTCCodes.Split(new char[] { '\r', '\n' }))
                if (s.StartsWith(code))
                    return s.Substring(6);
            return "Unknown Code";
        }

        /// <summary>
        /// Splits on line breaks, '&gt;' and ':' and scans from the end, so the reply's last
        /// all-hex segment is kept and any echoed command or prompt before it is dropped. Returns
        /// "" when no segment qualifies.
        /// </summary>
        private string TrimHex(string str)
        {
            string result = "";

            string[] splitted = str.Split(new char[] { '\r', '\n', '>', ':' });
            for (int i = splitted.Length - 1; i >= 0; i--)
                if (splitted[i] != "" && ValidateHex(splitted[i]))
                {
                    result = splitted[i];
                    break;
                }
            #region failsafe
            if (result.Length > 0)
            {

                if (result[result.Length - 1] == '>')
                    result = result.Substring(0, result.Length - 1);
                return result;
            }
            else return result;
            #endregion
        }

        /// <summary>
        /// Accepts digits, the letters a–f in either case, and spaces; an empty string passes.
        /// </summary>
        private bool ValidateHex(string hex)
        {
            foreach (char c in hex.ToCharArray())
            {
                int parsed = -1;
                if (!int.TryParse(c.ToString(), out parsed))
                {
                    switch (c.ToString().ToLower())
                    {
                        case "a":
                        case "b":
                        case "c":
                        case "d":
                        case "e":
                        case "f":
                        case " ":
                            // All good
                            break;
                        default:
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A token that does not parse as a hex byte adds 0 instead of being dropped, so the count
        /// of tokens still matches the count of values.
        /// </summary>
        private List<int> GetDecFromHex(string hex)
        {
            List<int> retVal = new List<int>();
            foreach (String s in hex.Split(' '))
                if (s != "" && !s.Contains("\r") && !s.Contains(">"))
                {
                    byte currentByte;
                    byte.TryParse(s, NumberStyles.HexNumber, new NumberFormatInfo(), out currentByte);
                    retVal.Add(currentByte);
                }
            return retVal;
        }

        /// <summary>
        /// Takes the second token after splitting on spaces and '&gt;'. It is parsed with the
        /// invariant culture after commas become dots, and then with the current culture. The
        /// result is the parsed number, or 0 when both attempts fail; fewer than two tokens throws.
        /// </summary>
        private double GetPositionGpsMock(string data)
        {
            string dirty = data.Split(new char[] { ' ', '>' })[1];

            double pos = 45;

            if (double.TryParse(dirty.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out pos))
            {
                if (pos > -90)
                    return pos;
            }
            else if (double.TryParse(dirty, out pos) && pos > -90)
                return pos;
            return pos;
        }

        /// <summary>
        /// The VIN is taken to be the longest segment once the reply is split on CR and trimmed; on
        /// ties the first segment found is kept.
        /// </summary>
        private string GetVehicleLabel(string data)
        {
            string retVal = "";
            List<string> splitted = data.Split(new char[] { '\r' }).ToList();
            for (int i = 0; i < splitted.Count; i++)
            {
                splitted[i] = splitted[i].Trim(new char[] { '\r', '\n', ' ' });
                if (splitted[i].Length > retVal.Length)
                    retVal = splitted[i];
            }
            return retVal;
        }
        #endregion
    }
}
