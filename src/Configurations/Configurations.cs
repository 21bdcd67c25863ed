using System;
using System.Collections.Generic;
using Mellaza.Units;

namespace Mellaza.Configurations
{
    /// <summary>
    /// An outside program: its full path and the arguments it is started with.
    /// </summary>
    public class ToolConfiguration
    {
        public string ExePath { get; set; }
        public string Arguments { get; set; }

        public ToolConfiguration(string exePath, string arguments)
        {
            ExePath = Environment.ExpandEnvironmentVariables(exePath);
            Arguments = arguments;
        }
    }

    public class WebsiteConfiguration
    {
        public string URL { get; set; }
    }

    public class DllConfiguration
    {
        public string FullPath { get; set; }
    }

    /// <summary>
    /// Usable capacity of each media type in MB, the piece size when the image is split.
    /// </summary>
    public class MediaInfoConfiguration
    {
        public Dictionary<RecoveryMediaRequirement.MEDIA_TYPE, int> Capacities = new Dictionary<RecoveryMediaRequirement.MEDIA_TYPE, int>();

        public int GetMediaCapacity(RecoveryMediaRequirement.MEDIA_TYPE mediaType)
        {
            int capacity;
            return Capacities.TryGetValue(mediaType, out capacity) ? capacity : 0;
        }
    }

    /// <summary>
    /// How the recovery partitions are found (their volume labels) and where their files lie.
    /// The folders and the restore flag are path formats, {0} standing for the drive letter of
    /// the partition that holds them: the image and factory update folders lie on the data
    /// partition when there is one, else on the tool partition; the restore flag on the tool
    /// partition.
    /// </summary>
    public class RecoveryPartitionConfiguration
    {
        public string ToolLabel { get; set; }
        public string DataLabel { get; set; }
        public string ImageFolder { get; set; }
        public string BaseWimFileName { get; set; }
        public string FactoryUpdateFolder { get; set; }
        public string RestoreFlagPathName { get; set; }
    }

    public class SoftwareConfiguration
    {
        public string SetupFolder { get; set; }
    }

    /// <summary>
    /// The program's key under HKEY_LOCAL_MACHINE, where its machine state is kept.
    /// </summary>
    public class RegistryConfiguration
    {
        public string KeyPath { get; set; }
    }
}
