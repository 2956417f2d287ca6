/*
 * Builds a JSON tree from separator-delimited paths that carry numeric index predicates, such as
 * "a/b[2]/c", each with a value, and renders that tree as text. AddTypedPath normalizes a path,
 * then walks or creates one SortedJsonNode per segment, starting from the root with the same name.
 * Indexed segments become arrays through AddIndexedPath, which pads gaps with null items. A value
 * that looks like JSON can be parsed and spread into the tree by AddJsonValue, which calls
 * AddTypedPath again for each leaf. The current field holds the walk position during a single call
 * and is reset afterwards.
 */
using System;
namespace QueryRewriting
{
	internal class XPathJsonBuilder
	{
		private const int TokenObject = 0;

		private const int TokenArray = 1;

		private const int TokenString = 2;

		private const int TokenNumber = 3;

		private const int TokenBoolean = 4;

		private const int TokenNull = 5;

		/// <summary>
		/// Top-level nodes; a new root is added only when no root has the first segment's name.
		/// </summary>
		private RowValues roots;
		
		private SortedJsonNode current;
		
		protected internal bool wrapsRows = false;
		
		protected internal bool IsFormatted = true;
		
		protected internal bool parseJsonValues = false;
		
		protected internal bool allowOverwrite = false;
		
		private TextBuilder outputBuilder = new TextBuilder();
		
		private char quoteChar = '\"';
		
		private string lastPath = "";
		
		private char separator = '/';
		
		private bool escapeSeparators = true;
		
		protected internal TextBuilder OutputBuffer = new TextBuilder(1024);
		
		protected internal ColumnList<int> IndexHistory = new ColumnList<int>();

		public XPathJsonBuilder()
		{
			roots = new RowValues();
		}

		public void SetFormatted(bool formatted)
		{
			IsFormatted = formatted;
		}

		public void SetWrapRows(bool wrap)
		{
			wrapsRows = wrap;
		}

		/// <summary>
		/// Adds a value without a value kind, so JSON-looking text may be parsed when
		/// parseJsonValues is set.
		/// </summary>
		public void AddPath(string path, string value)
		{
			AddTypedPath(path, value, JsonNodeBase<SortedJsonNode>.ValueNoneKind);
		}

