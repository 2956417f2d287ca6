using System;

namespace rxo220u
{
	/// <summary>
	/// <p>
	/// This object processes a JSON Object and the name-value pairs that it
	/// identifies.  This object also produces additional rows for each
	/// JSON array element.
	/// </p>
	/// </summary>
	internal class WB : WJ, Sf, ch
	{
		/// <summary>
		/// <p> The names of the columns identified in the response. </p>
		/// </summary>
		protected internal cud<string> columnNames;

		/// <summary>
		/// <p> The path of the element that begins a row. </p>
		/// </summary>
		protected internal string tablePath;

		/// <summary>
		/// <p> The path of the element that holds the column names. </p>
		/// </summary>
		protected internal string columnNamePath;

		/// <summary>
		/// <p> The path of the element that holds the indexed values of a row. </p>
		/// </summary>
		protected internal string rowPath;

		/// <summary>
		/// <p>
		/// This variable holds the element that is expanded into one
		/// indexed column for each of its values.
		/// </p>
		/// </summary>
		protected internal string potentialClonedColumn;

		protected internal cut elementMap;

		protected internal cut columnAliases;

		private string rootDescriptor;

		private string columnPrefix;

		protected internal bool strictMatching;

		/// <summary>
		/// <p> Collects the rows that begin with the table element. </p>
		/// </summary>
		protected internal WV sticky;

		/// <summary>
		/// <p> Collects the rows of indexed values. </p>
		/// </summary>
		protected internal WV invertedSticky;

		/// <summary>
		/// The name of the element being read.
		/// </summary>
		protected internal string currentName;

		private Se stack;

		private string potentialColumn;

		/// <summary>
		/// The path of the element being read.
		/// </summary>
		protected internal AW markerPath;

		protected internal bool hasElementMap;

		protected internal bool useColumnAliases;

		private int columnMode;

		internal bool columnsIdentified;

		internal int columnIndex;

		internal int arrayLevel;

		internal bool partialPaths;

		protected internal cut tableNameCache;

		protected internal bool arrayStarted;

		protected internal cef connection;

		protected internal cB scopes;

		protected internal SI rowListener;

		protected internal bool objectEvent;

		protected internal bool isArrayEvent;

		/// <summary>
		/// Parses a part of the response.
		/// </summary>
		public void S(char[] inputStreams, int start, int limits)
		{
			base.h();
			i();
			try
			{
				scopes.r(inputStreams, start, limits);
			}
			catch (Exception e)
			{
				// A JSON syntax failure is reported with a message of its own; every other failure
				// keeps its original text.
				if (pO.Fh(e).Contains("Invalid JSON"))
				{
					throw Wl.h("500", "{0} Expected json, but could not parse the response.", new object[] { pO.Fh(e) });
				}
				throw new Af("500", pO.Fh(e));
			}
		}

		public void h()
		{
			invertedSticky.b();
			base.h();
		}

		public virtual void q(cut attributes)
		{
			elementMap = E(attributes, base.G, strictMatching);
			hasElementMap = attributes != null && attributes.G() > 0;
		}

		/// <summary>
		/// Records the name of an element.
		/// </summary>
		/// <param name="elementName">Name of the element</param>
		public virtual void F(string elementName)
		{
			if (I != null)
			{
				return;
			}

			try
			{
				// Scope type 5 clears the name, while type 2 passes it through pO.bw first.
				if (scopes.Q() == 5)
				{
					currentName = null;
				}
				else if (scopes.Q() == 2)
				{
					currentName = pO.bw(elementName, true);
				}
				else
				{
					currentName = elementName;
				}
				if (!stack.X())
				{
					potentialColumn = elementName;
				}
				arrayStarted = false;
			}
			catch (Exception e)
			{
				I = e;
			}
		}

