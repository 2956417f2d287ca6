/*
 * Base for column value converters. W reads a column's logicalType and scale properties and
 * returns the matching subclass, or null when none applies. Each instance keeps the column, the
 * settings and the properties parsed by ReadProperties. G routes a requested type code to one of
 * five abstract accessors. Static helpers give powers of ten and turn a source date pattern into a
 * .NET format string through the x token table.
 */
using System;

namespace owo230N {
    internal abstract class hlU {
        protected internal hCe U;
        protected internal ArrowColumnMetadata h;
        protected internal Af v;

        protected static readonly DateTime I;

        protected static readonly TimeZoneInfo L;

        protected static readonly TimeZoneInfo dos;

        static hlU() {
            // This epoch base is UTC, so subclass results built from it keep Kind Utc unless
            // relabelled.
            I = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            L = TimeZoneInfo.Utc;

            dos = TimeZoneInfo.Local;

            // Token table for i: each element's n is rewritten to its V. Array order matters, so
            // TZH:TZM and TZHTZM are handled before TZH.
            x = new DateFormatElement[] {
                new DateFormatElement("YY", "yy", "yy"),
                new DateFormatElement("YYYY", "yyyy", "yyyy"),
                new DateFormatElement("MON", "MMM", "MMM"),
                new DateFormatElement("DD", "dd", "dd"),
                new DateFormatElement("DY", "EEE", "ddd"),
                new DateFormatElement("HH24", "HH", "HH"),
                new DateFormatElement("HH12", "hh", "hh"),
                new DateFormatElement("AM", "a", "tt"),
                new DateFormatElement("PM", "a", "tt"),
                new DateFormatElement("MI", "mm", "mm"),
                new DateFormatElement("SS", "ss", "ss"),
                new DateFormatElement("TZH:TZM", "XXX", "zzz"),
                new DateFormatElement("TZHTZM", "XX", "zzz"),
                new DateFormatElement("TZH", "X", "zz"),
                new DateFormatElement("TZD", "z", "zzz")
            };
        }

        /// <summary>
        /// Properties are parsed once, so accessors read the scale from h without rescanning the
        /// column.
        /// </summary>
        protected internal hlU(hCe column, Af settings) {
            U = column;
            v = settings;
            h = ReadProperties(U);
        }

        public static hlU W(hCe column, Af settings) {
            hlU converter = null;

            var count = column.e();
            int scale = 0;

            string logicalType = null;

            {
                for (var index = 0; index < count; index++) {
                    hCr property = column.J(index);

                    string key = property.W();
                    string value = property.A();

                    if (OK.Ao(key, "logicalType")) {
                        logicalType = value;
                    } else if (OK.Ao(key, "scale")) {
                        scale = OK.Ax(value, 0);
                    }
                }

                // FIXED with a scale of 0 or less, any unlisted type, or a logicalType for which
                // OK.ip holds all leave the result null.
                if (!OK.ip(logicalType)) {
                    if (OK.Ao(logicalType, "DATE")) {
                        converter = new hlp(column, settings);
                    } else if (OK.Ao(logicalType, "TIME")) {
                        converter = new hll(column, settings);
                    } else if (OK.Ao(logicalType, "TIMESTAMP_LTZ")) {
                        converter = new hlZ(column, settings);
                    } else if (OK.Ao(logicalType, "TIMESTAMP_NTZ")) {
                        converter = new hZe(column, settings);
                    } else if (OK.Ao(logicalType, "TIMESTAMP_TZ")) {
                        converter = new hZg(column, settings);
                    } else if (OK.Ao(logicalType, "FIXED")) {
                        if (scale > 0) {
                            converter = new hZr(column, settings, scale);
                        }
                    }
                }
            }

            hlU result = converter;

            return result;
        }

        public object G(int index, int type, hST reader) {
            object value;

            int kind = type;

