namespace dxo220r
{
    /// <summary>
    /// Operation holding a query command that is released when no longer needed.
    /// </summary>
    internal class 
        
SodaQueryOperation
          : Gi
    {
        /// <summary>
        /// Command used for the request
        /// </summary>
        public XAO command = null;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SodaQueryOperation() 
        {
        }

        /// <summary>
        /// Releases the command held by the operation
        /// </summary>
        public void ReleaseCommand()
        {
            // Releasing twice is harmless: the field is cleared after the first release, so a
            // later call finds null and does nothing.
            if (this.command != null)
            {
                this.command.wC();
                this.command = null;
            }
        }
    }
}
