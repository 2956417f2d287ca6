/*
 * Reads an XML message schema into a tree and converts that tree into a document of loops,
 * segments, composites and elements. WkH takes start, end and text events and follows Include
 * references to segment and code-list files. Inside the message group it puts each Segment and
 * Group under the innermost open group, or at the top level of the shared Wkj. Wkj keeps those
 * top-level items and name-keyed tables of element definitions, segment definitions and code
 * lists. WkV walks the items, resolves references through the tables and attaches code lists by
 * element name.
 */
using System;
using System.Collections;
using EvdeFen.AmazonDynamoDB;

namespace dds240O {
	internal sealed class Wkj : dOt {
		/// <summary>
		/// Set to 0 for X12 schemas and to 1 for all others when the Meta element closes.
		/// </summary>
		private int standard;
		private string release;
		private string messageType;

		public int F() {
			return standard;
		}

		public void E(int value) {
			standard = value;
		}

		public string P() {
			return release;
		}

		public void v(string value) {
			release = value;
		}

		public string C() {
			return messageType;
		}

		public void B(string value) {
			messageType = value;
		}

		public void l(WkX element) {
			IIL.d(elementsByName, element.g(), element);
		}

		public WkX Q(string name) {
			return (WkX)IIL.Q(elementsByName, name);
		}

		public void o(WkX segment) {
			IIL.d(segmentsByName, segment.g(), segment);
		}

		public WkX C(string name) {
			return (WkX)IIL.Q(segmentsByName, name);
		}

		public void C(string name, dRs codes) {
			IIL.d(codeListsByName, name, codes);
		}

		public dRs Y(string name) {
			return (dRs)IIL.Q(codeListsByName, name);
		}

		public dRs l() {
			return items;
		}

		public void d(WkX item) {
			items.Add(item);
		}

		private System.Collections.Hashtable elementsByName = new System.Collections.Hashtable();
		private System.Collections.Hashtable segmentsByName = new System.Collections.Hashtable();
		private System.Collections.Hashtable codeListsByName = new System.Collections.Hashtable();
		private dRs items = new dRs();

		public Wkj() {
		}
	}

	internal sealed class WkH : WtF {
		private Wkj schema;
		private string release;
		private string agency;
		private string version;
		private string text;
		private string path;
		/// <summary>
		/// Stays at -1 until the message group opens, then counts the open groups below it,
		/// including the synthetic LS loops.
		/// </summary>
		private int depth;
		private WkX current;
		private WkB segmentReader;
		private WkC codeListReader;
		private dRs groupStack = new dRs();

		public WkH(Wkj schema) : base(null, new object()) {
			this.schema = schema;
			segmentReader = new WkB(schema);
			codeListReader = new WkC(schema);
			depth = -1;
			current = null;
		}

		/// <summary>
		/// Resets the reading state so one reader can load several files; the stored path is later
		/// used to resolve include references.
		/// </summary>
		public void Y(string file) {
			depth = -1;
			current = null;
			release = null;
			agency = null;
			ppG();
			AR(false);
			groupStack.Clear();
			path = file;
			MR(file);
		}

		/// <summary>
		/// The href is resolved against the current schema file's path; .segment files go to the
		/// segment reader, .codelist files to the code-list reader, and any other include is
		/// ignored.
		/// </summary>
		private void LoadInclude(string href) {
			IIB includePath = new IIB(new IIB(path).a(), href);
			string lowerHref = WXH.o(href);
			if (lowerHref.EndsWith(".segment", System.StringComparison.Ordinal)) {
				segmentReader.Y(includePath.aF());
			}
			else if (lowerHref.EndsWith(".codelist", System.StringComparison.Ordinal)) {
				codeListReader.J(includePath.aF());
			}
		}