		/// <summary>
		/// <p>Called when an object or an array begins.  Flushes the finished
		/// rows and checks whether the element begins a row.</p>
		/// </summary>
		/// <param name="value">JSON value
		/// Value contained in a Json row</param>
		public virtual void P(string value)
		{
			string path;
			if (I != null)
			{
				return;
			}
			arrayStarted = false;

			try
			{
				objectEvent = false;
				isArrayEvent = false;
				if (value.Equals("{"))
				{
					objectEvent = true;
				}
				else if (value.Equals("["))
				{
					isArrayEvent = true;
				}
				else
				{
					markerPath.m(value);
				}
				if (objectEvent || isArrayEvent)
				{
					// Finished rows are flushed before a new object or array starts, so that rows
					// reach the connection in the order of the document.
					if (!sticky.q() && !columnsIdentified)
					{
						flushRows();
					}
					else if (!invertedSticky.q())
					{
						flushIndexedRows();
					}
					path = markerPath.ToString();
					if (!columnsIdentified && AW.w(tablePath, path))
					{
						sticky.m(path);
					}
					else
					{
						if (partialPaths)
						{
							path = extractTableName(path);
						}
						if (AW.w(rowPath, path))
						{
							invertedSticky.m(path);
							// For an object, the level is one less, so that arrayLevel always
							// points at the enclosing array.
							arrayLevel = scopes.k() - 1;
							if (objectEvent)
							{
								arrayLevel--;
							}
							if (stack.X() && WJ.R(scopes, scopes.k() - 1))
							{
								stack.h(path);
								columnIndex++;
							}
							if (!columnsIdentified)
							{
								columnMode = p;
							}
						}
					}
					if (isArrayEvent && invertedSticky.q())
					{
						arrayStarted = true;
					}
					if (!stack.X())
					{
						if (isArrayEvent)
						{
							stack.q(scopes.X(scopes.k() - 2));
						}
						else if (objectEvent)
						{
							stack.E(scopes.X(scopes.k() - 2));
						}
					}
				}
				currentName = null;
			}
			catch (Exception e)
			{
				I = e;
			}
		}

