/*
 * Declares the two cdecl entry points of the native filter library. Filter_Init sets up a
 * FilterInfo state, and Filter processes a sample array with that state and writes the results
 * into the output array.
 */
using System;
using System.Runtime.InteropServices;

namespace MelviRix.Math
{
    public class FilterProxy
    {
        [DllImport("Filter.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Filter(double[] pData, int nDataSize, int nSampleRate, ushort band, uint cutOff1, uint cutOff2,
            double[] pOutData, ref FilterInfo FilterInfo);

        [DllImport("Filter.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Filter_Init(ref FilterInfo FilterInfo);
    }
}
