/*
 * Turns a stream of XML parse events into named values on SchemaRow nodes. StartElement pushes the
 * element onto three parallel paths: CurrentPath, which carries sibling indexes when WriteIndexes
 * is set; OutputPath, which never does; and RepeatPath, which is rebased at a wildcard repeat.
 * Each path keeps a list of saved positions so EndElement can unwind it. Both methods look these
 * paths up in PathValues, ElementValues and AttributeValues to find the column a value belongs to,
 * then write it through SetValue, list it in TextLists, or join it into a buffer that is written
 * when a repeat or the PrefixPath element ends. Subtrees named in structuredPaths are rebuilt by
 * an XPathBuilder or JsonBuilder and stored as one value when their root closes. Events must come
 * as balanced start/end pairs, and a recorded LastError makes later events return at once.
 */
using System;

namespace App.Buffering
{
	internal class MirorelXmlWriter : XmlWriterBase, IXmlWriter
	{
		/// <summary>
		/// Once set, WriteEncodedText, StartElement, EndElement and WriteAttributeValue return
		/// without doing anything.
		/// </summary>
		protected internal Exception LastError;
		/// <summary>
		/// Maps indexed paths and path@attribute keys to column names; outside a repeat a match
		/// only lists the value in TextLists, inside one the value is written to a node.
		/// </summary>
		protected internal ScopeMap PathValues;
		protected internal ScopeMap ElementValues;
		protected internal MessageMap<string, ItemList<string>> TextLists;
		protected internal MessageMap<string, string> BaseNames;
		protected internal MessageMap<string, string> Aliases;
		/// <summary>
		/// Nodes filled while PendingWrite was set wait in PendingNodes until the next repeat
		/// closes, when each is passed with CurrentNode to ValueHelper.V and moved here.
		/// </summary>
		protected internal ItemCollection<SchemaRow> CompletedNodes;
		protected internal ItemCollection<SchemaRow> PendingNodes;
		/// <summary>
		/// One ScopeMap per depth counting how often each child name has appeared under the open
		/// parent; EnterElement reads and updates the map at Depth - 1.
		/// </summary>
		protected internal ItemCollection<ScopeMap> ScopeStack;
		protected internal int Depth;
		protected internal SchemaRow CurrentNode;
		protected internal SchemaRow RootNode;
		protected internal TextBuilder CurrentPath;
		protected internal TextBuilder OutputPath;
		protected internal TextBuilder RepeatPath;
		protected internal ItemList<int> PathIndexes;
		protected internal ItemList<int> OutputIndexes;
		protected internal ItemList<int> RepeatIndexes;
		/// <summary>
		/// OutputPath of the element that opened the current repeat; EndElement closes the repeat
		/// when it meets this path again.
		/// </summary>
		protected internal string LastPath;
		/// <summary>
		/// The element at this path turns on PendingWrite, so values go to RootNode and
		/// AttributeValues matches go to TextBuffers until it closes.
		/// </summary>
		protected internal string PrefixPath;
		protected internal string RepeatBase;
		protected internal string NamespacePrefix;
		protected internal int PathCount;
		protected internal int ElementIndex;
		protected internal bool InRepeat;
		protected internal bool PendingWrite;
		public bool UseRelativePath;
		protected internal TextBuilder ValueBuffer;
		protected internal bool HasNamespace;
		protected internal string DefaultNamespace;
		protected internal bool WriteIndexes;
		/// <summary>
		/// AttributeValues matches are joined with separator into TextBuffers while PendingWrite is
		/// set, ArrayBuffers inside a repeat, and PlainBuffers otherwise; EndElement writes out the
		/// first two.
		/// </summary>
		internal ScopeMap AttributeValues;
		internal MessageMap<string, TextBuilder> PlainBuffers;
		internal MessageMap<string, TextBuilder> ArrayBuffers;
		internal MessageMap<string, TextBuilder> TextBuffers;
		private string separator;
		/// <summary>
		/// Replaces '/' and '[' in names built by BuildAutoName.
		/// </summary>
		private char nameSeparator;
		private string structuredFormat;
		/// <summary>
		/// Maps the output or repeat path of a subtree to capture whole to the column that receives
		/// its serialized form.
		/// </summary>
		private ScopeMap structuredPaths;
		private bool inStructured;
		private TextBuilder structuredPath;
		protected internal ItemList<int> RowIndexes;
		private XPathBuilder xpathWriter;
		private JsonBuilder jsonWriter;
		protected internal NodeAccessor NodeCursor;
		internal PathSegments Segments;
		/// <summary>
		/// Runs after the name is already on CurrentPath; counts the element among same-named
		/// siblings at its depth and, from the second such sibling on, adds [n] to CurrentPath when
		/// WriteIndexes is set and to structuredPath while capturing.
		/// </summary>
		private void EnterElement(string name)
		{
			this.Depth++;
			bool f = !this.HasNamespace;
			if (!f)
			{
				name = this.NamespacePrefix + ":" + name;
			}
			// A new map is added when ScopeStack.b() is below the new depth; otherwise maps from
			// position Depth onward are cleared, so counts from an earlier sibling's children do
			// not carry into this element's children.
			f = this.ScopeStack.b() >= this.Depth;
			if (!f)
			{
				this.ScopeStack.Add(new ScopeMap());
			}
			else
			{
				f = this.Depth >= this.ScopeStack.b();
				if (!f)
				{
					int index = this.Depth;
					while (index < this.ScopeStack.b())
					{
						this.ScopeStack.T(index).Clear();
						index++;
					}
				}
			}
			// The element that opened the repeat and the PrefixPath element get ElementIndex 0 and
			// no suffix, so their paths still match the configured keys.
			f = !this.CurrentPath.ToString().Equals(this.LastPath) && !this.CurrentPath.ToString().Equals(this.PrefixPath);
			if (!f)
			{
				this.ElementIndex = 0;
			}
			else
			{
				int count = 0;
				// Counts start at 0: the first item under a parent stores 0 and gets no suffix,
				// the second stores 1 and gets [1], the third gets [2].
				f = !this.ScopeStack.T(this.Depth - 1).ContainsKey(name);
				if (!f)
				{
					count = (int)this.ScopeStack.T(this.Depth - 1).W(name);
					count++;
					this.ScopeStack.T(this.Depth - 1).e(name, count);
				}
				else
				{
					this.ScopeStack.T(this.Depth - 1).e(name, count);
				}
				this.ElementIndex = count;
				f = this.ElementIndex < 1;
				if (!f)
				{
					f = !this.WriteIndexes;
					if (!f)
					{
						this.CurrentPath.ui("[").ui(this.ElementIndex).ui("]");
					}
					f = !this.inStructured;
					if (!f)
					{
						this.structuredPath.ui("[").ui(this.ElementIndex).ui("]");
					}
				}
			}
		}
		/// <summary>
		/// Picks the source text by state: under PendingWrite, OutputPath from just past LastPath;
		/// inside a repeat, CurrentPath from just past LastPath, or from LastPath.Length when
		/// LastPath is "/"; otherwise the argument unchanged. '/' and '[' then become nameSeparator
		/// and '.' and ']' are dropped, so item[2]/unit.price yields item, separator, 2, separator,
		/// unitprice.
		/// </summary>
		private string BuildAutoName(string name)
		{
			bool z = !this.PendingWrite;
			if (!z)
			{
				z = this.PrefixPath.Length > this.OutputPath.U();
				if (!z)
				{
					name = StringComparer.k(this.OutputPath, this.LastPath.Length + 1);
				}
			}
			else
			{
				z = !this.InRepeat;
				if (!z)
				{
					int length = this.LastPath.Length;
					z = length == 1 && this.LastPath.Equals("/");
					if (!z)
					{
						z = length >= this.CurrentPath.U();
						if (!z)
						{
							name = StringComparer.k(this.CurrentPath, length + 1);
						}
					}
					else
					{
						name = StringComparer.k(this.CurrentPath, length);
					}
				}
			}
			char[] chars = new char[name.Length];
			int count = 0;
			int index;
			for (index = 0; index < name.Length; index++)
			{
				char current;
				current = name[index];
				z = current != '/' && !(current == '[');
				if (!z)
				{
					chars[count] = this.nameSeparator;
					count++;
				}
				else
				{
					z = current == '.' || current == ']';
					if (!z)
					{
						chars[count] = current;
						count++;
					}
				}
			}
			string result = new string(chars, 0, count);
			return result;
		}
		/// <summary>
		/// Adds DefaultNamespace and a colon unless DefaultNamespace is null, ValueHelper.tq is
		/// true for it, or the name already has a colon; item with DefaultNamespace ns gives
		/// ns:item.
		/// </summary>
		private string ApplyDefaultNamespace(string name)
		{
			string result = name;
			bool f = this.DefaultNamespace == null || ValueHelper.tq(this.DefaultNamespace) || !(name.IndexOf(':') == -1);
			if (!f)
			{
				result = this.DefaultNamespace + ":" + name;
			}
			return result;
		}
		/// <summary>
		/// Text passes through ValueHelper.tu into ValueBuffer, which EndElement reads as the
		/// element's value; a failure is kept in LastError rather than thrown.
		/// </summary>
		public void WriteEncodedText(string text)
		{
			bool e = this.LastError == null;
			if (!e)
			{
				return;
			}
			try
			{
				this.ValueBuffer.ui(ValueHelper.tu(text));
			}
			catch (Exception ex)
			{
				this.LastError = ex;
			}
		}
		public void StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool ce = this.LastError == null;
			if (!ce)
			{
				return;
			}
			// The prefix is kept only when HasNamespace is set and the qualified name has a
			// non-empty prefix; EndElement resets it.
			int j = qualifiedName.IndexOf(':');
			ce = this.HasNamespace && j > 0;
			if (ce)
			{
				this.NamespacePrefix = StringComparer.b(qualifiedName, 0, j);
			}
			j = localName.IndexOf(':');
			ce = j > 0;
			if (ce)
			{
				localName = StringComparer.N(localName, j + 1);
			}
			try
			{
				this.PathCount = this.Segments.I().k();
				string wildcardPath = this.CurrentPath.ToString() + "/*";
				// Each path's position before the new segment goes onto its own list, and
				// EndElement hands the last entry back to unwind that path.
				this.PathIndexes.Add(this.CurrentPath.U());
				this.CurrentPath.ui("/").ui(localName);
				this.OutputIndexes.Add(this.OutputPath.U());
				this.OutputPath.ui("/").ui(localName);
				this.RepeatIndexes.Add(this.RepeatPath.U());
				this.RepeatPath.ui("/").ui(localName);
				ce = this.inStructured;
				if (ce)
				{
					this.RowIndexes.Add(this.structuredPath.U());
					this.structuredPath.ui("/").ui(this.HasNamespace && !ValueHelper.tq(this.NamespacePrefix)
						? this.NamespacePrefix + ":" : "").ui(localName);
				}
				// Taken before EnterElement, so AttributeValues keys never carry sibling indexes
				// while indexedPath may.
				string plainPath = this.CurrentPath.ToString();
				ce = !this.WriteIndexes && !this.inStructured;
				if (!ce)
				{
					this.EnterElement(localName);
				}
				string indexedPath = this.CurrentPath.ToString();
				string outputPath = this.OutputPath.ToString();
				// A repeat starts only when none is open; repeat keys met inside an open repeat
				// are ignored until LastPath closes.
				ce = this.InRepeat;
				if (!ce)
				{
					ce = !this.Aliases.ContainsKey(wildcardPath);
					if (!ce)
					{
						// RepeatPath is rebuilt from the wildcard, and its saved positions are
						// copied from PathIndexes plus one for this element, so later unwinding
						// lines up with CurrentPath.
						this.RepeatBase = wildcardPath;
						this.RepeatPath.d(0);
						this.RepeatIndexes.Clear();
						this.RepeatIndexes.W(this.PathIndexes);
						this.RepeatIndexes.Add(this.CurrentPath.U());
						this.RepeatPath.ui(wildcardPath);
						this.LastPath = outputPath;
						this.InRepeat = true;
					}
					else
					{
						ce = !this.BaseNames.ContainsKey(indexedPath) && !this.BaseNames.ContainsKey(outputPath);
						if (!ce)
						{
							this.InRepeat = true;
							this.LastPath = outputPath;
						}
					}
				}
				ce = !outputPath.Equals(this.PrefixPath);
				if (!ce)
				{
					this.PendingWrite = true;
				}
				// A capture can start only inside a repeat and never nests; a fresh builder per
				// capture keeps each subtree separate.
				ce = this.inStructured || !this.InRepeat || !(this.structuredPaths.Q() > 0);
				if (!ce)
				{
					ce = !this.structuredPaths.ContainsKey(outputPath) && !this.structuredPaths.ContainsKey(this.RepeatPath.ToString());
					if (!ce)
					{
						this.inStructured = true;
						this.structuredPath.d(0);
						this.RowIndexes.Clear();
						this.RowIndexes.Add(this.structuredPath.U());
						this.structuredPath.ui("/").ui(this.HasNamespace && !ValueHelper.tq(this.NamespacePrefix)
							? this.NamespacePrefix + ":" : "").ui(localName);
						// The captured subtree gets its own sibling counting, so its paths carry
						// the indexes that XPathBuilder needs to place repeated children. The
						// element is counted here only when it was not counted above.
						if (!this.WriteIndexes)
						{
							this.EnterElement(localName);
						}
						else if (this.ElementIndex >= 1)
						{
							this.structuredPath.ui("[").ui(this.ElementIndex).ui("]");
						}
						ce = !this.structuredFormat.Equals(MirorelXmlWriter.XmlFormat);
						if (!ce)
						{
							this.xpathWriter = new XPathBuilder();
							this.xpathWriter.SetEmitDeclaration(false);
						}
						else
						{
							ce = !this.structuredFormat.Equals(MirorelXmlWriter.JsonFormat);
							if (!ce)
							{
								this.jsonWriter = new JsonBuilder();
								this.jsonWriter.lm(true);
							}
						}
					}
				}
				// Each attribute goes to the first source that claims it: PathValues by indexed
				// path, PathValues by output path under PendingWrite, AttributeValues by plain
				// path (buffered), then a generated name when UseRelativePath is set inside a
				// repeat.
				for (int index = 0; index < this.PathCount; index++)
				{
					string column = null;
					string indexedKey = indexedPath + "@" + this.Segments.Q(index);
					string plainKey = plainPath + "@" + this.Segments.Q(index);
					if (this.PathValues.ContainsKey(indexedKey))
					{
						column = (string)this.PathValues.W(indexedKey);
						// Outside a repeat the value is only listed in TextLists; clearing column
						// stops it from also being written to a node.
						if (!this.InRepeat)
						{
							if (!this.TextLists.ContainsKey(column))
							{
								this.TextLists.C(column, new ItemList<string>());
							}
							this.TextLists.C(column).Add(this.Segments.b(index));
							column = null;
						}
					}
					else if (this.PendingWrite && this.PathValues.ContainsKey(outputPath + "@" + this.Segments.Q(index)))
					{
						column = (string)this.PathValues.W(outputPath + "@" + this.Segments.Q(index));
					}
					else if (this.AttributeValues.ContainsKey(plainKey))
					{
						column = (string)this.AttributeValues.W(plainKey);
						if (this.PendingWrite)
						{
							if (this.TextBuffers.ContainsKey(column))
							{
								this.TextBuffers.C(column).ui(this.separator).ui(ValueHelper.tu(this.Segments.b(index)));
							}
							else
							{
								this.TextBuffers.C(column, new TextBuilder(ValueHelper.tu(this.Segments.b(index))));
							}
						}
						else if (this.InRepeat)
						{
							if (this.ArrayBuffers.ContainsKey(column))
							{
								this.ArrayBuffers.C(column).ui(this.separator).ui(ValueHelper.tu(this.Segments.b(index)));
							}
							else
							{
								this.ArrayBuffers.C(column, new TextBuilder(ValueHelper.tu(this.Segments.b(index))));
							}
						}
						else
						{
							if (this.PlainBuffers.ContainsKey(column))
							{
								this.PlainBuffers.C(column).ui(this.separator).ui(ValueHelper.tu(this.Segments.b(index)));
							}
							else
							{
								this.PlainBuffers.C(column, new TextBuilder(ValueHelper.tu(this.Segments.b(index))));
							}
						}
						// Buffered values are written later as one joined string, so the direct
						// write is skipped.
						column = null;
					}
					else if (this.UseRelativePath && this.InRepeat)
					{
						column = this.BuildAutoName("/") + "@" + this.Segments.Q(index);
						ce = this.HasNamespace && !ValueHelper.tq(this.NamespacePrefix);
						if (ce)
						{
							column = this.NamespacePrefix + ":" + column;
						}
					}
					ce = column == null;
					if (!ce)
					{
						// During a capture, attribute values go only into the XPathBuilder and
						// only for the XML format; otherwise they are written under the namespaced
						// column.
						ce = !this.inStructured;
						if (!ce)
						{
							ce = !this.structuredFormat.Equals(MirorelXmlWriter.XmlFormat);
							if (!ce)
							{
								this.AddStructuredValue(this.structuredPath.ToString() + "@" + this.Segments.Q(index), ValueHelper.tu(this.Segments.b(index)));
							}
						}
						else
						{
							this.SetValue(this.ApplyDefaultNamespace(column), ValueHelper.tu(this.Segments.b(index)));
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.LastError = ex;
			}
			this.ValueBuffer.d(0);
		}
		public void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool cc = this.LastError == null;
			if (!cc)
			{
				return;
			}
			// Same test StartElement used before calling EnterElement, so Depth falls only when it
			// rose.
			cc = !this.WriteIndexes && !this.inStructured;
			if (!cc)
			{
				this.Depth--;
			}
			cc = localName.IndexOf(':') <= 0;
			if (!cc)
			{
				localName = StringComparer.N(localName, localName.IndexOf(':') + 1);
			}
			string indexedPath = this.CurrentPath.ToString();
			string outputPath = this.OutputPath.ToString();
			try
			{
				// Lookup order for the element text: PathValues by indexed path, ElementValues and
				// AttributeValues by output path, PathValues by output path under PendingWrite,
				// then a generated name inside a repeat when UseRelativePath is set.
				string column = null;
				if (this.PathValues.ContainsKey(indexedPath))
				{
					column = (string)this.PathValues.W(indexedPath);
					if (!this.InRepeat)
					{
						if (!this.TextLists.ContainsKey(column))
						{
							this.TextLists.C(column, new ItemList<string>());
						}
						this.TextLists.C(column).Add(this.ValueBuffer.ToString());
						column = null;
					}
				}
				else if (this.ElementValues.ContainsKey(outputPath))
				{
					column = (string)this.ElementValues.W(outputPath);
					if (!this.InRepeat)
					{
						if (!this.TextLists.ContainsKey(column))
						{
							this.TextLists.C(column, new ItemList<string>());
						}
						this.TextLists.C(column).Add(this.ValueBuffer.ToString());
						column = null;
					}
				}
				else if (this.AttributeValues.ContainsKey(outputPath))
				{
					column = (string)this.AttributeValues.W(outputPath);
					if (this.PendingWrite)
					{
						if (this.TextBuffers.ContainsKey(column))
						{
							this.TextBuffers.C(column).ui(this.separator).ui(this.ValueBuffer.ToString());
						}
						else
						{
							this.TextBuffers.C(column, new TextBuilder(this.ValueBuffer.ToString()));
						}
					}
					else if (this.InRepeat)
					{
						if (this.ArrayBuffers.ContainsKey(column))
						{
							this.ArrayBuffers.C(column).ui(this.separator).ui(this.ValueBuffer.ToString());
						}
						else
						{
							this.ArrayBuffers.C(column, new TextBuilder(this.ValueBuffer.ToString()));
						}
					}
					else
					{
						if (this.PlainBuffers.ContainsKey(column))
						{
							this.PlainBuffers.C(column).ui(this.separator).ui(this.ValueBuffer.ToString());
						}
						else
						{
							this.PlainBuffers.C(column, new TextBuilder(this.ValueBuffer.ToString()));
						}
					}
					column = null;
				}
				else if (this.PendingWrite && this.PathValues.ContainsKey(outputPath))
				{
					column = (string)this.PathValues.W(outputPath);
				}
				else if (this.UseRelativePath && this.InRepeat)
				{
					column = this.BuildAutoName("/");
					cc = this.ValueBuffer.U() <= 0 || !this.WriteIndexes;
					if (!cc)
					{
						// With indexes written, a non-empty value with a positive sibling index has
						// the suffix length trimmed from the end of the generated name. For index 2
						// the two characters of "_2" are removed.
						string suffix = "_" + ValueHelper.GX(this.ElementIndex);
						cc = this.ElementIndex <= 0;
						if (!cc)
						{
							column = StringComparer.b(column, 0, column.Length - suffix.Length);
						}
					}
					cc = !this.HasNamespace || ValueHelper.tq(this.NamespacePrefix);
					if (!cc)
					{
						column = this.NamespacePrefix + ":" + column;
					}
				}
				// While capturing, every element's text goes into the capture whatever column was
				// found; AddStructuredValue ends the capture at the captured root.
				cc = !this.inStructured;
				if (!cc)
				{
					this.AddStructuredValue(this.structuredPath.ToString(), this.ValueBuffer.ToString());
				}
				else
				{
					cc = column == null;
					if (!cc)
					{
						this.SetValue(this.ApplyDefaultNamespace(column), this.ValueBuffer.ToString());
						// After each direct write, the column name is also stored on the same node
						// under the fixed name xml:repeatElementOrder.
						this.SetValue("xml:repeatElementOrder", column);
					}
				}
				// This is the end tag of the element that opened the repeat: the joined
				// ArrayBuffers values are written first, then the repeat ends.
				cc = !indexedPath.Equals(this.LastPath);
				if (!cc)
				{
					cc = !this.C();
					if (!cc)
					{
						this.ArrayBuffers = XmlWriterBase.L(this.ArrayBuffers);
					}
					KeyEnumerator keys = this.ArrayBuffers.h();
					while (keys.cH())
					{
						string key = (string)keys.cm();
						this.SetValue(key, this.ArrayBuffers.C(key).ToString());
					}
					this.ArrayBuffers.Clear();
					this.InRepeat = false;
					// Rows gathered under PrefixPath are combined with CurrentNode by
					// ValueHelper.V and completed; if there are none, CurrentNode itself is
					// completed.
					cc = this.PendingNodes.b() <= 0;
					if (!cc)
					{
						using (NodeEnumerator<SchemaRow> nodes = this.PendingNodes.N())
						{
							while (nodes.MoveNext())
							{
								SchemaRow node = nodes.Current;
								ValueHelper.V(this.CurrentNode, node, false);
								this.CompletedNodes.Add(node);
							}
						}
						this.PendingNodes = new ItemCollection<SchemaRow>();
					}
					else
					{
						cc = !ValueHelper.tq(this.RepeatBase) && (this.LastPath + "/*").Equals(this.RepeatBase);
						if (!cc)
						{
							this.CompletedNodes.Add(this.CurrentNode);
						}
					}
					this.CurrentNode = d(this.NodeCursor, this.CurrentNode);
					cc = ValueHelper.tq(this.RepeatBase);
					if (!cc)
					{
						this.LastPath = StringComparer.b(this.RepeatBase, 0, this.RepeatBase.Length - 2);
					}
				}
				else
				{
					// Closing the PrefixPath element writes the joined TextBuffers values to
					// RootNode, ends PendingWrite and queues RootNode in PendingNodes for the next
					// repeat close.
					cc = !outputPath.Equals(this.PrefixPath);
					if (!cc)
					{
						cc = !this.C();
						if (!cc)
						{
							this.TextBuffers = XmlWriterBase.L(this.TextBuffers);
						}
						KeyEnumerator keys = this.TextBuffers.h();
						while (keys.cH())
						{
							string key = (string)keys.cm();
							this.SetValue(key, this.TextBuffers.C(key).ToString());
						}
						this.TextBuffers.Clear();
						this.PendingWrite = false;
						this.PendingNodes.Add(this.RootNode);
						this.RootNode = d(this.NodeCursor, this.RootNode);
					}
				}
			}
			catch (Exception ex)
			{
				this.LastError = ex;
			}
			// OutputPath's last segment must equal the closing name; on a mismatch LastError
			// records an unbalanced tag and OutputPath is left as it is, while CurrentPath and
			// RepeatPath are still unwound.
			int last = this.OutputIndexes.b() - 1;
			cc = !StringComparer.k(this.OutputPath, this.OutputIndexes.p(last) + 1).Equals(localName);
			if (!cc)
			{
				this.OutputPath.d(this.OutputIndexes.p(last));
				this.OutputIndexes.N(last);
			}
			else
			{
				this.LastError = new RemotingException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + localName);
			}
			last = this.PathIndexes.b() - 1;
			this.CurrentPath.d(this.PathIndexes.p(last));
			this.PathIndexes.N(last);
			last = this.RepeatIndexes.b() - 1;
			this.RepeatPath.d(this.RepeatIndexes.p(last));
			this.RepeatIndexes.N(last);
			// structuredPath is unwound only while a capture is open and has saved positions.
			cc = !this.inStructured;
			if (!cc)
			{
				last = this.RowIndexes.b() - 1;
				cc = last < 0;
				if (!cc)
				{
					this.structuredPath.d(this.RowIndexes.p(last));
					this.RowIndexes.N(last);
				}
			}
			this.NamespacePrefix = "";
			this.ValueBuffer.d(0);
		}
		/// <summary>
		/// Unlike WriteEncodedText, the value is not passed through ValueHelper.tu before joining
		/// ValueBuffer, and EndElement treats it as element text.
		/// </summary>
		public void WriteAttributeValue(string name, string value)
		{
			bool e = this.LastError == null;
			if (!e)
			{
				return;
			}
			this.ValueBuffer.ui(value);
		}
		/// <summary>
		/// These events are accepted and ignored, and they leave LastError and every buffer
		/// untouched.
		/// </summary>
		public void WriteComment(string text)
		{
		}
		public void WriteCharacterReference(int code, string text)
		{
		}
		public void WriteNamespaces(string prefix, string[] namespaces)
		{
		}
		public void WriteEvdeFen(string text)
		{
		}
		public void WriteDocType(string text)
		{
		}
		public void WriteEndDocument(string text)
		{
		}
		public void WriteProcessingInstructionData(string target, string data)
		{
		}
		public void WriteStartDocument(string text)
		{
		}
		/// <summary>
		/// Writes to RootNode while PendingWrite is set, otherwise to CurrentNode. When C() is
		/// false, the name goes through ValueHelper.tk; a name with '@' after its first character
		/// has each part handled separately and rejoined with '@'.
		/// </summary>
		private void SetValue(string name, string value)
		{
			SchemaRow node = this.CurrentNode;
			bool u = !this.PendingWrite;
			if (!u)
			{
				node = this.RootNode;
			}
			u = this.C();
			if (!u)
			{
				u = name.IndexOf('@') <= 0;
				if (!u)
				{
					string[] parts = ValueHelper.VN(name, "@");
					TextBuilder builder = new TextBuilder();
					int index;
					for (index = 0; index < parts.Length; index++)
					{
						builder.ui(ValueHelper.tk(parts[index]));
						u = index < parts.Length - 1;
						if (u)
						{
							builder.ui("@");
						}
					}
					name = builder.ToString();
				}
				else
				{
					name = ValueHelper.tk(name);
				}
			}
			node.OG(name, value);
		}
		private void AddStructuredValue(string path, string value)
		{
			int e = path.IndexOf('[', 1);
			int f = path.IndexOf('/', 1);
			int j = path.IndexOf('@', 1);
			bool z = e <= 0 || f >= 0 && !(e < f);
			if (!z)
			{
				z = j <= 0 || !(f < 0);
				if (!z)
				{
					path = StringComparer.b(path, 0, e) + StringComparer.N(path, j);
				}
				else
				{
					path = StringComparer.b(path, 0, e) + (f > 0 ? StringComparer.N(path, f) : "");
				}
			}
			z = !this.structuredFormat.Equals(MirorelXmlWriter.XmlFormat);
			if (!z)
			{
				this.xpathWriter.AddPath(path, value);
			}
			else
			{
				z = !this.structuredFormat.Equals(MirorelXmlWriter.JsonFormat);
				if (!z)
				{
					this.jsonWriter.iw(path, value, WriteOptions.V);
				}
			}
			string outputPath = this.OutputPath.ToString();
			string repeatPath = this.RepeatPath.ToString();
			// The capture ends on the text of its own root, which is found by its OutputPath or
			// RepeatPath still being a structuredPaths key; attribute paths never end it. The
			// whole serialized subtree is then stored under that key's column.
			z = !this.InRepeat || !this.structuredPaths.ContainsKey(outputPath) && !this.structuredPaths.ContainsKey(repeatPath) || !(j < 0);
			if (!z)
			{
				z = !this.structuredFormat.Equals(MirorelXmlWriter.XmlFormat);
				if (!z)
				{
					z = !this.structuredPaths.ContainsKey(outputPath);
					if (!z)
					{
						this.SetValue((string)this.structuredPaths.W(outputPath), this.xpathWriter.ToString());
					}
					else
					{
						this.SetValue((string)this.structuredPaths.W(repeatPath), this.xpathWriter.ToString());
					}
				}
				else
				{
					z = !this.structuredFormat.Equals(MirorelXmlWriter.JsonFormat);
					if (!z)
					{
						z = !this.structuredPaths.ContainsKey(outputPath);
						if (!z)
						{
							this.SetValue((string)this.structuredPaths.W(outputPath), this.jsonWriter.ToString());
						}
						else
						{
							this.SetValue((string)this.structuredPaths.W(repeatPath), this.jsonWriter.ToString());
						}
					}
				}
				this.inStructured = false;
			}
		}
		/// <summary>
		/// Compared with structuredFormat to choose the capture builder.
		/// </summary>
		public static string XmlFormat = "xml";

		public static string JsonFormat = "json";
	}
}
