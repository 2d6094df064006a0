// Stand-in for the device vibrator — not the real thing; see README.md.
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public static class Vibration
    {
        /// <summary>Host entry: the length of every vibration asked for, in ms.</summary>
        public static readonly List<long> History = new List<long>();

        /// <summary>Prints "[vibrate] N ms".</summary>
        public static void Vibrate(long milliseconds)
        {
            History.Add(milliseconds);
            Console.WriteLine("[vibrate] " + milliseconds + " ms");
        }
    }
}
