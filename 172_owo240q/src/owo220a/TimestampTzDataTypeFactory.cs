namespace owo220a {
    using System;

    /// <summary>
    /// Factory for the timestamp_tz data type.
    /// </summary>
    internal sealed class TimestampTzDataTypeFactory : DataTypeFactory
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
                // The text must be "seconds[.fraction] offset", with a space before the offset.
                // Without the space the value is rejected.
                int spaceIndex = stringData.IndexOf(" ");
                if (spaceIndex < 0)
                {
                    throw new Ad("CoreException", 
                        IF.sf("Failed to convert the value '{0}' to type '{1}'.", stringData, "timestamp_tz"));
                }
                
                // Only the text before the space is split, so the offset digits never end up in
                // the fraction.
                long[] parts = this.SplitOnSeparator(stringData, ".", spaceIndex);
                long ticks = DataTypeFactory.UnixEpochTicks + ((parts[0] * DataTypeFactory.NanosecondsPerSecond + parts[1]) / DataTypeFactory.NanosecondsPerTick);
                // The text after the space is read as a raw integer and added to the ticks as is,
                // with no unit conversion.
                long offset = IF.a(stringData, spaceIndex + 1, stringData.Length - spaceIndex - 1);

                value = new AT(ticks + offset);
            }

            return value;
        }
    }
}
