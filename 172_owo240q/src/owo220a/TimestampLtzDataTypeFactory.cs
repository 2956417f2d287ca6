namespace owo220a {
    using System;

    /// <summary>
    /// Factory for the timestamp_ltz data type.
    /// </summary>
    internal sealed class TimestampLtzDataTypeFactory : DataTypeFactory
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
                // The text is seconds and nanoseconds since the epoch: "1.5" gives (1e9 + 5) / 100
                // = 10000000 ticks, and sub-100ns digits are dropped by integer division.
                long ticks = (parts[0] * DataTypeFactory.NanosecondsPerSecond + parts[1]) / DataTypeFactory.NanosecondsPerTick;
                // The offset comes from the current moment, not from the value's own date, so
                // values on the far side of a daylight-saving change get today's offset.
                long offset = (long) DateTimeOffset.Now.Offset.TotalMilliseconds * DataTypeFactory.MillisecondTicks;

                if (this.timeZone.IsDaylightSavingTime(DateTime.Now))
                {
                    // With daylight saving active, the DST delta is taken off the current offset,
                    // which leaves the zone's standard offset in ticks.
                    offset -= this.timeZone.GetDaylightChanges(DateTime.Now.Year).Delta.Ticks;
                }

                ticks += offset;
                // The epoch is added after the offset, which turns epoch-relative ticks into ticks
                // counted from year 1.
                ticks += DataTypeFactory.UnixEpochTicks;
                value = new AT(ticks);
            }

            return value;
        }
    }
}
