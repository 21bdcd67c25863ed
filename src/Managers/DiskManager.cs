using System;
using System.ComponentModel;
using System.IO;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    class DiskManager
    {
        public static bool GetPartitionInfo(string drive, out int diskNumber, out int partitionNumber, out long partitionSize, out bool isActive, out bool hasExtended) { throw new NotImplementedException(); }
        public static bool GetDiskInfo(int diskNumber, out long diskSize) { throw new NotImplementedException(); }
        public static bool GetPartitionCounts(string drive, out int count) { throw new NotImplementedException(); }
        public static bool DeteUSBPart(int diskNumber) { throw new NotImplementedException(); }
        public static bool Worker_CreateActivePartition(BackgroundWorker worker, int diskNumber) { throw new NotImplementedException(); }
        public static bool UpdateBootSect(string driveLetter) { throw new NotImplementedException(); }
        public static bool RemoveDriveLetter(string driveLetter, BackgroundWorker worker) { throw new NotImplementedException(); }
        public static char GetExistMediaODD() { throw new NotImplementedException(); }
        public static uint ConvertToUniMask(char letter) { throw new NotImplementedException(); }
        public static uint GetDriveLetterMask(IntPtr lParam) { throw new NotImplementedException(); }
        public static void GetDeviceInfo(uint mask, bool flag, out string driveLetter, out DriveType driveType, out DISC_TYPE discType) { throw new NotImplementedException(); }
    }
}
