using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using Mellaza.Units;
using BurnLibrary.Info;
using BurnLibrary.Manager;

namespace Mellaza.Managers
{
    class DiskManager
    {
        private const int DBT_DEVTYP_VOLUME = 2;

        /// <summary>
        /// The drive letter each disk was last found with by GetPartitionInfo, so that the volume
        /// created on a wiped disk gets its letter back.
        /// </summary>
        private static ConcurrentDictionary<int, string> _diskDriveLetters = new ConcurrentDictionary<int, string>();

        #region Public
        /// <summary>
        /// Finds the partition that holds the drive ("E", "E:\"): its disk index, its partition index
        /// as WMI counts it (diskpart counts one higher), its size, whether it is the active
        /// partition and whether its disk has an extended partition. Returns false, logged, when
        /// the drive or its partition can't be found.
        /// </summary>
        public static bool GetPartitionInfo(string drive, out int diskNumber, out int partitionNumber, out long partitionSize, out bool isActive, out bool hasExtended)
        {
            diskNumber = 0;
            partitionNumber = 0;
            partitionSize = 0;
            isActive = false;
            hasExtended = false;

            try
            {
                string letter = drive.Substring(0, 1);
                string query = string.Format("ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{0}:'}} WHERE AssocClass = Win32_LogicalDiskToPartition", letter);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject partition in searcher.Get())
                    {
                        diskNumber = Convert.ToInt32(partition["DiskIndex"]);
                        partitionNumber = Convert.ToInt32(partition["Index"]);
                        partitionSize = Convert.ToInt64(partition["Size"]);
                        isActive = Convert.ToBoolean(partition["BootPartition"]);

                        foreach (ManagementObject diskPartition in GetDiskPartitions(diskNumber))
                        {
                            if (Convert.ToString(diskPartition["Type"]).StartsWith("Extended"))
                            {
                                hasExtended = true;
                            }
                        }

                        _diskDriveLetters[diskNumber] = letter;
                        return true;
                    }
                }

                LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("  No partition found for drive {0}", drive));
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.GetPartitionInfo", ex);
            }

            return false;
        }

        /// <summary>
        /// Gets the size of the whole disk in bytes. Returns false, logged, when it can't be found.
        /// </summary>
        public static bool GetDiskInfo(int diskNumber, out long diskSize)
        {
            diskSize = 0;

            try
            {
                string query = string.Format("SELECT Size FROM Win32_DiskDrive WHERE Index = {0}", diskNumber);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject disk in searcher.Get())
                    {
                        diskSize = Convert.ToInt64(disk["Size"]);
                        return true;
                    }
                }

                LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("  Disk {0} not found", diskNumber));
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.GetDiskInfo", ex);
            }

            return false;
        }

        /// <summary>
        /// Counts the partitions on the disk that holds the drive.
        /// </summary>
        public static bool GetPartitionCounts(string drive, out int count)
        {
            count = 0;

            int diskNumber, partitionNumber;
            long partitionSize;
            bool isActive, hasExtended;
            if (!GetPartitionInfo(drive, out diskNumber, out partitionNumber, out partitionSize, out isActive, out hasExtended))
            {
                return false;
            }

            try
            {
                count = GetDiskPartitions(diskNumber).Count;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Disk {0} has {1} partition(s)", diskNumber, count));
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.GetPartitionCounts", ex);
            }

            return false;
        }

        /// <summary>
        /// Deletes the first partition of the disk; the caller runs it once per partition.
        /// </summary>
        public static bool DeleteUSBPart(int diskNumber)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  DiskManager.DeleteUSBPart({0})", diskNumber));

            return RunDiskpart(
                string.Format("sel disk {0}", diskNumber),
                "sel part 1",
                "del part override");
        }

        /// <summary>
        /// Makes one primary partition of the whole (emptied) disk, marks it active, quick-formats
        /// it NTFS, so that files over 4 GB fit, and gives it back the drive letter the disk was
        /// last found with. Reports CREATE_ACTIVE_PARTITION progress after each step.
        /// </summary>
        public static bool Worker_CreateActivePartition(BackgroundWorker worker, int diskNumber)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  DiskManager.Worker_CreateActivePartition({0}) - Start", diskNumber));

            string letter;
            string assign = _diskDriveLetters.TryGetValue(diskNumber, out letter) ? string.Format("assign letter={0}", letter) : "assign";
            string[][] steps = new string[][]
            {
                new string[] { string.Format("sel disk {0}", diskNumber), "create part primary", "active" },
                new string[] { string.Format("sel disk {0}", diskNumber), "sel part 1", "format fs=ntfs quick" },
                // A new volume may be given a letter at once; it is removed so the same one can be
                // assigned.
                new string[] { string.Format("sel disk {0}", diskNumber), "sel part 1", "remove noerr", assign },
            };

            for (int i = 0; i < steps.Length; i++)
            {
                if (!RunDiskpart(steps[i]))
                {
                    return false;
                }

                int percentage = (i + 1) * 100 / steps.Length;
                worker.ReportProgress(percentage, new ProgressInfo(PROGRESS_STAGE.CREATE_ACTIVE_PARTITION) { Percentage = percentage });
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  DiskManager.Worker_CreateActivePartition - End"));
            return true;
        }

        /// <summary>
        /// Writes the boot code to the volume with the bootsect tool of the settings.
        /// </summary>
        public static bool UpdateBootSect(string driveLetter)
        {
            try
            {
                return RunTool(ConfigManager.Bootsect.ExePath, string.Format(ConfigManager.Bootsect.Arguments, driveLetter.Substring(0, 1)));
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.UpdateBootSect", ex);
            }

            return false;
        }

        /// <summary>
        /// Takes the drive letter away from the volume, so the finished media is not left open in
        /// Explorer.
        /// </summary>
        public static bool RemoveDriveLetter(string driveLetter, BackgroundWorker worker)
        {
            worker.ReportProgress(0, new ProgressInfo(PROGRESS_STAGE.REMOVE_DRIVE_LETTER));

            string letter = driveLetter.Substring(0, 1);
            return RunDiskpart(
                string.Format("sel vol {0}", letter),
                string.Format("remove letter={0}", letter));
        }

        /// <summary>
        /// Returns the letter of the first optical drive that holds a disc, or ' ' when none does
        /// or the query fails.
        /// </summary>
        public static char GetExistMediaODD()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Drive, MediaLoaded FROM Win32_CDROMDrive"))
                {
                    foreach (ManagementObject cdrom in searcher.Get())
                    {
                        if (Convert.ToBoolean(cdrom["MediaLoaded"]))
                        {
                            return Convert.ToString(cdrom["Drive"])[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.GetExistMediaODD", ex);
            }

            return ' ';
        }

        /// <summary>
        /// The unit mask of a drive letter: bit 0 for A, bit 4 for E.
        /// </summary>
        public static uint ConvertToUnitMask(char letter)
        {
            return 1u << (letter - 'A');
        }

        /// <summary>
        /// Reads the unit mask from the DEV_BROADCAST_VOLUME that a WM_DEVICECHANGE lParam points
        /// at; 0 when its header is of another device type.
        /// </summary>
        public static uint GetDriveLetterMask(IntPtr lParam)
        {
            // DEV_BROADCAST_HDR: dbch_size, dbch_devicetype, dbch_reserved; then dbcv_unitmask.
            if (Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_VOLUME)
            {
                return 0;
            }

            return (uint)Marshal.ReadInt32(lParam, 12);
        }

        /// <summary>
        /// Gives the bare letter of the mask's lowest drive, its DriveType and, for an optical drive,
        /// the type of a blank writable disc in it (UNKNOW for any other disc or none); a removable
        /// drive gets DEVICE_DEFAULT.
        /// </summary>
        public static void GetDeviceInfo(uint mask, bool isAdded, out string driveLetter, out DriveType driveType, out DISC_TYPE discType)
        {
            driveLetter = "";
            driveType = DriveType.Unknown;
            discType = DISC_TYPE.UNKNOW;

            try
            {
                for (int i = 0; i < 26; i++)
                {
                    if ((mask & (1u << i)) != 0)
                    {
                        driveLetter = ((char)('A' + i)).ToString();
                        break;
                    }
                }

                driveType = new DriveInfo(driveLetter).DriveType;
                switch (driveType)
                {
                    case DriveType.CDRom:
                        DiscInfo discInfo;
                        if (DiscManager.GetDiscInfo(driveLetter, out discInfo) == 0 && discInfo != null && discInfo.IsEmpty && discInfo.IsWritable)
                        {
                            discType = discInfo.Type;
                        }
                        break;

                    case DriveType.Removable:
                        discType = DISC_TYPE.DEVICE_DEFAULT;
                        break;
                }

                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Device {0}: {1}, {2}", driveLetter, driveType, discType));
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.GetDeviceInfo", ex);
            }
        }
        #endregion

        #region Private
        private static ManagementObjectCollection GetDiskPartitions(int diskNumber)
        {
            string query = string.Format("SELECT Type FROM Win32_DiskPartition WHERE DiskIndex = {0}", diskNumber);
            return new ManagementObjectSearcher(query).Get();
        }

        /// <summary>
        /// Runs the lines as a diskpart script from a temp file. True when diskpart exits with 0.
        /// </summary>
        private static bool RunDiskpart(params string[] script)
        {
            try
            {
                string scriptFileName = Path.GetTempFileName();
                File.WriteAllLines(scriptFileName, script, Encoding.ASCII);
                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  Diskpart script: {0}", string.Join(" / ", script)));

                bool result = RunTool(ConfigManager.Diskpart.ExePath, string.Format("/s \"{0}\"", scriptFileName));
                File.Delete(scriptFileName);
                return result;
            }
            catch (Exception ex)
            {
                LogManager.LogException("DiskManager.RunDiskpart", ex);
            }

            return false;
        }

        /// <summary>
        /// Runs the tool hidden and waits for it. True when it exits with 0.
        /// </summary>
        private static bool RunTool(string exePath, string arguments)
        {
            ProcessStartInfo cStartInfo = new ProcessStartInfo();
            cStartInfo.FileName = exePath;
            cStartInfo.Arguments = arguments;
            cStartInfo.UseShellExecute = false;
            cStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            cStartInfo.CreateNoWindow = true;
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Run {0} {1}", exePath, arguments));

            using (Process process = Process.Start(cStartInfo))
            {
                process.WaitForExit();
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Process close (ExitCode = {0})", process.ExitCode));
                return process.ExitCode == 0;
            }
        }
        #endregion
    }
}
