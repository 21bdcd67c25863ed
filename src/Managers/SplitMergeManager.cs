/*
 * Splits a source file into numbered pieces named base-1.bin, base-2.bin and so on, and joins such
 * pieces back into one file. The five-argument split works out how many pieces are needed and
 * calls the six-argument split once per piece. GetDataSizeInPiece gives the same per-piece byte
 * counts without writing anything. The split methods take sizes in megabytes, while
 * GetDataSizeInPiece takes bytes. An offset counts as space already used at the start of the first
 * piece, so that piece carries that much less source data. Progress goes to the caller through the
 * BackgroundWorker, with -1 reported on failure.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Mellaza.Units;
using System.IO;
using System.Windows;




namespace Mellaza.Managers
{
    class SplitMergeManager
    {
        /// <summary>
        /// Offset and piece sizes are in megabytes, and each piece goes to destPathName-N.bin
        /// through the overload below. Returns false after reporting -1 if the source is missing or
        /// any piece fails.
        /// </summary>
        public static bool Worker_SplitFile(BackgroundWorker worker, string sourcePathName, string destPathName, long offsetSize, long pieceSize)
        {
            const string FN = "SplitMergeManager.Worker_SplitFile";
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  {0} - Start", FN));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] sourcePathName = {0}", sourcePathName));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] destPathName = {0}", destPathName));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] offsetSize = {0}", offsetSize));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] pieceSize = {0}", pieceSize));

            if (!File.Exists(sourcePathName))
            {
                worker.ReportProgress(-1);
                return false;
            }

            // Only the length is needed here, and the reader is closed before each piece opens the
            // source again.
            BinaryReader br = new BinaryReader(File.OpenRead(sourcePathName));
            long lengthSourceFile = br.BaseStream.Length;
            br.Close();

            try
            {

                int nTotalPiece = 0;
                long offsetSizeByte = UnitConvert.MBToByte(offsetSize);
                long pieceSizeByte = UnitConvert.MBToByte(pieceSize);

                // Total number of pieces
                nTotalPiece = (int)Math.Ceiling((lengthSourceFile + offsetSizeByte) / (double)pieceSizeByte);

                // Example: a 250 MB source with a 10 MB offset and 100 MB pieces gives ceil(260 /
                // 100) = 3 pieces, numbered 1 to 3 in the file names.
                for (int i = 0; i < nTotalPiece; i++)
                {
                    string destPieceFilePathName = string.Format("{0}-{1}.bin", destPathName, i + 1);

                    // The megabyte values are passed unconverted because the overload converts
                    // them itself.
                    bool bResult = Worker_SplitFile(worker, sourcePathName, destPieceFilePathName, offsetSize, pieceSize, i + 1);
                    if (bResult == false)
                    {
                        worker.ReportProgress(-1);
                        return false;
                    }
                }

            }
            catch (System.Exception e)
            {
                string strFunctionName = string.Format("SplitMergeManager.Worker_SplitFile");
                LogManager.LogException(strFunctionName, e);

                worker.ReportProgress(-1);
                return false;
            }

            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "  SplitMergeManager.Worker_SplitFile - End");
            return true;
        }

        /// <summary>
        /// All sizes here are in bytes. Returns 0 if the source is missing, or if there is more
        /// than one piece and nthPiece is past the last one.
        /// </summary>
        public static long GetDataSizeInPiece(string sourceFileName, long offsetSizeInByte, long pieceSizeInByte, int nthPiece)
        {
            long currentPieceSize = 0;

            if (!File.Exists(sourceFileName))
                return currentPieceSize;

            FileInfo fileInfo = new FileInfo(sourceFileName);

            long originalFileSize = fileInfo.Length + offsetSizeInByte;

            // Same count as the split uses, e.g. 250 MB plus a 10 MB offset with 100 MB pieces
            // gives 3.
            int totalNumberOfPiece = (int)Math.Ceiling(originalFileSize * 1.0 / pieceSizeInByte);

            // A single piece holds the whole file. Otherwise, in the example above, piece 1 holds
            // 100 - 10 = 90 MB, piece 2 holds 100 MB and piece 3 holds 260 - 100 * 2 = 60 MB.
            if (totalNumberOfPiece == 1)
                currentPieceSize = fileInfo.Length;
            else if (nthPiece == 1)
                currentPieceSize = pieceSizeInByte - offsetSizeInByte;
            else if (nthPiece < totalNumberOfPiece)
                currentPieceSize = pieceSizeInByte;
            else if (nthPiece == totalNumberOfPiece)
                currentPieceSize = originalFileSize - (pieceSizeInByte) * (nthPiece - 1);

            return currentPieceSize;
        }

        /// <summary>
        /// Writes one piece, numbered from 1, to destPathName. Sizes arrive in megabytes and are
        /// converted here. Returns true without creating a file when the piece starts at or past
        /// the end of the source.
        /// </summary>
        public static bool Worker_SplitFile(BackgroundWorker worker, string sourcePathName, string destPathName, long offsetSize, long pieceSize, int nthPiece)
        {
            LogManager.NewLine();
            const string FN = "SplitMergeManager.Worker_SplitFile";
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  {0} - Start", FN));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] sourcePathName = {0}", sourcePathName));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] destPathName = {0}", destPathName));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] offsetSize = {0}", offsetSize));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] pieceSize = {0}", pieceSize));
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    [IN] nthPiece = {0}", nthPiece));

            // Piece numbers start at 1, and the seek below assumes it.
            if (nthPiece < 1)
            {
                worker.ReportProgress(-1);
                return false;
            }

            if (!File.Exists(sourcePathName))
            {
                worker.ReportProgress(-1);
                return false;
            }


            // Any old file must go first: the copy loop stops on the writer's length, and
            // OpenOrCreate would keep leftover bytes that end the copy early.
            if (File.Exists(destPathName))
                File.Delete(destPathName);


            BinaryReader br = null;
            BinaryWriter bw = null;

            // From here on these parameters hold byte values.
            offsetSize = UnitConvert.MBToByte(offsetSize);
            pieceSize = UnitConvert.MBToByte(pieceSize);

            try
            {
                // Piece 1 starts at byte 0 and piece N at pieceSize * (N - 1) - offset. For
                // example, piece 3 with 100 MB pieces and a 10 MB offset starts at 190 MB.
                br = new BinaryReader(File.OpenRead(sourcePathName));
                
                // File Offset Seek
                if (nthPiece == 1)
                    br.BaseStream.Position = 0;
                else
                    br.BaseStream.Position = (pieceSize * (nthPiece - 1)) - offsetSize;

                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    long pieceFileSize = 0;
                    if (nthPiece == 1)
                        pieceFileSize = pieceSize - offsetSize;
                    else
                        pieceFileSize = pieceSize;

                    // This is the number of bytes the piece will actually get, which is less than
                    // the full size for a short last piece. It is used only as the progress
                    // denominator.
                    long limitLastSize = Math.Min(pieceFileSize, br.BaseStream.Length - br.BaseStream.Position);

                    bw = new BinaryWriter(File.Open(destPathName, FileMode.OpenOrCreate));

                    // Stops once the piece is full or the source runs out.
                    while (bw.BaseStream.Length < pieceFileSize && br.BaseStream.Position < br.BaseStream.Length)
                    {
                        long restData = pieceFileSize - bw.BaseStream.Position;

                        byte[] readData = null;
                        // Copies in 10240-byte chunks and reads just the remainder for the final
                        // chunk, so a piece never exceeds its size.
                        if (restData < 1024 * 10)
                            readData = br.ReadBytes((int)restData);
                        else
                            readData = br.ReadBytes(1024 * 10);

                        bw.Write(readData);

                        if (worker != null && worker.WorkerReportsProgress)
                        {
                            double percentage = ((double)bw.BaseStream.Length / (double)limitLastSize);
                            // Reports only when the fraction falls on a whole percent. For
                            // example, 0.5 gives 5000 and reports 50, while 0.505 gives 5050 and
                            // is skipped. The final chunk gives exactly 1.0 and reports 100.
                            if (((int)(percentage * 10000) % 100) == 0)
                            {
                                ProgressInfo p = new ProgressInfo(PROGRESS_STAGE.SPLIT_FILE);
                                p.Percentage = (int)(percentage * 100.0);
                                worker.ReportProgress(p.Percentage, p);
                            }
                        }

                    }
                }

            }
            catch (System.Exception e)
            {
                string strFunctionName = string.Format("SplitMergeManager.Worker_SplitFile");
                LogManager.LogException(strFunctionName, e);
                
                // No -1 is reported on this path, but the five-argument caller reports it when
                // this returns false.
                return false;
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                    br = null;
                }

                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
            }

            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  {0} - End", FN));
            return true;
        }

        /// <summary>
        /// Appends sourceBasePathName-1.bin, -2.bin and so on to the output and stops at the first
        /// missing number, so pieces after a gap are ignored. Returns false without writing if the
        /// output already exists. The worker is not used here.
        /// </summary>
        public static bool Worker_MergeFiles(BackgroundWorker worker, string sourceBasePathName, string outputPathName)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "Merge Starts");

            if (File.Exists(outputPathName))
                return false;

            BinaryWriter bw = new BinaryWriter(File.Open(outputPathName, FileMode.CreateNew));
            BinaryReader br = null;
            
            try
            {
                int number = 1;
                string sourcePathName = string.Format("{0}-{1}.bin", sourceBasePathName, number);
                // If piece 1 is missing, the output is left empty and the method still returns
                // true.
                while (File.Exists(sourcePathName))
                {
                    br = new BinaryReader(File.OpenRead(sourcePathName));                    
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        long restData = br.BaseStream.Length - br.BaseStream.Position;

                        byte[] readData = null;
                        if (restData < 1024 * 10)
                            readData = br.ReadBytes((int)restData);
                        else
                            readData = br.ReadBytes(1024 * 10);

                        bw.Write(readData);
                    }
                    br.Close();

                    number++;
                    sourcePathName = string.Format("{0}-{1}.bin", sourceBasePathName, number);
                }
            }
            catch (Exception e)
            {
                string strFunctionName = string.Format("SplitMergeManager.Worker_MergeFiles");
                LogManager.LogException(strFunctionName, e);

                // The partly written output stays on disk, and finally still closes it.
                return false;
            }
            finally
            {
                if (br != null)
                    br.Close();
                bw.Close();
            }

            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "Merge Completes");
            return true;
        }
    }
}
