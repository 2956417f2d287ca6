/*
 * Stores one row of twenty-one values given to the constructor and turns it back into an ordered
 * liK row. K appends the fields in the constructor's parameter order and maps -1 to null in three
 * integer columns. E and J each return one field without building a row.
 */
namespace ck150I
{
    internal sealed class OnT
    {
        /// <summary>
        /// Each field keeps one constructor argument unchanged, in parameter order starting with W
        /// for typeName, so K can rebuild the row position by position.
        /// </summary>
        internal string W;
        internal int O;
        internal int T;
        internal string D;
        internal string j;
        internal string U;
        internal int G;
        internal int M;
        internal int l;
        internal int V;
        internal int P;
        internal int c;
        internal string f;
        internal int b;
        internal int csk;
        internal string v;
        internal string p;
        internal string m;
        internal int s;
        internal int R;
        internal int H;

        internal OnT(string typeName, int dataType, int columnSize, string literalPrefix, string literalSuffix,
            string createParams, int nullable, int caseSensitive, int searchable, int unsignedAttribute, int fixedPrecScale, int autoUniqueValue, string localTypeName, int minimumScale,
            int maximumScale, string column16, string column17, string column18, int column19, int column20, int column21)
        {
            W = typeName;
            O = dataType;
            T = columnSize;
            D = literalPrefix;
            j = literalSuffix;
            U = createParams;
            G = nullable;
            M = caseSensitive;
            l = searchable;
            V = unsignedAttribute;
            P = fixedPrecScale;
            c = autoUniqueValue;
            f = localTypeName;
            b = minimumScale;
            csk = maximumScale;
            v = column16;
            p = column17;
            m = column18;
            s = column19;
            R = column20;
            H = column21;
        }

        public liK K()
        {
            liK row = new liK();
            row.Add(W);
            row.Add(O);
            row.Add(T);
            row.Add(D);
            row.Add(j);
            row.Add(U);
            row.Add(G);
            row.Add(M);
            row.Add(l);
            // -1 is a marker here: an unsignedAttribute of -1 is appended as null instead of the
            // number, so the column keeps its position. Any other value, including 0, is appended
            // as is.
            if (V == -1)
            {
                row.Add(null);
            }
            else
            {
                row.Add(V);
            }
            row.Add(P);
            row.Add(c);
            row.Add(f);
            // minimumScale and maximumScale follow the same -1-to-null rule, so minimumScale -1
            // and maximumScale 38 put null and then 38 at row positions 14 and 15.
            if (b == -1)
            {
                row.Add(null);
            }
            else
            {
                row.Add(b);
            }
            if (csk == -1)
            {
                row.Add(null);
            }
            else
            {
                row.Add(csk);
            }
            row.Add(v);
            row.Add(p);
            row.Add(m);
            row.Add(s);
            row.Add(R);
            row.Add(H);
            return row;
        }

        /// <summary>
        /// Returns the value passed as column20, the twentieth constructor argument.
        /// </summary>
        public int J()
        {
            return R;
        }

        /// <summary>
        /// Returns dataType, the second constructor argument.
        /// </summary>
        public int E()
        {
            return O;
        }
    }
}
