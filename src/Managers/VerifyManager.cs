using System;
using System.Collections.Generic;
using System.ComponentModel;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    class VerifyManager
    {
        public static bool Worker_VerifyFiles(BackgroundWorker worker, List<FilePairing> pairList) { throw new NotImplementedException(); }
        public static bool Worker_VerifyFiles(BackgroundWorker worker, List<FilePairing> pairList, string driveLetter) { throw new NotImplementedException(); }
    }
}
