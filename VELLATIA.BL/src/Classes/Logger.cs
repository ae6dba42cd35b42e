/*
 * Writes timestamped log entries to a local file and uploads that file, compressed, to blob
 * storage. Each Append overload builds a line that starts with "|" and the local time. While an
 * upload holds _appendLock, that line is buffered in _messageCache; otherwise it goes to
 * WriteToLogFile, which also records it in History. Synchronize takes the lock, zips and sends the
 * file, and stores the result in _startOver, so the next write passes false instead of true to
 * AppendToFile. It then writes fresh environment info. Text from a failed write stays cached and
 * is put in front of the next write.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
namespace VELLATIA.BL.Services
{
    public class Logger : ILogger
    {
        /// <summary>
        /// Every text given to WriteToLogFile is added here, even when the file write fails. Within
        /// this class the list only grows, and messages buffered during an upload are not added.
        /// </summary>
        public List<string> History { get; set; }

        /// <summary>
        /// Fixed connection string used by both uploads, Synchronize and SendConnectionTimeTooLong.
        /// </summary>
        public string LogBlobConnectionString
        {
            get
            {
                return "DefaultEndpointsProtocol=https;AccountName=<storage-account-name>;AccountKey=<storage-account-key>;";
            }
        }

        private string _logFileName = "log.txt";
        /// <summary>
        /// Set from the upload result in Synchronize. The next successful write clears it.
        /// </summary>
        private bool _startOver = false;
        /// <summary>
        /// True while Synchronize reads and uploads the file; Append calls then buffer into
        /// _messageCache instead of writing.
        /// </summary>
        private volatile bool _appendLock = false;
        /// <summary>
        /// Text not yet written, either buffered during an upload or left over from a failed write.
        /// It is put in front of the next write and cleared only when that write succeeds.
        /// </summary>
        private string _messageCache = "";
        private readonly IIsolatedStorageFilestreamAdapter _filestreamAdapter;
        private readonly IBlobAdapter _blobAdapter;
        private readonly IDeviceDataProvider _deviceData;
        private readonly IZipper _zipper;
        private List<LogLevel> _enabledLevels = new List<LogLevel>()
        {
            LogLevel.Any,
            LogLevel.OBD,
            LogLevel.Data,
            LogLevel.Exception,
            LogLevel.Navigation,
            LogLevel.EnviornmentInfo,
            LogLevel.WrongBehavior
        };

        public Logger(IIsolatedStorageFilestreamAdapter filestreamAdapter,
            IDeviceDataProvider deviceData, IZipper zipper,
            IBlobAdapter blobAdapter)
        {
            _blobAdapter = blobAdapter;
            _filestreamAdapter = filestreamAdapter;
            _deviceData = deviceData;
            _zipper = zipper;
            History = new List<string>();
        }

        /// <summary>
        /// All four overloads follow this pattern. While the lock is held the level is dropped, so
        /// a buffered WrongBehavior message gets no tag and never reaches History.
        /// </summary>
        public void Append(LogLevel level, string text)
        {
            string message = "|" + DateTime.Now + " " + text  + "\r\n";

            if (_appendLock)
            {
                _messageCache = _messageCache + message;
                return;
            }

            WriteToLogFile(message, level);
        }

        public void Append(string text, LogLevel level = LogLevel.Any)
        {
            string message = "|" + DateTime.Now + " "  + text  + "\r\n";

            if (_appendLock)
            {
                _messageCache = _messageCache + message;
                return;
            }

            WriteToLogFile(message, level);
        }

        public void Append(string text, Exception e)
        {
            // The exception details come after the text's line break, so they sit on the lines
            // below the entry.
            string message = "|" + DateTime.Now + " " + text + "\r\n" + GetExceptionString(e);

            if (_appendLock)
            {
                _messageCache = _messageCache + message;
                return;
            }

            WriteToLogFile(message, LogLevel.Exception);
        }

        public void Append(LogLevel level, string text, Exception e)
        {
            string message = "|" + DateTime.Now + " " + text + "\r\n" + GetExceptionString(e);

            if (_appendLock)
            {
                _messageCache = _messageCache + message;
                return;
            }

            WriteToLogFile(message, level);
        }

        public async Task<bool> Synchronize()
        {
            // Raised before the file is read, so Append calls made during the await do not write
            // to the file being uploaded.
            _appendLock = true;
            bool sent;
            try
            {

            // Incremented before it is read, so every attempt gets a new index even if the upload
            // fails; a stored index of 4 makes this name end in _5_ followed by the platform.
            Static.StaticClasses.Settings.Increment<int>(SettingsKeys.LogIndex);

            var targetFileName = DateTime.Now.ToString("yyyy-MM-dd") + "_" +
                Static.StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) +
                "_" + Static.StaticClasses.Settings.Read<int>(SettingsKeys.LogIndex) +
                "_" + GlobalVariables.CurrentPlatform;

            var stream = _filestreamAdapter.GetReadFileStream(_logFileName);

            var compressedStream = _zipper.Compress(stream,
                targetFileName + ".txt");
            
            // A true result makes the next write pass false to AppendToFile; a false result keeps
            // later writes passing true.
            sent = _startOver = await _blobAdapter.SendFile(compressedStream,
                targetFileName + ".zip", "mobilelogs", LogBlobConnectionString);

            stream.Dispose();
            }
            finally
            {
                // Releases the lock even if compressing or sending throws; the exception still
                // propagates, so the environment info below is not written.
                _appendLock = false;
            }

            _appendLock = false;

            // This is the first write after the upload, so it also flushes any messages cached
            // during the upload.
            WriteToLogFile(("AppVersion: " + 
                SimpleIoc.Default.GetInstance<IDeviceDataProvider>().GetApplicationVersion()),
                LogLevel.EnviornmentInfo);

            WriteToLogFile(GetInstanceInfoBatch(), LogLevel.EnviornmentInfo);

            WriteToLogFile(_deviceData.GetDeviceDataBatch(), LogLevel.EnviornmentInfo);

            WriteToLogFile(_deviceData.GetMemoryUsageDataBatch(),
                LogLevel.EnviornmentInfo);

            return sent;
        }

        public async Task<bool> SendConnectionTimeTooLong(TimeSpan time)
        {
            string text = "Connection on " + DateTime.Now + " took " + time;

            // The name holds only the date and the personal code, so reports made on the same day
            // share one blob name.
            var targetFileName = DateTime.Now.ToString("yyyy-MM-dd") + "_" +
                Static.StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) +
                ".txt";

            // Sent to the mobile-ac container rather than mobilelogs; the local log file and its
            // cache are left untouched.
            bool res = await _blobAdapter.SendFile(GenerateStreamFromString(text), targetFileName,
                "mobile-ac", LogBlobConnectionString);
            
            return res;
        }
        private Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            // The writer is flushed but not disposed, since disposing a StreamWriter closes the
            // MemoryStream it wraps; Position is reset so readers start at the first byte.
            System.IO.TextWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Recurses through InnerException and adds an "inner:" block for each level. A null
        /// exception gives an empty string, so the Append overloads accept null.
        /// </summary>
        private string GetExceptionString(Exception e)
        {
            if (e == null)
                return "";

            string txt = "";
            txt += " type: " + e.GetType() + "\r\n";
            txt += " err: " + e.Message + "\r\n";

            if (e.StackTrace != null)
                txt += " stackTrace: " + e.StackTrace + "\r\n";

            if (e.InnerException != null)
                txt += "\r\ninner: " + GetExceptionString(e.InnerException);

            return txt;
        }

        private string GetInstanceInfoBatch()
        {
            // No line break follows this heading, so the platform entry shares its line.
            string text = "\r\nInstance info:";

            text += "platform: " + GlobalVariables.CurrentPlatform + "\r\n";

            text += "app model: " +
                ApplicationConfiguration.ApplicationModel + "\r\n";

            text += "instance: " +
                ApplicationConfiguration.CurrentInstance + "\r\n";

            text += "stats model: " +
                ApplicationConfiguration.DriverStatsModel + "\r\n";


            text += "user: " + Static.StaticClasses.Settings
                .Read<string>(SettingsKeys.PersonalCode) + "\r\n";

            text += "email: " + Static.StaticClasses.Settings
                .Read<string>(SettingsKeys.UserEmail) + "\r\n";

            return text;
        }

        private void WriteToLogFile(string text, LogLevel level)
        {
            // The tag is added before History and the file see the text, so both hold the tagged
            // version.
            if (level == LogLevel.WrongBehavior)
            {
                text = text + " " + Configuration.LogWrongBehaviorTag;
            }

            History.Add(text);

            try
            {
                // Cached text goes first, so buffered and earlier failed entries stay ahead of
                // this one.
                string txt = _messageCache + text;

                if (_startOver)
                {
                    _filestreamAdapter.AppendToFile(txt, _logFileName, false);
                    // Cleared only after the write succeeded; if AppendToFile throws, the flag
                    // stays set for the next attempt.
                    _startOver = false;
                }
                else
                {
                    _filestreamAdapter.AppendToFile(txt, _logFileName, true);
                }
                _messageCache = "";
            }
            catch (Exception)
            {
                // On failure the text is kept and retried with the next write, while History
                // already holds it.
                _messageCache = _messageCache + text;
            }
        }
    }
}
