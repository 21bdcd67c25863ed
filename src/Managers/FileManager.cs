using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Mellaza.Units;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    class FileManager
    {
        /// <summary>
        /// One buffer is reused for every file, so a 2,500,000-byte file takes three reads: 1 MB, 1
        /// MB, then the rest.
        /// </summary>
        private const int BLOCK_SIZE = 1024 * 1024;

        /// <summary>
        /// Copies each source to its target in blocks, creating the target's folders and giving the
        /// target the pair's attributes. COPY_FILE progress is reported over the bytes of all
        /// sources. Returns false at the first failure, which is logged.
        /// </summary>
        public static bool Worker_CopyFiles(BackgroundWorker worker, List<FilePairing> pairList)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  FileManager.Worker_CopyFiles - Start"));

            try
            {
                // Sizes are summed before copying, so the percentage runs over all files together.
                // A missing source throws here, before any target is written.
                long totalSize = GetSizeInByte(pairList);

                long copiedSize = 0;
                // Starting at -1 makes the first block always report.
                int lastPercentage = -1;
                byte[] buffer = new byte[BLOCK_SIZE];
                foreach (FilePairing pair in pairList)
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    {0} -> {1}", pair.SourcePathName, pair.TargetPathName));
                    // This creates every missing parent folder and leaves existing ones as they
                    // are.
                    Directory.CreateDirectory(Path.GetDirectoryName(pair.TargetPathName));

                    // FileMode.Create replaces an existing target, so no longer old content
                    // survives.
                    using (FileStream source = File.OpenRead(pair.SourcePathName))
                    using (FileStream target = new FileStream(pair.TargetPathName, FileMode.Create, FileAccess.Write))
                    {
                        int count;
                        while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            target.Write(buffer, 0, count);
                            copiedSize += count;

                            // For 2,503,010 bytes in total, the first 1 MB read gives 1,048,576 *
                            // 100 / 2,503,010 = 41. A report goes out only when the whole percent
                            // changes. If every source is empty, nothing is read and nothing is
                            // reported.
                            int percentage = (int)(copiedSize * 100 / totalSize);
                            if (percentage != lastPercentage)
                            {
                                lastPercentage = percentage;
                                worker.ReportProgress(percentage, new ProgressInfo(PROGRESS_STAGE.COPY_FILE) { Percentage = percentage });
                            }
                        }
                    }

                    // Attributes are set only after the target stream is closed, so ReadOnly can't
                    // get in the way of the writing.
                    File.SetAttributes(pair.TargetPathName, pair.FileAttributes);
                }
            }
            catch (Exception ex)
            {
                // Targets copied before the failure stay where they are. The caller only learns
                // false.
                LogManager.LogException("FileManager.Worker_CopyFiles", ex);
                return false;
            }

            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  FileManager.Worker_CopyFiles - End"));
            return true;
        }

        /// <summary>
        /// The byte sum of the pairs' sources.
        /// </summary>
        public static long GetSizeInByte(List<FilePairing> pairList)
        {
            long size = 0;
            foreach (FilePairing pair in pairList)
            {
                size += new FileInfo(pair.SourcePathName).Length;
            }
            return size;
        }
    }
}
