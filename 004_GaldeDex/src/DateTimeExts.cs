/*
 * Converts a DateTime to seconds since the Unix epoch.
 */
using System;

namespace GaldeDex
{
    static class DateTimeExts
    {
        static readonly DateTime unixStartTime = new DateTime(1970, 1, 1);
        internal static ulong GetUnixTime(this DateTime time)
        {
            // The cast drops any fraction of a second.
            return (ulong)(time.Subtract(unixStartTime).TotalSeconds);
        }
    }
}
