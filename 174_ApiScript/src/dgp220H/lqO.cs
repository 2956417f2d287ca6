using System;

namespace dgp220H
{
    /// <summary>
    /// Defines a node of the JSON path tree which maps projection paths to column indexes.
    /// </summary>
    internal sealed class lqO
    {
        /// <summary>
        /// The parent node.
        /// </summary>
        public lqO b;

        /// <summary>
        /// The child nodes.
        /// </summary>
        public Xma<lqO> dlg;

        /// <summary>
        /// Specifies the key name corresponding to the value.
        /// </summary>
        public string x;

        /// <summary>
        /// Indicates whether this object is stored on an array element or not.
        /// </summary>
        public bool d = false;

        /// <summary>
        /// The projection name paired with this node, if it is a terminal.
        /// </summary>
        public string J;

        /// <summary>
        /// Joins the key names along the first child of each node with the specified separator.
        /// </summary>
        /// <param name="c">The start node.</param>
        /// <param name="f">The separator.</param>
        /// <returns>the combined path.</returns>
        public static string Q(lqO c, string f)
        {
            // Only the first child of each node is followed, so this yields a single path, for
            // example root, a, b gives "a.b" with separator ".".
            aKj g = new aKj();
            for (; ; )
            {
                // The separator is added only between keys. A root node with a null key adds
                // nothing, but it still counts when the next separator is decided.
                if (g.Wt() > 0)
                {
                    g.ys(f);
                }
                if (c.x != null)
                {
                    g.ys(c.x);
                }

                if (c.dlg != null && c.dlg.bc() > 0)
                {
                    c = c.dlg.Ay(0);
                }
                else
                {
                    break;
                }
            }

            string k = g.ToString();
            return k;
        }

        /// <summary>
        /// Parses a path as Json hierarchical object and returns the root node.
        /// </summary>
        /// <param name="c">a string expression of the Json hierarchical paths of nodes.</param>
        /// <param name="f">a string expression of the columns designating array nodes.</param>
        /// <returns>the root node associated with the specified Json tree.</returns>
        public static lqO I(string c, string f)
        {
            char g = l;
            lqO k = Y(c, f, ",", g);
            return k;
        }

        /// <summary>
        /// Parses the specified json path.
        /// </summary>
        /// <param name="c">The source to be parsed.</param>
        /// <param name="f">The destination that array information have been written into.</param>
        /// <param name="g">The separator.</param>
        /// <param name="k">The separator inside the object.</param>
        /// <returns>The result.</returns>
        public static lqO Y(string c, string f, string g, char k)
        {
            lqO r = new lqO();
            // A source without the separator is treated as one column, with index 0.
            if (c.IndexOf(g) < 0)
            {
                // Interpret it if the string is one column.
                try
                {
                    r.dlg = new Xma<lqO>(1);
                    // Parsing errors are swallowed, so a malformed path leaves an empty root
                    // rather than throwing.
                    object[] t = yh.PI(c, k, true);
                    B(r, t, 0, f, 0);
                }
                catch (System.Exception y)
                {
                }

                return r;
            }

            // Parse the projection if there are multiple columns.
            string[] z = yh.h(c, false, g, false);
            // The source and array lists are split the same way, so entries are matched by
            // position. The array list must have at least as many entries as the source list, or
            // ad[af] goes out of range.
            string[] ad = yh.h(f, false, g, false);
            for (int af = 0; af < z.Length; af++)
            {
                string ak = ad[af];
                string an = z[af];
                // Blank entries are skipped, but the column index af still counts them, so later
                // columns keep their positions.
                if (yh.bD(an))
                {
                    continue;
                }
                try
                {
                    object[] t = yh.PI(an, k, true);
                    // Paths sharing a prefix merge into one tree; for example "a.b,a.c" gives a
                    // with children b (index 0) and c (index 1).
                    B(r, t, 0, ak, af);
                }
                catch (System.Exception ax)
                {
                }
            }

            return r;
        }

        /// <summary>
        /// Converts the column list to a path tree.
        /// </summary>
        /// <param name="c">The column list.</param>
        /// <param name="f">The separator inside the object.</param>
        /// <returns>The result.</returns>
        public static lqO R(Xqe<Xqj> c, char f)
        {
            // The paths of the columns.
            aKj g = new aKj();
            // The names of the columns.
            aKj k = new aKj();
            // For every column, the path goes into one list and the name into the other, at the
            // same position, so Y can pair them.
            for (int r = 0; r < c.X(); r++)
            {
                Xqj t = c.K(r);
                string y = t.B();
                string z = t.K();
                if (g.Wt() > 0)
                {
                    g.ys(",");
                }
                g.ys(z);
                if (k.Wt() > 0)
                {
                    k.ys(",");
                }
                k.ys(y);
            }
            lqO ad = Y(g.ToString(), k.ToString(), ",", f);
            return ad;
        }

