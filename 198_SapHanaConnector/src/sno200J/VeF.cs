namespace sno200J {
    
    
    /// <summary>
    /// The method executing object of hdb.
    /// </summary>
    internal abstract class VeF {
        
        /// <summary>
        /// The object for communication using a hdb.
        /// </summary>
        protected internal readonly global::sno200J.VeV F;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeF"/> class.
        /// </summary>
        /// <param name="session">hdb communication channel object.</param>
        protected internal VeF(global::sno200J.VeV session) {
            // Every executor shares one session. That session owns the packet pool, the channel
            // and the execute buffer, so executors on the same session contend for the same two
            // raw packets.
            this.F = session;
        }
        
        /// <summary>
        /// Gets a result of execution.
        /// </summary>
        /// <returns>The result of execution.</returns>
        internal abstract global::sno200J.QJ lz();
    }
}
