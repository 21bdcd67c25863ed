/*
 * Records how far recovery media creation has got: the media type, total media count, last
 * completed piece and when the record was made. Through ISerializable it writes these four values
 * by name, so a saved status can be rebuilt later.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Mellaza.Units
{
    /// <summary>
    /// Serialized and kept as text.
    /// Don't rename the type or the class: a status saved on this computer could then no longer be restored.
    /// </summary>
    [Serializable]
    public class RecoveryMediaCreationStatus : ISerializable
    {
        /// <summary>
        /// Setters are private, so values are fixed once they are set, either by the constructor or
        /// by deserialization.
        /// </summary>
        public RecoveryMediaRequirement.MEDIA_TYPE _mediaType
        {
            get;
            private set;
        }
        public int _totalMediaCount
        {
            get;
            private set;
        }
        public int _lastCompletePiece
        {
            get;
            private set;
        }

        public DateTime _lastCreateTime
        {
            get;
            private set;
        }
        
        public RecoveryMediaCreationStatus(RecoveryMediaRequirement.MEDIA_TYPE mediaType, int totalMediaCount, int lastCompletePiece)
        {
            _mediaType = mediaType;
            _totalMediaCount = totalMediaCount;
            _lastCompletePiece = lastCompletePiece;

            // Stamped with local time at construction, while deserialization restores the saved
            // stamp instead.
            _lastCreateTime = DateTime.Now;
        }

        #region Serialization

        //Serialization function.
        public void GetObjectData(SerializationInfo info,
        StreamingContext ctxt)
        {
            // These keys must match the ones read back in the deserialization constructor.
            info.AddValue("_mediaType", _mediaType);
            info.AddValue("_totalMediaCount", _totalMediaCount);
            info.AddValue("_lastCompletePiece", _lastCompletePiece);
            info.AddValue("_lastCreateTime", _lastCreateTime);
        }

        //Deserialization constructor.
        public RecoveryMediaCreationStatus(SerializationInfo info,
        StreamingContext ctxt)
        {
            // The media type is read as an int and cast back to the enum.
            _mediaType = (RecoveryMediaRequirement.MEDIA_TYPE)info.GetValue("_mediaType", typeof(int)); 
            _totalMediaCount = (int)info.GetValue("_totalMediaCount", typeof(int));
            _lastCompletePiece = (int)info.GetValue("_lastCompletePiece", typeof(int));
            _lastCreateTime = (DateTime)info.GetValue("_lastCreateTime", typeof(DateTime));
        }

        #endregion
    }
}
