/*
 * Models an XML element as a tree node whose children form a doubly linked list through first/last
 * child and sibling links, with a child count that AppendChild, InsertAfter, InsertFirst and
 * RemoveChild keep in step. Select resolves a path one step per call: it resolves a namespace
 * prefix through ResolveNamespaceUri up the parent chain, filters children by name with
 * MatchesName, and applies a positional, attribute (via HasAttribute) or last() predicate, then
 * recurses on the match for the remaining steps. A child removed while not linked is recorded in
 * DetachedNodes, and InsertAfter then refuses to link it.
 */
using System;

namespace SapConnector {
	internal sealed class XmlElement : XmlNodeBase {
		private XmlElement parent; // parent
		private XmlElement previousSibling; // previous sibling
		private XmlElement nextSibling; // next sibling
		private XmlElement firstChild; // first child
		private XmlElement lastChild; // last child

		/// <summary>
		/// ownsName is true when this element created the entry itself, in the first two
		/// constructors, and false when the caller supplied it.
		/// </summary>
		private NamespaceEntry elementName; // element's name
		/// <summary>
		/// RemoveChild adds a child here when its parent is this element but it is not in the
		/// sibling chain; InsertAfter skips any node found here.
		/// </summary>
		internal ColumnIndex DetachedNodes = new ColumnIndex(); // set of removed child objects
		internal ColumnIndex Namespaces; // list of namespace declarations
		internal TextBuilder Text = new TextBuilder(16);
		internal ColumnIndex Attributes; // list of attributes
		internal object Tag = null;
		internal int LineNumber;
		internal int Flags;

		internal XmlTokenizer Owner = null;

		internal int ColumnNumber;
		/// <summary>
		/// Raised by InsertAfter and lowered by RemoveChild only for linked children; Select uses
		/// it to bound positional predicates and GetChildren uses it as the initial capacity.
		/// </summary>
		private int childCount; // number of children
		internal int Level;
		internal int SiblingOrder;
		private bool ownsName;

		public XmlElement() {
			this.Namespaces = new ColumnIndex();
			this.Attributes = new ColumnIndex();
			this.elementName = new NamespaceEntry();
			this.ownsName = true;
		}

		/// <summary>
		/// The attribute and namespace collections are stored as given, not copied, so later
		/// changes to them show through this element.
		/// </summary>
		public XmlElement(XmlElement parent, string localName, string prefix, string namespaceUri, string qualifiedName, ColumnIndex attributes, ColumnIndex namespaces, int lineNumber, int columnNumber, XmlTokenizer owner, int siblingOrder) {
			this.parent = parent;
			this.elementName = new NamespaceEntry(namespaceUri, qualifiedName, localName, prefix);
			this.ownsName = true;
			this.Attributes = attributes;
			this.Namespaces = namespaces;
			this.LineNumber = lineNumber;
			this.ColumnNumber = columnNumber;
			this.Owner = owner;
			this.SiblingOrder = siblingOrder;
		}

		/// <summary>
		/// Shares the caller's NamespaceEntry instead of building one, which is why ownsName is
		/// false here.
		/// </summary>
		internal XmlElement(XmlElement parent, NamespaceEntry name, ColumnIndex attributes, ColumnIndex namespaces, int lineNumber, int columnNumber, XmlTokenizer owner, int siblingOrder) {
			this.parent = parent;
			this.elementName = name;
			this.ownsName = false;
			this.Attributes = attributes;
			this.Namespaces = namespaces;
			this.LineNumber = lineNumber;
			this.ColumnNumber = columnNumber;
			this.SiblingOrder = siblingOrder;
			this.Owner = owner;
		}

		/**
		 * Checks whether the element is a child of this element node.
		 * Not a deep check.
		 */
		public bool ContainsChild(XmlElement child) {
			// Walks only the direct sibling chain and compares references, not names.
			XmlElement node = this.firstChild;
			for (; node != null; node = node.nextSibling) {
				if (child == node) {
					return true;
				}
			}
			return false;
		}

