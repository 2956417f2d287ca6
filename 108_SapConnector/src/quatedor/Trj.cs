/*
 * Wraps a TqC behind the public attribute API, adding a writable flag, an optional default prefix
 * and a lookup option that is passed to every name-based read. AppendAttr, ClearAttrs, CopyFrom,
 * both SetAttr overloads, SetNamespace and l (and so SetAttrValues) throw Tdz while writable is
 * off. Name-based writers add the prefix to names that have no colon before calling the item.
 * GetAttr and SetAttr with an index add one to the caller's zero-based position. CopyFrom handles
 * two item shapes chosen by k(): keyed values or a plain list, plus the children in both cases.
 */
using System;
using System.Collections;
namespace quatedor {
	/// <summary>
	/// Implementation of RSSItem interface.
	/// </summary>
    internal sealed class Trj : Trm {
        private TqC item;
        private string prefix = null;
        /// <summary>
        /// Starts false with the one-argument constructor, so the wrapper stays read-only until
        /// k(true) is called or the two-argument constructor is used.
        /// </summary>
        private bool writable = false;
        /// <summary>
        /// Passed as the second argument to KA, Xo, KE and Kb on every name-based read and listing.
        /// </summary>
        private bool lookupOption = true;
        public Trj(TqC item) {
            this.item = item;
        }
        public Trj(TqC item, bool writable) {
            this.item = item;
            this.writable = writable;
        }
        public void l(bool value) {
            lookupOption = value;
        }
        public void AppendAttr(string name, string value) {
            if (!writable) {
                throw new Tdz();
            }
            // Names that already have a colon keep their own prefix; e.g. with prefix 'a', 'x'
            // becomes 'a:x' while 'b:x' stays as it is.
            if (name.IndexOf(':') == -1 && prefix != null) {
                name = prefix + ":" + name;
            }
            item.Kn(name, value);
        }
        public void l(string name, ObjectList list) {
            if (!writable) {
                throw new Tdz();
            }
            if (name.IndexOf(":") == -1 && prefix != null) {
                name = prefix + ":" + name;
            }
            item.a(name, list);
        }
        /// <summary>
        /// A null list is ignored. Any other ArrayList that is not already an ObjectList is wrapped
        /// in a new one before going to l, which applies the writable check and the prefix.
        /// </summary>
        public void SetAttrValues(string name, ArrayList list) {
            if (list == null) {
				return;
			}
            ObjectList converted = null;
            if (list is ObjectList) {
                converted = (ObjectList)list;
            } else {
                converted = new ObjectList((ICollection)list);
            }
            l(name, converted);
        }
        /// <summary>
        /// Passes the name to YQ as given, with no default prefix added.
        /// </summary>
        public void ClearAttrs(string name) {
            if (!writable) {
                throw new Tdz();
            }
            item.YQ(name);
        }
        /// <summary>
        /// Copies only from another Trj whose item has the same k() value; any other Trm, or a k()
        /// mismatch, throws Tdm.
        /// </summary>
        public void CopyFrom(Trm source) {
            if (!writable) {
                throw new Tdz();
            }
            Trj other = null;
            if (source is Trj) {
                other = (Trj)source;
            } else {
                throw new Tdm("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
            }
            TqC sourceItem = other.a();
            if (sourceItem.k() != item.k()) {
                throw new Tdm("rsb:item", "You can only copy from similar items.");
            }
            if (sourceItem.k()) {
                item.tW(sourceItem.r());
                item.tn(sourceItem.i());
                ObjectList children = item.Gc();
                ObjectList sourceChildren = sourceItem.Gc();
                // Skipped when both items share one child list, because appending to the list
                // being walked would keep raising the loop bound.
                if (children != sourceChildren) {
                    int i = 0;
                    while (i < sourceChildren.x()) {
                        TqC child = (TqC)sourceChildren.T(i);
                        children.Add(child);
                        i++;
                    }
                }
            } else {
                // For items where k() is false, the value list from C() is handed over through tC,
                // and then the children are appended the same way.
                item.tC(sourceItem.C());
                ObjectList children = item.Gc();
                ObjectList sourceChildren = sourceItem.Gc();
                if (children != sourceChildren) {
                    int i = 0;
                    while (i < sourceChildren.x()) {
                        TqC child = (TqC)sourceChildren.T(i);
                        children.Add(child);
                        i++;
                    }
                }
            }
		}
        public int GetAttrIndex(string name) {
            return item.u(name);
        }
        public string GetAttr(string name) {
            return item.KA(name, lookupOption);
        }
        /// <summary>
        /// The caller's index is zero-based and is passed on as index + 1; e.g. index 0 asks Xo for
        /// position 1.
        /// </summary>
        public string GetAttr(string name, int index) {
            return item.Xo(name, lookupOption, index + 1);
        }
        public string GetAttr(int index) {
            return item.g(index);
        }
        public string GetAttr(int index, int position) {
            return item.KA(index, position);
        }
        public int GetAttrCount(string name) {
            return item.KE(name, lookupOption);
        }
        public int GetAttrCount(int index) {
            return item.tt(index);
        }
        public TqC a() {
            return item;
        }
        public string GetNamespace(string name) {
            return item.Yo(name);
        }
        public bool V() {
            return writable;
        }
        public string[] ListAttrs() {
            return ListAttrs(null);
        }
        public string[] ListAttrs(string namespaceName) {
            ObjectList names = item.Kb(namespaceName, lookupOption);
            string[] result = new string[names.x()];
            int i = 0;
			while (i < names.x())
			{
            	result[i] = (string)names.T(i);
                i++;
            }
            return result;
        }
        public void SetAttr(string name, string value) {
            if (!writable) {
                throw new Tdz();
            }
            if (name.IndexOf(':') == -1 && prefix != null) {
                name = prefix + ":" + name;
            }
            item.Kz(name, value);
        }
        public void SetAttr(string name, string value, int index) {
            if (!writable) {
                throw new Tdz();
            }
            if (name.IndexOf(':') == -1 && prefix != null) {
                name = prefix + ":" + name;
            }
            // When k() is true the index is not used and the value goes through Kn; otherwise the
            // name becomes 'name#(index+1)', e.g. index 2 sets 'x#3'.
            if (item.k()) {
                item.Kn(name, value);
            } else {
                item.Kz(name + "#" + (index + 1), value);
            }
        }
        /// <summary>
        /// A null value is ignored, so once the prefix is set it cannot be cleared through H.
        /// </summary>
        public void H(string value) {
            if (value != null) {
                prefix = value;
            }
        }
        public void SetNamespace(string name, string uri) {
            if (!writable) {
                throw new Tdz();
            }
            item.IX(name, uri);
        }
        public void k(bool value) {
            writable = value;
        }
        /// <summary>
        /// Builds an HTML table with one row per value. The label gets '#n', counted from 1, only
        /// when the attribute holds more than one value.
        /// </summary>
        public override string ToString() {
            string html = "<table>";
            string[] names = ListAttrs();
            string value;
            int i = 0;
			while (i < names.Length)
			{
				// Any exception while reading one attribute is swallowed, so the rest of the table
				// is still built and that attribute's remaining rows are left out.
				try {
					int count = GetAttrCount(names[i]);
					int j = 0;
					while (j < count) {
						string label = names[i];
						if (count > 1) {
							label = label + "#" + (j + 1);
						}
						value = GetAttr(names[i], j);
						html += "<tr>";
						html = html + "<td>" + label + "</td>";
						html = html + "<td>" + value + "</td>";
						html += "</tr>";
						j++;
					}
                } catch (Exception) {
                }
				i++;
            }
            html += "</table>";
            return html;
        }
        public void UseVectorItem(bool value) {
            item.tY(value);
        }
        public bool IsVectorItem() {
            return item.k();
        }
        public Hashtable GetKeyIndex() {
            return item.r();
        }
        /// <summary>
        /// A plain Hashtable is wrapped in a new TOT; one that is already a TOT is passed on as it
        /// is.
        /// </summary>
        public void SetKeyIndex(Hashtable table) {
            TOT index = null;
            if (table is TOT) {
                index = (TOT)table;
            } else {
                index = new TOT(table);
            }
            item.tW(index);
        }
        public ArrayList GetValues() {
            return item.i();
        }
        /// <summary>
        /// Passes an ObjectList straight to tn and wraps any other ArrayList in a new ObjectList
        /// first.
        /// </summary>
        public void SetValues(ArrayList list) {
            ObjectList converted = null;
            if (list is ObjectList) {
                converted = (ObjectList)list;
            } else {
                converted = new ObjectList((ICollection)list);
            }
            item.tn(converted);
        }
    }
}
