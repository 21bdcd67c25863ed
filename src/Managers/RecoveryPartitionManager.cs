using System;
using System.Collections.Generic;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    class RecoveryPartitionManager
    {
        public static bool Exists { get { throw new NotImplementedException(); } }
        public static string ToolDriveLetter { get { throw new NotImplementedException(); } }
        public static bool Has2ndRecoveryPartition { get { throw new NotImplementedException(); } }
        public static string DataDriveLetter { get { throw new NotImplementedException(); } }
        public static string BaseWimPathName { get { throw new NotImplementedException(); } }
        public static bool HasRestoreFlag { get { throw new NotImplementedException(); } }

        public static List<FilePairing> GetImageCopyList(bool isSplit) { throw new NotImplementedException(); }
        public static List<FilePairing> GetImageCopyList(string targetRoot, bool isSplit) { throw new NotImplementedException(); }
        public static List<FilePairing> GetFactoryUpdateFileList(string targetFolder) { throw new NotImplementedException(); }
        public static long GetImageSizeInByte(bool isSplit) { throw new NotImplementedException(); }
        public static long GetFactorySizeInByte() { throw new NotImplementedException(); }
    }
}
