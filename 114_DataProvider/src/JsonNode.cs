/*
 * Tree node for parsed JSON: each node holds a name, text content, buffer offsets, a parent link
 * and a doubly linked list of children. SelectPath resolves slash-style steps from a PathTokenizer
 * and SelectExpression resolves steps from a PathStep; each resolves one step against its children
 * and recurses into the match while steps remain. A bracket suffix picks the Nth matching child or
 * counts back from last(). AppendChild links a child at the tail and increments childCount.
 */
using System;

namespace DataProvider
{
	internal sealed class JsonNode : NodeBase
	{
		internal TextBuilder Content = new TextBuilder();
		private int childCount = 0;
		private string name = "";
		/// <summary>
		/// Set during selection to the index given in brackets or to the computed last() target;
		/// otherwise it stays 0.
		/// </summary>
		private int position = 0;
		private int kind = 0;
		private JsonNode parent;
		private JsonNode previous;
		private JsonNode next;
		private JsonNode firstChild;
		private JsonNode lastChild;
		/// <summary>
		/// StartOffset and ValueOffset both start at the construction offset; ContentEnd is set
		/// when the parser closes the value.
		/// </summary>
		internal int StartOffset;
		internal int ContentEnd;
		internal int ValueOffset;
		public JsonNode()
		{
		}

		public JsonNode(JsonNode parent, int offset) : this(parent, "", offset)
		{
		}

		public JsonNode(JsonNode parent, string name, int offset)
		{
			this.name = name;
			this.parent = parent;
			StartOffset = offset;
			ValueOffset = offset;
		}

		public void SetKind(int kind)
		{
			this.kind = kind;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string name)
		{
			this.name = name;
		}

		public JsonNode GetParent()
		{
			return parent;
		}

		public int GetChildCount()
		{
			return childCount;
		}

		/// <summary>
		/// Each copy gets the child's name, StartOffset and content text, but no parent, kind,
		/// siblings or children of its own.
		/// </summary>
		public NodeList CloneChildren()
		{
			NodeList children = new NodeList(childCount);
			for (JsonNode child = firstChild; child != null; child = child.next)
			{
				JsonNode copy = new JsonNode(null, child.name, child.StartOffset);
				copy.SetContent(child.GetContent());
				children.Add(copy);
			}
			return children;
		}

		/// <summary>
		/// With atRoot set, this node itself must match the first step; zeroBased adds one to a
		/// numeric bracket so [0] means the first match.
		/// </summary>
		public JsonNode SelectPath(PathTokenizer path, bool atRoot, bool zeroBased)
		{
			JsonNode node = null;
			// "." stays on this node, ".." moves to the parent, and anything else is a name
			// pattern with an optional bracket.
			string step = path.j();
			if (step.Equals("."))
			{
				node = this;
			}
			else if (step.Equals(".."))
			{
				node = parent;
			}
			else
			{
				string bracket = "";
				int open = step.IndexOf('[');
				if (open > -1)
				{
					int close = step.IndexOf(']', open);
					// The text inside the brackets becomes the index or last() expression; the
					// text before it becomes the name pattern.
					bracket = ColumnDefinitionBuilder.W(step, open + 1, close).Trim();
					step = ColumnDefinitionBuilder.W(step, 0, open).Trim();
				}
				if (bracket.Length > 0 && firstChild != null)
				{
					if (IsNumber(bracket))
					{
						int count = ParseNumber(bracket);
						if (zeroBased)
						{
							count++;
						}
						// The range check uses the total child count, not the number of matching
						// children; e.g. with three children, a one-based [4] returns null.
						if (count < 1 || count > childCount)
						{
							return null;
						}
						if (!atRoot)
						{
							// Counts down on each matching child, so with count 2 the loop stops
							// at the second child whose name matches; if too few match, node ends
							// as null.
							for (node = firstChild; node != null; node = node.next)
							{
								if (node.MatchesName(step))
								{
									count--;
								}
								if (count == 0)
								{
									break;
								}
							}
							if (node != null)
							{
								node.position = ParseNumber(bracket);
							}
						}
						else if (count != 1)
						{
							return null;
						}
					}
					else if (bracket.StartsWith("last()"))
					{
						int back = 0;
						int minus = bracket.IndexOf('-');
						if (minus > -1)
						{
							string offset = ColumnDefinitionBuilder.E(bracket, minus + 1).Trim();
							if (!IsNumber(offset))
							{
								// Text after the minus that is not all digits makes the step fail.
								return null;
							}
							back = ParseNumber(offset);
						}
						node = lastChild;
						int target = node.parent.childCount - back;
						for (; node != null; node = node.previous)
						{
							if (node.MatchesName(step))
							{
								if (back == 0)
								{
									break;
								}
								back--;
							}
						}
						if (node != null)
						{
							node.position = target;
						}
					}
					else
					{
						// Any other bracket text makes the step fail.
						return null;
					}
				}
				else if (!atRoot)
				{
					// With no bracket, the first child whose name matches is taken.
					for (node = firstChild; node != null; node = node.next)
					{
						if (node.MatchesName(step))
						{
							break;
						}
					}
				}
			}
			// At the root, a match on this node's own name replaces whatever was found above.
			if (atRoot && MatchesName(step))
			{
				node = this;
			}
			// Recursion continues from the match with atRoot false until no steps remain or a step
			// finds nothing.
			if (path.N() && node != null)
			{
				return node.SelectPath(path, false, zeroBased);
			}
			return node;
		}

