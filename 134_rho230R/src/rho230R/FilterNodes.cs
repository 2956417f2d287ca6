/*
 * Builds a small tree of filter nodes that each render themselves to JSON text through Rz. WAM is
 * the shared base: it holds a string value N and two static lookup tables, g (comparator keywords
 * to comparator type names) and J (comparison symbols to operation names). WAi groups child nodes
 * under a MUST_PASS_ONE or MUST_PASS_ALL list and concatenates the children's JSON. WAO renders a
 * page-size filter, WAB a row-prefix filter and WAH a row filter with an operation, a comparator
 * and a value. The static parse helpers WAO.J, WAB.e and WAH.o take a parameter list and throw pA
 * when its size or shape is wrong.
 */
using System;





namespace rho230R
{
    internal abstract class WAM
    {
        internal string N;
        public abstract string Rz();
        /// <summary>
        /// Both tables are assigned in H(), and every WAM constructor calls H. Each new node
        /// therefore replaces g and J with fresh instances holding the same entries.
        /// </summary>
        public static tAG<string, string> g;
        public static tAG<string, string> J;
        public static void H()
        {
            g = new tAG<string, string>();
            g.e("BINARY", "BinaryComparator");
            g.e("BINARYPREFIX", "BinaryPrefixComparator");
            g.e("BIT", "BitComparator");
            g.e("LONG", "LongComparator");
            g.e("NULL", "NullComparator");
            g.e("REGEX", "RegexStringComparator");
            g.e("SUBSTRING", "SubstringComparator");
            J = new tAG<string, string>();
            J.e("=", "EQUAL");
            J.e(">", "GREATER");
            J.e(">=", "GREATER_OR_EQUAL");
            J.e("<", "LESS");
            J.e("<=", "LESS_OR_EQUAL");
            J.e("!=", "NOT_EQUAL");
        }
        public WAM()
        {
            H();
        }
        /// <summary>
        /// Sets the node's value. This is separate from the static H() that rebuilds the tables.
        /// </summary>
        public void H(string a)
        {
            this.N = a;
        }
    }
    internal sealed class WAi : WAM
    {
        /// <summary>
        /// Hides the base string N with the list of child nodes, so the inherited string value of a
        /// WAi stays unset.
        /// </summary>
        internal new LAQ<WAM> N;
        /// <summary>
        /// Only 1 selects MUST_PASS_ONE in g(). Every other value, including the default 0, selects
        /// MUST_PASS_ALL.
        /// </summary>
        internal int dcx;
        public WAi()
        {
            this.N = new LAQ<WAM>();
            dcx = 0;
        }
        public WAi(int a, LAQ<WAM> b)
        {
            this.N = b;
            dcx = a;
        }
        public static WAi c(int a, LAQ<WAM> b)
        {
            WAi d = new WAi(a, b);
            return d;
        }
        /// <summary>
        /// Null children are dropped, so a child builder that returned null leaves no empty slot in
        /// the list.
        /// </summary>
        public void u(WAM a)
        {
            bool b = a == null;
            if (!b)
            {
                this.N.Add(a);
            }
        }
        public void f(int a)
        {
            dcx = a;
        }
        public string g()
        {
            string a;
            bool b = !(dcx == 1);
            if (!b)
            {
                a = "MUST_PASS_ONE";
            }
            else
            {
                a = "MUST_PASS_ALL";
            }
            return a;
        }
        /// <summary>
        /// The FilterList wrapper is added only when there are at least two children. For example,
        /// children A and B with dcx 0 give
        /// {"type":"FilterList","op":"MUST_PASS_ALL","filters":[A,B]}. A single child is returned
        /// as its own JSON without a wrapper, and with no children nothing is appended.
        /// </summary>
        public override string Rz()
        {
            WWM a = new WWM();
            if (this.N.Wa() > 1)
            {
                a.kW("{\"type\":\"FilterList\",\"op\":\"").kW(g()).kW("\",\"filters\":[");
            }
            for (int b = 0; b < this.N.Wa(); b++)
            {
                a.kW(this.N.UO(b).Rz());
                if (b < this.N.Wa() - 1)
                {
                    a.kW(",");
                }
            }
            if (this.N.Wa() > 1)
            {
                a.kW("]}");
            }
            return a.ToString();
        }
    }
    internal sealed class WAO : WAM
    {
        public WAO(int a)
        {
            this.N = KO.AZ(a);
        }
        public WAO(string a)
        {
            this.N = a;
        }
        /// <summary>
        /// Requires exactly one parameter. A null list or any other count throws pA.
        /// </summary>
        public static WAO J(LAQ<string> a)
        {
            WAO b;
            bool c = a == null || !(a.Wa() == 1);
            if (!c)
            {
                b = new WAO(a.UO(0));
            }
            else
            {
                throw new pA("HbaseFilter", "PageFilter expected one parameter,such as PageFilter(pageSize)");
            }
            return b;
        }
        public override string Rz()
        {
            WWM a = new WWM();
            // The stored value goes through KO.ju before it is placed inside the quoted JSON
            // value.
            a.kW("{\"type\":\"PageFilter\",\"value\":\"").kW(KO.ju(this.N)).kW("\"}");
            string b = a.ToString();
            return b;
        }
    }
    internal sealed class WAB : WAM
    {
        public WAB(string a)
        {
            this.N = a;
        }
        /// <summary>
        /// Same one-parameter rule as the page filter. The first entry becomes the prefix.
        /// </summary>
        public static WAB e(LAQ<string> a)
        {
            WAB b;
            bool c = a == null || !(a.Wa() == 1);
            if (!c)
            {
                b = new WAB(a.UO(0));
            }
            else
            {
                throw new pA("HbaseFilter", "PrefixFilter expected one parameter,such as PrefixFilter(rowPrefix)");
            }
            return b;
        }
        public override string Rz()
        {
            WWM a = new WWM();
            // The prefix passes through KO.ju and then KO.jo, in that order.
            a.kW("{\"type\":\"PrefixFilter\",\"value\":\"").kW(KO.jo(KO.ju(this.N))).kW("\"}");
            string b = a.ToString();
            return b;
        }
    }
    internal sealed class WAH : WAM
    {
        /// <summary>
        /// Hides the base N. Here this.N is the operation name and K the comparator type, while
        /// base.N keeps the compared value. The one-argument constructor sets only the value, so
        /// callers set the operation with y and the comparator with A.
        /// </summary>
        internal new string N;
        internal string K;
        public WAH(string a)
        {
            base.N = a;
        }
        public WAH(string a, string b, string c)
        {
            this.N = a;
            K = b;
            base.N = c;
        }
        /// <summary>
        /// Expects [compareOp, "comparator:value"] and splits the second entry at its first colon.
        /// For example, ["=", "substring:abc"] looks up "=" in J, looks up "SUBSTRING" in g (the
        /// comparator part is upper-cased) and keeps "abc" as the value. A list that is not exactly
        /// two entries long, or a second entry without a colon, falls through to the throw.
        /// </summary>
        public static WAH o(LAQ<string> a)
        {
            string b;
            int c;
            if (a != null && a.Wa() == 2)
            {
                b = a.UO(1);
                c = b.IndexOf(':');
                if (c != -1)
                {
                    return new WAH(WAM.J.o(a.UO(0)), WAM.g.o(WWx.x(b, 0, c).ToUpper()), WWx.x(b, c + 1));
                }
            }
            throw new pA("HbaseFilter", "RowFilter expected two parameter, such as RowFilter(compareOp, comparator:value)");
        }
        public void y(string a)
        {
            this.N = a;
        }
        public void A(string a)
        {
            K = a;
        }
        public override string Rz()
        {
            WWM a = new WWM();
            a.kW("{\"type\":\"RowFilter\",\"op\":\"").kW(this.N).kW("\",\"comparator\":{\"type\":\"").kW(K).kW("\",\"value\":\"").kW(EncodeValue()).kW("\"}}");
            string b = a.ToString();
            return b;
        }
        /// <summary>
        /// Substring and regex comparators get only KO.ju. Every other comparator type, including
        /// an unset K, also gets KO.jo applied.
        /// </summary>
        private string EncodeValue()
        {
            string a;
            bool b = !(K == "SubstringComparator") && !(K == "RegexStringComparator");
            if (!b)
            {
                a = KO.ju(base.N);
            }
            else
            {
                a = KO.jo(KO.ju(base.N));
            }
            return a;
        }
    }
}
