/*
 * Converts FIXED columns that hlU.W gives a positive scale. rE builds a decimal whose mantissa is
 * the reader's raw integer and whose scale is the column scale, so 12345 with scale 2 becomes
 * 123.45. Values that are already decimal pass through, and other types give null. The date, time
 * and timestamp accessors always throw an IT naming the column.
 */
using System;

namespace owo230N {
    internal sealed class hZr : hlU {
        private int scale;

        protected internal hZr(hCe column, Af settings, int scale) : base(column, settings) {
            this.scale = scale;
        }

        protected internal override string rg(int index, hST reader) {
            object value;

            // For hSC readers, the value from vd is formatted through XI when it is an XI,
            // otherwise by its own ToString; rE is not consulted.
            if (reader is hSC) {
                value = reader.vd(index);

                if (value is XI) {
                    string number = ((XI)value).G(XI.bjy);
                    return number;
                }
            } else {
                value = rE(index, reader);
            }

            string text = value != null ? value.ToString() : null;
            return text;
        }

        protected internal override DateTime rv(int index, hST reader) {
            string[] args = new string[] { U.D() };
            throw new IT("CoreException", OK.pW("Unable to cast [{0}] to a Date.", args));
        }

        protected internal override TimeSpan rC(int index, hST reader) {
            string[] args = new string[] { U.D() };
            throw new IT("CoreException", OK.pW("Unable to cast [{0}] to a Time.", args));
        }

        protected internal override DateTime rF(int index, hST reader) {
            string[] args = new string[] { U.D() };
            throw new IT("CoreException", OK.pW("Unable to cast [{0}] to a Timestamp.", args));
        }

        public override object rE(int index, hST reader) {
            object raw = reader.gv(index);
            object result;

            if (raw is decimal) {
                result = raw;
            } else if (raw is long) {
                // Splits the 64-bit value into low and high 32-bit words for the decimal
                // constructor. For negatives, each word is bitwise inverted, the low word gets +1,
                // and the sign flag is set.
                var number = (long)raw;
                var low = (int)(number & 4294967295L);
                var high = (int)((number >> 32) & 4294967295L);

                if (number < 0L) {
                    result = new decimal(~low + 1, ~high, 0, true, (byte)scale);
                } else {
                    result = new decimal(low, high, 0, false, (byte)scale);
                }
            } else if (raw is int) {
                var number = (int)raw;

                if (number < 0) {
                    // The magnitude comes from ~n + 1, so -12345 with scale 2 gives 12345 and the
                    // result -123.45.
                    result = new decimal(~number + 1, 0, 0, true, (byte)scale);
                } else {
                    result = new decimal(number, 0, 0, false, (byte)scale);
                }
            } else if (raw is short) {
                var number = (short)raw;

                if (number < 0) {
                    result = new decimal(~number + 1, 0, 0, true, (byte)scale);
                } else {
                    result = new decimal((int)number, 0, 0, false, (byte)scale);
                }
            } else if (raw is byte) {
                var number = (byte)raw;

                // A byte with its high bit set counts as negative: 200 becomes 256 - 200 = 56,
                // which with scale 2 is -0.56.
                if ((number & 128) != 0) {
                    result = new decimal(256 - number, 0, 0, true, (byte)scale);
                } else {
                    result = new decimal((int)number, 0, 0, false, (byte)scale);
                }
            } else if (raw is sbyte) {
                var number = (sbyte)raw;
                // Builds an XI from the absolute value and -scale, formats it with XI.bjy and
                // parses the text as a decimal.
                var text = new XI(OK.Az((int)Math.Abs(number)), -scale, (number > 0)).G(XI.bjy);
                result = decimal.Parse(text);
            } else {
                result = null;
            }

            return result;
        }
    }
}
