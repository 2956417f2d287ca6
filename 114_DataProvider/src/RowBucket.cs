namespace DataProvider
{
    /**
     * This is basically a container object that keeps track of whether
     * we want the values to come from the "groupOut" statement or not,
     * therefore we identify the "natural"/garden variety query with the
     * magic <code>bool</code> contained within!
     */
    internal class RowBucket : ItemList<INode>
    {
        /// <summary>
        /// Keeps track of whether this kind of check is passthrough or not.
        /// </summary>
        private bool passThrough;

        /**
         * Constructs the object based on the "passthrough" mode, which if true skips the
         * projection to use groupOut in the statement.
         * @param fq whether in pass-through or normal
         */
        public RowBucket(bool fq)
        {
            // Pass-through is fixed at construction. Close can only turn it off, and nothing here
            // turns it back on.
            passThrough = fq;
        }

        /**
         * Returns whether this node is "passthrough" or not!
         */
        public bool IsOpen()
        {
            bool res = passThrough;
            return res;
        }

        /**
         * Sets the "pass through" mode to "false".
         */
        public void Close()
        {
            passThrough = false;
        }
    }
}
