namespace DriverInternals {
    /// <summary>
    /// Holds a pair of integer values.
    /// </summary>
    internal sealed class IntPair {
        
        /// <summary>
        /// Both fields are public and writable, and a new instance starts with both at zero.
        /// </summary>
        public int First;
        
        public int Second;
        

        /// <summary>
        /// Initializes a new instance of the DriverInternals.IntPair class.
        /// </summary>
        public IntPair() {
            
            {
                return;
            }
        }
    }
}
