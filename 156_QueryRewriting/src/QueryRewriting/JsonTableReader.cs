/*
 * Turns streamed JSON text into result rows. Write2 feeds character chunks to JsonReader, whose
 * callbacks (BeginElement, WriteValue, WriteText) keep the current path in TextBuffer and route
 * values by that path. Objects at BasePath are gathered by ObjectWriter, where entries at RowPath
 * supply column names. Arrays at ArrayPath are gathered by ColumnWriter as indexed cells, with
 * ColumnIndex counting items. EmitRow and EmitColumnRows drain finished rows into ResultSink,
 * committing each directly or handing it to RowConsumer. A callback exception is stored in
 * pendingError, which makes later callbacks return at once; Write2 and CompleteRow call
 * ThrowIfError first.
 */
using System;
namespace QueryRewriting
{
	internal class JsonTableReader : JsonSerializerBase, ICharSink, IJsonStateSink
	{
		private const int TokenObject = 0;

		private const int TokenArray = 1;

		private const int TokenString = 2;

		private const int TokenNull = 5;

		protected internal ColumnList<string> ColumnNames;
		
		protected internal string BasePath;
		
		protected internal string RowPath;
		
		protected internal string ArrayPath;
		
		protected internal string CurrentColumn;
		
		protected internal KeyMap ColumnMappings;
		
		protected internal KeyMap ColumnAliases;
		
		private string nameColumn;
		
		private string namePrefix;
		
		protected internal bool CaseInsensitive;
		
		protected internal OutputState ObjectWriter;
		
		protected internal OutputState ColumnWriter;
		
		protected internal string CurrentName;
		
		private ParseFrameStack frames;
		
		private string pendingName;
		
		protected internal PathBuilder TextBuffer;
		
		protected internal bool HasColumnMap;
		
		protected internal bool UseAliases;
		
		private bool reopenObjects;
		
		private int state;
		
		protected internal bool SuppressWrite;
		
		protected internal int ColumnIndex;
		
		internal int RowDepth;
		
		internal bool UseRowNodes;
		
		protected internal KeyMap ResolvedPaths;
		
		protected internal bool HasPendingRow;
		
		protected internal RequestContext ResultSink;
		
		protected internal JsonReader JsonReader;
		
		protected internal IVisitorAcceptor2 RowConsumer;
		
		private JsonFormatter formatter;
		
		protected internal bool IsObjectStart;
		
		protected internal bool IsArrayStart;

		/// <summary>
		/// A parse failure whose message contains "Invalid JSON" becomes an InvalidData error that
		/// says the response could not be parsed; any other failure goes through ConvertToBase.
		/// </summary>
		public void Write2(char[] buffer, int offset, int count)
		{
			ThrowIfError();
			this.ValidateJsonMarkup();
			try
			{
				JsonReader.Write(buffer, offset, count);
			}
			catch (Exception ex)
			{
				string message = StringUtil2.GetMessage(ex);
				if (message.Contains("Invalid JSON"))
				{
					throw ErrorResources.CreateException(ErrorCode.InvalidData, 327685, "{0} Expected json, but could not parse the response.", message);
				}
				throw ExceptionConverter.ConvertToBase(ex);
			}
		}

		/// <summary>
		/// Finishes the column writer before surfacing any error a callback stored, so a late error
		/// from that last step is still reported.
		/// </summary>
		public void CompleteRow()
		{
			ColumnWriter.Finish();
			ThrowIfError();
		}

		/// <summary>
		/// HasColumnMap is true only for a non-null, nonempty map, and WriteValue checks this flag
		/// before looking up ColumnMappings.
		/// </summary>
		public virtual void SetColumnMap(KeyMap map)
		{
			ColumnMappings = this.BuildPathMap(map, validateOnLoad, CaseInsensitive);
			HasColumnMap = map != null && map.Count() > 0;
		}

		/// <summary>
		/// CurrentName becomes null for a JSON null token, the formatted name for a string token,
		/// and the raw name otherwise. pendingName is kept only while frames exist, so that
		/// WriteText can tag frame updates with it.
		/// </summary>
		public virtual void BeginElement(string name)
		{
			if (pendingError != null)
			{
				return;
			}
			try
			{
				int token = JsonReader.GetTokenType();
				if (token == TokenNull)
				{
					CurrentName = null;
				}
				else if (token == TokenString)
				{
					CurrentName = formatter.Format(name, true);
				}
				else
				{
					CurrentName = name;
				}
				if (!frames.IsEmpty())
				{
					pendingName = name;
				}
				HasPendingRow = false;
			}
			catch (Exception ex)
			{
				pendingError = ex;
			}
		}

