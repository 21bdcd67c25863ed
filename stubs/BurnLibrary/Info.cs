// Stand-in for the optical-disc burning library (a device library that can't be had here).
// A drive's root folder stands for the disc in it; only the members the program calls are here.
using System;
using System.IO;

namespace BurnLibrary.Info
{
    /// <summary>
    /// Disc types. Each write-once DVD type is named twice: by its format (DVD_PLUS_R...), as the
    /// media scan reads it, and by its class (DVD_W...), as the window checks it.
    /// </summary>
    public enum DISC_TYPE
    {
        UNKNOW = 0,
        DEVICE_DEFAULT,
        DVD_PLUS_R,
        DVD_MINUS_R,
        DVD_PLUS_R_DL,
        DVD_MINUS_R_DL,
        DVD_RW,
        DVD_DASH_RW,
        DVD_DL_RW,
        HD_DVD_W,
        HD_DVD_RAM,
        BD,
        BD_RE,
        DVD_W = DVD_PLUS_R,
        CD_DVD_W = DVD_MINUS_R,
        DVD_DL_W = DVD_PLUS_R_DL,
        DVD_DL_RW_W = DVD_MINUS_R_DL,
    }

    public class DiscInfo
    {
        public DISC_TYPE Type { get; set; }
        public bool IsEmpty { get; set; }
        public bool IsWritable { get; set; }

        public static string GetDiscTypeName(DISC_TYPE type)
        {
            switch (type)
            {
                case DISC_TYPE.DVD_PLUS_R: return "DVD+R";
                case DISC_TYPE.DVD_MINUS_R: return "DVD-R";
                case DISC_TYPE.DVD_PLUS_R_DL: return "DVD+R DL";
                case DISC_TYPE.DVD_MINUS_R_DL: return "DVD-R DL";
                case DISC_TYPE.DVD_RW: return "DVD+RW";
                case DISC_TYPE.DVD_DASH_RW: return "DVD-RW";
                case DISC_TYPE.DVD_DL_RW: return "DVD+RW DL";
                case DISC_TYPE.HD_DVD_W: return "HD DVD-R";
                case DISC_TYPE.HD_DVD_RAM: return "HD DVD-RAM";
                case DISC_TYPE.BD: return "BD-R";
                case DISC_TYPE.BD_RE: return "BD-RE";
                case DISC_TYPE.DEVICE_DEFAULT: return "";
                default: return "Unknown";
            }
        }
    }

    /// <summary>
    /// A source file and where it goes: a full path, or a path under the disc's root.
    /// </summary>
    public class FilePairing
    {
        public string SourcePathName { get; set; }
        public string TargetPathName { get; set; }
        public FileAttributes FileAttributes { get; set; }

        public FilePairing(string sourcePathName, string targetPathName)
            : this(sourcePathName, targetPathName, FileAttributes.Normal)
        {
        }

        public FilePairing(string sourcePathName, string targetPathName, FileAttributes fileAttributes)
        {
            SourcePathName = sourcePathName;
            TargetPathName = targetPathName;
            FileAttributes = fileAttributes;
        }
    }
}
