namespace QueryRewriting
{
    /**
     * <summary>
     * Base class for a handle that is closed on demand
     * </summary>
     */
    class HandleReleaser : BaseCipher
    {
        public IStringCollection Handle;

        /**
         * <summary>
         * Close the current handle
         * </summary>
         */
        public void ReleaseHandle()
        {
            if (this.Handle != null)
            {
                this.Handle.cg();
                // Clearing the field after closing makes a second call do nothing, so the handle
                // is closed once.
                this.Handle = null;
            }
        }
    }
}