		public virtual void WriteValue(string value)
		{
			if (pendingError != null)
			{
				return;
			}
			HasPendingRow = false;
			try
			{
				IsObjectStart = false;
				IsArrayStart = false;
				// Only "{" and "[" mark a container start; any other value is appended to
				// TextBuffer as a path segment.
				if (value.Equals("{"))
				{
					IsObjectStart = true;
				}
				else if (value.Equals("["))
				{
					IsArrayStart = true;
				}
				else
				{
					TextBuffer.AppendSegment(value);
				}
				if (IsObjectStart || IsArrayStart)
				{
					// Before a new container opens, rows that are already complete are flushed:
					// object rows when ObjectWriter is idle and writes are not suppressed,
					// otherwise column rows when ColumnWriter is idle.
					if (!ObjectWriter.IsActive() && !SuppressWrite)
					{
						EmitRow();
					}
					else if (!ColumnWriter.IsActive())
					{
						EmitColumnRows();
					}
					string path = TextBuffer.ToString();
					// An exact BasePath match starts object gathering. Otherwise, with
					// UseRowNodes, the path is first mapped through ResolveArrayPath, which
					// returns "" when it does not match, and only then compared with ArrayPath.
					if (!SuppressWrite && PathBuilder.IsExactMatch(BasePath, path))
					{
						ObjectWriter.Open(path);
					}
					else
					{
						if (UseRowNodes)
						{
							path = ResolveArrayPath(path);
						}
						if (PathBuilder.IsExactMatch(ArrayPath, path))
						{
							ColumnWriter.Open(path);
							// RowDepth is the reader depth minus one, and one less again for an
							// object start. For example, depth 3 gives 2 for "[" and 1 for "{".
							// The "}" handling in WriteText reads the item count at this depth.
							RowDepth = JsonReader.GetDepth() - 1;
							if (IsObjectStart)
							{
								RowDepth--;
							}
							// A frame is pushed only when none exists yet and
							// IsTwoAfterOpenBracket holds one level up; ColumnIndex advances with
							// it.
							if (frames.IsEmpty() && JsonSerializerBase.IsTwoAfterOpenBracket(JsonReader, JsonReader.GetDepth() - 1))
							{
								frames.Push(path);
								ColumnIndex++;
							}
							if (!SuppressWrite)
							{
								// StateMatched makes EmitColumnRows rebuild the column map from
								// ColumnNames.
								state = StateMatched;
							}
						}
					}
					if (IsArrayStart)
					{
						// HasPendingRow stays set only until the next BeginElement, WriteValue or
						// close handling in WriteText, which uses it to take a leftover row.
						HasPendingRow = true;
					}
					if (!frames.IsEmpty())
					{
						if (IsArrayStart)
						{
							// Every open frame is updated with the key resolved two levels above
							// the current depth.
							frames.SetOnAll(JsonSerializerBase.ResolveKey(JsonReader, JsonReader.GetDepth() - 2, null));
						}
						else if (IsObjectStart)
						{
							frames.ApplyToAll(JsonSerializerBase.ResolveKey(JsonReader, JsonReader.GetDepth() - 2, null));
						}
					}
				}
				// CurrentName is cleared so that the next scalar does not inherit a container's
				// name.
				CurrentName = null;
			}
			catch (Exception ex)
			{
				pendingError = ex;
			}
		}

