/*
 * Static string helpers for the parser code: null-safe and case-insensitive comparisons,
 * splitting, padding, digit checks and identifier cleanup. They also map type codes and hash
 * algorithm names to fixed values, and build WIk errors with fixed numeric codes. Apart from the
 * cached invariant culture, the only state involved is the counter table the caller passes to
 * m(Hashtable, string, bool).
 */
namespace dds240O
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Text;
    #region Used Types
    using ERR = WIk;
    #endregion
    internal sealed class WXH
    {
        public WXH()
        {
        }
        /// <summary>
        /// Cached invariant culture used by Q and o, so comparisons and lowering do not follow the
        /// current thread culture.
        /// </summary>
        private static CultureInfo invariant = CultureInfo.InvariantCulture;
        public static bool g(string b)
        {
            // True for null or an empty string; whitespace-only text counts as non-empty.
            bool c = (((b) == null) || (!((b).Length > 0)));
            return c;
        }
        public static bool m(string b, string c)
        {
            bool e;
            // Two nulls are equal, and a null and a non-null are not; otherwise String.Equals
            // compares ordinally.
            bool f = (!((b) == null));
            if (!f)
                e = ((c) == null);
            else
                e = (b.Equals(c));
            return e;
        }
        public static bool Y(string b, string c)
        {
            // Passing a null culture makes T use IWz.ir instead of a culture compare.
            bool e = (WXH.T(b, c, null));
            return e;
        }
        public static bool Q(string b, string c)
        {
            bool e = (WXH.T(b, c, invariant));
            return e;
        }
        public static bool T(string b, string c, System.Globalization.CultureInfo e)
        {
            bool f;
            // If either side is null, the result is true only when both are null.
            bool h = (((b) != null) && ((c) != null));
            if (!h)
                f = ((b) == (c));
            else
            {
                // Lengths must match before any case-insensitive compare runs, so strings a
                // culture would treat as equal at different lengths are reported unequal.
                h = (((b).Length) == ((c).Length));
                if (!h)
                    f = (false);
                else
                {
                    h = (!((e) == null));
                    if (!h)
                        f = (IWz.ir(b, c));
                    else
                        f = ((e.CompareInfo.Compare(b, c, System.Globalization.CompareOptions.IgnoreCase)) == (0));
                }
            }
            return f;
        }
        public static string o(string b)
        {
            string c;
            bool e = (!((b) == null));
            if (e)
                c = (((b).ToLower(invariant)));
            else
                c = (null);
            return c;
        }
        public static int m(string b)
        {
            // Convert.ToInt32 returns 0 for a null string and throws FormatException or
            // OverflowException for text that is not a 32-bit integer.
            int c = (System.Convert.ToInt32(b));
            return c;
        }
        public static string F(int b)
        {
            string c = (((b)).ToString());
            return c;
        }
        public static int a(string b)
        {
            // The code is upper-cased with the invariant culture first, so matching ignores case;
            // a null argument throws here. Exact codes are tested before the N prefix, and
            // anything unmatched yields 0: "an" gives 3, "N2" gives 4, "X" gives 0.
            b = b.ToUpper(CultureInfo.InvariantCulture);
            int c;
            bool e = (!(b.Equals("DT")));
            if (!e)
                c = 5;
            else
            {
                e = (!(b.Equals("TM")));
                if (!e)
                    c = (6);
                else
                {
                    e = (!(b.Equals("R")));
                    if (!e)
                        c = (7);
                    else
                    {
                        e = (!(b.Equals("ID")));
                        if (!e)
                            c = (1);
                        else
                        {
                            e = (!(b.Equals("AN")));
                            if (!e)
                                c = (3);
                            else
                            {
                                e = (!(b.Equals("A")));
                                if (!e)
                                    c = (2);
                                else
                                {
                                    e = (!(b.Equals("B")));
                                    if (!e)
                                        c = (8);
                                    else
                                    {
                                        e = (!(b.StartsWith("N", System.StringComparison.Ordinal)));
                                        if (!e)
                                            c = (4);
                                        else
                                            c = (0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return c;
        }
        public static string R(string b)
        {
            string c = null;
            string e;
            // Null is treated as empty, and empty input returns an empty string instead of
            // throwing.
            bool f = (((b) == null));
            if (f)
                b = "";
            b = WXH.o(b);
            f = !b.Equals("");
            if (!f)
                c = "";
            else
            {
                // Each branch accepts a short name, a hyphenated form where one exists and a
                // dotted numeric identifier, all compared after lower-casing, and returns one
                // canonical name: "SHA256" becomes "sha-256", while "SHA-1" becomes "sha1".
                f = (!b.Equals("sha1") && (!b.Equals("sha-1")) && (!b.Equals("1.3.14.3.2.26")));
                if (!f)
                    c = ("sha1");
                else
                {
                    f = (!b.Equals("md5") && (!b.Equals("1.2.840.113549.2.5")));
                    if (!f)
                        c = ("md5");
                    else
                    {
                        f = (!b.Equals("sha-256") && (!b.Equals("sha256")) && (!b.Equals("2.16.840.1.101.3.4.2.1")));
                        if (!f)
                            c = ("sha-256");
                        else
                        {
                            f = (!b.Equals("sha-384") && (!b.Equals("sha384")) && (!b.Equals("2.16.840.1.101.3.4.2.2")));
                            if (!f)
                                c = ("sha-384");
                            else
                            {
                                f = (!b.Equals("sha-512") && (!b.Equals("sha512")) && (!b.Equals("2.16.840.1.101.3.4.2.3")));
                                if (!f)
                                    c = ("sha-512");
                                else
                                {
                                    // Names outside these six families reach the throw with code
                                    // 1099.
                                    f = (!b.Equals("sha-224") && (!b.Equals("sha224")) && (!b.Equals("2.16.840.1.101.3.4.2.4")));
                                    if (!f)
                                        c = ("sha-224");
                                    else
                                        throw new ERR(1099, "Unsupported hash algorithm.");
                                }
                            }
                        }
                    }
                }
            }
            e = (c);
            return e;
        }
        public static string[] F(string b, char c)
        {
            string[] e = (new string[0]);
            // A null string throws here.
            int f = (b.Length);
            System.Collections.ArrayList h;
            int l;
            int p;
            char r;
            string[] t;
            // Empty input returns an empty array. Each separator closes a piece from the last
            // start l up to its index p, and l moves past it; a piece after the final separator is
            // added only if characters remain. For "a,b," with ',' the pieces come from
            // IWz.Eq(b,0,1) and IWz.Eq(b,2,3), with nothing after the trailing comma, while a
            // leading separator adds IWz.Eq(b,0,0).
            bool u = (f > (0));
            if (!u)
                t = (e);
            else
            {
                h = (new System.Collections.ArrayList());
                l = (0);
                for (p = 0; p < f; p++)
                {
                    r = b[p];
                    u = (!(r == c));
                    if (!u)
                    {
                        h.Add(IWz.Eq(b, l, p));
                        l = (p + 1);
                    }
                }
                u = (l >= f);
                if (!u)
                    h.Add(IWz.Eq(b, l, f));
                t = (string[])(h.ToArray(typeof(string)));
            }
            return t;
        }
        public static string v(string b, int c)
        {
            string e = (WXH.F(c));
            string f;
            // Only a one-character number gets a leading zero: v("x", 7) gives "x07", v("x", 12)
            // gives "x12", and -5 stays "-5" because it already has two characters.
            bool h = (!((e).Length == (1)));
            if (!h)
                e = ('0' + e);
            f = (b + e);
            return f;
        }
        public static bool v(char b)
        {
            // ASCII digits only, unlike yo, which uses Char.IsDigit and also accepts other Unicode
            // decimal digits.
            bool c = ((b >= '0') && (!(b > '9')));
            return c;
        }
        public static bool T(string b)
        {
            // An empty string has no failing character and returns true; null throws.
            for (int c = 0; c < (b).Length; c++)
            {
                bool f = (WXH.v(b[c]));
                if (!f)
                    return false;
            }
            return true;
        }
        public static bool U(char b)
        {
            bool c = char.IsWhiteSpace(b);
            return c;
        }
        public static string m(System.Collections.Hashtable b, string c, bool e)
        {
            // Builds counter-based unique names over table b. The value IIL.Q gives for key c,
            // when non-null, is cast to int as the current count (0 otherwise), and the updated
            // count is written back through IIL.d.
            int f = (0);
            string h = (c);
            object l = IIL.Q(b, c);
            string p;
            bool r = (!((l) == null));
            if (r)
                f = ((int)l);
            r = (e);
            // With e true every call numbers the name: starting with no count, the first call
            // returns c + "1" and passes 1 to IIL.d.
            if (r)
            {
                f++;
                h = (c + f);
            }
            else
            {
                // With e false and no count, c itself is returned, and f goes to 1 and then 2,
                // which is passed back; a later call that reads 2 returns c + "_2" and passes 3.
                r = (f != (0));
                if (r)
                    h = (c + "_" + f);
                else
                    f = (1);
                f++;
            }
            l = ((f));
            IIL.d((IDictionary)b, c, l);
            p = (h);
            return p;
        }
        public static string w(int b, char c, int e)
        {
            string f = (WXH.Q((b).ToString(), c, e));
            return f;
        }
        public static string Q(string b, char c, int e)
        {
            int f = ((b).Length);
            string h;
            int l;
            string p;
            // Left-pads b with c up to width e; a string already e or more long is returned
            // unchanged, so Q("7", '0', 3) gives "007" and Q("1234", '0', 3) gives "1234".
            bool r = (f >= e);
            if (!r)
            {
                h = ("");
                for (l = 0; l < (e - f); l++)
                    h = (h + c);
                p = (h + b);
            }
            else
                p = (b);
            return p;
        }
        public static string d(string b, int c)
        {
            // Appends c as at least two digits with zero padding: d("T", 5) gives "T05".
            string e = (b + WXH.w(c, '0', 2));
            return e;
        }
        public static string x(string b)
        {
            string c = (WXH.s(b, '_'));
            return c;
        }
        public static string s(string b, char c)
        {
            System.Text.StringBuilder e;
            char f;
            int h;
            int l;
            string p;
            // Null or empty input yields an empty string.
            bool r = (WXH.g(b));
            if (r)
                p = ("");
            else
            {
                e = (new System.Text.StringBuilder());
                f = (b[0]);
                // Prefix c is added only when the first character is neither a letter nor an
                // underscore; the first character itself is then kept unchanged.
                r = ((((f == '_') || (WXH.yg(f)))));
                if (!r)
                    e.Append(c);
                e.Append(f);
                h = ((b).Length);
                for (l = 1; l < h; l++)
                {
                    f = b[l];
                    // Later characters stay if they are letters, digits, '-', '_' or '.', and
                    // every other one becomes '_' rather than c, so s("1a b", '#') gives "#1a_b".
                    r = (((!(WXH.yg(f)) && (!(WXH.yo(f))) && (!(f == '-')) && (!(f == '_')) && (!(f == '.')))));
                    if (!r)
                        e.Append(f);
                    else
                        e.Append('_');
                }
                p = (e.ToString());
            }
            return p;
        }
        public static bool Z(string b, string c)
        {
            try
            {
                // A null provider makes ParseExact use the current culture; any exception,
                // including one for a null argument, is reported as false.
                System.DateTime.ParseExact(b, c, null);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// These factories only build WIk instances with fixed codes and messages; throwing them is
        /// up to the caller.
        /// </summary>
        public static ERR i(string b)
        {
            ERR c = new ERR(1004, "The segment with tag " + b + " is not defined in the specified schema.");
            return c;
        }
        public static ERR n(string b)
        {
            ERR c = new ERR(1010, b);
            return c;
        }
        public static ERR tm(string b, int c)
        {
            ERR e = new ERR(1011, "Segment " + b + " does not have an element at position " + c);
            return e;
        }
        public static ERR tY(string b, int c)
        {
            // The composite and non-composite mismatch errors share code 1020 and differ only in
            // message text.
            ERR e = new ERR(1020, "Element at position " + c + " in segment " + b + " is a composite structure.");
            return e;
        }
        public static ERR tQ(string b, int c)
        {
            ERR e = new ERR(1020, "Element at position " + c + " in segment " + b + " is not a composite structure.");
            return e;
        }
        public static ERR tF(string b, int c)
        {
            ERR e = new ERR(1011, "Element " + b + " does not have a component at position " + c);
            return e;
        }
        public static ERR tv(string b, string c)
        {
            ERR e = new ERR(1011, "Segment " + b + " does not have a value for field " + c);
            return e;
        }
        public static ERR E(string b)
        {
            ERR c = new ERR(1044, b);
            return c;
        }
        public static bool Z(string b)
        {
            bool c = new IIB(b).k();
            return c;
        }
        public static bool yg(char b)
        {
            bool c = (System.Char.IsLetter(b));
            return c;
        }
        public static bool yo(char b)
        {
            bool c = (System.Char.IsDigit(b));
            return c;
        }
        public static ERR ym(System.Exception b)
        {
            // Always throws and never returns its declared value: an IOException is wrapped with
            // code 1000 and any other exception with 1099, both passing b and its message.
            bool c = ((((b) is System.IO.IOException)));
            if (c)
                throw new ERR(b, 1000, b.Message);
            else
                throw new ERR(b, 1099, (b).Message);
        }
        /// <summary>
        /// Setting Length truncates the builder; the parser calls this with 0 to clear its buffer,
        /// and a larger value would pad with null characters.
        /// </summary>
        public static void td(System.Text.StringBuilder b, int c)
        {
            (b).Length = c;
        }
    }
}
