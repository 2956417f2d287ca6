/*
 * Copies attribute values from a named input item into a newly created output item, following a
 * map string of destination and source name pairs. The constructor only validates and stores the
 * from, to and map attributes. act resolves them and parses the map string into a dictionary,
 * which is cached across runs unless the map attribute is dynamic. It then copies every value of
 * each source attribute into numbered destination attributes through copyValues. A source
 * containing '*' expands over all matching input attribute names and rewrites each one into the
 * destination pattern.
 */
using System;

namespace dlo150p 
{
    /// <summary> Defines the rsb:map keyword, copying attributes from one item to another.</summary>
    internal sealed class rsbXformMap : rsbXformAct 
    {
        private rsbXformAttrib fromAX;
        /// <summary>
        /// Unlike from and to, whose values are only looked up, a dynamic map value forces the map
        /// string to be parsed again on every run.
        /// </summary>
        private rsbXformAttrib mapAX;
        private rsbXformNode node;
        private rsbXformAttrib toAX;
        internal rsbXformItem inputItem = null;
        /// <summary>
        /// Parsed map whose key is the destination attribute name and whose value is the source
        /// name; kept together with mapstr between runs.
        /// </summary>
        internal rsbXformDictionary mapping = null;
        internal string mapstr = null;
        internal rsbXformItem outputItem = null;

        /// <summary>Creates the rsb:map from its node</summary>
        /// <param name="node">the node of the rsb:map</param>
        public rsbXformMap(rsbXformNode node) 
        {
            this.node = node;

            rsbXformIterator attrs = this.node.ClAttrs.iterator();
            while (attrs.hasNext())
            {
                rsbXformAttr x = (rsbXformAttr)attrs.next();
                string name = x.name();
                string value = x.value();

                // Names are compared case-sensitively, so "from" or any name starting with "in"
                // sets the source, and "to" or any name starting with "out" sets the destination.
                if (name.Equals("from") || name.StartsWith("in"))
                {
                    fromAX = new rsbXformAttrib(value, this.node);
                }
                else if (name.Equals("to") || name.StartsWith("out"))
                {
                    toAX = new rsbXformAttrib(value, this.node);
                }
                else if (name.Equals("map"))
                {
                    mapAX = new rsbXformAttrib(value, this.node);
                }
                else
                {
                    throw new rsbXformException("rsb:map", "Unknown attribute \"" + name + "\".", this.node);
                }
            }

            // All three attributes are required; a missing one fails when the script is parsed,
            // not when it runs.
            if (fromAX == null || toAX == null || mapAX == null)
            {
                throw new rsbXformException("rsb:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", this.node);
            }
        }

        /// <summary>Copies all values of an attribute of the input item to numbered attributes of the output item</summary>
        /// <param name="source">the attribute in the input item</param>
        /// <param name="dest">the attribute in the output item</param>
        /// <param name="input">the input item</param>
        /// <param name="output">the output item</param>
        private void copyValues(string source, string dest, rsbXformItem input, rsbXformItem output)
        {
            // Each value of the source becomes its own numbered destination attribute: source
            // values "a" and "b" with dest "bar" give bar#1="a" and bar#2="b". A null list copies
            // nothing.
            rsbXformList values = input.getValues(source, true);
            if (values != null)
            {
                for (int k = 0; k < values.count(); k++)
                {
                    output.add(dest + "#" + (k + 1), (string)values.get(k));
                }
            }
        }

        /// <summary>see rsbXformAct</summary>
        /// <param name="sx">as per rsbXformAct</param>
        public void act(rsbXform sx) 
        {
            sx.sxCheckInterrupt();
            sx.sxSetLine(node.line);

            const int EXPECT_KEY = 1;
            const int EXPECT_VALUE = 2;

            // Throws when the named input item does not exist, whereas the output item is created
            // fresh on each run.
            inputItem = sx.sxFindItem(fromAX.get(sx));
            if (inputItem == null)
            {
                throw new rsbXformException("rsb:map", "The input item " + fromAX.get(sx) + " could not be found.", node);
            }
            outputItem = sx.sxCreateItem(toAX.get(sx));

            string key;
            // mapstr is null only before the first run, so a static map string is parsed once and
            // its dictionary reused.
            if (mapstr == null || mapAX.isDynamic())
            {
                mapstr = mapAX.get(sx);
                mapping = new rsbXformDictionary();
                key = null;
                string token = "";
                int state = EXPECT_KEY;

                for (int k = 0; k < mapstr.Length; k++)
                {
                    char ch = mapstr[k];
                    // Letters, digits and the characters : @ # _ * build a token; any other
                    // character, e.g. a space, '=' or '-', ends one, and runs of separators
                    // produce no empty tokens.
                    bool separator = !((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')
                        || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*');

                    if (!separator)
                    {
                        token = token + ch;
                    }
                    else if (!token.Equals(""))
                    {
                        // Tokens alternate: the first of each pair is the destination key and the
                        // second its source, so "bar:x=foo:y" gives the mapping bar:x to foo:y.
                        if (state == EXPECT_KEY)
                        {
                            state = EXPECT_VALUE;
                            key = token;
                            token = "";
                        }
                        else
                        {
                            state = EXPECT_KEY;
                            mapping.put(key, token);
                            token = "";
                        }
                    }
                }

                // An odd token count fails here: in "a b c" the last token c arrives while a key
                // is expected. A map ending right after a key, as in "a ", fails in the else
                // branch instead.
                if (!token.Equals(""))
                {
                    if (state != EXPECT_VALUE)
                    {
                        throw new rsbXformException("rsb:map", "Invalid map string.", node);
                    }
                    mapping.put(key, token);
                }
                else if (state == EXPECT_VALUE)
                {
                    throw new rsbXformException("rsb:map", "Invalid map string.", node);
                }
            }

            bool aggregate = false;
            rsbXformIterator keys = mapping.keys();
            while (keys.hasNext())
            {
                // The check runs at the top of the next iteration, so it fires only when some key
                // follows an aggregate entry in the dictionary's iteration order.
                if (aggregate)
                {
                    throw new rsbXformException("rsb:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", node);
                }

                string dest = (string)keys.next();
                string source = (string)mapping.get(dest);
                int destStar = dest.IndexOf('*');
                int sourceStar = source.IndexOf('*');

                // With source foo:* and dest bar:*, both stars at index 4, an input name foo:id
                // keeps its text from index 4 onward and becomes bar:id.
                if (sourceStar != -1)
                {
                    aggregate = true;
                    // A star in the source needs one in the destination, since many matched names
                    // cannot all go to a single attribute.
                    if (destStar == -1)
                    {
                        throw new rsbXformException("rsb;map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", node);
                    }

                    rsbXformList names = inputItem.matchNames(source);
                    for (int k = 0; k < names.count(); k++)
                    {
                        string target = "";
                        target += rsbXformUtils.substring(dest, 0, destStar);
                        string name = (string)names.get(k);
                        target += rsbXformUtils.substring(name, sourceStar);
                        copyValues(name, target, inputItem, outputItem);
                    }
                }
                else
                {
                    // A plain pair copies just the one named source attribute.
                    copyValues(source, dest, inputItem, outputItem);
                }
            }
        }
    }
}
