namespace dto200R
{
    /// <summary>
    /// This class represents a single row in a dataset.
    /// </summary>
    internal sealed class AJg
    {
        #region Protected members

        /// <summary>
        /// Schema of the result set
        /// </summary>
        protected internal AST[] D;

        /// <summary>
        /// Data of the result set
        /// </summary>
        protected internal object[] w;

        /// <summary>
        /// Filter
        /// </summary>
        private AfB filter;

        /// <summary>
        /// Reference back to the creating table
        /// </summary>
        private AJU table;

        #endregion


        /// <summary>
        /// Creates a new row using the provided schema and data.
        /// </summary>
        /// <param name="fields">The schema of the table.</param>
        /// <param name="testValues">The value of all fields in this row.</param>
        public AJg(AST[] fields, object[] testValues)
        {
            // Stores the caller's arrays by reference; changes the caller makes later are visible
            // through this row.
            D = fields;
            this.w = testValues;
        }

        /// <summary>
        /// Sets the filter for this row
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void P(AfB filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Gets the filter for this row
        /// </summary>
        /// <returns>The filter.</returns>
        public AfB r()
        {
            // Null until P has been called; the table providers call P right after creating the
            // row.
            AfB filter = this.filter;
            return filter;
        }

        /// <summary>
        /// Sets the table reference back to the originating table
        /// </summary>
        /// <param name="table">The table.</param>
        public void X(AJU table)
        {
            this.table = table;
        }

        /// <summary>
        /// Gets the field value for the specified field name
        /// </summary>
        /// <param name="name">Name of the field.</param>
        /// <returns>Field value.</returns>
        public object t(string name)
        {
            // Throws NullReferenceException if X was never called, because table is then still
            // null.
            object obj = table.YI(name, this);
            return obj;
        }
    }
}
