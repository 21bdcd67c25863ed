using System;
using Mellaza.Units;

namespace Mellaza.Managers
{
    class RecoveryMediaCreationStatusManager
    {
        public static void SetStatus(RecoveryMediaRequirement requirement, int lastCompletePiece) { throw new NotImplementedException(); }
        public static void WriteStatusToMachine() { throw new NotImplementedException(); }
        public static RecoveryMediaCreationStatus GetStatus() { throw new NotImplementedException(); }
    }
}
