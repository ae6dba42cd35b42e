using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace VELLATIA.Tests
{
    /// <summary>
    /// A stand-in started as its own process on 127.0.0.1 (ApiServer, azurite, ObdAdapter). Its console
    /// lines are kept (the ApiServer prints one per request); Dispose kills the process tree.
    /// </summary>
    public sealed class StandInProcess : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        private StandInProcess(Process process)
        {
            _process = process;
        }

        /// <summary>The lines printed so far.</summary>
        public string[] Lines
        {
            get { lock (_lines) return _lines.ToArray(); }
        }

        /// <summary>Starts the program and waits until it prints a line containing readyText.</summary>
        public static StandInProcess Start(string fileName, string arguments, string readyText, string workingDirectory = null)
        {
            var info = new ProcessStartInfo(fileName, arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = workingDirectory ?? StandIns.RepositoryRoot,
            };
            var standIn = new StandInProcess(new Process { StartInfo = info });
            DataReceivedEventHandler keep = (s, e) =>
            {
                if (e.Data == null) return;
                lock (standIn._lines) { standIn._lines.Add(e.Data); Monitor.PulseAll(standIn._lines); }
            };
            standIn._process.OutputDataReceived += keep;
            standIn._process.ErrorDataReceived += keep;
            standIn._process.Start();
            standIn._process.BeginOutputReadLine();
            standIn._process.BeginErrorReadLine();
            standIn.WaitForLine(readyText, TimeSpan.FromSeconds(60));
            return standIn;
        }

        /// <summary>Waits for a line containing text; throws with the output when none comes in time.</summary>
        public string WaitForLine(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            bool exited = false;
            lock (_lines)
            {
                while (true)
                {
                    var line = _lines.FirstOrDefault(l => l.Contains(text));
                    if (line != null) return line;
                    if (exited || DateTime.UtcNow >= end)
                        throw new TimeoutException(Path.GetFileName(_process.StartInfo.FileName) + " " + _process.StartInfo.Arguments +
                                                   ": no line with '" + text + "'. Output:\n" + string.Join("\n", _lines));
                    // After an exit, one more wait lets its last lines arrive.
                    exited = _process.HasExited;
                    Monitor.Wait(_lines, 200);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill(true);
                    _process.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
        }
    }

    /// <summary>Starts the project's stand-ins, each on a free port of 127.0.0.1.</summary>
    public static class StandIns
    {
        public static readonly string RepositoryRoot = FindRoot();

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "VELLATIA.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs stubs/NAME's built program (the configuration the tests were built with; the test
        /// project references it so that it is built) and waits for readyText.
        /// </summary>
        public static StandInProcess Stub(string name, string arguments, string readyText)
        {
            var configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
            var dll = Path.Combine(RepositoryRoot, "stubs", name, "bin", configuration, "net10.0", name + ".dll");
            return StandInProcess.Start("dotnet", "\"" + dll + "\" " + arguments, readyText);
        }

        /// <summary>The ObdAdapter: an ELM327 and a smart adapter on the given ports; extra arguments such as --dtc.</summary>
        public static StandInProcess ObdAdapter(int elmPort, int saPort, string arguments = "")
        {
            return Stub("ObdAdapter", "--elm " + elmPort + " --sa " + saPort + " " + arguments, "ObdAdapter ready");
        }

        /// <summary>azurite's blob service (stubs/azurite, installed by npm ci) keeping its blobs in folder.</summary>
        public static StandInProcess Azurite(int port, string folder)
        {
            var main = Path.Combine(RepositoryRoot, "stubs", "azurite", "node_modules", "azurite", "dist", "src", "blob", "main.js");
            return StandInProcess.Start("node", "\"" + main + "\" --blobHost 127.0.0.1 --blobPort " + port +
                                                " --skipApiVersionCheck --location \"" + folder + "\"", "successfully listens");
        }

        /// <summary>The ApiServer, with its blob storage at azurite's port; extra arguments such as --user.</summary>
        public static StandInProcess ApiServer(int port, int blobPort, string arguments = "")
        {
            return Stub("ApiServer", "--urls http://127.0.0.1:" + port + " --blob-port " + blobPort + " " + arguments, "ApiServer listening");
        }
    }

    /// <summary>
    /// Blob storage and the API on free ports, with one seeded account; the app's API address
    /// (VELLATIA_API_URL) is this ApiServer's. Stopped on Dispose.
    /// </summary>
    public sealed class Backend : IDisposable
    {
        public const string Email = "driver@example.com";
        public const string Password = "secret-1";

        public readonly string BlobFolder = Path.Combine(Path.GetTempPath(), "vellatia-blobs-" + Guid.NewGuid().ToString("N"));
        public readonly StandInProcess Azurite;
        public StandInProcess Api { get; private set; }
        public readonly string ApiUrl;
        private readonly int _apiPort, _blobPort;
        private readonly string _apiArguments;

        public Backend()
        {
            int blobPort = _blobPort = StandIns.FreePort();
            Directory.CreateDirectory(BlobFolder);
            Azurite = StandIns.Azurite(blobPort, BlobFolder);
            int apiPort = _apiPort = StandIns.FreePort();
            ApiUrl = "http://127.0.0.1:" + apiPort + "/";
            _apiArguments = "--user " + Email + ":" + Password + " --data \"" + BlobFolder + "-api.json\"";
            try
            {
                StartApi();
            }
            catch
            {
                Azurite.Dispose();
                throw;
            }
            Environment.SetEnvironmentVariable("VELLATIA_API_URL", ApiUrl);
        }

        /// <summary>Stops the ApiServer, as when the backend is down; its state stays in its data file.</summary>
        public void StopApi() => Api.Dispose();

        /// <summary>Starts the ApiServer (again) on its port, from its data file.</summary>
        public void StartApi() => Api = StandIns.ApiServer(_apiPort, _blobPort, _apiArguments);

        public void Dispose()
        {
            Api.Dispose();
            Azurite.Dispose();
            try { Directory.Delete(BlobFolder, true); File.Delete(BlobFolder + "-api.json"); } catch (IOException) { }
        }
    }
}
