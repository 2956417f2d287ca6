namespace owo220a {
    using System;

    /// <summary>
    /// Provides functionality to create data objects of a specific type from the metadata type name.
    /// </summary>
    internal abstract class DataTypeFactory
    {
        /// <summary>
        /// Gets a value for the specific type.
        /// </summary>
        /// <param name="stringData">Raw string value</param>
        /// <returns>An object of the specific type.</returns>
        public abstract object GetValue(string stringData);

        /// <summary>
        /// Gets DataTypeFactory for a specific metadata type.
        /// </summary>
        /// <param name="metadataType">Metadata type.</param>
        /// <returns>Returns DataTypeFactory for a specific datatype, or null if the type is not handled.</returns>
        public static DataTypeFactory GetFactory(string metadataType)
        {
            // Type names are matched in this order with the first match winning, so the checks for
            // the longer timestamp names must stay ahead of any looser match that could also
            // accept them.
            if (IF.Uj(metadataType, "date"))
            {
                return new DateDataTypeFactory();
            }
            else if (IF.Uj(metadataType, "timestamp_ntz"))
            {
                return new TimestampNtzDataTypeFactory();
            }
            else if (IF.Uj(metadataType, "timestamp_ltz"))
            {
                return new TimestampLtzDataTypeFactory();
            }
            else if (IF.Uj(metadataType, "timestamp_tz"))
            {
                return new TimestampTzDataTypeFactory();
            }
            else if (IF.Uj(metadataType, "time"))
            {
                return new TimeDataTypeFactory();
            }

            // Callers get null for any type not listed here and must handle it, for example by
            // keeping the raw text.
            return null;
        }

        /// <summary>
        /// The time zone used for display on the client, defaults to the current time zone reported by the
        /// operating system.
        /// </summary>
        protected internal System.TimeZone timeZone;

        /// <summary>
        /// Splits the given data on the separator into the whole part and the fractional part.
        /// </summary>
        /// <param name="stringData">Raw string value.</param>
        /// <param name="separator">Separator between the whole and the fractional part.</param>
        /// <param name="stringDataLen">Length of the string data.</param>
        /// <returns>Long array with values split on the separator.</returns>
        protected internal long[] SplitOnSeparator(string stringData, string separator, int stringDataLen)
        {
            // Only the first separator counts, so "12.5.7" splits at the first dot.
            int separatorIndex = stringData.IndexOf(separator);
            long[] result;

            // With no separator the whole text, up to the given length, is the whole part and the
            // fraction is zero: "86400" gives {86400, 0}.
            if (separatorIndex < 0)
            {
                // Only the first stringDataLen characters are read, which lets callers leave out a
                // trailing part such as a time zone offset.
                splitValues[0] = IF.a(stringData, 0, stringDataLen);
                splitValues[1] = 0;
            }
            else
            {
                int fractionStart = separatorIndex + 1;
                splitValues[0] = IF.a(stringData, 0, separatorIndex); 
                // The fraction is read as a plain integer, so its scale depends on how many digits
                // the text has. "1.5" gives 5 and "1.500000000" gives 500000000; callers treat it
                // as nanoseconds, so the text needs nine fraction digits.
                splitValues[1] = IF.a(stringData, fractionStart, stringDataLen - fractionStart);
            }

            // The shared splitValues array is returned, not a copy, so the next call on this
            // instance overwrites it. Read both values before splitting again, and don't share one
            // instance across threads.
            result = splitValues;
            return result;
        }

        /// <summary>
        /// Number of 100ns ticks per time unit
        /// </summary>
        protected internal static readonly long UnixEpochTicks = 621355968000000000;
        /// <summary>
        /// 24 * 3600 seconds * 10,000,000 ticks per second = 864,000,000,000.
        /// </summary>
        protected internal static readonly long TicksPerDay = 864000000000L;
        protected internal static readonly long TicksPerMillisecond = 10000L;
        protected internal static readonly long NanosecondsPerSecond = 1000000000L;
        protected internal static readonly long NanosecondsPerTick = 100L;
        protected internal static readonly long MillisecondTicks = 10000L;
        /// <summary>
        /// 3600 * 1000 ms * 10,000 ticks per ms = 36,000,000,000 ticks per hour.
        /// </summary>
        protected internal static readonly long TicksPerHour = 60 * 60 * 1000 * DataTypeFactory.MillisecondTicks;

        /// <summary>
        /// For timestamp_ltz and timestamp_ntz (time stamp types).
        /// </summary>
        protected internal long[] splitValues = new long[2];

        /// <summary>
        /// Initializes a new instance of the DataTypeFactory class. 
        /// </summary>
        protected internal DataTypeFactory()
        {
            // The zone is taken once, when the factory is built, so a later change to the system
            // zone is not picked up by this instance.
            this.timeZone = System.TimeZone.CurrentTimeZone;
        }
    }
}