        /// <summary>
        /// Parses a path as Json hierarchical object and returns a root node list.
        /// (The paths are separated with comma.)
        /// </summary>
        /// <param name="c">a string expression of the Json hierarchical paths of nodes.</param>
        /// <param name="f">a string expression of the columns designating array nodes.</param>
        /// <returns>the root node list.</returns>
        public static lqO[] h(string c, string f)
        {
            char g = l;
            lqO[] k = K(c, f, ",", g);
            return k;
        }

        /// <summary>
        /// Parses the specified json path.
        /// </summary>
        /// <param name="c">The source to be parsed.</param>
        /// <param name="f">The destination that array information have been written into.</param>
        /// <param name="g">The separator.</param>
        /// <param name="k">The separator inside the object.</param>
        /// <returns>The result.</returns>
        public static lqO[] K(string c, string f, string g, char k)
        {
            // Unlike Y, each path here becomes its own chain, and paths are not merged.
            string[] r = yh.gV(c, g);
            string[] t = yh.gV(f, g);
            aPN<lqO> y = new aPN<lqO>();
            for (int z = 0; z < r.Length; z++)
            {
                string ad = t[z];
                string af = r[z];
                // A blank entry is skipped but keeps its index z, so the nodes that follow keep
                // their original column positions.
                if (yh.bD(af))
                {
                    continue;
                }
                try
                {
                    object[] ak = yh.PI(af, k, true);
                    y.Add(v(ak, ad, z));
                }
                catch (System.Exception e)
                {
                }
            }

            // Paths that failed to parse are missing from the result, so the array can be shorter
            // than the input list.
            lqO[] ao = new lqO[y.G()];
            for (int z = 0; z < y.G(); z++)
            {
                ao[z] = y.j(z);
            }
            lqO[] ap = ao;
            return ap;
        }

        /// <summary>
        /// Builds a chain of nodes for the specified path.
        /// </summary>
        /// <param name="c">The array to be parsed.</param>
        /// <param name="f">The destination that array information have been written into.</param>
        /// <param name="g">The array subscript.</param>
        /// <returns>The result.</returns>
        private static lqO v(object[] c, string f, int g)
        {
            lqO k = new lqO();
            // Both the root and the final node carry the column index, so the index is found from
            // either end of the chain.
            k.S = g;
            lqO r = k;
            for (int t = 0; t < c.Length; t++)
            {
                lqO y = new lqO();
                y.x = (string)c[t];
                r.j(y);
                r = y;
            }
            r.S = g;
            r.w = true;
            r.J = f;
            lqO z = k;
            return z;
        }

        /// <summary>
        /// Defines the key structure of Json path.
        /// </summary>
        /// <param name="c">The parent node.</param>
        /// <param name="f">The path elements.</param>
        /// <param name="g">The current element index.</param>
        /// <param name="k">The projection name.</param>
        /// <param name="r">The column index.</param>
        private static void B(lqO c, object[] f, int g, string k, int r)
        {
            if (f.Length <= g)
            {
                return;
            }

            // The current path.
            object t = f[g];
            // The current path in string.
            string y = t + string.Empty;

            // Gets 'lqO' correspond to the current path string if exists.
            lqO z = c.e(y);
            if (null == z)
            {
                // Create a new 'lqO' correspond to the current path and append it to the parent.
                z = new lqO();
                z.x = y;
                // A numeric key such as "0" marks the node as an array element.
                if (n(y))
                {
                    // This object is an array element.
                    z.d = true;
                }
                // A new child is added only when no existing child matched, so paths with the same
                // prefix share nodes.
                c.j(z);
            }

            // Set the terminal flag, the projection name and the index if the end of the path is reached.
            if (g == f.Length - 1)
            {
                // A node can be both a terminal and an inner node, for example for "a" and "a.b"
                // together.
                z.w = true;
                z.J = k;
                z.S = r;
            }
            else
            {
                // Process the remaining path.
                B(z, f, g + 1, k, r);
            }
        }

