/*
 * Converts between bytes, megabytes and gigabytes using 1024-based units.
 */
using System;

namespace Mellaza
{
    public static class UnitConvert
    {
        public static long ByteToMB(long bytes)
        {
            // Rounds up, so 1 byte gives 1 MB and 1048577 bytes give 2.
            double originalMB = bytes / 1048576.0;

            return (long)Math.Ceiling(originalMB);
        }

        public static long MBToByte(long MBs)
        {
            return MBs * 1024 * 1024;
        }

        public static long ByteToGB(long bytes)
        {
            double originalGB = bytes / (1024.0 * 1024.0 * 1024.0);
            return (long)Math.Ceiling(originalGB);
        }
    }
}