		private void ApplyMeta() {
			if (agency == null || release == null) {
				throw WXH.E("Schema file is missing required information in the <Meta> element.");
			}
			if (IWz.ir(agency, "X12")) {
				schema.E(0);
				int number = WXH.m(release);
				// A trailing zero is removed by integer division, so a number of 4010 with a
				// release ending in 0 becomes 401 before WXH.w formats it.
				if (release.EndsWith("0", System.StringComparison.Ordinal)) {
					number /= 10;
				}
				release = WXH.w(number, '0', 5);
				schema.v(release);
			}
			else {
				schema.E(1);
				// The version text is put in front of the release; a null version adds nothing,
				// because string concatenation treats null as empty.
				release = version + release;
				schema.v(release);
			}
		}

		private void ReadAttributes() {
			for (int i = 0; i < X.Count; i++) {
				WtU attribute = (WtU)X[i];
				if (attribute.a("name")) {
					current.g(attribute.C());
				}
				else if (attribute.a("ref")) {
					current.R(attribute.C());
				}
				else if (attribute.a("minOccurs")) {
					current.Q(WXH.m(attribute.C()));
				}
				else if (attribute.a("maxOccurs")) {
					string maxOccurs = attribute.C();
					if (IWz.ir(maxOccurs, "unbounded")) {
						current.C(-1);
					}
					else {
						current.C(WXH.m(maxOccurs));
					}
				}
			}
		}

		private void PushGroup(WkX group) {
			groupStack.Add(group);
		}

		private WkX PeekGroup() {
			if (groupStack.Count > 0) {
				return (WkX)groupStack[groupStack.Count - 1];
			}
			return null;
		}

		private WkX PopGroup() {
			WkX top = PeekGroup();
			if (top != null) {
				groupStack.w(groupStack.Count - 1);
			}
			return top;
		}

		public override void XG(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			// Text is cleared at each start tag, so an end tag sees only the text that came after
			// the last start tag.
			text = "";
			if (IWz.ir(localName, "Include")) {
				LoadInclude(ME("href"));
				return;
			}
			// Before the message group opens, every element except Include is ignored; the opening
			// group only sets depth to 0 and is never pushed.
			if (depth < 0) {
				if (IWz.ir(localName, "Group")) {
					string groupName = WXH.o(ME("name"));
					if (groupName.Equals("message") || groupName.StartsWith("message_", System.StringComparison.Ordinal)) {
						depth = 0;
						groupStack.Clear();
					}
				}
				return;
			}
			if (IWz.ir(localName, "Segment")) {
				current = new WkX();
				ReadAttributes();
				// An LS segment opens a synthetic loop named LSLoop1, and the LS segment becomes
				// that loop's first child because PeekGroup now returns the loop.
				if (current.g() != null && current.g().Equals("LS")) {
					current.R("LS");
					WkX loop = new WkX();
					loop.g("LSLoop1");
					depth++;
					PushGroup(loop);
				}
				WkX parent = PeekGroup();
				if (parent != null) {
					parent.SR(current);
				}
				else {
					schema.d(current);
				}
				// The LE segment is added inside the loop first; then the loop is popped and
				// attached to its parent group or to the top level.
				if (current.g() != null && current.g().Equals("LE")) {
					current.R("LE");
					depth--;
					if (depth < 0) {
						return;
					}
					current = PopGroup();
					parent = PeekGroup();
					if (parent != null) {
						parent.SR(current);
					}
					else {
						schema.d(current);
					}
					current = null;
				}
			}
			else if (IWz.ir(localName, "Group")) {
				depth++;
				current = new WkX();
				PushGroup(current);
				// Attributes are read after the push, so they apply to the group just opened.
				ReadAttributes();
			}
		}

		public override void Xy(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			string name = WXH.o(localName);
			if (name.Equals("release")) {
				release = text.Trim();
			}
			else if (name.Equals("agency")) {
				agency = text.Trim();
			}
			else if (name.Equals("version")) {
				version = text.Trim();
			}
			else if (name.Equals("messagetype")) {
				schema.B(text.Trim());
			}
			else if (name.Equals("meta")) {
				ApplyMeta();
			}
			else if (depth >= 0 && name.Equals("group")) {
				depth--;
				if (depth < 0) {
					return;
				}
				current = PopGroup();
				WkX parent = PeekGroup();
				if (parent != null) {
					parent.SR(current);
				}
				else {
					schema.d(current);
				}
				current = null;
			}
		}

