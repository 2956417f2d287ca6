/*
 * Turns parsing events from an XML document into flat records of column and value pairs.
 * ConfigurePaths must run first, because it creates the PathTracker and the repeat-name map and
 * decides which paths open a record. SetRootElement then hands the document to that tracker,
 * StartElement, AddCharacters and EndElement receive the events, and FinishDocument emits the
 * collected nodes through the node factory. Three path builders, each with a stack of saved
 * lengths, follow the element nesting. Values inside a record go to CurrentNode, or to PendingNode
 * inside the special path, while values outside any record are gathered and added to every emitted
 * record. An exception raised inside a callback is stored in LastError and thrown again by the
 * next public step.
 */
using System;

namespace App.Channels
{
	internal class XmlRecordBuilder : XmlBuilderBase, IXmlEventHandler
	{
		/// <summary>
		/// A null factory is rejected before any state is set. ApplyOptions(true) runs only when
		/// k() is true.
		/// </summary>
		public XmlRecordBuilder(NodeFactory factory)
		{
			bool flag = !(factory == null);
			if (!flag)
			{
				throw new XmlBuildException("RSBXmlBase", "The context must be specified for RSBXmlBase to create items.");
			}
			this.nodeFactory = factory;
			this.CurrentNode = factory.vd();
			this.PendingNode = factory.vd();
			flag = !this.k();
			if (!flag)
			{
				this.ApplyOptions(true);
			}
		}
		public void ApplyOptions(bool enabled)
		{
			this.CurrentNode.TT(enabled);
			this.PendingNode.TT(enabled);
			this.h(enabled);
		}
		/// <summary>
		/// Runs the three steps in their required order. SetRootElement before ConfigurePaths would
		/// use a null pathTracker, and StartElement would reach a null RepeatNameMap.
		/// </summary>
		public void BeginParse(string document, ValueMap repeatNames, ItemList<string> paths, bool emitIndexedNames)
		{
			this.ConfigurePaths(repeatNames, paths, emitIndexedNames);
			this.SetRootElement(document);
			this.FinishDocument();
		}
		/// <summary>
		/// Each call replaces the tracker and RepeatNameMap. LeafPaths is added to rather than
		/// replaced, so entries from an earlier call stay in it.
		/// </summary>
		public void ConfigurePaths(ValueMap repeatNames, ItemList<string> paths, bool emitIndexedNames)
		{
			this.pathTracker = new PathTracker(this, this);
			this.pathTracker.TY(false);
			this.pathTracker.TP(false);
			this.pathTracker.h(false);
			this.EmitIndexedNames = emitIndexedNames;
			this.RepeatNameMap = this.NormalizeMap(repeatNames);
			// When paths.h() is 0 or paths.t(0) equals "/", the whole document is one record
			// scope: CurrentPath is "/" and InRepeatScope starts true, so no start path has to
			// match.
			bool flag = paths.h() != 0 && !paths.t(0).Equals("/");
			if (!flag)
			{
				this.RootPaths.u("/", "/");
				this.CurrentPath = "/";
				this.InRepeatScope = true;
			}
			else
			{
				LookupTable<string, string> rootPaths = new LookupTable<string, string>();
				using (ListCursor<string> cursor = paths.q())
				{
					while (cursor.MoveNext())
					{
						string text = cursor.Current;
						flag = !text.EndsWith("/*");
						if (!flag)
						{
							this.LeafPaths.u(text, text);
						}
						else
						{
							string normalized = this.NormalizePath(text);
							rootPaths.u(normalized, normalized);
						}
					}
				}
				this.RootPaths = rootPaths;
			}
		}

