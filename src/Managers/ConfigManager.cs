using System;
using System.IO;
using Mellaza.Configurations;
using Mellaza.Units;

namespace Mellaza.Managers
{
    /// <summary>
    /// The program's settings: Windows' own tools under %SystemRoot%\System32, the support tool,
    /// the recovery partition's layout and the machine state's registry key.
    /// </summary>
    class ConfigManager
    {
        public static ToolConfiguration REAgentC = new ToolConfiguration(@"%SystemRoot%\System32\ReAgentc.exe", "");
        public static ToolConfiguration Diskpart = new ToolConfiguration(@"%SystemRoot%\System32\diskpart.exe", "");
        /// <summary>
        /// {0} takes a drive letter alone because the format adds the colon. "E" gives "/nt60 E:
        /// /force".
        /// </summary>
        public static ToolConfiguration Bootsect = new ToolConfiguration(@"%SystemRoot%\System32\bootsect.exe", "/nt60 {0}: /force");
        public static ToolConfiguration MicrosoftSystemRestore = new ToolConfiguration(@"%SystemRoot%\System32\rstrui.exe", "");
        public static ToolConfiguration MicrosoftBackupAndRestore = new ToolConfiguration(@"%SystemRoot%\System32\control.exe", "/name Microsoft.BackupAndRestore");
        public static ToolConfiguration HPSupportAssistant = new ToolConfiguration(@"%ProgramFiles%\SupportAssistant\SupportAssistant.exe", "");

        public static WebsiteConfiguration ContactHP = new WebsiteConfiguration { URL = "https://www.example.com/support" };

        /// <summary>
        /// The path is resolved against the application's base folder rather than the current
        /// directory, so a change of working folder doesn't move it.
        /// </summary>
        public static DllConfiguration Dll = new DllConfiguration { FullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BurnLibrary.dll") };

        public static MediaInfoConfiguration MediaInfo = new MediaInfoConfiguration();

        /// <summary>
        /// {0} in the folder and flag paths takes a drive letter alone. With "E", ImageFolder
        /// becomes "E:\Image" and the flag is "E:\Restore.flg".
        /// </summary>
        public static RecoveryPartitionConfiguration RecoveryPartition = new RecoveryPartitionConfiguration
        {
            ToolLabel = "RECOVERY",
            DataLabel = "RECOVERY_DATA",
            ImageFolder = @"{0}:\Image",
            BaseWimFileName = "base.wim",
            FactoryUpdateFolder = @"{0}:\FactoryUpdate",
            RestoreFlagPathName = @"{0}:\Restore.flg",
        };

        public static SoftwareConfiguration Software = new SoftwareConfiguration { SetupFolder = @"C:\SWSETUP" };

        public static RegistryConfiguration Registry = new RegistryConfiguration { KeyPath = @"SOFTWARE\Mellaza" };

        /// <summary>
        /// These capacities are in MB, and the media-count tests size files with
        /// UnitConvert.MBToByte against them. USB_FLASH_DRIVE and NO_RECORDER get no entry here.
        /// </summary>
        static ConfigManager()
        {
            MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.CD] = 690;
            MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.DVD] = 4400;
            MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL] = 8000;
            MediaInfo.Capacities[RecoveryMediaRequirement.MEDIA_TYPE.BD] = 23000;
        }
    }
}
