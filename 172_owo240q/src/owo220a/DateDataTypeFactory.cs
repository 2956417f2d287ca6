namespace owo220a {
    /// <summary>
    /// Factory for the date data type.
    /// </summary>
    internal sealed class DateDataTypeFactory : DataTypeFactory
    {
        /// <summary>
        /// Gets a value for the specific type.
        /// </summary>
        /// <param name="stringData">Raw string value</param>
        /// <returns>An object of the specific type.</returns>
        public override object GetValue(string stringData)
        {
            object value;

            if (stringData != null)
            {
                // The text is a day count from the Unix epoch. Day 1 gives 864000000000 +
                // 621355968000000000 ticks, which is 1970-01-02.
                long ticks = IF.UD(stringData, 0) * TicksPerDay + DataTypeFactory.UnixEpochTicks;
                value = new AT(ticks);
            }
            else
            {
                value = null;
            }

            return value;
        }
    }
}
