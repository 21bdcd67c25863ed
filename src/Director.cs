/*
 * Runs the recovery tool's background jobs as static DoWork handlers for BackgroundWorker:
 * building a recovery USB stick or a recovery disc one piece at a time, finding sticks and blank
 * discs that qualify, listing the supported media kinds, deciding which features are enabled,
 * starting external programs, and removing the recovery partitions with reagentc and diskpart.
 * Inputs arrive in e.Argument and answers leave in e.Result, while the long jobs push ProgressInfo
 * stage objects through ReportProgress so the UI can follow each stage. Most failures are logged
 * and turned into a false, an E_REPORT value or a failed TestResultInfo rather than thrown. The
 * class keeps no state of its own; what one job leaves behind lives in
 * RecoveryMediaCreationStatusManager and MachineManager.NextBootFromRP, and the enabled checks
 * read those back.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;


using System.Diagnostics;
using System.Management;

using Mellaza.Managers;
using Mellaza.Units;

using BurnLibrary.Info;
using BurnLibrary.Manager;

using Microsoft.Win32;

namespace Mellaza
{
    /// <summary>
    /// Holds no fields; every member is static and meant to be wired to a BackgroundWorker's DoWork
    /// event, except GenerateSwReinstallReport, which runs on the calling thread and shows message
    /// boxes.
    /// </summary>
    class Director
    {
        #region Create Recovery Disk
        #region Worker
        /// <summary>
        /// Rebuilds the stick named by a bare drive letter in e.Argument in a fixed order: wipe its
        /// partitions, create an active partition, update the boot sector, copy Info.dat plus the
        /// image and factory update files, verify the copies, drop the drive letter, then record
        /// the stick as created. e.Result becomes true only at the end; every failing step reports
        /// a ProgressInfo with HasError and sets e.Result to false before returning.
        /// </summary>
        public static void Worker_CreateRecoveryFlashDrive(object sender, DoWorkEventArgs e)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_CreateRecoveryUSBDrive - Start"));

            // With no BackgroundWorker sender the method returns at once and leaves e.Result
            // unset, so the completed handler sees null instead of a bool.
            if (sender == null) { return; }
            if (!(sender is BackgroundWorker)) { return; }

            string mediaInfoFilePathName = "";
            try
            {
                // Get arguments 
                BackgroundWorker worker = sender as BackgroundWorker;
                // The letter is used without a colon, as the later "{0}:\\" formats show, so "E"
                // becomes "E:\\Info.dat" on the stick.
                string driveLetter = e.Argument as string;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  [IN] DriveLetter = {0}", driveLetter));

                
                // Get disk and active partition info
                int diskID = 0;
                int activePartID = 0;
                int partCounts = 0;
                long partSize = 0;
                bool isActive = false;
                bool hasExtended = false;
                // A failed partition lookup is reported under the CREATE_ACTIVE_PARTITION stage,
                // because no earlier stage exists for the UI to mark as failed.
                if (!DiskManager.GetPartitionInfo(driveLetter, out diskID, out activePartID, out partSize, out isActive, out hasExtended))
                {
                    ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.CREATE_ACTIVE_PARTITION);
                    errProgress.HasError = true;
                    worker.ReportProgress(0, errProgress);
                    e.Result = false;
                    return;
                }

                if (!DiskManager.GetPartitionCounts(driveLetter, out partCounts))
                {
                    ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.CREATE_ACTIVE_PARTITION);
                    errProgress.HasError = true;
                    worker.ReportProgress(0, errProgress);
                    e.Result = false;
                    return;
                }

                // Delete all partitions
                for (int i = 0; i < partCounts; i++)
                {
                    // Makes one delete call for each counted partition, always on the same disk
                    // number; a stick with 2 partitions gets 2 calls. The return values are not
                    // checked, so any problem here only shows up when the active partition is
                    // created.
                    DiskManager.DeleteUSBPart(diskID);
                }

                // Worker: Create Active Partition
                if (!DiskManager.Worker_CreateActivePartition(worker, diskID))
                {
                    // Worker_CreateActivePartition receives the worker and so can report its own
                    // progress; only its final true or false is checked here.
                    ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.CREATE_ACTIVE_PARTITION);
                    errProgress.HasError = true;
                    worker.ReportProgress(0, errProgress);
                    e.Result = false;
                    return;
                }

                // Worker : Update Boot Sector
                if (!DiskManager.UpdateBootSect(driveLetter))
                {
                    ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.CREATE_ACTIVE_PARTITION);
                    errProgress.HasError = true;
                    worker.ReportProgress(0, errProgress);
                    e.Result = false;
                    return;
                }


                // Partition creation and the boot sector update are both needed before this stage
                // is reported as 100 percent done.
                ProgressInfo activePartionProgress = new ProgressInfo(PROGRESS_STAGE.CREATE_ACTIVE_PARTITION);
                activePartionProgress.Percentage = 100;
                worker.ReportProgress(100, activePartionProgress);

                #region Worker : Copy Files to USB drive
                // The copy stage starts at 0 percent, and pairList then collects every
                // source-to-target pair so the same list drives both the copy and the
                // verification.
                ProgressInfo copyFileProgress = new ProgressInfo(PROGRESS_STAGE.COPY_FILE);
                copyFileProgress.Percentage = 0;
                worker.ReportProgress(0, copyFileProgress);

                List<FilePairing> pairList = new List<FilePairing>();

                // Add InfoFile for Media Checking
                // Info.dat is generated in a temp file first and then copied to the stick root
                // with the image files, so it is verified along with them.
                mediaInfoFilePathName = System.IO.Path.GetTempFileName();
                // The requirement object says the medium is a USB flash drive; GenerateInfoDat
                // writes into the file GetTempFileName just created, overwriting its empty
                // contents.
                RecoveryMediaRequirement mediaRequirement = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE);
                RecoveryMediaInfoManager.GenerateInfoDat(mediaRequirement, mediaInfoFilePathName);
                FilePairing newPairInfoFile = new FilePairing(mediaInfoFilePathName, string.Format("{0}:\\Info.dat", driveLetter));
                pairList.Add(newPairInfoFile);

                // Add Image to copy
                List<FilePairing> newPairFiles = RecoveryPartitionManager.GetImageCopyList(string.Format("{0}:\\", driveLetter), false);
                // Image files go to the stick's root; the false argument is the same one
                // Worker_DetectInsertedMedia uses when it sizes the image for a stick.
                pairList.AddRange(newPairFiles);

                // Add FactoryImage to copy
                List<FilePairing> pairListFactory = RecoveryPartitionManager.GetFactoryUpdateFileList(string.Format("{0}:\\FactoryUpdate\\", driveLetter));
                // Factory update files are placed under a FactoryUpdate folder on the stick, after
                // the image files in the list.
                pairList.AddRange(pairListFactory);

                // A false from the copy stops the job before verification, so an incomplete stick
                // is never marked as created.
                if (!FileManager.Worker_CopyFiles(worker, pairList))
                {
                    ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.COPY_FILE);
                    errProgress.HasError = true;
                    worker.ReportProgress(0, errProgress);
                    e.Result = false;
                    return;
                }
                #endregion

                // Pauses 100 milliseconds after the copy finishes and before verification starts.
                System.Threading.Thread.Sleep(100);

                #region Worker : Verify Files in USB drive
                ProgressInfo verifyFileProgress = new ProgressInfo(PROGRESS_STAGE.VERIFY_FILE);
                verifyFileProgress.Percentage = 0;
                worker.ReportProgress(0, verifyFileProgress);

                // Worker : Verify Files
                if (!VerifyManager.Worker_VerifyFiles(worker, pairList))
                {
                    // Verification reads back the same pairList, so whatever was added to the copy
                    // list, Info.dat included, is also checked.
                    ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.VERIFY_FILE);
                    errProgress.HasError = true;
                    worker.ReportProgress(0, errProgress);
                    e.Result = false;
                    return;
                }

                #endregion

                // Losing the drive letter is not fatal: a failure only sets HasError on this
                // stage's report, and the job still goes on to record success.
                ProgressInfo removeDrvLetterProgress = new ProgressInfo(PROGRESS_STAGE.REMOVE_DRIVE_LETTER);
                removeDrvLetterProgress.Percentage = 100;
                if (!DiskManager.RemoveDriveLetter(driveLetter, worker))
                {
                    removeDrvLetterProgress.HasError = true;
                }
                worker.ReportProgress(100, removeDrvLetterProgress);

                // Add flag
                RecoveryMediaRequirement media = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE);
                // The status is set in memory first and then written to the machine; the piece
                // number 1 is what marks the stick as made.
                RecoveryMediaCreationStatusManager.SetStatus(media, 1);
                RecoveryMediaCreationStatusManager.WriteStatusToMachine();

                e.Result = true;
            }
            catch (Exception ex)
            {
                // An exception skips the HasError progress reports, so the UI learns of it only
                // through the false result and the log.
                string callerFunc = string.Format("Director.Worker_CreateRecoveryFlashDrive");
                LogManager.LogException(callerFunc, ex);

                e.Result = false;
            }
            finally
            {
                // The finally also runs on each early return inside the try, so the Info.dat temp
                // file is deleted on every path, including the failure paths.
                if (System.IO.File.Exists(mediaInfoFilePathName))
                {
                    System.IO.File.Delete(mediaInfoFilePathName);
                }
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_CreateRecoveryUSBDrive - End"));
        }
        #endregion
        #endregion

        #region Create Recovery Disk
        #region Worker
        /// <summary>
        /// The completed handler reads these results from Worker_CreateRecoveryDisk: SUCCESS is 1
        /// and the negative values name the stage that failed, -1 for splitting, -2 for burning, -3
        /// for verifying.
        /// </summary>
        public enum E_REPORT { SUCCESS = 1, FAIL = 0, FAIL_SPLITING = -1, FAIL_BURNING = -2, FAIL_VERIFYING = -3, }
        /// <summary>
        /// Produces one disc of a recovery set per call. Piece 1 carries the image files, Info.dat
        /// and a boot image, split pieces carry Data.bin, and the last piece carries the factory
        /// update files. The steps are lock, split, burn, lock again, verify, record the piece,
        /// unlock, clean up and eject. Each failure path ejects the disc, deletes its own temp
        /// files, reports HasError and returns a negative E_REPORT.
        /// </summary>
        public static void Worker_CreateRecoveryDisk(object sender, DoWorkEventArgs e)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_CreateRecoveryDisk - Start"));

            // A missing or wrong sender returns before anything is logged or locked, and leaves
            // e.Result null instead of an E_REPORT.
            if (sender == null) { return; }
            if (!(sender is BackgroundWorker)) { return; }

            BackgroundWorker worker = sender as BackgroundWorker;
            int i = 0;
            // e.Argument must be a list holding an int piece number starting at 1, the
            // RecoveryMediaRequirement and the bare drive letter, in that order. These casts sit
            // outside any try, so a wrong list throws out of DoWork, and BackgroundWorker hands
            // that exception to the completed handler as Error.
            List<object> argList = (List<object>)e.Argument;
            int nthPiece = (int)argList[i++];
            RecoveryMediaRequirement mediaRequirement = (RecoveryMediaRequirement)argList[i++];
            string driveLetter = (string)argList[i++];

            // Queries WMI for every optical drive and logs the device details of the one matching
            // the target letter; the burn does not depend on this and it only goes to the log.
            ManagementObjectSearcher odds = new ManagementObjectSearcher("Select * from Win32_CDROMDrive");
            foreach (ManagementObject odd in odds.Get())
            {
                // WMI's Drive value looks like "E:", so its first character is compared to the
                // bare letter passed in.
                string currDrvLetter = odd["Drive"].ToString().Substring(0, 1);
                if (driveLetter == currDrvLetter)
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("[--DVD device info--]"));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Drive Letter = " + currDrvLetter));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Description = " + odd["Description"]));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Name = " + odd["Name"]));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Manufacturer = " + odd["Manufacturer"]));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  MediaType = " + odd["MediaType"]));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  MfrAssignedRevisionLevel = " + odd["MfrAssignedRevisionLevel"]));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Status = " + odd["Status"]));
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  VolumeSerialNumber = " + odd["VolumeSerialNumber"]));
                }
            }
            
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  [IN] nthPiece = {0}", nthPiece));
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  [IN] mediaRequirement(MediaType = {0}, MediaCount = {1}, OnlyFactoryUpdateInLastPiece = {2})", mediaRequirement.MediaType, mediaRequirement.MediaCount, mediaRequirement.OnlyFactoryUpdateInLastPiece));
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  [IN] driveLetter = {0}", driveLetter));

            String splittedFilePathName = "";
            string mediaInfoFilePathName = "";

            try
            {
                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("LockRecorder({0}:\\)", driveLetter));
                // A failed lock is only logged and the job goes on to split and burn; this try
                // never changes e.Result.
                int resultLock = RecorderManager.LockRecorder(string.Format(@"{0}:\", driveLetter));
                if (resultLock != 0)
                {
                    throw new Exception("Lock ODD fails.");
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);
            }

            // Worker : Split Files
            ProgressInfo splitFileProgress = new ProgressInfo(PROGRESS_STAGE.SPLIT_FILE);
            // The split stage is reported at 0 before the temp files are built, so the UI moves on
            // from waiting even for pieces that need no split.
            worker.ReportProgress(0, splitFileProgress);
            #region Worker : Split Files
            List<FilePairing> pairList = null;
            try
            {
                // Create Media Info File
                if (nthPiece == 1)
                {
                    // Only piece 1 gets Info.dat, so only the first disc carries the media
                    // description.
                    mediaInfoFilePathName = System.IO.Path.GetTempFileName();
                    RecoveryMediaInfoManager.GenerateInfoDat(mediaRequirement, mediaInfoFilePathName);
                }

                if (nthPiece == 1)
                {
                    // Piece 1 also reports the WAITING_FOR_MEDIA stage as complete; later pieces
                    // do not report it.
                    ProgressInfo p = new ProgressInfo(PROGRESS_STAGE.WAITING_FOR_MEDIA);
                    p.Percentage = 100;
                    worker.ReportProgress(100, p);
                }

                // Split Image If Needed 
                int mediaCapacity = ConfigManager.MediaInfo.GetMediaCapacity(mediaRequirement.MediaType);
                bool isSplitNeeded = false;
                // Splitting is needed only for a set of more than one disc. With MediaCount 3,
                // pieces 1 and 2 always split, and piece 3 splits only when
                // OnlyFactoryUpdateInLastPiece is false; with MediaCount 1 nothing is split.
                if (mediaRequirement.MediaCount > 1)
                {
                    if (nthPiece != mediaRequirement.MediaCount)
                    {
                        isSplitNeeded = true;
                    }
                    else
                    {
                        if (mediaRequirement.OnlyFactoryUpdateInLastPiece == false)
                        {
                            isSplitNeeded = true;
                        }
                    }
                }
                if (isSplitNeeded)
                {
                    splittedFilePathName = System.IO.Path.GetTempFileName();
                    // The splitter gets the base image path, the temp target, the constant 500L,
                    // the media capacity and the piece number, and writes only this piece's part
                    // into the temp file; a false ends up in the split failure path.
                    if (!SplitMergeManager.Worker_SplitFile(worker, RecoveryPartitionManager.BaseWimPathName, splittedFilePathName, 500L, mediaCapacity, nthPiece))
                    {
                        throw new Exception("Splitting File Fails.");
                    }
                }

                // Get image copy list
                pairList = new List<FilePairing>();

                // if First piece, copy important image files to ODD
                if (nthPiece == 1)
                {
                    // The first disc gets the image copy list, with its flag true whenever the set
                    // has more than one disc, plus Info.dat at the disc root.
                    List<FilePairing> newPairFiles = RecoveryPartitionManager.GetImageCopyList(mediaRequirement.MediaCount != 1);
                    pairList.AddRange(newPairFiles);

                    FilePairing newPairInfoFile = new FilePairing(mediaInfoFilePathName, @"\Info.dat");
                    pairList.Add(newPairInfoFile);
                }

                // if could split, copy splitted file into ODD
                if (System.IO.File.Exists(splittedFilePathName))
                {
                    // Data.bin is added only when the split produced a temp file; pieces that
                    // skipped splitting have no such file and carry no Data.bin.
                    string targetPathName = string.Format("\\Data.bin");
                    FilePairing pairFileSplitted = new FilePairing(splittedFilePathName, targetPathName, FileAttributes.Normal);
                    pairList.Add(pairFileSplitted);
                }

                // if last piece, copy files in Factory Update Folder
                if (nthPiece == mediaRequirement.MediaCount)
                {
                    // The factory update files are burned only on the last disc, under a
                    // FactoryUpdate folder; for a one-disc set that is the same disc as piece 1.
                    List<FilePairing> pairListFactory = RecoveryPartitionManager.GetFactoryUpdateFileList(@"\FactoryUpdate\");
                    pairList.AddRange(pairListFactory);
                }

                // Show Debug Info
                long pairSize = 0;
                foreach (FilePairing fp in pairList)
                {
                    // FileInfo.Length throws FileNotFoundException when a source file is missing,
                    // so a missing copy source lands in the catch below and is reported as a split
                    // failure before any burn starts.
                    FileInfo fi = new FileInfo(fp.SourcePathName);
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    + {0} MB   ( {1} )", UnitConvert.ByteToMB(fi.Length), fp.TargetPathName));
                    pairSize += fi.Length;
                }
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  size = {0}", UnitConvert.ByteToMB(pairSize)));
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);

                #region Unlock and Eject Disk
                // The recorder is unlocked and the tray ejected so the disc is released even
                // though nothing was burned.
                RecorderManager.UnlockRecorder(string.Format(@"{0}:\", driveLetter));
                RecorderManager.EjectRecorder(driveLetter);
                #endregion

                ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.SPLIT_FILE);
                errProgress.HasError = true;
                worker.ReportProgress(0, errProgress);
                // The split stage's catch also covers building the copy list, so any failure
                // before burning is reported as FAIL_SPLITING.
                e.Result = E_REPORT.FAIL_SPLITING;

                // Each failure path deletes the split and Info.dat temp files itself, because it
                // returns before the cleanup at the end of the method.
                if (System.IO.File.Exists(splittedFilePathName))
                {
                    System.IO.File.Delete(splittedFilePathName);
                }
                if (System.IO.File.Exists(mediaInfoFilePathName))
                {
                    System.IO.File.Delete(mediaInfoFilePathName);
                }

                return;
            }
            #endregion

            // Worker : Burn Disk
            ProgressInfo burnDiskProgress = new ProgressInfo(PROGRESS_STAGE.BURN_DISC);
            burnDiskProgress.Percentage = 0;
            worker.ReportProgress(0, burnDiskProgress);
            #region Worker : Burn Disk
            try
            {
                // The volume label names the piece and the set size, for example "RecoveryDisc 2
                // of 3".
                string disk_label = string.Format("RecoveryDisc {0} of {1}", nthPiece, mediaRequirement.MediaCount);
                string bootimage_net_pathname = "";
                if (nthPiece == 1)
                {
                    // Only piece 1 gets a boot image path, etfsboot.com taken from the application
                    // directory; the other pieces pass an empty path to BurnDisc.
                    bootimage_net_pathname = string.Format(@"{0}etfsboot.com", AppDomain.CurrentDomain.BaseDirectory);
                }

                RecorderManager.SetDenyRedundancy(false);
                // BurnDisc returns an exit code; anything but 0 is turned into an exception so
                // that the single catch handles both thrown errors and a bad code.
                int resultBurning = RecorderManager.BurnDisc(worker, driveLetter, disk_label, pairList, bootimage_net_pathname);
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  ExitCode = {0}", resultBurning));

                if (resultBurning != 0)
                {
                    throw new Exception("Burning Disc Fails.");
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);

                #region Eject Disk
                // After a failed burn the disc is ejected without the unlock call that the split
                // and verify failure paths make.
                RecorderManager.EjectRecorder(driveLetter);
                #endregion

                ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.BURN_DISC);
                errProgress.HasError = true;
                worker.ReportProgress(0, errProgress);
                e.Result = E_REPORT.FAIL_BURNING;

                if (System.IO.File.Exists(splittedFilePathName))
                {
                    System.IO.File.Delete(splittedFilePathName);
                }
                if (System.IO.File.Exists(mediaInfoFilePathName))
                {
                    System.IO.File.Delete(mediaInfoFilePathName);
                }

                return;
            }
            #endregion

            try
            {
                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("LockRecorder({0}:\\)", driveLetter));
                // The recorder is locked again before verifying; as with the first lock, a failure
                // is only logged.
                int resultLock = RecorderManager.LockRecorder(string.Format(@"{0}:\", driveLetter));
                if (resultLock != 0)
                {
                    throw new Exception("Lock ODD fails.");
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);
            }

            // Worker : Verify Files
            ProgressInfo verifyFileProgress = new ProgressInfo(PROGRESS_STAGE.VERIFY_FILE);
            verifyFileProgress.Percentage = 0;
            worker.ReportProgress(0, verifyFileProgress);
            #region Worker : Verify Files
            try
            {
                // Unlike the stick job, verification here also gets the drive letter, because the
                // disc targets in pairList are root-relative paths such as "\Data.bin".
                bool resultVerifying = VerifyManager.Worker_VerifyFiles(worker, pairList, driveLetter);
                if (!resultVerifying)
                {
                    throw new Exception("Verifying Disc Fails.");
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);

                #region Unlock and Eject Disk
                // The split and verify failure paths unlock before ejecting, because the recorder
                // was locked at the start and again just before verification.
                RecorderManager.UnlockRecorder(string.Format(@"{0}:\", driveLetter));
                RecorderManager.EjectRecorder(driveLetter);
                #endregion

                ProgressInfo errProgress = new ProgressInfo(PROGRESS_STAGE.VERIFY_FILE);
                errProgress.HasError = true;
                worker.ReportProgress(0, errProgress);
                e.Result = E_REPORT.FAIL_VERIFYING;

                if (System.IO.File.Exists(splittedFilePathName))
                {
                    System.IO.File.Delete(splittedFilePathName);
                }
                if (System.IO.File.Exists(mediaInfoFilePathName))
                {
                    System.IO.File.Delete(mediaInfoFilePathName);
                }

                return;
            }
            #endregion

            // Burning is finished
            RecoveryMediaCreationStatusManager.SetStatus(mediaRequirement, nthPiece);
            // The piece number is recorded and written to the machine only after verification has
            // passed, so a failed disc never counts as done.
            RecoveryMediaCreationStatusManager.WriteStatusToMachine();

            #region Finally : Unlock Recorder
            try
            {
                // Unlocking, deleting the temp files and ejecting each sit in their own try, so a
                // failure in one still lets the later steps run.
                int resultUnlock = RecorderManager.UnlockRecorder(string.Format(@"{0}:\", driveLetter));
                if (resultUnlock != 0)
                {
                    throw new Exception("Unlock ODD fails.");
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);
            }
            #endregion

            #region Finally : Remove Splitted Image file
            try
            {
                // These are the same two temp files the failure paths delete; on this path they
                // outlive the burn and verification, which read from them.
                if (System.IO.File.Exists(splittedFilePathName))
                {
                    System.IO.File.Delete(splittedFilePathName);
                }
                if (System.IO.File.Exists(mediaInfoFilePathName))
                {
                    System.IO.File.Delete(mediaInfoFilePathName);
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);
            }
            #endregion
 
            #region Finally : Eject Disk
            try
            {
                // The eject code is checked only after the two-second wait, so the pause happens
                // whether or not the eject worked.
                int resultEject = RecorderManager.EjectRecorder(driveLetter);

                // The drive needs time to settle after the eject.
                System.Threading.Thread.Sleep(2000);

                if (resultEject != 0)
                {
                    throw new Exception("Eject Recorder Fails.");
                }
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_CreateRecoveryDisk");
                LogManager.LogException(callerFunc, ex);
            }
            #endregion

            // SUCCESS is set even when the unlock, temp cleanup or eject failed, since those
            // failures were only logged.
            e.Result = E_REPORT.SUCCESS;

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_CreateRecoveryDisk - End"));
        }
        #endregion
        #endregion

        #region Detect Optical Disk Drive(ODD) Inserted Media
        #region Public
        /// <summary>
        /// Looks at every drive on the machine and returns in e.Result a list with one entry per
        /// usable target; each entry is itself a list of the bare drive letter, the DriveType and a
        /// DISC_TYPE. Sticks qualify by total disk size, optical drives only with a blank, writable
        /// DVD±R or DVD±R DL inside; with no match the result is an empty list, never null.
        /// </summary>
        public static void Worker_DetectInsertedMedia(object sender, DoWorkEventArgs e)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_DetectInsertedMedia - Start"));
            List<object> argList = new List<object>();
            String driveLetter;
            BurnLibrary.Info.DiscInfo discInfoTemp;
            int resultGetDiscInfo;

            // Get All Drives
            System.IO.DriveInfo[] driveInfos = System.IO.DriveInfo.GetDrives();

            foreach (var driveInfo in driveInfos)
            {
                // The root directory string starts with the letter, so "E:\" becomes "E".
                driveLetter = driveInfo.RootDirectory.ToString().Substring(0, 1);

                switch (driveInfo.DriveType)
                {
                    #region USB Flash Drive
                    // A removable drive is skipped silently when either its partition or its disk
                    // size cannot be read.
                    case System.IO.DriveType.Removable:

                        int diskID, partID;
                        long partSize;
                        bool partActive;
                        bool hasExtended;
                        if (!DiskManager.GetPartitionInfo(driveLetter, out diskID, out partID, out partSize, out partActive, out hasExtended))
                        {
                            break;
                        }

                        long diskSize = 0;
                        if (!DiskManager.GetDiskInfo(diskID, out diskSize))
                        {
                            break;
                        }

                        long sizeNeeded = 0;

                        // Size of Account netImage
                        sizeNeeded += RecoveryPartitionManager.GetImageSizeInByte(false);

                        // Size of Factory Update file(s)
                        sizeNeeded += RecoveryPartitionManager.GetFactorySizeInByte();

                        // System pairtition formatted will be in 100 MB
                        sizeNeeded += UnitConvert.MBToByte(100);

                        // Compares the needed bytes to the size of the whole disk rather than the
                        // partition, because the stick job wipes every partition first. For
                        // example a 9,000 MB image, 400 MB of factory files and the 100 MB system
                        // partition need 9,500 MB, which an 8,000 MB stick cannot hold.
                        if (sizeNeeded <= diskSize)
                        {
                            List<object> objectList = new List<object>();
                            objectList.Add(driveLetter);
                            objectList.Add(driveInfo.DriveType);
                            // Sticks carry DISC_TYPE.DEVICE_DEFAULT in the third slot, so every
                            // entry has the same three-item shape as the disc entries.
                            objectList.Add(DISC_TYPE.DEVICE_DEFAULT);
                            argList.Add(objectList);
                            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  match flash drive is found"));
                        }

                        break;
                    #endregion

                    #region ODD
                    // DiscManager must report success, return an info object, and describe a
                    // blank, writable disc; any other state skips the drive.
                    case System.IO.DriveType.CDRom:
                        discInfoTemp = null;
                        resultGetDiscInfo = DiscManager.GetDiscInfo(driveLetter, out discInfoTemp);
                        if (resultGetDiscInfo != 0 || discInfoTemp == null) { break; }
                        if (discInfoTemp.IsEmpty == false) { break; }
                        if (discInfoTemp.IsWritable == false) { break; }

                        // Single-layer and dual-layer DVD recordables are accepted and keep their
                        // exact DISC_TYPE in the entry; any other disc type, BD included, is left
                        // out even when blank.
                        switch (discInfoTemp.Type)
                        {
                            case DISC_TYPE.DVD_PLUS_R:
                            case DISC_TYPE.DVD_MINUS_R:
                                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  match DVD is found"));
                                List<object> objectList = new List<object>();
                                objectList.Add(driveLetter);
                                objectList.Add(driveInfo.DriveType);
                                objectList.Add(discInfoTemp.Type);
                                argList.Add(objectList);
                                break;
                            case DISC_TYPE.DVD_PLUS_R_DL:
                            case DISC_TYPE.DVD_MINUS_R_DL:
                                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  match DVD-DL is found"));
                                List<object> objectDlList = new List<object>();
                                objectDlList.Add(driveLetter);
                                objectDlList.Add(driveInfo.DriveType);
                                objectDlList.Add(discInfoTemp.Type);
                                argList.Add(objectDlList);
                                break;
                            default:
                                break;
                        }
                        break;
                    #endregion
                }
            }
            // The list is set outside any try, so an exception from a drive query escapes DoWork
            // rather than returning a partial list.
            e.Result = argList;

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_DetectInsertedMedia - End"));
        }
        #endregion
        #endregion
        
        #region Get Recovery Media Requirement
        #region Public
        /// <summary>
        /// Fills e.Result with one RecoveryMediaRequirement for each media kind in a fixed order:
        /// USB flash drive, DVD, DVD-DL, BD. The order is the order the caller receives; if a
        /// constructor throws, the error is logged and e.Result stays null.
        /// </summary>
        public static void Worker_GetRecoveryMediaRequirement(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<RecoveryMediaRequirement> argList = new List<RecoveryMediaRequirement>();

                #region USB Flash Drive
                {
                    RecoveryMediaRequirement temp = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE);
                    argList.Add(temp);
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("Add USB Flash Drive to support list"));
                }
                #endregion

                #region DVD
                {
                    RecoveryMediaRequirement temp = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.DVD);
                    argList.Add(temp);
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("Add DVD to support list"));
                }
                #endregion

                #region DVD-DL
                {
                    RecoveryMediaRequirement temp = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL);
                    argList.Add(temp);
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("Add DVD DL to support list"));
                }
                #endregion

                #region BD
                {
                    RecoveryMediaRequirement temp = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.BD);
                    argList.Add(temp);
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("Add BD to support list"));
                }
                #endregion

                e.Result = argList;
            }
            catch (Exception ex)
            {
                string callerFunc = string.Format("Director.Worker_GetRecoveryMediaRequirement");
                LogManager.LogException(callerFunc, ex);
            }
        }
        #endregion
        #endregion
        
        #region Detect optical disk media
        #region Public

        /// <summary>
        /// The argument list must hold the drive-letter mask as a uint and the added flag as a bool.
        /// e.Result is drive letter, DriveType, DISC_TYPE, the added flag and tray-empty flag, in that
        /// order.
        /// </summary>
        public static void Worker_DetectMedia(object sender, DoWorkEventArgs e)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_DetectMedia - Start"));
            if (sender == null) { return; }
            if (!(sender is BackgroundWorker)) { return; }

            try
            {
                List<object> argList = (List<object>)e.Argument;
                uint driveLetterMask = (uint)argList[0];
                bool isAdded = (bool)argList[1];

                String driveLetter;
                System.IO.DriveType drvType;
                BurnLibrary.Info.DISC_TYPE discType;
                // GetDeviceInfo turns the changed-drive mask and the added flag into a drive
                // letter, its DriveType and the DISC_TYPE that are passed back unchanged.
                DiskManager.GetDeviceInfo(driveLetterMask, isAdded, out driveLetter, out drvType, out discType);

                int resultRecorderAvailable = 0;
                bool isTray_empty = false;
                bool isLocked = false;

                // resultRecorderAvailable starts at 0, so IsRecorderAvailable is always called;
                // the tray is checked only when that call returns 0 and reports the recorder as
                // locked.
                if (resultRecorderAvailable == 0)
                {
                    resultRecorderAvailable = RecorderManager.IsRecorderAvailable(driveLetter, out isLocked);
                }

                if (resultRecorderAvailable == 0)
                {
                    if (isLocked)
                    {
                        // When the tray is not checked, isTray_empty stays false in the result.
                        resultRecorderAvailable = RecorderManager.IsDiscInserted(driveLetter, out isTray_empty);
                    }
                }

                List<object> objectList = new List<object>();
                objectList.Add(driveLetter);
                objectList.Add(drvType);
                objectList.Add(discType);
                objectList.Add(isAdded);
                objectList.Add(isTray_empty);
                e.Result = objectList;
            }
            catch (Exception ex)
            {
                // On an exception, including a bad argument cast, the result stays null and the
                // handler must allow for that.
                string callerFunc = string.Format("Director.Worker_DetectMedia");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_DetectMedia - End"));
        }
        #endregion
        #endregion

        #region Microsoft Studio
        #region Public
        /// <summary>
        /// Starts the configured system restore program without waiting for it and without a shell;
        /// if the file is missing nothing starts and nothing is logged apart from the start and end
        /// lines.
        /// </summary>
        public static void Worker_RunMSSystemRecovery(object sender, DoWorkEventArgs args)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunMSSystemRecovery - Start"));

            try
            {
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.MicrosoftSystemRestore.ExePath;
                cStartInfo.UseShellExecute = false;

                

                if (File.Exists(cStartInfo.FileName))
                {
                    Process process = new Process();
                    process.StartInfo = cStartInfo;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RunMSSystemRecovery");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunMSSystemRecovery - End"));
        }
        #endregion
        #endregion
        
        #region Microsoft Studio
        #region Public
        /// <summary>
        /// Same pattern as Worker_RunMSSystemRecovery, but with the backup-and-restore path and its
        /// configured arguments; the process runs on its own after Start.
        /// </summary>
        public static void Worker_RunMSBackupAndRestore(object sender, DoWorkEventArgs args)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunMSBackupAndRestore - Start"));

            try
            {
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.MicrosoftBackupAndRestore.ExePath;
                cStartInfo.Arguments = ConfigManager.MicrosoftBackupAndRestore.Arguments;
                cStartInfo.UseShellExecute = false;



                if (File.Exists(cStartInfo.FileName))
                {
                    Process process = new Process();
                    process.StartInfo = cStartInfo;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RunMSBackupAndRestore");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunMSBackupAndRestore - End"));
        }
        #endregion
        #endregion
        #region Run Computer Checkup
        #region Public
        /// <summary>
        /// Starts the support-assistant executable from ConfigManager without arguments, only when
        /// the file exists; e.Result is never set.
        /// </summary>
        public static void Worker_RunComputerCheckup(object sender, DoWorkEventArgs args)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunComputerCheckup - Start"));

            try
            {
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.HPSupportAssistant.ExePath;
                cStartInfo.UseShellExecute = false;

                if (File.Exists(cStartInfo.FileName))
                {
                    Process process = new Process();
                    process.StartInfo = cStartInfo;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RunComputerCheckup");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunComputerCheckup - End"));
        }
        #endregion
        #endregion
        #region Run Get Assistance
        #region Public
        /// <summary>
        /// Starts the same executable as Worker_RunComputerCheckup, adding the argument "/L
        /// GetAssist"; it also returns at once without waiting.
        /// </summary>
        public static void Worker_RunHPGetAssistance(object sender, DoWorkEventArgs args)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunHPGetAssistance - Start"));

            try
            {
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.HPSupportAssistant.ExePath;
                cStartInfo.Arguments = "/L GetAssist";
                cStartInfo.UseShellExecute = false;

                if (File.Exists(cStartInfo.FileName))
                {
                    Process process = new Process();
                    process.StartInfo = cStartInfo;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RunHPGetAssistance");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunHPGetAssistance - End"));
        }
        #endregion
        #endregion
        #region Open Contact IXVEVO Website
        #region Public
        /// <summary>
        /// Passes the configured contact URL straight to Process.Start; any failure to open it is
        /// logged and swallowed, and e.Result is not set.
        /// </summary>
        public static void Worker_OpenContactHPWebsite(object sender, DoWorkEventArgs args)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_OpenContactHPWebsite - Start"));

            try
            {
                // Open Browser
                System.Diagnostics.Process.Start(ConfigManager.ContactHP.URL);
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_OpenContactHPWebsite");
                LogManager.LogException(callerFunc, ex);
            }
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_OpenContactHPWebsite - End"));
        }
        #endregion
        #endregion
        #region Reinstall Software
        #region Public
        /// <summary>
        /// e.Argument must be a SoftwareEntry; the install result from CommandManager is passed
        /// through as e.Result, and an exception, including a bad cast, leaves it null.
        /// </summary>
        public static void Worker_InstallSoftware(object sender, DoWorkEventArgs e)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_InstallSoftware - Start"));

            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                SoftwareEntry software = (SoftwareEntry)e.Argument;
                e.Result = CommandManager.Worker_InstallSoftware(worker, software);
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_InstallSoftware");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_InstallSoftware - End"));
        }

        /// <summary>
        /// Returns the SoftwareManager list as the result; the worker is passed along so the query
        /// can report progress.
        /// </summary>
        public static void Worker_QuerySoftware(object sender, DoWorkEventArgs args)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                args.Result = SoftwareManager.Worker_QuerySoftware(worker);
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_QuerySoftware");
                LogManager.LogException(callerFunc, ex);
            }
        }

        /// <summary>
        /// Writes a comma-separated list of the detected software to the given path. Unless
        /// isSilent is true it asks before starting and offers to show the file afterwards; a No at
        /// the first prompt ends the method with nothing written.
        /// </summary>
        public static void GenerateSwReinstallReport(String outputFilePathName, bool isSilent)
        {
            #region User Confirmation
            if (isSilent == false)
            {
                string str = "";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Start to generate software component report?");
                sb.AppendLine("");
                sb.AppendLine(string.Format("Output to File \"{0}\"", outputFilePathName));
                str = sb.ToString();
                MessageBoxResult mbResult = System.Windows.MessageBox.Show(str, TranslationManager.GetString(117), MessageBoxButton.YesNo);

                if (mbResult != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            #endregion

            // The folder is created when missing, then re-read with Refresh, because DirectoryInfo
            // caches Exists and would still say false after Create.
            String dirName = System.IO.Path.GetDirectoryName(outputFilePathName);
            String fileName = System.IO.Path.GetFileName(outputFilePathName);
            DirectoryInfo dirInfo = new DirectoryInfo(dirName);

            if (dirInfo.Exists == false)
            {
                dirInfo.Create();
            }

            dirInfo.Refresh();
            if (dirInfo.Exists == false)
            {
                // When the folder still does not exist the user is told, even in silent mode, and
                // no file is written.
                string str = string.Format("Unable to create folder \"{0}\"", dirName);
                MessageBox.Show(str);
                return;
            }


            // This worker is never run; it is only handed to the query, which therefore runs
            // synchronously on the calling thread.
            BackgroundWorker worker = new BackgroundWorker();
            List<SoftwareEntry> swList = SoftwareManager.Worker_QuerySoftware(worker);
            StringBuilder sb2 = new StringBuilder();
            // The header has eight columns; each row below must produce the same eight, which is
            // why the no-CVA branch pads with six empty fields.
            sb2.AppendFormat("Root Folder");
            sb2.AppendFormat(", Identified CVA");
            sb2.AppendFormat(", Title");
            sb2.AppendFormat(", Vendor Ver");
            sb2.AppendFormat(", Type");
            sb2.AppendFormat(", SilentInstall Exe");
            sb2.AppendFormat(", SilentInstall Para");
            sb2.AppendFormat(", Setup File Existance");
            sb2.AppendFormat("\r\n");

            foreach (SoftwareEntry sw in swList)
            {
                sb2.AppendFormat("{0}", sw.RootDir);
                sb2.AppendFormat(", {0}", sw.CvaPathName);

                // Entries without a CVA path keep only their root folder and the empty path; the
                // other fields are not read for them.
                if (sw.CvaPathName != "")
                {
                    sb2.AppendFormat(", {0}", sw.Title);
                    sb2.AppendFormat(", {0}", sw.VendorVer);
                    sb2.AppendFormat(", {0}", sw.SwType);
                    sb2.AppendFormat(", {0}", sw.SilentInstallExe);
                    sb2.AppendFormat(", {0}", sw.SilentInstallPara);
                    sb2.AppendFormat(", {0}", sw.IsSilentInstallExeExisting);
                }
                else
                {
                    sb2.AppendFormat(", , , , , , ");
                }

                sb2.AppendFormat("\r\n");
            }

            // Save to file
            if (File.Exists(outputFilePathName))
            {
                File.Delete(outputFilePathName);
            }
            // Any old file is deleted first so that FileMode.CreateNew cannot fail on an existing
            // file; the StreamWriter takes over the stream and closes it when disposed.
            FileStream fs = new FileStream(outputFilePathName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            // ASCII encoding writes any non-ASCII character in a title or path as '?'.
            using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.ASCII))
            {
                sw.Write(sb2.ToString());
                sw.Flush();
                sw.Close();
            }

            #region User Confirmation
            if (isSilent == false)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Output File is Completed!");
                sb.AppendLine("");
                sb.AppendLine(string.Format("Locate \"{0}\" in Windows Explorer ?", outputFilePathName));
                var result = System.Windows.MessageBox.Show(sb.ToString(), TranslationManager.GetString(117), MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {

                    // explorer.exe with "/Select," opens the containing folder with the report
                    // file selected.
                    System.Diagnostics.Process.Start(new ProcessStartInfo()
                    {
                        FileName = "explorer.exe",
                        Arguments = string.Format("/Select,{0}", outputFilePathName)
                    });
                }
            }
            #endregion
        }
	#endregion
        #endregion
        #region Is Reinstall Software Enabled
        #region Public
        /// <summary>
        /// Always reports the feature as enabled; no check is made.
        /// </summary>
        public static void Worker_IsSoftwareReinstallEnabled(object sender, DoWorkEventArgs e)
        {
            e.Result = true;
        }
        #endregion
        #endregion
        #region Is Microsoft Backup and Restore Enabled
        #region Public
        /// <summary>
        /// Always reports true, whether or not the backup-and-restore executable exists.
        /// </summary>
        public static void Worker_IsMSBackupAndRestoreEnabled(object sender, DoWorkEventArgs e)
        {
            e.Result = true;
        }
        #endregion
        #endregion
        #region Is System Recovery Enabled
        #region Public
        /// <summary>
        /// Fails the system recovery feature in this order, stopping at the first match: no
        /// recovery partition, an active C: partition, a boot into the recovery partition already
        /// pending, or reagentc missing. Only the first two set a Reason; the last two leave it
        /// empty.
        /// </summary>
        public static void Worker_IsSystemRecoveryEnabled(object sender, DoWorkEventArgs e)
        {
            int diskID, partID;
            long partSize;
            bool isActive, hasExtended;
            // The bool returned here is ignored, so isActive holds whatever the call left in it
            // even when the lookup failed.
            DiskManager.GetPartitionInfo("C:\\", out diskID, out partID, out partSize, out isActive, out hasExtended);

            TestResultInfo myTestResult = new TestResultInfo();
            if (RecoveryPartitionManager.Exists == false)
            {
                myTestResult.IsPassed = false;
                myTestResult.Reason = TranslationManager.GetString(29);
            }

            else if (isActive == true)
            {
                myTestResult.IsPassed = false;
                myTestResult.Reason = TranslationManager.GetString(30);
            }

            else if (MachineManager.NextBootFromRP != false)
            {
                // NextBootFromRP is the flag Worker_RunSystemRecovery sets, so recovery cannot be
                // started twice before a restart.
                myTestResult.IsPassed = false;
            }

            else if(File.Exists(ConfigManager.REAgentC.ExePath) == false)
            {
                myTestResult.IsPassed = false;
            }
            e.Result = myTestResult;
        }
        #endregion
        #endregion
        #region Is MSSystemRecovery Enabled
        #region Public
        /// <summary>
        /// Fails only when the system restore executable is missing, and then gives translated
        /// string 31 as the reason.
        /// </summary>
        public static void Worker_IsMSSystemRestoreEnabled(object sender, DoWorkEventArgs e)
        {
            TestResultInfo myTestResult = new TestResultInfo();
            if (File.Exists(ConfigManager.MicrosoftSystemRestore.ExePath) == false)
            {
                myTestResult.IsPassed = false;
                myTestResult.Reason = TranslationManager.GetString(31);
            }

            e.Result = myTestResult;
        }
        #endregion
        #endregion
        #region Is Computer Checkup Enabled
        #region Public
        /// <summary>
        /// Fails with translated string 32 when MachineManager reports the support assistant
        /// missing; otherwise the result is left as constructed.
        /// </summary>
        public static void Worker_IsComputerCheckupEnabled(object sender, DoWorkEventArgs e)
        {
            TestResultInfo myTestResult = new TestResultInfo();
            if (MachineManager.IsHPSupportAssistanceExisting == false)
            {
                myTestResult.IsPassed = false;
                myTestResult.Reason = TranslationManager.GetString(32);
            }

            e.Result = myTestResult;
        }
        #endregion
        #endregion
        #region Is IXVEVO Get Assist Enabled
        #region Public
        /// <summary>
        /// Returns a plain bool rather than a TestResultInfo: true exactly when the support
        /// assistant exists.
        /// </summary>
        public static void Worker_IsGetAssistanceEnabled(object sender, DoWorkEventArgs e)
        {
            if (MachineManager.IsHPSupportAssistanceExisting == false)
            {
                e.Result = false;
            }
            else
            {
                e.Result = true;
            }
        }
        #endregion
        #endregion
        #region Is Get Assistance Showing
        #region Public
        /// <summary>
        /// Uses the same test as Worker_IsGetAssistanceEnabled, so the feature is shown and enabled
        /// together.
        /// </summary>
        public static void Worker_IsGetAssistanceShowing(object sender, DoWorkEventArgs e)
        {
            if (MachineManager.IsHPSupportAssistanceExisting == false)
            {
                e.Result = false;
            }
            else
            {
                e.Result = true;
            }
        }
        #endregion
        #endregion
        #region Open Contact IXVEVO Info Enabled
        #region Public
        /// <summary>
        /// Always true; whether the contact entry appears is decided by
        /// Worker_IsContactInfoShowing.
        /// </summary>
        public static void Worker_IsContactInfoEnabled(object sender, DoWorkEventArgs e)
        {
            e.Result = true;
        }
        #endregion
        #endregion
        #region Is Contact Info Showing
        #region Public
        /// <summary>
        /// The inverse of Worker_IsGetAssistanceShowing: contact info is shown only when the
        /// support assistant is absent, so exactly one of the two appears.
        /// </summary>
        public static void Worker_IsContactInfoShowing(object sender, DoWorkEventArgs e)
        {
            if (MachineManager.IsHPSupportAssistanceExisting == true)
            {
                e.Result = false;
            }
            else
            {
                e.Result = true;
            }
        }
        #endregion
        #endregion
        #region Is Create Recovery Media Enabled
        #region Public
        /// <summary>
        /// Runs three checks and returns at the first failure: the configured DLL must exist, a
        /// recovery partition must exist, and no restore flag may be set. Only the missing
        /// partition case sets a Reason, translated string 658.
        /// </summary>
        public static void Worker_IsCreateRecoveryMediaEnabled(object sender, DoWorkEventArgs e)
        {
            TestResultInfo myTestResult = new TestResultInfo();

            #region Check Dll
            if (File.Exists(ConfigManager.Dll.FullPath) == false)
            {
                myTestResult.IsPassed = false;
                e.Result = myTestResult;
                return;
            }
            #endregion
            #region Check Recovery Partition Existance
            if (RecoveryPartitionManager.Exists == false)
            {
                myTestResult.IsPassed = false;
                myTestResult.Reason = TranslationManager.GetString(658);
                e.Result = myTestResult;
                return;
            }
            #endregion

            #region Check Restore Flag
            if (RecoveryPartitionManager.HasRestoreFlag)
            {
                myTestResult.IsPassed = false;
                e.Result = myTestResult;
                return;
            }
            #endregion

            e.Result = myTestResult;
        }
        #endregion
        #endregion
        #region Is Remove Recovery Partition Enabled
        #region Public
        /// <summary>
        /// Removal fails when no recovery partition exists, with translated string 29 as the
        /// reason, or when the tool partition, or the data partition if there is a second one, is
        /// active or cannot be queried; those failures set no reason.
        /// </summary>
        public static void Worker_IsRemoveRPEnabled(object sender, DoWorkEventArgs e)
        {
            TestResultInfo myTestResult = new TestResultInfo();

            #region Check Recovery Partition Existance
            if (RecoveryPartitionManager.Exists == false)
            {
                myTestResult.IsPassed = false;
                myTestResult.Reason = TranslationManager.GetString(29);
            }
            else
            {

                #region Check is Active of ToolDrive
                {
                    int diskID, partID;
                    long partSize;
                    bool isActive, hasExtended;
                    // The letter is turned into a root path such as "D:\" before the query.
                    if (!DiskManager.GetPartitionInfo(string.Format(@"{0}:\", RecoveryPartitionManager.ToolDriveLetter), out diskID, out partID, out partSize, out isActive, out hasExtended))
                    {
                        myTestResult.IsPassed = false;
                    }
                    else
                    {
                        if (isActive)
                        {
                            myTestResult.IsPassed = false;
                        }
                    }

                    // The same test runs for the second partition, and either failing makes the
                    // whole check fail.
                    if (RecoveryPartitionManager.Has2ndRecoveryPartition)
                    {
                        if (!DiskManager.GetPartitionInfo(string.Format(@"{0}:\", RecoveryPartitionManager.DataDriveLetter), out diskID, out partID, out partSize, out isActive, out hasExtended))
                        {
                            myTestResult.IsPassed = false;
                        }
                        else
                        {
                            if (isActive)
                            {
                                myTestResult.IsPassed = false;
                            }
                        }
                    }
                }
                #endregion

                

            }
            #endregion
            
            e.Result = myTestResult;
        }
        #endregion
        #endregion
        #region Run System Recovery
        #region Public
        /// <summary>
        /// Asks reagentc to start the recovery environment on the next boot, sets NextBootFromRP,
        /// then restarts the machine at once. The restart is attempted even when the reagentc step
        /// threw, and the method does not return to useful work afterwards.
        /// </summary>
        public static void Worker_RunSystemRecovery(object sender, DoWorkEventArgs e)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunSystemRecovery - Start"));

            try
            {
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.REAgentC.ExePath;
                // The reagentc window is hidden; only the exit code is logged, and it does not
                // stop the flag or the restart.
                cStartInfo.Arguments = "/boottore";
                cStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cStartInfo.CreateNoWindow = true;

                Process process = new Process();
                process.StartInfo = cStartInfo;
                process.Start();


                // Polls every 10 milliseconds until reagentc exits, so the flag and the restart
                // come only after it has finished.
                while (process.HasExited == false)
                {
                    System.Threading.Thread.Sleep(10);
                }

                int nExitCode = process.ExitCode;
                process.Close();
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Process close (ExitCode = {0})", nExitCode));

                // set flag
                MachineManager.NextBootFromRP = true;
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RunSystemRecovery");
                LogManager.LogException(callerFunc, ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RunSystemRecovery - End"));


            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("System Restart - Start"));
            try
            {
                ProcessStartInfo cStartInfo2 = new ProcessStartInfo();
                // "shutdown -r -t 0" restarts with no delay; errors from it are swallowed
                // silently.
                cStartInfo2.FileName = "shutdown";
                cStartInfo2.Arguments = "-r -t 0";
                cStartInfo2.WindowStyle = ProcessWindowStyle.Hidden;
                cStartInfo2.CreateNoWindow = true;
                Process process2 = new Process();
                process2.StartInfo = cStartInfo2;
                process2.Start();
            }
            catch (Exception)
            {

            }
        }
        #endregion
        #endregion
        #region Run Remove Partition
        #region Private
        /// <summary>
        /// Deletes one partition with a diskpart script. The partition number is the queried partID
        /// plus one, so the query and diskpart are assumed to count partitions one apart. When the
        /// query fails nothing is deleted.
        /// </summary>
        private static void RemovePartition(string drvLetter)
        {
            try
            {
                // With no recovery partition the method does nothing, so calling it with either
                // drive letter is harmless.
                if (!RecoveryPartitionManager.Exists)
                {
                    return;
                }

                // get rp partition info
                int diskID, partID;
                long partSize;
                bool isActive, hasExtended;
                if (!DiskManager.GetPartitionInfo(drvLetter, out diskID, out partID, out partSize, out isActive, out hasExtended))
                {
                    return;
                }
                
                // The extended partition flag is only logged; the partition number is computed the
                // same way either way.
                if (hasExtended)
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Has extended partition"));
                }
                else
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Has no extended partition"));
                }
               
                // For example a query result of 2 becomes "sel part 3" in the script.
                partID = partID + 1;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Root = {0}", RecoveryPartitionManager.ToolDriveLetter));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  DiskID = {0}", diskID));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  PartID = {0}", partID));
                

                // create mission guide file
                string missionGuideFileName = System.IO.Path.GetTempFileName();
                // The diskpart script goes into the temp file GetTempFileName created, written as
                // ASCII lines, with an empty line at the end.
                using (StreamWriter tempWriter = new StreamWriter(File.Open(missionGuideFileName, FileMode.OpenOrCreate), Encoding.ASCII))
                {
                    tempWriter.WriteLine(string.Format("sel disk {0}", diskID));
                    tempWriter.WriteLine(string.Format("sel part {0}", partID));
                    // "override" lets diskpart delete the selected partition even when its type
                    // would otherwise block the delete.
                    tempWriter.WriteLine(string.Format("del part override"));
                    tempWriter.WriteLine(string.Format(""));
                }

                // Configure start info
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.Diskpart.ExePath;
                // The script path is quoted so that a temp folder with spaces still reaches
                // diskpart as one argument; output is redirected so no console output appears.
                cStartInfo.Arguments = string.Format("/s \"{0}\"", missionGuideFileName);
                cStartInfo.UseShellExecute = false;
                cStartInfo.RedirectStandardOutput = true;
                cStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cStartInfo.CreateNoWindow = true;

                if (File.Exists(missionGuideFileName))
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  RP Removing start"));
                    
                    Process process = new Process();
                    process.StartInfo = cStartInfo;
                    process.Start();

                    // The 10-millisecond poll waits for diskpart to finish before the script file
                    // is deleted.
                    while (process.HasExited == false)
                    {
                        System.Threading.Thread.Sleep(10);
                    }

                    int nExitCode = process.ExitCode;
                    process.Close();
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Process close (ExitCode = {0})", nExitCode));
                    File.Delete(missionGuideFileName);
                }
                else
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("File \"{0}\" is not existing.", missionGuideFileName));
                }

                
            }
            catch (Exception ex)
            {
                // Errors are logged under the name of the public method, since this helper only
                // runs from Worker_RemoveRecoveryPartition.
                String callerFunc = string.Format("Director.Worker_RemoveRecoveryPartition");
                LogManager.LogException(callerFunc, ex);
            }
        }
        /// <summary>
        /// Disables the recovery environment, points its image at c:\windows\system32\recovery for
        /// the install in c:\windows, enables it again, then deletes the tool partition and, if
        /// there is a second one, the data partition. Each reagentc call has its own try, so a
        /// failure in one is logged and the next still runs; exit codes are only logged.
        /// </summary>
        public static void Worker_RemoveRecoveryPartition(object sender, DoWorkEventArgs e)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RemoveRecoveryPartition - Start"));

            try
            {
                // Configure start info
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.REAgentC.ExePath;
                // Disabling comes first so that the next call can point the recovery image at a
                // new place while it is not in use.
                cStartInfo.Arguments = "/disable";
                cStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cStartInfo.CreateNoWindow = true;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  ReAgentC Disabling"));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    Exe = {0}", cStartInfo.FileName));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    Arg = {0}", cStartInfo.Arguments));

                Process process = new Process();
                process.StartInfo = cStartInfo;
                process.Start();

                while (process.HasExited == false)
                {
                    System.Threading.Thread.Sleep(10);
                }

                int nExitCode = process.ExitCode;
                process.Close();
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Process close (ExitCode = {0})", nExitCode));
                
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RemoveRecoveryPartition");
                LogManager.LogException(callerFunc, ex);
            }

            try
            {
                // Configure start info
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.REAgentC.ExePath;
                // Sets the recovery image path inside the Windows folder, so the recovery
                // environment no longer needs the partitions deleted below.
                cStartInfo.Arguments = "/setreimage /path c:\\windows\\system32\\recovery /target c:\\windows";
                cStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cStartInfo.CreateNoWindow = true;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  ReAgentC Setting"));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    Exe = {0}", cStartInfo.FileName));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    Arg = {0}", cStartInfo.Arguments));

                Process process = new Process();
                process.StartInfo = cStartInfo;
                process.Start();

                while (process.HasExited == false)
                {
                    System.Threading.Thread.Sleep(10);
                }

                int nExitCode = process.ExitCode;
                process.Close();
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Process close (ExitCode = {0})", nExitCode));
                
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RemoveRecoveryPartition");
                LogManager.LogException(callerFunc, ex);
            }
            
            try
            {
                // Configure start info
                ProcessStartInfo cStartInfo = new ProcessStartInfo();
                cStartInfo.FileName = ConfigManager.REAgentC.ExePath;
                // Enabling again after the path change is meant to leave recovery working from the
                // Windows folder before any partition is deleted.
                cStartInfo.Arguments = "/enable";
                cStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cStartInfo.CreateNoWindow = true;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  ReAgentC Enabling"));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    Exe = {0}", cStartInfo.FileName));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    Arg = {0}", cStartInfo.Arguments));

                Process process = new Process();
                process.StartInfo = cStartInfo;
                process.Start();

                while (process.HasExited == false)
                {
                    System.Threading.Thread.Sleep(10);
                }

                int nExitCode = process.ExitCode;
                process.Close();
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Process close (ExitCode = {0})", nExitCode));
                
            }
            catch (Exception ex)
            {
                String callerFunc = string.Format("Director.Worker_RemoveRecoveryPartition");
                LogManager.LogException(callerFunc, ex);
            }
           
            // The tool partition goes first; RemovePartition queries the partition info at call
            // time, so the data partition's number is read after the first deletion rather than
            // before it.
            RemovePartition(RecoveryPartitionManager.ToolDriveLetter);
            if (RecoveryPartitionManager.Has2ndRecoveryPartition)
            {
                RemovePartition(RecoveryPartitionManager.DataDriveLetter);
            }
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("Director.Worker_RemoveRecoveryPartition - End"));
        }
        #endregion
        #endregion
        #region Eject ODD
        #region Public
        /// <summary>
        /// Returns silently unless e.Argument is a string, which should be a bare drive letter; the
        /// eject result is ignored and e.Result is never set.
        /// </summary>
        public static void Worker_EjectODD(object sender, DoWorkEventArgs e)
        {
            if (e.Argument == null) { return; }
            if (e.Argument is String == false) { return; }
            String driveLetter = e.Argument as string;
            RecorderManager.EjectRecorder(driveLetter);
        }
        #endregion
        #endregion
    }
}
