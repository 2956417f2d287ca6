/*
 * Holds one item's attributes in either a hash store (Che) or a vector store (Chy), and most
 * operations dispatch on isHash. Methods tied to one mode throw a CodedException when called in
 * the other. An item may keep a list of child items. Reads that pass inherit fall back to the
 * children when the item itself has no value, and the inLookup flag stops a lookup from
 * re-entering an item already being searched. Names are parsed by Cff.h into a Cfa that may carry
 * a prefix, an index or a pattern. A separate properties map keeps string pairs beside the
 * attributes.
 */
using System;
namespace dlo150p {
	internal class Cat {
		public Cat() : this("anonymous", false) {
		}
		public Cat(string name) : this(name, false) {
		}
		private bool isHash = true;
		private Che hashStore = null;
		private Chy vectorStore = null;
		/// <summary>
		/// Set while this item is being searched, so a nested call that reaches the same item
		/// returns null or collects nothing instead of recursing.
		/// </summary>
		private bool inLookup = false;
		private ObjectList children = null;
		public string x = null;
		private CyB properties = null;
		/// <summary>
		/// isHash starts true, so this constructor always builds a hash store; hs can switch the
		/// mode later.
		/// </summary>
		public Cat(string name, bool option) {
			this.x = name;
			bool isVector = !isHash;
			if(!isVector){
				this.hashStore = new Che(option);
				} else{
				vectorStore = new Chy(option);
			}
		}
		public Cat(string name, Che store) {
			this.x = name;
			isHash = true;
			this.hashStore = store;
		}
		public Cat(string name, Chy store) {
			this.x = name;
			isHash = false;
			vectorStore = store;
		}
		/// <summary>
		/// Copies the store through Che.X or Chy.I. With withChildren the child list is new but
		/// holds the same child objects. Properties are copied one by one through OM, so any key
		/// that OM rejects is not copied.
		/// </summary>
		public static Cat S(Cat source, bool withChildren) {
			Cat copy = null;
			bool flag = !source.L();
			if(!flag){
				copy = new Cat(source.x, Che.X(source.hashStore));
				} else{
				copy = new Cat(source.x, Chy.I(source.vectorStore));
			}
			flag = !withChildren || source.children == null;
			if(!flag){
				copy.children = new ObjectList();
				for(int index = 0 ; index < source.children.t() ; index++) {
					Cat child = (Cat)source.children.u(index);
					copy.children.Add(child);
				}
			}
			flag= source.properties == null;
			if(!flag){
				ListEnumerator keys = Cff.cL(source.properties);
				while (keys.jW()) {
					string key = (string)keys.ji();
					copy.OM(key, (string)source.properties.D(key));
				}
			}
			copy.v(source.h());
			Cat result = copy;
			return result;
		}
		/// <summary>
		/// Rebuilds the store: hash mode copies the attribute hash and ignores a CodedException
		/// from it, while vector mode copies the key index and the values. With shareChildren the
		/// copy uses the very same children list, so adding a child to one adds it to both.
		/// Properties are not copied.
		/// </summary>
		public static Cat u(Cat source, bool shareChildren) {
			Cat copy = null;
			bool flag;
			flag = !source.L();
			if(!flag){
				Che hash;
				hash = new Che(source.o());
				try {
					hash.m(source.u());
					} catch (CodedException) {}
				copy = new Cat(source.x, hash);
				} else {
				Chy vector;
				vector=new Chy(source.o());
				vector.c(source.vectorStore.K());
				vector.p(source.vectorStore.h());
				copy = new Cat(source.x, vector);
			}
			flag=!shareChildren;
			if(!flag){
				copy.children = source.children;
			}
			copy.v(source.h());
			Cat result = copy;
			return result;
		}
		/// <summary>
		/// Builds a new item with the same option that holds only the attributes matching pattern.
		/// Hash items copy each value list, and vector items copy one string per name through Ol.
		/// </summary>
		public virtual Cat Rf(string pattern, bool inherit) {
			bool option = false;
			{option = isHash ? this.hashStore.I()
			: vectorStore.X();}Cat copy = new Cat(this.x, option);
			ObjectList names = OO(pattern, inherit);
			bool flag;
			string name;
			for (var index = 0; index < names.t(); index++) {
				name = (string)names.u(index);
				flag=isHash;
				if(flag){
					copy.Oj(name, new ObjectList(OV(name, inherit)));
					} else {copy.Ob(name, Ol(name, inherit));
				}
			}
			Cat result = copy;
			return result;
		}
		public bool o() {
			bool option;
			{option = isHash ? this.hashStore.I()
			: vectorStore.X();}return option;
		}
		public void h(bool option) {
			bool flag=isHash;
			if(flag){
				this.hashStore.e(option);
				} else {vectorStore.r(option);
			}
		}
		/// <summary>
		/// Adds item unless that same object is already a child; index reaches the count only when
		/// no match was found.
		/// </summary>
		public virtual void ja(Cat item) {
			bool flag=(children == null);
			if(flag){
				children = new ObjectList();
			}
			int index;
			for (index = 0; index < children.t(); index++) {
				Cat child = (Cat)children.e(index);
				flag=child == item;
				if(flag){
				break;
				}
			}
			flag=index == children.t();
			if(flag){
			children.Add(item);}
		}
		public virtual ObjectList D() {
			bool flag=(children == null);
			if(flag){
				children = new ObjectList();
			}
			ObjectList result = children;
			return result;
		}
		public virtual void L(ObjectList items) {
			children = items;
		}
		public virtual void jV() {
			bool flag=children != null;
			if(flag){
			children.Clear();
			}
		}
		public virtual void Rk(string name, string value) {
			bool isVector = !isHash;
			if(!isVector){
				this.hashStore.S(name, value);
				} else {vectorStore.t(name, value);
			}
		}
		/// <summary>
		/// Null, "*" and "*:*" leave names null and pass it straight to the store. Any other
		/// pattern is first expanded to the matching names of this item alone.
		/// </summary>
		public virtual void jT(string pattern) {
			ObjectList names = null;
			bool flag=pattern==null;
			if(!flag){
				flag=pattern.Equals("*");
				if(!flag){
					flag=pattern.Equals("*:*");
				}
				if(!flag){
				names = OO(pattern, false);}
			}
			flag = !isHash;
			if(!flag){
				this.hashStore.n(names);
				} else {vectorStore.w(names);
			}
		}
		public CyB u() {
			bool flag=isHash;
			CyB result;
			if(flag){
				result = this.hashStore.t();
				} else {throw new CodedException("rsbVectorItem", "The attribute hash is not available for the Vector items.");
			}
			return result;
		}
		public ObjectList h() {
			ObjectList result;
			bool flag=isHash;
			if(flag){
				result = this.hashStore.r();
				} else {result = vectorStore.p();
			}
			return result;
		}
		public void t(string value) {
			ObjectList list = h();
			list.Add(value);
		}
		public void v(ObjectList list) {
			bool flag=isHash;
			if(flag){
				this.hashStore.K(list);
				} else {vectorStore.A(list);
			}
		}
		/// <summary>
		/// Merges source's store into this one. With withChildren, source's child objects are
		/// appended without the duplicate check that ja makes.
		/// </summary>
		public virtual void Rz(Cat source, bool withChildren) {
			bool flag=isHash;
			if(flag){
				this.hashStore.t(source.hashStore);
				} else {vectorStore.t(source.vectorStore);
			}
			flag=!withChildren || source.children == null;
			if(!flag){
			flag=children==null;
			if(flag){
				children = new ObjectList();
			}
			int index;
			for (index = 0; index < source.children.t(); index++) {
				Cat child = (Cat)source.children.u(index);
				children.Add(child);
			}}
		}
		public int D(string key) {
			int result;
			bool flag=isHash;
			if(flag){
				throw new CodedException("rsbHashItem", "Using a key index is not applicable for a hashtable based item.");
			}
			result = vectorStore.X(key);
			return result;
		}
		public string m(string name) {
			string result = Ol(name, true);
			return result;
		}
		/// <summary>
		/// Hash items parse name with Cff.h, and an unparseable name gives null; vector items use
		/// the name as given.
		/// </summary>
		public virtual string Ol(string name, bool inherit) {
			bool flag=isHash;
			Cfa attr = null;
			if(flag){
				attr = Cff.h(name, this.hashStore.I());
				} else {attr = new Cfa();
				attr.A = name;
			}
			flag=attr == null;
			string result;
			if(flag){
				result = null;
				} else {result = Ol(attr, inherit);
			}
			return result;
		}
		/// <summary>
		/// A pattern attribute (d) concatenates every match, including the children's when inherit
		/// is set. An indexed attribute (b) returns the C-th value counting from 1, or the value
		/// count as text when C is -1. A plain attribute returns its single value, null when there
		/// is none, and throws when there are several. Example: values [a, b] give "b" for C = 2,
		/// "2" for C = -1, and an exception for a plain name.
		/// </summary>
		public virtual string Ol(Cfa attr, bool inherit) {
			string result = null;
			ObjectList values = null;
			string ret;
			CyB matches;
			bool flag=attr.d;
			if(flag){
				matches = new CyB();
				this.collect(attr, matches, inherit);
				result = string.Concat(matches.u());
				} else {flag=attr.K == null;
				if(flag){
					values = OV(attr.A, inherit);
					} else {values = OV(attr.K + ":" + attr.A, inherit);
				}
				flag=values != null;
				if(flag){
					flag=attr.b;
					if(flag){
						flag=attr.C == -1;
						if(flag){
							result = string.Concat(values.t());
							} else {flag=values.t() >= attr.C;
							if(flag){
								result = (string)values.u(attr.C - 1);
							}
						}
						} else {flag=values.t() > 1;
						if(flag){
							throw new CodedException("rsb:item", "More than one value is available for the " + "attribute '" + attr.A + "'. Please be explicit by using a name of the " + "form attrname#1.");
						}
						flag=values.t() == 1;
						if(flag){
							result = (string)values.u(0);
						}
					}
				}
			}
			ret = result;
			return ret;
		}
		public string p(string name, int position) {
			string result = VU(name, true, position);
			return result;
		}
		/// <summary>
		/// position counts from 1: 0 throws, and a position past the last value gives null. Hash
		/// items reject pattern and indexed names here because the position is passed separately.
		/// </summary>
		public virtual string VU(string name, bool inherit, int position) {
			bool flag=position == 0;
			if(flag){
				throw new CodedException("rsb:item", "Attribute value index cannot be 0. Attribute value index " + "start from 1.");
			}
			string value = null;
			ObjectList values = null;
			flag=isHash;
			Cfa attr;
			if(flag){
				attr = Cff.h(name, this.hashStore.I());
				flag=attr != null && !attr.b && !attr.d;
				if(!flag){
					throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
				}
				flag=attr.K == null;
				if(flag){
					values = OV(attr.A, inherit);
					} else {values = OV(attr.K + ":" + attr.A, inherit);
				}
				} else {attr = Cff.h(name, vectorStore.X());
				values = OV(attr.t, inherit);
			}
			flag=values != null && values.t() >= position;
			if(flag){
				value = (string)values.u(position - 1);
			}
			string result;
			result = value;
			return result;
		}
		/// <summary>
		/// Returns the single string at index. Out-of-range indexes give null, and list values
		/// throw and point callers to the two-argument form.
		/// </summary>
		public virtual string p(int index) {
			bool flag=isHash;
			string result;
			if(flag){
				throw new CodedException("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			flag=index < 0 || index >= vectorStore.h().t();
			if(flag){
				result = null;
				} else {flag=vectorStore.S(index)is ObjectList;
				if(flag){
					throw new CodedException("rsb:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
				}
				flag=vectorStore.S(index)is string;
				if(flag){
					result = (string)vectorStore.S(index);
					} else {flag=vectorStore.S(index) == null;
					if(flag){
						result = null;
						} else {throw new CodedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorStore.S(index).GetType().Name);
					}
				}
			}
			return result;
		}
		public virtual string Ol(int index, int position) {
			bool flag=isHash;
			string result;
			if(flag){
				throw new CodedException("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			result = vectorStore.L(index, position);
			return result;
		}
		public int J(string name) {
			int result = Od(name, true);
			return result;
		}
		/// <summary>
		/// An indexed name counts as 1 when that index exists; otherwise the number of values found
		/// is returned, and 0 when none are found.
		/// </summary>
		public virtual int Od(string name, bool inherit) {
			int count = 0;
			ObjectList values = null;
			bool flag=isHash;
			Cfa attr;
			if(flag){
				attr = Cff.h(name, this.hashStore.I());
				} else {attr = Cff.h(name, vectorStore.X());
			}
			flag=attr == null || attr.d;
			if(flag){
				throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
			}
			flag=attr.K == null;
			if(flag){
				values = OV(attr.A, inherit);
				} else {values = OV(attr.K + ":" + attr.A, inherit);
			}
			flag=values != null;
			if(flag){
				flag=attr.b && values.t() >= attr.C;
				if(flag){
					count = 1;
					} else {count = values.t();
				}
			}
			int result;
			result = count;
			return result;
		}
		/// <summary>
		/// A list counts its elements, a string counts 1, and null or an out-of-range index counts
		/// 0.
		/// </summary>
		public virtual int X(int index) {
			bool flag=isHash;
			int result;
			if(flag){
				throw new CodedException("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			flag=index < 0 || index >= vectorStore.h().t();
			if(flag){
				result = 0;
				} else {flag=vectorStore.S(index)is ObjectList;
				if(flag){
					result = ((ObjectList)vectorStore.S(index)).t();
					} else {flag=vectorStore.S(index)is string;
					if(flag){
						result = 1;
						} else {flag=vectorStore.S(index) == null;
						if(flag){
							result = 0;
							} else {throw new CodedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorStore.S(index).GetType().Name);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The item's own list wins. Only when it is null and inherit is set are the children
		/// asked, in order, and the first non-null answer is used. Because inLookup is set during
		/// the search, a path that leads back to this item yields null here instead of looping.
		/// </summary>
		public virtual ObjectList OV(string name, bool inherit) {
			ObjectList values = null;
			bool flag=inLookup==false;
			if(flag){
				inLookup = true;
				flag=isHash;
				if(flag){
					values = this.hashStore.F(name);
					} else {values = vectorStore.n(name);
				}
				flag=values == null && inherit && children != null;
				if(flag){
					for(int index = 0; index < children.t(); index++) {
						Cat child=(Cat)children.u(index);
						values = child.OV(name, inherit);
						flag=values != null;
						if(flag){
							break;
						}
					}
				}
				inLookup = false;
			}
			ObjectList result;
			result = values;
			return result;
		}
		/// <summary>
		/// Returns the first value, or null for a null or empty list; unlike Ol it does not throw
		/// when there are several values.
		/// </summary>
		public virtual string OR(string name, bool inherit) {
			ObjectList values = OV(name, inherit);
			string result;
			bool flag=values == null || values.t() < 1;
			if(flag){
				result = null;
				} else {result = (string)values.u(0);
			}
			return result;
		}
		public virtual ObjectList jR() {
			bool flag=children == null;
			if(flag){
				children = new ObjectList();
			}
			ObjectList result= children;
			return result;
		}
		public ObjectList K(string pattern) {
			ObjectList result = OO(pattern, true);
			return result;
		}
		/// <summary>
		/// Unlike OV, this gathers from this item and from every child, not just the first hit,
		/// adding all of them into the same matches.
		/// </summary>
		private void collect(Cfa attr, CyB matches, bool inherit) {
			bool flag=inLookup == false;
			if(flag){
				inLookup = true;
				flag=isHash;
				if(flag){
					this.hashStore.B(attr, matches, inherit);
					} else {vectorStore.X(attr, matches, inherit);
				}
				flag=inherit && children != null;
				if(flag){
					for(int index = 0; index < children.t(); index++) {
						Cat child = (Cat)children.u(index);
						child.collect(attr, matches, inherit);
					}
				}
				inLookup = false;
			}
		}
		/// <summary>
		/// A null pattern means all names, "*:*". An unparseable pattern gives an empty list;
		/// otherwise the names are the keys gathered by collect, in the order Cff.cL enumerates
		/// them.
		/// </summary>
		public virtual ObjectList OO(string pattern, bool inherit) {
			bool flag=pattern==null;
			if(flag){
				pattern = "*:*";
			}
			CyB matches = new CyB();
			bool isHashItem=isHash;
			Cfa attr;
			if(isHashItem){
				attr = Cff.h(pattern, this.hashStore.I());
				} else {attr = Cff.h(pattern, vectorStore.X());
			}
			flag=attr == null;
			ObjectList result;
			if(flag){
				result = new ObjectList();
				} else {this.collect(attr, matches, inherit);
				ObjectList names = new ObjectList();
				ListEnumerator keys = Cff.cL(matches);
				while (keys.jW()) {
					names.Add(keys.ji());
				}
				result = names;
			}
			return result;
		}
		/// <summary>
		/// Sets the value with the check turned on and reports a CodedException as false; Ob sets
		/// without the check and lets errors through.
		/// </summary>
		public virtual bool OG(string name, string value) {
			bool done;
			 {try {
				done = setAttr(name, value, true);
				} catch (CodedException) {
				done = false;
			}}bool result;
			result = done;
			return result;
		}
		public virtual void Ob(string name, string value) {
			setAttr(name, value, false);
		}
		/// <summary>
		/// Hash items store the list under the parsed name's t and reject pattern or indexed names;
		/// vector items use the name unchanged.
		/// </summary>
		public void v(string name, ObjectList values) {
			Cfa attr;
			bool flag=isHash;
			if(flag){
				attr = Cff.h(name, this.hashStore.I());
				flag=attr == null || attr.d || attr.b;
				if(flag){
					throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
				}
				Oj(attr.t, values);
				} else {Oj(name, values);
			}
		}
		private bool setAttr(string name, string value, bool check) {
			bool result;
			bool flag=isHash;
			if(flag){
				result = this.hashStore.D(name, value, check);
				} else {result = vectorStore.t(name, value, check);
			}
			return result;
		}
		public virtual void jx(ObjectList items) {
			children = items;
		}
		public virtual void Oj(string name, string value) {
			bool flag=isHash;
			if(flag){
				this.hashStore.OU(name, value);
				} else {vectorStore.v(name, value);
			}
		}
		/// <summary>
		/// Only hash items are written; on a vector item this call does nothing.
		/// </summary>
		public virtual void c(string name, string value) {
			bool flag=isHash;
			if(flag){
				this.hashStore.OU(name, value);
			}
		}
		public virtual void Oj(string name, ObjectList values) {
			bool flag=isHash;
			if(flag){
				this.hashStore.OU(name, values);
				} else {vectorStore.D(name, values);
			}
		}
		public void Z(CyB hash) {
			bool flag=isHash;
			if(flag){
				this.hashStore.m(hash);
				} else {throw new CodedException("rsbVectorItem", "Hashes are not supported in vector based items.");
			}
		}
		public override string ToString() {
			string result;
			bool flag=isHash;
			if(flag){
				result = this.hashStore.ToString();
				} else {result = vectorStore.ToString();
			}
			return result;
		}
		/// <summary>
		/// Switching mode discards every current attribute and starts an empty store with option
		/// false; requesting the current mode changes nothing.
		/// </summary>
		public void hs(bool vector) {
			bool flag=isHash == !vector;
			if(!flag){
				isHash = !vector;
				flag=isHash;
				if(flag){
					{this.hashStore = new Che(false);
					vectorStore = null;}
					} else{this.hashStore = null;
					vectorStore = new Chy(false);
				}
			}
		}
		public CyB S() {
			bool flag=isHash;
			CyB result;
			if(flag){
				throw new CodedException("rsbHashItem", "Getting key index is not applicable for a hashtable based item.");
			}
			result = vectorStore.K();
			return result;
		}
		public void hh(CyB keys) {
			bool flag=isHash;
			if(flag){
				throw new CodedException("rsbHashItem", "Setting key index is not applicable for a hashtable based item.");
			}
			vectorStore.c(keys);
		}
		public bool p() {
			bool result=!isHash;
			return result;
		}
		public ObjectList e() {
			bool flag=isHash;
			ObjectList result;
			if(flag){
				throw new CodedException("rsbHashItem", "Getting values is not applicable for a hashtable based item.");
			}
			result = vectorStore.h();
			return result;
		}
		public void hi(ObjectList values) {
			bool flag=isHash;
			if(flag){
				throw new CodedException("rsbHashItem", "Setting values is not applicable for a hashtable based item.");
			}
			vectorStore.p(values);
		}
		public bool L() {
			bool result=isHash;
			return result;
		}
		/// <summary>
		/// Property keys are normalised by Cff.Q. A name that it maps to null, or a missing map,
		/// gives null.
		/// </summary>
		public virtual string jH(string name) {
			string key = null;
			string result;
			bool flag;
			flag = (key = Cff.Q(name)) == null;
			if(flag){
				result = null;
				} else {
				flag=properties == null;
				if(flag){
					result = null;
					} else {result = (string)properties.D(key);
				}
			}
			return result;
		}
		public virtual CyB jO() {
			bool flag=properties == null;
			if(flag){
				properties = new CyB();
			}
			CyB result = properties;
			return result;
		}
		/// <summary>
		/// Skips the write when Cff.r holds for name or value, or when Cff.Q maps the name to null.
		/// The assignment inside the condition replaces name with its normalised key, and it runs
		/// only after both Cff.r checks fail.
		/// </summary>
		public virtual void OM(string name, string value) {
			bool flag=Cff.r(name)|| Cff.r(value)||(name = Cff.Q(name)) == null;
			if(!flag){
			flag=properties == null;
			if(flag){
				properties = new CyB();
			}
			properties.r(name, value);}
		}
		/// <summary>
		/// Removes the property only when its stored value equals value; a different or missing
		/// value leaves the map unchanged.
		/// </summary>
		public virtual void OE(string name, string value) {
			bool flag=properties == null || Cff.r(name)|| Cff.r(value)||(name = Cff.Q(name)) == null;
			if(!flag){
				string current = (string)properties.D(name);
				flag=current == null || !current.Equals(value);
				if(!flag){
					properties.K(name);
				}
			}
		}
	}
}