		public virtual void WriteText(string text)
		{
			if (pendingError != null)
			{
				return;
			}
			bool handled = false;
			int depth = JsonReader.GetDepth() - 1;
			try
			{
				if (!frames.IsEmpty())
				{
					// A closing "]" or "}" first settles all frames. If the current frame is set,
					// its value is written and popped, and the method returns without popping
					// TextBuffer.
					if (text.Equals("]"))
					{
						frames.FlushAll();
						if (frames.IsCurrentSet())
						{
							WriteValue(frames.CurrentValue(), frames.CurrentText());
							frames.Pop();
							return;
						}
					}
					else if (text.Equals("}"))
					{
						frames.CloseAll();
						if (frames.IsCurrentSet())
						{
							WriteValue(frames.CurrentValue(), frames.CurrentText());
							frames.Pop();
							return;
						}
					}
					else
					{
						int token = JsonReader.GetTokenType();
						// Empty or scalar text updates the frames, tagged with pendingName, only
						// while the current frame is still unset.
						if (StringUtil2.IsNullOrEmpty(text) || (token != TokenObject && token != TokenArray))
						{
							if (!frames.IsCurrentSet())
							{
								frames.UpdateAll(text, pendingName);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				pendingError = ex;
			}
			finally
			{
				// pendingName is cleared even on failure, so it applies only to the first text
				// after its BeginElement.
				pendingName = null;
			}
			string path = TextBuffer.ToString();
			// A closing token, or any text at depth 0, ends a container; this branch always
			// returns after it.
			if (text.Equals("}") || text.Equals("]") || depth == 0)
			{
				try
				{
					// When ObjectWriter's own path closes, its rows are emitted. If reopenObjects
					// is set, gathering reopens on the same path when IsTwoAfterOpenBracket holds;
					// otherwise further writes are suppressed.
					if (ObjectWriter.IsActive() && PathBuilder.IsExactMatch(path, ObjectWriter.GetPath()))
					{
						ObjectWriter.Close();
						if (HasPendingRow && !ObjectWriter.IsActive() && ObjectWriter.HasRows() && !JsonSerializerBase.IsAfterOpenBracket(JsonReader, depth))
						{
							SuppressWrite = true;
							ObjectWriter.TakeRow();
						}
						EmitRow();
						if (reopenObjects)
						{
							if (JsonSerializerBase.IsTwoAfterOpenBracket(JsonReader, depth))
							{
								ObjectWriter.Open(path);
							}
							else
							{
								SuppressWrite = true;
							}
						}
					}
					else if (ColumnWriter.IsActive() && ((UseRowNodes && StringUtil2.LikeMatch(ColumnWriter.GetPath(), path + "/" + JsonSerializerBase.LikeWildcard, true)) || PathBuilder.IsExactMatch(ColumnWriter.GetPath(), path)))
					{
						// A "}" inside a named column stays in the same row and writes a null for
						// each column index up to the item count at RowDepth. Anything else ends the
						// row and resets ColumnIndex to -1.
						if (StringUtil2.IsNullOrEmpty(CurrentColumn) || !text.Equals("}"))
						{
							ColumnWriter.Close();
							ColumnIndex = -1;
							if (HasPendingRow && !ColumnWriter.IsActive() && ColumnWriter.HasRows() && !JsonSerializerBase.IsAfterOpenBracket(JsonReader, depth))
							{
								ColumnWriter.TakeRow();
							}
						}
						else
						{
							while (ColumnIndex < JsonReader.GetItemCount(RowDepth))
							{
								ColumnIndex++;
								WriteValue(CurrentColumn, null);
							}
						}
					}
					else if (ObjectWriter.HasRows())
					{
						EmitRow();
					}
					HasPendingRow = false;
					// At the top level, any remaining column rows are flushed and the path segment
					// is popped.
					if (depth == 0)
					{
						EmitColumnRows();
						TextBuffer.PopLength();
					}
				}
				catch (Exception ex)
				{
					pendingError = ex;
				}
				return;
			}
			// For empty text at ObjectWriter's path, closing and reopening the writer emits the
			// row so far and starts the next one. In an active column writer, empty text only
			// advances ColumnIndex.
			if (StringUtil2.IsNullOrEmpty(text))
			{
				handled = true;
				if (ObjectWriter.IsActive() && PathBuilder.IsExactMatch(path, ObjectWriter.GetPath()))
				{
					try
					{
						ObjectWriter.Close();
						EmitRow();
						ObjectWriter.Open(path);
					}
					catch (Exception ex)
					{
						pendingError = ex;
					}
				}
				else if (ColumnWriter.IsActive() && (frames.IsEmpty() || frames.IsCurrentSet()))
				{
					ColumnIndex++;
				}
			}
			else if (ColumnWriter.IsActive() && !StringUtil2.IsNullOrEmpty(CurrentColumn))
			{
				if (UseRowNodes && StringUtil2.LikeMatch(CurrentColumn, path, true))
				{
					ColumnIndex++;
				}
				else if (PathBuilder.IsExactMatch(CurrentColumn, path))
				{
					ColumnIndex++;
				}
				else
				{
					TextBuffer.PopLength();
					return;
				}
			}
			// On the first text exactly at BasePath with no object open and no column names yet,
			// BasePath is cut to the part before its last '/' and gathering opens there. For
			// example, "/a/b" becomes "/a". Any later match suppresses writes instead.
			if (!SuppressWrite && !handled && PathBuilder.IsExactMatch(path, BasePath))
			{
				if (!ObjectWriter.IsActive() && ColumnNames.Count() == 0)
				{
					BasePath = StringHelper.Substring(BasePath, 0, BasePath.LastIndexOf('/'));
					ObjectWriter.Open(BasePath);
				}
				else
				{
					SuppressWrite = true;
				}
			}
			int tokenType = JsonReader.GetTokenType();
			// Container tokens only pop their path segment. Other text is written, and a
			// successful write pops one frame.
			if (!handled && (tokenType == TokenArray || tokenType == TokenObject))
			{
				TextBuffer.PopLength();
			}
			else
			{
				try
				{
					bool written = WriteCurrentValue();
					if (written && !frames.IsEmpty())
					{
						frames.Pop();
					}
				}
				catch (Exception ex)
				{
					pendingError = ex;
				}
				CurrentName = null;
				// The segment is kept only for empty text whose token at this depth is "[", so the
				// array's items keep sharing its path.
				if (!handled || !JsonReader.GetToken(depth).Equals("["))
				{
					TextBuffer.PopLength();
				}
			}
		}

		/// <summary>
		/// These sink callbacks have no work in this reader and are left empty.
		/// </summary>
		public void WriteAttribute(int index, string value)
		{
		}

		public void WriteRaw(string value)
		{
		}

		public void WriteName(string name)
		{
		}

		public void EndElement()
		{
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Writes CurrentName as the value at the current TextBuffer path.
		/// </summary>
		protected internal virtual bool WriteCurrentValue()
		{
			return WriteValue(this.TextBuffer.ToString(), CurrentName);
		}

		/// <summary>
		/// Values are routed in a fixed order, and the first match wins: an active ObjectWriter,
		/// then a mapped column path, then an active ColumnWriter with no frame or a set frame.
		/// Returns false when none of them takes the value.
		/// </summary>
		protected internal virtual bool WriteValue(string path, string value)
		{
			if (ObjectWriter.IsActive())
			{
				if (PathBuilder.IsExactMatch(RowPath, path))
				{
					// At RowPath, CurrentName becomes a column name. It is replaced by its alias
					// when UseAliases is set and an alias exists; otherwise it is prefixed as
					// "prefix:name" when namePrefix is nonempty. The name is recorded in
					// ColumnNames and stored under nameColumn.
					string column = CurrentName;
					if (UseAliases && ColumnAliases.ContainsKey(column))
					{
						column = (string)ColumnAliases.Get(column);
					}
					else if (!StringUtil2.IsNullOrEmpty(namePrefix))
					{
						column = namePrefix + ":" + column;
					}
					ColumnNames.Add(column);
					ObjectWriter.Set(path, nameColumn, column);
				}
				else
				{
					ObjectWriter.Set(path, value);
				}
				return true;
			}
			if (HasColumnMap && ColumnMappings.ContainsKey(path))
			{
				ColumnWriter.Set(path, (string)ColumnMappings.Get(path), value);
				return true;
			}
			if (ColumnWriter.IsActive() && (frames.IsEmpty() || frames.IsCurrentSet()))
			{
				if (!SuppressWrite)
				{
					// While writes are not suppressed, cells are keyed only by path and index, for
					// example "p[2]", without a column name.
					ColumnWriter.Set(path + "[" + ColumnIndex + "]", value);
				}
				else
				{
					// In suppressed mode, ColumnIndex must index ColumnNames. For example, index 3
					// with three names throws an InvalidData error.
					if (ColumnIndex < 0 || ColumnIndex >= ColumnNames.Count())
					{
						throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidData, 327685, "Invalid column index (" + ColumnIndex + ") for the identified columns (size = " + ColumnNames.Count() + ")."));
					}
					if (UseRowNodes && !StringUtil2.IsNullOrEmpty(CurrentColumn))
					{
						ColumnWriter.Set(CurrentColumn + "[" + ColumnIndex + "]", ColumnNames.Get(ColumnIndex), value);
					}
					else
					{
						ColumnWriter.Set(path + "[" + ColumnIndex + "]", ColumnNames.Get(ColumnIndex), value);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Drains every complete object row into a new ResultSink row, marked complete and given
		/// the writer's columns. The row is committed directly, or passed to RowConsumer when one
		/// is set.
		/// </summary>
		protected internal void EmitRow()
		{
			while (ObjectWriter.HasRows())
			{
				ResultRow row = ResultSink.NewRow();
				row.SetComplete(true);
				row.SetValues(ObjectWriter.TakeRow());
				row.SetColumns(ObjectWriter.GetColumns());
				if (RowConsumer == null)
				{
					ResultSink.CommitRow();
				}
				else
				{
					RowConsumer.AcceptVisitor(ResultSink);
				}
			}
		}

		/// <summary>
		/// Runs only while SuppressWrite is set. In StateMatched it maps each name in ColumnNames
		/// to its position, and adds mapped columns that ColumnWriter knows about when the writer
		/// has more columns than there are names.
		/// </summary>
		private void EmitColumnRows()
		{
			if (!SuppressWrite)
			{
				return;
			}
			while (ColumnWriter.HasRows())
			{
				ResultRow row = ResultSink.NewRow();
				row.SetComplete(true);
				row.SetValues(ColumnWriter.TakeRow());
				if (state == StateMatched)
				{
					KeyMap columns = new KeyMap();
					for (int index = 0; index < ColumnNames.Count(); index++)
					{
						columns.Put(ColumnNames.Get(index), index);
					}
					if (HasColumnMap && ColumnWriter.GetColumns().Count() > ColumnNames.Count())
					{
						Cursor cursor = ColumnMappings.GetKeys();
						while (cursor.MoveNext())
						{
							string key = (string)cursor.Current();
							// With validateOnLoad, the mapped column name is lowercased before it
							// is looked up among the writer's columns.
							string column = validateOnLoad ? ((string)ColumnMappings.Get(key)).ToLower() : (string)ColumnMappings.Get(key);
							if (ColumnWriter.GetColumns().ContainsKey(column))
							{
								columns.Put(column, (int)ColumnWriter.GetColumns().Get(column));
							}
						}
					}
					row.SetColumns(columns);
					ColumnWriter.SetColumns(columns);
				}
				row.SetColumns(ColumnWriter.GetColumns());
				if (RowConsumer == null)
				{
					ResultSink.CommitRow();
				}
				else
				{
					RowConsumer.AcceptVisitor(ResultSink);
				}
			}
		}

		/// <summary>
		/// A cached result is reused. Otherwise the path resolves to ArrayPath when it LIKE-matches
		/// and, for an ArrayPath that ends with the wildcard, lies at the same depth. A match is
		/// cached; a miss returns "" and is not cached.
		/// </summary>
		private string ResolveArrayPath(string path)
		{
			if (ResolvedPaths.ContainsKey(path))
			{
				return (string)ResolvedPaths.Get(path);
			}
			if (StringUtil2.LikeMatch(ArrayPath, path, true) && (!ArrayPath.EndsWith(JsonSerializerBase.LikeWildcard) || PathBuilder.SameDepth(path, ArrayPath, CaseInsensitive)))
			{
				ResolvedPaths.Put(path, ArrayPath);
				return ArrayPath;
			}
			return "";
		}

		/// <summary>
		/// Every char-sink write goes through Write2, so pending errors and parse failures are
		/// reported here as well.
		/// </summary>
		public void WriteChars(char[] chars)
		{
			this.Write2(chars, 0, chars.Length);
		}

		public void WriteCharRange(char[] chars, int offset, int count)
		{
			this.Write2(chars, offset, count);
		}

		public void FlushChars()
		{
		}

		/// <summary>
		/// Closing the sink completes the current row and reports any stored error.
		/// </summary>
		public void CloseChars()
		{
			CompleteRow();
		}

		public static string ColumnNameKey = "columnname";
		
		/// <summary>
		/// Values of the state field; StateMatched is set when an ArrayPath match opens the column
		/// writer.
		/// </summary>
		public static int StateNone2 = 0;
		
		public static int StateMatched = 1;
	}
}
