/*
 * Tests discovery and silent installation of software against a temporary setup folder that each
 * test instance creates and deletes on dispose. The query test builds two subfolders. Only one of
 * them has a description file and an installer. It points the shared
 * ConfigManager.Software.SetupFolder at the temporary folder just for the query call. The install
 * tests write shell scripts that exit with a fixed code. They check how ReturnCodeList or
 * PassCodeList turns that code into the result. Running the scripts needs /bin/sh and chmod.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Mellaza.Managers;
using Mellaza.Units;
using Xunit;

namespace Mellaza.Tests
{
    public class SoftwareReinstallTests : IDisposable
    {
        private readonly string _setupFolder;

        public SoftwareReinstallTests()
        {
            // The Guid suffix gives every instance its own folder, since xUnit builds a new class
            // instance for each test.
            _setupFolder = Path.Combine(Path.GetTempPath(), "MellazaSwSetup" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_setupFolder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the subfolders and scripts the tests leave behind.
            Directory.Delete(_setupFolder, true);
        }

        /// <summary>
        /// Writes an installer script that exits with the given code. CommandManager takes the
        /// working folder from the last backslash of SilentInstallExe, so the path has a backslash
        /// before the file name, as SoftwareManager builds it; under MONO_IOMAP=all Mono reads
        /// it as a slash.
        /// </summary>
        private string WriteInstaller(string folder, int exitCode)
        {
            string pathName = Path.Combine(folder, "install.sh");
            File.WriteAllText(pathName, string.Format("#!/bin/sh\nexit {0}\n", exitCode));
            // Waiting for chmod to exit ensures the execute bit is set before any test tries to
            // run the script.
            Process.Start("chmod", "+x " + pathName).WaitForExit();
            return folder + @"\install.sh";
        }

        [Fact]
        public void QueryGivesAnEntryForEachFolderFilledFromItsDescriptionFile()
        {
            string appDir = Directory.CreateDirectory(Path.Combine(_setupFolder, "Audio")).FullName;
            string plainDir = Directory.CreateDirectory(Path.Combine(_setupFolder, "Docs")).FullName;
            File.WriteAllText(Path.Combine(appDir, "setup.exe"), "");
            File.WriteAllLines(Path.Combine(appDir, "audio.cva"), new string[]
            {
                "[General]",
                "Title=Audio Driver",
                "VendorVersion=6.0.1",
                "Type=Driver",
                "SilentInstallExe=setup.exe",
                "SilentInstallParameters=/s /v",
                "MonitorChildProcess=1",
                "IgnoreProcess=msiexec, Helper",
                "ReturnCode=0:SUCCESS,3010:SUCCESS",
                "PassCode=0,3010",
            });

            // SetupFolder is a static setting other tests also read, so it is swapped only around
            // the query and restored in finally even if the query throws.
            string savedFolder = ConfigManager.Software.SetupFolder;
            ConfigManager.Software.SetupFolder = _setupFolder;
            List<SoftwareEntry> swList;
            try
            {
                swList = SoftwareManager.Worker_QuerySoftware(new BackgroundWorker());
            }
            finally
            {
                ConfigManager.Software.SetupFolder = savedFolder;
            }

            // There is one entry per subfolder, so Docs is counted even though it has no
            // description file.
            Assert.Equal(2, swList.Count);
            SoftwareEntry app = swList.Find(sw => sw.RootDir == appDir);
            Assert.Equal(Path.Combine(appDir, "audio.cva"), app.CvaPathName);
            Assert.Equal("Audio Driver", app.Title);
            Assert.Equal("6.0.1", app.VendorVer);
            Assert.Equal("Driver", app.SwType);
            // The installer path is the folder joined to the file name with a backslash, the same
            // form WriteInstaller returns.
            Assert.Equal(appDir + @"\setup.exe", app.SilentInstallExe);
            Assert.Equal("/s /v", app.SilentInstallPara);
            Assert.True(app.IsSilentInstallExeExisting);
            Assert.True(app.MonitorChildProc);
            // The comma list "msiexec, Helper" comes back split, trimmed and upper-cased as
            // MSIEXEC and HELPER.
            Assert.Equal(new List<string> { "MSIEXEC", "HELPER" }, app.IgnorePNameList);
            Assert.Equal(new List<string> { "0:SUCCESS", "3010:SUCCESS" }, app.ReturnCodeList);
            Assert.Equal(new List<int> { 0, 3010 }, app.PassCodeList);

            // A folder without a description file gets empty strings and null code lists.
            SoftwareEntry plain = swList.Find(sw => sw.RootDir == plainDir);
            Assert.Equal("", plain.CvaPathName);
            Assert.Equal("", plain.SilentInstallExe);
            Assert.Null(plain.ReturnCodeList);
            Assert.Null(plain.PassCodeList);
        }

        [Fact]
        public void InstallGivesZeroForAPassedExitCodeAndTheExitCodeOtherwise()
        {
            SoftwareEntry entry = new SoftwareEntry();
            entry.SilentInstallExe = WriteInstaller(_setupFolder, 7);

            // The script exits with 7, which is listed as SUCCESS, so the result is 0. When it is
            // listed as FAILURE, the raw 7 comes back.
            entry.ReturnCodeList = new List<string> { "0:SUCCESS", "7:SUCCESS" };
            Assert.Equal(0, CommandManager.Worker_InstallSoftware(null, entry));
            entry.ReturnCodeList = new List<string> { "0:SUCCESS", "7:FAILURE" };
            Assert.Equal(7, CommandManager.Worker_InstallSoftware(null, entry));

            // With ReturnCodeList null, PassCodeList decides the result: 7 in the list gives 0,
            // and 7 absent gives 7.
            entry.ReturnCodeList = null;
            entry.PassCodeList = new List<int> { 0, 7 };
            Assert.Equal(0, CommandManager.Worker_InstallSoftware(null, entry));
            entry.PassCodeList = new List<int> { 0 };
            Assert.Equal(7, CommandManager.Worker_InstallSoftware(null, entry));
        }

        [Fact]
        public void InstallOfAMissingInstallerGivesMinusOne()
        {
            SoftwareEntry entry = new SoftwareEntry();
            // No file is written at this path, so the installer cannot start and the result is -1.
            entry.SilentInstallExe = _setupFolder + @"\missing.sh";
            entry.PassCodeList = new List<int> { 0 };

            Assert.Equal(-1, CommandManager.Worker_InstallSoftware(null, entry));
        }
    }
}
