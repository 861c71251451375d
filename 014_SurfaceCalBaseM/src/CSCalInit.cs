using System.Runtime.InteropServices;

namespace SurfaceCalBaseM
{
    /// <summary>
    /// Starts and stops the native feature as a whole; Init must succeed before any device or
    /// calibration call, and DeInit is paired with it.
    /// </summary>
    public class CSCalInit
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Init()
        {
            return Module1.Feature_Init();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DeInit()
        {
            return Module1.Feature_DeInit();
        }
    }
}
