/*
 * Looks up one of five fixed words by index, and forwards a call to TT with null as its fourth
 * argument.
 */
namespace ck150U {
    internal partial class tBv
    {
        private static string Bp(int index)
        {
            string[] array;
            string result;
            array = new string[]
            {
                "delete",
                "persist",
                "off",
                "truncate",
                "memory"
            };
            // An index equal to EN's result for the array gives null; any other index outside 0 to
            // 4 throws.
            result = ((index == EN<string>(array)) ? null : array[index]);
            return result;
        }

        private static void TR(tBv.ou source, tBv.Gw first, tBv.Gw second, int unused, int count)
        {
            tBv.TT(source, first, second, null, count);
        }
    }
}