		/// <summary>
		/// ThrowIfFailed runs first, so an error stored by an earlier event stops this step.
		/// </summary>
		public void SetRootElement(string document)
		{
			this.ThrowIfFailed();
			this.pathTracker.V(document);
		}
		/// <summary>
		/// CompletedNodes is not cleared afterwards, so a second call would emit the same nodes
		/// again.
		/// </summary>
		public void FinishDocument()
		{
			this.ThrowIfFailed();
			bool flag = !base.t(this.CurrentNode);
			if (!flag)
			{
				this.CompletedNodes.Add(this.CurrentNode);
			}
			this.EmitRecords();
		}
		public void SetNamespaceEnabled(bool enabled)
		{
			this.NamespaceEnabled = enabled;
		}
		public void SetTrackRepeats(bool enabled)
		{
			this.TrackRepeats = enabled;
		}
		public void SetDefaultNamespace(string ns)
		{
			this.DefaultNamespace = ns;
		}
		/// <summary>
		/// Normalized so that it can be compared with the name path built in StartElement.
		/// </summary>
		public void SetSpecialPath(string path)
		{
			this.SpecialPath = this.NormalizePath(path);
		}
		public void SetCustomAttributes(ValueMap map)
		{
			this.ElementMap = this.NormalizeMap(map);
		}
		/// <summary>
		/// These aliases, and the maps given to SetElementAttributes, are stored without
		/// normalization. Their keys match only if they are already in the built path form, such as
		/// "/a/b".
		/// </summary>
		public void SetPathAliases(ValueMap aliases)
		{
			this.pathAliases = aliases;
		}
		public void SetElementAttributes(ValueMap map)
		{
			this.ElementAttributeMap = map;
		}
		/// <summary>
		/// A value other than "xml" or "json", in any letter case, is ignored and the previous
		/// format stays.
		/// </summary>
		public void SetFormat(string format)
		{
			format = format.ToLower();
			bool flag = !format.Equals(XmlRecordBuilder.JsonFormat) && !format.Equals(XmlRecordBuilder.XmlFormat);
			if (!flag)
			{
				this.outputFormat = format.ToLower();
			}
		}
		public void SetValueSeparator(string separator)
		{
			this.valueSeparator = separator;
		}
		/// <summary>
		/// An empty path returns "" with no leading slash. Otherwise backslashes become "/", a
		/// leading "/" is added, "[0]" is removed, segments for which XmlUtil.te is true are
		/// skipped, and each kept segment is cut after its first colon.
		/// </summary>
		public string NormalizePath(string path)
		{
			bool flag = path.Length > 0;
			string text;
			if (!flag)
			{
				text = "";
			}
			else
			{
				path = path.Replace("\\", "/");
				flag = path.StartsWith("/");
				if (!flag)
				{
					path = "/" + path;
				}
				flag = !path.EndsWith("/");
				if (!flag)
				{
					path = TextSlice.t(path, 0, path.Length - 1);
				}
				path = path.Replace("[0]", "");
				string[] array = XmlUtil.Fc(path, "/");
				path = "";
				for (int i = 0; i < array.Length; i++)
				{
					flag = !XmlUtil.te(array[i]);
					if (flag)
					{
						// For the segment "ns:a", colon is 2 and the slice starts at 3. For "a",
						// IndexOf returns -1 and the slice starts at 0, so segments without a
						// prefix are kept whole.
						int colon = array[i].IndexOf(':');
						string segment = array[i];
						path = path + "/" + TextSlice.t(segment, colon + 1, segment.Length);
					}
				}
				text = path;
			}
			return text;
		}
		/// <summary>
		/// Keys are normalized and values are carried over unchanged. A null map gives an empty
		/// map, so later ContainsKey calls on the result never meet null.
		/// </summary>
		public ValueMap NormalizeMap(ValueMap map)
		{
			ValueMap normalized = new ValueMap();
			bool flag = !(map == null);
			ValueMap result;
			if (!flag)
			{
				result = normalized;
			}
			else
			{
				MapCursor cursor = map.R();
				while (cursor.vU())
				{
					string text = (string)cursor.vr();
					string value = (string)map.O(text);
					normalized.l(this.NormalizePath(text), value);
				}
				result = normalized;
			}
			return result;
		}
		/// <summary>
		/// A stored XmlBuildException is thrown as it is. Any other exception is wrapped in a new
		/// XmlBuildException built from XmlUtil.Ge. LastError is never cleared, so every later call
		/// throws again.
		/// </summary>
		private void ThrowIfFailed()
		{
			bool flag = this.LastError == null;
			if (!flag)
			{
				flag = !(this.LastError is XmlBuildException);
				if (!flag)
				{
					throw (XmlBuildException)this.LastError;
				}
				throw new XmlBuildException("XML parsing error.", XmlUtil.Ge(this.LastError));
			}
		}
		private void EmitRecords()
		{
			// When k() is true and CompletedNodes.h() is positive, RepeatGroups and
			// PendingTextValues are replaced with the results of XmlBuilderBase.O and c before the
			// loop reads them.
			bool flag = this.k() && this.CompletedNodes.h() > 0;
			if (flag)
			{
				XmlUtil.t(this.CompletedNodes.t(0).vm());
				this.RepeatGroups = XmlBuilderBase.O(this.RepeatGroups);
				this.PendingTextValues = XmlBuilderBase.c(this.PendingTextValues);
			}
			// Each completed node becomes a new factory record. Every value of every RepeatGroups
			// key and every PendingTextValues entry is added to it, so values found outside record
			// scope repeat on each record. Then vF runs, or postBuildCallback.FT instead when a
			// callback is set.
			for (int i = 0; i < this.CompletedNodes.h(); i++)
			{
				XmlElementNode record = this.nodeFactory.vB();
				flag = this.k();
				if (flag)
				{
					record.TT(true);
				}
				record.TF("*");
				record.Tv(this.CompletedNodes.t(i));
				MapCursor cursor = this.RepeatGroups.c();
				while (cursor.vU())
				{
					string text = (string)cursor.vr();
					foreach (string value in this.RepeatGroups.h(text))
					{
						record.dJ(text, value);
					}
				}
				cursor = this.PendingTextValues.c();
				while (cursor.vU())
				{
					string text = (string)cursor.vr();
					record.dJ(text, this.PendingTextValues.h(text).ToString());
				}
				flag = this.postBuildCallback == null;
				if (flag)
				{
					this.nodeFactory.vF();
				}
				else
				{
					this.postBuildCallback.FT(this.nodeFactory);
				}
			}
		}
		/// <summary>
		/// Sibling counts are kept per level in ScopeAttributes, and the map at Depth-1 belongs to
		/// the current parent. Moving deeper adds a map. When Depth is below ScopeAttributes.h(),
		/// the maps from index Depth on are cleared, so counts from an earlier parent's children
		/// cannot reach a new parent's children.
		/// </summary>
		private void UpdateRepeatIndex(string name)
		{
			this.Depth++;
			bool flag = this.NamespaceEnabled;
			if (flag)
			{
				// With namespaces enabled, the count key includes the prefix, so "a:x" and "b:x"
				// are counted apart.
				name = this.NamespacePrefix + ":" + name;
			}
			flag = this.ScopeAttributes.h() < this.Depth;
			if (flag)
			{
				this.ScopeAttributes.Add(new ValueMap());
			}
			else
			{
				flag = this.Depth < this.ScopeAttributes.h();
				if (flag)
				{
					int i = this.Depth;
					while (i < this.ScopeAttributes.h())
					{
						this.ScopeAttributes.t(i).Clear();
						i++;
					}
				}
			}
			// At the record path or the special path, the index is 0 and no count is kept.
			flag = this.CurrentPathBuilder.ToString().Equals(this.CurrentPath) || this.CurrentPathBuilder.ToString().Equals(this.SpecialPath);
			if (flag)
			{
				this.RepeatIndex = 0;
			}
			else
			{
				// j is 0 for a name not yet in this level's map. Otherwise it is one more than the
				// value O returns for that name, and l is given the new j. If O returns 1, j is 2
				// and the path gets "[2]" appended.
				int j = 0;
				flag = this.ScopeAttributes.t(this.Depth - 1).ContainsKey(name);
				if (flag)
				{
					j = (int)this.ScopeAttributes.t(this.Depth - 1).O(name);
					j++;
					this.ScopeAttributes.t(this.Depth - 1).l(name, j);
				}
				else
				{
					this.ScopeAttributes.t(this.Depth - 1).l(name, j);
				}
				this.RepeatIndex = j;
				flag = this.RepeatIndex >= 1;
				if (flag)
				{
					flag = this.TrackRepeats;
					if (flag)
					{
						this.CurrentPathBuilder.TX("[").TX(this.RepeatIndex).TX("]");
					}
					flag = this.inAliasScope;
					if (flag)
					{
						this.aliasPathBuilder.TX("[").TX(this.RepeatIndex).TX("]");
					}
				}
			}
		}
		/// <summary>
		/// Removes the record path from the front of the current path, then rewrites the rest into
		/// a column name. For example, "item[2]/name" becomes "item_2_name" with the default '_'
		/// separator. Callers pass "/", which is kept only when no scope branch replaces it, and it
		/// then comes out as "_".
		/// </summary>
		private string BuildColumnName(string name)
		{
			string result;
			if (this.InSpecialScope)
			{
				if (this.SpecialPath.Length <= this.CurrentNamePathBuilder.b())
				{
					name = TextSlice.q(this.CurrentNamePathBuilder, this.CurrentPath.Length + 1);
				}
			}
			else
			{
				if (this.InRepeatScope)
				{
					int length = this.CurrentPath.Length;
					// A record path of "/" has length 1 and no separator after it to skip, so the
					// slice starts at 1 instead of length + 1.
					if (length == 1 && this.CurrentPath.Equals("/"))
					{
						name = TextSlice.q(this.CurrentPathBuilder, length);
					}
					else
					{
						if (length < this.CurrentPathBuilder.b())
						{
							name = TextSlice.q(this.CurrentPathBuilder, length + 1);
						}
					}
				}
			}
			// Each input character yields at most one output character, so an array of name.Length
			// always has room for the result.
			char[] array = new char[name.Length];
			int count = 0;
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '/' || c == '[')
				{
					array[count] = this.nameSeparator;
					count++;
				}
				else
				{
					if (c != '.' && c != ']')
					{
						array[count] = c;
						count++;
					}
				}
			}
			result = new string(array, 0, count);
			return result;
		}
		private string ApplyDefaultNamespace(string name)
		{
			string text = name;
			// Only names without a colon get the prefix: with DefaultNamespace "d", "a" becomes
			// "d:a" but "x:a" is left as it is.
			bool flag = !(this.DefaultNamespace == null) && !XmlUtil.te(this.DefaultNamespace) && name.IndexOf(':') == -1;
			if (flag)
			{
				text = this.DefaultNamespace + ":" + name;
			}
			return text;
		}
		/// <summary>
		/// The text goes through XmlUtil.ta before it is added, unlike AddCharacters, which adds
		/// its text as given. Once LastError is set, both methods do nothing.
		/// </summary>
		public void AppendText(string text)
		{
			bool flag = this.LastError == null;
			if (flag)
			{
				try
				{
					this.TextContent.TX(XmlUtil.ta(text));
				}
				catch (Exception ex)
				{
					this.LastError = ex;
				}
			}
		}
		public void StartElement(string namespaceUri, string name, string qualifiedName, bool empty)
		{
			bool flag = this.LastError == null;
			if (flag)
			{
				// The prefix is taken from qualifiedName only when namespaces are enabled and a
				// colon appears after position 0. It stays set until EndElement resets it to "".
				int colon = qualifiedName.IndexOf(':');
				flag = (!this.NamespaceEnabled || colon <= 0);
				if (!flag)
				{
					this.NamespacePrefix = TextSlice.t(qualifiedName, 0, colon);
				}
				// Paths are built from the local name only, so a prefix never appears in
				// CurrentPathBuilder or the name path.
				colon = name.IndexOf(':');
				flag = (colon > 0);
				if (flag)
				{
					name = TextSlice.t(name, colon + 1);
				}
				try
				{
					// ChildCount sets the bound of the attribute loop below.
					this.ChildCount = this.pathTracker.O().W();
					string leafPath = this.CurrentPathBuilder.ToString() + "/*";
					// Before each builder grows, its b() value is pushed onto the matching stack.
					// EndElement cuts each builder back to that saved length, so the three stacks
					// must stay in step with the element nesting.
					this.DepthLengths.Add(this.CurrentPathBuilder.b());
					this.CurrentPathBuilder.TX("/").TX(name);
					this.NamePathLengths.Add(this.CurrentNamePathBuilder.b());
					this.CurrentNamePathBuilder.TX("/").TX(name);
					this.IndexPathLengths.Add(this.CurrentIndexPathBuilder.b());
					this.CurrentIndexPathBuilder.TX("/").TX(name);
					string path = this.CurrentPathBuilder.ToString();
					string namePath = this.CurrentNamePathBuilder.ToString();
					flag = this.inAliasScope;
					if (flag)
					{
						this.ScopeLengths.Add(this.aliasPathBuilder.b());
						this.aliasPathBuilder.TX("/").TX(this.NamespaceEnabled && !XmlUtil.te(this.NamespacePrefix)
							? (this.NamespacePrefix + ":") : "").TX(name);
					}
					// UpdateRepeatIndex runs only when repeats are tracked or an alias scope is
					// open. EndElement lowers Depth under the same condition, which keeps Depth
					// balanced.
					flag = (!this.TrackRepeats && !this.inAliasScope);
					if (!flag)
					{
						this.UpdateRepeatIndex(name);
					}
					flag = !this.InRepeatScope;
					if (flag)
					{
						// When a LeafPaths entry matches, this element opens a record. PendingPath
						// remembers the parent marker, and the index path builder is reset with
						// G(0) and given leafPath, with its length stack rebuilt from
						// DepthLengths.
						flag = this.LeafPaths.ContainsKey(leafPath);
						if (flag)
						{
							this.PendingPath = leafPath;
							this.CurrentIndexPathBuilder.G(0);
							this.IndexPathLengths.Clear();
							this.IndexPathLengths.D(this.DepthLengths);
							this.IndexPathLengths.Add(this.CurrentPathBuilder.b());
							this.CurrentIndexPathBuilder.TX(leafPath);
							this.CurrentPath = namePath;
							this.InRepeatScope = true;
						}
						else
						{
							// A RootPaths match on either the full path or the name path makes
							// this element the record, and CurrentPath marks where it ends.
							flag = (this.RootPaths.ContainsKey(path) || this.RootPaths.ContainsKey(namePath));
							if (flag)
							{
								this.InRepeatScope = true;
								this.CurrentPath = namePath;
							}
						}
					}
					// From here until this element closes, SetNodeValue writes to PendingNode
					// instead of CurrentNode.
					flag = namePath.Equals(this.SpecialPath);
					if (flag)
					{
						this.InSpecialScope = true;
					}
					// An alias scope opens only inside a record, when none is already open and
					// pathAliases.O() is positive, for an element whose name path or index path is
					// a pathAliases key. A new writer for the current output format then collects
					// the whole subtree.
					flag = (this.inAliasScope || !this.InRepeatScope || this.pathAliases.O() <= 0);
					if (!flag)
					{
						flag = (this.pathAliases.ContainsKey(namePath) || this.pathAliases.ContainsKey(this.CurrentIndexPathBuilder.ToString()));
						if (flag)
						{
							this.inAliasScope = true;
							this.aliasPathBuilder.G(0);
							this.ScopeLengths.Clear();
							this.ScopeLengths.Add(this.aliasPathBuilder.b());
							this.aliasPathBuilder.TX("/").TX(this.NamespaceEnabled && !XmlUtil.te(this.NamespacePrefix)
								? (this.NamespacePrefix + ":") : "").TX(name);
							// The alias path starts fresh at this element, so its repeat index has
							// to be computed here when it was not computed above; otherwise the
							// index computed above is added to the alias path.
							flag = !this.TrackRepeats;
							if (flag)
							{
								this.UpdateRepeatIndex(name);
							}
							else
							{
								flag = this.RepeatIndex >= 1;
								if (flag)
								{
									this.aliasPathBuilder.TX("[").TX(this.RepeatIndex).TX("]");
								}
							}
							flag = this.outputFormat.Equals(XmlRecordBuilder.XmlFormat);
							if (flag)
							{
								this.xmlMapWriter = new XmlMapWriter();
								this.xmlMapWriter.k(false);
							}
							else
							{
								flag = this.outputFormat.Equals(XmlRecordBuilder.JsonFormat);
								if (flag)
								{
									this.jsonMapWriter = new JsonMapWriter();
									this.jsonMapWriter.b(true);
									this.jsonMapWriter.R(true);
								}
							}
						}
					}
					// The column for each attribute comes from the first match in this order:
					// RepeatNameMap by full path, RepeatNameMap by name path inside the special
					// scope, ElementAttributeMap, then a generated name. Map hits outside record
					// scope go into RepeatGroups. ElementAttributeMap values are gathered in
					// PendingAttributeValues in the special scope, in PendingValueLists inside a
					// record, and in PendingTextValues outside one. These branches set columnName
					// to null, so nothing is written directly.
					for (int i = 0; i < this.ChildCount; i++)
					{
						string columnName = null;
						string attributePath = path + "@" + this.pathTracker.I(i);
						flag = this.RepeatNameMap.ContainsKey(attributePath);
						if (flag)
						{
							columnName = (string)this.RepeatNameMap.O(attributePath);
							flag = !this.InRepeatScope;
							if (flag)
							{
								flag = !this.RepeatGroups.ContainsKey(columnName);
								if (flag)
								{
									this.RepeatGroups.u(columnName, new IndexStack<string>());
								}
								this.RepeatGroups.h(columnName).Add(this.pathTracker.z(i));
								columnName = null;
							}
						}
						else
						{
							string namedAttributePath = namePath + "@" + this.pathTracker.I(i);
							flag = !(this.InSpecialScope && this.RepeatNameMap.ContainsKey(namedAttributePath));
							if (!flag)
							{
								columnName = (string)this.RepeatNameMap.O(namedAttributePath);
							}
							else
							{
								flag = this.ElementAttributeMap.ContainsKey(attributePath);
								if (flag)
								{
									columnName = (string)this.ElementAttributeMap.O(attributePath);
									flag = this.InSpecialScope;
									if (flag)
									{
										flag = this.PendingAttributeValues.ContainsKey(columnName);
										if (flag)
										{
											// A second value for the same column is appended after
											// valueSeparator, so "1" followed by "2" gives "1,2"
											// with the default separator.
											this.PendingAttributeValues.h(columnName).TX(this.valueSeparator).TX(XmlUtil.ta(this.pathTracker.z(i)));
										}
										else
										{
											this.PendingAttributeValues.u(columnName, new TextBuilder(XmlUtil.ta(this.pathTracker.z(i))));
										}
									}
									else
									{
										flag = !this.InRepeatScope;
										if (!flag)
										{
											flag = this.PendingValueLists.ContainsKey(columnName);
											if (flag)
											{
												this.PendingValueLists.h(columnName).TX(this.valueSeparator).TX(XmlUtil.ta(this.pathTracker.z(i)));
											}
											else
											{
												this.PendingValueLists.u(columnName, new TextBuilder(XmlUtil.ta(this.pathTracker.z(i))));
											}
										}
										else
										{
											flag = this.PendingTextValues.ContainsKey(columnName);
											if (flag)
											{
												this.PendingTextValues.h(columnName).TX(this.valueSeparator).TX(XmlUtil.ta(this.pathTracker.z(i)));
											}
											else
											{
												this.PendingTextValues.u(columnName, new TextBuilder(XmlUtil.ta(this.pathTracker.z(i))));
											}
										}
									}
									columnName = null;
								}
								else
								{
									flag = !(this.EmitIndexedNames && this.InRepeatScope);
									if (!flag)
									{
										// A generated attribute column is the element's column
										// plus "@" and the attribute name, for example
										// "item_2@id".
										columnName = this.BuildColumnName("/") + "@" + this.pathTracker.I(i);
										flag = !this.NamespaceEnabled || XmlUtil.te(this.NamespacePrefix);
										if (!flag)
										{
											columnName = this.NamespacePrefix + ":" + columnName;
										}
									}
								}
							}
						}
						flag = columnName != null;
						if (flag)
						{
							// Inside an alias scope, attributes reach only the XML writer, keyed
							// by the alias path plus "@name". In JSON format they are not written.
							flag = this.inAliasScope;
							if (flag)
							{
								flag = this.outputFormat.Equals(XmlRecordBuilder.XmlFormat);
								if (flag)
								{
									this.WriteAliasValue(this.aliasPathBuilder.ToString() + "@" + this.pathTracker.I(i), XmlUtil.ta(this.pathTracker.z(i)));
								}
							}
							else
							{
								this.SetNodeValue(this.ApplyDefaultNamespace(columnName), XmlUtil.ta(this.pathTracker.z(i)));
							}
						}
					}
				}
				catch (Exception ex)
				{
					this.LastError = ex;
				}
				this.TextContent.G(0);
			}
		}
		/// <summary>
		/// Values are placed while path and namePath still include this element. The builders are
		/// cut back only after that.
		/// </summary>
		public void EndElement(string namespaceUri, string name, string qualifiedName, bool empty)
		{
			bool flag = this.LastError == null;
			if (flag)
			{
				flag = (!this.TrackRepeats && !this.inAliasScope);
				if (!flag)
				{
					this.Depth--;
				}
				flag = (name.IndexOf(':') > 0);
				if (flag)
				{
					name = TextSlice.t(name, name.IndexOf(':') + 1);
				}
				string path = this.CurrentPathBuilder.ToString();
				string namePath = this.CurrentNamePathBuilder.ToString();
				try
				{
					// The column is chosen in this order: RepeatNameMap by full path, ElementMap
					// by name path, ElementAttributeMap by name path, RepeatNameMap by name path
					// inside the special scope, then a generated name. Map hits outside record
					// scope go into RepeatGroups instead.
					string columnName = null;
					flag = this.RepeatNameMap.ContainsKey(path);
					if (flag)
					{
						columnName = (string)this.RepeatNameMap.O(path);
						flag = !this.InRepeatScope;
						if (flag)
						{
							flag = !this.RepeatGroups.ContainsKey(columnName);
							if (flag)
							{
								this.RepeatGroups.u(columnName, new IndexStack<string>());
							}
							this.RepeatGroups.h(columnName).Add(this.TextContent.ToString());
							columnName = null;
						}
					}
					else
					{
						flag = this.ElementMap.ContainsKey(namePath);
						if (flag)
						{
							columnName = (string)this.ElementMap.O(namePath);
							flag = !this.InRepeatScope;
							if (flag)
							{
								flag = !this.RepeatGroups.ContainsKey(columnName);
								if (flag)
								{
									this.RepeatGroups.u(columnName, new IndexStack<string>());
								}
								this.RepeatGroups.h(columnName).Add(this.TextContent.ToString());
								columnName = null;
							}
						}
						else
						{
							flag = this.ElementAttributeMap.ContainsKey(namePath);
							if (flag)
							{
								columnName = (string)this.ElementAttributeMap.O(namePath);
								flag = this.InSpecialScope;
								if (flag)
								{
									flag = this.PendingAttributeValues.ContainsKey(columnName);
									if (flag)
									{
										this.PendingAttributeValues.h(columnName).TX(this.valueSeparator).TX(this.TextContent.ToString());
									}
									else
									{
										this.PendingAttributeValues.u(columnName, new TextBuilder(this.TextContent.ToString()));
									}
								}
								else
								{
									flag = !this.InRepeatScope;
									if (!flag)
									{
										flag = this.PendingValueLists.ContainsKey(columnName);
										if (flag)
										{
											this.PendingValueLists.h(columnName).TX(this.valueSeparator).TX(this.TextContent.ToString());
										}
										else
										{
											this.PendingValueLists.u(columnName, new TextBuilder(this.TextContent.ToString()));
										}
									}
									else
									{
										flag = this.PendingTextValues.ContainsKey(columnName);
										if (flag)
										{
											this.PendingTextValues.h(columnName).TX(this.valueSeparator).TX(this.TextContent.ToString());
										}
										else
										{
											this.PendingTextValues.u(columnName, new TextBuilder(this.TextContent.ToString()));
										}
									}
								}
								columnName = null;
							}
							else
							{
								flag = !(this.InSpecialScope && this.RepeatNameMap.ContainsKey(namePath));
								if (!flag)
								{
									columnName = (string)this.RepeatNameMap.O(namePath);
								}
								else
								{
									flag = !(this.EmitIndexedNames && this.InRepeatScope);
									if (!flag)
									{
										columnName = this.BuildColumnName("/");
										flag = this.TextContent.b() > 0 && this.TrackRepeats;
										if (flag)
										{
											// With repeats tracked, the "_n" suffix is removed from
											// element columns that carry text, so a repeated
											// element's text goes under the base column name.
											string suffix = "_" + XmlUtil.ts(this.RepeatIndex);
											flag = this.RepeatIndex > 0;
											if (flag)
											{
												columnName = TextSlice.t(columnName, 0, columnName.Length - suffix.Length);
											}
										}
										flag = !this.NamespaceEnabled || XmlUtil.te(this.NamespacePrefix);
										if (!flag)
										{
											columnName = this.NamespacePrefix + ":" + columnName;
										}
									}
								}
							}
						}
					}
					flag = this.inAliasScope;
					if (flag)
					{
						this.WriteAliasValue(this.aliasPathBuilder.ToString(), this.TextContent.ToString());
					}
					else
					{
						flag = columnName != null;
						if (flag)
						{
							this.SetNodeValue(this.ApplyDefaultNamespace(columnName), this.TextContent.ToString());
							// The column name is also written under "xml:repeatElementOrder", so
							// that entry holds the column most recently written for the node.
							this.SetNodeValue("xml:repeatElementOrder", columnName);
						}
					}
					// When the record element closes, PendingValueLists is written into the node,
					// record scope ends, and the node moves to CompletedNodes. If special-scope
					// nodes were queued, each is passed to XmlUtil.eI with CurrentNode and
					// completed in place of CurrentNode.
					flag = path.Equals(this.CurrentPath);
					if (flag)
					{
						flag = this.k();
						if (flag)
						{
							this.PendingValueLists = XmlBuilderBase.c(this.PendingValueLists);
						}
						MapCursor cursor = this.PendingValueLists.c();
						while (cursor.vU())
						{
							string key = (string)cursor.vr();
							this.SetNodeValue(key, this.PendingValueLists.h(key).ToString());
						}
						this.PendingValueLists.Clear();
						this.InRepeatScope = false;
						flag = this.PendingNodes.h() > 0;
						if (flag)
						{
							using (ListCursor<XmlElementNode> nodes = this.PendingNodes.q())
							{
								while (nodes.MoveNext())
								{
									XmlElementNode node = nodes.Current;
									XmlUtil.eI(this.CurrentNode, node, false);
									this.CompletedNodes.Add(node);
								}
							}
							this.PendingNodes = new ItemList<XmlElementNode>();
						}
						else
						{
							flag = !XmlUtil.te(this.PendingPath) && (this.CurrentPath + "/*").Equals(this.PendingPath);
							if (!flag)
							{
								this.CompletedNodes.Add(this.CurrentNode);
							}
						}
						this.CurrentNode = this.I(this.nodeFactory, this.CurrentNode);
						flag = XmlUtil.te(this.PendingPath);
						if (!flag)
						{
							this.CurrentPath = TextSlice.t(this.PendingPath, 0, this.PendingPath.Length - 2);
						}
					}
					else
					{
						// InSpecialScope is still true while the values are flushed, so
						// SetNodeValue writes them to PendingNode. The node is queued only after
						// that, and a new PendingNode is created.
						flag = namePath.Equals(this.SpecialPath);
						if (flag)
						{
							flag = this.k();
							if (flag)
							{
								this.PendingAttributeValues = XmlBuilderBase.c(this.PendingAttributeValues);
							}
							MapCursor cursor = this.PendingAttributeValues.c();
							while (cursor.vU())
							{
								string key = (string)cursor.vr();
								this.SetNodeValue(key, this.PendingAttributeValues.h(key).ToString());
							}
							this.PendingAttributeValues.Clear();
							this.InSpecialScope = false;
							this.PendingNodes.Add(this.PendingNode);
							this.PendingNode = this.I(this.nodeFactory, this.PendingNode);
						}
					}
				}
				catch (Exception ex)
				{
					this.LastError = ex;
				}
				// The name path is cut back only when its last segment equals the closing name.
				// Otherwise LastError records an unbalanced tag and the segment stays. The other
				// two builders are cut back in every case.
				int last = this.NamePathLengths.c() - 1;
				flag = !TextSlice.q(this.CurrentNamePathBuilder, this.NamePathLengths.W(last) + 1).Equals(name);
				if (!flag)
				{
					this.CurrentNamePathBuilder.G(this.NamePathLengths.W(last));
					this.NamePathLengths.u(last);
				}
				else
				{
					this.LastError = new XmlBuildException("RSBXmlBaseFireEndElement", "Unbalanced element tag: " + name);
				}
				last = this.DepthLengths.c() - 1;
				this.CurrentPathBuilder.G(this.DepthLengths.W(last));
				this.DepthLengths.u(last);
				last = this.IndexPathLengths.c() - 1;
				this.CurrentIndexPathBuilder.G(this.IndexPathLengths.W(last));
				this.IndexPathLengths.u(last);
				flag = this.inAliasScope;
				if (flag)
				{
					last = this.ScopeLengths.c() - 1;
					flag = last >= 0;
					if (flag)
					{
						this.aliasPathBuilder.G(this.ScopeLengths.W(last));
						this.ScopeLengths.u(last);
					}
				}
				// The prefix is cleared so that a following sibling without a prefix does not
				// inherit it.
				this.NamespacePrefix = "";
				this.TextContent.G(0);
			}
		}
		/// <summary>
		/// source is not used. The text is added without going through XmlUtil.ta.
		/// </summary>
		public void AddCharacters(string source, string text)
		{
			bool flag = this.LastError == null;
			if (flag)
			{
				this.TextContent.TX(text);
			}
		}
		/// <summary>
		/// The remaining handler events are accepted and ignored; records depend only on element
		/// start, text and element end.
		/// </summary>
		public void OnComment(string text)
		{
		}
		public void OnVersion(int version, string encoding)
		{
		}
		public void OnAttributeList(string name, string[] values)
		{
		}
		public void OnDoctype(string text)
		{
		}
		public void OnEndDocument(string text)
		{
		}
		public void OnStartDocument(string text)
		{
		}
		public void OnProcessingAttribute(string name, string value)
		{
		}
		public void OnEntity(string name)
		{
		}
		/// <summary>
		/// This returns the builder's own table, so changes made by the caller show up in later
		/// EmitRecords output.
		/// </summary>
		public LookupTable<string, IndexStack<string>> GetRepeatGroups()
		{
			LookupTable<string, IndexStack<string>> groups = this.RepeatGroups;
			return groups;
		}
		/// <summary>
		/// Unless k() is true, the name passes through XmlUtil.tM, and for a name such as
		/// "item_2@id" each side of the "@" passes through separately. A name that starts with "@"
		/// is handled as one plain name, because the check needs a position above 0.
		/// </summary>
		private void SetNodeValue(string name, string value)
		{
			XmlElementNode node = this.CurrentNode;
			bool flag = this.InSpecialScope;
			if (flag)
			{
				node = this.PendingNode;
			}
			flag = this.k();
			if (!flag)
			{
				flag = name.IndexOf('@') > 0;
				if (flag)
				{
					string[] array = XmlUtil.Fc(name, "@");
					TextBuilder builder = new TextBuilder();
					for (int i = 0; i < array.Length; i++)
					{
						builder.TX(XmlUtil.tM(array[i]));
						flag = (i < array.Length - 1);
						if (flag)
						{
							builder.TX("@");
						}
					}
					name = builder.ToString();
				}
				else
				{
					name = XmlUtil.tM(name);
				}
			}
			node.dJ(name, value);
		}
		private void WriteAliasValue(string path, string value)
		{
			int bracket = path.IndexOf('[', 1);
			int slash = path.IndexOf('/', 1);
			int at = path.IndexOf('@', 1);
			bool flag = bracket > 0 && (slash < 0 || bracket < slash);
			if (flag)
			{
				flag = (at > 0 && slash < 0);
				if (flag)
				{
					path = TextSlice.t(path, 0, bracket) + TextSlice.t(path, at);
				}
				else
				{
					path = TextSlice.t(path, 0, bracket) + ((slash > 0) ? TextSlice.t(path, slash) : "");
				}
			}
			flag = this.outputFormat.Equals(XmlRecordBuilder.XmlFormat);
			if (flag)
			{
				this.xmlMapWriter.W(path, value);
			}
			else
			{
				flag = this.outputFormat.Equals(XmlRecordBuilder.JsonFormat);
				if (flag)
				{
					this.jsonMapWriter.q(path, value);
				}
			}
			string text = this.CurrentNamePathBuilder.ToString();
			string text2 = this.CurrentIndexPathBuilder.ToString();
			// Once the alias element itself closes, which is a call whose path has no "@" after
			// position 0, the writer's full text becomes one value under the alias column and the
			// alias scope ends.
			flag = (this.InRepeatScope && (this.pathAliases.ContainsKey(text) || this.pathAliases.ContainsKey(text2)) && at < 0);
			if (flag)
			{
				flag = this.outputFormat.Equals(XmlRecordBuilder.XmlFormat);
				if (flag)
				{
					flag = this.pathAliases.ContainsKey(text);
					if (flag)
					{
						this.SetNodeValue((string)this.pathAliases.O(text), this.xmlMapWriter.ToString());
					}
					else
					{
						this.SetNodeValue((string)this.pathAliases.O(text2), this.xmlMapWriter.ToString());
					}
				}
				else
				{
					flag = this.outputFormat.Equals(XmlRecordBuilder.JsonFormat);
					if (flag)
					{
						flag = this.pathAliases.ContainsKey(text);
						if (flag)
						{
							this.SetNodeValue((string)this.pathAliases.O(text), this.jsonMapWriter.ToString());
						}
						else
						{
							this.SetNodeValue((string)this.pathAliases.O(text2), this.jsonMapWriter.ToString());
						}
					}
				}
				this.inAliasScope = false;
			}
		}
		public static string XmlFormat = "xml";
		public static string JsonFormat = "json";
		protected internal Exception LastError;
		protected internal ValueMap ElementMap = new ValueMap();
		/// <summary>
		/// Null until ConfigurePaths runs, and StartElement and EndElement read it without a null
		/// check.
		/// </summary>
		protected internal ValueMap RepeatNameMap;
		protected internal LookupTable<string, IndexStack<string>> RepeatGroups = new LookupTable<string, IndexStack<string>>();
		protected internal LookupTable<string, string> RootPaths = new LookupTable<string, string>();
		protected internal LookupTable<string, string> LeafPaths = new LookupTable<string, string>();
		protected internal ItemList<XmlElementNode> CompletedNodes = new ItemList<XmlElementNode>();
		protected internal ItemList<XmlElementNode> PendingNodes = new ItemList<XmlElementNode>();
		protected internal ItemList<ValueMap> ScopeAttributes = new ItemList<ValueMap>();
		protected internal int Depth = 0;
		protected internal TextBuilder CurrentPathBuilder = new TextBuilder(1024);
		protected internal TextBuilder CurrentNamePathBuilder = new TextBuilder(1024);
		protected internal TextBuilder CurrentIndexPathBuilder = new TextBuilder(1024);
		/// <summary>
		/// These three stacks grow in StartElement and shrink in EndElement, one entry per open
		/// element.
		/// </summary>
		protected internal IndexStack<int> DepthLengths = new IndexStack<int>();
		protected internal IndexStack<int> NamePathLengths = new IndexStack<int>();
		protected internal IndexStack<int> IndexPathLengths = new IndexStack<int>();
		protected internal string NamespacePrefix = "";
		protected internal int ChildCount = 0;
		protected internal int RepeatIndex = 0;
		protected internal bool InRepeatScope = false;
		protected internal bool InSpecialScope = false;
		public bool EmitIndexedNames = true;
		protected internal string OutputEncoding = "utf-8";
		protected internal TextBuilder TextContent = new TextBuilder();
		protected internal bool NamespaceEnabled = false;
		protected internal string DefaultNamespace = null;
		protected internal bool TrackRepeats = true;
		internal ValueMap ElementAttributeMap = new ValueMap();
		internal LookupTable<string, TextBuilder> PendingTextValues = new LookupTable<string, TextBuilder>();
		internal LookupTable<string, TextBuilder> PendingValueLists = new LookupTable<string, TextBuilder>();
		internal LookupTable<string, TextBuilder> PendingAttributeValues = new LookupTable<string, TextBuilder>();
		private string valueSeparator = ",";
		private char nameSeparator = '_';
		/// <summary>
		/// SetFormat only ever sets "xml" or "json". It decides which alias writer is created and
		/// which one WriteAliasValue uses.
		/// </summary>
		private string outputFormat = XmlRecordBuilder.XmlFormat;
		private ValueMap pathAliases = new ValueMap();
		private bool inAliasScope = false;
		private TextBuilder aliasPathBuilder = new TextBuilder(1024);
		protected internal XmlElementNode CurrentNode;
		protected internal XmlElementNode PendingNode;
		/// <summary>
		/// The path whose closing ends the current record, or the parent path between leaf records.
		/// </summary>
		protected internal string CurrentPath;
		protected internal string SpecialPath;
		protected internal string PendingPath;
		private XmlMapWriter xmlMapWriter;
		private JsonMapWriter jsonMapWriter;
		protected internal NodeFactory nodeFactory;
		internal PathTracker pathTracker;
		protected internal BuildCallback postBuildCallback;
		protected internal IndexStack<int> ScopeLengths = new IndexStack<int>();
	}
}
