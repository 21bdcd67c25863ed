using System;
using System.IO;
using Microsoft.Win32;
using Mellaza.Units;

namespace Mellaza.Managers
{
    /// <summary>
    /// The machine's state: whether recovery media were created, the pending boot into the
    /// recovery environment, the branding and the support tool.
    /// </summary>
    class MachineManager
    {
        public enum RECOVERY_MEDIA_CREATION_STATUS { UNKNOWN, NONE, PARTIAL, COMPLETE }
        public enum Brandings { HP, SOLVORIX }

        private const string NextBootFromRPValueName = "NextBootFromRP";
        private const string BiosKeyName = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS";

        /// <summary>
        /// From the saved creation status: NONE when there is none, COMPLETE when every piece of
        /// the set is done, else PARTIAL.
        /// </summary>
        public static RECOVERY_MEDIA_CREATION_STATUS HasRecoveryMediaCreated
        {
            get
            {
                RecoveryMediaCreationStatus status = RecoveryMediaCreationStatusManager.GetStatus();
                if (status == null)
                {
                    return RECOVERY_MEDIA_CREATION_STATUS.NONE;
                }
                if (status._lastCompletePiece >= status._totalMediaCount)
                {
                    return RECOVERY_MEDIA_CREATION_STATUS.COMPLETE;
                }
                return RECOVERY_MEDIA_CREATION_STATUS.PARTIAL;
            }
        }

        /// <summary>
        /// Whether the next boot goes to the recovery environment: a DWORD value under the
        /// program's key, set before the restart. A failure to read gives false; a failure to
        /// write is logged.
        /// </summary>
        public static bool NextBootFromRP
        {
            get
            {
                try
                {
                    object value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + ConfigManager.Registry.KeyPath, NextBootFromRPValueName, 0);
                    return value is int && (int)value != 0;
                }
                catch (Exception ex)
                {
                    LogManager.LogException("MachineManager.NextBootFromRP", ex);
                    return false;
                }
            }
            set
            {
                try
                {
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ConfigManager.Registry.KeyPath, NextBootFromRPValueName, value ? 1 : 0, RegistryValueKind.DWord);
                }
                catch (Exception ex)
                {
                    LogManager.LogException("MachineManager.NextBootFromRP", ex);
                }
            }
        }

        /// <summary>
        /// SOLVORIX when the system product name names it, else HP.
        /// </summary>
        public static Brandings Branding
        {
            get
            {
                if (SystemProductName.IndexOf("SOLVORIX", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return Brandings.SOLVORIX;
                }
                return Brandings.HP;
            }
        }

        /// <summary>
        /// The system product name in the registry's BIOS information; "" when it can't be read.
        /// </summary>
        public static string SystemProductName
        {
            get
            {
                try
                {
                    return (Registry.GetValue(BiosKeyName, "SystemProductName", "") as string) ?? "";
                }
                catch (Exception ex)
                {
                    LogManager.LogException("MachineManager.SystemProductName", ex);
                    return "";
                }
            }
        }

        public static bool IsHPSupportAssistanceExisting
        {
            get { return File.Exists(ConfigManager.HPSupportAssistant.ExePath); }
        }
    }
}