		public override void pHu(string value) {
			text += value;
		}
	}

	/// <summary>
	/// A schema tree node; minOccurs, maxOccurs and repeatCount default to 1, minLength to 0 and
	/// maxLength to 1.
	/// </summary>
	internal sealed class WkX : dOt {
		private string name;
		private string reference;
		private string label;
		private string dataType;
		private dRs children;
		private string description;
		private int minOccurs = 1;
		private int maxOccurs = 1;
		private int minLength = 0;
		private int maxLength = 1;
		private int repeatCount = 1;

		public WkX() {
		}

		public string g() {
			return name;
		}

		public void g(string value) {
			name = value;
		}

		public string C() {
			return reference;
		}

		public void R(string value) {
			reference = value;
		}

		public string B() {
			return label;
		}

		public void n(string value) {
			label = value;
		}

		public int m() {
			return minOccurs;
		}

		public void Q(int value) {
			minOccurs = value;
		}

		public int J() {
			return maxOccurs;
		}

		public void C(int value) {
			maxOccurs = value;
		}

		public int x() {
			return minLength;
		}

		public void T(int value) {
			minLength = value;
		}

		public int R() {
			return maxLength;
		}

		public void o(int value) {
			maxLength = value;
		}

		public string U() {
			return dataType;
		}

		public void P(string value) {
			dataType = value;
		}

		public int h() {
			return repeatCount;
		}

		public void U(int value) {
			repeatCount = value;
		}

		public dRs v() {
			return children;
		}

		public string T() {
			return description;
		}

		public void Sg(string value) {
			description = value;
		}

		public void SR(WkX child) {
			if (children == null) {
				children = new dRs();
			}
			children.Add(child);
		}

		public bool n() {
			return children != null && children.Count > 0;
		}

		/// <summary>
		/// Follows the first child down to the first leaf and returns that leaf's name, or its ref
		/// when it has no name.
		/// </summary>
		public string Y() {
			if (n()) {
				return ((WkX)children[0]).Y();
			}
			if (g() != null) {
				return g();
			}
			return C();
		}

		/// <summary>
		/// The display name is the label if set, otherwise the ref, otherwise the name.
		/// </summary>
		public string l() {
			if (B() != null) {
				return B();
			}
			if (C() != null) {
				return C();
			}
			return g();
		}

		public override string ToString() {
			if (!IWz.Dg(C())) {
				return C();
			}
			if (!IWz.Dg(g())) {
				return g();
			}
			return base.ToString();
		}
	}

	internal sealed class WkV : dOt {
		  public WRC P(string path) {
			   Wkj schema = new Wkj();
			   WkH reader = new WkH(schema);
			   reader.Y(path);
			   WRC document = new WRC();
			   // For standards other than 0 and 1, document.C is not called.
			   switch (schema.F()) {
					 case 1:
					 document.C("EFACT");
					 break;
					 case 0:
					 document.C("X12");
					 break;
			   }
			   document.T(schema.C());
			   document.U(schema.P());
			   AddItems(document, schema, schema.l());
			   return document;
		  }

		  private void AddItems(WjF parent, Wkj schema, dRs items) {
			   for (int i = 0; i < items.Count; i++) {
					WkX item = (WkX)items[i];
					if (item.n()) {
						 WBk loop = new WBk();
						 // usedNames lives as long as this WkV, so WXH.m also sees names handed
						 // out by earlier P calls.
						 loop.a(WXH.m(usedNames, item.Y() + "Loop", true));
						 loop.n(item.m());
						 loop.l(item.J());
						 AddItems(loop, schema, item.v());
						 parent.d(loop);
					}
					else {
						 WRk segment = new WRk();
						 segment.n(item.m());
						 segment.l(item.J());
						 segment.a(item.Y());
						 ((WjF)segment).a(WXH.m(usedNames, item.l(), false));
						 // Segment definitions are found by ref; a segment whose ref has no
						 // definition gets no description and no elements.
						 WkX definition = schema.C(item.C());
						 if (definition != null) {
							  segment.x(definition.T());
							  AddElements(segment, schema, definition.v());
						 }
						 parent.d(segment);
					}
			   }
		  }