		/// <summary>
		/// <p>
		/// Commits a value, or the end of an object or an array, to the data
		/// structure.  Completed rows are flushed and values are recorded in
		/// the current row.
		/// </p>
		/// </summary>
		/// <param name="value">
		/// The value that maybe associated with one or more element definitions
		/// in the element map</param>
		public virtual void c(string value)
		{
			bool isEmpty;
			int depth;
			string path;
			bool recorded;
			if (I != null)
			{
				return;
			}
			isEmpty = false;
			depth = scopes.k() - 1;

			try
			{
				if (!stack.X())
				{
					if (value.Equals("]"))
					{
						stack.V();
						if (stack.w())
						{
							setValue(stack.F(), stack.g());
							stack.Q();
							// A finished marker has already stored its value, so the path-based
							// handling below is skipped.
							return;
						}
					}
					else if (value.Equals("}"))
					{
						stack.p();
						if (stack.w())
						{
							setValue(stack.F(), stack.g());
							stack.Q();
							return;
						}
					}
					else if (pO.YF(value) || (scopes.Q() != 0 && scopes.Q() != 1))
					{
						if (!stack.w())
						{
							stack.w(value, potentialColumn);
						}
					}
				}
			}
			catch (Exception e)
			{
				I = e;
			}
			finally
			{
				potentialColumn = null;
			}

			path = markerPath.ToString();
			if (value.Equals("}") || value.Equals("]") || depth == 0)
			{
				try
				{
					if (sticky.q() && AW.w(path, sticky.R()))
					{
						sticky.f();
						flushRows();
						if (pO.YF(columnNamePath) || AW.w(columnNamePath, tablePath))
						{
							columnsIdentified = true;
						}
					}
					else if (invertedSticky.q()
					         && ((partialPaths && pO.Kp(invertedSticky.R(), path + "/" + WJ.A, true))
					             || AW.w(invertedSticky.R(), path)))
					{
						if (!pO.YF(potentialClonedColumn) && value.Equals("}"))
						{
							// A cloned column gets a null for every missing index, up to the
							// number of entries at arrayLevel.
							while (columnIndex < scopes.u(arrayLevel))
							{
								columnIndex++;
								setValue(potentialClonedColumn, null);
							}
						}
						else
						{
							invertedSticky.f();
							columnIndex = -1;
							// A row that began with an empty array is dropped, so that no blank
							// row is produced.
							if (arrayStarted && !invertedSticky.q() && invertedSticky.l() && !WJ.E(scopes, depth))
							{
								invertedSticky.g();
							}
						}
					}
					else if (sticky.l())
					{
						flushRows();
					}
					arrayStarted = false;
					// At the root, everything left over is flushed and the path is cleared for the
					// next document.
					if (depth == 0)
					{
						flushIndexedRows();
						markerPath.w();
					}
				}
				catch (Exception e)
				{
					I = e;
				}
			}
			else
			{
				if (pO.YF(value))
				{
					isEmpty = true;
					if (sticky.q() && AW.w(path, sticky.R()))
					{
						try
						{
							sticky.f();
							flushRows();
							sticky.m(path);
						}
						catch (Exception e)
						{
							I = e;
						}
					}
					else if (invertedSticky.q())
					{
						columnIndex++;
					}
				}
				else if (invertedSticky.q() && !pO.YF(potentialClonedColumn))
				{
					if (partialPaths && pO.Kp(potentialClonedColumn, path, true))
					{
						columnIndex++;
					}
					else if (AW.w(potentialClonedColumn, path))
					{
						columnIndex++;
					}
					else
					{
						markerPath.w();
						return;
					}
				}
				if (!columnsIdentified && !isEmpty && AW.w(path, tablePath))
				{
					if (!sticky.q() && columnNames.w() == 0)
					{
						// With no column names found, the table path moves up one level, so that
						// the enclosing element starts the rows.
						tablePath = cuZ.m(tablePath, 0, tablePath.LastIndexOf('/'));
						sticky.m(tablePath);
					}
					else
					{
						columnsIdentified = true;
					}
				}
				if (!isEmpty && (scopes.Q() == 1 || scopes.Q() == 0))
				{
					markerPath.w();
				}
				else
				{
					try
					{
						recorded = setValues();
						if (recorded && !stack.X())
						{
							stack.Q();
						}
					}
					catch (Exception e)
					{
						I = e;
					}
					currentName = null;
					// An empty value inside an array keeps its path step for the next entry.
					if (!(isEmpty && scopes.X(depth).Equals("[")))
					{
						markerPath.w();
					}
				}
			}
		}

		public void g(int size, string query)
		{
		}

		public void B(string query)
		{
		}

		public void t(string query)
		{
		}

		public void k()
		{
		}

		public void M()
		{
		}

		/// <summary>
		/// Records the value of the current element.
		/// </summary>
		/// <returns>Whether the value was recorded</returns>
		protected internal virtual bool setValues()
		{
			return setValue(markerPath.ToString(), currentName);
		}

