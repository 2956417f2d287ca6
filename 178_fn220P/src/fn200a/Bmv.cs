/*
 * Declares nine static string-to-int dictionaries and nothing else. No field is initialized here,
 * so each stays null until some code assigns it, and a lookup before that throws
 * NullReferenceException.
 */
using System.Collections.Generic;

namespace fn200a
{
    internal sealed class Bmv
    {
        internal static Dictionary<string, int> u;

        internal static Dictionary<string, int> gcg;

        internal static Dictionary<string, int> gfm;

        internal static Dictionary<string, int> gfn;

        internal static Dictionary<string, int> gfo;

        internal static Dictionary<string, int> gfp;

        internal static Dictionary<string, int> gfq;

        internal static Dictionary<string, int> gfr;

        internal static Dictionary<string, int> gfz;
    }
}
