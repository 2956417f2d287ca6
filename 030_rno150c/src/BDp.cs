/*
 * Copies values from one item into another under new attribute names, following a map string that
 * pairs names. The constructor accepts from or any in-prefixed attribute, to or any out-prefixed
 * attribute, and map, and it requires all three. fE looks up both items and parses the map string
 * into bpv on first use, and again whenever mapping.F() returns true. It then walks the pairs,
 * copying every value of each source attribute into numbered target entries. A source name
 * containing * is an aggregate mapping that expands over every matching attribute in the source
 * item.
 */
using System;

namespace rno150c
{
    internal sealed class BDp : BiF
    {
        private const int ExpectingKey = 1;
        private const int ExpectingValue = 2;

        private Bug source;
        private Bug mapping;
        private BCu node;
        private Bug target;
        internal BYF H = null;
        internal BvS bpv = null;
        internal string R = null;
        internal BYF C = null;

        public BDp(BCu o)
        {
            node = o;
            Bvo attributes = node.s.V();
            while (attributes.fP())
            {
                BCY attribute = (BCY)attributes.fT();
                string name = attribute.U();
                string value = attribute.O();
                if (name.Equals("from") || name.StartsWith("in"))
                {
                    source = new Bug(value, node);
                }
                else if (name.Equals("to") || name.StartsWith("out"))
                {
                    target = new Bug(value, node);
                }
                else if (name.Equals("map"))
                {
                    mapping = new Bug(value, node);
                }
                else
                {
                    throw new BYv("rsb:map", "Unknown attribute \"" + name + "\".", node);
                }
            }
            if (!(source != null && target != null && mapping != null))
            {
                throw new BYv("rsb:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", node);
            }
        }

        /// <summary>
        /// Every value of the source attribute is written as targetName#n, counting from 1. Source
        /// values p and q become target#1 = p and target#2 = q. A null list writes nothing. The
        /// writes go to the C field.
        /// </summary>
        private void CopyValues(string sourceName, string targetName, BYF from, BYF to)
        {
            BvD values = from.sY(sourceName, true);
            if (values == null)
            {
                return;
            }
            for (int i = 0; i < values.p(); i++)
            {
                this.C.sP(targetName + "#" + (i + 1), (string)values.t(i));
            }
        }

        public void fE(BDi context)
        {
            context.F();
            context.ms(node.W);
            H = context.t(source.p(context));
            if (H == null)
            {
                throw new BYv("rsb:map", "The input item " + source.p(context) + " could not be found.", node);
            }
            this.C = context.w(target.p(context));
            // R keeps the parsed map text, which is re-parsed when R is still null or mapping.F()
            // returns true.
            if (R == null || mapping.F())
            {
                R = mapping.p(context);
                bpv = new BvS();
                string key = null;
                string token = "";
                int state = ExpectingKey;
                for (int i = 0; i < R.Length; i++)
                {
                    char ch = R[i];
                    // Letters, digits and the characters : @ # _ * build a token, and any other
                    // character ends it. Runs of separators are harmless because empty tokens are
                    // skipped. For example, "x:a, y:b" yields one pair whose key is x:a and whose
                    // value is y:b.
                    bool isSeparator = !((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')
                        || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*');
                    if (!isSeparator)
                    {
                        token = token + ch;
                    }
                    else if (!token.Equals(""))
                    {
                        if (state == ExpectingKey)
                        {
                            state = ExpectingValue;
                            key = token;
                            token = "";
                        }
                        else
                        {
                            state = ExpectingKey;
                            bpv.S(key, token);
                            token = "";
                        }
                    }
                }
                // The tokens must come in pairs. An odd count such as a b c ends with c while a
                // key is expected, and a trailing key with no value ends while a value is
                // expected. Both cases throw.
                if (!token.Equals(""))
                {
                    if (state != ExpectingValue)
                    {
                        throw new BYv("rsb:map", "Invalid map string.", node);
                    }
                    bpv.S(key, token);
                }
                else if (state == ExpectingValue)
                {
                    throw new BYv("rsb:map", "Invalid map string.", node);
                }
            }
            bool aggregate = false;
            Bvo keys = bpv.R();
            while (keys.fP())
            {
                // The first token of each pair is used as the target name and the second as the
                // source name read from H. The check runs at the top of the next pair, so it
                // throws only when another pair follows the aggregate one in bpv's order.
                if (aggregate)
                {
                    throw new BYv("rsb:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", node);
                }
                string targetName = (string)keys.fT();
                string sourceName = (string)bpv.w(targetName);
                int targetStar = targetName.IndexOf('*');
                int sourceStar = sourceName.IndexOf('*');
                if (sourceStar != -1)
                {
                    aggregate = true;
                    if (targetStar == -1)
                    {
                        throw new BYv("rsb;map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", node);
                    }
                    BvD matches = H.x(sourceName);
                    for (int i = 0; i < matches.p(); i++)
                    {
                        // Each expanded name is built from BAB.c(targetName, 0, targetStar) and
                        // BAB.F(match, sourceStar). For target out:* and source in:*, these calls
                        // receive 4 and 3.
                        string name = "";
                        name += BAB.c(targetName, 0, targetStar);
                        string match = (string)matches.t(i);
                        name += BAB.F(match, sourceStar);
                        CopyValues(match, name, H, this.C);
                    }
                }
                else
                {
                    CopyValues(sourceName, targetName, H, this.C);
                }
            }
        }
    }
}
