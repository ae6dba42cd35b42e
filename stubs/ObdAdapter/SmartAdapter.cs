// Stand-in for the smart adapter (a device; see README "ObdAdapter"): it records a 60-byte frame of the
// simulated Vehicle every second while it runs and answers the app's ED:SA: commands. Binary replies are
// "<command> <length> <frames><CRC-32>>", where length counts the frame bytes and the CRC, the frames are
// little-endian in the app's SADataInterpreter.BinaryMap order (one byte a character) and the CRC-32
// (little-endian) covers all the text before it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ObdAdapter
{
    public sealed class SmartAdapter
    {
        public const string ValidationMessage = "EcuDriveSmartAdapter";

        /// <summary>Field sizes and scales in BinaryMap order: DeviceId (the frame's id), TimeStamp, Lat, Lon,
        /// Alt, TraveledDistance, Speed, RPM, Speed_OBD, RunTime, Coolant, Throttle, IAT, Load, MAF,
        /// AbsThrottle, FuelLevel, Consumption, Cons/h, Timing, EGR, LTFT, AccX/Y/Z, GyroX/Y/Z, GSM.</summary>
        private static readonly (int Size, double Scale)[] Layout =
        {
            (4, 1), (8, 1), (4, 1e4), (4, 1e4), (2, 1), (4, 1), (1, 1), (2, 1), (1, 1), (1, 1), (2, 100), (1, 1),
            (1, 1), (1, 1), (2, 100), (1, 1), (2, 1e4), (1, 1), (1, 1), (1, 1), (1, 1), (2, 200),
            (2, 1e3), (2, 1e3), (2, 1e3), (2, 1e3), (2, 1e3), (2, 1e3), (1, 1)
        };
        private const int IatField = 12;
        private static readonly Encoding Latin1 = Encoding.Latin1;

        private static readonly List<double[]> Frames = new List<double[]>();
        private static int _lastId;
        private static double _lastDistanceKm;

        public static bool LiveMode;
        public static string VehicleTag = "0";

        private readonly Vehicle _car;
        private readonly string _log;

        public SmartAdapter(Vehicle car, string log)
        {
            _car = car;
            _log = log;
        }

        /// <summary>Called every second: stores the current state as a frame. Absent values are NaN.</summary>
        public static void Record(Vehicle car)
        {
            var s = car.Now();
            var since1601 = (DateTime.Now - new DateTime(1601, 1, 1)).TotalMilliseconds;
            lock (Frames)
            {
                var meters = (s.DistanceKm - _lastDistanceKm) * 1000;
                _lastDistanceKm = s.DistanceKm;
                Frames.Add(new[]
                {
                    ++_lastId, Math.Floor(since1601), s.Lat, s.Lon, s.Altitude, meters, s.Speed, s.Rpm, s.Speed,
                    Math.Min(254, Math.Floor(s.T / 60)), s.Coolant, s.Throttle, s.Iat, s.Load, s.Maf, s.Throttle,
                    s.FuelLevel / 100, s.Speed > 0 ? Math.Min(254, s.FuelRate / s.Speed * 100) : double.NaN,
                    s.FuelRate, 8 + s.Rpm / 200, car.Diesel ? 20 : 0, s.Ltft,
                    s.AccelX, 0, 1, 0, 0, 0, 18
                });
            }
        }

        public string Handle(string raw)
        {
            var parts = raw.Trim().TrimEnd('>').Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string reply, summary = null;
            lock (Frames)
            {
                long.TryParse(parts.ElementAtOrDefault(1), out var a);
                long.TryParse(parts.ElementAtOrDefault(2), out var b);
                switch (parts.FirstOrDefault())
                {
                    case "ED:SA:Validate":
                        reply = $"{parts[0]} {ValidationMessage} {(LiveMode ? 0 : 1)} {VehicleTag}";
                        break;
                    case "ED:SA:GetCurrentFrameId":
                        reply = $"{parts[0]} {_lastId}";
                        break;
                    case "ED:SA:GetFramesRange":
                        reply = Binary(parts[0], Frames.Where(f => f[0] >= a && f[0] <= b).ToList(), out summary);
                        break;
                    case "ED:SA:GetFramesFromLast":
                        reply = Binary(parts[0], Frames.Where(f => f[0] >= a).ToList(), out summary);
                        break;
                    case "ED:SA:GetCurrentFrame":
                        reply = parts[0] + " " + (Frames.Count == 0 ? "Empty" : string.Concat(Frames.Last().Select(v =>
                            (double.IsNaN(v) ? "" : v.ToString("0.######", CultureInfo.InvariantCulture)) + ";")));
                        break;
                    case "ED:SA:GetErrorCodes":
                        reply = parts[0] + " " + (_car.Dtcs.Count == 0 ? "Empty" : string.Concat(_car.Dtcs.Select(c => c + ";")));
                        break;
                    case "ED:SA:GetFuelType":
                        reply = parts[0] + " " + (_car.Diesel ? "Diesel" : "Gasoline");
                        break;
                    case "ED:SA:ResetData":
                        Frames.Clear();
                        reply = parts[0];
                        break;
                    default:
                        reply = "?";
                        break;
                }
            }
            Console.WriteLine($"[{_log}] {raw} => {summary ?? reply}");
            return reply + ">";
        }

        private static string Binary(string command, List<double[]> frames, out string summary)
        {
            var payload = new StringBuilder();
            foreach (var frame in frames)
                for (var i = 0; i < Layout.Length; i++)
                {
                    var raw = double.IsNaN(frame[i]) ? -1 : (long)Math.Round((i == IatField ? frame[i] + 40 : frame[i]) * Layout[i].Scale);
                    for (var k = 0; k < Layout[i].Size; k++)
                        payload.Append((char)((raw >> (8 * k)) & 0xFF));
                }
            var text = $"{command} {payload.Length + 4} {payload}";
            var crc = Crc32(Latin1.GetBytes(text));
            summary = $"{frames.Count} frames" + (frames.Count > 0 ? $" {frames[0][0]}..{frames.Last()[0]}" : "") + $", crc {crc:X8}";
            return text + Latin1.GetString(BitConverter.GetBytes(crc));
        }

        /// <summary>CRC-32 (IEEE 802.3: reflected, polynomial 0xEDB88320, initial and final value 0xFFFFFFFF).</summary>
        public static uint Crc32(byte[] data)
        {
            var c = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                c ^= b;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320u : c >> 1;
            }
            return ~c;
        }
    }
}
