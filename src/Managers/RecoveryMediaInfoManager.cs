using System;
using Mellaza.Units;

namespace Mellaza.Managers
{
    class RecoveryMediaInfoManager
    {
        public static void GenerateInfoDat(RecoveryMediaRequirement requirement, string pathName) { throw new NotImplementedException(); }
    }
}
