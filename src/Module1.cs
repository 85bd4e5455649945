/*
 * Declares the program-wide state, the native entry points of the UCM library and two helpers for
 * unmanaged memory. The out parameters are raw pointers, so callers need an unsafe context and
 * must pass the address of a local or a block from Allocate. Blocks from Allocate must be released
 * with delete, because both go through the same HGlobal heap.
 */
using System.Runtime.InteropServices;

namespace UCM_PANEL
{
    /// <summary>
    /// The program's globals and the vendor driver's functions. Every driver call returns a
    /// status, 0 meaning success; UCM_StatusToMSG gives the text of any other.
    /// </summary>
    static unsafe class Module1
    {
        /// <summary>
        /// Program-wide handle, passed as the handle argument of the driver calls below; UCM_Open
        /// hands back a handle through its int pointer.
        /// </summary>
        public static int UCMhandle;
        public static int UCMSelected;

        // Uninitialised unmanaged memory, as C++ new gave it.
        public static void* Allocate(int size)
        {
            // On failure AllocHGlobal throws OutOfMemoryException, so callers never receive a null
            // pointer.
            return (void*)Marshal.AllocHGlobal(size);
        }

        public static void delete(void* pointer)
        {
            // A null pointer is ignored by FreeHGlobal; any other pointer must come from Allocate
            // and be freed exactly once.
            Marshal.FreeHGlobal((System.IntPtr)pointer);
        }

        [DllImport("UCM")]
        public static extern int UCM_Close(int handle);

        [DllImport("UCM")]
        public static extern sbyte* UCM_StatusToMSG(int status);

        [DllImport("UCM")]
        public static extern int UCM_SetIsolatedOUT(int handle, uint mask, uint value);

        [DllImport("UCM")]
        public static extern int UCM_SetOpenDrainOUT(int handle, uint mask, uint value);

        [DllImport("UCM")]
        public static extern int UCM_ScanDevices(ST_UCMInfo* list, int max, int* found);

        [DllImport("UCM")]
        public static extern int UCM_Open(int index, int* handle);

        [DllImport("UCM")]
        public static extern int UCM_GetIsolatedOUT(int handle, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_GetOpenDrainOUT(int handle, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_GetIsolatedIN(int handle, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_GetStatus(int handle, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_GetTTL(int handle, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_XMBScan(int handle, ST_UCMInfo* list, int max, int* found);

        [DllImport("UCM")]
        public static extern int UCM_XMBRead(int handle, uint slot, uint reg, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_XMBWrite(int handle, uint slot, uint reg, uint value);

        [DllImport("UCM")]
        public static extern int UCM_XMBReadSPI(int handle, uint slot, uint reg, uint mode, uint* value);

        [DllImport("UCM")]
        public static extern int UCM_XMBWriteSPI(int handle, uint slot, uint reg, uint mode, uint value);
    }
}
