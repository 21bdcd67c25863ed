using System;
using System.Collections.Generic;
using System.ComponentModel;
using BurnLibrary.Info;

namespace Mellaza.Managers
{
    class FileManager
    {
        public static bool Worker_CopyFiles(BackgroundWorker worker, List<FilePairing> pairList) { throw new NotImplementedException(); }
    }
}