		public void AddTypedPath(string path, string value, int valueKind)
		{
			try
			{
				string trimmed = null;
				if (!StringUtil2.IsNullOrEmpty(value))
				{
					// Number values drop commas, so "1,234" becomes "1234". For MaxValueKindLimit,
					// a comma before the dot is a thousands mark: "1,234.5" becomes "1234.5".
					// Otherwise dots are dropped and the comma becomes the decimal point:
					// "1.234,5" becomes "1234.5", and "12,5" becomes "12.5", because IndexOf(".")
					// is -1.
					if (valueKind == JsonNodeBase<SortedJsonNode>.ValueNumberKind && value.Contains(","))
					{
						value = value.Replace(",", "");
					}
					else if (valueKind == JsonNodeBase<SortedJsonNode>.MaxValueKindLimit && value.Contains(","))
					{
						if (value.IndexOf(",") < value.IndexOf("."))
						{
							value = value.Replace(",", "");
						}
						else
						{
							value = value.Replace(".", "");
							value = value.Replace(",", ".");
						}
					}
					trimmed = value.Trim();
				}
				bool isJson = !StringUtil2.IsNullOrEmpty(trimmed) && (trimmed[0] == '{' || trimmed[0] == '[');
				// Only untyped values that start with "{" or "[" are parsed. allowOverwrite first
				// clears the existing node, and a bare "[]" or "{}" falls through and is stored as
				// text.
				if (parseJsonValues && valueKind == JsonNodeBase<SortedJsonNode>.ValueNoneKind && isJson)
				{
					if (allowOverwrite)
					{
						RemovePath(path);
					}
					if (!trimmed.Equals("[]") && !trimmed.Equals("{}"))
					{
						JsonReader reader = new JsonReader();
						reader.SetOptions("StringProcessingOptions=1");
						reader.SetText(value);
						reader.Parse();
						this.AddJsonValue(reader, "$", path);
						return;
					}
				}
				path = PathNormalizer.Normalize(path);
				// Row wrappers become indexes: "a/Row[1]/b" becomes "a[1]/b", and "a/Row/b"
				// becomes "a[0]/b". The bracketed form must be replaced first, or "/Row[1]" would
				// turn into "[0][1]".
				if (wrapsRows)
				{
					path = StringUtil2.ReplaceAll(path, separator + "Row[", "[");
					path = StringUtil2.ReplaceAll(path, separator + "Row", "[0]");
				}
				string[] segments = StringUtil2.SplitPath(path, false, separator, true);
				for (int index = 0; index < segments.Length; index++)
				{
					string segment = segments[index];
					if (segment.Equals(""))
					{
						continue;
					}
					// A segment that still contains the separator gets it escaped with a
					// backslash.
					if (segment.IndexOf(separator) >= 0 && escapeSeparators && separator == '/')
					{
						segment = StringUtil2.ReplaceAll(segment, Convert.ToString(separator), "\\" + separator);
					}
					bool isLast = index == segments.Length - 1;
					string name = this.StripPredicate(segment);
					// {-1} marks a segment without a predicate; predicates are parsed only when
					// '[' comes after the first character.
					int[] indexes = new int[] { -1 };
					if (segment.IndexOf('[') > 0)
					{
						indexes = ParseIndexes(segment);
					}
					// An indexed segment is an array, a plain last segment is an unset leaf, and
					// any other segment is an object.
					int kind = JsonNodeBase<SortedJsonNode>.NodeObjectKind;
					if (indexes[0] >= 0)
					{
						kind = JsonNodeBase<SortedJsonNode>.NodeArrayKind;
					}
					else if (isLast)
					{
						kind = JsonNodeBase<SortedJsonNode>.NodeUnsetKind;
					}
					string text = "";
					if (isLast)
					{
						text = isJson ? trimmed : value;
					}
					if (current == null)
					{
						foreach (SortedJsonNode root in roots)
						{
							if (root.GetName().Equals(name))
							{
								current = root;
								break;
							}
						}
						if (current == null)
						{
							current = new SortedJsonNode(kind, name, "");
							roots.Add(current);
						}
						if (indexes[0] >= 0)
						{
							AddIndexedPath(indexes, isLast, kind, text, valueKind);
						}
						else if (isLast)
						{
							// A leaf value is set only on a root without children. At this root
							// level, allowOverwrite is not checked.
							if (current.GetChildren().Count() == 0)
							{
								current.SetNodeKind(kind);
								current.SetText(text);
								current.SetValueKind(valueKind);
							}
						}
						else
						{
							current.SetNodeKind(JsonNodeBase<SortedJsonNode>.NodeObjectKind);
						}
					}
					else
					{
						bool found = false;
						int foundIndex = -1;
						// Children are searched in order by name, and the first match is used.
						for (int child = 0; !found && child < current.GetChildren().Count(); child++)
						{
							if (current.GetChild(child).GetName().Equals(name))
							{
								found = true;
								foundIndex = child;
							}
						}
						if (!found)
						{
							if (kind == JsonNodeBase<SortedJsonNode>.NodeArrayKind)
							{
								SortedJsonNode node = new SortedJsonNode(JsonNodeBase<SortedJsonNode>.NodeArrayKind, name, "");
								current.AddChild(node);
								current = node;
								AddIndexedPath(indexes, isLast, kind, text, valueKind);
							}
							else
							{
								SortedJsonNode node = new SortedJsonNode(kind, name, isLast ? text : "", isLast ? valueKind : JsonNodeBase<SortedJsonNode>.ValueNoneKind);
								current.AddChild(node);
								current = node;
							}
						}
						else if (indexes[0] >= 0)
						{
							current = current.GetChild(foundIndex);
							AddIndexedPath(indexes, isLast, kind, text, valueKind);
						}
						else
						{
							current = current.GetChild(foundIndex);
							if (isLast)
							{
								// Existing children are kept unless allowOverwrite is set, in
								// which case they are cleared and replaced by the leaf value.
								if (current.GetChildren().Count() == 0)
								{
									current.SetNodeKind(kind);
									current.SetText(text);
									current.SetValueKind(valueKind);
								}
								else if (allowOverwrite)
								{
									current.ClearChildren();
									current.SetNodeKind(kind);
									current.SetText(text);
									current.SetValueKind(valueKind);
								}
							}
							else if (current.GetNodeKind() == JsonNodeBase<SortedJsonNode>.NodeUnsetKind)
							{
								current.SetNodeKind(JsonNodeBase<SortedJsonNode>.NodeObjectKind);
							}
						}
					}
				}
				current = null;
			}
			catch (LogException ex)
			{
				// A LogException is rethrown wrapped in an "Error adding XPath" record that
				// carries its details.
				throw ExceptionConverter.WrapWithRecord(ex, new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidData, 327684, "Error adding XPath: " + ex.GetDetails()));
			}
			finally
			{
				// Resetting current in finally as well means a failed call never leaves a stale
				// walk position for the next call.
				current = null;
			}
		}

