namespace dgp220H {
    /// <summary>
    /// Makes a unique oid.
    /// </summary>
    internal class lNu {
        protected internal lNu(long t, int i, int s) {
            timestamp = t;
            machine = i;
            increment = s;
        }

        /// <summary>
        /// Convert to its human-readable form.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString() {
            return yh.gm(format, new string[]{this.machine.ToString(), this.increment.ToString(), this.timestamp.ToString()});
        }

        //The format of the human-readable ObjectId
        private static readonly string format = "{0}:{1}:{2}";
        private long timestamp;
        private int machine;
        private int increment;
    }
}
