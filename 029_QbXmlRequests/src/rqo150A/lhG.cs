/*
 * Class part holding static shared tables alongside per-instance entries.
 */
namespace rqo150A
{
    internal partial class lhG
    {
        private static ljF<string, ljF<string, string>> sharedTables;
        private ljF<string, string> entries = new ljF<string, string>();

        /// <summary>
        /// Private, so only this class can construct instances.
        /// </summary>
        private lhG() {
        }
    }
}
