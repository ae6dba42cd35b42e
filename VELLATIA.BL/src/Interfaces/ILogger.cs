/*
 * Declares a log with a settable History list and four Append overloads combining text, level and
 * exception. Synchronize and the connection-time report are async with bool results.
 */
using VELLATIA.BL.Classes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface ILogger
    {
        List<string> History { get; set; }

        string LogBlobConnectionString { get; }

        /// <summary>
        /// level defaults to LogLevel.Any, so Append(text) needs no level.
        /// </summary>
        void Append(string text, LogLevel level = LogLevel.Any);

        void Append(string text, Exception e);

        void Append(LogLevel level, string text);

        void Append(LogLevel level, string text, Exception e);

        Task<bool> Synchronize();

        Task<bool> SendConnectionTimeTooLong(TimeSpan time);
    }
}