		/// <summary>
		/// Records a value for the element at the given path in the current row.
		/// </summary>
		/// <param name="path">Path of the element</param>
		/// <param name="value">Value of the element</param>
		/// <returns>Whether the value was recorded</returns>
		protected internal virtual bool setValue(string path, string value)
		{
			string columnName;
			bool recorded;
			if (sticky.q())
			{
				if (AW.w(columnNamePath, path))
				{
					columnName = currentName;
					if (useColumnAliases && columnAliases.ContainsKey(columnName))
					{
						columnName = (string)columnAliases.U(columnName);
					}
					else if (!pO.YF(columnPrefix))
					{
						columnName = columnPrefix + ":" + columnName;
					}
					columnNames.Add(columnName);
					sticky.h(path, rootDescriptor, columnName);
					recorded = true;
				}
				else
				{
					sticky.q(path, value);
					recorded = true;
				}
			}
			else if (hasElementMap && elementMap.ContainsKey(path))
			{
				invertedSticky.h(path, (string)elementMap.U(path), value);
				recorded = true;
			}
			else if (invertedSticky.q() && (stack.X() || stack.w()))
			{
				if (!columnsIdentified)
				{
					invertedSticky.q(path + "[" + columnIndex + "]", value);
				}
				else
				{
					// Once the columns are known, each indexed value must fit inside them; any
					// other index means the rows and the column names disagree.
					if (columnIndex < 0 || columnIndex >= columnNames.w())
					{
						throw new Af("JsonStreamRow", "Invalid column index (" + columnIndex + ") for the identified columns (size = " + columnNames.w() + ").");
					}
					if (partialPaths && !pO.YF(potentialClonedColumn))
					{
						invertedSticky.h(potentialClonedColumn + "[" + columnIndex + "]", columnNames.A(columnIndex), value);
					}
					else
					{
						invertedSticky.h(path + "[" + columnIndex + "]", columnNames.A(columnIndex), value);
					}
				}
				recorded = true;
			}
			else
			{
				recorded = false;
			}
			return recorded;
		}

		/// <summary>
		/// Passes the completed rows to the connection.
		/// </summary>
		private void flushRows()
		{
			while (sticky.l())
			{
				cOA row = connection.Jg();
				row.Mo(true);
				row.Mv(sticky.g());
				row.Mr(sticky.j());
				if (rowListener == null)
				{
					connection.FL();
				}
				else
				{
					rowListener.N(connection);
				}
			}
		}

		/// <summary>
		/// Passes the completed rows of indexed values to the connection.
		/// </summary>
		private void flushIndexedRows()
		{
			if (!columnsIdentified)
			{
				return;
			}
			while (invertedSticky.l())
			{
				cOA row = connection.Jg();
				row.Mo(true);
				row.Mv(invertedSticky.g());
				if (columnMode == p)
				{
					cut indexes = new cut();
					for (int index = 0; index < columnNames.w(); index++)
					{
						indexes.E(columnNames.A(index), index);
					}
					// Mapped columns outside the identified names keep the indexes the row already
					// gives them.
					if (hasElementMap && invertedSticky.j().G() > columnNames.w())
					{
						cuV entry = elementMap.K();
						while (entry.Ft())
						{
							string key = (string)entry.FB();
							string column = base.G ? ((string)elementMap.U(key)).ToLower() : (string)elementMap.U(key);
							if (invertedSticky.j().ContainsKey(column))
							{
								indexes.E(column, (int)invertedSticky.j().U(column));
							}
						}
					}
					row.Mr(indexes);
					invertedSticky.E(indexes);
				}
				row.Mr(invertedSticky.j());
				if (rowListener == null)
				{
					connection.FL();
				}
				else
				{
					rowListener.w(connection);
				}
			}
		}

		/// <summary>
		/// Returns the row path that the given path belongs to, or an empty string.
		/// </summary>
		private string extractTableName(string path)
		{
			if (tableNameCache.ContainsKey(path))
			{
				return (string)tableNameCache.U(path);
			}
			// A path counts as part of the row only when it shares the prefix of a row path ending
			// in an array entry and is not an exact match; the answer is cached for each path.
			if (pO.Kp(rowPath, path, true)
			    && rowPath.EndsWith(WJ.A)
			    && !AW.A(path, rowPath, strictMatching))
			{
				tableNameCache.E(path, rowPath);
				return rowPath;
			}
			return "";
		}

		public void sW(char[] inputStreams)
		{
			S(inputStreams, 0, inputStreams.Length);
		}

		public void B(char[] inputStreams, int starting, int limiting)
		{
			S(inputStreams, starting, limiting);
		}

		public void J()
		{
		}

		public void F()
		{
			this.h();
		}

		public static string X = "columnname";

		public static int akt = 0;

		public static int p = 1;
	}
}