		/**
		 * Returns the element local name.
		 */
		public string GetLocalName() {
			string result = this.elementName.f;
			return result;
		}

		/**
		 * Returns the namespace uri of this element node.
		 */
		public string GetNamespaceUri() {
			string result = this.elementName.M;
			return result;
		}

		/**
		 * Returns the prefix of this element node.
		 */
		public string GetPrefix() {
			string result = this.elementName.r;
			return result;
		}

		/**
		 * Recursively build path from element to the root element like
		 * /root/child.
		 */
		public string GetPath() {
			// For a root named "a" with a child "b", the root yields "/a" and the child appends to
			// it, giving "/a/b".
			string prefixPath = "";
			bool isRoot = this.parent == null;
			if (!isRoot) {
				prefixPath = this.parent.GetPath();
			}
			string result = (prefixPath + "/") + this.GetLocalName();
			return result;
		}

		/**
		 * Returns the parent node.
		 */
		public XmlElement GetParent() {
			XmlElement result = this.parent;
			return result;
		}

		/**
		 * Sets the parent node.
		 */
		public void SetParent(XmlElement newParent) {
			this.parent = newParent;
		}

		/**
		 * Returns the number of children for this node.
		 */
		public int GetChildCount() {
			int result = this.childCount;
			return result;
		}

		/**
		 * Returns a list of child nodes for this element node.
		 */
		public ColumnIndex GetChildren() {
			// Returns a new list in sibling order; changing that list does not relink any
			// children.
			ColumnIndex children = new ColumnIndex(this.childCount);
			for (XmlElement node = this.firstChild; node != null; node = node.nextSibling) {
				children.Add((object)node);
			}
			return children;
		}

		/**
		 * Returns a namespace uri matching the prefix. This will
		 * search parent nodes as well if not found.
		 * @param prefix namespace prefix to find
		 * @return the namespace uri, if not found the empty namespace.
		 */
		public string ResolveNamespaceUri(string prefix) {
			// Declarations on this element are checked in order first, then each ancestor's; a
			// miss at the root gives "", which Select treats as failure.
			for (int i = 0; i < this.Namespaces.w(); i++) {
				XmlNamespaceDecl decl = (XmlNamespaceDecl)this.Namespaces.g(i);
				if (decl.GetPrefix().Equals(prefix) || decl.GetNamespaceUri().Equals(prefix)) {
					return decl.GetNamespaceUri();
				}
			}
			return this.parent != null ? this.parent.ResolveNamespaceUri(prefix) : "";
		}

