/*
 * Exercises the recovery partition's file lists and sizes, media counting, the creation status,
 * the boot flag and Info.dat. These run against sparse files in a temp folder and a GUID-named key
 * under HKEY_LOCAL_MACHINE\SOFTWARE. Each instance redirects the image folder, the factory folder
 * and the registry key path. Dispose restores them along with the DVD capacity, then deletes the
 * key and the folder. Writing under HKEY_LOCAL_MACHINE needs write access there.
 */
using System;
using System.IO;
using System.Linq;
using BurnLibrary.Info;
using Mellaza.Managers;
using Mellaza.Units;
using Microsoft.Win32;
using Xunit;

namespace Mellaza.Tests
{
    /// <summary>
    /// The recovery partition's files, the media set laid out from them, Info.dat and the state
    /// kept in the registry, with the settings pointed at a temp folder and a test key.
    /// </summary>
    public class RecoveryStateTests : IDisposable
    {
        private const string BiosKeyPath = @"HARDWARE\DESCRIPTION\System\BIOS";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "MellazaRP" + Guid.NewGuid().ToString("N"));
        private readonly string _imageFolder;
        private readonly string _factoryFolder;
        private readonly string _oldImageFolder = ConfigManager.RecoveryPartition.ImageFolder;
        private readonly string _oldFactoryFolder = ConfigManager.RecoveryPartition.FactoryUpdateFolder;
        private readonly string _oldKeyPath = ConfigManager.Registry.KeyPath;
        /// <summary>
        /// Indexing the dictionary means a DVD entry must exist, or construction throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly int _oldDvdCapacity = ConfigManager.MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.DVD];

        public RecoveryStateTests()
        {
            _imageFolder = Path.Combine(_dir, "Image");
            _factoryFolder = Path.Combine(_dir, "FactoryUpdate");
            Directory.CreateDirectory(Path.Combine(_imageFolder, "boot"));
            Directory.CreateDirectory(_factoryFolder);
            ConfigManager.RecoveryPartition.ImageFolder = _imageFolder;
            ConfigManager.RecoveryPartition.FactoryUpdateFolder = _factoryFolder;
            // A fresh key per instance, so every test starts with no saved status and no boot
            // flag.
            ConfigManager.Registry.KeyPath = @"SOFTWARE\MellazaTest" + Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
            ConfigManager.RecoveryPartition.ImageFolder = _oldImageFolder;
            ConfigManager.RecoveryPartition.FactoryUpdateFolder = _oldFactoryFolder;
            // false: no error when a test never created the key.
            Registry.LocalMachine.DeleteSubKeyTree(ConfigManager.Registry.KeyPath, false);
            ConfigManager.Registry.KeyPath = _oldKeyPath;
            ConfigManager.MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.DVD] = _oldDvdCapacity;
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// FileMode.Create truncates, so calling MakeFile again on a file resizes it, as the
        /// media-count test does.
        /// </summary>
        private static void MakeFile(string pathName, long length)
        {
            // SetLength makes a sparse file: the size is there without the bytes being written.
            using (FileStream stream = new FileStream(pathName, FileMode.Create))
            {
                stream.SetLength(length);
            }
        }

