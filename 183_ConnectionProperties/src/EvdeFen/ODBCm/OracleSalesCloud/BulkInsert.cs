namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// Bulk variant of the 'INSERT INTO' statement
    /// </summary>
    class BulkInsert : Insert
    {
        /// <summary>
        /// Constructs an empty bulk Insert object
        /// </summary>
        /// <param name="catalog">support objects</param>
        public BulkInsert(CCJ catalog) : base(catalog)
        {
            // The method text stays INSERT, the same as the base class.
            insertMethod = "INSERT";
        }

        public BulkInsert(CAE q, CCJ catalog) : base(q, catalog)
        {
            insertMethod = "INSERT";
        }

    }
}
