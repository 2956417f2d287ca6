/*
 * Holds a duration as months, days and nanoseconds, decoded from three variable-length zigzag
 * integers by VIntReader and formatted by a into compact unit text. a writes a leading '-' when
 * any part is negative, then prints absolute values in units from years down to nanoseconds,
 * skipping units that are zero.
 */
using System;

using System.Runtime.CompilerServices;



namespace fensato

{

    internal sealed class EdU

    {

        private const long NanosPerMicro = 1000L;



        private const long NanosPerMilli = 1000L * NanosPerMicro;



        private const long NanosPerSecond = 1000L * NanosPerMilli;



        private const long NanosPerMinute = 60L * NanosPerSecond;



        private const long NanosPerHour = 60L * NanosPerMinute;



        private readonly int months;



        private readonly int days;



        private readonly long nanoseconds;



        private EdU(int monthCount, int dayCount, long nanosecondCount)

        {

            this.months = monthCount;

            this.days = dayCount;

            nanoseconds = nanosecondCount;

        }



        /// <summary>
        /// The three values are read in order from the start of bytes: months, days, then
        /// nanoseconds.
        /// </summary>
        public static EdU Y(byte[] bytes)
        {
            return new VIntReader(bytes).Q();
        }

        /// <summary>
        /// Example: months 14, days 3 and nanoseconds 90,000,000,000 give "1y2mo3d1m30s".
        /// </summary>
        public string a()
        {

            EEU builder = new EEU();

            if (this.months < 0 || this.days < 0 || nanoseconds < 0)

            {

                builder.GC('-');

            }

            // Months are split into whole years and leftover months, so 14 becomes "1y" with 2
            // left for "mo".
            long remainder = AppendUnit(builder, this.months < 0 ? -this.months : this.months, 12L, "y");

            AppendUnit(builder, remainder, 1L, "mo");

            AppendUnit(builder, this.days < 0 ? -this.days : this.days, 1L, "d");

            // The time units are skipped entirely when nanoseconds is zero.
            if (nanoseconds != 0L)

            {

                remainder = AppendUnit(builder, nanoseconds < 0L ? -nanoseconds : nanoseconds, NanosPerHour, "h");

                remainder = AppendUnit(builder, remainder, NanosPerMinute, "m");

                remainder = AppendUnit(builder, remainder, NanosPerSecond, "s");

                remainder = AppendUnit(builder, remainder, NanosPerMilli, "ms");

                remainder = AppendUnit(builder, remainder, NanosPerMicro, "us");

                AppendUnit(builder, remainder, 1L, "ns");

            }

            return builder.ToString();

        }



        /// <summary>
        /// Writes the quotient and symbol only when number is at least one unit, and returns the
        /// remainder for the next smaller unit; otherwise it returns number unchanged.
        /// </summary>
        private static long AppendUnit(EEU builder, long number, long unit, string symbol)
        {

            long rest, result;

            if (number != 0L && number >= unit)

            {

                builder.GC((object)(number / unit)).GC(symbol);

                rest = number % unit;

            }
            else
            {
                result = number;
                return result;
            }

            result = rest;

            return result;

        }



        /// <summary>
        /// Reads sequential values from bytes, advancing position past each one.
        /// </summary>
        private sealed class VIntReader

        {

            private readonly byte[] bytes;



            private int position = 0;



            public VIntReader(byte[] data)

            {

                bytes = data;

            }



            public EdU Q()

            {

                int monthCount = (int)this.ReadVInt();

                int dayCount = (int)this.ReadVInt();

                long nanosecondCount = this.ReadVInt();

                EdU result = new EdU(monthCount, dayCount, nanosecondCount);

                return result;

            }



            private long ReadVInt()

            {

                long value = DecodeZigZag64(ReadUnsignedVInt());

                return value;

            }



            /// <summary>
            /// A first byte with its high bit clear is the value itself. Otherwise its count of
            /// leading one bits is the number of extra bytes, and its remaining low bits start the
            /// value. For example, 81 2C has one extra byte, starts at 1, and gives
            /// (1&lt;&lt;8)|0x2C = 300.
            /// </summary>
            private long ReadUnsignedVInt()
            {

                byte[] source = bytes;

                int firstByte, extraBytes, current;

                long value;

                int index;

                byte next;

                long result;

                position = (current = position) + 1;

                firstByte = (sbyte)source[current];

                if (firstByte < 0)
                {

                    // firstByte is sign-extended, so its complement has 24 leading zeros plus one
                    // per leading one bit of the byte; 0xC1 gives 26 - 24 = 2.
                    extraBytes = NumberOfLeadingZeros(~firstByte) - 24;

                    // The shift binds tighter than &, so this keeps the low 8 - extraBytes bits of
                    // the first byte.
                    value = firstByte & 255 >> extraBytes;

                    for (index = 0; index < extraBytes; index++)

                    {

                        byte[] data = bytes;

                        position = (current = position) + 1;

                        next = data[current];

                        value <<= 8;

                        value |= next & 255;

                    }
                    result = value;
                }
                else
                {

                    result = firstByte;
                }
                return result;
            }



            /// <summary>
            /// Binary search on halves, quarters and so on of the word; 0 returns 32, and 62
            /// returns 26.
            /// </summary>
            private static int NumberOfLeadingZeros(int value)
            {

                int count, result;

                if (value == 0)

                {

                    result = 32;

                }
                else
                {

                    count = 1;

                    if (value >> 16 == 0)

                    {

                        count += 16;

                        value <<= 16;

                    }

                    if (value >> 24 == 0)

                    {

                        count += 8;

                        value <<= 8;

                    }

                    if (value >> 28 == 0)

                    {

                        count += 4;

                        value <<= 4;

                    }

                    if (value >> 30 == 0)

                    {

                        count += 2;

                        value <<= 2;

                    }

                    count -= (int)((uint)value >> 31);

                    result = count;
                }

                return result;

            }



            /// <summary>
            /// Maps 0, 1, 2, 3, 4 to 0, -1, 1, -2, 2; for example, 3 gives 1 ^ -1 = -2.
            /// </summary>
            private static long DecodeZigZag64(long value)
            {

                long result = value >> 1 ^ -(value & 1L);
                return result;

            }

        }

    }

}
