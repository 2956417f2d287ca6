namespace dgp220H {
    /*
     * Describes a pair for one connection, such as for the replica set, or for
     * the master-slave.
     */
    internal sealed class lNa {
        /// <summary>
        /// Settings for this member; h and f hold its host and port.
        /// </summary>
        public lNO e;
    }
}
