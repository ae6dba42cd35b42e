using System;
using System.Threading.Tasks;
using VELLATIA.Models.CustomExceptions;
using TimeoutException = System.TimeoutException;

namespace VELLATIA.BL.Static.Extensions
{
    public static class CommonExtensions
    {
        /// <summary>
        /// Waits for the task at most millisecondsTimeout and throws System.TimeoutException after
        /// that; the task itself keeps running. A failure of the task arrives as its
        /// AggregateException, which HttpClient maps to the app's exceptions.
        /// </summary>
        public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
        {
            if (await Task.WhenAny(task, Task.Delay(millisecondsTimeout)) != task)
                throw new TimeoutException("The operation timed out after " + millisecondsTimeout + " ms.");
            if (task.IsFaulted)
                throw task.Exception;
            await task;
        }

        public static async Task<T> TimeoutAfter<T>(this Task<T> task, int millisecondsTimeout)
        {
            await ((Task)task).TimeoutAfter(millisecondsTimeout);
            return task.Result;
        }

        /// <summary>
        /// Blocks until the task ends, at most timeoutMs, and gives its result; throws
        /// System.TimeoutException after that.
        /// </summary>
        public static T RunSync<T>(this Task<T> task, int timeoutMs)
        {
            if (!task.Wait(timeoutMs))
                throw new TimeoutException("The operation timed out after " + timeoutMs + " ms.");
            return task.Result;
        }

        /// <summary>
        /// Days, hours and minutes, for example "1d:02h:05m".
        /// </summary>
        public static string ToDHMFormat(this TimeSpan value)
        {
            return value.Days + "d:" + value.Hours.ToString("00") + "h:" + value.Minutes.ToString("00") + "m";
        }

        /// <summary>
        /// The standard CRC-32 (IEEE 802.3: reflected polynomial 0xEDB88320, initial value and
        /// final XOR 0xFFFFFFFF), as the smart adapter appends to its binary replies.
        /// </summary>
        public static uint GetCRC32ND(this byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        /// <summary>
        /// True for the failures RemainingDataSynchronizer handles itself (no connection, timeout),
        /// which a synchronization passes on; any other failure of one item only ends the cycle,
        /// and the item is tried again in the next one.
        /// </summary>
        public static bool DataSynchronizationThrowableException(this Exception ex)
        {
            return ex is NoInternetConnectionException || ex is VELLATIA.Models.CustomExceptions.TimeoutException;
        }
    }
}
