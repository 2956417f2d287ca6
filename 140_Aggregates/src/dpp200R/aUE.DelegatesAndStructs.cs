/*
 * Declares nested delegate signatures and structs bundling aUE entry types with a flag, index or
 * partner.
 */
namespace dpp200R
{
    internal partial class aUE
    {
        public delegate int StringOperation(aUE.kO target, string text, long position);

        public delegate byte[] ByteProvider(int length);

        public delegate int ObjectHandler(object value);

        /// <summary>
        /// As structs, assigning copies all fields; changing a copy leaves the original unchanged.
        /// </summary>
        public struct FlaggedEntry
        {
            public aUE.abe Value;
            public bool Flag;
        }

        public struct EntryPair
        {
            public aUE.lf First;
            public aUE.lf Second;
        }

        public struct IndexedEntry
        {
            public int Index;
            public aUE.lp Item;
        }
    }
}
