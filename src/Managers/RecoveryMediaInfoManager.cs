using System;
using System.IO;
using System.Text;
using Mellaza.Units;

namespace Mellaza.Managers
{
    class RecoveryMediaInfoManager
    {
        /// <summary>
        /// Writes Info.dat, the plain text that identifies the media set, one name=value a line:
        /// media type, media count, whether the last piece holds only the factory update files,
        /// creation date and system product name. A failure throws to the caller.
        /// </summary>
        public static void GenerateInfoDat(RecoveryMediaRequirement requirement, string pathName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("MediaType={0}", requirement.MediaType));
            sb.AppendLine(string.Format("MediaCount={0}", requirement.MediaCount));
            sb.AppendLine(string.Format("OnlyFactoryUpdateInLastPiece={0}", requirement.OnlyFactoryUpdateInLastPiece));
            sb.AppendLine(string.Format("CreationDate={0:yyyy-MM-dd}", DateTime.Now));
            sb.AppendLine(string.Format("SystemProductName={0}", MachineManager.SystemProductName));
            File.WriteAllText(pathName, sb.ToString());

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  Info.dat generated ({0})", pathName));
        }
    }
}
