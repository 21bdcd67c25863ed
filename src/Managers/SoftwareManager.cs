using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mellaza.Units;

namespace Mellaza.Managers
{
    class SoftwareManager
    {
        public static List<SoftwareEntry> Worker_QuerySoftware(BackgroundWorker worker) { throw new NotImplementedException(); }
    }
}
