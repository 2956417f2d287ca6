namespace owo220a {
    using System;

    /// <summary>
    /// Factory for the timestamp_ntz data type.
    /// </summary>
    internal sealed class TimestampNtzDataTypeFactory : DataTypeFactory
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
                long ticks = (parts[0] * DataTypeFactory.NanosecondsPerSecond + parts[1]) / DataTypeFactory.NanosecondsPerTick;
                ticks += DataTypeFactory.UnixEpochTicks;
                // Unlike timestamp_ltz, the local offset here is subtracted, not added. Keep the
                // two the opposite of each other.
                long offset = (long) DateTimeOffset.Now.Offset.TotalMilliseconds * DataTypeFactory.MillisecondTicks;

                // The daylight-saving check uses the current date, not the value's date.
                if (this.timeZone.IsDaylightSavingTime(DateTime.Now))
                {
                    offset -= this.timeZone.GetDaylightChanges(DateTime.Now.Year).Delta.Ticks;
                }

                // Subtracting the local offset shifts the wall-clock value so that a later local
                // display shows the same clock time.
                ticks -= offset;

                value = new AT(ticks);
            }

            return value;
        }
    }
}