		/// <summary>
		/// Clears each root's children before dropping the roots, and resets the walk position and
		/// the output buffer.
		/// </summary>
		public void Clear()
		{
			for (int index = 0; index < roots.Count(); index++)
			{
				SortedJsonNode node = (SortedJsonNode)roots.Get(index);
				node.ClearChildren();
			}
			roots.Clear();
			current = null;
			lastPath = null;
			outputBuilder.SetLength(0);
		}

		/// <summary>
		/// Normalizes the path the same way AddTypedPath does, but only walks existing nodes. It
		/// returns silently when a name or an index is missing, and clears the children of the node
		/// reached by the last segment.
		/// </summary>
		private void RemovePath(string path)
		{
			path = PathNormalizer.Normalize(path);
			if (wrapsRows)
			{
				path = StringUtil2.ReplaceAll(path, separator + "Row[", "[");
				path = StringUtil2.ReplaceAll(path, separator + "Row", "[0]");
			}
			string[] segments = StringUtil2.SplitPath(path, false, separator, true);
			SortedJsonNode node = null;
			for (int index = 0; index < segments.Length; index++)
			{
				string segment = segments[index];
				if (segment.Equals(""))
				{
					continue;
				}
				if (segment.IndexOf(separator) >= 0 && escapeSeparators && separator == '/')
				{
					segment = StringUtil2.ReplaceAll(segment, Convert.ToString(separator), "\\" + separator);
				}
				bool isLast = index == segments.Length - 1;
				string name = this.StripPredicate(segment);
				int[] indexes = new int[] { -1 };
				if (segment.IndexOf('[') > 0)
				{
					indexes = ParseIndexes(segment);
				}
				if (node == null)
				{
					foreach (SortedJsonNode root in roots)
					{
						if (root.GetName().Equals(name))
						{
							node = root;
							break;
						}
					}
					if (node == null)
					{
						return;
					}
				}
				else
				{
					bool found = false;
					int foundIndex = -1;
					for (int child = 0; !found && child < node.GetChildren().Count(); child++)
					{
						if (node.GetChild(child).GetName().Equals(name))
						{
							found = true;
							foundIndex = child;
						}
					}
					if (!found)
					{
						return;
					}
					node = node.GetChild(foundIndex);
				}
				if (indexes[0] >= 0)
				{
					for (int position = 0; position < indexes.Length; position++)
					{
						if (indexes[position] >= node.GetChildren().Count())
						{
							return;
						}
						node = node.GetChild(indexes[position]);
					}
				}
				if (isLast)
				{
					node.ClearChildren();
				}
			}
		}