        [Fact]
        public void WithNoPartitionTheListsAreEmptyAndTheSizesZero()
        {
            // Pointing back at the configured folders, which this machine lacks, shows the empty
            // case.
            ConfigManager.RecoveryPartition.ImageFolder = _oldImageFolder;
            ConfigManager.RecoveryPartition.FactoryUpdateFolder = _oldFactoryFolder;

            Assert.False(RecoveryPartitionManager.Exists);
            // No partition means no tool drive letter: an empty string, not null.
            Assert.Equal("", RecoveryPartitionManager.ToolDriveLetter);
            Assert.Empty(RecoveryPartitionManager.GetImageCopyList(false));
            Assert.Empty(RecoveryPartitionManager.GetFactoryUpdateFileList(@"\FactoryUpdate\"));
            Assert.Equal(0, RecoveryPartitionManager.GetImageSizeInByte(false));
            Assert.Equal(0, RecoveryPartitionManager.GetFactorySizeInByte());
            Assert.False(RecoveryPartitionManager.HasRestoreFlag);
        }

        [Fact]
        public void CopyListsPairEachFileWithItsPathUnderTheTargetAndASplitSetLeavesOutTheBaseImage()
        {
            string bcd = Path.Combine("boot", "bcd");
            MakeFile(Path.Combine(_imageFolder, "base.wim"), 1000);
            MakeFile(Path.Combine(_imageFolder, "boot.wim"), 200);
            MakeFile(Path.Combine(_imageFolder, bcd), 30);
            MakeFile(Path.Combine(_factoryFolder, "patch.exe"), 4);

            // Ordinal order makes the comparison stable: "base" sorts before "boot", and
            // "boot.wim" sorts before the bcd path because '.' sorts below either separator.
            FilePairing[] whole = RecoveryPartitionManager.GetImageCopyList(@"E:\", false).OrderBy(p => p.TargetPathName, StringComparer.Ordinal).ToArray();
            // bcd comes from Path.Combine, so its expected target keeps the platform's separator
            // after the E:\ root.
            Assert.Equal(new[] { @"E:\base.wim", @"E:\boot.wim", @"E:\" + bcd }, whole.Select(p => p.TargetPathName).ToArray());
            Assert.Equal(Path.Combine(_imageFolder, bcd), whole[2].SourcePathName);

            // The split form drops base.wim and gives root-relative targets that start with a
            // backslash.
            FilePairing[] split = RecoveryPartitionManager.GetImageCopyList(true).OrderBy(p => p.TargetPathName, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { @"\boot.wim", @"\" + bcd }, split.Select(p => p.TargetPathName).ToArray());

            FilePairing factory = Assert.Single(RecoveryPartitionManager.GetFactoryUpdateFileList(@"\FactoryUpdate\"));
            Assert.Equal(@"\FactoryUpdate\patch.exe", factory.TargetPathName);

            Assert.Equal(Path.Combine(_imageFolder, "base.wim"), RecoveryPartitionManager.BaseWimPathName);
            // Sizes sum the listed files: 1000 + 200 + 30 = 1230 for the whole set, and 200 + 30 =
            // 230 for the split set.
            Assert.Equal(1230, RecoveryPartitionManager.GetImageSizeInByte(false));
            Assert.Equal(230, RecoveryPartitionManager.GetImageSizeInByte(true));
            Assert.Equal(4, RecoveryPartitionManager.GetFactorySizeInByte());
        }

        [Fact]
        public void MediaCountHoldsBack500MBAndAddsADiscForFactoryFilesThatDontFitOnTheLast()
        {
            // 501 MB discs and a 501 MB base image: 1001 MB on 2 discs, 1 MB left on the last.
            ConfigManager.MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.DVD] = 501;
            // Traced in MB: 500 held back plus 501 is 1001; the ceiling of 1001 / 501 is 2; 2 ×
            // 501 - 1001 leaves 1, and a 1 MB factory file is not more than that.
            MakeFile(Path.Combine(_imageFolder, "base.wim"), UnitConvert.MBToByte(501));
            string factoryFile = Path.Combine(_factoryFolder, "patch.exe");
            MakeFile(factoryFile, UnitConvert.MBToByte(1));

            RecoveryMediaRequirement fits = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.DVD);
            Assert.Equal(2, fits.MediaCount);
            Assert.False(fits.OnlyFactoryUpdateInLastPiece);

            // One byte more than the room left: the count goes to 3 and the last piece holds only
            // the factory files.
            MakeFile(factoryFile, UnitConvert.MBToByte(1) + 1);
            RecoveryMediaRequirement factoryOnly = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.DVD);
            Assert.Equal(3, factoryOnly.MediaCount);
            Assert.True(factoryOnly.OnlyFactoryUpdateInLastPiece);

            Assert.Equal(1, new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE).MediaCount);
            // No recorder is expected to give 0, the count left when the capacity lookup gives 0
            // and the constructor stops before counting.
            Assert.Equal(0, new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.NO_RECORDER).MediaCount);
        }

        [Fact]
        public void AWrittenStatusReadsBackAndTellsWhetherTheSetIsComplete()
        {
            // The fresh key has no saved status: GetStatus gives null and the machine reports
            // NONE.
            Assert.Null(RecoveryMediaCreationStatusManager.GetStatus());
            Assert.Equal(MachineManager.RECOVERY_MEDIA_CREATION_STATUS.NONE, MachineManager.HasRecoveryMediaCreated);

            ConfigManager.MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.DVD] = 501;
            // A 600 MB base: 500 + 600 = 1100; the ceiling of 1100 / 501 is 3, leaving 403 MB, and
            // the empty factory folder fits.
            MakeFile(Path.Combine(_imageFolder, "base.wim"), UnitConvert.MBToByte(600));
            RecoveryMediaRequirement requirement = new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.DVD);
            Assert.Equal(3, requirement.MediaCount);

            // The status is read back only after WriteStatusToMachine, each time SetStatus changes
            // it.
            RecoveryMediaCreationStatusManager.SetStatus(requirement, 2);
            RecoveryMediaCreationStatusManager.WriteStatusToMachine();
            RecoveryMediaCreationStatus status = RecoveryMediaCreationStatusManager.GetStatus();
            Assert.Equal(RecoveryMediaRequirement.MEDIA_TYPE.DVD, status._mediaType);
            Assert.Equal(3, status._totalMediaCount);
            Assert.Equal(2, status._lastCompletePiece);
            // Only the date is compared, since the time part moves while the test runs.
            Assert.Equal(DateTime.Today, status._lastCreateTime.Date);
            // 2 of 3 pieces is PARTIAL; all 3 at the second write is COMPLETE.
            Assert.Equal(MachineManager.RECOVERY_MEDIA_CREATION_STATUS.PARTIAL, MachineManager.HasRecoveryMediaCreated);

            RecoveryMediaCreationStatusManager.SetStatus(requirement, 3);
            RecoveryMediaCreationStatusManager.WriteStatusToMachine();
            Assert.Equal(MachineManager.RECOVERY_MEDIA_CREATION_STATUS.COMPLETE, MachineManager.HasRecoveryMediaCreated);
        }

        [Fact]
        public void NextBootFromRPIsKeptInTheRegistry()
        {
            // With a fresh key the flag starts false; each set is read straight back.
            Assert.False(MachineManager.NextBootFromRP);
            MachineManager.NextBootFromRP = true;
            Assert.True(MachineManager.NextBootFromRP);
            MachineManager.NextBootFromRP = false;
            Assert.False(MachineManager.NextBootFromRP);
        }

        [Fact]
        public void InfoDatNamesTheSetAndTheSystemProductName()
        {
            // Found before writing, so cleanup removes only the keys this test made.
            string createdKeyPath = GetTopmostMissingKeyPath(BiosKeyPath);
            object oldName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + BiosKeyPath, "SystemProductName", null);
            try
            {
                // Registry.SetValue creates any missing keys on the path, which is why the missing
                // part was recorded first.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + BiosKeyPath, "SystemProductName", "Solvorix Book 15");
                Assert.Equal(MachineManager.Brandings.SOLVORIX, MachineManager.Branding);

                string infoDat = Path.Combine(_dir, "Info.dat");
                RecoveryMediaInfoManager.GenerateInfoDat(new RecoveryMediaRequirement(RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE), infoDat);

                // Info.dat is expected as exactly these five lines in this order, with the date in
                // yyyy-MM-dd form.
                Assert.Equal(new[]
                {
                    "MediaType=USB_FLASH_DRIVE",
                    "MediaCount=1",
                    "OnlyFactoryUpdateInLastPiece=False",
                    string.Format("CreationDate={0:yyyy-MM-dd}", DateTime.Now),
                    "SystemProductName=Solvorix Book 15",
                }, File.ReadAllLines(infoDat));
            }
            finally
            {
                // Three cleanups: delete the keys this test created, else delete a value that
                // wasn't there before, else put the old value back.
                if (createdKeyPath != null)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(createdKeyPath);
                }
                else if (oldName == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(BiosKeyPath, true))
                    {
                        key.DeleteValue("SystemProductName");
                    }
                }
                else
                {
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + BiosKeyPath, "SystemProductName", oldName);
                }
            }
        }

        /// <summary>
        /// The first key on the path that doesn't exist under HKEY_LOCAL_MACHINE, the one to
        /// delete afterwards; null when the whole path exists.
        /// </summary>
        private static string GetTopmostMissingKeyPath(string keyPath)
        {
            string[] names = keyPath.Split('\\');
            // i counts the prefix length from 1, so the prefixes run HARDWARE,
            // HARDWARE\DESCRIPTION, HARDWARE\DESCRIPTION\System, then the whole path; the first
            // one OpenSubKey can't open is returned.
            for (int i = 1; i <= names.Length; i++)
            {
                string subKeyPath = string.Join(@"\", names, 0, i);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKeyPath))
                {
                    if (key == null)
                    {
                        return subKeyPath;
                    }
                }
            }
            return null;
        }
    }
}
