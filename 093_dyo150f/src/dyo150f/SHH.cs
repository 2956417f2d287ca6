/*
 * Implements the rsb:map keyword, which copies attribute values from one item into another
 * according to a map string. The constructor only reads the from, to and map attributes. qI looks
 * up the source item R and the destination item U in the context, then splits the map string into
 * key/value pairs. Those pairs are kept in q, and the text they came from in l. For each pair it
 * copies the source attribute's values into the destination as numbered entries. The parsed pairs
 * are reused on later runs unless the map expression's C() reports true.
 */
using System;

namespace dyo150f
{
    internal sealed class SHH : Srr
    {
        private SPw fromExpression;

        private SPw mapExpression;

        private SFv element;

        private SPw toExpression;

        /// <summary>
        /// Source item found through context.j on each qI call.
        /// </summary>
        internal SPr R = null;

        /// <summary>
        /// Pairs parsed from l, as first token to second token; kept between runs.
        /// </summary>
        internal SuK q = null;

        /// <summary>
        /// Map text that q was parsed from; null until the first qI call.
        /// </summary>
        internal string l = null;

        /// <summary>
        /// Destination item that CopyValues writes into.
        /// </summary>
        internal SPr U = null;

        public SHH(SFv node)
        {
            element = node;

            Sue attributes = element.X.B();
            while (attributes.qf())
            {
                SFA attribute = (SFA) attributes.qV();
                string name = attribute.K();
                string value = attribute.E();

                // Names are compared with case-sensitive Equals and StartsWith, so "from", "input"
                // and "in" all set the source; a repeated attribute overwrites the earlier one.
                if (name.Equals("from") || name.StartsWith("in"))
                {
                    fromExpression = new SPw(value, element);
                }
                else if (name.Equals("to") || name.StartsWith("out"))
                {
                    toExpression = new SPw(value, element);
                }
                else if (name.Equals("map"))
                {
                    mapExpression = new SPw(value, element);
                }
                else
                {
                    throw new SrY("rsb:map", "Unknown attribute \"" + name + "\".", element);
                }
            }

            // All three expressions must be present before qI runs, because qI evaluates each of
            // them without null checks.
            if (fromExpression == null || toExpression == null || mapExpression == null)
            {
                throw new SrY("rsb:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", element);
            }
        }

        /// <summary>
        /// Reads every value of source through Jt and writes value i to target "#" (i+1) in U. For
        /// example, two values under "b:y" become "a:x#1" and "a:x#2"; a null list writes nothing.
        /// </summary>
        private void CopyValues(string source, string target, SPr from, SPr to)
        {
            SbO values = from.Jt(source, true);
            if (values == null)
            {
                return;
            }

            for (int i = 0; i < values.w(); i++)
            {
                U.JZ(target + "#" + (i + 1), (string) values.E(i));
            }
        }

        public void qI(SiM context)
        {
            context.R();
            context.id(element.cho);

            // An unresolved source throws here, while the destination item comes from context.F
            // with no null check.
            R = context.j(fromExpression.H(context));
            if (R == null)
            {
                throw new SrY("rsb:map", "The input item " + fromExpression.H(context) + " could not be found.", element);
            }

            U = context.F(toExpression.H(context));

            // Re-parsing happens only on the first run, or when the map expression's C() reports
            // true.
            if (l == null || mapExpression.C())
            {
                l = mapExpression.H(context);

                q = new SuK();
                string pendingKey = null;
                string token = "";

                // A two-state scanner; tokens alternate key, value, key, value.
                int expectKey = 1;
                int expectValue = 2;
                int state = 1;

                for (int i = 0; i < l.Length; i++)
                {
                    char ch = l[i];
                    // Letters, digits and : @ # _ * build a token, and any other character ends
                    // it. "a:x -> b:y" therefore yields tokens "a:x" and "b:y", since '-', '>' and
                    // the spaces all separate, and stores the pair a:x → b:y.
                    if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9' || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*')
                    {
                        token = token + ch;
                    }
                    else if (!token.Equals(""))
                    {
                        if (state == expectKey)
                        {
                            state = expectValue;
                            pendingKey = token.ToString();
                            token = "";
                        }
                        else
                        {
                            state = expectKey;
                            q.u(pendingKey, token);
                            token = "";
                        }
                    }
                }

                // A trailing token must be a value; "a:x b:y c" throws because "c" would start a
                // new key.
                if (!token.Equals(""))
                {
                    if (state != expectValue)
                    {
                        throw new SrY("rsb:map", "Invalid map string.", element);
                    }

                    q.u(pendingKey, token);
                }
                else if (state == expectValue)
                {
                    throw new SrY("rsb:map", "Invalid map string.", element);
                }
            }

            // Once an entry whose second token holds '*' has been handled, any further entry
            // throws.
            bool aggregate = false;
            Sue keys = this.q.B();
            while (keys.qf())
            {
                if (aggregate)
                {
                    throw new SrY("rsb:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", element);
                }

                string key = (string) keys.qV();
                string mapped = (string) this.q.o(key);

                // The second token names what is read from R, and the first names what is written
                // in U.
                int keyStar = key.IndexOf('*');
                int mappedStar = mapped.IndexOf('*');
                if (mappedStar != -1)
                {
                    aggregate = true;
                    if (keyStar == -1)
                    {
                        throw new SrY("rsb:map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", element);
                    }

                    // Expands the wildcard against R's attribute names. With key "foo:*" and
                    // mapped "bar:*", the name "bar:x" gives the prefix "foo:" plus the text from
                    // offset 4, "x", so "bar:x" is copied to "foo:x".
                    SbO names = R.D(mapped);
                    for (int i = 0; i < names.w(); i++)
                    {
                        string target = "";
                        target += Sun.n(key, 0, keyStar);
                        string name = (string) names.E(i);
                        target += Sun.E(name, mappedStar);
                        CopyValues(name, target, R, U);
                    }
                }
                else
                {
                    CopyValues(mapped, key, R, U);
                }
            }
        }
    }
}