		/// <summary>
		/// Walks the parsed value by selector and builds one path per leaf. Array item i uses
		/// selector ".[i]" and path "p[i]"; object member x uses selector ".x" and path "p/x", with
		/// the separator escaped in the name. The selector is reset to jsonPath after each child,
		/// because recursion moves the reader.
		/// </summary>
		private void AddJsonValue(JsonReader reader, string jsonPath, string path)
		{
			string selector = jsonPath;
			reader.Select(selector);
			int count = reader.GetChildCount();
			// An empty container is stored as the literal "[]" or "{}" text.
			if (count == 0)
			{
				if (reader.GetTokenType() == TokenArray)
				{
					this.AddPath(path, "[]");
				}
				else if (reader.GetTokenType() == TokenObject)
				{
					this.AddPath(path, "{}");
				}
				return;
			}
			for (int index = 0; index < count; index++)
			{
				int parentType = reader.GetTokenType();
				if (parentType == TokenArray)
				{
					selector = selector + ".[" + index + "]";
					reader.Select(selector);
					int type = reader.GetTokenType();
					if (type == TokenArray || type == TokenObject)
					{
						this.AddJsonValue(reader, selector, path + "[" + index + "]");
					}
					else
					{
						AddTypedPath(path + "[" + index + "]", reader.GetValue(), ToValueKind(reader.GetTokenType()));
					}
				}
				else if (parentType == TokenObject)
				{
					reader.Select(selector + ".[" + index + "]");
					selector = selector + "." + reader.GetName();
					string name = PathBuilder.EscapeChar(reader.GetName(), separator, true);
					int type = reader.GetTokenType();
					if (type == TokenArray || type == TokenObject)
					{
						this.AddJsonValue(reader, selector, path + separator + name);
					}
					else
					{
						AddTypedPath(path + separator + name, reader.GetValue(), ToValueKind(reader.GetTokenType()));
					}
				}
				selector = jsonPath;
				reader.Select(selector);
			}
		}

		/// <summary>
		/// Maps reader token types to value kinds; objects, arrays and unknown tokens map to no
		/// kind.
		/// </summary>
		private int ToValueKind(int tokenType)
		{
			switch (tokenType)
			{
				case TokenNumber:
					return JsonNodeBase<SortedJsonNode>.ValueNumberKind;
				case TokenBoolean:
					return JsonNodeBase<SortedJsonNode>.ValueBooleanKind;
				case TokenNull:
					return JsonNodeBase<SortedJsonNode>.ValueNullKind;
				case TokenString:
					return JsonNodeBase<SortedJsonNode>.ValueStringKind;
				default:
					return JsonNodeBase<SortedJsonNode>.ValueNoneKind;
			}
		}

		/// <summary>
		/// Appends unnamed null-valued nodes until the child count reaches count. For example, one
		/// child and count 3 adds two nodes, so index 3 is then the next append position.
		/// </summary>
		private void PadChildren(SortedJsonNode node, int count, int kind)
		{
			for (int index = node.GetChildren().Count(); index < count; index++)
			{
				SortedJsonNode child = new SortedJsonNode(kind, "", (string)null, JsonNodeBase<SortedJsonNode>.ValueNullKind);
				node.AddChild(child);
			}
		}

