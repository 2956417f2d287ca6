/*
 * Holds a mutable pair of integer bounds, Start and End.
 */
namespace EvdeFen.ODBCm.Splunk {
    internal sealed class ChangedRange {
        public int Start;
        public int End;

        /// <summary>
        /// Leaves both bounds at zero until a caller assigns them.
        /// </summary>
        public ChangedRange() {
        }
    }
}
