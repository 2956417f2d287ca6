/*
 * Implements spreadsheet-style worksheet functions for text, value tests and dates, with one
 * sealed WAX subclass per function name. Each class overrides ov to turn an argument array into a
 * result, and PD to return the function's name. Many ov bodies follow one path: they return a WJR
 * argument unchanged, convert the other arguments through WJO helpers that fill a one-element
 * array and report success, and return WJR.F when a conversion fails. FIXED and DOLLAR do their
 * rounding by handing a fresh two-element array to the shared WQk.FL instance, then format its
 * double result. DAYS360 reads both dates through the single shared WJG.W object, so its calls
 * there must stay in order.
 */
using System;
using y6y64cR;
using System.Text;

namespace rxo220u
{


    // concatenate
    sealed class WAG : WAX
    {
        /// <summary>
        /// Arguments are scanned left to right, and the first WJR met is returned even if text was
        /// already gathered. For example, with arguments "a" and then a WJI whose S(true) array
        /// holds "b" followed by a WJR, the result is that WJR, not "ab".
        /// </summary>
        public override object ov(object[] a, bool b)
        {
            ckS sb = new ckS();
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] is WJI) // If argument is reference, get the values in the reference.
                {
                    // A WJI argument adds every object in the array that S(true) returns, in array
                    // order, rather than being converted as one value.
                    object[] obs = ((WJI) a[i]).S(true);
                    for (int j = 0; j < obs.Length; j++)
                    {
                        object o = obs[j];
                        // Stop at an error value in the reference.
                        if (o is WJR) return o;
                        // Each value is converted with WJO.m and passed to sb.Mg in argument
                        // order, so the result keeps the order in which the arguments were
                        // written.
                        sb.Mg(WJO.m(o));
                    }
                }
                else
                {
                    // Argument is not a reference.
                    if (a[i] is WJR) return a[i]; // Wrong value.
                    sb.Mg(WJO.m(a[i]));
                }
            }
            return sb.ToString();
        }
        public override int Py()
        {
            return 255;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "CONCATENATE";
        }
    }

    // exact
    sealed class WAu : WAX
    {
        public override object ov(object[] a, bool b)
        {
            // Both arguments are checked before either one is converted, so when both are WJR the
            // first one is returned.
            if (a[0] is WJR) return a[0];
            if (a[1] is WJR) return a[1];
            string s1 = WJO.m(a[0]);
            string s2 = WJO.m(a[1]);
            // String.Equals(string) compares ordinally and case-sensitively, so "Abc" against
            // "abc" returns false.
            return s1.Equals(s2);
        }
        public override int Py()
        {
            return 2;
        }
        public override int Pa()
        {
            return 2;
        }
        public override string PD()
        {
            return "EXACT";
        }
    }

    // rept
    sealed class WAk : WAX
    {
        public override object ov(object[] a, bool b)
        {
            // Get the text of the repeating.
            String text = WJO.m(a[0]);

            // Get the repeating times.
            int[] tUR = new int[1];
            // The repeat count goes through WJO.V with b. A false return gives WJR.F before any
            // text is built.
            if (!WJO.V(a[1], tUR, b)) return WJR.F;
            int times = tUR[0];
            if (times < 0) return WJR.F;
            // The product is taken as long so that a large count cannot overflow int before the
            // cap is checked. For example, "abc" repeated 10922 times is 32766 characters and
            // passes, while 10923 times is 32769 characters and gives WJR.F. A count of 0 passes
            // and yields an empty string.
            if ((long) times * text.Length > 32767) return WJR.F;

            // Repeat to build result text.
            ckS rst = new ckS();
            for (int i = 0; i < times; ++i)
            {
                rst.Mg(text);
            }
            return rst.ToString();
        }
        public override int Py()
        {
            return 2;
        }
        public override int Pa()
        {
            return 2;
        }
        public override string PD()
        {
            return "REPT";
        }
    }


    // find
    sealed class WAZ : WAX
    {
        /// <summary>
        /// True only for a count of exactly 2, even though ov also reads an optional third
        /// argument.
        /// </summary>
        public override bool tt(int count)
        {
            return count == 2;
        }
        public override object ov(object[] a, bool b)
        {
            // Get the text.
            String srch = WJO.m(a[0]);
            // Here a[0] is the text searched for and a[1] is the text searched in.
            String src = WJO.m(a[1]);
            int ofs = 0;

            // Get offset if specified. Note that the offset is counted from 1.
            if (a.Length > 2)
            {
                int[] ofsUR = new int[1];
                if (!WJO.V(a[2], ofsUR, b)) return WJR.F;
                // A 1-based start of 1 becomes offset 0, while a start of 0 or less becomes a
                // negative offset that the check below rejects.
                ofs = ofsUR[0] - 1;
            }
            // Check offset.
            if (ofs < 0 || ofs >= src.Length) return WJR.F;


            if (srch == "")
            {
                return new string(src[ofs], 1);
            }
            else
            {
                // IndexOf(string, int) uses the current culture's comparison. A hit is turned back
                // into a 1-based position: "lo" in "hello" is found at index 3, so 4 is returned.
                int rst = src.IndexOf(srch, ofs);
                if (rst == -1) return WJR.F;
                return rst + 1;
            }
        }
        public override int Py()
        {
            return 3;
        }
        public override int Pa()
        {
            return 2;
        }
        public override string PD()
        {
            return "FIND";
        }
    }

    // proper
    sealed class WBY : WAX
    {
        public override object ov(object[] a, bool b)
        {
            if (a[0] is WJR) return a[0];
            String t2 = WJO.m(a[0]);
            // Unlike text arguments in some of the other functions, a WJR argument is returned
            // before any conversion.
            return Capitalize(t2);
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "PROPER";
        }

        /// <summary>
        /// Transfer text to proper/title format.
        /// </summary>
        private String Capitalize(string text)
        {
            // Text for which WJO.d is true is returned as it came in, before any index arithmetic
            // runs.
            if (WJO.d(text)) return text;

            ckS sb = new ckS();
            int i = 0, j = text.Length;

            // Ignore the space at the beginning and ending.
            for (; i < j && text[i] == ' '; ++i) ;
            // After these two loops, text[i..j) is the text without its leading and trailing
            // spaces. For an all-space text, i reaches the end and j stops at i, so the letter
            // loop runs zero times.
            for (; j > i && text[j - 1] == ' '; --j) ;
            // The leading spaces, text[0..i), go to sb first, so the outer spacing survives; only
            // the span between i and j is recased.
            sb.Mg(cuZ.m(text, 0, i));

            // initialOfWord starts true, and only a space sets it true again. Digits and
            // punctuation leave it as it was, so "3rd" becomes "3Rd" and "o'NEIL" becomes
            // "O'neil".
            bool initialOfWord = true;
            for (int k = i; k < j; k++)
            {
                char c = text[k];
                // A space.
                if (c == ' ')
                {
                    initialOfWord = true;
                }
                // a -- z
                else if (c >= 'a' && c <= 'z')
                {
                    // Only ASCII letters change. Subtracting 32 maps 'a' (97) to 'A' (65), and
                    // adding 32 in the branch below does the reverse; accented letters pass
                    // through unchanged.
                    if (initialOfWord) c -= (char) 32;
                    initialOfWord = false;
                }
                // A -- Z
                else if (c >= 'A' && c <= 'Z')
                {
                    if (!initialOfWord) c += (char) 32;
                    initialOfWord = false;
                }
                // Other characters are kept as they are.
                sb.Mg(c);
            }
            // Handle the redundant spaces.
            sb.Mg(cuZ.l(text, j));

            return sb.ToString();
        }


    }

    // replace
    sealed class WBJ : WAX
    {
        public override object ov(object[] a, bool b)
        {
            if (a[0] is WJR) return a[0];
            // Only the two text arguments are checked for WJR. The start and length at a[1] and
            // a[2] go through WJO.V instead and become WJR.F when that fails.
            if (a[3] is WJR) return a[3];

            // Get the arguments.
            String src = WJO.m(a[0]);
            String rpc = WJO.m(a[3]);

            // Start offset. Counted from 1.
            int[] strtUR = new int[1];
            if (!WJO.V(a[1], strtUR, b)) return WJR.F;
            // The start is 1-based, so a start of 1 becomes index 0 and a start of 0 becomes -1,
            // which the next check rejects.
            int strt = strtUR[0] - 1;

            // Length to replace.
            int[] lenUR = new int[1];
            if (!WJO.V(a[2], lenUR, b)) return WJR.F;
            int len = lenUR[0];

            if (strt < 0 || len < 0) return WJR.F;

            // Replace the text.
            strt = System.Math.Min(strt, src.Length);
            ckS sb = new ckS();
            sb.Mg(cuZ.m(src, 0, strt));
            sb.Mg(rpc);
            // The second split point is also clamped. For "abcdef" with start 2 and length 3, strt
            // goes from 1 to min(4, 6) = 4, so the text is split at indices 1 and 4 around rpc.
            strt = System.Math.Min(strt + len, src.Length);
            sb.Mg(cuZ.l(src, strt));
            return sb.ToString();
        }
        public override int Py()
        {
            return 4;
        }
        public override int Pa()
        {
            return 4;
        }
        public override string PD()
        {
            return "REPLACE";
        }
    }

    // substitute
    sealed class WBc : WAX
    {
        public override bool tt(int count)
        {
            // True only for a count of exactly 3, though ov also accepts a fourth argument giving
            // the occurrence number.
            return count == 3;
        }
        public override object ov(object[] a, bool b)
        {
            // Only the source is checked for WJR; the old and new texts are converted without that
            // check.
            if (a[0] is WJR) return a[0];

            // Get the arguments.
            String src = WJO.m(a[0]);
            String pa = WJO.m(a[1]);
            String sb = WJO.m(a[2]);

            // Replace all occurrences.
            if (a.Length == 3)
            {
                // An empty old text returns the source unchanged. This also keeps String.Replace
                // from being called with an empty oldValue, which it rejects with an exception.
                if (pa.Length == 0) return src;
                // Returns the string where pa is replaced with sb.
                // Searching starts from the first character.
                return src.Replace(pa, sb);
            }
            // Searches only for pa at occurrence NO. paNa
            else
            {
                int[] paNaUR = new int[1];
                if (!WJO.V(a[3], paNaUR, b)) return WJR.F;
                int paNa = paNaUR[0];
                // Occurrence numbers count from 1, so zero or a negative number gives WJR.F.
                if (paNa <= 0) return WJR.F;

                int ofs = 0;
                int occ = 1;

                // The loop stops after paNa matches. paNa is at least 1 here, so the loop runs at
                // least once.
                while (occ <= paNa)
                {
                    // Each search starts just past the previous match, so matches never overlap:
                    // in "aaaa", "aa" is found at 0 and then at 2. If there are fewer matches than
                    // paNa, the source is returned unchanged.
                    int stoc = src.IndexOf(pa, ofs);

                    // Return the original string.
                    if (stoc == -1) return src;

                    // After the loop, ofs is the end of the paNa-th match and ofs - pa.Length is
                    // its start. For "a-b-c" with "-" and occurrence 2, the matches are at 1 and
                    // then 3, so ofs = 4 and the split points are 3 and 4.
                    ofs = stoc + pa.Length;
                    ++occ;
                }

                ckS sb1 = new ckS();
                sb1.Mg(cuZ.m(src, 0, ofs - pa.Length));
                sb1.Mg(sb);
                sb1.Mg(cuZ.l(src, ofs));

                return sb1.ToString();
            }
        }
        public override int Py()
        {
            return 4;
        }
        public override int Pa()
        {
            return 3;
        }
        public override string PD()
        {
            return "SUBSTITUTE";
        }
    }

    // T
    sealed class WBS : WAX
    {
        public override object ov(object[] a, bool b)
        {
            // Only an argument that already is a string passes through. Numbers, bools, WJR values
            // and null all give an empty string.
            if (a[0] is String)
                return a[0];
            return "";
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "T";
        } 
    }
    
    // value
    sealed class WBW: WAX
    {
        public override object ov(object[] a, bool b)
        {
            //If parameter is number.
            double[] numUR = new double[1];
            // Numeric conversion is tried first. Only when it fails is the argument read as a
            // date, and WJO.n then supplies that date's number.
            if (WJO.n(a[0], numUR, b)) return numUR[0];

            //If parameter is date format.
            System.DateTime[] dateUR = new System.DateTime[1];
            // A date read with WJO.m still needs WJO.n to turn it into a number; if either call
            // fails, the result is WJR.F.
            if (WJO.m(a[0], dateUR, b, true) && WJO.n(dateUR[0], numUR, b))
                return numUR[0];

            //Other cases.
            return WJR.F;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "VALUE";
        } 
    }
    
    
    // fixed
    sealed class WBA : WAX
    {
        public override bool tt(int count)
        {
            // True for any positive count; ov reads a[1] and a[2] only when they are present.
            return count > 0;
        }
        public override object ov(object[] a, bool b)
        {
            //The number of decimals.
            int per = 2;
            // When no decimal count is given, 2 decimals are used.
            if (a.Length > 1)
            {
                int[] perUR = new int[1];
                if (!WJO.V(a[1], perUR, b)) return WJR.F;
                per = perUR[0];
            }
            //If separated by comma(,).
            bool comma = true;
            if (a.Length > 2)
            {
                bool[] noCommaUR = new bool[1];
                if (!WJO.f(a[2], noCommaUR, b)) return WJR.F;
                // A true third argument means no separators, so it is inverted into comma.
                comma = !noCommaUR[0];
            }

            //Round.
            object[] ass = new object[2];
            ass[0] = a[0];
            ass[1] = per;
            // The value and the decimal count are rounded by WQk.FL, and any WJR it returns passes
            // out unchanged. Any other result is cast to double.
            object chk = WQk.FL.ov(ass, b);
            if (chk is WJR) return chk;
            double rnd = (double) chk;

            //Construct the answer expression.
            StringBuilder builder = new StringBuilder();
            // "N" gives group separators and "F" gives none, both following the current culture.
            // For example, 1234.567 with 2 decimals under an en-US culture gives "1,234.57" with N
            // and "1234.57" with F.
            if (comma) builder.Append("N");//Comma.
            else builder.Append("F");//No comma.

            //decimal digits.
            if (per <= 0) builder.Append(0);
            else builder.Append(per);

            return rnd.ToString(builder.ToString(), System.Globalization.CultureInfo.CurrentCulture);
        }
        public override int Py()
        {
            return 3;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "FIXED";
        }
    }
    
    // dollar
    sealed class WBB : WAX
    {
        public override bool tt(int count)
        {
            return count > 0;
        }
        public override object ov(object[] a, bool b)
        {
            //The number of decimals.
            int per = 2;

            if (a.Length > 1)
            {
                int[] perUR = new int[1];
                if (!WJO.V(a[1], perUR, b)) return WJR.F;
                per = perUR[0];
            }

            // Decimal counts above 99 are rejected before any rounding is done.
            if (per > 99) return WJR.F;

            //Round.
            object[] ass = new object[2];
            ass[0] = a[0];
            ass[1] = per;
            object chk = WQk.FL.ov(ass, b);
            if (chk is WJR) return chk;
            double rnd = (double) chk;

            //Format.
            System.Globalization.NumberFormatInfo format = (System.Globalization.NumberFormatInfo) System.Globalization.NumberFormatInfo.CurrentInfo.Clone();
            format.CurrencyDecimalDigits = per < 0 ? 0 : per;
            // "C" takes the currency symbol, the negative pattern and the separators from the
            // cloned current-culture format. A negative decimal count shows 0 decimals.
            return rnd.ToString("C", format);
        }
        public override int Py()
        {
            return 2;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "DOLLAR";
        }
    }
    
    // code
    sealed class WBp : WAX
    {
        public override object ov(object[] a, bool b)
        {
            if (a[0] is WJR) return a[0];

            String srcStr = WJO.m(a[0]);
            // Text for which WJO.d is true gives WJR.F before srcStr[0] is read.
            if (WJO.d(srcStr)) return WJR.F;

            // Return value of the first character.
            char chr = srcStr[0];
            // The result is the UTF-16 code unit of the first char, so "A" gives 65. A character
            // outside the Basic Multilingual Plane yields only its high surrogate.
            return (int) chr;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override String PD()
        {
            return "CODE";
        }
    }
    
    // search
    sealed class WBd : WAX
    {
        public override bool tt(int count)
        {
            return count == 2;
        }
        public override object ov(object[] a, bool b)
        {
            if (a[0] is WJR) return a[0];
            if (a[1] is WJR) return a[1];

            String src = WJO.m(a[0]);
            String srch = WJO.m(a[1]);

            // Start offset. Counted from 1.
            int strt = 0;
            if (a.Length > 2)
            {
                int[] strtUR = new int[1];
                if (!WJO.V(a[2], strtUR, b)) return WJR.F;
                // The start is 1-based, so 1 becomes 0. Unlike FIND, it is not range-checked here
                // before being handed to E.
                strt = strtUR[0] - 1;
            }

            // Here a[0] goes to the WcW constructor and a[1] to E, which is the reverse of FIND's
            // argument order. A result of -1 gives WJR.F, and any other result is returned plus
            // one.
            WcW rx = new WcW(WJZ.dso, src, true, false);
            int rst = rx.E(srch, strt);
            if (rst == -1) return WJR.F;
            return rst + 1;
        }
        public override int Py()
        {
            return 3;
        }
        public override int Pa()
        {
            return 2;
        }
        public override String PD()
        {
            return "SEARCH";
        }
    }

    // iserror
    sealed class WBl : WAX
    {
        public override String PD()
        {
            return "ISERROR";
        }
        public override object ov(object[] a, bool b)
        {
            String s1 = WJO.m(a[0]);
            // True for any WJR argument. The s1 conversion above does not affect the result.
            return a[0] is WJR;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // error.type
    sealed class WBQ : WAX
    {
        public override String PD()
        {
            return "ERROR.TYPE";
        }
        public override object ov(object[] a, bool b)
        {
            object o = a[0];
            // Each comparison is by reference against one WJR field, mapping those seven fields to
            // 1 through 7. Any other argument, including a non-error value, returns WJR.J itself
            // rather than a number.
            if (o == WJR.a)
                return 1;
            if (o == WJR.X)
                return 2;
            if (o == WJR.F)
                return 3;
            if (o == WJR.e)
                return 4;
            if (o == WJR.Q)
                return 5;
            if (o == WJR.w)
                return 6;
            if (o == WJR.J)
                return 7;
            return WJR.J;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    } 

    // isblank
    sealed class WBV : WAX
    {
        public override String PD()
        {
            return "ISBLANK";
        }
        public override object ov(object[] a, bool b)
        {
            // Only null counts as blank; an empty string gives false.
            return a[0] == null;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // iserr
    sealed class WBX : WAX
    {
        public override String PD()
        {
            return "ISERR";
        }
        public override object ov(object[] a, bool b)
        {
            // True for every WJR except WJR.J, which ISNA tests for alone.
            return a[0] is WJR && a[0] != WJR.J;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // islogical
    sealed class WBh : WAX
    {
        public override String PD()
        {
            return "ISLOGICAL";
        }
        public override object ov(object[] a, bool b)
        {
            // True only for a boxed bool, not for numbers or for text such as "TRUE".
            return a[0] is bool;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // iseven
    sealed class WBn : WAX
    {
        public override String PD()
        {
            return "ISEVEN";
        }
        public override object ov(object[] a, bool b)
        {
            double[] numUR = new double[1];
            // An argument that WJO.n cannot convert gives WJR.F rather than false.
            if (!WJO.n(a[0], numUR, b)) return WJR.F;

            // The absolute value is passed to WJU.m first, and its result is tested with % 2, so
            // -4 and 4 give the same answer.
            double rst = WJu.m(System.Math.Abs(numUR[0]));
            return rst % 2 == 0;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // isna
    sealed class WBM : WAX
    {
        public override String PD()
        {
            return "ISNA";
        }
        public override object ov(object[] a, bool b)
        {
            // This is a reference comparison with the single WJR.J object, so any other WJR gives
            // false.
            return a[0] == WJR.J;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // isnontext
    sealed class WBt : WAX
    {
        public override String PD()
        {
            return "ISNONTEXT";
        }
        public override object ov(object[] a, bool b)
        {
            // Everything that is not a string counts as nontext, including null and WJR values.
            return !(a[0] is String);
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // isnumber
    sealed class WBI : WAX
    {
        public override String PD()
        {
            return "ISNUMBER";
        }
        public override object ov(object[] a, bool b)
        {
            return WJO.G(a[0]);
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // isodd
    sealed class WBe : WAX
    {
        public override String PD()
        {
            return "ISODD";
        }
        public override object ov(object[] a, bool b)
        {
            double[] numUR = new double[1];
            if (!WJO.n(a[0], numUR, b)) return WJR.F;

            // This mirrors ISEVEN with the test inverted, so for any input that converts, exactly
            // one of the two returns true.
            double rst = WJu.m(System.Math.Abs(numUR[0]));
            return rst % 2 != 0;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // isref
    sealed class WBR : WAX
    {
        public override String PD()
        {
            return "ISREF";
        }
        public override object ov(object[] a, bool b)
        {
            // Both conditions are needed: a WJI whose Y() returns null gives false.
            return a[0] is WJI && ((WJI) a[0]).Y() != null;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override bool Pe()
        {
            return true;
        }
        public override bool PH()
        {
            return true;
        }
    }
    
    // istext
    sealed class WBf : WAX
    {
        public override String PD()
        {
            return "ISTEXT";
        }
        public override object ov(object[] a, bool b)
        {
            return a[0] is String;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // n
    sealed class WBO : WAX
    {
        public override String PD()
        {
            return "N";
        }
        public override object ov(object[] a, bool b)
        {
            // A WJR argument is returned before the number test, so errors pass through instead of
            // becoming 0.
            if (a[0] is WJR) return a[0];
            // Return the number if it is a number.
            if (WJO.G(a[0]))
            {
                double[] numUR = new double[1];
                // The bool result is ignored because WJO.G has already returned true for this
                // argument.
                WJO.n(a[0], numUR, b);
                return numUR[0];
            }
            // Return 1 if true,
            // 0 if false.
            if (a[0] is bool)
            {
                // A bool maps to 1.0 or 0.0. Text, null and anything else fall through to 0.0,
                // which is also a double.
                double ret = (bool) a[0] ? 1 : 0;
                return ret;
            }
            // Return 0 as default.
            return 0.0;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }
    
    // na
    sealed class WBG : WAX
    {
        public override string PD()
        {
            return "NA";
        }
        public override object ov(object[] a, bool b)
        {
            // The argument array is never read, so the result is WJR.J whatever is passed.
            return WJR.J;
        }
        public override int Py()
        {
            return 0;
        }
        public override int Pa()
        {
            return 0;
        }
    }
    
    // type
    sealed class WBu : WAX
    {
        public override String PD()
        {
            return "TYPE";
        }
        public override object ov(object[] a, bool b)
        {
            object arg = a[0];
            // The type codes 1, 2, 4, 16 and 64 are returned as boxed doubles, unlike the int
            // codes from ERROR.TYPE. Null matches no test and gives WJR.F.
            if (WJO.G(arg))
                return (Double) 1;

            if (arg is String)
                return (Double) 2;

            if (arg is bool)
                return (Double) 4;

            if (arg is WJR)
                return (Double) 16;

            if (arg is WJI)
                return (Double) 64;

            return WJR.F;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
    }

    // NOW
    sealed class WBk : WAX
    {
        public override String PD()
        {
            return "NOW";
        }
        public override object ov(object[] a, bool b)
        {
            // The result is whatever WJG.h() returns at the moment ov runs; nothing is cached in
            // this class.
            return WJG.h();
        }
        public override int Py()
        {
            return 0;
        }
        public override int Pa()
        {
            return 0;
        }
        public override bool PN()
        {
            return true;
        }
    }
    
    // date
    sealed class WBZ : WAX
    {
        public override object ov(object[] a, bool b)
        {
            double[] yR = new double[1];
            double[] mR = new double[1];
            double[] dR = new double[1];
            // Year, month and day all convert through WJO.n, and a failure in any one of them
            // gives WJR.F.
            if (!(WJO.n(a[0], yR, b) && WJO.n(a[1], mR, b) && WJO.n(a[2], dR, b)))
                return WJR.F;

            // A year outside 0 to 9999 gives WJR.w, not WJR.F.
            if (yR[0] < 0 || yR[0] > 9999) return WJR.w;
            if (yR[0] >= 0 && yR[0] <= 99)
            {
                // Years 0 to 99 become 1900 to 1999, so 24 means 1924, while 100 stays as year
                // 100.
                yR[0] = yR[0] + 1900;
            }

            // Month and day are truncated to int. A month outside 1 to 12, or a day outside the
            // month, rolls over into the neighbouring months and years.
            try
            {
                // Starting from day 1 means AddMonths never has to clamp the day. For example,
                // (2020, 14, 1) gives 1 Feb 2021, and (2021, 3, 0) gives 1 Mar 2021 minus one day,
                // which is 28 Feb 2021.
                return new System.DateTime((int) yR[0], 1, 1).AddMonths((int) mR[0] - 1).AddDays((int) dR[0] - 1);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // AddMonths and AddDays throw this exception when the result falls outside
                // DateTime's range of years 1 to 9999, and that case is returned as WJR.w.
                return WJR.w;
            }
        }
        public override int Py()
        {
            return 3;
        }
        public override int Pa()
        {
            return 3;
        }
        public override String PD()
        {
            return "DATE";
        }
    }
    
    // days360
    sealed class WpY : WAX
    {
        public override bool tt(int count)
        {
            return count == 2;
        }
        public override object ov(object[] a, bool b)
        {
            System.DateTime[] f2R = new System.DateTime[1];
            System.DateTime[] t2R = new System.DateTime[1];
            if (!(WJO.m(a[0], f2R, b, true) && WJO.m(a[1], t2R, b, true)))
                return WJR.F;

            // When there is no third argument, fmR[0] stays false and the else branch below
            // applies.
            bool[] fmR = new bool[1];
            if (a.Length > 2)
            {
                if (!WJO.f(a[2], fmR, b)) return WJR.F;
            }

            // Both dates share the one WJG.W object. U must be called before f, q and m are read,
            // and the start date's values are copied into locals before the second U call replaces
            // them. The final formula uses m as the year, q as the month and f as the day.
            WJG cal = WJG.W;
            cal.U(f2R[0]);
            int bd = cal.f();
            int bm = cal.q();
            int bY = cal.m();
            cal.U(t2R[0]);
            int ed = cal.f();
            int em = cal.q();
            int eY = cal.m();

            // When the flag is true, a 31st on either end simply becomes the 30th.
            if (fmR[0])
            {
                if (ed == 31) ed = 30;
                if (bd == 31) bd = 30;
            }
            else
            {
                if (bd == 31) bd = 30;
                if (ed == 31)
                {
                    // When the flag is false, a start on the 31st first becomes the 30th. An end
                    // on the 31st becomes the 30th only if the start day is 30 or more after that
                    // adjustment; otherwise the end moves to the 1st of the next month. For
                    // example, 15 Jan to 31 Mar becomes 15 Jan to 1 Apr, giving 3 * 30 - 14 = 76,
                    // while the true flag gives 2 * 30 + 15 = 75.
                    if (bd >= 30)
                    {
                        ed = 30;
                    }
                    else
                    {
                        ed = 1;
                        ++em;
                        // A move past December wraps the end to January of the following year.
                        if (em > 12)
                        {
                            em = 1;
                            ++eY;
                        }
                    }
                }
            }
            // Every month counts as 30 days, and the result is negative when the end date comes
            // before the start date.
            return ((eY - bY) * 12 + em - bm) * 30 + (ed - bd);
        }
        public override int Py()
        {
            return 3;
        }
        public override int Pa()
        {
            return 2;
        }
        public override string PD()
        {
            return "DAYS360";
        }
    }

    // datevalue
    sealed class WpJ : WAX
    {
        public override object ov(object[] a, bool b)
        {
            String txt = WJO.m(a[0]);
            // Empty text gives WJR.F before any attempt to read a date.
            if (txt.Length == 0)
                return WJR.F;

            System.DateTime[] what = new System.DateTime[1];

            //If parameter is date format.
            double[] tDV = new double[1];
            // The text must read as a date through WJO.m, and that date must then convert to a
            // number through WJO.n. A number argument that is not a date gives WJR.F, unlike
            // VALUE.
            if (WJO.m(a[0], what, b, true)
                && WJO.n(what[0], tDV, b))
            {
                return tDV[0];
            }

            //Other cases.
            return WJR.F;
        }

        public override int Py()
        {
            return 1;
        }

        public override int Pa()
        {
            return 1;
        }

        public override String PD()
        {
            return "DATEVALUE";
        }
    }

    // year
    sealed class Wpc : WAX
    {
        public override object ov(object[] a, bool b)
        {
            System.DateTime[] what = new System.DateTime[1];
            if (!WJO.m(a[0], what, b, true)) return WJR.F;

            // The year is returned as a boxed int, not a double.
            return what[0].Year;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "YEAR";
        } 
    }
    
    // ANNEE
    sealed class WpS : WAX
    {
        public override object ov(object[] a, bool b)
        {
            System.DateTime[] what = new System.DateTime[1];
            if (!WJO.m(a[0], what, b, true)) return WJR.F;

            // This does the same as YEAR, differing only in the name PD returns.
            return what[0].Year;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "ANNEE";
        } 
    }

    // month
    sealed class WpW : WAX
    {
        public override object ov(object[] a, bool b)
        {
            System.DateTime[] what = new System.DateTime[1];
            if (!WJO.m(a[0], what, b, true)) return WJR.F;

            // The month is 1 to 12, returned as an int.
            return what[0].Month;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "MONTH";
        } 
    }
    
    // day
    sealed class WpA : WAX
    {
        public override object ov(object[] a, bool b)
        {
            System.DateTime[] what = new System.DateTime[1];
            if (!WJO.m(a[0], what, b, true)) return WJR.F;

            // The day of the month is 1 to 31, returned as an int.
            return what[0].Day;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "DAY";
        } 
    }
    
    // hour
    sealed class WpB : WAX
    {
        public override object ov(object[] a, bool b)
        {
            System.DateTime[] what = new System.DateTime[1];
            if (!WJO.m(a[0], what, b, true)) return WJR.F;

            // The hour is 0 to 23, so a date with no time part gives 0.
            return what[0].Hour;
        }
        public override int Py()
        {
            return 1;
        }
        public override int Pa()
        {
            return 1;
        }
        public override string PD()
        {
            return "HOUR";
        } 
    }
}
