namespace owo220a {
    /// <summary>
    /// Encapsulates the collection of parsed rows for the consumer.
    /// </summary>
    internal sealed class ChunkDataEventHandlers : GoC
    {
        /// <summary>
        /// Initializes a new instance of the ChunkDataEventHandlers class.
        /// </summary>
        public ChunkDataEventHandlers()
        {
            this.rows = new XEA<VCG>();
        }

        /// <summary>
        /// Gets the results of the Json parsing.
        /// </summary>
        public XEA<VCG> GetRows()
        {
            XEA<VCG> result = this.rows;
            return result;
        }

        /// <summary>
        /// Adds a copy of the row to the internal collection of consumable rows.
        /// </summary>
        /// <param name="row">Row to add.</param>
        public void EV(VCG row)
        {
            // A copy is stored because the parser clears and reuses the same row object after this
            // call.
            this.rows.Add((VCG) row.Clone());
        }

        /// <summary>
        /// The collection of consumable rows.
        /// </summary>
        private XEA<VCG> rows;
    }
}
