namespace QueryEngine
{
    /// <summary>
    /// Forward-only row access over a result; column positions come from GetOrdinal.
    /// </summary>
    internal abstract class DataReaderBase
    {
        /// <summary>
        /// <p>Proceeds the record pointer one row forward from its current position. The first call to this method positions the record pointer on the first record, the second
        ///     call positions the record pointer on the second record, and so forth.</p>
        /// </summary>
        /// <returns> was successful </returns>
        public abstract bool MoveNext();

        /// <summary>
        ///   <p>Returns an array containing the names of all columns in row.</p>
        /// </summary>
        /// <returns> rows column names
        ///</returns>
        public abstract string[] GetFieldNames();

        /// <summary>
        ///   <p>Returns an array containing the titles of all columns.</p>
        /// </summary>
        /// <returns> rows column titles
        ///</returns>
        public abstract string[] GetAltNames();

        /// <summary>
        ///   <p>Returns the column position in the row's available columns given the column label.</p>
        /// </summary>
        /// <param name="label">- Column label</param>
        /// <returns> column number
        ///</returns>
        public abstract int GetOrdinal(string label);

        /// <summary>
        /// Reported count depends on the implementation; it is not guaranteed to mean columns.
        /// </summary>
        public abstract int GetFieldCount();

        /// <summary>
        ///   <p>Tests if the specified column value was null.</p>
        /// </summary>
        /// <param name="index">- column number</param>
        /// <returns> was null
        ///</returns>
        public abstract bool IsNull(int index);

        /// <summary>
        ///   <p>Returns the specified column value.</p>
        /// </summary>
        /// <param name="index">- column number</param>
        /// <returns> column value
        ///</returns>
        public abstract string GetText(int index);

        /// <summary>
        ///   <p>Reads the specified column value into a byte array.</p>
        /// </summary>
        /// <param name="index">- column number</param>
        /// <param name="buffer">- the destination</param>
        /// <param name="offset">- the target offset into the destination byte array</param>
        /// <param name="count">- the number of bytes to read into the destination byte array</param>
        /// <returns> the number of bytes actually read</returns>
        public abstract int ReadBytes(int index, byte[] buffer, int offset, int count);

        /// <summary>
        /// <p>Releases the resources held by this reader.</p>
        /// </summary>
        public abstract void Release();
    }
}
