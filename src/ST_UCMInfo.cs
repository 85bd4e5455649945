using System.Runtime.InteropServices;

namespace UCM_PANEL
{
    /// <summary>
    /// One entry of the driver's device list, a board or an XMB module, laid out as the driver
    /// writes it: 268 bytes, so 8 boards fill the UCM block and 20 modules the XMBDevice block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct ST_UCMInfo
    {
        public int Slot;
        public uint Serial;
        public uint Version;
        public fixed sbyte Name[256];
    }
}
