using System;
using System.IO;
using System.Collections.Generic;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    /// <summary>
    /// The recovery partitions and the files on them. The partitions are found once, from the
    /// volume labels of the fixed drives; their drive letters are bare ("D"), "" when not found.
    /// The image and factory update files lie on the data partition when there is a second
    /// recovery partition, else on the tool partition. With no partition the paths lead nowhere,
    /// so the lists are empty and the sizes 0.
    /// </summary>
    class RecoveryPartitionManager
    {
        private static string _toolDriveLetter = "";
        private static string _dataDriveLetter = "";

        static RecoveryPartitionManager()
        {
            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // A fixed drive that is not ready (locked, unformatted) has no label to read.
                    if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    {
                        continue;
                    }

                    string driveLetter = drive.Name.Substring(0, 1);
                    if (string.Equals(drive.VolumeLabel, ConfigManager.RecoveryPartition.ToolLabel, StringComparison.OrdinalIgnoreCase))
                    {
                        _toolDriveLetter = driveLetter;
                    }
                    else if (string.Equals(drive.VolumeLabel, ConfigManager.RecoveryPartition.DataLabel, StringComparison.OrdinalIgnoreCase))
                    {
                        _dataDriveLetter = driveLetter;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException("RecoveryPartitionManager.RecoveryPartitionManager", ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("RecoveryPartitionManager: ToolDriveLetter = {0}, DataDriveLetter = {1}", _toolDriveLetter, _dataDriveLetter));
        }

        #region Partitions
        /// <summary>
        /// Whether the tool partition was found.
        /// </summary>
        public static bool Exists
        {
            get { return _toolDriveLetter != ""; }
        }

        public static string ToolDriveLetter
        {
            get { return _toolDriveLetter; }
        }

        public static bool Has2ndRecoveryPartition
        {
            get { return _dataDriveLetter != ""; }
        }

        public static string DataDriveLetter
        {
            get { return _dataDriveLetter; }
        }
        #endregion

        #region Files
        /// <summary>
        /// The full path of the base image file, the one split over the discs.
        /// </summary>
        public static string BaseWimPathName
        {
            get { return Path.Combine(ImageFolder, ConfigManager.RecoveryPartition.BaseWimFileName); }
        }

        /// <summary>
        /// Whether the restore flag file is on the tool partition.
        /// </summary>
        public static bool HasRestoreFlag
        {
            get { return File.Exists(string.Format(ConfigManager.RecoveryPartition.RestoreFlagPathName, _toolDriveLetter)); }
        }

        /// <summary>
        /// The image files for a disc set, under the disc's root "\".
        /// </summary>
        public static List<FilePairing> GetImageCopyList(bool isSplit)
        {
            return GetImageCopyList(@"\", isSplit);
        }

        /// <summary>
        /// Every file of the image folder, paired with the same relative path under targetRoot
        /// ("E:\" or "\"). When isSplit, the base image is left out: its slices go to each disc as
        /// \Data.bin.
        /// </summary>
        public static List<FilePairing> GetImageCopyList(string targetRoot, bool isSplit)
        {
            string excludedFileName = isSplit ? ConfigManager.RecoveryPartition.BaseWimFileName : null;
            return GetCopyList(ImageFolder, targetRoot, excludedFileName);
        }

        /// <summary>
        /// Every file under the factory update folder, paired with targetFolder plus its relative
        /// path; targetFolder ends with a backslash.
        /// </summary>
        public static List<FilePairing> GetFactoryUpdateFileList(string targetFolder)
        {
            return GetCopyList(FactoryUpdateFolder, targetFolder, null);
        }

        public static long GetImageSizeInByte(bool isSplit)
        {
            return FileManager.GetSizeInByte(GetImageCopyList(isSplit));
        }

        public static long GetFactorySizeInByte()
        {
            return FileManager.GetSizeInByte(GetFactoryUpdateFileList(@"\"));
        }
        #endregion

        #region Private
        private static string ImageDriveLetter
        {
            get { return Has2ndRecoveryPartition ? _dataDriveLetter : _toolDriveLetter; }
        }

        private static string ImageFolder
        {
            get { return string.Format(ConfigManager.RecoveryPartition.ImageFolder, ImageDriveLetter); }
        }

        private static string FactoryUpdateFolder
        {
            get { return string.Format(ConfigManager.RecoveryPartition.FactoryUpdateFolder, ImageDriveLetter); }
        }

        /// <summary>
        /// Pairs every file under sourceFolder with targetFolder plus its path relative to
        /// sourceFolder, leaving out the one whose relative path is excludedFileName. A folder that
        /// doesn't exist gives an empty list.
        /// </summary>
        private static List<FilePairing> GetCopyList(string sourceFolder, string targetFolder, string excludedFileName)
        {
            List<FilePairing> pairList = new List<FilePairing>();
            if (!Directory.Exists(sourceFolder))
            {
                return pairList;
            }

            foreach (string sourcePathName in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
            {
                string relativePathName = sourcePathName.Substring(sourceFolder.Length).TrimStart('\\', '/');
                if (string.Equals(relativePathName, excludedFileName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                pairList.Add(new FilePairing(sourcePathName, targetFolder + relativePathName));
            }

            return pairList;
        }
        #endregion
    }
}
