// Stand-in for the OBD-II car adapter the app pairs with over Bluetooth (a device; see README "ObdAdapter").
// A TCP server on 127.0.0.1: an ELM327 on one port and the smart adapter on another, both answering from
// one simulated Vehicle. The Android stand-in's paired devices point at these ports (ANDROID_BONDED_DEVICES).
//   dotnet run --project stubs/ObdAdapter -- --elm 35000 --sa 35001 [--dtc P0133,C0300] [--fuel gasoline|diesel]
//       [--start LAT,LON] [--tag LABEL] [--live]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ObdAdapter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var car = new Vehicle();
            int elmPort = 0, saPort = 0;
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : "";
                switch (args[i])
                {
                    case "--elm": elmPort = int.Parse(value); i++; break;
                    case "--sa": saPort = int.Parse(value); i++; break;
                    case "--fuel": car.Diesel = value == "diesel"; i++; break;
                    case "--tag": Elm327.Identifier = SmartAdapter.VehicleTag = value; i++; break;
                    case "--live": SmartAdapter.LiveMode = true; break;
                    case "--dtc":
                        car.Dtcs = value.ToUpperInvariant().Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
                        if (car.Dtcs.Any(c => !Regex.IsMatch(c, "^[PCBU][0-3][0-9A-F]{3}$")))
                            return Usage("bad trouble code in " + value);
                        i++;
                        break;
                    case "--start":
                        var ll = value.Split(',');
                        car.StartLat = double.Parse(ll[0], CultureInfo.InvariantCulture);
                        car.StartLon = double.Parse(ll[1], CultureInfo.InvariantCulture);
                        i++;
                        break;
                    default: return Usage("unknown argument " + args[i]);
                }
            }
            if (elmPort == 0 && saPort == 0)
                return Usage("no port given");

            if (elmPort != 0)
                Listen(elmPort, "elm", name => new Elm327(car, name).Handle);
            if (saPort != 0)
            {
                Listen(saPort, "sa", name => new SmartAdapter(car, name).Handle);
                new Thread(() => { while (true) { SmartAdapter.Record(car); Thread.Sleep(1000); } }) { IsBackground = true }.Start();
            }
            Console.WriteLine($"ObdAdapter ready: elm {elmPort}, sa {saPort}, fuel {(car.Diesel ? "diesel" : "gasoline")}, " +
                $"dtc {string.Join(",", car.Dtcs)}, start {car.StartLat.ToString(CultureInfo.InvariantCulture)},{car.StartLon.ToString(CultureInfo.InvariantCulture)}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static int Usage(string error)
        {
            Console.Error.WriteLine(error + "\nusage: ObdAdapter --elm PORT --sa PORT [--dtc P0133,C0300] " +
                "[--fuel gasoline|diesel] [--start LAT,LON] [--tag LABEL] [--live]");
            return 2;
        }

        /// <summary>Accepts connections one after another (the app reconnects); each gets its own handler.
        /// A command ends with CR; the LF the app sends after it is ignored, as an ELM327 ignores it.</summary>
        private static void Listen(int port, string kind, Func<string, Func<string, string>> newHandler)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var count = 0;
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    var name = $"{kind}#{Interlocked.Increment(ref count)}";
                    new Thread(() => Serve(client, name, newHandler(name))) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client, string name, Func<string, string> handle)
        {
            Console.WriteLine($"[{name}] connected from {client.Client.RemoteEndPoint}");
            var command = new StringBuilder();
            try
            {
                using var stream = client.GetStream();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == '\n')
                        continue;
                    if (b != '\r')
                    {
                        command.Append((char)b);
                        continue;
                    }
                    var text = command.ToString().Trim();
                    command.Clear();
                    // An empty command gets no reply here, whereas an ELM327 answers a bare
                    // carriage return by repeating the last command.
                    if (text.Length > 0)
                        stream.Write(Encoding.Latin1.GetBytes(handle(text)));
                }
            }
            catch (IOException)
            {
            }
            client.Dispose();
            Console.WriteLine($"[{name}] closed");
        }
    }
}
