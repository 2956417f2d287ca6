/*
 * Pairs per-instance string entries with one static group map that every instance shares.
 */
namespace obrelio
{
    internal partial class KeywordTable
    {
        private static qMj<string, qMj<string, string>> sharedGroups;
        private qMj<string, string> entries = new qMj<string, string>();

        /// <summary>
        /// Private, so instances can only be created from code inside the class.
        /// </summary>
        private KeywordTable()
        {
        }
    }
}
