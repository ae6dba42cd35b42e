/*
 * Stands in for the real OBD data interpreter by answering each raw response with canned values
 * instead of decoding it. Run matches the response text against OBDManager.UsedRequests, picks one
 * request and passes its OBDType to Compute, which produces the value. Numeric types read from
 * per-type queues built in the constructor. Each read moves the head value to the back, so the
 * values repeat in a fixed cycle, and that cycle state persists across calls on one instance. The
 * private helpers parse hex trouble-code responses, check and convert hex text, look up code
 * descriptions and read GPS or label text.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Classes;

namespace VELLATIA.BL.Mocks
{
    public class MockDataInterpreter : IDataInterpreter
    {
        /// <summary>
        /// The four current-data properties always return null, so nothing in this class supplies
        /// frame, GPS or motion data.
        /// </summary>
        public SAInterpretedFrame CurrentFrame => null;
        public GpsData CurrentGpsData => null;
        public AccelerometerData CurrentAccelerometerData => null;
        public GyroscopeData CurrentGyroscopeData => null;

        public MockDataInterpreter()
        {
            // Each list is loaded into a queue in order, so the first call for a type gets the
            // first listed value. Every list here holds fourteen entries, so a type's values
            // repeat after fourteen reads. Load lists hold boxed ints, while Load3, Load4 and
            // Load8 to Load11 hold doubles. The pressure and temperature lists also hold doubles.
            _mockedValues = new Dictionary<ObdDataType, Queue<object>>
            {
                { ObdDataType.Load , new Queue<object>( new List<object>() {  900, 900, 900, 900,5000, 4900,4800, 4700,4600, 2102 ,2053 ,1940,1847,1891} ) },
                { ObdDataType.Load2, new Queue<object>( new List<object>() {  0, 0, 0, 0,120, 110,100, 90,80, 75  ,74 ,72,69,66}) },
                { ObdDataType.Load3, new Queue<object>( new List<object>() {  40d, 40d, 40d, 40d,40d, 40d,40d, 40d,40d, 40d,40d,40d,40d,40d}) },
                { ObdDataType.Load4, new Queue<object>( new List<object>() {  60d, 60d, 60d, 60d,60d, 60d,60d, 60d,60d, 60d,60d,60d,60d,60d}) },
                { ObdDataType.Airflow, new Queue<object>( new List<object>() {  12 ,     27 ,     56 ,     82,    12,    27 ,     56 ,     82, 70, 74 , 61 , 48 , 47 , 20}) },
                { ObdDataType.Load5,new Queue<object>( new List<object>() {  70, 70, 70, 70,70, 70,70, 70,70, 70,70,70,70,70}) },
                { ObdDataType.Load6,new Queue<object>( new List<object>() {  70, 70, 70, 70,70, 70,70, 70,70, 70,70,70,70,70}) },
                { ObdDataType.Load7,new Queue<object>( new List<object>() {  70,    70,70,70,   70,    70,70,70,   70,    70,70,70,   70,    70}) },
                { ObdDataType.Load8 ,new Queue<object>( new List<object>() {     70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d}) },
                { ObdDataType.Load9 ,new Queue<object>( new List<object>() {     70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d}) },
                { ObdDataType.Load10 ,new Queue<object>( new List<object>() {    70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d}) },
                { ObdDataType.Load11 ,new Queue<object>( new List<object>() {    70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d,70d,70d,   70d,    70d}) },
                { ObdDataType.AmbientAirTemperature, new Queue<object>( new List<object>() {  44d, 44d, 44d,44d,   30d,30d, 30d,30d,   30d,88d, 88d, 88d,88d,    88d}) },
                { ObdDataType.PressureEthanol, new Queue<object>( new List<object>() {  14d, 14d, 14d,14d,   14d,14d, 14d,14d,   14d,14d, 14d, 14d,14d,    14d}) },
                {ObdDataType.PressureDiesel, new Queue<object>( new List<object>() {  14d, 14d, 14d,14d,   1444d,1444d,1444d, 1444d,   1444d, 1444d,1444d, 1444d,1444d,    1444d}) },
                {ObdDataType.PressureDieselBar, new Queue<object>( new List<object>() {  14d, 14d, 14d,14d,  61d,61d, 61d,61d,  61d,61d, 61d, 61d,61d,  61d}) },
                {ObdDataType.PressureDieselBar2, new Queue<object>( new List<object>() {  14d, 14d, 14d,14d,  61d,61d, 61d,61d,  61d,61d, 61d,61d,61d,  61d}) },
                {ObdDataType.PressureTank, new Queue<object>( new List<object>() {  14d, 14d, 14d,14d,  11d,11d, 11d,11.2,  11.4,11.3, 11.1, 11d,11d,   11d}) },
            };
        }
        /// <summary>
        /// This is the only mutable state, and Compute reads and rewrites it on every numeric
        /// request.
        /// </summary>
        private Dictionary<ObdDataType, Queue<object>> _mockedValues;
        #region Public Methods

        /// <summary>
        /// Builds a response for raw device text and returns it, never null. Status is Correct only
        /// when Compute yields a non-null value.
        /// </summary>
        public OBDInterpretedResponse Run(string data, OBDRequest responseFor = null)
        {
            var response = new OBDInterpretedResponse
            {
                OriginalResponse = data
            };

            // A null input is logged and returned as an Error response with a null
            // OriginalResponse, before any matching is tried.
            if (data == null)
            {
                StaticClasses.Logger.Append("[DataInterpreter:Run] tried to interpret null data");
                response.Status = OBDInterpretedStatus.Error;
                return response;
            }

            // Only the incoming text is uppercased, so the match is case-insensitive only when the
            // request strings are already uppercase.
            var uppercaseData = data.ToUpper();
            var usedRequests =
                OBDManager.UsedRequests.FindAll(
                    p => uppercaseData.Contains(p.Message));

            // Expected-answer matching is used only when no request message appears in the text,
            // so a message match always wins.
            if (usedRequests.Count == 0)
            {
                usedRequests =
               OBDManager.UsedRequests.FindAll(
                   p => uppercaseData.Contains(p.ExpectedAnswer));
            }

            if (usedRequests.Count > 0)
            {
                OBDRequest usedRequest;
                if (usedRequests.Count > 1)
                {
                    // Takes the highest Priority. OrderBy is stable, so among equal top priorities
                    // the one listed last in UsedRequests wins.
                    usedRequest = usedRequests.OrderBy(p => p.Priority).Last();
                    var dtcFix = usedRequests.Find(p => p.OBDType == ObdDataType.TroubleCodes); //car answers to source request (01 03) with 43 data
                    if (dtcFix != null)
                    {
                        // The trouble-code request overrides the priority choice only when both
                        // its message and its expected answer appear in the text.
                        if (uppercaseData.Contains(dtcFix.Message) && uppercaseData.Contains(dtcFix.ExpectedAnswer))
                        {
                            usedRequest = dtcFix;
                        }
                    }
                }
                else
                {
                    usedRequest = usedRequests[0];
                }

                // The response is rebuilt from the chosen request, so OriginalResponse has to be
                // set again here.
                response = new OBDInterpretedResponse(usedRequest);
                response.OriginalResponse = data;
                response.Value = Compute(usedRequest.OBDType, uppercaseData);
                if (response.Value != null)
                {
                    response.Status = OBDInterpretedStatus.Correct;
                }
                else
                {
                    // A type that Compute does not handle returns null, and so ends up here as
                    // Error.
                    response.Status = OBDInterpretedStatus.Error;
                }

            }
            else
            {
                StaticClasses.Logger.Append("[DataInterpreter:Run] couldnt find type for request " + data);
                response.Status = OBDInterpretedStatus.Error;
            }
            return response;
        }


        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Maps a data type to a mocked value and returns null for any type not listed. The data
        /// text is read only for Lat and Lon.
        /// </summary>
        private object Compute(ObdDataType type, string data)
        {
            object returnValue;

            if (type == ObdDataType.Load ||
                type == ObdDataType.Load2 ||
                type == ObdDataType.Airflow ||
                type == ObdDataType.Load8 ||
                type == ObdDataType.Load9 ||
                type == ObdDataType.Load5 ||
                type == ObdDataType.Load10 ||
                type == ObdDataType.Load11 ||
                type == ObdDataType.Load6 ||
                type == ObdDataType.Load7)
            {
                //ints temp
                returnValue = _mockedValues[type].Dequeue();
                // Re-enqueueing the value just dequeued keeps the queue length fixed, so the cycle
                // never empties. For example, Load gives 900 on the first four calls, then 5000,
                // and returns to 900 after fourteen calls.
                _mockedValues[type].Enqueue(returnValue);
                // Convert.ToInt32 also turns the double entries into ints, so Load8 returns 70
                // rather than 70.0.
                return Convert.ToInt32(returnValue);
             
            }
            if (
                type == ObdDataType.Load4 ||
                type == ObdDataType.Load3||
                type == ObdDataType.AmbientAirTemperature ||
                type == ObdDataType.PressureTank ||
                type == ObdDataType.PressureDiesel ||
                type == ObdDataType.PressureDieselBar ||
                type == ObdDataType.PressureEthanol ||
                type == ObdDataType.PressureDieselBar2)
            {
                //doubles initialized
                returnValue = _mockedValues[type].Dequeue();
                _mockedValues[type].Enqueue(returnValue);
                // Doubles are returned still boxed as double, so callers receive a double and not
                // an int.
                return returnValue;
            }
            if (type == ObdDataType.FuelType)
            {
                return FuelTypes.Diesel;
            }
            if (type == ObdDataType.Lat)
            {
                // Lat and Lon share one parser, so both return whatever number follows the first
                // space in the text.
                return GetPositionGpsMock( data);
            }
            if (type == ObdDataType.Lon)
            {
                return GetPositionGpsMock( data);
            }
            if (type == ObdDataType.TroubleCodes)
            {
                var returnValue2 = new System.Collections.ObjectModel.ObservableCollection<OBDTroubleCode>();
                // Each call returns the same three fixed codes, stamped with the current time.
                returnValue2.Add(new OBDTroubleCode() {Code="P2015",Description="Malfunction malfunction",Timestamp=DateTime.Now});
                returnValue2.Add(new OBDTroubleCode() { Code = "P2016", Description = "Malfunction malfunction", Timestamp = DateTime.Now });
                returnValue2.Add(new OBDTroubleCode() { Code = "P2017", Description = "Malfunction malfunction", Timestamp=DateTime.Now });
                return returnValue2;
            }
            if (type == ObdDataType.VIN)
            {
                return "MOCKED REQUEST VEHICLE";
            }
            if (type == ObdDataType.PidAvaliability20 ||
                type == ObdDataType.PidAvaliability40 ||
                type == ObdDataType.PidAvaliability60)
            {
                var list = new List<int>();
                // Returns 0 through 31 with 9 left out, giving 31 entries, and the same list is
                // used for all three availability ranges.
                for (int i = 0; i < 32; i++)
			    {
			        if (i != 9)
			        {
			           list.Add(i);
			        }
			    }
                 
                return list;
            }
            if (type == ObdDataType.OBDConnected)
            {
                return true; //mock true
            }
          
            if (type == ObdDataType.BluetoothConnected)
            {
                return true; //mock true
            }
            if (type == ObdDataType.PortOpen)
            {
                return true; //mock true
            }
            
            return null;
        }

        /// <summary>
        /// Decodes the text after the last colon of each line as hex byte pairs and turns them into
        /// trouble codes. For example, the unlabeled line "43 01 33 00 00 00 00" has its first byte
        /// dropped, "01" and "33" form a pair, and the nibble 0 gives "P0133".
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<OBDTroubleCode> GetTroubleCodes(string data)
        {
            try
            {
                var returnList = new System.Collections.ObjectModel.ObservableCollection<OBDTroubleCode>();

                //check if has DTC
                if (!data.Contains(OBDRequests.TroubleCodes.ExpectedAnswer))
                {
                    // Text without the trouble-code expected answer gives an empty list rather
                    // than null.
                    return returnList;
                }

                //trim down
                var tempData = "x";
                // The value "x" marks a slot of the byte pair as not yet filled. Both slots live
                // outside the line loop, so their contents carry over from one line to the next.
                var tempData2 = "x";
                var tempChar = 'x';

                //check if there is a row that starts with hex first
                bool withoutLabels = false;
                // The first qualifying line is treated as unlabeled even when it has a label, so
                // its leading byte is skipped.
                bool isFirstLine = true;

                foreach (var line in data.Split(new char[] { '\r', '\n' }))
                {

                    string[] labeledRow = line.Split(':');

                    bool hasLabels = labeledRow.Length > 1;

                    var potentialHex = labeledRow.Last();
                    // Only lines with more than five hex tokens are decoded. Shorter lines and
                    // non-hex text are ignored.
                    if (ValidateHex(potentialHex) && (GetDecFromHex(potentialHex).Count > 5))
                    {
                        //cut off if labels has more than byte
                        bool cutOff = false;

                        // The value 2 routes the next byte into the first slot and 1 into the
                        // second, so bytes alternate between the two.
                        int moveOver = 2; //focus first or second data pair

                        if (!hasLabels || isFirstLine)
                        {
                            withoutLabels = true;
                        }
                        isFirstLine = false;
                        foreach (var dataByte in potentialHex.Split(' '))
                        {
                            if (dataByte == "")
                            {
                                continue;
                            }
                            if (cutOff)
                            {
                                cutOff = false;
                                continue;
                            }
                            if (withoutLabels)
                            {
                                if (hasLabels)
                                {
                                    // On a labeled line, the byte after the skipped one is also
                                    // dropped through cutOff.
                                    cutOff = true;
                                }
                                withoutLabels = false;
                                continue;
                            }
                            if (moveOver == 1)
                            {
                                moveOver = 2;
                                tempData2 = dataByte;
                            }
                            else
                            {
                                moveOver = 1;
                                tempData = dataByte;
                            }

                            if (tempData != "x" && tempData2 != "x")
                            {
                                // A pair in which either byte is "00" is treated as padding and
                                // produces no code, but its slots are still cleared.
                                if (tempData != "00" && tempData2 != "00")
                                {
                                    //get first integer	of tempData
                                    int pc = (GetDecFromHex("0" + tempData[0]))[0];
                                    if (pc < 4)
                                    {
                                        tempChar = 'P';
                                    }
                                    else if (pc < 8)
                                    {
                                        tempChar = 'C';
                                        tempData = (pc - 4).ToString() + tempData[1];
                                    }
                                    else if (pc < 12)
                                    {
                                        tempChar = 'B';
                                        tempData = (pc - 8).ToString() + tempData[1];
                                    }
                                    else
                                    {
                                        tempChar = 'U';
                                        tempData = (pc - 12).ToString() + tempData[1];
                                    }

                                    var code = tempChar + tempData + tempData2;
                                    returnList.Add(new OBDTroubleCode
                                    {
                                        Code = code,
                                        Description = GetDTCDescription(code)
                                    });
                                }
                                tempData = tempData2 = "x";
                            }
                        }
                    }
                }

                return returnList;
            }
            catch (Exception ex)
            {
                StaticClasses.Logger.Append("[DataInterpreter.ComputeTroubleCodes] overall catch", ex);

                // The exception is logged and then rethrown, so callers still see it.
                throw;
            }
        }

        /// <summary>
        /// Returns the text of the first row in OBDConsts.DTCCodes that starts with the code.
        /// Substring(6) drops the five-character code and one separator character, so "P0133 text"
        /// gives "text".
        /// </summary>
        private string GetDTCDescription(string code)
        {
            foreach (var row in OBDConsts.DTCCodes.Split(new char[] { '\r', '\n' }))
            {
                if (row.StartsWith(code))
                {
                    return row.Substring(6); //without codes
                }
            }
            return "Unknown Code";
        }

        /// <summary>
        /// Trim the hexadecimal values from the device response
        /// </summary>
        /// <param name="str">Response string</param>
        /// <returns> All the hex values (or an empty string if none found) </returns>
        private string TrimHex(string str)
        {
            var hex = "";

            // Splitting on the prompt and colon characters leaves only the bare segments, and the
            // scan from the end returns the last segment that is valid hex.
            var split = str.Split(new char[] { '\r', '\n', '>', ':' });

            for (int i = split.Length - 1; i >= 0; i--)
            {
                //parse from end
                if (split[i] != "" && ValidateHex(split[i]))
                {
                    hex = split[i];
                    break;
                }
            }
            if (hex.Length > 0)
            {
                if (hex[hex.Length - 1] == '>')
                    hex = hex.Substring(0, hex.Length - 1);
                return hex;
            }

            return hex;
        }

        /// <summary>
        /// Accepts only the digits 0 to 9, the letters a to f in either case, and spaces. An empty
        /// string passes, because there are no characters to reject.
        /// </summary>
        private bool ValidateHex(string hex)
        {
            foreach (var c in hex.ToCharArray())
            {
                int Value = -1;
                if (!int.TryParse(c.ToString(), out Value))
                {
                    //not an integer, is a hex?
                    switch (c.ToString().ToLower())
                    {
                        case "a":
                        case "b":
                        case "c":
                        case "d":
                        case "e":
                        case "f":
                        case " ":
                            break;

                        default:
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Converts space-separated hex tokens to byte values, so "41 0C" gives 65 and 12. A token
        /// that fails to parse, or that is above FF, adds 0 because TryParse resets val.
        /// </summary>
        private List<int> GetDecFromHex(string hex)
        {
            var list = new List<int>();
            var val = (byte)0;

            foreach (var item in hex.Split(new char[] { ' ' }))
            {
                // Tokens carrying a carriage return or a prompt are skipped rather than counted as
                // zero.
                if (item != "" && !item.Contains("\r") && !item.Contains(">"))
                {
                    byte.TryParse(item, System.Globalization.NumberStyles.HexNumber, new NumberFormatInfo(), out val);
                    list.Add(val);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads the second token after splitting on spaces and '&gt;', so "LAT 45,5" gives 45.5.
        /// The starting value of 45.0 is never returned, because both TryParse calls overwrite
        /// lonlat. When both parses fail, 0 is returned.
        /// </summary>
        private double GetPositionGpsMock(string data)
        {
            // Text with no space or '>' has only one token, and indexing it throws.
            var hex = data.Split(new char[] { ' ', '>' })[1];
            var lonlat = 45.0;

            // A comma decimal separator is turned into a dot before the first parse, which uses
            // the invariant culture.
            if (double.TryParse(hex.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lonlat))
            {
                if (lonlat > (-90))
                {
                    return lonlat;
                }
            }
            else if (double.TryParse(hex, out lonlat))
            {
                if (lonlat > (-90))
                {
                    return lonlat;
                }
            }


            return lonlat;
        }

        /// <summary>
        /// Returns the second carriage-return-separated segment after trimming, or the only segment
        /// when there is just one. For example, "0902\r MYCAR \r&gt;" gives "MYCAR".
        /// </summary>
        private string GetVehicleLabel(string data)
        {
            //fill label variable map to local
            var split = data.Split(new char[] { '\r' });
            for (int i = 0; i < split.Length; i++)
            {
                split[i] = split[i].Trim(new char[] { '\r', '\n', ' ' });
            }

            if (split.Length > 1)
            {
                return split[1];
            }
            else
            {
                return split[0];
            }
        }



        #endregion Private Methods

        public event EventHandler NewFrame;
    }
}
