namespace rro150h {
    using System.Data;

    internal abstract class RK : Rm {
        /// <summary>
        /// Stores the value in bbe, replacing any earlier one.
        /// </summary>
        protected internal void B(Wc value) {
            bbe = value;
        }
        /// <summary>
        /// Returns a DataTable with the schema of the given reader.
        /// </summary>
        /// <param name="connection">The connection object that is calling this function.</param>
        /// <param name="reader">An IDataReader already opened.</param>
        /// <param name="columns">The columns of the result.</param>
        /// <returns>A DataTable containing the schema of the reader.</returns>
        internal virtual DataTable B(Qf connection, IDataReader reader,
            XsN<lQ> columns) {
            // Passes through the reader's own schema table; connection and columns are ignored
            // here, so overriding classes may use them.
            DataTable schemaTable = reader.GetSchemaTable();
            return schemaTable;
        }

        /// <summary>
        /// Lists the catalog's tables of the given types by handing both arguments on to the object
        /// returned by y.
        /// </summary>
        public virtual DataTable B(string catalog, string[] tableTypes) {
            DataTable result = y().B(catalog, tableTypes);
            return result;
        }
    }
}
