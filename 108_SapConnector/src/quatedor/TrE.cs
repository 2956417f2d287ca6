/*
 * Keeps an item's attributes in a TOT that maps each name to an ObjectList of values, plus an
 * optional prefix list that lets an unprefixed lookup fall back to 'prefix:name'. Names given to
 * V(name, value, quiet) and w are first parsed by TCs.T under the item's case-sensitivity and
 * rebuilt as 'h' or 'U:h'. IK and p store under the name exactly as given. The static u copies an
 * item, and i merges one item into another; both walk the other table through TCs.sH. S fills a
 * caller's table with the keys that match a parsed filter.
 */
using System;
using System.Collections;
namespace quatedor {
    internal sealed class TrE {
        /// <summary>
        /// Each entry pairs an attribute name with an ObjectList of its values; H returns this same
        /// table and a replaces it, so callers work on the live table.
        /// </summary>
        private TOT attributes = new TOT();
        /// <summary>
        /// Stays null until k() is first called; while it is null, V(string) skips the prefix
        /// fallback.
        /// </summary>
        private ObjectList prefixes = null;
        private bool caseSensitive = false;
        public TrE(bool caseSensitive) {
            this.caseSensitive = caseSensitive;
        }
        /// <summary>
        /// Returns null for a null source; otherwise builds a new ObjectList from each source list
        /// and stores it through IK under the same name, keeping the source's case-sensitivity.
        /// </summary>
        public static TrE u(TrE source) {
            if (source == null) {
                return null;
            }
            TrE copy = new TrE(source.e());
            ListEnumerator names = TCs.sH(source.attributes);
            while (names.GU()) {
                string name = (string)names.Gn();
                ObjectList list = new ObjectList((ICollection)((ObjectList)source.attributes.j(name)));
                copy.IK(name, list);
            }
            return copy;
        }
        /// <summary>
        /// Merges other's attributes into this item, replacing same-named entries when
        /// case-sensitivity matches. When it differs, each value goes through V(name#n, value,
        /// true) with n counting from 1, so the name is parsed again under this item's rules and
        /// bad names return false instead of throwing; e.g. name 'x' with values a and b becomes
        /// V('x#1', 'a') then V('x#2', 'b').
        /// </summary>
        public void i(TrE other) {
            if (other == null) {
                return;
            }
            ListEnumerator names = TCs.sH(other.attributes);
            while (names.GU()) {
                string name = (string)names.Gn();
                ObjectList list = new ObjectList((ICollection)((ObjectList)other.attributes.j(name)));
                if (other.e() == e()) {
                    IK(name, list);
                } else {
                    int i = 0;
					while (i < list.x())
					{
						this.V(name + "#" + (i + 1), (string)list.T(i), true);
                        i++;
                    }
                }
            }
        }
        public bool e() {
            return caseSensitive;
        }
        /// <summary>
        /// Passing true never throws; passing false throws Tdm once attributes.x() is above zero.
        /// </summary>
        public void C(bool value) {
            if (!value && attributes.x() > 0) {
                throw new Tdm("RSBItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }
            caseSensitive = value;
        }
        public TOT H() {
            return attributes;
        }
        public void a(TOT table) {
            attributes = table;
        }
        /// <summary>
        /// Creates the prefix list lazily so callers can add prefixes to the returned list; O
        /// replaces it outright and may set it back to null.
        /// </summary>
        public ObjectList k() {
            if (prefixes == null) {
                prefixes = new ObjectList();
            }
            return prefixes;
        }
        public void O(ObjectList list) {
            prefixes = list;
        }
        /// <summary>
        /// Adds to result, each mapped to an empty string, every key of this item whose prefix and
        /// local name both match filter.
        /// </summary>
        public void S(TCL filter, TOT result, bool flag) {
            ListEnumerator names = TCs.sH(attributes);
            while (names.GU()) {
                bool prefixMatches = false;
                bool nameMatches = false;
                string key = (string)names.Gn();
                string prefix = "";
                string localName = "";
                // A colon counts as the prefix separator only when no '@' comes before it; e.g.
                // 'ns:a' splits into 'ns' and 'a', while 'x@y:z' is kept whole as the local name.
                int colon = key.IndexOf(':');
                if (colon != -1) {
                    int at = key.IndexOf('@');
                    if (at >= 0 && colon > at) {
                        colon = -1;
                    }
                }
                if (colon != -1) {
                    prefix = TOh.N(key, 0, colon);
                    localName = TOh.g(key, colon + 1);
                } else {
                    localName = key;
                }
                // With no prefix in the filter, only unprefixed keys match, unless Tqp.O(5) holds
                // and the filter name is '*', in which case any prefix matches.
                if (filter.U == null) {
                    if (prefix.Equals("")) {
                        prefixMatches = true;
                    }
                    if (Tqp.O(5) && filter.h.Equals("*")) {
                        prefixMatches = true;
                    }
                } else {
                    if (TaE.p(prefix, filter.U)) {
                        prefixMatches = true;
                    }
                }
                // filter.V chooses matching through TaE.p; otherwise the local name must equal
                // filter.h exactly, and a null filter.h matches nothing.
                if (filter.h != null) {
                    if (filter.V) {
                        if (TaE.p(localName, filter.h)) {
                            nameMatches = true;
                        }
                    } else {
                        if (filter.h.Equals(localName)) {
                            nameMatches = true;
                        }
                    }
                }
                if (prefixMatches && nameMatches) {
                    ObjectList list = (ObjectList)attributes.j(key);
                    // For an indexed filter whose b is -1, one key is emitted per value, numbered
                    // from 1; e.g. three values under 'a' give 'a#1', 'a#2' and 'a#3'.
                    if (filter.A && filter.b == -1) {
                        int i = 0;
                        while (i < list.x()) {
                            result.M(key + "#" + (i + 1), "");
                            i++;
                        }
                    } else {
                        result.M(key, "");
                    }
                }
            }
        }
        /// <summary>
        /// Looks the name up as given; if that gives null, prefixes is set and the name has no
        /// colon, tries 'prefix:name' for each prefix in list order and returns the first non-null
        /// result, or null.
        /// </summary>
        public ObjectList V(string name) {
            ObjectList list = (ObjectList)attributes.j(name);
            if (list == null && prefixes != null && name.IndexOf(':') == -1) {
                int i = 0;
                while (i < prefixes.x()) {
                    string prefix = (string)prefixes.T(i);
                    list = (ObjectList)attributes.j(prefix + ":" + name);
                    if (list != null) {
                        break;
                    }
                    i++;
                }
            }
            return list;
        }
        /// <summary>
        /// Returns true when the value was applied. With quiet set, an unparseable name, a meta
        /// count name or an index above 16384 returns false instead of throwing Tdm.
        /// </summary>
        public bool V(string name, string value, bool quiet) {
            TCL parsed = TCs.T(name, caseSensitive);
            if (parsed == null) {
                if (quiet) {
                    return false;
                }
                throw new Tdm("rsb:item", "Invalid attribute name: '" + name + "'.");
            }
            if (parsed.V) {
                if (quiet) {
                    return false;
                }
                throw new Tdm("rsb:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
            }
            // The stored key is rebuilt from the parsed parts, so names that parse the same way
            // land on the same entry.
            if (parsed.U == null) {
                name = parsed.h;
            } else {
                name = parsed.U + ":" + parsed.h;
            }
            // Indexed form: a null value removes position b - 1, and a non-null value either
            // appends (b of -1) or writes at position b - 1.
            if (parsed.A) {
                ObjectList list = (ObjectList)attributes.j(name);
                if (list == null) {
                    if (value == null) {
                        return false;
                    }
                    list = new ObjectList();
                }
                if (value != null) {
                    if (parsed.b == -1) {
                        list.Add(value);
                    } else {
                        // The cap bounds the padding below; e.g. for b = 3 and a one-element list,
                        // the loop calls list.e twice and then writes at position 2.
                        if (parsed.b > 16384) {
                            if (quiet) {
                                return false;
                            }
                            throw new Tdm("rsb:item", "An attribute cannot hold more than 16384 values.");
                        }
                        int count = list.x();
                        while (count < parsed.b) {
                            list.e("", list.x());
                            count++;
                        }
                        list.T(value, parsed.b - 1);
                    }
                    attributes.M(name, list);
                } else {
                    // Removal happens only when b is between 1 and x(); when the list is left with
                    // no values, the whole name is dropped from attributes.
                    if (list.x() >= parsed.b && parsed.b > 0) {
                        list.r(parsed.b - 1);
                        if (list.x() == 0) {
                            attributes.r(name);
                        }
                    }
                }
            } else {
                // Plain names replace all values with a single one, or drop the entry when value
                // is null.
                this.IK(name, value);
            }
            return true;
        }
        public void IK(string name, string value) {
            if (value != null) {
                ObjectList list = new ObjectList();
                list.e(value, 0);
                attributes.M(name, list);
            } else {
                attributes.r(name);
            }
        }
        /// <summary>
        /// A null list drops the entry instead of storing null.
        /// </summary>
        public void IK(string name, ObjectList list) {
            if (list != null) {
                attributes.M(name, list);
            } else {
                attributes.r(name);
            }
        }
        /// <summary>
        /// Appends one value after parsing and normalizing the name the same way as V(name, value,
        /// quiet). A null value is ignored, and both meta count names and indexed names throw Tdm.
        /// </summary>
        public void w(string name, string value) {
            if (value == null) {
                return;
            }
            TCL parsed = TCs.T(name, caseSensitive);
            if (parsed == null) {
                throw new Tdm("rsb:item", "Invalid attribute name: '" + name + "'.");
            }
            if (parsed.V || parsed.A) {
                throw new Tdm("rsb:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
            }
            if (parsed.U == null) {
                name = parsed.h;
            } else {
                name = parsed.U + ":" + parsed.h;
            }
            ObjectList list = (ObjectList)attributes.j(name);
            if (list == null) {
                list = new ObjectList();
            }
            list.Add(value);
            attributes.M(name, list);
        }
        /// <summary>
        /// Appends like w but stores under the name exactly as given, with no parsing or checks.
        /// </summary>
        public void p(string name, string value) {
            if (value != null) {
                ObjectList list = (ObjectList)attributes.j(name);
                if (list == null) {
                    list = new ObjectList();
                }
                list.Add(value);
                attributes.M(name, list);
            }
        }
        /// <summary>
        /// A null list replaces the whole table with a new empty TOT; otherwise each listed name is
        /// passed to attributes.r.
        /// </summary>
        public void H(ObjectList names) {
            if (names == null) {
                attributes = new TOT();
            } else {
                int i = 0;
				while (i < names.x())
				{
					attributes.r(names.T(i));
                    i++;
                }
            }
        }
        /// <summary>
        /// Writes one line per attribute as 'name=v1, v2', ending each with a space and CRLF.
        /// Values are read back through V(string), so the prefix fallback applies.
        /// </summary>
        public override string ToString() {
            TOE builder = new TOE();
            ListEnumerator names = TCs.sH(attributes);
            while (names.GU()) {
                string name = (string)names.Gn();
                builder.Yb(name).Yb("=");
                ObjectList list = this.V(name);
                int i = 0;
				while (i < list.x())
				{
					string value = (string)list.S(i);
					builder.Yb(value);
					if (i != list.x() - 1) {
						builder.Yb(", ");
					}
                    i++;
                }
                builder.Yb(" \r\n");
            }
            return builder.ToString();
        }
    }
}
