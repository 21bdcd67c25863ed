using System;
using System.Runtime.InteropServices;

namespace Mellaza.Units
{
    /// <summary>
    /// The header of Windows' POWERBROADCAST_SETTING; its DataLength bytes of data follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct POWERBROADCAST_SETTING
    {
        public Guid PowerSetting;
        public int DataLength;
    }
}
