/*
 * Receives callbacks from a qjn or kR parser and builds an ElementNode tree, keeping only nodes
 * whose path starts with the requested start path. Parse sets up one parser with this handler,
 * runs it and returns the collected elements. Start callbacks extend curPath and attach new nodes
 * under the last top-level element. Text callbacks append to the node matching curPath, and end
 * callbacks trim curPath and pop prev, setting Kind. curPath, prev, pathHasKey and KeyedCounters
 * carry state between callbacks, and only elements is cleared when Parse starts.
 */
using System;

namespace QueryRewriting {

	internal class ParseHandler : Lz, kf {
		private TrackedList<ElementNode> elements = new TrackedList<ElementNode>();
		private TrackedList<ElementNode> prev = new TrackedList<ElementNode>();
		private TrackedList<string> pathHasKey = new TrackedList<string>();
		private KeyedMap<string, int> KeyedCounters = new KeyedMap<string, int>();
		
		private string startPath = "";
		private string curPath = "";
		private string lastToken = "";
		private bool hasrSibling = false;
		private Exception Error = null;

		internal qjn jsonParser = new qjn();
		internal kR xmlParser = new kR();

		public ParseHandler() {}

		/// <summary>
		/// hasrSibling decides whether N uses qualified or local element names.
		/// </summary>
		public TrackedList<ElementNode> Parse(string xmlpath, string format, string content, bool hasrSibling) {
			this.startPath = xmlpath;
			this.hasrSibling = hasrSibling;
			
			if (Compare.sm(format, "XML")) {
				xmlParser = null;
				elements.Clear();
				jsonParser = new qjn();
				jsonParser.s(this);
				jsonParser.O(false);
				jsonParser.c(true);
				jsonParser.se(content);
			} else {
				jsonParser = null;
				elements.Clear();
				xmlParser = new kR();
				xmlParser.d(this);
				xmlParser.g(false);
				xmlParser.A(true);
				xmlParser.H(content);
				xmlParser.y("CacheContent=False");
				xmlParser.y("TrackNameStackIndexes=True");
				xmlParser.y("FireEndElementBeforeStackUpdate=True");
				xmlParser.y("FireEventsOnBrackets=True");
				xmlParser.y("StringProcessingOptions=1");
				xmlParser.K();
			}
			// oT stores exceptions in Error instead of throwing them through the parser. They
			// surface here: a ConnectorException is rethrown as is, and any other exception is
			// wrapped with code "xml".
			if (Error != null) {
				if (Error is ConnectorException) 
					throw Error;
				throw new ConnectorException("xml", Compare.le(Error));
			}
			
			return elements;
		}

		/// <summary>
		/// These callbacks are left empty and do not change the tree.
		/// </summary>
		public void Po(string value) {}

		public void PP(string value) {}

		public void oY(int count, string value) {}

		public void oX(string name, string[] values) {}

		public void oE(string value) {}

		public void PT(string value) {}

		public void PS(string value) {}

		public void og(string name, string value) {}

		public void oK(string name, string value) {}

		public void oR(string name) {
			StartElement(name);
		}

		public void N(string prefix, string localName, string qualifiedName, bool isEmpty) {
			if (hasrSibling) {
				StartElement(qualifiedName);
			} else {
				StartElement(localName);
			}
		}
		
		/// <summary>
		/// A named token appends "/name" to curPath. A "[" or "{" token appends "/[n]" only when
		/// IsInArray holds for the enclosing stack level, with n taken from xmlParser.x. When
		/// jsonParser is active, a path seen before gets a counter: the second /a becomes /a[1],
		/// the third /a[2].
		/// </summary>
		private void StartElement(string s) {
			lastToken = s;
			bool isInArray = false;
			string arrayIndex = "";
			
			if (!s.Equals("") && !s.Equals("[") && !s.Equals("{")) {
				curPath = curPath + "/" + s;
			} else if (s.Equals("[") || s.Equals("{")) {
				int arrayRootIndex = xmlParser.x() - 1;
				if ((isInArray = IsInArray(arrayRootIndex))) {
					arrayIndex = "[" + xmlParser.x(arrayRootIndex - 1) + "]";
					curPath = curPath + "/" + arrayIndex;
				}
			}
			if (pathHasKey.Contains(curPath) && jsonParser != null) {
				if (!KeyedCounters.ContainsKey(curPath)) {
					KeyedCounters.c(curPath, 1);
					curPath += "[1]";
				} else {
					int newCount = KeyedCounters.c(curPath) + 1;
					KeyedCounters.c(curPath, newCount);
					curPath = curPath + "[" + newCount + "]";
				}
			}
			// Bracket tokens create no node, and a brace creates one only inside an array, where
			// it is named by its index.
			if (!s.Equals("[") && (!s.Equals("{") || isInArray)) {
				if (curPath.StartsWith(startPath)) {
					ElementNode obj = new ElementNode((!arrayIndex.Equals("") ? arrayIndex : s), "");
					if (elements.s() > 0) {
						// The node's path is computed by StringUtil.YE from curPath and the
						// position of the first element's Path inside it.
						obj.Path = StringUtil.YE(curPath, curPath.IndexOf(elements.H(0).Path));
					} else {
						obj.Path = "/" + obj.Name;
					}
					if (jsonParser != null) {
						for (int i = 0; i < jsonParser.e(); i++) {
							ElementAttribute attr = new ElementAttribute();
							attr.Prefix = jsonParser.H(i);
							attr.Name = jsonParser.t(i);
							attr.Value = jsonParser.A(i);
							obj.Attributes.Add(attr);
						}
					}
					// A node exactly at startPath becomes a top-level element; deeper nodes go
					// under the last top-level element.
					if (curPath.Equals(startPath)) {
						elements.Add(obj);
					} else {
						AddToANode(elements.O(), obj);
					}
					pathHasKey.Add(curPath);
					prev.Add(obj);
				}
			}
		}
		
