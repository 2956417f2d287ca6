using EvdeFen.ODBCm.SQL;

namespace ruo240C {
    /// <summary>
    /// Message containing a result set row data
    /// </summary>
    internal sealed class Kqz {
        /// <summary>
        /// Holds the column count passed in.
        /// </summary>
        private int _send;
        private byte[] _fixedData;

        /// <summary>
        /// The array is kept as passed; later changes to it are seen here.
        /// </summary>
        public Kqz (int nColumn, byte[] fixedData) {
            _send = nColumn;
            _fixedData = fixedData;
        }
    }
}
