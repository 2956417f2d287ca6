namespace owo220a {
    /// <summary>
    /// Factory for the time data type.
    /// </summary>
    internal sealed class TimeDataTypeFactory : DataTypeFactory
    {
        /// <summary>
        /// Gets a value for the specific type.
        /// </summary>
        /// <param name="stringData">Raw string value</param>
        /// <returns>An object of the specific type.</returns>
        public override object GetValue(string stringData)
        {
            object value;

            if (stringData == null)
            {
                value = null;
            }
            else
            {
                long[] parts = this.SplitOnSeparator(stringData, ".", stringData.Length);
                // A time is seconds since midnight with a nanosecond fraction: "3600.000000001"
                // gives 36000000000 ticks. No epoch is added because this is a time of day, not a
                // date.
                long ticks = (parts[0] * DataTypeFactory.NanosecondsPerSecond + parts[1]) / DataTypeFactory.NanosecondsPerTick;
                value = new AT(ticks);
            }

            return value;
        }
    }
}
