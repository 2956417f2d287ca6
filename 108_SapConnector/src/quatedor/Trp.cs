/*
 * Stores an item's values by position: keyIndex maps each attribute name to an int slot in values,
 * and each slot holds null, a string or an ObjectList of strings. A new name gets the slot number
 * keyIndex.x(). S writes a slot, grows values as needed and ignores slots outside 0..4096. N
 * appends to a slot and turns a single value into a list, while M and D overwrite the slot.
 * Lookups by name go through j, which also tries each prefix; the static S copies an item and p
 * merges another one into this item.
 */
using System;
namespace quatedor {
	/// <summary>
	/// Generic RSBItem class, can support both Hashtables and Object arrays to 
	/// represent a Datum Item
	/// </summary>
    internal sealed class Trp {
        private TOT keyIndex = new TOT();
        private ObjectList values = new ObjectList();
        private ObjectList prefixes = new ObjectList();
        private bool caseSensitive = false;
        /// <summary>
        /// Holds slot numbers that received an explicit null from N, so a later N on the same name
        /// keeps that null as the first list entry instead of overwriting it.
        /// </summary>
        internal TypedList<int> byl = new TypedList<int>();
        public Trp(bool caseSensitive) {
            this.caseSensitive = caseSensitive;
        }
        public bool q() {
            return caseSensitive;
        }
        public void k(bool value) {
            if (!value && keyIndex.x() > 0) {
                throw new Tdm("RSBItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }
            caseSensitive = value;
        }
        public TOT y() {
            return keyIndex;
        }
        public void a(TOT index) {
            keyIndex = index;
        }
        public int y(string name) {
            int result;
            if (keyIndex.ContainsKey(name)) {
                result = (int)keyIndex.j(name);
            } else {
                result = -1;
            }
            return result;
        }
        public ObjectList C() {
            return values;
        }
        /// <summary>
        /// Slots below 0 or above 4096 are dropped without error; otherwise values is grown through
        /// values.e(index + 1) when it has fewer than index + 1 entries, and then the slot is set.
        /// </summary>
        public void S(Object value, int index) {
            if (index < 0 || index > 4096) {
                return;
            }
            if (values.x() < index + 1) {
                values.e(index + 1);
            }
            values.T(value, index);
        }
        public object H(string name) {
            int index = this.j(name);
            return this.C(index);
        }
        /// <summary>
        /// Returns null for a negative slot or one past the end of values, e.g. slot 3 when values
        /// holds 3 entries.
        /// </summary>
        public object C(int index) {
            if (index < 0 || index + 1 > values.x()) {
                return null;
            }
            return values.S(index);
        }
        /// <summary>
        /// Position 0 of a string slot gives that string, a list slot gives its entry at position
        /// when the list is long enough, and anything else gives null.
        /// </summary>
        public string V(int index, int position) {
            if (index < 0 || index + 1 > values.x()) {
                return null;
            }
            string result = null;
            object stored = values.S(index);
            if (stored is string && position == 0) {
                result = (string)stored;
            } else if (stored is ObjectList) {
                if (((ObjectList)stored).x() > position) {
                    result = (string)((ObjectList)stored).S(position);
                }
            }
            return result;
        }
        /// <summary>
        /// A string is wrapped in a new one-element ObjectList, a stored list is returned as it is,
        /// and a null or missing slot gives null.
        /// </summary>
        public ObjectList e(string name) {
            ObjectList result = null;
            object stored = H(name);
            if (stored is string) {
                result = new ObjectList();
                result.Add(stored);
            } else if (stored is ObjectList) {
                result = (ObjectList)stored;
            }
            return result;
        }
        public void T(ObjectList list) {
            values = list;
        }
        public ObjectList M() {
            return prefixes;
        }
        public void u(ObjectList list) {
            prefixes = list;
        }
        /// <summary>
        /// Matches keys the same way as TrE.S, but adds nothing when filter.A is set, and adds each
        /// match once under its own key.
        /// </summary>
        public void w(TCL filter, TOT result, bool flag) {
            ListEnumerator names = TCs.sH(keyIndex);
            while (names.GU()) {
                bool prefixMatches = false;
                bool nameMatches = false;
                string key = (string)names.Gn();
                string prefix = "";
                string localName = "";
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
                if (prefixMatches && nameMatches && !filter.A) {
                    result.M(key, "");
                }
            }
        }
        /// <summary>
        /// Returns the slot for the name, or -1 when nothing is found. If the name has no colon and
        /// the direct lookup gives null, it tries 'prefix:name' for each prefix in order.
        /// </summary>
        public int j(string name) {
            object found = keyIndex.j(name);
            if (found == null && name.IndexOf(':') == -1) {
                int i = 0;
                while (i < prefixes.x()) {
                    string prefix = (string)prefixes.T(i);
                    found = keyIndex.j(prefix + ":" + name);
                    if (found != null) {
                        break;
                    }
                    i++;
                }
            }
            if (found == null) {
                return -1;
            }
            return (int)found;
        }
        /// <summary>
        /// Overwrites through D and returns true whatever the flag.
        /// </summary>
        public bool D(string name, string value, bool flag) {
            this.D(name, value);
            return true;
        }
        /// <summary>
        /// Appends a value to the name's slot. Trace: N('a','x') stores 'x'; N('a','y') then turns
        /// the slot into the list [x, y]; a third N adds to that list.
        /// </summary>
        public void N(string name, string value) {
            int index = this.j(name);
            if (index == -1) {
                index = keyIndex.x();
                keyIndex.M(name, index);
                this.S(value, index);
                if (value == null) {
                    byl.Add((object)index);
                }
            } else {
                object existing = null;
                if (values.x() > index) {
                    existing = values.S(index);
                }
                // A null slot is either still unset or holds an explicit null, and byl tells the
                // two apart; [null, value] is built only in the second case, after which the null
                // mark is removed.
                if (existing == null) {
                    int nullPosition = byl.IndexOf((object)index);
                    if (nullPosition >= 0) {
                        ObjectList list = new ObjectList();
                        list.Add((object)null);
                        list.Add(value);
                        this.S(list, index);
                        byl.l(nullPosition);
                    } else {
                        this.S(value, index);
                        if (value == null) {
                            byl.Add((object)index);
                        }
                    }
                } else {
                    if (existing is string) {
                        ObjectList list = new ObjectList();
                        list.Add(existing);
                        list.Add(value);
                        this.S(list, index);
                    } else if (existing is ObjectList) {
                        ((ObjectList)existing).Add(value);
                    }
                }
            }
        }
        public void D(string name, string value) {
            M(name, (object)value);
        }
        /// <summary>
        /// Overwrites the slot, creating one numbered keyIndex.x() when the name is new.
        /// </summary>
        public void M(string name, object value) {
            int index = this.j(name);
            if (index == -1) {
                index = keyIndex.x();
                keyIndex.M(name, index);
            }
            this.S(value, index);
        }
        /// <summary>
        /// A null list resets values but keeps keyIndex. Otherwise each found name is removed from
        /// keyIndex and its slot set to null, which leaves the slot numbers of other names
        /// unchanged.
        /// </summary>
        public void q(ObjectList names) {
            if (names == null) {
                values = new ObjectList();
            } else {
                int i = 0;
				while (i < names.x())
				{
					string name = (string)names.T(i);
					int index = this.j(name);
					if (index != -1) {
						keyIndex.r(name);
						if (values.x() > index) {
							values.T(null, index);
						}
					}
					i++;
				}
            }
        }
        /// <summary>
        /// Writes '[i]=value' per slot, ending with CRLF; each slot is cast to string.
        /// </summary>
        public override string ToString() {
            TOE builder = new TOE();
            int i = 0;
			while (i < values.x())
			{
				string value = (string)values.T(i);
				builder.Yb("[").Yb(i).Yb("]").Yb("=");
				builder.Yb(value);
				builder.Yb("\r\n");
                i++;
            }
            return builder.ToString();
        }
        /// <summary>
        /// Builds a new Trp with the same case-sensitivity and the same name-to-slot pairs.
        /// values.e sizes the copy's list first, and the values are then set slot by slot; prefixes
        /// and byl start empty in the copy.
        /// </summary>
        public static Trp S(Trp source) {
            if (source == null) {
                return null;
            }
            Trp copy = new Trp(source.q());
            TOT copyIndex = copy.y();
            ListEnumerator names = TCs.sH(source.keyIndex);
            while (names.GU()) {
                string name = (string)names.Gn();
                int index = (int)source.keyIndex.j(name);
                copyIndex.M(name, index);
            }
            ObjectList copyValues = copy.C();
            copyValues.e(source.values.x());
            int i = 0;
			while (i < source.values.x())
			{
				copyValues.T(source.values.T(i), i);
				i++;
			}
            return copy;
        }
        /// <summary>
        /// Merges by name: each of other's values is written through M, so a name that is new to
        /// this item gets this item's next slot number, not other's.
        /// </summary>
        public void p(Trp other) {
            if (other == null) {
                return;
            }
            ListEnumerator names = TCs.sH(other.keyIndex);
            while (names.GU()) {
                string name = (string)names.Gn();
                int index = (int)other.keyIndex.j(name);
                Object value = other.values.T(index);
                M(name, value);
            }
        }
    }
}
