/*
 * Captures the device log when the object is constructed. It runs logcat with -d, which dumps the
 * existing log with timestamps and exits. It reads the output in chunks of up to 10000 characters
 * and keeps only the last 10000 characters in LogcatMessage. On an IOException the text collected
 * so far remains, or null if the process never started.
 */
using Android.OS;
using Java.IO;
using Java.Lang;

namespace VELLATIA.Adapters.Android
{
    public class LogCatLogger
    {
        public LogCatLogger()
        {
            try
            {
                //Starting with Jellybean, MyApp is no longer visible in the system's log and we need only the Dalvi VM and System.err
                string cmd = (int)Build.VERSION.SdkInt <= 15 ? "logcat -d -v time MyApp:v dalvikvm:v System.err:v *:s" : "logcat -d -v time";
                cmd = "logcat -d -v time";
                Process process = Runtime.GetRuntime().Exec(cmd);
                InputStreamReader reader = new InputStreamReader(process.InputStream);
                LogcatMessage = new string(new char[0]);
                char[] buf = new char[10000];
                int read;

                while ((read = reader.Read(buf, 0, buf.Length)) != -1)
                {
                    string gettedText = new string(buf, 0, read);
                    LogcatMessage = LogcatMessage + gettedText;
                    // Example: 9000 kept characters plus a 3000-character chunk make 12000, which
                    // are cut to the last 10000.
                    if (LogcatMessage.Length >= 10000)
                    {
                        LogcatMessage = LogcatMessage.Substring(LogcatMessage.Length - 10000);
                    }
                }
                reader.Close();
            }
            catch (IOException ex)
            { }
        }
        public string LogcatMessage { get; set; }
    }
}
