// Stand-in for the car behind the OBD-II adapter (a device; see README "ObdAdapter"): a small simulated
// vehicle whose values are functions of the time since the adapter started. The engine runs all the time;
// the car drives a 72 s cycle (from 0 s accelerate to 60 km/h in 8 s, cruise at 50-70 km/h until 50 s,
// brake to a stop at 62 s, idle until 72 s), the coolant warms up, the fuel slowly falls and the position
// moves from the start point along a fixed heading.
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

        public const double Cycle = 72;

        public static double SpeedAt(double t)
        {
            var c = t % Cycle;
            if (c < 8) return 7.5 * c;
            if (c < 50) return 60 + 10 * Math.Sin(2 * Math.PI * (c - 8) / 21);
            if (c < 62) return 5 * (62 - c);
            return 0;
        }

        /// <summary>Kilometres driven from 0 to t (trapezoids of 0.05 s over the part cycle).</summary>
        public static double DistanceKm(double t)
        {
            double Part(double end)
            {
                double sum = 0;
                for (double c = 0; c < end; c += 0.05)
                    sum += (SpeedAt(c) + SpeedAt(Math.Min(c + 0.05, end))) / 2 * (Math.Min(c + 0.05, end) - c);
                return sum / 3600;
            }
            return Math.Floor(t / Cycle) * Part(Cycle) + Part(t % Cycle);
        }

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
            var accel = (SpeedAt(t + 0.05) - SpeedAt(Math.Max(0, t - 0.05))) / 0.1 / 3.6;   // m/s²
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
            s.DistanceKm = DistanceKm(t);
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
