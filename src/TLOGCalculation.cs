using System;
using System.Collections.Generic;

namespace MelviRix.Math
{
    /// <summary>
    /// The math tags whose expression takes a TLOG unit time: math tag index to the unit-time tag
    /// and the TLOG time. No function of this library takes a unit time.
    /// </summary>
    public class TLOGCalculation
    {
        private Dictionary<int, Tuple<int, double>> tlogDict = new Dictionary<int, Tuple<int, double>>();

        public void RegisteTLOG(int mathTagIndex, int unitTimeTagIndex, double tlogTime)
        {
            tlogDict[mathTagIndex] = new Tuple<int, double>(unitTimeTagIndex, tlogTime);
        }
    }
}
