// Stand-in for an ELM327 OBD-II adapter (a device; see README "ObdAdapter"): one connection's command
// interpreter. AT commands change its settings; mode 01 and 03 requests are answered from the simulated
// Vehicle, encoded by the SAE J1979 PID formulas, on the ISO 9141-2 bus the car speaks. Replies are framed
// as an ELM327 frames them: the echo, each line ended by CR, an empty line and the '>' prompt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace ObdAdapter
{
    public sealed class Elm327
    {
        private const string Banner = "ELM327 v1.5";
        private const int CarProtocol = 3;
        private static readonly string[] ProtocolNames = { "AUTO", "SAE J1850 PWM", "SAE J1850 VPW", "ISO 9141-2",
            "ISO 14230-4 (KWP 5BAUD)", "ISO 14230-4 (KWP FAST)", "ISO 15765-4 (CAN 11/500)", "ISO 15765-4 (CAN 29/500)",
            "ISO 15765-4 (CAN 11/250)", "ISO 15765-4 (CAN 29/250)", "SAE J1939 (CAN 29/250)" };

        /// <summary>The device identifier written by AT @3; kept for the adapter's life, as in its EEPROM.</summary>
        public static string Identifier;

        private readonly Vehicle _car;
        private readonly string _log;
        private bool _echo, _linefeeds, _spaces, _found;
        private int _protocol;

        public Elm327(Vehicle car, string log)
        {
            _car = car;
            _log = log;
            Defaults();
        }

        private void Defaults()
        {
            _echo = true;
            _linefeeds = false;
            _spaces = true;
            _protocol = 0;
            _found = false;
        }

        public string Handle(string raw)
        {
            var cmd = raw.Replace(" ", "").ToUpperInvariant();
            VehicleState state = null;
            List<string> lines;
            if (cmd.StartsWith("AT"))
                lines = new List<string> { At(cmd.Substring(2), raw) };
            else
            {
                state = _car.Now();
                lines = Obd(cmd, state);
            }
            var eol = _linefeeds ? "\r\n" : "\r";
            var reply = new StringBuilder();
            if (_echo)
                reply.Append(raw).Append(eol);
            foreach (var line in lines)
                reply.Append(line).Append(eol);
            reply.Append(eol).Append('>');
            Console.WriteLine($"[{_log}] {raw} => {string.Join(" | ", lines)}" +
                (state == null ? "" : FormattableString.Invariant($"  (t={state.T:0.0} speed={state.Speed} rpm={state.Rpm})")));
            return reply.ToString();
        }

        private string At(string cmd, string raw)
        {
            switch (cmd)
            {
                case "Z":
                    Defaults();
                    return Banner;
                case "I": return Banner;
                case "D": Defaults(); return "OK";
                case "E0": case "E1": _echo = cmd == "E1"; return "OK";
                case "L0": case "L1": _linefeeds = cmd == "L1"; return "OK";
                case "S0": case "S1": _spaces = cmd == "S1"; return "OK";
                case "FE": return "OK";
                case "RV": return _car.Now().Voltage.ToString("0.0", CultureInfo.InvariantCulture) + "V";
                case "DP":
                    return _protocol == 0 ? (_found ? "AUTO, " + ProtocolNames[CarProtocol] : "AUTO") : ProtocolNames[_protocol];
                case "DPN": return (_protocol == 0 ? "A" : "") + (_protocol == 0 ? CarProtocol : _protocol).ToString("X");
                case "@1": return "OBDII to RS232 Interpreter";
                case "@2": return Identifier ?? "?";
            }
            if (cmd.StartsWith("@3") && cmd.Length > 2)
            {
                // A real ELM327 takes AT @3 only once and only with exactly 12 characters, and
                // answers "?" otherwise. This stub accepts any length and overwrites the
                // identifier every time.
                Identifier = raw.Substring(raw.IndexOf("@3") + 2).Trim();
                return "OK";
            }
            // AT SP h sets protocol h (0 = automatic); AT SP Ah is automatic, trying h first.
            var arg = cmd.StartsWith("SPA") ? cmd.Substring(3) : cmd.StartsWith("SP") ? cmd.Substring(2) : null;
            if (arg != null && arg.Length == 1 && Uri.IsHexDigit(arg[0]) && Convert.ToInt32(arg, 16) < ProtocolNames.Length)
            {
                // For AT SP Ah, this stub keeps only automatic mode and drops h. AT DPN then
                // reports the car's protocol, for example "A3" after AT SP A6. A real ELM327
                // stores h as the protocol to try first.
                _protocol = cmd.StartsWith("SPA") ? 0 : Convert.ToInt32(arg, 16);
                _found = false;
                return "OK";
            }
            return "?";
        }

        private List<string> Obd(string cmd, VehicleState s)
        {
            if (cmd.Length < 2 || cmd.Length % 2 != 0 || !cmd.All(Uri.IsHexDigit))
                return new List<string> { "?" };
            if (_protocol != 0 && _protocol != CarProtocol)
                return new List<string> { "UNABLE TO CONNECT" };
            var lines = new List<string>();
            if (_protocol == 0 && !_found)
            {
                lines.Add("SEARCHING...");
                _found = true;
            }
            Thread.Sleep(40);   // the K-line request and the car's answer
            var bytes = Enumerable.Range(0, cmd.Length / 2).Select(i => Convert.ToInt32(cmd.Substring(i * 2, 2), 16)).ToArray();
            if (bytes[0] == 0x01 && bytes.Length == 2 && Pid(bytes[1], s) is int[] data)
                lines.Add(Hex(new[] { 0x41, bytes[1] }.Concat(data)));
            else if (bytes[0] == 0x03 && bytes.Length == 1)
            {
                var codes = _car.Dtcs.Select(Vehicle.DtcValue).ToList();
                do
                {
                    var line = new List<int> { 0x43 };
                    foreach (var c in codes.Take(3).Concat(Enumerable.Repeat(0, 3)).Take(3))
                        line.AddRange(new[] { c >> 8, c & 0xFF });
                    lines.Add(Hex(line));
                    codes = codes.Skip(3).ToList();
                } while (codes.Count > 0);
            }
            else
                lines.Add("NO DATA");
            return lines;
        }

        private string Hex(IEnumerable<int> bytes) =>
            string.Concat(bytes.Select(b => b.ToString("X2") + (_spaces ? " " : "")));

        /// <summary>The data bytes of a mode 01 PID, or null when the car does not support it.</summary>
        private int[] Pid(int pid, VehicleState s)
        {
            switch (pid)
            {
                case 0x00: case 0x20: case 0x40: return Bitmap(pid, s);
                case 0x01: return new[] { (_car.Dtcs.Count > 0 ? 0x80 : 0) | Math.Min(_car.Dtcs.Count, 0x7F), 0x07, 0xE5, 0x00 };
                case 0x04: return Byte(s.Load * 255 / 100);
                case 0x05: return Byte(s.Coolant + 40);
                case 0x06: return Byte(s.Stft * 128 / 100 + 128);
                case 0x07: return Byte(s.Ltft * 128 / 100 + 128);
                case 0x0A: return Byte(s.FuelPressure / 3);
                case 0x0B: return Byte(s.Map);
                case 0x0C: return Word(s.Rpm * 4);
                case 0x0D: return Byte(s.Speed);
                case 0x0F: return Byte(s.Iat + 40);
                case 0x10: return Word(s.Maf * 100);
                case 0x11: return Byte(s.Throttle * 255 / 100);
                case 0x1F: return Word(s.T);
                case 0x21: return Word(_car.Dtcs.Count > 0 ? s.DistanceKm : 0);
                case 0x24: return Word(s.Lambda * 32768).Concat(Word(s.O2Volts * 8192)).ToArray();
                case 0x2F: return Byte(s.FuelLevel * 255 / 100);
                case 0x41: return new[] { 0x00, 0x07, 0xE5, 0x00 };
                case 0x49: return Byte(s.Pedal * 255 / 100);
                case 0x51: return new[] { _car.Diesel ? 0x01 : 0x00 }; // the fuel-type codes as the app reads them
                case 0x5E: return Word(s.FuelRate * 20);
                default: return null;
            }
        }

        /// <summary>Bit 31 is PID base+1 ... bit 0 is base+32, set for each PID that Pid answers.</summary>
        private int[] Bitmap(int pidBase, VehicleState s)
        {
            uint bits = 0;
            for (var i = 1; i <= 32; i++)
                if (Pid(pidBase + i, s) != null)
                    bits |= 1u << (32 - i);
            return new[] { (int)(bits >> 24), (int)(bits >> 16) & 0xFF, (int)(bits >> 8) & 0xFF, (int)bits & 0xFF };
        }

        private static int[] Byte(double v) => new[] { (int)Math.Clamp(Math.Round(v), 0, 255) };

        private static int[] Word(double v)
        {
            var w = (int)Math.Clamp(Math.Round(v), 0, 65535);
            return new[] { w >> 8, w & 0xFF };
        }
    }
}