		/// <summary>
		/// Each call handles one step. "." keeps this node and ".." moves to the parent; otherwise
		/// the step may carry a bracketed predicate and a prefix. With matchSelf true the step is
		/// tested against this element and the result is forced to this; with false it selects
		/// among the children. While path.g() is true and a node was found, the remaining steps are
		/// resolved from that node with matchSelf false.
		/// </summary>
		public XmlElement Select(PathSplitter path, bool matchSelf) {
			XmlElement node = null;
			string step = path.j();
			if (step.Equals(".")) {
				node = this;
			} else if (step.Equals("..")) {
				node = this.parent;
			} else {
				int start = 0, end = 0;
				string predicate = "";
				// A step such as "item[2]" is split into the name part before '[' and the
				// predicate text inside the brackets.
				if ((start = step.IndexOf('[')) > -1) {
					end = step.IndexOf(']', start);
					predicate = StringSlicer.p(step, start + 1, end).Trim();
					step = StringSlicer.p(step, 0, start).Trim();
				}
				// A prefixed step has its prefix replaced by the resolved URI with a trailing '/'
				// ensured, so the name is then matched against that URI form; an unknown prefix
				// ends the search with null.
				if ((start = step.IndexOf(':')) != -1) {
					string uri = this.ResolveNamespaceUri(StringSlicer.p(step, 0, start).Trim());
					if (uri.Length == 0) {
						return null;
					}
					if (!uri.EndsWith("/")) {
						uri = uri + "/";
					}
					step = uri + StringSlicer.x(step, start + 1).Trim();
				}
				// An empty name passes MatchesName, so a bare predicate step tests only the
				// predicate.
				if (step.Length > 0 && matchSelf && !this.MatchesName(step)) {
					return null;
				}
				if (predicate.Length > 0 && this.firstChild != null) {
					// Positions are 1-based and counted only among children matching the name.
					// With children a, b, a and step "a[2]", start goes 2 to 1 at the first a,
					// skips b, reaches 0 at the third child and stops there; with too few matches
					// node ends as null. When matching self only [1] is accepted.
					if (IsDigits(predicate)) {
						start = ParseDigits(predicate);
						if (start < 1 || start > this.childCount) {
							return null;
						}
						if (!matchSelf) {
							node = this.firstChild;
							while (node != null) {
								if (node.MatchesName(step)) {
									--start;
								}
								if (start == 0) {
									break;
								}
								node = node.nextSibling;
							}
						} else if (start != 1) {
							return null;
						}
					} else if (predicate.StartsWith("@")) {
						string attributeName = "";
						string attributeValue = "";
						// An '=' after the '@' splits name and value. Leading quote characters are
						// skipped only when the last character is a quote, and only ones equal to
						// it; trailing ones are then trimmed. A bare "@id" leaves the value "", so
						// HasAttribute then needs an empty value.
						if ((start = predicate.IndexOf('=', 1)) > 1) {
							attributeName = StringSlicer.p(predicate, 1, start).Trim();
							start++;
							end = predicate.Length - 1;
							char quote = predicate[end];
							if (quote == '"' || quote == '\'') {
								while (start <= end && predicate[start] == quote) {
									start++;
								}
							}
							quote = predicate[end];
							if (quote == '"' || quote == '\'') {
								while (end >= start && predicate[end] == quote) {
									end--;
								}
							}
							attributeValue = StringSlicer.p(predicate, start, end + 1).Trim();
						} else {
							attributeName = StringSlicer.x(predicate, 1).Trim();
						}
						if (!matchSelf) {
							node = this.firstChild;
							while (node != null && !(node.MatchesName(step) && node.HasAttribute(attributeName, attributeValue))) {
								node = node.nextSibling;
							}
						} else if (!this.HasAttribute(attributeName, attributeValue)) {
							return null;
						}
					} else if (predicate.StartsWith("last()")) {
						end = 0;
						if ((start = predicate.IndexOf('-')) > -1) {
							string offset = StringSlicer.x(predicate, start + 1).Trim();
							// An empty offset such as "last()-" passes IsDigits and parses to 0,
							// behaving like plain last().
							if (!IsDigits(offset)) {
								return null;
							}
							end = ParseDigits(offset);
						}
						node = this.lastChild;
						while (node != null) {
							if (node.MatchesName(step)) {
								if (end == 0) {
									break;
								}
								--end;
							}
							node = node.previousSibling;
						}
					} else {
						// Any other predicate form makes the whole selection fail.
						return null;
					}
				} else if (!matchSelf) {
					// Without a predicate the first child matching the name is chosen; with a
					// predicate but no children node stays null.
					node = this.firstChild;
					while (node != null && !node.MatchesName(step)) {
						node = node.nextSibling;
					}
				}
			}
			if (matchSelf) {
				node = this;
			}
			if (path.g() && node != null) {
				return node.Select(path, false);
			}
			return node;
		}

		/**
		 * Returns true if this node matches the element name.
		 * @param name element name match
		 */
		public bool MatchesName(string name) {
			bool result;
			// An empty name or "*" matches any element without consulting the name entry.
			bool matchesAll = name.Length == 0 || name.Equals("*");
			if (matchesAll) {
				result = true;
			} else {
				result = this.elementName.k(name);
			}
			return result;
		}

		/// <summary>
		/// Returns true for an empty string; callers rely on the predicate check above for
		/// non-empty input.
		/// </summary>
		private static bool IsDigits(string text) {
			for (int i = 0; i < text.Length; i++) {
				if (!Char.IsDigit(text[i])) {
					return false;
				}
			}
			return true;
		}

