/*
 * Orders string keys by the integer ranks a hashtable assigns them, first copying each table key
 * into the inherited drf collection.
 */
namespace rg210O {
    internal sealed class RankedKeyComparer : DCL<string> {
        private System.Collections.Hashtable ranks = null;
        public RankedKeyComparer(System.Collections.Hashtable table) : base(new string[0]) {
            foreach (object key in table.Keys) {
                drf.Add((string)key);
            }
            ranks = table;
        }
        public override int Od(string left, string right) {
            // A missing key yields null, and unboxing it to int throws; for ranks 3 and 1 the
            // result is 1.
            int leftRank = (int)ranks[left];
            int rightRank = (int)ranks[right];
            if (leftRank > rightRank) {
                return 1;
            }
            if (leftRank < rightRank) {
                return -1;
            }
            return 0;
        }
        protected internal override string Tm(string key) {
            return null;
        }
    }
}
