/*
 * Builds a JSON element tree whose object members can be kept in ordinal name order as well as in
 * insertion order. AddChild appends to the base child list and, for indexed objects, records the
 * new child's position under its name in childIndex. WriteNode walks the tree recursively and
 * emits JSON text. Indexed objects are written by name order through childIndex, and everything
 * else is written in insertion order. CopyNode makes a deep copy and routes each child through
 * AddChild, so the copy's name index is rebuilt.
 */
using System;

namespace QueryRewriting
{
	// Describes a structured or simple type JSON element. See class JsonNodeBase for definitions.
	internal class SortedJsonNode : JsonNodeBase<SortedJsonNode>
	{
		public SortedJsonNode() : this(JsonNodeBase<SortedJsonNode>.NodeUnsetKind, null, null, JsonNodeBase<SortedJsonNode>.ValueNoneKind)
		{
		}
		public SortedJsonNode(int nodeKind) : this(nodeKind, null, null, JsonNodeBase<SortedJsonNode>.ValueNoneKind)
		{
		}
		public SortedJsonNode(int nodeKind, string name) : this(nodeKind, name, null, JsonNodeBase<SortedJsonNode>.ValueNoneKind)
		{
		}
		public SortedJsonNode(int nodeKind, string name, string text) : this(nodeKind, name, text, JsonNodeBase<SortedJsonNode>.ValueNoneKind)
		{
		}
		/// <summary>
		/// Passes no source list and indexed false, so nodes made with the shorter constructors
		/// never index their children.
		/// </summary>
		public SortedJsonNode(int nodeKind, string name, string text, int valueKind) : this(nodeKind, name, text, valueKind, null, false)
		{
		}
		// Indicates if the children of an object are indexed by name.
		private bool indexed = false;
		// I am the child name/index map.
		private ComparerSortedMap<string, ResultList<int>> childIndex = new ComparerSortedMap<string, ResultList<int>>(new SortedJsonNode.OrdinalKeyComparer());
		public SortedJsonNode(int nodeKind, string name, string text, int valueKind, ColumnList<SortedJsonNode> source, bool indexed) : base(nodeKind, name, text, valueKind, source)
		{
			// The flag only affects children added later through AddChild.
			this.indexed = indexed;
		}
		// Append a child element.
		public override void AddChild(SortedJsonNode child)
		{
			base.AddChild(child);
			// Only object nodes with indexing on record positions; arrays and unindexed objects
			// just append.
			bool m = base.GetNodeKind() == JsonNodeBase<SortedJsonNode>.NodeObjectKind && this.indexed;
			if (m)
			{
				string childName = child.GetName();
				m = childName == null;
				if (m)
				{
					throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(327685, "Invalid JSON parsing state. Attempting to index NULL for object name/value pair\'s name."));
				}
				// This is the position of the child just added, taken after the base append; for
				// example, a third child gets 2.
				int position = base.GetChildren().U() - 1;
				m = !this.childIndex.ContainsKey(childName);
				if (m)
				{
					// A repeated name extends its list instead of replacing it; children "a", "b",
					// "a" give a:[0,2] and b:[1], so both "a" members are written.
					ResultList<int> positions = new ResultList<int>();
					positions.Add(position);
					this.childIndex.Replace22(childName, positions);
				}
				else
				{
					ResultList<int> positions = this.childIndex.GetValue22(childName);
					positions.Add(position);
				}
			}
		}
		// Method to make a copy of the element and its children.
		//
		// @param source The JSON element to copy.
		public override SortedJsonNode CopyNode(SortedJsonNode source)
		{
			// The copy keeps the source's indexed flag, so AddChild rebuilds the name index for
			// it.
			SortedJsonNode copy = new SortedJsonNode(source.GetNodeKind(), source.GetName(), source.GetText(), source.GetValueKind(), null, source.indexed);
			for (int h = 0; h < source.GetChildren().U(); h++)
			{
				copy.AddChild(CopyNode(source.GetChild(h)));
			}
			return copy;
		}
		// Method to write the element and its children.
		// 
		// @param indent The indentation to write before the element.
		// @param output The text appender to write to.
		// @param prettyPrint Indicates if the output should be indented or not.
		public void WriteNode(string indent, TextBuilder output, bool prettyPrint)
		{
			string l = prettyPrint ? "\r\n" : "";
			// A line break is written before a node only when the output already has content, so
			// the first node starts on the first line.
			bool m = output.D() > 0;
			if (m)
			{
				output.Md(l);
			}
			// A node with unset kind and an empty name, such as a scalar array item, is written as
			// a bare value.
			m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeUnsetKind || !StringUtil2.CZ(this.GetName());
			if (!m)
			{
				output.Md(indent);
				this.WriteValue(output);
			}
			else
			{
				m = output.D() > 0;
				if (m)
				{
					// A quoted key is written unless this is an object or array that has an empty
					// name or sits inside an array. The EmptyMarker name writes the key "". A node
					// written into empty output gets no key.
					m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeObjectKind && base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeArrayKind || this.GetName().Length != 0 && (this.GetParent() == null || this.GetParent().GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeArrayKind);
					if (!m)
					{
						output.Md(indent);
					}
					else
					{
						output.Md(indent).Md(quoteChar);
						m = EmptyMarker.Equals(this.GetName());
						if (!m)
						{
							output.Md(this.GetName());
						}
						output.Md(quoteChar).Md(":");
						if (prettyPrint)
						{
							output.Md(" ");
						}
					}
				}
				m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeArrayKind;
				if (!m)
				{
					output.Md("[");
				}
				else
				{
					m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeObjectKind;
					if (!m)
					{
						output.Md("{");
					}
				}
				m = base.GetChildren().U() > 0;
				if (!m)
				{
					// The value is written when the kind is unset or the text is non-null.
					m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeUnsetKind && this.GetText() == null;
					if (!m)
					{
						this.WriteValue(output);
					}
					m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeArrayKind || !StringUtil2.CZ(this.GetText());
					if (!m)
					{
						output.Md("]");
					}
					else
					{
						// The closing brace is skipped when the object's text is non-empty and
						// already ends with "}".
						m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeObjectKind || !StringUtil2.CZ(this.GetText()) && this.GetText().EndsWith("}");
						if (!m)
						{
							output.Md("}");
						}
					}
				}
				else
				{
					// Children indent two spaces deeper when pretty-printing, and compact output
					// uses no indentation.
					string childIndent = prettyPrint ? indent + "  " : "";
					m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeObjectKind || !this.indexed;
					if (!m)
					{
						// q counts the children written in name order; the step after the loop
						// runs only when at least one was written.
						int q = 0;
						foreach (string key in this.childIndex.Keys)
						{
							using (RowEnumerator<int> positions = this.childIndex.GetValue22(key).c())
							{
								while (positions.MoveNext())
								{
									int r = positions.Current;
									this.GetChild(r).WriteNode(childIndent, output, prettyPrint);
									output.Md(",");
									q++;
								}
							}
						}
						m = q > 0;
						if (m)
						{
							output.k(output.D() - 1);
						}
					}
					else
					{
						// Insertion order is used, with a comma before each child after the first.
						for (int u = 0; u < base.GetChildren().U(); u++)
						{
							if (u > 0)
							{
								output.Md(",");
							}
							this.GetChild(u).WriteNode(childIndent, output, prettyPrint);
						}
					}
					// When pretty-printing, the closing bracket goes on its own line at this
					// node's indent.
					m = base.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeArrayKind;
					if (!m)
					{
						output.Md(l).Md(indent).Md("]");
					}
					else
					{
						output.Md(l).Md(indent).Md("}");
					}
				}
			}
		}
		// The object name/value named member when using a multi-object 
		// anonymous column. 
		public static string EmptyMarker = "~empty~";
		//
		// Ordinal string comparer used for sorting.
		//
		private sealed class OrdinalKeyComparer : System.Collections.Generic.IComparer<string>
		{
			public int Compare(string x, string y)
			{
				// Compares UTF-16 code units without culture rules, so "Zeta" sorts before "alpha"
				// because 'Z' (90) is less than 'a' (97).
				int h = string.CompareOrdinal(x, y);
				return h;
			}
		}
	}
}
