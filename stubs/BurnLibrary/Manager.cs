// Stand-in for the optical-disc burning library (a device library that can't be had here).
// A drive's root folder stands for the disc in it; only the members the program calls are here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using BurnLibrary.Info;

namespace BurnLibrary.Manager
{
    public static class DiscManager
    {
        /// <summary>
        /// A root that can't be read or holds no file is a blank, writable DVD+R; any other is a
        /// written, closed one. Returns 0.
        /// </summary>
        public static int GetDiscInfo(string drive, out DiscInfo discInfo)
        {
            bool isEmpty = true;
            try
            {
                isEmpty = Directory.GetFiles(Root(drive), "*", SearchOption.AllDirectories).Length == 0;
            }
            catch (Exception)
            {
            }

            discInfo = new DiscInfo();
            discInfo.Type = DISC_TYPE.DVD_PLUS_R;
            discInfo.IsEmpty = isEmpty;
            discInfo.IsWritable = isEmpty;
            return 0;
        }

        internal static string Root(string drive)
        {
            return string.Format(@"{0}:\", drive.Substring(0, 1));
        }
    }

    public static class RecorderManager
    {
        private static readonly Dictionary<string, bool> _locks = new Dictionary<string, bool>();

        public static int IsRecorderAvailable(string drive, out bool isLocked)
        {
            lock (_locks)
            {
                _locks.TryGetValue(DiscManager.Root(drive), out isLocked);
            }
            return 0;
        }

        public static int IsDiscInserted(string drive, out bool isTrayEmpty)
        {
            isTrayEmpty = !Directory.Exists(DiscManager.Root(drive));
            return 0;
        }

        public static int LockRecorder(string drive)
        {
            return SetLock(drive, true);
        }

        public static int UnlockRecorder(string drive)
        {
            return SetLock(drive, false);
        }

        public static int EjectRecorder(string drive)
        {
            return 0;
        }

        public static int SetDenyRedundancy(bool isDenied)
        {
            return 0;
        }

        /// <summary>
        /// Copies each pair to the drive's root plus its target path, reporting percentages.
        /// Returns 0 on success, 1 on the first failure.
        /// </summary>
        public static int BurnDisc(BackgroundWorker worker, string drive, string label, List<FilePairing> pairs, string bootImagePath)
        {
            try
            {
                string root = DiscManager.Root(drive);
                for (int i = 0; i < pairs.Count; i++)
                {
                    string target = Path.Combine(root, pairs[i].TargetPathName.TrimStart('\\', '/'));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(pairs[i].SourcePathName, target, true);
                    if (worker != null && worker.WorkerReportsProgress)
                    {
                        worker.ReportProgress((i + 1) * 100 / pairs.Count);
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        private static int SetLock(string drive, bool isLocked)
        {
            lock (_locks)
            {
                _locks[DiscManager.Root(drive)] = isLocked;
            }
            return 0;
        }
    }
}