		  private void AddElements(WRk segment, Wkj schema, dRs elements) {
			   // position counts every field, repetitions included, across the whole segment:
			   // element A with repeat 1 and B with repeat 2 get positions 1, 2 and 3.
			   int position = 0;
			   for (int i = 0; i < elements.Count; i++) {
					WkX element = (WkX)elements[i];
					WkX definition = element;
					if (!WXH.g(element.C())) {
						 definition = schema.Q(element.C());
					}
					for (int repeat = 0; repeat < element.h(); repeat++) {
						 WFR field;
						 if (definition.n()) {
							  field = CreateComposite(element, definition, schema, segment.pOG(), ++position);
						 }
						 else {
							  field = CreateElement(element, definition, schema, segment.pOG(), ++position);
						 }
						 field.Q(definition.T());
						 segment.l(field);
					}
			   }
		  }

		  private WFm CreateComposite(WkX reference, WkX definition, Wkj schema, string prefix, int position) {
			   WFm composite = new WFm();
			   // A repeated reference is named from the prefix and its position; a single one
			   // takes its label, ref or name.
			   if (reference.h() > 1) {
					composite.m(WXH.d(prefix, position));
			   }
			   else {
					composite.m(reference.l());
			   }
			   composite.Y(reference.m());
			   composite.P(reference.J());
			   // Component positions restart at 0 in each composite, and composite.h() serves as
			   // their prefix.
			   int componentPosition = 0;
			   dRs components = definition.v();
			   for (int i = 0; i < components.Count; i++) {
					WkX component = (WkX)components[i];
					WkX componentDefinition = component;
					if (!WXH.g(component.C())) {
						 componentDefinition = schema.Q(component.C());
					}
					for (int repeat = 0; repeat < component.h(); repeat++) {
						 WBX subElement = CreateElement(component, componentDefinition, schema, composite.h(), ++componentPosition);
						 composite.E(subElement);
					}
			   }
			   return composite;
		  }

		  private WBX CreateElement(WkX reference, WkX definition, Wkj schema, string prefix, int position) {
			   WBX element = new WBX();
			   if (reference.h() > 1) {
					element.m(WXH.d(prefix, position));
			   }
			   else {
					element.m(reference.l());
			   }
			   // Occurrence limits come from the reference; lengths, type and code list come from
			   // the definition.
			   element.Y(reference.m());
			   element.P(reference.J());
			   // A component without a ref is its own definition here.
			   element.d(definition.x());
			   element.v(definition.R());
			   element.T(ToDataType(definition.U()));
			   // Code lists are keyed by the Name attribute of the Field in the code-list files,
			   // so an element gets one only when its definition's name matches.
			   dRs codes = schema.Y(definition.g());
			   if (codes != null) {
					element.F(codes);
			   }
			   return element;
		  }

		  /// <summary>
		  /// Any type name not listed falls back to 3, the same value as string.
		  /// </summary>
		  private int ToDataType(string typeName) {
			   typeName = WXH.o(typeName);
			   if (typeName.Equals("string")) {
					return 3;
			   }
			   if (typeName.Equals("decimal")) {
					return 4;
			   }
			   if (typeName.Equals("time")) {
					return 6;
			   }
			   if (typeName.Equals("date")) {
					return 5;
			   }
			   return 3;
		  }

		  private System.Collections.Hashtable usedNames = new System.Collections.Hashtable();

		public WkV() {
		}
	}
}
