// Stand-in for the car behind the OBD-II adapter (a device; see README "ObdAdapter"): a small simulated
// vehicle whose values are functions of the time since the adapter started. The engine runs all the time;
// the car drives a 120 s cycle (0 km/h at t=0, 90 km/h at t=60, 0 again at t=120), the coolant warms up,
// the fuel slowly falls and the position moves from the start point along a fixed heading.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ObdAdapter
{
    public sealed class VehicleState
    {
        public double T, Speed, Rpm, Coolant, Iat, Load, Throttle, Pedal, Map, Maf, FuelRate, FuelLevel,
            Stft, Ltft, Lambda, O2Volts, Voltage, DistanceKm, Lat, Lon, Altitude, AccelX, FuelPressure;
    }

    public sealed class Vehicle
    {
        private static readonly double[] RpmPerKmh = { 0, 110, 65, 45, 36, 30 };
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        public bool Diesel;
        public List<string> Dtcs = new List<string>();
        public double StartLat = 52.2297, StartLon = 21.0122;
        public const double HeadingDeg = 60;

        public static double SpeedAt(double t) => 45 - 45 * Math.Cos(2 * Math.PI * t / 120);

        public static double RpmAt(double t)
        {
            var v = SpeedAt(t);
            var gear = v < 3 ? 0 : Math.Min(5, 1 + (int)(v / 20));
            return Math.Max(800, v * RpmPerKmh[gear]);
        }

        public VehicleState Now() => At(_clock.Elapsed.TotalSeconds);

        public VehicleState At(double t)
        {
            var s = new VehicleState { T = t, Speed = Math.Round(SpeedAt(t)), Rpm = Math.Round(RpmAt(t)) };
            var accel = 45 * 2 * Math.PI / 120 * Math.Sin(2 * Math.PI * t / 120) / 3.6;   // m/s²
            s.AccelX = accel / 9.81;
            s.Coolant = 90 - 70 * Math.Exp(-t / 300);
            s.Iat = 25 + 5 * (1 - Math.Exp(-t / 600));
            s.Load = Math.Clamp(20 + 0.3 * s.Speed + 25 * accel, 5, 100);
            s.Throttle = Math.Clamp(5 + 0.8 * s.Load, 0, 100);
            s.Pedal = Math.Clamp(15 + 0.7 * (s.Load - 20), 15, 100);
            s.Map = 25 + 0.75 * s.Load;
            s.Maf = s.Rpm * 1.6 * 1.2 * s.Load / 12000;                                   // 1.6 l engine, g/s
            s.FuelRate = s.Maf * 3600 / (Diesel ? 14.5 * 832 : 14.7 * 745);                 // l/h
            s.FuelLevel = Math.Max(0, 62 - t / 3600 * 4 / 50 * 100);                       // 50 l tank, 4 l/h
            s.Stft = 2.5 * Math.Sin(2 * Math.PI * t / 7.3);
            s.Ltft = 2.3;
            s.Lambda = 1 + 0.02 * Math.Sin(2 * Math.PI * t / 3);
            s.O2Volts = Math.Clamp(0.45 - 20 * (s.Lambda - 1), 0.05, 0.9);
            s.Voltage = 14.2 + 0.1 * Math.Sin(t / 10);
            s.FuelPressure = 290 + s.Load;
            s.DistanceKm = (45 * t - 45 * 120 / (2 * Math.PI) * Math.Sin(2 * Math.PI * t / 120)) / 3600;
            var h = HeadingDeg * Math.PI / 180;
            s.Lat = StartLat + s.DistanceKm * Math.Cos(h) / 111.32;
            s.Lon = StartLon + s.DistanceKm * Math.Sin(h) / (111.32 * Math.Cos(StartLat * Math.PI / 180));
            s.Altitude = 110 + 10 * Math.Sin(2 * Math.PI * t / 300);
            return s;
        }

        /// <summary>A trouble code as its two mode 03 bytes: P/C/B/U in the top two bits, then the four digits.</summary>
        public static int DtcValue(string code) =>
            ("PCBU".IndexOf(code[0]) << 14) | Convert.ToInt32(code.Substring(1), 16);
    }
}
