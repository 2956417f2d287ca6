/*
 * Holds a number as a digit string scaled by a power of ten, value = digits × 10^exponent,
 * together with a sign flag. Format renders it in general, fixed or scientific form, and ToString
 * uses the general form. ToDecimal parses that text directly when the precision fits the requested
 * digit limit. Otherwise it rebuilds integer and fraction strings limited to that many digits and
 * parses those. The digit text is produced once from the DigitBuffer and then cached.
 */
using System;
using System.Globalization;

namespace QueryEngine {
    internal class ScaledDecimal
    {
        private int exponent;
        /// <summary>
        /// Format and ToDecimal add a minus sign only when this is false.
        /// </summary>
        private bool sign;
        private DigitBuffer digits;
        private String digitText;
        public ScaledDecimal(String a, int b, bool d) : this(new DigitBuffer(a), b, d)
        {
        }
        internal ScaledDecimal(DigitBuffer s, int d, bool sign)
        {
            this.digits = s;
            this.exponent = d;
            this.sign = sign;
        }
        private String GetDigits()
        {
            String b;
            // The DigitBuffer is turned into text once and cached in digitText for later calls.
            bool c = this.digitText == null;
            if (c) {
                this.digitText = digits.ToString();
            }
            b = this.digitText;
            return b;
        }
        public int GetExponent()
        {
            int a = this.exponent;
            return a;
        }
        /// <summary>
        /// Counts the positions of digits × 10^exponent. For "123", exponent 2 gives 3 + 2 = 5
        /// (12300) and exponent -2 gives 3 (1.23); "12" with exponent -4 gives 4 because the
        /// leading zeros of 0.0012 count.
        /// </summary>
        public int GetPrecision()
        {
            int a01 = GetDigits().Length;
            int z;
            bool b01 = exponent >= 0;
            if (!b01) {
                b01 = -exponent <= a01;
                if (!b01) {
                    z = -exponent;
                } else {
                    z = a01;
                }
            } else {
                z = a01 + exponent;
            }
            return z;
        }
        /// <summary>
        /// Returns the sign flag of the number
        /// </summary>
        public bool IsNegative()
        {
            bool a = sign;
            return a;
        }
        /// <summary>
        /// Returns the decimal value of the number, limited to the given number of digits
        /// </summary>
        public decimal ToDecimal(int a)
        {
            decimal h;
            // A limit of zero or less gives 0. When the precision fits within the limit, the
            // ToString text is parsed with NumberStyles.Any, which also accepts exponent notation.
            if (a <= 0) {
                h = new decimal(0);
            } else if (this.GetPrecision() <= a) {
                var f = ToString();
                h = decimal.Parse(f, NumberStyles.Any, CultureInfo.InvariantCulture);
            } else {
                string b01 = GetDigits();
                // c01 is the number of integer digits: "12345" with exponent -2 is 123.45, so c01
                // = 3 and the mixed branch is taken; zero or less means the value is a pure
                // fraction.
                int c01 = b01.Length + this.GetExponent();
                string i;
                string d;
                if (c01 <= 0) {
                    //only a fraction part
                    i = "0";
                    // A pure fraction has -c01 leading zeros after the point, and a limit that
                    // does not reach past them gives a fraction of "0": "12" with exponent -5 is
                    // 0.00012, c01 = -3, and a = 2 yields 0.
                    if (a <= -c01) {
                        d = "0";
                    } else if (a >= b01.Length + -c01) {
                        d = Zeros(-c01) + b01;
                    } else {
                        d = Zeros(-c01) + LikeMatcher.R(b01, 0, a - -c01);
                    }
                } else if (c01 >= b01.Length) {
                    //only an integer part
                    d = "0";
                    if (a <= b01.Length) {
                        i = b01.Length == a ? b01 : LikeMatcher.R(b01, 0, a);
                    } else if (a >= c01) {
                        i = c01 == b01.Length ? b01 : b01 + Zeros(c01 - b01.Length);
                    } else {
                        i = b01 + Zeros(a - b01.Length);
                    }
                } else {
                    //integer and fraction part
                    if (a <= c01) {
                        i = LikeMatcher.R(b01, 0, c01 == a ? c01 : a);
                        d = "0";
                    } else if (a >= b01.Length) {
                        i = LikeMatcher.R(b01, 0, c01);
                        d = LikeMatcher.R(b01, c01, b01.Length);
                    } else {
                        i = LikeMatcher.R(b01, 0, c01);
                        d = LikeMatcher.R(b01, c01, a);
                    }
                }
                // The sign rule matches Format; the text is parsed with the default number style
                // and invariant culture.
                string f = (IsNegative() ? "" : "-") + i + "." + d;
                h = decimal.Parse(f, CultureInfo.InvariantCulture);
            }
            return h;
        }
        /// <summary>
        /// String representation of number
        /// </summary>
        public String Format(int a)
        {
            string b = GetDigits();
            int d;
            int f;
            SqlBuilder h;
            int k;
            int m;
            String n;
            // Fixed and scientific output first count trailing zeros and add that count to the
            // exponent: "1200" with exponent 0 counts 2 and continues with exponent 2.
            if (a == FixedFormat) {
                d = exponent;
                f = CountTrailingZeros(b);
                if (f > 0) {
                    b = LikeMatcher.R(b, 0, b.Length - f);
                    d += f;
                }
                h = new SqlBuilder();
                if (d == 0) {
                    if (!sign) {
                        h.Py("-");
                    }
                    h.Py(b);
                } else if (d > 0) {
                    if (!sign) {
                        h.Py("-");
                    }
                    h.Py(b);
                    h.Py(Zeros(d));
                } else {
                    // k counts the digits before the decimal point: "123" with d = -2 gives k = 1;
                    // k = 0 means the digits start right after the point, and a negative k means
                    // -k zeros come before them.
                    k = b.Length - -d;
                    if (k == 0) {
                        h.Dv(0, "0.");
                        h.Py(b);
                    } else if (k > 0) {
                        h.Py(b);
                        h.Dv(k, ".");
                    } else {
                        h.Py(b);
                        h.Dv(0, Zeros(-k));
                        h.Dv(0, "0.");
                    }
                    if (!sign) {
                        h.Dv(0, "-");
                    }
                }
                n = h.ToString();
            } else if (a == ScientificFormat) {
                d = exponent;
                f = CountTrailingZeros(b);
                if (f > 0) {
                    b = LikeMatcher.R(b, 0, b.Length - f);
                    d += f;
                }
                h = new SqlBuilder();
                h.Py(b);
                h.Dv(1, ".");
                if (b.Length == 1) {
                    h.Py("0");
                }
                if (d >= 0) {
                    // m is the power of ten once a single digit stands before the point: "12" with
                    // d = 2 is 1200, so m = 2 - 1 + 2 = 3. A power of 0 gets no exponent.
                    m = b.Length - 1 + d;
                    if (m > 0) {
                        h.Py("E+");
                        h.Py(m);
                    }
                } else {
                    k = b.Length - 1 - -d;
                    if (k > 0) {
                        h.Py("E+");
                        h.Py(k);
                    } else if (k < 0) {
                        h.Py("E-");
                        h.Py(-k);
                    }
                }
                if (!sign) {
                    h.Dv(0, "-");
                }
                n = h.ToString();
            } else {
                // The general form uses the stored digits and exponent without the trailing-zero
                // adjustment; a zero exponent adds no suffix.
                h = new SqlBuilder();
                if (!sign) {
                    h.Py("-");
                }
                h.Py(b);
                if (exponent != 0) {
                    if (exponent > 0) {
                        h.Py("E+");
                        h.Py(exponent);
                    } else {
                        h.Py("E-");
                        h.Py(-exponent);
                    }
                }
                n = h.ToString();
            }
            return n;
        }
        public override String ToString()
        {
            string a = Format(GeneralFormat);
            return a;
        }
        private String Zeros(int a)
        {
            SqlBuilder b = new SqlBuilder();
            while (a-- > 0) {
                b.Py('0');
            }
            return b.ToString();
        }

        /// <summary>
        /// The loop stops at index 1, so the first two characters are never counted: "100" gives 1
        /// and "1200" gives 2.
        /// </summary>
        private int CountTrailingZeros(String a)
        {
            int c = 0;
            int b = a.Length - 1;
            while (b > 1 && a[b] == '0') {
                c++;
                b--;
            }
            return c;
        }
        /// <summary>
        /// Format compares its argument with these fields; any value other than FixedFormat or
        /// ScientificFormat selects the general form.
        /// </summary>
        public static int GeneralFormat = 0;
        public static int FixedFormat = 1;
        public static int ScientificFormat = 2;
    }
}
