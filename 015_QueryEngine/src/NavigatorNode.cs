/*
 * Builds and walks an element tree for path queries: each node links to its parent and holds a
 * doubly linked list of children plus its attributes and namespace declarations. AppendChild and
 * RemoveChild keep the sibling links, childCount and the cached child list in step. SelectStep
 * resolves one path step from a node, either by searching its children or, with awb set, by
 * testing the node itself, using LookupNamespaceUri for prefixes and MatchesName and HasAttribute
 * for predicates.
 */
using System;

namespace QueryEngine
{
	internal sealed class NavigatorNode : CloneableBase
	{
		public NavigatorNode()
		{
			this.NamespaceDecls = new NodeList();
			this.Attributes = new NodeList();
			this.identity = new NodeIdentity();
			this.ownsIdentity = true;
		}

		/// <summary>
		/// Builds a fresh identity from the name parts and marks it owned; the overload taking a
		/// NodeIdentity shares the caller's object instead.
		/// </summary>
		public NavigatorNode(NavigatorNode elem, string sNameSpaceURI, string sPrefix, string sName, string sOriginalName, NodeList oAttrs, NodeList oNamespaces, int nLine, int nColumn, DocumentContext oHostDoc, int index)
		{
			this.parent = elem;
			this.identity = new NodeIdentity(sName, sOriginalName, sNameSpaceURI, sPrefix);
			this.ownsIdentity = true;
			this.Attributes = oAttrs;
			this.NamespaceDecls = oNamespaces;
			this.LineNumber = nLine;
			this.ColumnNumber = nColumn;
			this.Owner = oHostDoc;
			this.Ordinal = index;
		}

		internal NavigatorNode(NavigatorNode elem, NodeIdentity oIdentity, NodeList oAttrs, NodeList oNamespaces, int nLine, int nColumn, DocumentContext oHostDoc, int index)
		{
			this.parent = elem;
			this.identity = oIdentity;
			this.ownsIdentity = false;
			this.Attributes = oAttrs;
			this.NamespaceDecls = oNamespaces;
			this.LineNumber = nLine;
			this.ColumnNumber = nColumn;
			this.Owner = oHostDoc;
			this.Ordinal = index;
		}

		public bool HasChild(NavigatorNode a)
		{
			NavigatorNode node = this.firstChild;
			while (node != null)
			{
				if (object.ReferenceEquals(a, node))
				{
					return true;
				}
				node = node.nextSibling;
			}
			return false;
		}

		public string GetNamespaceUri()
		{
			return this.identity.A;
		}

		public string GetPrefix()
		{
			return this.identity.K;
		}

		public string GetLocalName()
		{
			return this.identity.J;
		}

		public string GetBaseUri()
		{
			return this.identity.P;
		}

		/// <summary>
		/// Joins the namespace URI of every ancestor and of this node, root first, each preceded by
		/// "/"; a lone root with URI u gives "/u".
		/// </summary>
		public string GetXPath()
		{
			string text = "";
			if (this.parent != null)
			{
				text = this.parent.GetXPath();
			}
			return text + "/" + this.GetNamespaceUri();
		}

		public NavigatorNode GetParent()
		{
			return this.parent;
		}

		public void SetParent(NavigatorNode az)
		{
			this.parent = az;
		}

		public int GetChildCount()
		{
			return this.childCount;
		}

		/// <summary>
		/// Built on first call and reused until an insert or removal clears it, so callers share
		/// one list instance.
		/// </summary>
		public NodeList GetChildren()
		{
			if (this.ChildCache == null)
			{
				this.ChildCache = new NodeList(this.childCount);
				NavigatorNode node = this.firstChild;
				while (node != null)
				{
					this.ChildCache.Add(node);
					node = node.nextSibling;
				}
			}
			return this.ChildCache;
		}

