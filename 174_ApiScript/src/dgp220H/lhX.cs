namespace dgp220H
{
    /// <summary>
    /// Defines the <see cref="vh"/> for <see cref="lmX"/>.
    /// This implementation overwrites the meta info with the caller provided ones.
    /// </summary>
    internal sealed class lhX : lqK, vh
    {
        /// <summary>
        /// The reader.
        /// </summary>
        private readonly lmX s;

        /// <summary>
        /// The column information.
        /// </summary>
        private readonly XFN[] I;

        /// <summary>
        /// The offset.
        /// </summary>
        private readonly int offset;

        /// <summary>
        /// Initializes a new instance of the <see cref="lhX"/> class.
        /// </summary>
        /// <param name="metadata">The column information provided by the caller.</param>
        /// <param name="upstream">The upstream <see cref="lmX"/>.</param>
        /// <param name="offset">The offset of the column index in "upstream" compared to the one in "meta".</param>
        /// <param name="connection">The <see cref="lNO"/> connection.</param>
        public lhX(XFN[] metadata, lmX upstream, int offset, lNO connection)
            : base(connection)
        {
            // The caller's metadata replaces the upstream metadata; its ordinals are shifted by
            // offset when values are read.
            this.I = metadata;
            this.s = upstream;
            this.offset = offset;
        }

        /// <summary>
        /// Returns if the reading is done.
        /// </summary>
        /// <returns><c>true</c> if the reading is done; otherwise, <c>false</c>.</returns>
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
            // The row is advanced on the upstream reader.
            bool hasRow = this.s.cH();
            return hasRow;
        }

        /// <summary>
        /// Returns whether the row states null for the specified ordinal in the current row.
        /// </summary>
        /// <param name="b">The index of the ordinal record.</param>
        /// <returns><c>true</c> if the record is null; otherwise, <c>false</c>.</returns>
        public bool ss(int b)
        {
            // This always reports not-null.
            bool hasNull = false;
            return hasNull;
        }

        /// <summary>
        /// Prepares to read the next row.
        /// </summary>
        public void sr()
        {
            this.s.ct();
        }

        /// <summary>
        /// Returns the metadata.
        /// </summary>
        public XFN[] st()
        {
            XFN[] meta = I;
            return meta;
        }

        /// <summary>
        /// Returns the value of the column. The value is converted into the represented type.
        /// </summary>
        public object sO(int ordinal)
        {
            int type = I[ordinal].S();
            object value = uV(ordinal, type);
            return value;
        }

        /// <summary>
        /// Returns the value of the column. The value is converted into subType.
        /// </summary>
        public object uV(int ordinal, int subType)
        {
            // Upstream column = ordinal + offset; for example, an offset of 1 maps metadata column
            // 0 to upstream column 1.
            object obj = base.U(I[ordinal], subType, this.s.Wb(ordinal + offset));
            object transformedObj;
            // When the connection flag is set, jg values are unwrapped through us().
            if (obj is jg && base.connection.dkq)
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
            int length = I.Length;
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
        /// <param name="h">The handler.</param>
        public void sE(FZ h)
        {
            // The handler is forwarded only to the upstream types known to accept it; for any
            // other type it is ignored.
            if (this.s is lmj)
            {
                ((lmj)this.s).o(h);
            }
            else if (this.s is lmw)
            {
                ((lmw)this.s).w(h);
            }
        }
    }
}
