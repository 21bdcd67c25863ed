using System;
using System.IO;
using Mellaza.Managers;

namespace Mellaza.Units
{
    /// <summary>
    /// What a recovery media set of one type needs: how many pieces, and whether the last one holds
    /// only the factory update files.
    /// </summary>
    public class RecoveryMediaRequirement
    {
        /// <summary>
        /// A saved status is read back as an int and cast, so these numbers must not change.
        /// </summary>
        public enum MEDIA_TYPE
        {
            DVD = 0,
            DVD_DL = 1,
            BD = 2,
            CD = 3,
            USB_FLASH_DRIVE = 4,
            NO_RECORDER = 5,
            UNKNOWN = 6,
        }

        public MEDIA_TYPE MediaType { get; private set; }
        public int MediaCount { get; private set; }
        public bool OnlyFactoryUpdateInLastPiece { get; private set; }

        /// <summary>
        /// Lays the set out the way Director.Worker_CreateRecoveryDisk burns it: the base image is
        /// split into pieces of the type's capacity, with 500 MB held back on the first piece for
        /// the other image files and Info.dat, and the factory update files go on the last piece;
        /// when they don't fit in the room left there, one more piece holds only them. A USB flash
        /// drive takes the whole set; a type with no capacity takes no piece.
        /// </summary>
        public RecoveryMediaRequirement(MEDIA_TYPE mediaType)
        {
            MediaType = mediaType;

            if (mediaType == MEDIA_TYPE.USB_FLASH_DRIVE)
            {
                MediaCount = 1;
                return;
            }

            long capacityInByte = UnitConvert.MBToByte(ConfigManager.MediaInfo.GetMediaCapacity(mediaType));
            if (capacityInByte == 0)
            {
                return;
            }

            long imageInByte = UnitConvert.MBToByte(500);
            if (File.Exists(RecoveryPartitionManager.BaseWimPathName))
            {
                imageInByte += new FileInfo(RecoveryPartitionManager.BaseWimPathName).Length;
            }
            MediaCount = (int)Math.Ceiling(imageInByte * 1.0 / capacityInByte);

            long roomInLastPiece = MediaCount * capacityInByte - imageInByte;
            if (RecoveryPartitionManager.GetFactorySizeInByte() > roomInLastPiece)
            {
                MediaCount++;
                OnlyFactoryUpdateInLastPiece = true;
            }
        }
    }
}