		/// <summary>
		/// A declaration matches when either its prefix or its URI equals the argument; the search
		/// then climbs the ancestors and ends with an empty string at the root.
		/// </summary>
		public string LookupNamespaceUri(string t)
		{
			int num = 0;
			while (num < this.NamespaceDecls.n())
			{
				NamespaceDeclaration decl = (NamespaceDeclaration)this.NamespaceDecls.U(num);
				if (decl.GetPrefix().Equals(t) || decl.GetUri().Equals(t))
				{
					return decl.GetUri();
				}
				num++;
			}
			string result;
			if (this.parent != null)
			{
				result = this.parent.LookupNamespaceUri(t);
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// With awb false the step selects a child, this node for ".", or the parent for ".."; with
		/// awb true it only tests this node and returns it or null. When W() on the step reports
		/// true, the same step is applied again from the selected node with awb false.
		/// </summary>
		public NavigatorNode SelectStep(PathStep t, bool awb)
		{
			NavigatorNode node = null;
			string text = t.V();
			if (text.Equals("."))
			{
				node = this;
			}
			else if (text.Equals(".."))
			{
				node = this.parent;
			}
			else
			{
				int num = 0;
				int num2 = 0;
				string text2 = "";
				if ((num = text.IndexOf('[')) > -1)
				{
					num2 = text.IndexOf(']', num);
					text2 = TextUtil.t(text, num + 1, num2).Trim();
					text = TextUtil.t(text, 0, num).Trim();
				}
				if ((num = text.IndexOf(':')) != -1)
				{
					// An unresolved prefix fails the step; a resolved URI gets a trailing "/"
					// before the rest of the name is attached.
					string text3 = this.LookupNamespaceUri(TextUtil.t(text, 0, num).Trim());
					if (text3.Length == 0)
					{
						return null;
					}
					if (!text3.EndsWith("/"))
					{
						text3 += "/";
					}
					text = text3 + TextUtil.M(text, num + 1).Trim();
				}
				if (text.Length > 0 && awb && !this.MatchesName(text))
				{
					return null;
				}
				if (text2.Length > 0 && this.firstChild != null)
				{
					// Numeric predicate: [2] with name b counts down on each child named b and
					// stops at the second one, or ends with null if there are fewer. The bound
					// check uses the total child count; with awb true only [1] passes.
					if (NavigatorNode.IsDigits(text2))
					{
						num = NavigatorNode.ParseDigits(text2);
						if (num < 1 || num > this.childCount)
						{
							return null;
						}
						if (!awb)
						{
							node = this.firstChild;
							while (node != null)
							{
								if (node.MatchesName(text))
								{
									num--;
								}
								if (num == 0)
								{
									break;
								}
								node = node.nextSibling;
							}
						}
						else if (num != 1)
						{
							return null;
						}
					}
					else if (text2.StartsWith("@"))
					{
						string text4 = "";
						string text5 = "";
						// With '=', quote characters are stripped from both ends of the value, but
						// only when the last character is a quote; without '=', the value stays
						// empty, so only an attribute with an empty value matches.
						if ((num = text2.IndexOf('=', 1)) > 1)
						{
							text4 = TextUtil.t(text2, 1, num).Trim();
							num++;
							num2 = text2.Length - 1;
							char c = text2[num2];
							if (c == '"' || c == '\'')
							{
								while (num < num2 && text2[num] == c)
								{
									num++;
								}
							}
							c = text2[num2];
							if (c == '"' || c == '\'')
							{
								while (num2 >= num && text2[num2] == c)
								{
									num2--;
								}
							}
							text5 = TextUtil.t(text2, num, num2 + 1).Trim();
						}
						else
						{
							text4 = TextUtil.M(text2, 1).Trim();
						}
						if (!awb)
						{
							node = this.firstChild;
							while (node != null && (!node.MatchesName(text) || !node.HasAttribute(text4, text5)))
							{
								node = node.nextSibling;
							}
						}
						else if (!this.HasAttribute(text4, text5))
						{
							return null;
						}
					}
					else if (text2.StartsWith("last()"))
					{
						// last() walks back from the last child to the last matching one; last()-1
						// skips one match and returns the one before it, and a non-numeric offset
						// fails the step.
						num2 = 0;
						if ((num = text2.IndexOf('-')) > -1)
						{
							string text6 = TextUtil.M(text2, num + 1).Trim();
							if (NavigatorNode.IsDigits(text6))
							{
								num2 = NavigatorNode.ParseDigits(text6);
							}
							else
							{
								return null;
							}
						}
						for (node = this.lastChild; node != null; node = node.previousSibling)
						{
							if (node.MatchesName(text))
							{
								if (num2 == 0)
								{
									break;
								}
								num2--;
							}
						}
					}
					else
					{
						return null;
					}
				}
				else if (!awb)
				{
					node = this.firstChild;
					while (node != null)
					{
						if (node.MatchesName(text))
						{
							break;
						}
						node = node.nextSibling;
					}
				}
			}
			// With awb set the result is this node whenever no check above returned null,
			// replacing any node chosen earlier.
			if (awb)
			{
				node = this;
			}
			NavigatorNode result;
			if (t.W() && node != null)
			{
				result = node.SelectStep(t, false);
			}
			else
			{
				result = node;
			}
			return result;
		}

		/// <summary>
		/// An empty name or "*" matches any node; otherwise the identity's own comparison decides.
		/// </summary>
		public bool MatchesName(string t)
		{
			return t.Length == 0 || t.Equals("*") || this.identity.x(t);
		}

		private static bool IsDigits(string t)
		{
			for (int i = 0; i < t.Length; i++)
			{
				if (!char.IsDigit(t[i]))
				{
					return false;
				}
			}
			return true;
		}

		private static int ParseDigits(string t)
		{
			int num = 0;
			for (int i = 0; i < t.Length; i++)
			{
				num = num * 10 + ((int)t[i] - 48);
			}
			return num;
		}

		/// <summary>
		/// A "prefix:" part in name is compared too; without it any prefix passes. Local name and
		/// value must both match exactly.
		/// </summary>
		public bool HasAttribute(string name, string sValue)
		{
			string text = "";
			int num;
			if ((num = name.IndexOf(':')) >= 0)
			{
				text = TextUtil.t(name, 0, num);
				name = TextUtil.M(name, num + 1);
			}
			for (int i = 0; i < this.Attributes.n(); i++)
			{
				QualifiedAttribute xmlAttr = (QualifiedAttribute)this.Attributes.i(i);
				if (text.Length <= 0 || xmlAttr.GetPrefix().Equals(text))
				{
					if (xmlAttr.GetLocalName().Equals(name) && xmlAttr.GetValue().Equals(sValue))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void AppendChild(NavigatorNode elem)
		{
			elem.parent = this;
			this.InsertAfter(this.lastChild, elem);
		}

		/// <summary>
		/// A node listed in RemovedNodes is dropped instead of linked, so a removal requested
		/// before insertion wins. With no anchor or an empty list the node goes to the front;
		/// AppendChild passes lastChild, so its node becomes the new tail.
		/// </summary>
		private void InsertAfter(NavigatorNode t, NavigatorNode node)
		{
			if (this.RemovedNodes.IndexOf(node) != -1)
			{
				return;
			}
			this.childCount++;
			if (this.firstChild == null || this.lastChild == null || t == null)
			{
				this.InsertFirst(node);
			}
			else
			{
				NavigatorNode next = t.nextSibling;
				t.nextSibling = node;
				node.previousSibling = t;
				node.nextSibling = next;
				if (next == null)
				{
					this.lastChild = node;
				}
				this.ChildCache = null;
			}
		}

		private void InsertFirst(NavigatorNode az)
		{
			if (this.firstChild == null)
			{
				this.firstChild = (this.lastChild = az);
				az.nextSibling = null;
				az.previousSibling = null;
			}
			else
			{
				az.nextSibling = this.firstChild;
				this.firstChild.previousSibling = az;
				this.firstChild = az;
			}
			this.ChildCache = null;
		}

		/// <summary>
		/// Only children whose parent is this node are handled. One not yet linked is recorded in
		/// RemovedNodes so a later insert skips it; a linked one is unlinked, first and last are
		/// fixed up, and the count and cache are reset.
		/// </summary>
		public void RemoveChild(NavigatorNode node)
		{
			if (node.parent != this)
			{
				return;
			}
			if (!this.HasChild(node))
			{
				this.RemovedNodes.Add(node);
			}
			else
			{
				this.childCount--;
				NavigatorNode previous = node.previousSibling;
				NavigatorNode next = node.nextSibling;
				if (previous == null)
				{
					this.firstChild = next;
				}
				else
				{
					previous.nextSibling = next;
				}
				if (next == null)
				{
					this.lastChild = previous;
				}
				else
				{
					next.previousSibling = previous;
				}
				this.ChildCache = null;
			}
		}

		public NavigatorNode FindChild(string t)
		{
			NavigatorNode node = this.firstChild;
			while (node != null)
			{
				if (node.MatchesName(t))
				{
					return node;
				}
				node = node.nextSibling;
			}
			return null;
		}

		/// <summary>
		/// Zero-based; an index past the end returns null and a negative one returns the first
		/// child.
		/// </summary>
		public NavigatorNode GetChildAt(int n)
		{
			NavigatorNode node = this.firstChild;
			while (n-- > 0 && node != null)
			{
				node = node.nextSibling;
			}
			return node;
		}

		public string GetText()
		{
			return this.TextBuffer.ToString();
		}

		/// <summary>
		/// Shallow copy: the clone shares the parent, sibling and child links and the same lists.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		private NavigatorNode parent;

		private NavigatorNode previousSibling;

		private NavigatorNode nextSibling;

		private NavigatorNode firstChild;

		private NavigatorNode lastChild;

		internal NodeList NamespaceDecls;

		internal NodeList Attributes;

		internal NodeList ChildCache;

		internal int LineNumber;

		internal int SiblingIndex;

		internal int ColumnNumber;

		internal int Position;

		internal int Ordinal;

		private int childCount;

		/// <summary>
		/// True when the constructor built the identity, false when a caller's identity object was
		/// passed in and is shared.
		/// </summary>
		private bool ownsIdentity;

		private NodeIdentity identity;

		internal NodeList RemovedNodes = new NodeList();

		internal TextBuilder TextBuffer = new TextBuilder(16);

		internal object UserData = null;

		internal DocumentContext Owner = null;
	}
}
