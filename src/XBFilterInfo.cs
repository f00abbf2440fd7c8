/*
 * Declares filter band kinds and a native-layout filter state.
 */
using System;
using System.Runtime.InteropServices;

namespace MelviRix.Math
{
    public enum BandType
    {
        关闭 = -1,
        低通 = 0,
        高通 = 1,
        带通 = 2,
    }

    /// <summary>
    /// With Pack 4, w starts at offset 4 and x at offset 196, for 388 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct FilterInfo
    {
        public Int16 totalDelay;
        public Int16 depth;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public double[] w;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public double[] x;
    }
}
