/*
 * Time helpers measured from the Unix epoch, and a file delete that logs and returns false instead
 * of throwing.
 */
using System;
using System.IO;
using VelsaRo.SDK.Mi.Context;

namespace VelsaRo.SDK
{
    public static class Utils
    {
        public static readonly DateTime Jan1St1970 = new DateTime
        (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.Now.ToUniversalTime() - Jan1St1970).TotalMilliseconds;
        }

        /// <summary>
        /// Returns whole seconds, truncated: 90.7 seconds past the epoch gives 90. The subtraction
        /// ignores DateTimeKind, so a local time is read as if it were UTC.
        /// </summary>
        public static long ConvertTimestamp(DateTime dt)
        {
            return (long)(dt - Jan1St1970).TotalSeconds;
        }

        public static bool SafeDeleteFile(string path, ILogger log)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("FileUtils", "SafeDeleteFile exception: " + ex.Message);
                return false;
            }
        }
    }
}