		public void oT(string s) {
			try {
				if (Error == null && elements.s() > 0 && prev.s() > 0) {
					// With kR active and a last token other than "[", text goes through
					// Compare.wl; otherwise it goes through Compare.QS before BuildData appends
					// it.
					BuildData(elements, xmlParser != null && !lastToken.Equals("[") ? Compare.wl(s, false) : Compare.QS(s));
				}
			} catch (Exception e) {
				Error = e;
			}
		}
		
		public void oS(string s) {
			CompleteValue(s);
		}
		
		public void R(string prefix, string localName, string qualifiedName, bool isEmpty) {
			CompleteValue(qualifiedName);
		}
		
		/// <summary>
		/// A closing "]" or "}" trims the last segment only inside an array, matching what
		/// StartElement added. Named end tokens always trim one segment. Except for closings
		/// outside arrays, and only when kR is in use, it pops prev and sets Kind from
		/// xmlParser.n() if it is still -1.
		/// </summary>
		private void CompleteValue(string value) {
			if (!value.Equals("")) {
				if (curPath.Length > 0 && curPath.LastIndexOf("/") > -1) {
					bool isEndElement = false;
					bool isInArray = false;
					int index;
					if (value.Equals("]") || value.Equals("}")) {
						isEndElement = true;
						index = xmlParser.x() - 1;
						if ((isInArray = IsInArray(index))) {
							curPath = StringUtil.r(curPath, 0, curPath.LastIndexOf("/"));
						}
					} else {
						curPath = StringUtil.r(curPath, 0, curPath.LastIndexOf("/"));
					}
					
					if (!(xmlParser == null || prev.s() <= 0 || (isEndElement && !isInArray))) {
						ElementNode obj = prev.O();
						if (obj.Kind == -1)
							obj.Kind = xmlParser.n();
						prev.I(prev.s() - 1);
					}
				}
			}
		}

		/// <summary>
		/// Descends through last children until a node's Path length equals the position of obj's
		/// last "/". Example: parent "/a/b" (length 4) takes "/a/b/c", whose last "/" is at index
		/// 4. A childless node ends the descent and takes obj.
		/// </summary>
		private void AddToANode(ElementNode nodeToAddTo, ElementNode obj) {
			if (nodeToAddTo.Path.Length == obj.Path.LastIndexOf("/")) {
				nodeToAddTo.Children.Add(obj);
			} else if (nodeToAddTo.Children.s() > 0) {
				AddToANode(nodeToAddTo.Children.O(), obj);
			} else {
				nodeToAddTo.Children.Add(obj);
			}
		}
		
		/// <summary>
		/// Follows last elements downward until curPath ends with a node's Path. After a "[" token,
		/// values accumulate quoted and comma-separated: x then y gives "x","y", which Serialize
		/// later wraps in brackets for Kind 1.
		/// </summary>
		private void BuildData(TrackedList<ElementNode> objs, string data) {
			ElementNode lastElem = objs.O();
			if (curPath.EndsWith(lastElem.Path)) {
				if (lastToken.Equals("[")) {
					lastElem.Text = Compare.yO(lastElem.Text) ? lastElem.Text + "\"" + data + "\"" : lastElem.Text + ",\"" + data + "\"";
				} else {
					lastElem.Text += data;
				}
			} else {
				BuildData(lastElem.Children, data);
			}
		}

		/// <summary>
		/// Stack indices below 1 are never inside an array; otherwise it checks whether the entry
		/// just below index is "[".
		/// </summary>
		private bool IsInArray(int index) {
			if (index < 1)
				return false;
			return xmlParser.j(index - 1).Equals("[");
		}

		public void oq(string value) {}

		public void j() {}

		public void K() {}
	}
}
