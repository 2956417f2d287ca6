namespace sno200J {
    
    
    /// <summary>
    /// Has a function of the authentication of a DB connection.
    /// </summary>
    internal abstract class VeG {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeG"/> class.
        /// </summary>
        protected VeG() {
        }
        
        /// <summary>
        /// Respond to an authentication challenge.
        /// </summary>
        /// <param name="challenge">The challenge data.</param>
        /// <returns>The response data.</returns>
        internal abstract byte[] dp(byte[] challenge);
        
        /// <summary>
        /// Set up the response settings according to the data.
        /// </summary>
        /// <param name="data">The data.</param>
        internal abstract void de(global::sno200J.VVX data);
        
        /// <summary>
        /// Gets the authentication method name.
        /// </summary>
        /// <returns>The authentication method name.</returns>
        internal abstract string VC();
        
        /// <summary>
        /// Generate data to use in the response to challenge.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>The data.</returns>
        internal abstract byte[] dq(string password);
        
        /// <summary>
        /// Gets the response result.
        /// </summary>
        /// <returns>The response result.</returns>
        internal abstract byte[] VO();
    }
}