		private static int ParseDigits(string text) {
			int value = 0;
			for (int i = 0; i < text.Length; i++) {
				// Subtracting 48 turns each digit character into its value, so "12" gives 1 * 10 +
				// 2 = 12.
				value = (value * 10) + (text[i] - 48);
			}
			return value;
		}

		/**
		 * Returns true if there exists an attribute in this element
		 * that matches both the name and value.
		 * @param attributeName attribute name
		 * @param attributeValue attribute value
		 */
		public bool HasAttribute(string attributeName, string attributeValue) {
			// A name like "x:id" requires the attribute's prefix to be "x"; without a prefix any
			// prefix is accepted. Name and value comparisons are exact and case-sensitive.
			string prefix = "";
			int colon = attributeName.IndexOf(':');
			if (colon >= 0) {
				prefix = StringSlicer.p(attributeName, 0, colon);
				attributeName = StringSlicer.x(attributeName, colon + 1);
			}
			for (int i = 0; i < this.Attributes.w(); i++) {
				XmlAttribute attribute = (XmlAttribute)this.Attributes.s(i);
				if (prefix.Length <= 0 || attribute.GetPrefix().Equals(prefix)) {
					if (attribute.GetLocalName().Equals(attributeName) && attribute.GetValue().Equals(attributeValue)) {
						return true;
					}
				}
			}
			return false;
		}

		/**
		 * Appends the given element node to the end of the child elements
		 * associated with this element node.
		 */
		public void AppendChild(XmlElement child) {
			// The parent is set before insertion, so it stays set even when InsertAfter skips a
			// detached node.
			child.parent = this;
			this.InsertAfter(this.lastChild, child);
		}

		private void InsertAfter(XmlElement after, XmlElement child) {
			bool notDetached = this.DetachedNodes.IndexOf((object)child) == -1;
			if (!notDetached) {
				return;
			} else {
				++this.childCount;
				// Falls back to inserting at the front when the list is empty or no anchor is
				// given; lastChild moves only when the new node ends up last.
				bool canLink = (this.firstChild != null && this.lastChild != null) && after != null;
				if (!canLink) {
					this.InsertFirst(child);
				} else {
					XmlElement next = after.nextSibling;
					after.nextSibling = child;
					child.previousSibling = after;
					child.nextSibling = next;
					if (next != null) {
						return;
					} else {
						this.lastChild = child;
					}
				}
				return;
			}
		}

		private void InsertFirst(XmlElement child) {
			XmlElement first = this.firstChild;
			bool isEmpty = first == null;
			if (!isEmpty) {
				// Prepends to a non-empty list; the empty case makes the child both first and last
				// with its sibling links cleared.
				child.nextSibling = this.firstChild;
				this.firstChild.previousSibling = child;
				this.firstChild = child;
			} else {
				this.firstChild = this.lastChild = child;
				XmlElement none = child.nextSibling = null;
				child.previousSibling = none;
			}
		}

		/**
		 * Removes the given child element node from this element node
		 */
		public void RemoveChild(XmlElement child) {
			// Children of other parents are ignored; for a linked child the neighbours are joined,
			// but the child's own parent and sibling links are left as they were.
			bool notOwnChild = (object)child.parent != (object)this;
			if (notOwnChild) {
				return;
			} else {
				bool linked = this.ContainsChild(child);
				if (!linked) {
					this.DetachedNodes.Add((object)child);
				} else {
					--this.childCount;
					XmlElement previous = child.previousSibling;
					XmlElement next = child.nextSibling;
					if (previous != null) {
						previous.nextSibling = next;
					} else {
						this.firstChild = next;
					}
					if (next != null) {
						next.previousSibling = previous;
					} else {
						this.lastChild = previous;
					}
				}
				return;
			}
		}

		/**
		 * Returns the text collected for this element.
		 */
		public string GetText() {
			string result = this.Text.ToString();
			return result;
		}

		/**
		 * Clones the element including all its attributes.
		 */
		public override object Clone() {
			// The copy is shallow, so it shares parent, sibling and child links and the same
			// attribute, namespace and text objects with the original.
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
