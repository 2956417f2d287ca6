using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// A .NET stream adapter for JSON documents and streams
	/// </summary>
	internal class ColumnRowStream : JsonHandlerBase, IJsonSink, IJsonEvents
	{
		protected internal StringSet<string> Columns;
		/// <summary>
		/// The current path of the element in the nested json scheme
		/// </summary>
		protected internal string RowPath;
		/// <summary>
		/// The column path to be targeted - indicating that the target element should be encountered as one row
		/// </summary>
		protected internal string RootPath;
		/// <summary>
		/// The column name of the path being targeted
		/// </summary>
		protected internal string ColumnPrefix;
		/// <summary>
		/// The name of the column annotation attribute
		/// </summary>
		protected internal string ValueField;
		/// <summary>
		/// The columns that are identified as available to be emitted as part of the row
		/// </summary>
		protected internal NameValueMap ColumnMap;
		/// <summary>
		/// A mapping of targeted column names to actual column names
		/// </summary>
		protected internal NameValueMap NameMap;
		/// <summary>
		/// The owning json element for this stream
		/// </summary>
		private string OwnerName;
		/// <summary>
		/// The full owning json element name
		/// </summary>
		private string OwnerFullName;
		/// <summary>
		/// The flat buffer written to (attribute or column values)
		/// </summary>
		protected internal JsonPathState FlatWriter;
		protected internal JsonPathState IndexedWriter;
		/// <summary>
		/// The last recorded object key
		/// </summary>
		protected internal string CurrentKey;
		private PathCacheWriter PathCache;
		/// <summary>
		/// The last key/name encountered
		/// </summary>
		private string LastKey;
		/// <summary>
		/// The full current working element path
		/// </summary>
		protected internal QbXmlBuffer PathStack;
		private IntStack PathMarks;
		protected internal bool HasColumnMap;
		protected internal bool UseNameMap;
		private int RowMode;
		internal bool RowComplete;
		/// <summary>
		/// The current index in the column/attribute buffers
		/// </summary>
		internal int ColumnIndex;
		/// <summary>
		/// The position in the stream where a sub element target path has been encountered
		/// </summary>
		internal int NestedIndex;
		internal bool UsesAliases;
		/// <summary>
		/// A mapping of the actual column to row column names
		/// </summary>
		protected internal NameValueMap ColumnAliases;
		protected internal bool RowReady;
		protected internal RequestContext RowSource;
		/// <summary>
		/// The SAX style driver that can be implemented by other frameworks
		/// </summary>
		protected internal JsonReader TokenReader;
		/// <summary>
		/// The receiving implementation of the driver device
		/// </summary>
		protected internal RowReceiver RowSink;
		protected internal bool IsObjectStart;
		/// <summary>
		/// if the element at the 0th position is an array
		/// </summary>
		protected internal bool IsArrayStart;
		/// <summary>
		/// Receives parsable character arrays - we will get them handed off to our driver here
		/// </summary>
		/// <param name="ch"> the array of characters assumed to be sent as valid json </param>
		/// <param name="start"> the starting index within that array </param>
		/// <param name="length"> the length for the end of the usable data beyond the start position </param>
		public void WriteChars(char[] ch, int start, int length)
		{
			ResetState();
			ConfigureReader();
			try
			{
				TokenReader.Parse(ch, start, length);
			}
			catch (System.Exception ex)
			{
				// Parse errors saying "Invalid JSON" are reported as a response that was not JSON;
				// all other errors become a plain 500 error.
				bool flag = !(StringHelper2.GetMessage(ex).Contains("Invalid JSON"));
				if (!flag)
				{
				    string code = "500";
				    string format = "{0} Expected json, but could not parse the response.";
			        object[] args = new object[1];
				    args[0] = StringHelper2.GetMessage(ex);
                    throw ErrorFactory.Create(code, format, args);
				}
				throw new QbException("500", StringHelper2.GetMessage(ex));
			}
		}

		/// <summary>
		/// Drops buffered indexed rows and resets state, so anything not flushed before this call
		/// is discarded.
		/// </summary>
		public void FinishRow()
		{
			IndexedWriter.Clear();
			ResetState();
		}

		public virtual void SetColumnMap(NameValueMap columnMap)
		{
		    ColumnMap = this.NormalizeMap(columnMap, LowerCaseKeys);
			// HasColumnMap follows the map passed in, so a null or empty map turns column-map
			// lookups off.
			HasColumnMap = (columnMap != null && columnMap.Count() > 0);
		}

		/// <summary>
		/// Processes the arrival of a json key
		/// </summary>
		/// <param name="key"> the declared json key </param>
		public virtual void SetValue(string key)
		{
			bool flag = Error == null;
			if (!flag)
			{
				return;
			}
		    try
			{
				// In reader state 5 the key is cleared; in state 2 it is normalized; otherwise it
				// is kept as given.
				flag = !(TokenReader.State() == 5);
				if (!flag)
				{
					CurrentKey = null;
				}
				else
				{
					flag = !(TokenReader.State() == 2);
					if (!flag)
					{
						CurrentKey = StringHelper2.Normalize(key, true);
					}
					else
					{
						CurrentKey = key;
					}
				}
				flag = PathCache.IsIdle();
				if (!flag)
				{
					LastKey = key;
				}
				RowReady = false;
			}
		    catch (System.Exception ex)
			{
				Error = ex;
			}
		}
		/// <summary>
		/// Processes the arrival of a json element header
		/// </summary>
		/// <param name="token"> the json element name </param>
		public virtual void OnStartElement(string token)
		{
			string path;
			bool flag = Error == null;
			if (!flag)
			{
				return;
			}
		    RowReady = false;
			try
			{
			    IsObjectStart = false;
				IsArrayStart = false;
				flag = !token.Equals("{");
				if (!flag)
				{
					IsObjectStart = true;
				}
				else
				{
					flag = !token.Equals("[");
					if (!flag)
					{
						IsArrayStart = true;
					}
					else
					{
						// Only named tokens extend the path; brackets are tracked by the flags
						// instead.
						this.PushToken("/" + token);
					}
				}
				flag = !IsObjectStart && !IsArrayStart;
				if (!flag)
				{
					// On a new container, finished attribute rows are flushed first, or indexed
					// rows once the indexed writer has gone idle.
					flag = FlatWriter.IsActive() || RowComplete;
					if (!flag)
					{
						this.FlushAttributes();
					}
					else
					{
						flag = IndexedWriter.IsActive();
						if (!flag)
						{
							FlushRows();
						}
					}
					path = PathStack.ToString();
					// Reaching RowPath before the row is complete starts the flat attribute frame
					// at that path.
					flag = RowComplete || !RowPath.Equals(path);
					if (!flag)
					{
						FlatWriter.Begin(path);
					}
					else
					{
						flag = !UsesAliases;
						if (!flag)
						{
							path = ResolveColumnPath(path);
						}
						flag = !ColumnPrefix.Equals(path);
						if (!flag)
						{
							IndexedWriter.Begin(path);
							// NestedIndex points at the reader level holding the target's array
							// index; an object start is one level deeper, so it steps back one.
							NestedIndex = TokenReader.Depth() - 1;
							flag = !IsObjectStart;
							if (!flag)
							{
								NestedIndex--;
							}
							// A target that is an array element is captured whole and gets the
							// next column index.
							flag = !PathCache.IsIdle() || !JsonHandlerBase.IsArrayElement(TokenReader, TokenReader.Depth() - 1);
							if (!flag)
							{
								PathCache.Start(path);
								ColumnIndex++;
							}
							flag = RowComplete;
							if (!flag)
							{
								RowMode = UnsetWidth;
							}
						}
					}
					// An array opening inside an active indexed target marks that a row may be
					// emitted when it closes.
					flag = !IsArrayStart || !IndexedWriter.IsActive();
					if (!flag)
					{
						RowReady = true;
					}
					flag = PathCache.IsIdle();
					if (!flag)
					{
						flag = !IsArrayStart;
						if (!flag)
						{
							PathCache.OpenArray(TokenReader.TokenAt(TokenReader.Depth() - 2));
						}
						else
						{
							flag = !IsObjectStart;
							if (!flag)
							{
								PathCache.OpenObject(TokenReader.TokenAt(TokenReader.Depth() - 2));
							}
						}
					}
				}
				CurrentKey = null;
			}
		    catch (System.Exception ex)
			{
				Error = ex;
			}
		}
		/// <summary>
		/// Processes the end of a json element
		/// </summary>
		/// <param name="wrapUp"> the name of the closing element </param>
		public virtual void OnEndElement(string wrapUp)
		{
			bool closed;
			int level;
			System.Exception error;
			string path;
			bool written;
			bool flag = Error == null;
			if (!flag)
			{
				return;
			}
		    closed = false;
			// Depth minus one is the level of the element being closed; level 0 is the document
			// root.
			level = TokenReader.Depth() - 1;
			try
			{
				flag = PathCache.IsIdle();
				if (!flag)
				{
					flag = !wrapUp.Equals("]");
					if (!flag)
					{
						PathCache.CloseArray();
						flag = !PathCache.IsComplete();
						if (!flag)
						{
							WriteColumnValue(PathCache.Path(), PathCache.Text());
							PathCache.Reset();
							// A finished capture is written as one column value and returns early,
							// skipping the path handling below.
							return;
						}
					}
					else
					{
					    flag = !wrapUp.Equals("}");
						if (!flag)
						{
							PathCache.CloseObject();
							flag = !PathCache.IsComplete();
							if (!flag)
							{
								WriteColumnValue(PathCache.Path(), PathCache.Text());
								PathCache.Reset();
								return;
							}
						}
						else
						{
						    flag = !StringHelper2.IsNullOrEmpty(wrapUp) && (TokenReader.State() == 0 || TokenReader.State() == 1);
							if (!flag)
							{
                                flag = PathCache.IsComplete();
								if (!flag)
								{
									PathCache.AddValue(wrapUp, LastKey);
								}
							}
						}
					}
				}
			}
		    catch (System.Exception ex)
			{
				error = ex;
				Error = error;
			}
			finally
			{
				LastKey = null;
			}
		    path = PathStack.ToString();
			// Container ends and any end at the root take the first branch; scalar ends take the
			// second.
			flag = !wrapUp.Equals("}") && !wrapUp.Equals("]") && !(level == 0);
			if (!flag)
			{
				try
				{
					flag = !FlatWriter.IsActive() || !path.Equals(FlatWriter.Path());
					if (!flag)
					{
						FlatWriter.End();
						this.FlushAttributes();
						// An empty RootPath or one equal to RowPath means the attribute frame was
						// the row, so the row pass is complete.
						flag = !StringHelper2.IsNullOrEmpty(RootPath) && !RootPath.Equals(RowPath);
						if (!flag)
						{
							RowComplete = true;
						}
					}
					else
					{
						flag = !IndexedWriter.IsActive() || (!UsesAliases || !StringHelper2.StartsWith(IndexedWriter.Path(), path + "/" + JsonHandlerBase.WildcardSegment)) && !IndexedWriter.Path().Equals(path);
						if (!flag)
						{
							// With a ValueField, a closing object only moves the column index
							// forward, writing a null value up to the array index at NestedIndex
							// so skipped columns stay aligned.
							flag = !StringHelper2.IsNullOrEmpty(ValueField) && wrapUp.Equals("}");
							if (!flag)
							{
								IndexedWriter.End();
								ColumnIndex = -1;
								// A row is only advanced on array close when a row is ready, the
								// writer is idle, it has data, and the level is not a key level.
								flag = !RowReady || IndexedWriter.IsActive() || !IndexedWriter.HasRow() || JsonHandlerBase.IsKeyLevel(TokenReader, level);
								if (!flag)
								{
									IndexedWriter.NextRow();
								}
							}
							else
							{
							    flag = ColumnIndex >= TokenReader.IndexAt(NestedIndex);
								if (!flag)
								{
									ColumnIndex++;
									WriteColumnValue(ValueField, null);
								}
							}
						}
						else
						{
						    flag = !FlatWriter.HasRow();
							if (!flag)
							{
								this.FlushAttributes();
							}
						}
					}
					RowReady = false;
					flag = !(level == 0);
					if (!flag)
					{
						// At the root all remaining rows are flushed and the last path token
						// removed.
						FlushRows();
						PopToken();
					}
				}
		        catch (System.Exception ex)
				{
					error = ex;
					Error = error;
				}
			}
			else
			{
			    // An empty token means an array item ended, not a keyed value.
			    flag = !StringHelper2.IsNullOrEmpty(wrapUp);
				if (!flag)
				{
					closed = true;
					flag = !FlatWriter.IsActive() || !path.Equals(FlatWriter.Path());
					if (!flag)
					{
						try
						{
							FlatWriter.End();
							this.FlushAttributes();
							// Restarts the frame at the same path so each array item flushes as
							// its own attribute row.
							FlatWriter.Begin(path);
						}
						catch (System.Exception ex)
						{
							error = ex;
							Error = error;
						}
					}
					else
					{
					    flag = !IndexedWriter.IsActive();
						if (!flag)
						{
							ColumnIndex++;
						}
					}
				}
				else
				{
				    flag = !IndexedWriter.IsActive() || StringHelper2.IsNullOrEmpty(ValueField);
					if (!flag)
					{
						flag = !UsesAliases || !StringHelper2.StartsWith(ValueField, path);
						if (!flag)
						{
							ColumnIndex++;
						}
						else
						{
						    flag = !ValueField.Equals(path);
							if (!flag)
							{
								ColumnIndex++;
							}
							else
							{
								// Keyed values that are not the ValueField are dropped while
								// indexed output is active.
								PopToken();
								return;
							}
						}
					}
				}
				flag = RowComplete || closed || !path.Equals(RowPath);
				if (!flag)
				{
					flag = FlatWriter.IsActive() || Columns.Count() != 0;
					if (!flag)
					{
						// A row path with no values gets its last segment cut off, e.g. "/a/b"
						// becomes "/a", and the frame begins there.
						RowPath = StringHelper.Substring(RowPath, 0, RowPath.LastIndexOf('/'));
						FlatWriter.Begin(RowPath);
					}
					else
					{
						RowComplete = true;
					}

				}
				flag = closed || (TokenReader.State() != 1 && TokenReader.State() != 0);
				if (!flag)
				{
					PopToken();
				}
				else
				{
					try
					{
						written = this.WriteCurrentValue();
						flag = !written || PathCache.IsIdle();
						if (!flag)
						{
							PathCache.Reset();
						}
					}
				    catch (System.Exception ex)
					{
						error = ex;
						Error = error;
					}
					this.CurrentKey = null;
					// Array items do not pop the path, since the item pushed no token.
					flag = closed && TokenReader.TokenAt(level).Equals("[");
					if (!flag)
					{
						PopToken();
					}
				}
			}
		}
		public void OnNumber(int index, string value)
		{
		}
		public void OnString(string value)
		{
		}
		public void OnKey(string key)
		{
		}
		/// <summary>
		/// Processes the null event aside from a json key
		/// </summary>
		public void OnNull()
		{
		}
		public void OnBoolean()
		{
		}
		/// <summary>
		/// Updates the content of the attribute data to respect the position of the elements that are currently in play
		/// </summary>
		protected internal virtual bool WriteCurrentValue()
		{
			bool written = WriteColumnValue(PathStack.ToString(), CurrentKey);
			return written;
		}
		/// <summary>
		/// Updates the content of the attribute data to respect the position of the elements that are currently in play
		/// </summary>
		protected internal virtual bool WriteColumnValue(string path, string value)
		{
			string name;
			bool written;
			bool flag = !FlatWriter.IsActive();
			if (!flag)
			{
				// Only the value at RootPath is taken as a column name; it is mapped or prefixed
				// with OwnerFullName and recorded in Columns.
				flag = !RootPath.Equals(path);
				if (!flag)
				{
					name = CurrentKey;
					flag = !UseNameMap || !NameMap.ContainsKey(name);
					if (!flag)
					{
					    name = (string)NameMap.Get(name);
					}
					else
					{
						flag = StringHelper2.IsNullOrEmpty(OwnerFullName);
						if (!flag)
						{
							name = OwnerFullName + ":" + name;
						}
					}
					Columns.Add(name);
					FlatWriter.PutNamed(path, OwnerName, name);
					written = true;
				}
				else
				{
				    FlatWriter.Put(path, value);
					written = true;
				}
			}
			else
			{
			    // Paths named in the column map go straight into the indexed writer under the
			    // mapped name.
			    flag = !HasColumnMap || !ColumnMap.ContainsKey(path);
				if (!flag)
				{
				    IndexedWriter.PutNamed(path, (string)ColumnMap.Get(path), value);
					written = true;
				}
				else
				{
				    // Nothing is written while a capture is still open; the value arrives later as
				    // whole captured text.
				    flag = !IndexedWriter.IsActive() || !PathCache.IsIdle() && !PathCache.IsComplete();
					if (!flag)
					{
						flag = RowComplete;
						if (!flag)
						{
							IndexedWriter.Put(path + "[" + ColumnIndex + "]", value);
						}
						else
						{
						    // ColumnIndex must lie in 0 to Columns.Count() - 1, e.g. 3 names allow
						    // 0, 1 or 2.
						    flag = ColumnIndex >= 0 && ColumnIndex < Columns.Count();
							if (!flag)
							{
								throw new QbException("JsonStreamRow", "Invalid column index (" + ColumnIndex + ") for the identified columns (size = " + Columns.Count() + ").");
							}
							flag = !UsesAliases || StringHelper2.IsNullOrEmpty(ValueField);
							if (!flag)
							{
								IndexedWriter.PutNamed(ValueField + "[" + ColumnIndex + "]", Columns.Get(ColumnIndex), value);
							}
							else
							{
								IndexedWriter.PutNamed(path + "[" + ColumnIndex + "]", Columns.Get(ColumnIndex), value);
							}
						}
						written = true;
					}
					else
					{
					    written = false;
					}
				}
			}
			return written;
		}
		/// <summary>
		/// adds the fragment to the full element path
		/// </summary>
		/// <param name="pathFragment"> the fragment to be added </param>
		protected internal void PushToken(string pathFragment)
		{
			PathMarks.Push(PathStack.Length());
			PathStack.Append(pathFragment);
		}
		/// <summary>
		/// removed the last element from the full element path
		/// </summary>
		protected internal void PopToken()
		{
			PathStack.SetLength(PathMarks.Pop());
		}
		/// <summary>
		/// finish building the attribute frame
		/// </summary>
		private void FlushAttributes()
		{
			// Each buffered attribute row goes to the sink, or is committed to RowSource when
			// there is no sink.
			while (FlatWriter.HasRow())
			{
				IStringStore record = RowSource.NewRecord();
				record.SetReady(true);
				record.SetValues(FlatWriter.NextRow());
				record.SetColumns(FlatWriter.ColumnPositions());
				bool noSink = RowSink == null;
				if (!noSink)
				{
					RowSink.ReceiveAttributes(RowSource);
				}
				else
				{
					RowSource.Commit();
				}
			}
		}
		/// <summary>
		/// finish building the column buffer
		/// </summary>
		private void FlushRows()
		{
			IStringStore record;
			NameValueMap positions;
			int index;
			IBoxedValue keys;
			string key;
			string column;
			// Indexed rows wait until the column names are known, which RowComplete marks.
			bool flag = RowComplete;
			if (!flag)
			{
				return;
			}
			while (IndexedWriter.HasRow())
			{
				record = RowSource.NewRecord();
				record.SetReady(true);
				record.SetValues(IndexedWriter.NextRow());
				// In RowMode UnsetWidth the column positions are rebuilt from Columns and extra
				// column-map entries, then given to both the record and the writer.
				flag = !(RowMode == UnsetWidth);
				if (!flag)
				{
					positions = new NameValueMap();
					for (index = 0; index < Columns.Count(); index++)
					{
						positions.Put(Columns.Get(index), index);
					}
					flag = !HasColumnMap || !(IndexedWriter.ColumnPositions().Count() > Columns.Count());
					if (!flag)
					{
						keys = ColumnMap.Keys();
						while (keys.MoveNext())
						{
							key = (string)keys.Current();
							column = LowerCaseKeys ? ((string)ColumnMap.Get(key)).ToLower() : (string)ColumnMap.Get(key);
							flag = !IndexedWriter.ColumnPositions().ContainsKey(column);
							if (!flag)
							{
								positions.Put(column, (int)IndexedWriter.ColumnPositions().Get(column));
							}
						}
					}
					record.SetColumns(positions);
					IndexedWriter.SetColumns(positions);
				}
				record.SetColumns(IndexedWriter.ColumnPositions());
				flag = RowSink == null;
				if (!flag)
				{
					RowSink.ReceiveRow(RowSource);
				}
				else
				{
					RowSource.Commit();
				}
			}
		}
		/// <summary>
		/// Translates the path into the actual element/object name
		/// </summary>
		private string ResolveColumnPath(string path)
		{
			string resolved;
			bool flag = !ColumnAliases.ContainsKey(path);
			if (!flag)
			{
				resolved = (string)ColumnAliases.Get(path);
			}
			else
			{
				// Unmatched paths resolve to the empty string, which never equals ColumnPrefix.
				resolved = "";
				flag = !StringHelper2.StartsWith(ColumnPrefix, path);
				if (!flag)
				{
					// A prefix ending in the wildcard only matches paths that MatchesPath accepts;
					// a match is cached in ColumnAliases.
					flag = ColumnPrefix.EndsWith(JsonHandlerBase.WildcardSegment) && !MatchesPath(path, ColumnPrefix);
					if (!flag)
					{
						ColumnAliases.Put(path, ColumnPrefix);
						resolved = ColumnPrefix;
					}
				}
			}
			return resolved;
		}
		/// <summary>
		/// Correct some inabilities of the .NET framework classes and interfaces
		/// </summary>
		/// <param name="cbuf">
		///  the char array data
		///  </param>
		public void WriteAllChars(char[] cbuf)
		{
			this.WriteChars(cbuf, 0, cbuf.Length);
		}
		/// <summary>
		/// Correct some inabilities of the .NET framework classes and interfaces
		/// </summary>
		/// <param name="cbuf">
		///  the char array data
		///  </param>
		/// <param name="off">
		///  incremental position of char start </param>
		/// <param name="len">
		///  incremental length of data
		///  </param>
		public void WriteCharRange(char[] cbuf, int off, int len)
		{
			this.WriteChars(cbuf, off, len);
		}
		public void OnDocumentEnd()
		{
		}
		/// <summary>
		/// A close out is needed here </summary>
		public void FinishDocument()
		{
			this.FinishRow();
		}
		public static string ColumnNameKey = "columnname";
		public static int DefaultOffset = 0;
		public static int UnsetWidth = 1;
	}
}
