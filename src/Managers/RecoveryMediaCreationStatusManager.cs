using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using Mellaza.Units;

namespace Mellaza.Managers
{
    /// <summary>
    /// Keeps how far recovery media creation has got on the machine, so an interrupted set can be
    /// resumed: the status is serialized and kept as text, a string value under the program's key
    /// in HKEY_LOCAL_MACHINE.
    /// </summary>
    class RecoveryMediaCreationStatusManager
    {
        private const string StatusValueName = "RecoveryMediaCreationStatus";

        private static RecoveryMediaCreationStatus _status = null;

        /// <summary>
        /// Keeps a new status of the requirement's set with lastCompletePiece done, for
        /// WriteStatusToMachine.
        /// </summary>
        public static void SetStatus(RecoveryMediaRequirement requirement, int lastCompletePiece)
        {
            _status = new RecoveryMediaCreationStatus(requirement.MediaType, requirement.MediaCount, lastCompletePiece);
        }

        /// <summary>
        /// Saves the status kept by SetStatus, BinaryFormatter output in base64. A failure is
        /// logged.
        /// </summary>
        public static void WriteStatusToMachine()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, _status);
                    Registry.SetValue(KeyName, StatusValueName, Convert.ToBase64String(stream.ToArray()));
                }
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Status saved (MediaType = {0}, TotalMediaCount = {1}, LastCompletePiece = {2})", _status._mediaType, _status._totalMediaCount, _status._lastCompletePiece));
            }
            catch (Exception ex)
            {
                LogManager.LogException("RecoveryMediaCreationStatusManager.WriteStatusToMachine", ex);
            }
        }

        /// <summary>
        /// Reads the saved status back; null when there is none or it can't be read.
        /// </summary>
        public static RecoveryMediaCreationStatus GetStatus()
        {
            try
            {
                string text = Registry.GetValue(KeyName, StatusValueName, null) as string;
                if (text == null)
                {
                    return null;
                }

                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
                {
                    return (RecoveryMediaCreationStatus)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException("RecoveryMediaCreationStatusManager.GetStatus", ex);
                return null;
            }
        }

        private static string KeyName
        {
            get { return @"HKEY_LOCAL_MACHINE\" + ConfigManager.Registry.KeyPath; }
        }
    }
}