        /// <summary>
        /// Appends a child node.
        /// </summary>
        /// <param name="c">The child node.</param>
        public void j(lqO c)
        {
            if (dlg == null)
            {
                dlg = new Xma<lqO>();
            }
            dlg.Add(c);
            // The parent link is set here, so nodes must be attached through this method to keep b
            // consistent.
            c.b = this;
        }

        /// <summary>
        /// Returns a child node of this instance identified by the token string.
        /// </summary>
        public lqO e(string c)
        {
            if (dlg == null)
            {
                return null;
            }
            int f = dlg.bc();
            for (int g = 0; g < f; g++)
            {
                lqO k = dlg.Ay(g);
                // An exact key match is tried first. A "[]" child also matches any numeric key, so
                // one node stands for all array positions.
                if (c.Equals(k.x))
                {
                    return k;
                }
                // Arrays may be represented by a particular wildcard symbol.
                if ("[]".Equals(k.x) && n(c))
                {
                    return k;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the node whose projection name is the specified one.
        /// </summary>
        private lqO p(string c)
        {
            lqO f = B(c, this);
            return f;
        }

        /// <summary>
        /// Looks up the node with the projection name and returns its index.
        /// </summary>
        /// <param name="c">a projection name.</param>
        /// <returns>an index.</returns>
        public int h(string c)
        {
            lqO f = p(c);
            if (f != null)
            {
                // The first terminal found in depth-first order wins if the same projection name
                // appears more than once.
                return f.S;
            }
            else
            {
                // -1 means no node carries that projection name.
                return -1;
            }
        }

        /// <summary>
        /// Searches the tree for the node whose projection name is the specified one.
        /// </summary>
        /// <param name="c">the projection name.</param>
        /// <param name="f">the current node.</param>
        /// <returns>the node found, or null.</returns>
        private static lqO B(string c, lqO f)
        {
            if (null == f)
            {
                // Children are searched depth-first, in insertion order.
                return null;
            }
            else if (c.Equals(f.J))
            {
                // Matches itself.
                return f;
            }
            else
            {
                lqO g = null;
                int k = 0;
                if (f.dlg != null)
                {
                    k = f.dlg.bc();
                }
                for (int r = 0; r < k; r++)
                {
                    lqO t = f.dlg.Ay(r);
                    lqO y = B(c, t);
                    if (y != null)
                    {
                        g = y;
                        break;
                    }
                }

                return g;
            }
        }

        /// <summary>
        /// Returns the terminals specified with this object.
        /// </summary>
        public aPi U()
        {
            aPi c = new aPi();
            L(this, c);
            aPi f = c;
            return f;
        }

        /// <summary>
        /// Returns true if the path maps an array element.
        /// </summary>
        public static bool o(string c, char f)
        {
            // The path is also passed as its own array list, so each part is matched with itself.
            lqO g = Y(c, c, ",", f);

            // Now, examine whether the nodes include any mapping to an array.
            bool k = m(g);
            return k;
        }

        /// <summary>
        /// Returns whether the node or any of its children is an array element.
        /// </summary>
        private static bool m(lqO c)
        {
            // A null key, as on the root, is not numeric, so the check moves on to the children.
            if (n(c.x))
            {
                return true;
            }

            if (c.dlg != null)
            {
                foreach (lqO f in c.dlg.n())
                {
                    if (m(f))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns whether the given key designates an array element.
        /// </summary>
        private static bool n(string c)
        {
            bool f = false;
            try
            {
                // Any text that int.Parse accepts counts as an array index, including a signed
                // value such as "-1". Null or non-numeric text does not.
                int g = int.Parse(c);
                f = true;
            }
            catch (System.Exception h)
            {
            }
            bool k = f;
            return k;
        }

        /// <summary>
        /// Looks up and stores the terminals specified with inherited nodes, in order.
        /// </summary>
        /// <param name="c">target.</param>
        /// <param name="f">bucket.</param>
        private static void L(lqO c, aPi f)
        {
            // Terminals are collected parent before children, in insertion order.
            if (c.w)
            {
                f.Q(c.J, c.S);
            }

            if (c.dlg != null)
            {
                foreach (lqO g in c.dlg.n())
                {
                    L(g, f);
                }
            }
        }

        /// <summary>
        /// The column index; -1 if this object does not point to any column.
        /// </summary>
        public int S = -1;

        /// <summary>
        /// Indicates whether this object is the Json path termination or not.
        /// </summary>
        public bool w = false;

        /// <summary>
        /// JSON path elements separator, which is default.
        /// </summary>
        private static char l = '.';

        public lqO()
        {
        }
    }
}
