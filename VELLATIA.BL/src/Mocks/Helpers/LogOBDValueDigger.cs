/*
 * Parses a text log of OBD readings into ObdData records. Run splits _log2 on carriage returns and
 * waits for a line containing "cycle ". It then fills one field from each of the next sixteen
 * non-empty lines, in fixed order, and stores the record. GetValueFromLine parses the text after
 * each line's first colon.
 */
using VELLATIA.BL.Static.Extensions;
using VELLATIA.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELLATIA.BL.Mocks.Helpers
{
	public class LogOBDValueDigger
	{
		private static string _log2 = "";
		public static List<ObdData> Run()
		{
			var lines = _log2.Split('\r');
			// 0 waits for a cycle marker; 1 to 16 is the position of the next value line in the
			// current cycle.
			int trigger = 0;
			List<ObdData> dataList = new List<ObdData>();
			ObdData data = new ObdData();
			foreach (var line in lines)
			{
				if (!string.IsNullOrEmpty(line))
				{
					switch (trigger)
					{
						case 0:
							{
								if (line.Contains("cycle "))
								{
									trigger = 1;
								}
							}
							// continue skips the increment below, so trigger stays 0 until a
							// marker line appears.
							continue;
						case 1:
							data.RPM = (int?)GetValueFromLine(line);
							break;
						case 2:
							data.Airflow = GetValueFromLine(line);
							break;
						case 3:
							data.AirPressure = (GetValueFromLine(line));
							break;
						case 4:
							data.Lambda = (GetValueFromLine(line));
							break;
						case 5:
							data.FuelLevel = GetValueFromLine(line);
							break;
						case 6:
							data.ThrottlePosition = (int?)GetValueFromLine(line);
							break;
						case 7:
							data.Speed = (int?)GetValueFromLine(line);
							break;
						case 8:
							data.CoolantTemperature = (GetValueFromLine(line));
							break;
						// The ninth value line is consumed without being stored.
						case 9:
							break;
						case 10:
							data.ShortFuelTrim = GetValueFromLine(line);
							break;
						case 11:
							data.LongFuelTrim = GetValueFromLine(line);
							break;
						case 12:
							data.EngineLoad = GetValueFromLine(line);
							break;
						case 13:
							data.FuelPressure = GetValueFromLine(line);
							break;
						case 14:
							data.FuelRate = GetValueFromLine(line);
							break;
						case 15:
							data.AcceleratorPedal = (int?)GetValueFromLine(line);
							break;
						case 16:
							data.AdapterVoltageRead = GetValueFromLine(line);
							// Resetting here skips the increment, so the next record waits for
							// another marker.
							trigger = 0;
							dataList.Add(data);
							data = new ObdData();
							break;
					}
					if (trigger != 0)
					{
						trigger++;
					}
				}
			}
			return dataList;
		}
		private static double? GetValueFromLine(string line)
		{
			var keyVal = line.Split(':');
			// Returns null for a line without a colon, an empty value or a failed conversion.
			if (keyVal.Length >= 2)
			{
				try
				{
					if (!string.IsNullOrEmpty(keyVal[1])) return keyVal[1].ToDouble();
				}
				catch
				{
					return null;
				}
			}
			return null;
		}
	}
}