            // Type codes: 16 gives text via rg, 5 a date via rv, 17 a time via rC, and 6 a
            // timestamp via rF. Any other code gives the raw value from rE.
            switch (kind) {
            case 16:

                value = this.rg(index, reader);

                break;
            case 5:

                value = rv(index, reader);

                break;
            case 17:

                value = this.rC(index, reader);

                break;
            case 6:

                value = rF(index, reader);
                break;
            default:

                value = rE(index, reader);
                break;
            }

            return value;
        }

        /// <summary>
        /// Holds the powers of ten from 10^0 to 10^9, indexed by exponent.
        /// </summary>
        protected internal static int[] y = new int[]{
            1,
            10,
            100,
            1000,
            10000,
            100000,
            1000000,
            10000000,
            100000000,
            1000000000
        };

        /// <summary>
        /// Multiplies by 10^(9 - digits), so digits must be 0 to 9; digits 3 turns 1500 into
        /// 1500000000.
        /// </summary>
        protected internal static long A(long value, int digits) {
            var factor = y[9 - digits];

            long result = value * factor;
            return result;
        }

        /// <summary>
        /// Returns 10^digits as a long, peeling off factors of 10^9 above nine digits: vF(12) =
        /// 10^9 * 10^3. Negative digits index outside y and throw.
        /// </summary>
        protected internal static long vF(int digits) {
            long factor = 1L;

            while (digits > 9) {
                factor *= y[9];
                digits -= 9;
            }

            long result = factor * y[digits];
            return result;
        }

        protected internal abstract string rg(int index, hST reader);

        protected internal abstract DateTime rv(int index, hST reader);

        protected internal abstract TimeSpan rC(int index, hST reader);

        protected internal abstract DateTime rF(int index, hST reader);

        public abstract object rE(int index, hST reader);

        public static DateFormatElement[] x;

        /// <summary>
        /// Rewrites a source pattern in two passes: token substitution through x, then
        /// fractional-seconds FF handling.
        /// </summary>
        protected internal static string i(string format, ArrowColumnMetadata info) {
            string result = format;

            {
                for (var e = 0; e < x.Length; e++) {
                    result = OK.KQ(result, x[e].n, x[e].D());
                }
            }

            var digits = -1;
            var position = result.IndexOf("FF");

            // FF is handled only when found after the first character. A following digit sets how
            // many f's are built, so 'FF3' gives token 'FF3' and 'fff'. Otherwise the column scale
            // info.A sets the count.
            if (position > 0) {
                string token;

                if (position + 2 < result.Length) {
                    var next = (char)result[position + 2];

                    if (char.IsDigit(next)) {
                        digits = next - (int)'0';
                    } else {
                        digits = info.A;
                    }

                    token = "FF" + next;
                } else {
                    digits = info.A;
                    token = "FF";
                }

                var fraction = new hhb();

                {
                    for (var e = 0; e < digits; e++) {
                        fraction.kE("f");
                    }
                }

                result = OK.KQ(result, token, fraction.ToString());
            }

            string converted = result;
            return converted;
        }

        /// <summary>
        /// Copies byteLength, scale, charLength, logicalType and precision into fields W, A, i, g
        /// and p, and ignores other keys. Numeric values go through OK.Ax with 0 as its second
        /// argument.
        /// </summary>
        ArrowColumnMetadata ReadProperties(hCe column) {
            ArrowColumnMetadata info = new ArrowColumnMetadata();

            var count = column.e();

            {
                for (var index = 0; index < count; index++) {
                    hCr property = column.J(index);

                    string key = property.W();
                    string value = property.A();

                    if (OK.Ao(key, "byteLength")) {
                        info.W = OK.Ax(value, 0);
                    } else if (OK.Ao(key, "scale")) {
                        info.A = OK.Ax(value, 0);
                    } else if (OK.Ao(key, "charLength")) {
                        info.i = OK.Ax(value, 0);
                    } else if (OK.Ao(key, "logicalType")) {
                        info.g = value;
                    } else if (OK.Ao(key, "precision")) {
                        info.p = OK.Ax(value, 0);
                    }
                }
            }

            ArrowColumnMetadata result = info;
            return result;
        }
    }
}
