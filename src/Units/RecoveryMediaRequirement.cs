using System;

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

        public RecoveryMediaRequirement(MEDIA_TYPE mediaType)
        {
            MediaType = mediaType;
            throw new NotImplementedException();
        }
    }
}
