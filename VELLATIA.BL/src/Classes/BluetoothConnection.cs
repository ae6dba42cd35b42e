/*
 * Wraps the OBD adapter from IOBDAdapterManager to filter paired Bluetooth devices, open a
 * connection with retries, send commands and read the replies. Each member calls GetInstance()
 * again rather than keeping the adapter, so the connection state lives in that instance. A typical
 * exchange is Send followed by Read or Read2. Those reads collect characters or chunks until they
 * hit the end-of-message sign, a timeout, or a length taken from the reply itself. CloseConnection
 * drains pending input through ReadForFlush before closing the adapter, and a successful connect
 * records the device in a static field shared by all instances.
 */
namespace VELLATIA.BL.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VELLATIA.BL.Interfaces;
    using VELLATIA.BL.Static;
    using static VELLATIA.BL.Static.StaticClasses;
    using VELLATIA.BL.Static.Extensions;
    using VELLATIA.Models;
    using static VELLATIA.BL.Static.Resources;

    public class BluetoothConnection : IBluetoothConnection
    {
        /// <summary>
        /// Mirrors the adapter's own flag, and Read and ReadForFlush keep reading only while it is
        /// true, so clearing it (as the timeout handlers below do) ends their loops.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _obdAdapter.GetInstance().IsConnected;
            }
        }
        /// <summary>
        /// Static, so it holds the device from the last successful connect made through any
        /// instance; failed connects leave it unchanged.
        /// </summary>
        public static BluetoothDeviceInfo RecentlyConnectedDevice;
        /// <summary>
        /// Keeps the "device not allowed" message to at most one showing per instance, across both
        /// connect methods and all their calls.
        /// </summary>
        private bool _didShowBluetoothUnauthorizedMessage = false;

        private readonly IOBDAdapterManager _obdAdapter;

        public BluetoothConnection(IOBDAdapterManager obdAdapter)
        {
            _obdAdapter = obdAdapter;
        }

        public async Task<List<BluetoothDeviceInfo>> GetPairedOBDDevicesListAsync(List<BluetoothDeviceInfo> allDevices)
        {
            // Works on a copy, so the caller's list is left as it was.
            var new_list = new List<BluetoothDeviceInfo>(allDevices);

            // Each stored name is matched as a substring of the lowercased display name, e.g. a
            // stored "obd" keeps a device shown as "OBDII Scanner".
            var deviceNames = Settings.Read<List<string>>(SettingsKeys.OBDDevicesNames);

            for (int x = 0; x < new_list.Count; x++)
            {
                var device = new_list[x];
                var devicename = device.DisplayName.ToLower();

                if (deviceNames.Find(p => devicename.Contains(p)) == null)
                {
                    // A device that matches no stored name is still kept when its display name
                    // equals the smart adapter name exactly, a case-sensitive whole-name test
                    // unlike the substring match above.
                    Logger.Append($"device '{devicename}' NOT in obd2 device names list", LogLevel.Any);
                    //check if its ecu smart card reader
                    if (device.DisplayName == OBDConsts.EcuSmartAdapterDisplayName)
                    {
                        Logger.Append($"but is SmartAdapter", LogLevel.Any);
                    }
                    else
                    {
                        new_list.Remove(device);
                        // Stepping x back after a removal makes the next pass look at the element
                        // that slid into this index, so no device is skipped.
                        x--;
                    }
                }
                else
                {
                    Logger.Append($"device '{devicename}' found in obd2 device names list", LogLevel.Any);
                }
            }

            return new_list;
        }

        public async Task<bool> InitalizeConnectionAsync(BluetoothDeviceInfo device, int timeoutMs, int tries)
        {
            bool result = false;
            int tryCounter = 0;
            while (!result)
            {
                // The test uses the count before the increment, so tries = 3 runs attempts 1 to 3
                // and the fourth check returns false; tries of 0 or less returns false without any
                // attempt.
                if(tryCounter++ >= tries)
                {
                    // Only after all tries fail is the adapter asked whether it saw an
                    // unauthorized exception, and the message is shown only if this instance has
                    // not shown it yet.
                    if (_obdAdapter.GetInstance().HadUnauthorizedException && !_didShowBluetoothUnauthorizedMessage)
                    {
                        _didShowBluetoothUnauthorizedMessage = true;
                        await MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedContent, LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedCaption);
                    }
                    return false;
                }

                Logger.Append(($"tryout {tryCounter} of {tries}"), LogLevel.Any);

                try
                {
                    // The wait per attempt depends on the platform: iPhone passes 2500 ms and
                    // Android 5000 ms to the adapter, while other platforms pass 0 and bound the
                    // whole call with TimeoutAfter(5000).
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    {
                        result = await _obdAdapter.GetInstance().InitalizeConnectionAsync(device, 2500);
                    }
                    else if(GlobalVariables.CurrentPlatform == MobilePlatform.Android)
                    {
                        result = await _obdAdapter.GetInstance().InitalizeConnectionAsync(device, 5000);
                    }
                    else
                    {
                        result = await _obdAdapter.GetInstance().InitalizeConnectionAsync(device, 0).TimeoutAfter(5000);
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout does not end the loop: the adapter is marked disconnected and the
                    // next try follows after the one-second pause. Other exceptions are not caught
                    // here and reach the caller.
                    Logger.Append(LogLevel.OBD, "[OBDBluetoothConnection:InitalizeConnectionAsync] connecting timed out");
                    _obdAdapter.GetInstance().IsConnected = false;
                }

                //make small pause between tries
                await Task.Delay(1000);
            }

            // Reached only after a successful attempt, yet the adapter's unauthorized flag may
            // still be set from an earlier failed try, so the message can appear even when the
            // connect succeeds.
            if (_obdAdapter.GetInstance().HadUnauthorizedException && !_didShowBluetoothUnauthorizedMessage)
            {
                _didShowBluetoothUnauthorizedMessage = true;
                await MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedContent, LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedCaption);
            }

            RecentlyConnectedDevice = device;
            return true;
        }

        /// <summary>
        /// Blocking twin of InitalizeConnectionAsync with the same try counting. Each attempt runs
        /// the adapter's async connect through RunSync(5000), there is no pause between tries, and
        /// MessageBox.Show is not awaited, so the method returns without waiting for the message to
        /// be closed.
        /// </summary>
        public bool InitalizeConnection(BluetoothDeviceInfo device, int timeoutMs, int tries)
        {
            bool result = false;
            int tryCounter = 0;
            while (!result)
            {
                if (tryCounter++ >= tries)
                {
                    if (_obdAdapter.GetInstance().HadUnauthorizedException && !_didShowBluetoothUnauthorizedMessage)
                    {
                        _didShowBluetoothUnauthorizedMessage = true;
                        MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedContent, LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedCaption);
                    }
                    return false;
                }

                Logger.Append(($"tryout {tryCounter} of {tries}"), LogLevel.Any);

                try
                {
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    {
                        // iPhone passes 2500 ms to the adapter and every other platform passes 0;
                        // on all platforms RunSync(5000) caps the wait.
                        result = _obdAdapter.GetInstance().InitalizeConnectionAsync(device, 2500).RunSync(5000);
                    }
                    else
                    {
                        result = _obdAdapter.GetInstance().InitalizeConnectionAsync(device, 0).RunSync(5000);
                    }
                }
                catch (TimeoutException)
                {
                    Logger.Append(LogLevel.OBD, "[OBDBluetoothConnection:InitalizeConnectionAsync] connecting timed out");
                    // As in the async method, a timeout marks the adapter disconnected and the
                    // loop retries.
                    _obdAdapter.GetInstance().IsConnected = false;
                }
            }

            if (_obdAdapter.GetInstance().HadUnauthorizedException && !_didShowBluetoothUnauthorizedMessage)
            {
                _didShowBluetoothUnauthorizedMessage = true;
                MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedContent, LocalizedResources.Resources.AppResources.MessageBoxBluetoothDeviceNotAllowedCaption);
            }

            RecentlyConnectedDevice = device;
            return true;
        }

        public void CloseConnection()
        {
            Logger.Append(LogLevel.OBD, "[OBDBluetoothConnection:CloseConnection] started");

            // Without an adapter instance there is nothing to drain or close.
            if (_obdAdapter.GetInstance() == null)
            {
                Logger.Append(LogLevel.OBD, "[OBDBluetoothConnection:CloseConnection] will not close connection due to null bluetooth instance");
                return;
            }

            try
            {
                // Seeded with non-blank text so the drain loop runs at least once; the first real
                // read replaces it.
                BluetoothResult result = new BluetoothResult("ill read", false);
                int attempts = 0;

                // Drains until a read returns blank text, meaning nothing was pending, or until 15
                // reads have run. Each read waits up to 500 ms per character.
                while (!string.IsNullOrWhiteSpace(result.StringResult))
                {
                    if (++attempts > 15)
                    {
                        Logger.Append(LogLevel.OBD, "[OBDBluetoothConnection:CloseConnection] exceeded limit of 15 flush attempts");
                        break;
                    }
                    Logger.Append(LogLevel.OBD, "[OBDBluetoothConnection:CloseConnection] will flush");
                    result = ReadForFlush(500);
                    Logger.Append(LogLevel.OBD, $"[OBDBluetoothConnection:CloseConnection] consumed:{result.StringResult}, l:{result.StringResult.Length}, timed out: {result.TimedOut}");
                }
                Logger.Append("[OBDBluetoothConnection:CloseConnection] flush completed, closing", LogLevel.Any);
                // The adapter is closed after draining, whether the loop ended on blank text or on
                // the attempt limit.
                _obdAdapter.GetInstance().CloseConnection();
            }
            catch (Exception ex)
            {
                // Any exception from draining or closing is logged here and not rethrown, so
                // callers of CloseConnection never see it.
                Logger.Append(LogLevel.OBD, "[OBDBluetoochConnection:CloseConnection] caught while flushing ", ex);
            }
        }

        public bool Send(BluetoothRequest request, int timeoutMs)
        {
            Logger.Append(LogLevel.OBD, "[obd_transmission:sent] " + request.Message);

            // Appends CR LF to every command; the result is the adapter's own success flag.
            return _obdAdapter.GetInstance().SendString(request.Message + "\r\n", timeoutMs);
        }

        public BluetoothResult Read2(int timeoutMs, bool hasExpectedLength = false)
        {
            // Reads one chunk up to and including the adapter's '>' prompt.
            var result = _obdAdapter.GetInstance().ReadUntil(timeoutMs, '>');

            Logger.Append(LogLevel.OBD, "[obd_transmission:recieved] " + result.StringResult + " t: " + result.TimedOut);

            if (hasExpectedLength)
            {
                // The target length comes from the first chunk (see GetMessageLength). Later
                // chunks are appended until the text reaches that length.
                int expectedLength = GetMessageLength(result.StringResult);

                // Zero means the second field was not a decimal number, so the first chunk is
                // returned as it is.
                if (expectedLength != 0)
                {
                    var received = result.StringResult;
                    
                    while (received.Length < expectedLength)
                    {
                        result = _obdAdapter.GetInstance().ReadUntil(timeoutMs, '>');

                        if(result.TimedOut)
                        {
                            // A timeout on a later chunk returns all text gathered so far, still
                            // flagged as timed out.
                            result.StringResult = received + result.StringResult;
                            return result;
                        }

                        received += result.StringResult;
                    }

                    result.StringResult = received;
                }
            }
            return result;
        }

        public BluetoothResult Read(int timeoutMs, bool hasExpectedLength = false, BluetoothRequest forRequest = null)
        {
            string sResult = "";

            int number_counter = 0;
            int expected_length = 0;

            int i = 0;

            try
            {
                // Reads one character per pass. The loop ends only by a return or by disconnect,
                // and a disconnect is reported as timed out.
                while (IsConnected)
                {
                    BluetoothResult result = new BluetoothResult("", false);
                    result = _obdAdapter.GetInstance().ReadChar(timeoutMs);

                    // Once an expected total i is set and reached, the reply is closed with a '>'
                    // and returned. The character read in this pass is not appended.
                    if (hasExpectedLength && i != 0 && sResult.Length >= i)
                    {
                        sResult += ">";

                        Logger.Append(LogLevel.OBD, "[obd_transmission:recieved]"+ sResult + "   :l " + sResult.Length + "   :>");
                        return new BluetoothResult(sResult, false) { ExpectedLength = expected_length };
                    }

                    if (result.TimedOut)
                    {
                        Logger.Append(LogLevel.OBD, "[obd_transmission:recieved]" + sResult + "   :l " + sResult.Length + "   :t");
                        
                        // On timeout, a reply exactly one character short of the request's
                        // ResponseCharLength counts as complete and not timed out. A
                        // ResponseCharLength of 0 turns this off.
                        if(forRequest != null && forRequest.ResponseCharLength != 0 && (forRequest.ResponseCharLength - 1 == sResult.Length))
                        {
                            return new BluetoothResult(sResult, false);
                        }
                        return new BluetoothResult(sResult, true);
                    }
                    else if (result.Empty)
                    {
                        Logger.Append(LogLevel.OBD, "[obd_transmission:recieved]" + sResult + "   :e");
                        return new BluetoothResult(sResult, false);
                    }
                    else if (result.StringResult == Configuration.OBD2EndOfMessageSign)
                    {
                        // While an expected length is set and not yet reached, the end sign is
                        // treated as data and appended below. Otherwise it ends the reply.
                        bool applyExceptedLength = hasExpectedLength;

                        if (applyExceptedLength)
                        {
                            if (i == 0 || sResult.Length >= i)
                            {
                                applyExceptedLength = false;
                            }
                        }

                        if (!applyExceptedLength)
                        {
                            sResult += result.StringResult;

                            Logger.Append(LogLevel.OBD, "[obd_transmission:recieved]" + sResult + "   :l " + sResult.Length + "   :>");
                            return new BluetoothResult(sResult, false) { ExpectedLength = expected_length };
                        }
                    }

                    sResult += result.StringResult;

                    // While i is still 0, spaces are counted, and at the second space the second
                    // field is read as a decimal length. E.g. "10 16 " gives expected_length 16
                    // and i = 16 + 6 = 22, so reading stops once sResult holds 22 characters. A
                    // field such as "0C" makes Convert throw, and the text so far is returned with
                    // the third constructor flag set.
                    if (hasExpectedLength && i == 0 && result.StringResult[0] == ' ')
                    {
                        number_counter++;
                        if (number_counter == 2)
                        {
                            try
                            {
                                expected_length = Convert.ToInt32(sResult.Split(' ')[1]);
                                i = expected_length + sResult.Length;
                            }
                            catch
                            {
                                return new BluetoothResult(sResult, false, true);
                            }
                        }
                    }
                }

                Logger.Append(LogLevel.OBD, "[obd_transmission:recieved]" + sResult + " after disconnect.");
                return new BluetoothResult(sResult, true);
            }
            catch (Exception ex)
            {
                // Any exception ends the read; it is logged and the partial text is returned as
                // timed out.
                Logger.Append(LogLevel.OBD, "[obd_transmission:recieved]" + sResult + " after exception.");
                Logger.Append(LogLevel.OBD, "[OBDBluetoochConnection:Read] caught: ", ex);
                return new BluetoothResult(sResult, true);
            }
        }

        /// <summary>
        /// Reads character by character like Read, but with no expected length, so expected_length
        /// stays 0. CloseConnection uses it to consume whatever the adapter still holds.
        /// </summary>
        public BluetoothResult ReadForFlush(int timeoutMs)
        {
            string sResult = "";

            int expected_length = 0;

            try
            {
                while (IsConnected)
                {
                    BluetoothResult result = new BluetoothResult("", false);
                    result = _obdAdapter.GetInstance().ReadChar(timeoutMs);

                    if (result.TimedOut)
                    {
                        Logger.Append(LogLevel.OBD, "[obd_transmission:ReadForFlush:recieved]" + sResult + "   :l " + sResult.Length + "   :t");
                        return new BluetoothResult(sResult, true);
                    }
                    else if (result.Empty)
                    {
                        Logger.Append(LogLevel.OBD, "[obd_transmission:ReadForFlush:recieved]" + sResult + "   :e");
                        return new BluetoothResult(sResult, false);
                    }
                    else if (result.StringResult == Configuration.OBD2EndOfMessageSign)
                    {
                        sResult += result.StringResult;

                        Logger.Append(LogLevel.OBD, "[obd_transmission:ReadForFlush:recieved]" + sResult + "   :l " + sResult.Length + "   :>");
                        return new BluetoothResult(sResult, false) { ExpectedLength = expected_length };
                    }
                    else if (result.StringResult[0] == 0)
                    {
                        // A NUL character ends the read without being appended and is reported as
                        // timed out.
                        Logger.Append(LogLevel.OBD, "[obd_transmission:ReadForFlush:recieved] nul :l " + sResult.Length + "   :>");
                        return new BluetoothResult(sResult, true);
                    }

                    sResult += result.StringResult;
                }

                Logger.Append(LogLevel.OBD, "[obd_transmission:ReadForFlush:recieved]" + sResult + " after disconnect.");
                return new BluetoothResult(sResult, true);
            }
            catch (Exception ex)
            {
                // As in Read, an exception is logged and the partial text is returned as timed
                // out.
                Logger.Append(LogLevel.OBD, "[obd_transmission:ReadForFlush:recieved]" + sResult + " after exception.");
                Logger.Append(LogLevel.OBD, "[OBDBluetoochConnection:ReadForFlush] caught: ", ex);
                return new BluetoothResult(sResult, true);
            }
        }

        public bool Checkout()
        {
            // Checks the adapter with a fixed 500 ms wait.
            return _obdAdapter.GetInstance().Checkout(500);
        }

        public async Task<bool> IsBluetoothOn()
        {
            return _obdAdapter.GetInstance().IsBluetoothOn;
        }

        /// <summary>
        /// calculate the length of '41 0C 08 9E' received
        /// </summary>
        /// <param name="data">41 0C 08 9E</param>
        private int GetMessageLength(string data)
        {
            // Expected total = first field's length + second field as a decimal + 2. E.g. "10 16
            // ..." gives 2 + 16 + 2 = 20. Text with a single field, or a second field that is not
            // decimal such as "41 0C 08 9E", gives 0.
            int len = 0;
            var sp = data.Split(' ');
            if (sp.Length > 1 && int.TryParse(sp[1], out len))
            {
                return sp[0].Length + len + 2; // i dont get the added 2 but it will work, not the answer i expected though
            }
            return 0;
        }
    }
}
