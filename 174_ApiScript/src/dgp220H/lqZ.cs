namespace dgp220H
{
    /// <summary>
    /// Defines the <see cref="vh"/> for <see cref="lmX"/>.
    /// </summary>
    internal sealed class lqZ : lqK, vh
    {
        /// <summary>
        /// The reader that reads the server response.
        /// </summary>
        private readonly lmX w;

        /// <summary>
        /// The column information.
        /// </summary>
        private readonly XFN[] F;

        /// <summary>
        /// Initializes a new instance of the <see cref="lqZ"/> class.
        /// </summary>
        /// <param name="metadata">the upstream column.</param>
        /// <param name="upstream">the upstream.</param>
        /// <param name="connection">the <see cref="lNO"/> connection used in this processing.</param>
        public lqZ(XFN[] metadata, lmX upstream, lNO connection)
            : base(connection)
        {
            this.F = metadata;
            this.w = upstream;
        }

        /// <summary>
        /// Returns if the reading is done.
        /// </summary>
        public bool sc()
        {
            bool hasRead = false;
            return hasRead;
        }

        /// <summary>
        /// Returns if the adapter layer needs to call <see cref="sr"/>.
        /// </summary>
        /// <returns><c>true</c>, if read is needed.</returns>
        public bool sH()
        {
            // Each call moves the upstream reader forward, so calling this again skips a row.
            bool hasRow = this.w.cH();
            return hasRow;
        }

        /// <summary>
        /// Returns whether the row states null for the specified ordinal in the current row.
        /// </summary>
        /// <param name="b">index of the ordinal record.</param>
        public bool ss(int b)
        {
            // This always reports not-null; nulls come back as null values from sO.
            bool hasNull = false;
            return hasNull;
        }

        /// <summary>
        /// Prepares to read the next row.
        /// </summary>
        public void sr()
        {
            this.w.ct();
        }

        /// <summary>
        /// Returns the metadata.
        /// </summary>
        public XFN[] st()
        {
            XFN[] meta = F;
            return meta;
        }

        /// <summary>
        /// Returns the value of the column. The value is converted into the represented type.
        /// </summary>
        public object sO(int ordinal)
        {
            int type = F[ordinal].S();
            object value = uV(ordinal, type);
            return value;
        }

        /// <summary>
        /// Returns the value of the column. The value is converted into subType.
        /// </summary>
        public object uV(int ordinal, int subType)
        {
            // Metadata ordinals line up one-to-one with the upstream columns.
            object obj = U(F[ordinal], subType, this.w.Wb(ordinal));
            object transformedObj;
            // When the connection flag is set, jg values are unwrapped through us().
            if (obj is jg && this.connection.dkq)
            {
                obj = ((jg)obj).us();
            }

            transformedObj = obj;
            return transformedObj;
        }

        /// <summary>
        /// Returns the number of columns in the result set.
        /// </summary>
        public int sV()
        {
            int length = F.Length;
            return length;
        }

        /// <summary>
        /// Returns the number of rows. -1 represents the number of rows is unknown.
        /// </summary>
        public int sl()
        {
            int numberOfRows = -1;
            return numberOfRows;
        }

        /// <summary>
        /// Registers the row handler.
        /// </summary>
        /// <param name="h">The row handler.</param>
        public void sE(FZ h)
        {
            // Do nothing here.
        }
    }
}