		/// <summary>
		/// Resolves steps like SelectPath, except that "@" or "$" stays on this node, ".." is
		/// rejected, and numeric brackets are always zero-based.
		/// </summary>
		public JsonNode SelectExpression(PathStep expression)
		{
			JsonNode node = null;
			string step = expression.Y();
			if (step.Equals("@") || step.Equals("$"))
			{
				node = this;
			}
			else
			{
				if (step.Equals(".."))
				{
					return null;
				}
				string bracket = "";
				int open = step.IndexOf("[");
				if (open > -1)
				{
					int close = step.IndexOf("]", open);
					bracket = ColumnDefinitionBuilder.W(step, open + 1, close).Trim();
					step = ColumnDefinitionBuilder.W(step, 0, open).Trim();
				}
				if (bracket.Length > 0 && firstChild != null)
				{
					if (IsNumber(bracket))
					{
						int count = ParseNumber(bracket);
						// E.g. [1] with three children: count drops from 1 to 0 at the first match
						// and below 0 at the second, which is returned.
						if (count < 0 || count >= childCount)
						{
							return null;
						}
						for (node = firstChild; node != null; node = node.next)
						{
							if (node.MatchesName(step))
							{
								count--;
							}
							if (count < 0)
							{
								break;
							}
						}
						if (node != null)
						{
							node.position = ParseNumber(bracket);
						}
					}
					else if (bracket.StartsWith("last()"))
					{
						int back = 0;
						int minus = bracket.IndexOf("-");
						if (minus > -1)
						{
							string offset = ColumnDefinitionBuilder.E(bracket, minus + 1).Trim();
							if (!IsNumber(offset))
							{
								return null;
							}
							back = ParseNumber(offset);
						}
						node = lastChild;
						int target = node.parent.childCount - back;
						for (; node != null; node = node.previous)
						{
							if (node.MatchesName(step))
							{
								if (back == 0)
								{
									break;
								}
								back--;
							}
						}
						if (node != null)
						{
							node.position = target;
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					for (node = firstChild; node != null; node = node.next)
					{
						if (node.MatchesName(step))
						{
							break;
						}
					}
				}
			}
			if (expression.X() && node != null)
			{
				return node.SelectExpression(expression);
			}
			return node;
		}

		/// <summary>
		/// An empty pattern or "*" matches any name; any other pattern goes to
		/// ColumnDefinitionBuilder.W.
		/// </summary>
		public bool MatchesName(string pattern)
		{
			if (pattern.Length == 0 || pattern.Equals("*"))
			{
				return true;
			}
			return ColumnDefinitionBuilder.W(name, pattern);
		}

		/// <summary>
		/// Accepts digits only, with no sign or separator, so "-1" or "1.0" is not a number and the
		/// step fails.
		/// </summary>
		private static bool IsNumber(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (!char.IsDigit(text[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the value left to right in base 10; e.g. "12" gives 1 * 10 + 2 = 12.
		/// </summary>
		private static int ParseNumber(string text)
		{
			int result = 0;
			for (int i = 0; i < text.Length; i++)
			{
				result = result * 10 + (text[i] - '0');
			}
			return result;
		}

		/// <summary>
		/// The parent is set first, then the child is linked after the current last child.
		/// </summary>
		public void AppendChild(JsonNode child)
		{
			child.parent = this;
			InsertAfter(lastChild, child);
		}

		/// <summary>
		/// childCount is incremented first; with no anchor or an empty list the node goes to
		/// InsertFirst, otherwise it is spliced in after the anchor.
		/// </summary>
		private void InsertAfter(JsonNode after, JsonNode node)
		{
			childCount++;
			if (firstChild != null && lastChild != null && after != null)
			{
				JsonNode following = after.next;
				after.next = node;
				node.previous = after;
				node.next = following;
				// lastChild changes only when the node is inserted at the tail.
				if (following == null)
				{
					lastChild = node;
				}
			}
			else
			{
				InsertFirst(node);
			}
		}

		/// <summary>
		/// In an empty list the node becomes both first and last; otherwise it becomes the new
		/// head.
		/// </summary>
		private void InsertFirst(JsonNode node)
		{
			if (firstChild == null)
			{
				firstChild = lastChild = node;
				node.next = null;
				node.previous = null;
			}
			else
			{
				node.next = firstChild;
				firstChild.previous = node;
				firstChild = node;
			}
		}

		public string GetContent()
		{
			return Content.ToString();
		}

		public void SetContent(string content)
		{
			Content.K(0);
			Content.tx(content);
		}

		/// <summary>
		/// MemberwiseClone is a shallow copy, so the clone shares the Content builder and the
		/// parent, sibling and child links with the original.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
