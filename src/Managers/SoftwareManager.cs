using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Mellaza.Units;

namespace Mellaza.Managers
{
    /// <summary>
    /// Lists the bundled software: one entry for each folder of ConfigManager.Software.SetupFolder.
    /// An entry's description file is the first "*.cva" file in its folder, an INI-style text of
    /// "Key=Value" lines (keys in any case; other lines, such as [sections], are skipped):
    ///   Title=Audio Driver
    ///   VendorVersion=6.0.1.2
    ///   Type=Driver
    ///   SilentInstallExe=Setup\setup.exe         (relative to the entry's folder)
    ///   SilentInstallParameters=/s /log=%TEMP%\audio.log
    ///   MonitorChildProcess=1                    (1 waits for the installer's child processes)
    ///   IgnoreProcess=msiexec,svchost            (process names without ".exe")
    ///   ReturnCode=0:SUCCESS,3010:SUCCESS        (exit codes that mean success)
    ///   PassCode=0,3010                          (read by the installer only without ReturnCode)
    /// A missing IgnoreProcess key leaves its list empty; a missing ReturnCode or PassCode key leaves
    /// its list null.
    /// </summary>
    class SoftwareManager
    {
        #region Public
        /// <summary>
        /// Gives one entry for each folder of the setup folder, with CvaPathName "" and the other
        /// fields unset for a folder without a description file. A missing setup folder is logged
        /// and gives an empty list. The worker is not used.
        /// </summary>
        public static List<SoftwareEntry> Worker_QuerySoftware(BackgroundWorker worker)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  SoftwareManager.Worker_QuerySoftware - Start"));
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("    SetupFolder = {0}", ConfigManager.Software.SetupFolder));

            List<SoftwareEntry> swList = new List<SoftwareEntry>();
            try
            {
                foreach (string dir in Directory.GetDirectories(ConfigManager.Software.SetupFolder))
                {
                    SoftwareEntry entry = new SoftwareEntry();
                    entry.RootDir = dir;
                    string[] cvaFiles = Directory.GetFiles(dir, "*.cva");
                    if (cvaFiles.Length > 0)
                    {
                        entry.CvaPathName = cvaFiles[0];
                        ReadCva(entry);
                    }
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("    {0} - CVA \"{1}\"", entry.RootDir, entry.CvaPathName));
                    swList.Add(entry);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException("SoftwareManager.Worker_QuerySoftware", ex);
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  SoftwareManager.Worker_QuerySoftware - End ({0} entries)", swList.Count));
            return swList;
        }
        #endregion

        #region Private
        /// <summary>
        /// Fills the entry from its description file. SilentInstallExe is the folder, a backslash
        /// and the relative path, since CommandManager takes the working folder from the last
        /// backslash. Process names are kept in upper case, as CommandManager compares them.
        /// </summary>
        private static void ReadCva(SoftwareEntry entry)
        {
            foreach (string line in File.ReadAllLines(entry.CvaPathName))
            {
                int pos = line.IndexOf('=');
                if (pos <= 0)
                {
                    continue;
                }

                string value = line.Substring(pos + 1).Trim();
                switch (line.Substring(0, pos).Trim().ToUpper())
                {
                    case "TITLE":
                        entry.Title = value;
                        break;
                    case "VENDORVERSION":
                        entry.VendorVer = value;
                        break;
                    case "TYPE":
                        entry.SwType = value;
                        break;
                    case "SILENTINSTALLEXE":
                        entry.SilentInstallExe = string.Format(@"{0}\{1}", entry.RootDir, value);
                        break;
                    case "SILENTINSTALLPARAMETERS":
                        entry.SilentInstallPara = value;
                        break;
                    case "MONITORCHILDPROCESS":
                        entry.MonitorChildProc = (value == "1");
                        break;
                    case "IGNOREPROCESS":
                        entry.IgnorePNameList = SplitList(value.ToUpper());
                        break;
                    case "RETURNCODE":
                        entry.ReturnCodeList = SplitList(value);
                        break;
                    case "PASSCODE":
                        entry.PassCodeList = SplitList(value).ConvertAll(int.Parse);
                        break;
                }
            }

            entry.IsSilentInstallExeExisting = File.Exists(entry.SilentInstallExe);
        }

        private static List<string> SplitList(string value)
        {
            List<string> list = new List<string>();
            foreach (string item in value.Split(','))
            {
                list.Add(item.Trim());
            }
            return list;
        }
        #endregion
    }
}
