namespace dgp220H
{
    /// <summary>
    /// Defines the reader that overwrites the column information of another reader with the selected columns.
    /// </summary>
    internal sealed class lhT : vh
    {
        /// <summary>
        /// Defines the underlying reader.
        /// </summary>
        private readonly vh G;

        /// <summary>
        /// Defines the column information.
        /// </summary>
        private XFN[] V;

        /// <summary>
        /// Initializes a new instance of the <see cref="lhT"/> class.
        /// </summary>
        /// <param name="reader">The row reader.</param>
        /// <param name="config">The configuration that is overwritten to 'reader' object.</param>
        public lhT(vh reader, Xqe<Xqj> config)
        {
            // The config must not have more entries than the reader has columns, since
            // reader_meta[i] is read for each one.
            this.G = reader;
            this.V = new XFN[config.X()];
            XFN[] reader_meta = this.G.st();
            for (int i = 0; i < this.V.Length; i++)
            {
                // The name, label and table/schema-like fields come from the selected column; the
                // type and the remaining details stay from the reader.
                Xca column = new Xca(reader_meta[i].Y(),
                        reader_meta[i].K(),
                        reader_meta[i].T(),
                        config.K(i).kM() != null ? config.K(i).kM().Y() : reader_meta[i].n(),
                        config.K(i).kM() != null ? config.K(i).kM().C() : reader_meta[i].kr(),
                        config.K(i).K(),
                        config.K(i).B(),
                        reader_meta[i].S(),
                        reader_meta[i].o(),
                        reader_meta[i].f(),
                        reader_meta[i].m(),
                        reader_meta[i].v(),
                        reader_meta[i].KY(),
                        reader_meta[i].KK(),
                        reader_meta[i].KT(),
                        reader_meta[i].KP(),
                        reader_meta[i].KA(),
                        reader_meta[i].Kb(),
                        reader_meta[i].Kn(),
                        reader_meta[i].Kr(),
                        reader_meta[i].Kd(),
                        XFK.j(reader_meta[i])
                    );
                // Only the column information is replaced; values are still read from the inner
                // reader by the same ordinal.
                this.V[i] = column;
            }
        }

        /// <summary>
        /// Returns whether the data reading has been terminated.
        /// </summary>
        public bool sc()
        {
            bool finish = false;
            return finish;
        }

        /// <summary>
        /// Returns whether the adapter layer calls the next data reading.
        /// </summary>
        public bool sH()
        {
            // The row moves forward only in the inner reader.
            bool hasNext = this.G.sH();
            return hasNext;
        }

        /// <summary>
        /// Returns whether the value at the column location is null.
        /// </summary>
        public bool ss(int b)
        {
            bool isNull = false;
            return isNull;
        }

        /// <summary>
        /// Prepares to read the next row.
        /// </summary>
        public void sr()
        {
            this.G.sr();
        }

        /// <summary>
        /// Gets and returns the metadata value of the result set.
        /// </summary>
        public XFN[] st()
        {
            XFN[] metadata = V;
            return metadata;
        }

        /// <summary>
        /// Gets and returns the column value of the current row.
        /// </summary>
        public object sO(int idx)
        {
            // Values use the inner reader's own types, not the rewritten metadata.
            object value = this.G.sO(idx);
            return value;
        }

        /// <summary>
        /// Gets and returns the current row and column value.
        /// </summary>
        public object uV(int ordinal, int subType)
        {
            object value = this.G.uV(ordinal, subType);
            return value;
        }

        /// <summary>
        /// Gets and returns the number of columns inside the result set.
        /// </summary>
        public int sV()
        {
            int numberOfColumns = V.Length;
            return numberOfColumns;
        }

        /// <summary>
        /// Gets and returns the number of rows inside the result set.
        /// </summary>
        public int sl()
        {
            int numberOfRows = -1;
            return numberOfRows;
        }

        /// <summary>
        /// Registers the row handler.
        /// </summary>
        public void sE(FZ h)
        {
        }
    }
}
