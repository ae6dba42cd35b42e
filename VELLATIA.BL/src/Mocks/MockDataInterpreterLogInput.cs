/*
 * Serves recorded drive data through the IDataInterpreter interface instead of decoding the
 * adapter's bytes. LogOBDValueDigger.Run loads the log rows once, in the constructor. Run matches
 * the raw reply text to one of OBDManager.UsedRequests, then Compute returns that request type's
 * field from the current log row. The shared row index advances only when the requested type
 * equals the type of OBDManager.DesiredSpamRequests[0], so every type polled in one cycle reads
 * the same row. The index wraps to the first row after the last one.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Mocks.Helpers;

namespace VELLATIA.BL.Mocks
{
	public class MockDataInterpreterLogInput : IDataInterpreter
	{
		/// <summary>
		/// Index of the row in _data that is served now; all data types share it.
		/// </summary>
		private volatile int _indexer;
		private readonly Dictionary<ObdDataType, Queue<object>> _mockedValues;
		private readonly List<ObdData> _data;

		public MockDataInterpreterLogInput()
		{
			// Each type maps to ten boxed samples; int and double literals stay as written, so a
			// consumer that unboxes must use the matching type.
			_mockedValues = new Dictionary<ObdDataType, Queue<object>> {
				{ ObdDataType.RPM, new Queue<object>(new List<object> { 1861, 1892, 1911, 2070, 2111, 2102, 2053, 1940, 1847, 1891 }) },
				{ ObdDataType.Speed, new Queue<object>(new List<object> { 67, 68, 72, 73, 75, 75, 74, 72, 69, 66 }) },
				{ ObdDataType.CoolantTemperature, new Queue<object>(new List<object> { 40d, 40d, 40d, 40d, 40d, 40d, 40d, 40d, 40d, 40d }) },
				{ ObdDataType.Airflow, new Queue<object>(new List<object> { 60d, 60d, 60d, 60d, 60d, 60d, 60d, 60d, 60d, 60d }) },
				{ ObdDataType.ThrottlePosition, new Queue<object>(new List<object> { 12, 27, 56, 82, 70, 74, 61, 48, 47, 20 }) },
				{ ObdDataType.RunTime, new Queue<object>(new List<object> { 70, 70, 70, 70, 70, 70, 70, 70, 70, 70 }) },
				{ ObdDataType.DistanceT10, new Queue<object>(new List<object> { 70, 70, 70, 70, 70, 70, 70, 70, 70, 70 }) },
				{ ObdDataType.AcceleratorPedal, new Queue<object>(new List<object> { 70, 70, 70, 70, 70, 70, 70, 70, 70, 70 }) },
				{ ObdDataType.DistanceT11, new Queue<object>(new List<object> { 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d }) },
				{ ObdDataType.DistanceT12, new Queue<object>(new List<object> { 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d }) },
				{ ObdDataType.DistanceHwy, new Queue<object>(new List<object> { 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d }) },
				{ ObdDataType.DistanceSinceCC, new Queue<object>(new List<object> { 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d, 70d }) },
				{ ObdDataType.EngineLoad, new Queue<object>(new List<object> { 88d, 88d, 88d, 88d, 88d, 88d, 88d, 88d, 88d, 88d }) },
				{ ObdDataType.FuelRate, new Queue<object>(new List<object> { 14d, 14d, 14d, 14d, 14d, 14d, 14d, 14d, 14d, 14d }) },
				{ ObdDataType.Lambda, new Queue<object>(new List<object> { 1444d, 1444d, 1444d, 1444d, 1444d, 1444d, 1444d, 1444d, 1444d, 1444d }) },
				{ ObdDataType.ShortFuelTrim, new Queue<object>(new List<object> { 61d, 61d, 61d, 61d, 61d, 61d, 61d, 61d, 61d, 61d }) },
				{ ObdDataType.LongFuelTrim, new Queue<object>(new List<object> { 61d, 61d, 61d, 61d, 61d, 61d, 61d, 61d, 61d, 61d }) },
				{ ObdDataType.AdapterVoltageRead, new Queue<object>(new List<object> { 11d, 11d, 11d, 11.2, 11.4, 11.3, 11.1, 11d, 11d, 11d }) }
			};
			// Starts at -1 so the first advance in Compute lands on row 0; a type other than the
			// advancing one asked before that reads row 0, and the first advance then goes to row 1.
			_indexer = -1;

			// If the log yields no rows, the first Compute call that reads a row throws, because
			// the wrap check resets the index to 0 on an empty list.
			_data = LogOBDValueDigger.Run();
		}

		public OBDInterpretedResponse Run(string data, OBDRequest responseFor = null)
		{
			var result = new OBDInterpretedResponse
			{
				OriginalResponse = data
			};

			if (data == null)
			{
				Logger.Append("[DataInterpreter:Run] tried to interpret null data", LogLevel.Any);
				result.Status = OBDInterpretedStatus.Error;
				return result;
			}

			// Contains is ordinal and case-sensitive, so a request string matches only if its own
			// letters are upper case.
			var uppercaseData = data.ToUpper();
			var correspondingRequests = OBDManager.UsedRequests.FindAll(
				p => uppercaseData.Contains(p.Message));

			// Falls back to matching on the expected answer prefix when the reply text does not
			// contain the sent command.
			if (correspondingRequests.Count == 0)
				// maybe, its echoed
				correspondingRequests = OBDManager.UsedRequests.FindAll(
				p => uppercaseData.Contains(p.ExpectedAnswer));

			if (correspondingRequests.Count > 0)
			{
				// there can be multiple, use the one with higher priority
				OBDRequest correspondingRequest;
				if (correspondingRequests.Count > 1)
				{
					// OrderBy is stable, so among requests with equal top priority the last one in
					// UsedRequests order wins.
					correspondingRequest =
						correspondingRequests.OrderBy(p => p.Priority).Last();

					// check 0101 0132 hack
					var second = correspondingRequests.Find(p => p.OBDType == ObdDataType.TroubleCodes);
					// The TroubleCodes request overrides the priority choice when both its command
					// and its expected answer appear in the reply.
					if (second != null &&
						uppercaseData.Contains(second.Message) && uppercaseData.Contains(second.ExpectedAnswer))
						correspondingRequest = second;
				}
				else
				{
					correspondingRequest = correspondingRequests[0];
				}

				// Rebuilt from the chosen request so the response carries that request's details;
				// the original text is copied again.
				result = new OBDInterpretedResponse(correspondingRequest) { OriginalResponse = data };

				// Types that Compute does not handle return null, and Run then reports Error.
				result.Value = Compute(correspondingRequest.OBDType, uppercaseData);
				if (result.Value != null)
					result.Status = OBDInterpretedStatus.Correct;
				else
					result.Status = OBDInterpretedStatus.Error;
			}
			else
			{
				Logger.Append("[DataInterpreter:Run] couldnt find type for request " + data, LogLevel.Any);
				result.Status = OBDInterpretedStatus.Error;
			}
		
			return result;
		}

		private object Compute(ObdDataType type, string data)
		{
            // Example with RPM as the first spam type: calls for RPM, Speed, RPM read rows 0, 0
            // and 1.
            if (type == OBDManager.DesiredSpamRequests[0].OBDType)
            {
                _indexer++;

				// With three rows, the advance after row 2 gives 3, which resets to 0.
				if (_indexer >= _data.Count)
				{
					Logger.Append("[MOCKED DATA] Log input OBD data, indexer going from 0.", LogLevel.Any);
					_indexer = 0;
				}
            }
			if (_indexer < 0)
				_indexer = 0;

			switch (type)
			{
				case ObdDataType.RPM:
					return _data[_indexer].RPM;
				case ObdDataType.Speed:
					return _data[_indexer].Speed;
				case ObdDataType.ThrottlePosition:
					return _data[_indexer].ThrottlePosition;
				case ObdDataType.AcceleratorPedal:
					return _data[_indexer].AcceleratorPedal;
				case ObdDataType.CoolantTemperature:
					return _data[_indexer].CoolantTemperature;
				case ObdDataType.Airflow:
					return _data[_indexer].Airflow;
				case ObdDataType.EngineLoad:
					return _data[_indexer].EngineLoad;
				case ObdDataType.FuelRate:
					return _data[_indexer].FuelRate;
				case ObdDataType.Lambda:
					return _data[_indexer].Lambda;
				case ObdDataType.ShortFuelTrim:
					return _data[_indexer].ShortFuelTrim;
				case ObdDataType.LongFuelTrim:
					return _data[_indexer].LongFuelTrim;
				case ObdDataType.AdapterVoltageRead:
					return _data[_indexer].AdapterVoltageRead;
				// Fixed answers follow for types the log does not hold.
				case ObdDataType.FuelType:
					return FuelTypes.Gasoline;
				// Latitude and longitude are both parsed from the reply text itself, not from the
				// log.
				case ObdDataType.Lat:
					return GetPositionGpsMock(data);
				case ObdDataType.Lon:
					return GetPositionGpsMock(data);
				case ObdDataType.TroubleCodes:
					var values = new ObservableCollection<OBDTroubleCode>();
					// Three fixed codes, each stamped with the time of this call.
					values.Add(new OBDTroubleCode { Code = "P2015", Description = "Malfunction malfunction", Timestamp = DateTime.Now });
					values.Add(new OBDTroubleCode { Code = "P2016", Description = "Malfunction malfunction", Timestamp = DateTime.Now });
					values.Add(new OBDTroubleCode { Code = "P2017", Description = "Malfunction malfunction", Timestamp = DateTime.Now });
					return values;
				case ObdDataType.VIN:
					return "MOCKED REQUEST VEHICLE";
				case ObdDataType.SingleFrameSupported:
					return true;
				case ObdDataType.SupportMetrics:
					return true;
				case ObdDataType.ClearTroubleCodes:
					return true;
				default:
					return null;
			}
		}

		/// <summary>
		/// Builds codes from byte pairs after the response header bytes. Example first line "DLC
		/// 0x0: 0100: 43 00 41 07 60 11 35": "43" and "00" are skipped, "41 07" gives C0107, "60
		/// 11" gives C2011, and "35" waits for its partner on the next line.
		/// </summary>
		private ObservableCollection<OBDTroubleCode> GetTroubleCodes(string data)
		{
			try
			{
				var result = new ObservableCollection<OBDTroubleCode>();
				// if valid input
				if (data.Contains(OBDRequests.TroubleCodes.ExpectedAnswer))
				{
					// elm327 input has multiple new lines with types DLC, but it is not important
					// DLC 0x0: 0100: 43 00 41 07 60 11 35
					// DLC 0x0: 0100: 01 18 00 00 00 00 00
					// DLC 0x0: 0100: 00 00 00 00 00 00 00
					var highByte = "x";
					var lowByte = "x";
					var type = 'x';
					var first = false;
					var firstCode = true;
					foreach (var line in data.Split(new[] { '\r', '\n' }))
					{
						// Only the text after the last colon is taken as the frame bytes.
						var p = line.Split(new[] { ':' });
						var byteCorrect = p.Length > 1;
						var str = p.Last();
						// its hex and have at least known bytes and one error code
						if (ValidateHex(str) && GetDecFromHex(str).Count > 5)
						{
							var skipCD = false;
							// first iter = ignore
							var iter = 2;

							// The header skip applies to the first frame, or to a line with no
							// colon; on a line with a colon it skips two bytes instead of one.
							if (!byteCorrect || firstCode)
								first = true;
							firstCode = false;

							// resolve one frame
							foreach (var h in str.Split(new[] { ' ' }))
							{
								if (h == "")
									continue;

								if (skipCD)
								{
									skipCD = false;
									continue;
								}

								if (first)
								{
									if (byteCorrect)
										skipCD = true;
									first = false;
									continue;
								}

								if (iter == 1)
								{
									iter = 2;
									lowByte = h;
								}
								else
								{
									iter = 1;
									highByte = h;
								}

								// if valid codes
								if (lowByte != "x" && highByte != "x")
								{
									// A pair in which either byte is "00" yields no code.
									if (highByte != "00" && lowByte != "00")
									{
										// The high nibble picks the letter: 0–3 P, 4–7 C, 8–11 B,
										// 12–15 U; the nibble minus the range start replaces the
										// first digit, so "41" becomes C and "01".
										var first4bits = GetDecFromHex("0" + highByte[0])[0];

										if (first4bits < 4)
										{
											type = 'P';
										}
										else if (first4bits < 8)
										{
											type = 'C';
											highByte = (first4bits - 4) + highByte[1].ToString();
										}
										else if (first4bits < 12)
										{
											type = 'B';
											highByte = (first4bits - 8) + highByte[1].ToString();
										}
										else
										{
											type = 'U';
											highByte = (first4bits - 12) + highByte[1].ToString();
										}

										// found code
										var code = type + highByte + lowByte;
										result.Add(new OBDTroubleCode
										{
											Code = code,
											Description = GetDTCDescription(code)
										});
									}

									// reset for next code
									highByte = lowByte = "x";
								}
							}
						}
					}
				}

				return result;
			}
			catch (Exception ex)
			{
				// Logged and rethrown, so the caller still sees the exception.
				Logger.Append("[DataInterpreter.ComputeTroubleCodes] overall catch", ex);
				throw;
			}
		}

		private string GetDTCDescription(string code)
		{
			foreach (var line in OBDConsts.DTCCodes.Split(new[] { '\r', '\n' }))
			{
				if (line.StartsWith(code))
				{
					// Skips the five-character code and one separator; a matching line shorter
					// than six characters makes Substring throw.
					return line.Substring(6);
				}
			}
			return "Unknown Code";
		}

		private string TrimHex(string str)
		{
			// trim to last valid hex characters
			var result = "";
			// Because '>' is a separator, the prompt is split off even when it shares the line
			// with the answer.
			var s = str.Split(new[] { '\r', '\n', '>', ':' }); // the end ">" can be same line as result
			
			// the last answer is from the ecu, 
			// some values can be last line with >\r
			for (var i = s.Length - 1; i >= 0; i--)
			{
				if (s[i] != "" && ValidateHex(s[i]))
				{
					result = s[i];
					break;
				}
			}
			// remove ">" end of line character
			if (result.Length > 0)
			{
				if (result[result.Length - 1] == '>')
					result = result.Substring(0, result.Length - 1);
				return result;
			}
			return result;
		}

		private bool ValidateHex(string hex)
		{
			// Accepts digits, a–f in either case and spaces; an empty string passes.
			foreach (var parameter in hex.ToCharArray())
			{
				var x = -1;
				if (!int.TryParse(parameter.ToString(), out x)) // its a string, avoid hexascii chars such as q
				{
					var p = parameter.ToString().ToLower();
					if (p != "a" && p != "b" && p != "c" && p != "d" && p != "e" && p != "f" && p != " ")
						return false;
				}
			}
			return true;
		}

		private List<int> GetDecFromHex(string hex)
		{
			var result = new List<int>();
			foreach (var poz in hex.Split(new[] { ' ' }))
			{
				// Tokens holding a carriage return or the '>' prompt are skipped.
				if (poz != "" && !poz.Contains("\r") && !poz.Contains(">"))
				{
					byte val;
					// A token that fails to parse still adds 0, since TryParse sets val to 0; "41
					// 0G" gives [65, 0].
					byte.TryParse(poz, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
					  | NumberStyles.AllowHexSpecifier, new NumberFormatInfo(), out val);
					result.Add(val);
				}
			}
			return result;
		}

		private double GetPositionGpsMock(string data)
		{
			// Takes the second token; "LAT 48,15>" gives "48,15", and a reply with a single token
			// throws.
			var answer = data.Split(new[] { ' ', '>' })[1];
			var result = 45.0;

			// Comma is turned into a dot and parsed invariantly first, then retried with the
			// current culture.
			if (double.TryParse(answer.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				if (result > -90)
				{
					return result;
				}
			}
			else if (double.TryParse(answer, out result))
			{
				if (result > -90)
				{
					return result;
				}
			}

			// Reached for values of -90 or below, which are returned as parsed, or when both
			// parses fail, where TryParse has set result to 0.
			return result;
		}

		/// <summary>
		/// Gets the vehicle label.
		/// </summary>
		/// <returns>The vehicle label.</returns>
		private string GetVehicleLabel(string data)
		{
			// Returns the second carriage-return segment after trimming when present, else the
			// first; "0902\r  ABC \r>" gives "ABC".
			var loops = data.Split(new[] { '\r' });
			for (var i = 0; i < loops.Length; i++)
			{
				loops[i] = loops[i].Trim(new[] { '\r', '\n', ' ' });
			}

			if (loops.Length > 1)
				return loops[1];

			return loops[0];
		}

		// unused compontents
		public event EventHandler NewFrame;
		/// <summary>
		/// These members throw NotSupportedException when read.
		/// </summary>
		public SAInterpretedFrame CurrentFrame { get { throw new NotSupportedException(); } }
		public GpsData CurrentGpsData { get { throw new NotSupportedException(); } }
		public AccelerometerData CurrentAccelerometerData { get { throw new NotSupportedException(); } }
		public GyroscopeData CurrentGyroscopeData { get { throw new NotSupportedException(); } }
	}
}
