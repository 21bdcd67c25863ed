/*
 * Checks copying, verification and drive-letter decoding against real temporary files. Each test
 * gets its own instance, so the constructor builds a fresh folder holding three random source
 * files. Each file is paired with a full target path under a target folder that does not exist
 * yet, and Dispose deletes the whole folder. The workers are never started, so their progress
 * reports land one by one in a list that the test then inspects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BurnLibrary.Info;
using Mellaza.Managers;
using Mellaza.Units;
using Xunit;

namespace Mellaza.Tests
{
    public class DiskFileVerifyTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form keeps each instance's folder apart from any other run's, so no
        /// leftover file can satisfy a check.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "MellazaCopy" + Guid.NewGuid().ToString("N"));
        private readonly string _sourceDir;
        private readonly List<FilePairing> _pairs = new List<FilePairing>();

        public DiskFileVerifyTests()
        {
            _sourceDir = Path.Combine(_dir, "source");
            // Only the source tree is created; the target folders are left for the copy to create,
            // which is what the first test checks.
            Directory.CreateDirectory(Path.Combine(_sourceDir, "FactoryUpdate", "Drivers"));

            // Data.bin spans more than one 1 MB block.
            Random random = new Random(5);
            string[] names = { "Data.bin", Path.Combine("FactoryUpdate", "x.exe"), Path.Combine("FactoryUpdate", "Drivers", "y.inf") };
            int[] sizes = { 2500000, 3000, 10 };
            for (int i = 0; i < names.Length; i++)
            {
                byte[] data = new byte[sizes[i]];
                random.NextBytes(data);
                File.WriteAllBytes(Path.Combine(_sourceDir, names[i]), data);
                // Targets are full paths, the first form FilePairing allows, so copy and verify
                // need no drive letter here.
                _pairs.Add(new FilePairing(Path.Combine(_sourceDir, names[i]), Path.Combine(_dir, "target", names[i])));
            }
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static BackgroundWorker NewWorker(List<ProgressInfo> progress)
        {
            // WorkerReportsProgress must be true, since BackgroundWorker.ReportProgress throws
            // otherwise.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            // Not started by RunWorkerAsync, so each report is raised at once on this thread.
            worker.ProgressChanged += (sender, e) => progress.Add((ProgressInfo)e.UserState);
            return worker;
        }

        [Fact]
        public void CopiesIntoNewNestedFoldersWithAttributesAndVerifies()
        {
            _pairs[1].FileAttributes = FileAttributes.ReadOnly;
            List<ProgressInfo> progress = new List<ProgressInfo>();

            Assert.True(FileManager.Worker_CopyFiles(NewWorker(progress), _pairs));

            Assert.True(progress.All(p => p.Stage == PROGRESS_STAGE.COPY_FILE));
            Assert.Equal(100, progress.Last().Percentage);
            Assert.True(progress.Count > 2);
            // Masking keeps only the ReadOnly bit, so other bits the file system adds don't affect
            // the check.
            Assert.Equal(FileAttributes.ReadOnly, File.GetAttributes(_pairs[1].TargetPathName) & FileAttributes.ReadOnly);
            Assert.Equal(FileAttributes.Normal, File.GetAttributes(_pairs[2].TargetPathName));

            progress.Clear();
            Assert.True(VerifyManager.Worker_VerifyFiles(NewWorker(progress), _pairs));
            Assert.True(progress.All(p => p.Stage == PROGRESS_STAGE.VERIFY_FILE));
            Assert.Equal(100, progress.Last().Percentage);
        }

        [Fact]
        public void VerifyFailsOnOneChangedByteAndOnAMissingTarget()
        {
            BackgroundWorker worker = NewWorker(new List<ProgressInfo>());
            Assert.True(FileManager.Worker_CopyFiles(worker, _pairs));

            // A byte in the second block of Data.bin.
            byte[] data = File.ReadAllBytes(_pairs[0].TargetPathName);
            // XOR with 0x01 flips the lowest bit; the same XOR below restores the byte, so the
            // second failure can only come from the missing target.
            data[1500000] ^= 0x01;
            File.WriteAllBytes(_pairs[0].TargetPathName, data);
            Assert.False(VerifyManager.Worker_VerifyFiles(worker, _pairs));

            data[1500000] ^= 0x01;
            File.WriteAllBytes(_pairs[0].TargetPathName, data);
            // Removing the smallest target checks that a missing file makes verification return
            // false instead of throwing.
            File.Delete(_pairs[2].TargetPathName);
            Assert.False(VerifyManager.Worker_VerifyFiles(worker, _pairs));
        }

        [Fact]
        public void DriveLetterFormReadsRootRelativeTargetsFromTheDriveRoot()
        {
            // Under Mono, "E:\Data.bin" opens "E:/Data.bin" under the current folder.
            string driveRoot = Path.Combine(_dir, "E:");
            Directory.CreateDirectory(Path.Combine(driveRoot, "FactoryUpdate", "Drivers"));
            List<FilePairing> discPairs = new List<FilePairing>();
            foreach (FilePairing pair in _pairs)
            {
                // The part after the source folder starts with a separator, for example
                // "/FactoryUpdate/x.exe" under Mono, so appending it to driveRoot gives the
                // matching path there.
                string relative = pair.SourcePathName.Substring(_sourceDir.Length);
                File.Copy(pair.SourcePathName, driveRoot + relative);
                discPairs.Add(new FilePairing(pair.SourcePathName, relative.Replace('/', '\\')));
            }

            // The current folder is process-wide; it is put back in finally, and the assembly's
            // no-parallel setting keeps other tests from seeing the change.
            string currentDir = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = _dir;
                Assert.True(VerifyManager.Worker_VerifyFiles(NewWorker(new List<ProgressInfo>()), discPairs, "E"));
            }
            finally
            {
                Environment.CurrentDirectory = currentDir;
            }
        }

        [Fact]
        public void UnitMaskOfALetterAndOfAVolumeArrivalMessage()
        {
            // Each letter maps to bit (letter - 'A'): A is bit 0, E is bit 4 giving 0x10, and Z is
            // bit 25 giving 0x2000000.
            Assert.Equal(0x1u, DiskManager.ConvertToUnitMask('A'));
            Assert.Equal(0x10u, DiskManager.ConvertToUnitMask('E'));
            Assert.Equal(0x2000000u, DiskManager.ConvertToUnitMask('Z'));

            // DEV_BROADCAST_VOLUME: dbch_size, dbch_devicetype, dbch_reserved, dbcv_unitmask, dbcv_flags.
            IntPtr message = Marshal.AllocHGlobal(20);
            try
            {
                Marshal.WriteInt32(message, 0, 20);
                // Device type 2 is DBT_DEVTYP_VOLUME, the kind whose unit mask is expected back.
                Marshal.WriteInt32(message, 4, 2);
                Marshal.WriteInt32(message, 8, 0);
                Marshal.WriteInt32(message, 12, 0x10);
                Marshal.WriteInt32(message, 16, 1);
                Assert.Equal(0x10u, DiskManager.GetDriveLetterMask(message));

                // DBT_DEVTYP_DEVICEINTERFACE
                Marshal.WriteInt32(message, 4, 5);
                // Same buffer with another device type: the mask is ignored and 0 comes back.
                Assert.Equal(0u, DiskManager.GetDriveLetterMask(message));
            }
            finally
            {
                Marshal.FreeHGlobal(message);
            }
        }
    }
}