		/// <summary>
		/// A current node that is not yet an array is converted first: its leaf value, or its
		/// existing children wrapped in an object, becomes element 0. Each index level then pads up
		/// to the index, and either appends a new node or descends into the existing child.
		/// </summary>
		private void AddIndexedPath(int[] indexes, bool isLast, int kind, string text, int valueKind)
		{
			SortedJsonNode node = null;
			if (current.GetNodeKind() != JsonNodeBase<SortedJsonNode>.NodeArrayKind)
			{
				if (current.GetNodeKind() == JsonNodeBase<SortedJsonNode>.NodeUnsetKind)
				{
					node = new SortedJsonNode(JsonNodeBase<SortedJsonNode>.NodeUnsetKind, "", current.GetText(), current.GetValueKind());
				}
				else
				{
					node = new SortedJsonNode(JsonNodeBase<SortedJsonNode>.NodeObjectKind, "", "", JsonNodeBase<SortedJsonNode>.ValueNoneKind, current.GetChildren(), false);
				}
				current.SetNodeKind(JsonNodeBase<SortedJsonNode>.NodeArrayKind);
				current.ClearChildren();
				current.AddChild(node);
				node = null;
			}
			for (int level = 0; level < indexes.Length; level++)
			{
				node = null;
				bool deepest = level == indexes.Length - 1;
				if (isLast)
				{
					PadChildren(current, indexes[level], deepest ? JsonNodeBase<SortedJsonNode>.NodeUnsetKind : kind);
				}
				else
				{
					PadChildren(current, indexes[level], deepest ? JsonNodeBase<SortedJsonNode>.NodeObjectKind : kind);
				}
				// When the index equals the child count, a node is appended. For example, "a[2]"
				// on an empty array pads null items 0 and 1, then appends item 2.
				if (indexes[level] == current.GetChildren().Count())
				{
					if (deepest)
					{
						if (isLast)
						{
							// A leaf is appended only for non-null text or a null value kind;
							// otherwise current stays on the array.
							if (text != null || valueKind == JsonNodeBase<SortedJsonNode>.ValueNullKind)
							{
								node = new SortedJsonNode(JsonNodeBase<SortedJsonNode>.NodeUnsetKind, "", text, valueKind);
							}
						}
						else
						{
							node = new SortedJsonNode(JsonNodeBase<SortedJsonNode>.NodeObjectKind, "", "");
						}
					}
					else
					{
						node = new SortedJsonNode(kind, "", "");
					}
					if (node != null)
					{
						current.AddChild(node);
						current = node;
					}
				}
				else
				{
					current = current.GetChild(indexes[level]);
					if (deepest)
					{
						if (isLast)
						{
							// An existing item that has children keeps them, and its value is not
							// replaced.
							if (current.GetChildren().Count() == 0)
							{
								current.SetNodeKind(JsonNodeBase<SortedJsonNode>.NodeUnsetKind);
								current.SetText(text);
								current.SetValueKind(valueKind);
							}
						}
						else
						{
							current.SetNodeKind(JsonNodeBase<SortedJsonNode>.NodeObjectKind);
						}
					}
					else
					{
						// In a multi-index segment such as "a[1][0]", every level except the
						// deepest is an array.
						current.SetNodeKind(JsonNodeBase<SortedJsonNode>.NodeArrayKind);
					}
				}
			}
		}

		/// <summary>
		/// Each piece that ends at ']' yields the integer after its '['. A segment without ']'
		/// gives {-1}, and a non-integer predicate throws an InvalidData "Illegal XPath" error.
		/// </summary>
		private int[] ParseIndexes(string segment)
		{
			if (segment.IndexOf(']') <= 0)
			{
				return new int[] { -1 };
			}
			string[] parts = StringUtil2.Split(segment, true, ']');
			int[] indexes = new int[parts.Length];
			for (int index = 0; index < parts.Length; index++)
			{
				try
				{
					int start = parts[index].IndexOf('[');
					indexes[index] = StringUtil2.ParseInt(parts[index].Substring(start + 1));
				}
				catch (Exception)
				{
					throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidData, 327684, "Illegal XPath, predicate only supports indicies. XPath=" + segment));
				}
			}
			return indexes;
		}

		/// <summary>
		/// Returns the segment's name before its first '[', or the whole segment when there is no
		/// '['.
		/// </summary>
		private string StripPredicate(string segment)
		{
			int start = segment.IndexOf('[');
			if (start < 0)
			{
				return segment;
			}
			return StringHelper.Substring(segment, 0, start);
		}

		/// <summary>
		/// The buffer is reset on each call. A non-default quote character is applied to every
		/// descendant, while the default one is set only on the roots. Output that is only "[]" or
		/// "{}" becomes "".
		/// </summary>
		public override string ToString()
		{
			outputBuilder.SetLength(0);
			if (quoteChar != '\"')
			{
				for (int index = 0; index < roots.Count(); index++)
				{
					SortedJsonNode node = (SortedJsonNode)roots.Get(index);
					ApplyQuoteChar(node);
					node.WriteNode("", outputBuilder, IsFormatted);
				}
			}
			else
			{
				for (int index = 0; index < roots.Count(); index++)
				{
					SortedJsonNode node = (SortedJsonNode)roots.Get(index);
					node.SetQuoteChar(quoteChar);
					node.WriteNode("", outputBuilder, IsFormatted);
				}
			}
			string text = outputBuilder.ToString();
			if ("[]".Equals(text) || "{}".Equals(text))
			{
				return "";
			}
			return text;
		}

		private void ApplyQuoteChar(SortedJsonNode node)
		{
			node.SetQuoteChar(quoteChar);
			foreach (SortedJsonNode child in node.GetChildren())
			{
				ApplyQuoteChar(child);
			}
		}
	}
}
