using System;

namespace Mellaza.Managers
{
    class MachineManager
    {
        public enum RECOVERY_MEDIA_CREATION_STATUS { UNKNOWN, NONE, PARTIAL, COMPLETE }
        public enum Brandings { HP, SOLVORIX }

        public static RECOVERY_MEDIA_CREATION_STATUS HasRecoveryMediaCreated { get { throw new NotImplementedException(); } }
        public static bool NextBootFromRP { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public static Brandings Branding { get { throw new NotImplementedException(); } }
        public static bool IsHPSuportAssistanceExisting { get { throw new NotImplementedException(); } }
    }
}
