using System.Collections.Generic;

namespace Mellaza.Units
{
    /// <summary>
    /// One bundled software: its folder under the setup folder and what its description file says.
    /// </summary>
    public class SoftwareEntry
    {
        public string RootDir = "";
        public string CvaPathName = "";
        public string Title = "";
        public string VendorVer = "";
        public string SwType = "";
        public string SilentInstallExe = "";
        public string SilentInstallPara = "";
        public bool IsSilentInstallExeExisting = false;
        public bool MonitorChildProc = false;
        public List<string> IgnorePNameList = new List<string>();
        public List<string> ReturnCodeList = null;
        public List<int> PassCodeList = null;
    }
}
