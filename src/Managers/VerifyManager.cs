using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Mellaza.Units;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    class VerifyManager
    {
        private const int BLOCK_SIZE = 1024 * 1024;

        #region Public
        /// <summary>
        /// Checks that each target, a full path, holds the same bytes as its source.
        /// </summary>
        public static bool Worker_VerifyFiles(BackgroundWorker worker, List<FilePairing> pairList)
        {
            return VerifyFiles(worker, pairList, null);
        }

        /// <summary>
        /// Checks that each target, a path under the root of the drive such as \Data.bin, holds the
        /// same bytes as its source.
        /// </summary>
        public static bool Worker_VerifyFiles(BackgroundWorker worker, List<FilePairing> pairList, string driveLetter)
        {
            return VerifyFiles(worker, pairList, driveLetter.Substring(0, 1) + @":\");
        }
        #endregion

        #region Private
        /// <summary>
        /// Compares each source with its target block by block, the target read under root when
        /// root is not null. VERIFY_FILE progress is reported over the bytes of all sources.
        /// Returns false at the first difference or unreadable file, which is logged.
        /// </summary>
        private static bool VerifyFiles(BackgroundWorker worker, List<FilePairing> pairList, string root)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  VerifyManager.Worker_VerifyFiles - Start"));

            try
            {
                long totalSize = FileManager.GetSizeInByte(pairList);

                long verifiedSize = 0;
                int lastPercentage = -1;
                foreach (FilePairing pair in pairList)
                {
                    string targetPathName = (root == null) ? pair.TargetPathName : Path.Combine(root, pair.TargetPathName.TrimStart('\\'));
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    {0} = {1}", pair.SourcePathName, targetPathName));

                    using (BinaryReader source = new BinaryReader(File.OpenRead(pair.SourcePathName)))
                    using (BinaryReader target = new BinaryReader(File.OpenRead(targetPathName)))
                    {
                        if (source.BaseStream.Length != target.BaseStream.Length)
                        {
                            LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("  Size differs: {0}", targetPathName));
                            return false;
                        }

                        byte[] sourceBlock;
                        while ((sourceBlock = source.ReadBytes(BLOCK_SIZE)).Length > 0)
                        {
                            byte[] targetBlock = target.ReadBytes(BLOCK_SIZE);
                            for (int i = 0; i < sourceBlock.Length; i++)
                            {
                                if (sourceBlock[i] != targetBlock[i])
                                {
                                    LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("  Content differs: {0}", targetPathName));
                                    return false;
                                }
                            }
                            verifiedSize += sourceBlock.Length;

                            int percentage = (int)(verifiedSize * 100 / totalSize);
                            if (percentage != lastPercentage)
                            {
                                lastPercentage = percentage;
                                worker.ReportProgress(percentage, new ProgressInfo(PROGRESS_STAGE.VERIFY_FILE) { Percentage = percentage });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException("VerifyManager.Worker_VerifyFiles", ex);
                return false;
            }

            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  VerifyManager.Worker_VerifyFiles - End"));
            return true;
        }
        #endregion
    }
}
