/*
 * Builds and renders JSON text from trees of named nodes. UPV and UPB are tree nodes that each
 * write their own opener, value and closer and then recurse into their children; when pretty
 * printing, indentation grows by two spaces per level. UPl and UPi hold lists of top-level nodes,
 * and each returns an empty string when the whole output is exactly "[]" or "{}". UPi builds its
 * UPB tree from slash paths, or from '$' paths rewritten to slash form. It walks CurrentJsonNode
 * down one segment at a time, creating objects, arrays and placeholder elements as needed.
 * CurrentJsonNode is reset to null after every path, so each call starts again at the roots.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

namespace dorvaTor {
	// *****************************************************************************
	//
	// class JsonElement
	//
	// *****************************************************************************

	internal class UPV {
		/// <summary>
		/// Each node has a name, a text value, a type code from 0 to I (checked by g) and a child
		/// list. N renders the node and its subtree, with extra rules for nodes named "Row".
		/// </summary>
		private string Name;
		private string Value;
		private int VType;
		private UBW Children;

		/// <summary>
		/// The default node has no name, no value, type s and a fresh child list.
		/// </summary>
		public UPV() : this(null, null, s, null) {
		}

		public UPV(string name, string pValue, int vType, UBW children) {
			// Children is still null at this point, so M skips its name check; the constructor
			// repeats that check below only when a non-empty child list is supplied.
			M(name);
			q(pValue);
			g(vType);

			// A null child list is replaced by a new one, so H and N can count children without a
			// null check.
			if(children == null) {
				Children = new UBW();
			} else {
				if(Uni.MB(name) && children.v() > 0) {
					throw new UgQ("JsonElement Error", "You must specify an element name.");
				}
				Children = children;
			}
		}

		// GET METHODS
		public string A() {
			return Name;
		}

		public string b() {
			return Value;
		}

		public int p() {
			return VType;
		}

		public UBW H() {
			return Children;
		}

		public UPV O(int pIndex) {
			return (UPV)Children.q(pIndex);
		}

		// SET METHODS
		public void M(string pName) {
			// After construction Children is never null, so renaming a node to a name that Uni.MB
			// flags throws even when the node has no children.
			if(Children != null && Uni.MB(pName)) {
				throw new UgQ("JsonElement Error", "You must specify an element name.");
			}

			if(Uni.MB(pName)) {
				Name = "";
			} else {
				Name = pName;
			}
		}

		public void q(string pValue) {
			Value = pValue;
		}

		public void g(int pVType) {
			// Valid codes run from 0 to I (5); anything else throws before VType changes.
			if(pVType < 0 || pVType > I) {
				throw new UgQ("JsonElement Error", "Invalid JsonElement type.");
			}
			VType = pVType;
		}

		// OTHER METHODS
		public string E() {
			// Type R values pass through Uni.lX, and an empty value of type R or s becomes two
			// quote characters. Every other value, including null, is returned unchanged.
			string ret;

			if(VType == R && !Uni.MB(Value)) {
				ret = Uni.lX(Value);
			} else if((VType == R || VType == s) && "".Equals(Value)) {
				ret = "\"\"";
			} else {
				ret = Value;
			}
			return ret;
		}

		public void N(string pPadding, Ull sb, bool pPrettyPrint) {
			// With children, the node writes an opener, then each child, then a closer. Without
			// children, it writes a bare value when the name is flagged by Uni.MB, and otherwise a
			// key, an optional opener, the value and a closer.
			var pUseObject = H().v() > 0;
			string pNewLine = pPrettyPrint ? "\r\n" : "";

			// A newline goes before every node except the first, so pretty output does not start
			// with a blank line.
			if(sb.j() > 0)
				sb.SU(pNewLine);

			if(!pUseObject && Uni.MB(A())) {
				sb.SU(pPadding);

				if(VType == R) {
					sb.SU("\"");
				}
				sb.SU(b());
				if(VType == R) {
					sb.SU("\"");
				}
			}
			else {
				// A "Row" node opens an array when its first child is also a "Row", and an object
				// when it is type e. Otherwise it writes no opener, and with pretty printing it
				// passes the padding and sb through UlQ.y and sb.d with a count of 2 instead.
				if(A().Equals("Row")) {
					if(pUseObject && O(0).A().Equals("Row")) {
						sb.SU(pPadding).SU("[");
					}
					else if(VType == e) {
						sb.SU(pPadding).SU("{");
					}
					else
					{
					    if(pPrettyPrint) {
						    pPadding = UlQ.y(pPadding, 2);
						    sb.d(sb.j() - 2);
					    }
					}
				} else {
					// No key is written while sb is still empty, so the first top-level node gets
					// only its opener.
					if(sb.j() > 0) {
						sb.SU(pPadding).SU("\"");
						// The name "~empty~" produces an empty key, "":.
						if(!A().Equals("~empty~")) {
							sb.SU(A());
						}
						sb.SU("\":");
						if(pPrettyPrint) {
							sb.SU(" ");
						}
					}
					if(VType == I && Uni.MB(Value) || (VType != e && pUseObject && O(0).A().Equals("Row"))) {
						// if this element is a node for array of JsonElement children, add an open bracket
						sb.SU("[");
					} else if(VType == e && (Uni.MB(b()) || b().IndexOf('{') != 0) || pUseObject) {
						// if this element is an object node, add an open brace
						sb.SU("{");
					}
				}

				// if it doesn't have any children, write the object's value
				if(!pUseObject) {
					// A null value writes nothing here, but the closing bracket or brace below is
					// still added.
					if(Value != null) {
						sb.SU(E());
					}
			
					// The closers mirror the openers. A type e value that already ends with '}'
					// gets no second brace, so a pre-built object value is written as is.
					if(VType == I && Uni.MB(Value)) {
						sb.SU("]");
					} else if(VType == e && (Uni.MB(b()) || b().LastIndexOf('}') != b().Length - 1)) {
						// if this is an object node, add a closing brace
						sb.SU("}");
					}
				}
			}

			// Children are separated by commas. Without pretty printing they get no padding at
			// all.
			if(pUseObject) {
				for(var i = 0; i < H().v(); i++) {
					if(i > 0) {
						sb.SU(",");
					}

					if(!pPrettyPrint) {
						O(i).N("", sb, pPrettyPrint);
					} else {
						O(i).N(pPadding + "  ", sb, pPrettyPrint);	// TAB = *2* spaces... doing a manual tab when pretty printing
					}
				}

				// A "Row" node writes a closer only when it opened something above, so a row
				// without a container ends without one.
				if(A().Equals("Row")) {
					if(pUseObject && O(0).A().Equals("Row")) {
						sb.SU(pNewLine).SU(pPadding).SU("]");
					}
					else if(VType == e) {
						sb.SU(pNewLine).SU(pPadding).SU("}");
					}
				} else {
					// The same conditions as the opener above are used here, so every bracket or
					// brace opened for a node with children is matched on its own line at the
					// parent's padding.
					if(VType == I && Uni.MB(Value) || (VType != e && pUseObject && O(0).A().Equals("Row"))) {
						// if this element is a node for array of JsonElements, add a closing bracket
						sb.SU(pNewLine).SU(pPadding).SU("]");
					} else if(VType == e || pUseObject) {
						// if this element is an object node, add a closing brace
						sb.SU(pNewLine).SU(pPadding).SU("}");
					}
				}
			}
		}

		// pee-vars
		public static int R = 0;
		public static int cly = 1;
		public static int P = 2;
		public static int s = 3;
		public static int e = 4;
		public static int I = 5;
	}

	// *****************************************************************************
	//
	// class JsonNode
	//
	// *****************************************************************************

	internal class UPB {
		/// <summary>
		/// type is cma, u or c, which A renders as a bare value, an object or an array. valType is
		/// a value type from 0 to 4 and selects the formatting in H.
		/// </summary>
		private int type;
		private string name;
		private string val;
		private int valType;
		private UBW Children;

		/// <summary>
		/// The default node is type cma with valType f, and has no name and no value.
		/// </summary>
		public UPB() : this(cma, null, null, f, null) {
		}

		public UPB(int nodeType, string name, string val) : this(nodeType, name, val, f, null) {
		}

		public UPB(int nodeType, string name, string val, int valType) : this(nodeType, name, val, valType, null) {
		}

		public UPB(int nodeType, string name, string val, int valType, UBW children) {
			v(nodeType);
			j(name);
			g(val);
			O(valType);

			// Children is always a new list. AddArrayNodes relies on this: it builds a node from
			// the current node's children and then clears the current node, and the new node keeps
			// its copies.
			Children = new UBW();

			if(children != null) {
				// if we have children, we need to make a deep copy so changes to the original node don't get made on the copy
				for(var i = 0; i < children.v(); i++) {
					var tmpNode = this.Copy((UPB)children.q(i));
					Children.Add(tmpNode);
				}
			}
		}

		/// <summary>
		/// Recursively copies type, name, raw value (v, not the formatted H) and valType, then each
		/// child in order.
		/// </summary>
		private UPB Copy(UPB pNode) // deep copy
		{
			var ret = new UPB(pNode.t(), pNode.W(), pNode.v(), pNode.j());

			for(var i = 0; i < pNode.q().v(); i++) {
				ret.q(this.Copy(pNode.H(i)));
			}

			return ret;
		}

		// GET METHODS
		public int t() {
			return type;
		}

		public string W() {
			return name;
		}

		public string v() {
			return val;
		}

		public string H() {
			// valType D with a null value gives the literal null, and valType y with a value not
			// flagged by Uni.MB goes through Uni.lX. An empty string becomes two quotes for
			// valType y or for any cma node, and anything else is returned as is.
			string ret;
			if(valType == D && val == null) {
				ret = "null";
			} else if(valType == y && !Uni.MB(val)) {
				ret = Uni.lX(val);
			} else if((valType == y || type == cma) && "".Equals(val)) {
				ret = "\"\"";
			} else {
				ret = val;
			}
			return ret;
		}

		public int j() {
			return valType;
		}

		public UBW q() {
			return Children;
		}

		public UPB H(int index) {
			return (UPB)Children.q(index);
		}

		// SET METHODS
		public void v(int nodeType) {
			// Only 0 to 2 (cma, u, c) are accepted; R (3) is the exclusive bound.
			if(nodeType < 0 || nodeType >= R) {
				throw new UgQ("JsonElement Error", "Invalid JsonElement node type.");
			}
			type = nodeType;
		}

		public void j(string pName) {
			if(Uni.MB(pName)) {
				name = "";
			} else {
				name = pName;
			}
		}

		public void g(string pVal) {
			val = pVal;
		}

		public void O(int pValType) {
			// Accepts 0 to 4; M (5) is the exclusive bound.
			if(pValType < 0 || pValType >= M) {
				throw new UgQ("JsonElement Error", "Invalid JsonElement value type.");
			}
			valType = pValType;
		}

		// OTHER METHODS
		public void q(UPB pNode) {
			q().Add(pNode);
		}

		public void s() {
			q().Clear();
		}

		public void A(string pPadding, Ull sb, bool pPrettyPrint) {
			// Follows the same scheme as UPV.N, but the node type drives it. An unnamed cma node
			// writes only its formatted value. A named node, or any node that is neither u nor c,
			// gets a "key": prefix once sb is non-empty, while unnamed objects and arrays used as
			// array items get only padding.
			var pUseObject = q().v() > 0;
			string pNewLine = pPrettyPrint ? "\r\n" : "";

			if(sb.j() > 0) {
				sb.SU(pNewLine);
			}

			if(t() == cma && Uni.MB(W())) {
				sb.SU(pPadding);
				sb.SU(H());
			} else {
				if(sb.j() > 0) {
					if(t() != u && t() != c || W().Length != 0) {
						sb.SU(pPadding).SU("\"");
						if(!W().Equals("~empty~")) {
							sb.SU(W());
						}
						sb.SU("\":");
						if(pPrettyPrint) {
							sb.SU(" ");
						}
					} else {
						sb.SU(pPadding);
					}
				}
				if(t() == c) {
					// if this is a node for array of JsonNode children, add an open bracket
					sb.SU("[");
				} else if(t() == u) {
					// if this is an object node, add an open brace
					sb.SU("{");
				}

				// if there are no children, then write the node's value
				if(!pUseObject) {
					// A cma node always writes H(), so a null value with valType D comes out as
					// null; other node types write a value only when val is set.
					if(t() == cma || val != null) {
						sb.SU(H());
					}
			
					// A childless array closes here only when its val is flagged by Uni.MB, and a
					// childless object closes unless its val already ends with '}'.
					if(t() == c && Uni.MB(val)) {
						// if this is a node for array, add a closing bracket
						sb.SU("]");
					} else if(t() == u && (Uni.MB(v()) || v().LastIndexOf('}') != v().Length - 1)) {
						// if this is an object node, add a closing brace
						sb.SU("}");
					}
				}
			}

			if(pUseObject) {
				for(var i = 0; i < q().v(); i++) {
					if(i > 0) {	
						sb.SU(",");
					}

					if(!pPrettyPrint) {
						H(i).A("", sb, pPrettyPrint);
					} else {
						H(i).A(pPadding + "  ", sb, pPrettyPrint);	// TAB = *2* spaces... doing a manual tab when pretty printing
					}
				}

				if(t() == c) {
					// if this is a node for array, add a closing bracket
					sb.SU(pNewLine).SU(pPadding).SU("]");
				} else if(t() == u || pUseObject) {
					// otherwise close the object
					sb.SU(pNewLine).SU(pPadding).SU("}");
				}
			}
		}

		// Pee-vars
		public static int cma = 0;
		/// <summary>
		/// cma, u and c are node types checked by v, with R as the bound. f through D are value
		/// types checked by O, with M as the bound. Note that cma and f are both 0.
		/// </summary>
		public static int u = 1;
		public static int c = 2;
		public static int R = 3;
		public static int f = 0;
		public static int y = 1;
		public static int P = 2;
		public static int l = 3;
		public static int D = 4;
		public static int M = 5;
	}

	// *****************************************************************************
	//
	// class JsonDoc
	//
	// *****************************************************************************
	internal class UPl {
		private UBW Children;
		protected internal bool h = false;
		protected internal bool K = false;
		/// <summary>
		/// Q (true by default) is passed as the pretty-print flag to every top-level node in
		/// ToString.
		/// </summary>
		protected internal bool Q = true;

		public UPl() {
			Children = new UBW();
		}

		// Spit out the string representation of the JSON document
		public override string ToString() {
			Ull sb = new Ull();
			for(var i = 0; i < Children.v(); i++) {
				((UPV)Children.q(i)).N("", sb, Q);
			}

			// An output of exactly "[]" or "{}" is returned as an empty string.
			return (!sb.ToString().Equals("[]") && !sb.ToString().Equals("{}")) ? sb.ToString() : "";
		}
	}

	// *****************************************************************************
	//
	// Title: class JsonWriter
	//
	//
	// *****************************************************************************
	internal class UPi {
		private UBW Doc;
		/// <summary>
		/// Doc holds the root nodes, and CurrentJsonNode is the cursor that p moves down during a
		/// single path.
		/// </summary>
		private UPB CurrentJsonNode;
		/// <summary>
		/// M sets h, which turns on the Row rewriting in p; N sets B, the pretty-print flag used by
		/// ToString.
		/// </summary>
		protected internal bool h = false;
		protected internal bool B = true;
		protected internal Ull cme = new Ull(1024);
		protected internal UBQ<int> G = new UBQ<int>();

		public UPi() {
			Doc = new UBW();
		}

		public void M(bool prettyPrinting) {
			h = prettyPrinting;
		}

		public void N(bool pFormatString) {
			B = pFormatString;
		}

		public void H(string pXPath, string pVal) {
			p(pXPath, pVal, UPB.f);
		}

		/// <summary>
		/// Adds one value at a path. A segment with indices becomes an array node (c), the last
		/// segment without indices becomes a value node (cma), and every other segment becomes an
		/// object (u). An existing node takes the value only while it has no children, so a later
		/// path never replaces a subtree with a value.
		/// </summary>
		public void p(string pXPath, string pVal, int pValType) {
			try {
				pXPath = ToXPath(pXPath);

				if(h) {
					// "/Row[" is rewritten before "/Row", so an indexed Row keeps its own index
					// instead of also receiving "[0]".
					pXPath = Uni.A(pXPath, "/Row[", "[");
					pXPath = Uni.A(pXPath, "/Row", "[0]");
				}

				string[] xpathSplit = Uni.t(pXPath, false, '/');

				for(var i = 0; i < xpathSplit.Length; i++) {
					var xpath = xpathSplit[i];
					if(xpath.Equals("")) {
						continue;
					}

					var isLastNode = i == xpathSplit.Length - 1;

					string key = this.GetKey(xpath);
				    int[] indices = new int[] {-1};

					// Brackets count as indices only after a key, because IndexOf must be above 0.
					// In all other cases indices stays {-1}, the marker for a segment with no
					// array index.
					if(xpath.IndexOf('[') > 0) {
						indices = GetIndices(xpath);
					}

					var nodeType = UPB.u;
					if(indices[0] >= 0) {
						nodeType = UPB.c;
					} else {
						if(isLastNode) {
							nodeType = UPB.cma;
						}
					}

					var tmpVal = "";
					if(isLastNode) {
						// A value that starts with '[' or '{' once trimmed is stored trimmed, so a
						// pre-built JSON fragment is written as it is; other values keep their
						// spacing.
						if(!Uni.MB(pVal) && (pVal.Trim()[0] == '[' || pVal.Trim()[0] == '{')) {
							tmpVal = pVal.Trim();
						} else {
							tmpVal = pVal;
						}
					}

					// First, we check to see if this node is the document root, if so set the root node
					if(CurrentJsonNode == null) {
						foreach(UPB tmpNextNode in Doc) {
							if(tmpNextNode.W().Equals(key)) {
								CurrentJsonNode = tmpNextNode;
								break;
							}
						}

						// if this root node doesn't exist, create it
						if(CurrentJsonNode == null) {
							CurrentJsonNode = new UPB(nodeType, key, "");
							Doc.Add(CurrentJsonNode);
						}

						// add the array [1] at the dead end
						if(indices[0] >= 0) {
							this.AddArrayNodes(indices, isLastNode, nodeType, tmpVal, pValType);
						} else {
							if(isLastNode) {
								// A root takes the value only if it has no children yet. A root
								// that is not the last segment is forced to an object so later
								// segments can attach to it.
								if(CurrentJsonNode.q().v() == 0) {
									CurrentJsonNode.v(nodeType);
									CurrentJsonNode.g(tmpVal);
									CurrentJsonNode.O(pValType);
								}
							} else {
								CurrentJsonNode.v(UPB.u);
							}
						}
					} else {
						// if it is not the first child
						var childExists = false;
						var childIndex = -1;
						// A match reuses the first child with that key, so paths that share a
						// prefix share their nodes.
						for(var j = 0; !childExists && j < CurrentJsonNode.q().v(); j++) {
							if(CurrentJsonNode.H(j).W().Equals(key)) {
								childExists = true;
								childIndex = j;
							}
						}

						if(!childExists) {
							if(nodeType == UPB.c) {
								// create an array node with one empty child node
								var tmpNode = new UPB(UPB.c, key, "");
								CurrentJsonNode.q(tmpNode);
								CurrentJsonNode = tmpNode;

								this.AddArrayNodes(indices, isLastNode, nodeType, tmpVal, pValType);
							} else {
								// A non-array child is a value node only on the last segment;
								// intermediate children are empty objects with valType f.
								var tmpNode = new UPB(nodeType, key, isLastNode ? tmpVal : "", isLastNode ? pValType : UPB.f);
								CurrentJsonNode.q(tmpNode);
								CurrentJsonNode = tmpNode;
							}
						} else {
							if(indices[0] >= 0) {
								CurrentJsonNode = CurrentJsonNode.H(childIndex);
								this.AddArrayNodes(indices, isLastNode, nodeType, tmpVal, pValType);
							} else {
								CurrentJsonNode = CurrentJsonNode.H(childIndex);

								if(isLastNode && CurrentJsonNode.q().v() == 0) {
									CurrentJsonNode.v(nodeType);
									CurrentJsonNode.g(tmpVal);
									CurrentJsonNode.O(pValType);
								}
							}
						}
					}
				}

				// The cursor is reset both here and in finally, so the next call starts at the
				// roots even after an exception.
				CurrentJsonNode = null;
			} catch (UgQ ex) {
				// UgQ from the helpers is rethrown as UnQ with an "Error adding XPath: " prefix;
				// any other exception passes through unchanged.
				throw new UnQ("Error adding XPath: " + ex.k());
			} finally {
				CurrentJsonNode = null;
			}
		}

		/// <summary>
		/// Paths starting with '$' are rewritten to slash form, and any other path is returned
		/// unchanged. Inside the loop, quoted text is copied including its dots and the quote
		/// characters are dropped. A '[' followed by a quote starts a new segment, and a ']' right
		/// after a quote is dropped. For example, the loop input .a['b.c'][2] gives /a/b.c[2].
		/// </summary>
		private string ToXPath(string pXPath) {
			string ret;
			if(pXPath.IndexOf('$') == 0) { // JSONPath
				pXPath = UlQ.y(pXPath, 1);
				Ull sb = new Ull("/");
				bool inSingleQuote = false;
				char prevChar = '/';
				for(var i = 0; i < pXPath.Length; i++) {
					if(pXPath[i] == '.') {
						if(inSingleQuote) {
							sb.SU(".");
						} else if(sb.u(sb.j() - 1) != '/') {
							sb.SU("/");
						}
					} else if(pXPath[i] == '[') {
						if(pXPath[i + 1] != '\'') {
							sb.SU("[");
						} else if(sb.u(sb.j() - 1) != '/') {
							sb.SU("/");
						}
					} else if(pXPath[i] == '\'') {
						if(inSingleQuote) {
							inSingleQuote = false;
						} else {
							inSingleQuote = true;
						}
					} else if(pXPath[i] == ']') {
						if(prevChar != '\'') {
							sb.SU(']');
						}
					} else {
						sb.SU(pXPath[i]);
					}

					prevChar = pXPath[i];
				}

				ret = sb.ToString();
			} else {
				ret = pXPath;
			}

			return ret;
		}
	
		/// <summary>
		/// Fills pNode with unnamed pNodeType children that hold a null value and valType D until
		/// it has the desired count; nothing is added when the count is already reached. For index
		/// 3 on a node with one child, two placeholders are added, and index 3 then equals the
		/// child count.
		/// </summary>
		private void AddMissingChildren(UPB pNode, int pDesiredNumberOfChildNodes, int pNodeType) {
			// if the node doesn't have enough children, add them with null values
			for(var j = pNode.q().v(); j < pDesiredNumberOfChildNodes; j++) {
				UPB tmpNode = new UPB(pNodeType, "", null, UPB.D);
				pNode.q(tmpNode);
			}
		}

		/// <summary>
		/// If CurrentJsonNode is not yet an array, it is converted into one. A value node keeps its
		/// value as the new first element, and an object's children move into a new unnamed object
		/// that becomes the first element.
		/// </summary>
		private void AddArrayNodes(int[] pIndecies, bool pIsLastNode, int pNodeType, string pVal, int pValType) {
			if(CurrentJsonNode.t() != UPB.c) {
				// If we're using array notation, make it
				UPB tmpNode = null;
				if(CurrentJsonNode.t() == UPB.cma) {
					tmpNode = new UPB(UPB.cma, "", CurrentJsonNode.v(), CurrentJsonNode.j());
				} else {
					tmpNode = new UPB(UPB.u, "", "", UPB.f, CurrentJsonNode.q());
				}
				CurrentJsonNode.v(UPB.c);
				CurrentJsonNode.s();
				CurrentJsonNode.q(tmpNode);
			}

	        for (var curIndex = 0; curIndex < pIndecies.Length; curIndex++)
	        {
				if(pIsLastNode) {
					// Placeholders for the final index match what will go there: a value for the
					// last segment, or an object otherwise.
					this.AddMissingChildren(CurrentJsonNode, pIndecies[curIndex], curIndex == pIndecies.Length - 1 ? UPB.cma : pNodeType);
				} else {
					this.AddMissingChildren(CurrentJsonNode, pIndecies[curIndex], curIndex == pIndecies.Length - 1 ? UPB.u : pNodeType);
				}

				UPB tmpNode = null;
				// Once padded, an index equal to the child count appends a new node: a value on
				// the final index of the last segment (skipped when pVal is null unless valType is
				// D), an empty object on the final index of an inner segment, and a pNodeType node
				// for earlier indices such as the 1 in a[1][2].
				if(pIndecies[curIndex] == CurrentJsonNode.q().v()) {
					if(curIndex == pIndecies.Length - 1) {
						if(pIsLastNode) {
							if(pVal != null || pValType == UPB.D) {
								tmpNode = new UPB(UPB.cma, "", pVal, pValType);
							}
						} else {
							tmpNode = new UPB(UPB.u, "", "");
						}
					} else {
						tmpNode = new UPB(pNodeType, "", "");
					}

					if(tmpNode != null) {
						CurrentJsonNode.q(tmpNode);
						CurrentJsonNode = tmpNode;
					}
				} else {
					// An existing element is reused. It takes the value only while it has no
					// children, and an intermediate position is forced to c so the next index can
					// descend into it.
					CurrentJsonNode = CurrentJsonNode.H(pIndecies[curIndex]);

					if(curIndex == pIndecies.Length - 1) {
						if(pIsLastNode) {
							if(CurrentJsonNode.q().v() == 0) {
								CurrentJsonNode.v(UPB.cma);
								CurrentJsonNode.g(pVal);
								CurrentJsonNode.O(pValType);
							}
						} else {
							CurrentJsonNode.v(UPB.u);
						}
					} else {
						CurrentJsonNode.v(UPB.c);
					}
				}
			}
		}

		private int[] GetIndices(string pXPath) {
			int[] ret;

			if(pXPath.IndexOf(']') > 0) {
				// Each piece from the split on ']' is parsed from just after its '['. Any failure
				// becomes a UgQ naming the whole segment, which p then wraps. Without a ']' the
				// result is {-1}, the same no-index marker that p uses.
				string[] strIndices = Uni.t(pXPath, true, ']');

				ret = new int[strIndices.Length];

				for(var i = 0; i < strIndices.Length; i++) {
					try {
						var start = strIndices[i].IndexOf('[');
						ret[i] = Uni.MS(strIndices[i].Substring(start + 1));
					} catch {
						throw new UgQ("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + pXPath);
					}
				}
			} else {
				ret = new int[] {-1};
			}

			return ret;
		}

		private string GetKey(string pXPath) {
			var start = pXPath.IndexOf('[');

			// Without a '[' the whole segment is the key; otherwise UlQ.I takes the text from
			// position 0 up to the bracket.
			return (start >= 0) ? UlQ.I(pXPath, 0, start) : pXPath;
		}

		/// <summary>
		/// Renders each root in Doc with B as the pretty-print flag. As in UPl, a bare "[]" or "{}"
		/// gives an empty string.
		/// </summary>
		public override string ToString() {
			Ull sb = new Ull();

			for(var i = 0; i < Doc.v(); i++) {
				((UPB)Doc.q(i)).A("", sb, B);
			}

			return (!sb.ToString().Equals("[]") && !sb.ToString().Equals("{}")) ? sb.ToString() : "";
		}
	}
}
