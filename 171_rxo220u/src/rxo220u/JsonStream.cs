using System;
using rxo220u;

namespace rxo220u
{
	/// <summary>
	/// Processes a JSON response and tracks the element map markers that
	/// identify the rows of the table.
	/// </summary>
	internal class WW : WS
	{
		private bool sticky = false;
		private bool isMultiRowElement = false;
		private bool conditionallyAddsColumn = false;
		private bool requiresReset = false;
		private cut indexedColumns = null;
		private Se markerMatch = new Se();
		private string potentialColumn = null;

        /// <summary>
        /// Set while the value of the current marker is being processed.
        /// </summary>
        internal bool hasNullColumn = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="WW"/> class.
		/// </summary>
		/// <param name="conn">Connection
		/// Connection</param>
        public WW(cef conn) : base (conn)
		{
		}

		/// <summary>
		/// Sets the element map.  When enabled, every column of the element map
		/// is recorded so that the columns not found in the response can be detected.
		/// </summary>
		/// <param name="value">Value
		/// The element map</param>
		public override void sI(cut value)
		{
			base.sI(value);
			// Every column of the element map is copied with a blank value, so that the entries
			// still left at the end of a row are the columns the response never held.
			if (akc)
			{
				indexedColumns = new cut(((Wc)this).l.G());
				cuV entry = ((Wc)this).l.K();
				while (entry.Ft())
				{
					indexedColumns.E((string)entry.FB(), "");
				}
				// Processing of markers has to restart when the map changes, because markers found
				// under the earlier map no longer apply.
				requiresReset = true;
			}
			else
				requiresReset = false;
		}

		/// <summary>
		/// Records the name of an element while a marker is active.
		/// </summary>
		/// <param name="value">Value for (potential) model element</param>
		public override void F(string value)
		{
			// A stored exception stops all further processing, so the first failure is the one
			// that is reported.
			if (((WJ)this).I != null)
			{
				return;
			}
			base.F(value);
			try
			{
				// The name is kept only while a marker is open, so that a blank value recorded
				// later can be tied to its element.
				if (!markerMatch.X())
				{
					potentialColumn = value;
				}
			}
			catch (Exception e)
			{
				((WJ)this).I = e;
			}
		}

		/// <summary>
		/// Checks whether the element that begins here is a marker of the
		/// element map and records it.
		/// </summary>
		/// <param name="value">Value
		/// The value which may be part of the response</param>
		public override void P(string value)
		{
			string markerValue;
			string markerServerSideName;
			string markerResultSetName;
			if (((WJ)this).I != null)
			{
				return;
			}
			base.P(value);

			markerValue = aka.ToString();
			// An element whose path matches the current sticky path begins a marker that covers
			// several rows; its value goes to aki instead of to a column.
			if (!a
				&& !pO.YF(base.I)
				&& (akl || ((Wc)this).V)
				&& AW.w(base.I, markerValue))
			{
				markerMatch.h(markerValue);
				requiresReset = true;
				isMultiRowElement = true;
			}
			else
			{
				if (!ajx.q() && !sticky)
				{
					return;
				}
				// At the row's own depth, an array that is not nested in another array adds
				// nothing, so no marker starts for it.
				if (akl
				    && aka.j() == ajx.R().Length
				    && !WJ.E(((Wc)this).s, ((Wc)this).s.k() - 1))
				{
					return;
				}
			}

			try
			{
				if (requiresReset)
				{
					if (akl || ((Wc)this).V)
					{
						markerValue = aka.ToString();
						if (((Wc)this).l.ContainsKey(markerValue))
						{
							// A marker is only replaced when none is open or the new path lies
							// outside it, which keeps the outermost mapped element as the marker.
							if (markerMatch.X() || !markerMatch.F().StartsWith(markerValue))
							{
								markerMatch.h(markerValue);
								indexedColumns = null;
							}
						}
						else
						{
							// When an unmapped path is mapped as an array entry (path + "/" +
							// WJ.A), the marker starts on that entry path.
							if (markerMatch.X()
							    && (((Wc)this).V || WJ.E(((Wc)this).s, ((Wc)this).s.k() - 1))
							    && ((Wc)this).l.ContainsKey(markerValue + "/" + WJ.A))
							{
								markerValue = markerValue + "/" + WJ.A;
								markerMatch.h(markerValue);
								indexedColumns = null;
							}
						}
						if (akm)
						{
							markerServerSideName = akn.ToString();
							if (((Wc)this).l.ContainsKey(markerServerSideName))
							{
								if (markerMatch.X() || !AW.w(markerMatch.F(), markerServerSideName))
								{
									markerMatch.h(markerServerSideName);
									indexedColumns = null;
								}
							}
							markerResultSetName = x.ToString();
							if (((Wc)this).l.ContainsKey(markerResultSetName))
							{
								if (markerMatch.X() || !AW.w(markerMatch.F(), markerResultSetName))
								{
									markerMatch.h(markerResultSetName);
									indexedColumns = null;
								}
							}
						}
					}
					// The opening token two levels down the scope is pushed, so that the matching
					// close later ends the marker.
					if (!markerMatch.X())
					{
						if (akl)
						{
							markerMatch.q(((Wc)this).s.X(((Wc)this).s.k() - 2));
						}
						else if (((Wc)this).V)
						{
							markerMatch.E(((Wc)this).s.X(((Wc)this).s.k() - 2));
						}
					}
				}
			}
			catch (Exception e)
			{
				((WJ)this).I = e;
			}
		}

		/// <summary>
		/// Closes the active marker when its object or array ends, and records
		/// the value that belongs to the marker.
		/// </summary>
		/// <param name="value">Value
		/// The token read from the response stream.</param>
		public override void c(string value)
		{
			if (((WJ)this).I != null)
			{
				return;
			}

			try
			{
				if (!markerMatch.X())
				{
					// A marker ends only when its closing bracket brings the nesting back to its
					// own level, as reported by w().
					if (value.Equals("]"))
					{
						markerMatch.V();
						if (markerMatch.w())
						{
							if (isMultiRowElement
							    && AW.w(base.I, markerMatch.F()))
							{
								aki = markerMatch.g();
								isMultiRowElement = false;
							}
							else
							{
								// The value gathered for the marker is stored under the column
								// that the element map names for the marker path.
								ajx.h(markerMatch.F(), (string)((Wc)this).l.U(markerMatch.F()), markerMatch.g());
							}
							markerMatch.Q();
							akh = false;
						}
					}
					else if (value.Equals("}"))
					{
						markerMatch.p();
						if (markerMatch.w())
						{
							if (isMultiRowElement
							    && AW.w(base.I, markerMatch.F()))
							{
								aki = markerMatch.g();
								isMultiRowElement = false;
							}
							else
							{
								ajx.h(markerMatch.F(), (string)((Wc)this).l.U(markerMatch.F()), markerMatch.g());
							}
							markerMatch.Q();
						}
					}
					else if (pO.YF(value)
					         || (((Wc)this).s.Q() != 0 && ((Wc)this).s.Q() != 1))
					{
						if (!markerMatch.w())
						{
							markerMatch.w(value, potentialColumn);
							hasNullColumn = true;
						}
					}
				}
				base.c(value);
			}
			catch (Exception e)
			{
				((WJ)this).I = e;
			}
            finally
            {
                // These are reset after every token, so a name or a blank-value flag never leaks
                // into the next value.
                potentialColumn = null;
                hasNullColumn = false;
            }

		}

		/// <summary>
		/// Records a blank value for the columns of the current marker, or
		/// removes the columns found in the response from the indexed columns.
		/// </summary>
		/// <param name="elementName"></param>
		protected internal override void sy(string elementName)
		{
            
			// An empty value inside a marker is recorded as a blank for both the server-side name
			// and the result-set name, when the map holds either.
			if (hasNullColumn && pO.YF(elementName)) {
                if (this.l) {
				    // The index of the last scope is appended to the path for the lookup and
				    // removed again at once, so that the shared path is left as it was.
				    int elementSize = ((Wc)this).s.k() - 1;
				    akn.w(((Wc)this).s.u(elementSize));
				    string nameValue = akn.ToString();
				    akn.w();
				    if (((Wc)this).l.ContainsKey(nameValue)) {
					    ajx.h(nameValue, (string)((Wc)this).l.U(nameValue), ajy);
				    }
				    elementSize = ((Wc)this).s.k() - 1;
                    x.w(((Wc)this).s.u(elementSize));
                    string name = x.ToString();
                    x.w();
                    if (((Wc)this).l.ContainsKey(name)) {
                        ajx.h(name, (string)((Wc)this).l.U(name), ajy);
                    }
			    }
            }
            else
			{
				// Each column seen in the response is removed from the indexed set; once the set
				// is empty, every mapped column is known to be present and tracking stops.
				if (!conditionallyAddsColumn && requiresReset && indexedColumns != null && indexedColumns.G() > 0)
				{
					string markerValue = aka.ToString();
					if (indexedColumns.ContainsKey(markerValue))
					{
						indexedColumns.Remove(markerValue);
					}
					if (akm)
					{
						string markerServerSideName = akn.ToString();
						if (indexedColumns.ContainsKey(markerServerSideName))
						{
							indexedColumns.Remove(markerServerSideName);
						}
						string markerResultSetName = x.ToString();
						if (indexedColumns.ContainsKey(markerResultSetName))
						{
							indexedColumns.Remove(markerResultSetName);
						}
					}
					if (indexedColumns.G() == 0)
					{
						indexedColumns = null;
						requiresReset = false;
					}
				}
				base.sy(elementName);
			}

		}


	}

	/// <summary>
	/// <p>
	/// This object processes a JSON Object and the name-value pairs that it
	/// identifies.  This object does not create successive rows for 
	/// JSON arrays; nested arrays and objects are flattened into the
	/// columns of the current row.
	/// </p>
	/// </summary>
	internal class WA : Wc
	{
		/// <summary>
		/// <p>
		/// This variable contains the path of the element being flattened.
		/// </p>
		/// </summary>
		protected internal AW jp;

		protected internal ckS bb;

		/// <summary>
		/// <p>
		/// This variable contains the depth up to which nested arrays are
		/// flattened.  Zero disables the flattening of arrays and a negative
		/// value removes the limit.
		/// </p>
		/// </summary>		 
		protected internal int depthOfFlatArray = 0;

		protected internal bool allPaths = true;

		/// <summary>
		/// Records for each flattened path whether it is an object or an array.
		/// </summary>
		protected internal bool recordPathTypes = false;

		/// <summary>
		/// Holds the element being flattened.
		/// </summary>
		protected internal Se markerMap = new Se();

		/// <summary>
		/// <p>
		/// This Map holds the flattened paths and whether each of them is
		/// an "object" or an "array".
		/// </p>
		/// </summary>
		protected internal clp<string, string> potentialColumns = new clp<string, string>();

        /// <summary>
        /// <p>
        /// This variable contains the name of the element whose value is read.
        /// </p>
        /// </summary>
        protected internal ckS TableNameList = new ckS();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="conn">Connection</param>
        public WA(cef conn) : base(conn)
		{
			// The flattened path is built on the same base as the main path; the shown code does
			// not show what ajz holds.
			jp = new AW(ajz);
			bb = jp.n();
			ajx.U(true);
		}

		/// <summary>
		/// Returns the values of the current row.
		/// </summary>
		/// <returns>Response</returns>
		public override clp<string, string> c()
		{
			clp<string, string> result = ajx.C();
			return result;
		}

		/// <summary>
		/// This class can not support element maps.
		/// </summary>
		/// <param name="value">Value
		/// ElementMap with scoped nesting of column definitions.</param>
		/// <exception cref="Af"/>
		public override void sI(cut value)
		{
			// Flattening creates no rows from an element map, so any attempt to set one fails
			// straight away.
			throw new Af("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}

		/// <summary>
		/// Passes the flag on to the flattened path.
		/// </summary>
		/// <param name="value">Flag</param>
		public override void sH(bool value)
		{
			base.sH(value);
			jp.n(value);
		}

		/// <summary>
		/// <p>
		/// Records the name of an element while an element is being flattened.
		/// </p>
		/// </summary>
		/// <param name="value">Value for (potential) model element</param>
		public override void F(string value)
		{
			base.F(value);
			try
			{
				if (!markerMap.X())
				{
					TableNameList.Mg(value);
				}
			}
			catch (Exception e)
			{
				((WJ)this).I = e;
			}
		}

		/// <summary>
		/// <p>
		/// Starts the flattening of an object or an array found below the
		/// current row, or extends the path of the element being flattened.
		/// </p>
		/// </summary>
		/// <param name="value">Value
		/// The value which may be part of the response</param>
		public override void P(string value)
		{
			string markerValue;
			int index;
			string flattenedPath;

			if (((WJ)this).I != null)
			{
				return;
			}

			base.P(value);

			if (!ajx.q())
			{
				return;
			}
			// An array at the row's own depth is part of the row structure, not a value to
			// flatten.
			if (akd && akl && aka.j() == ajx.R().Length)
			{
				return;
			}

			try
			{
				if (markerMap.X())
				{
					// Without allPaths, only objects below the row are flattened; otherwise arrays
					// are flattened as well.
					if (this.V && !allPaths)
					{
						if (aka.j() > ajx.R().Length)
						{
							markerValue = aka.ToString();
							markerMap.h(markerValue);
							if (recordPathTypes)
							{
								potentialColumns.HJ(markerValue, "object");
							}
						}
					}
					else if (akl)
					{
						if (aka.j() > ajx.R().Length)
						{
							markerValue = aka.ToString();
							markerMap.h(markerValue);
							if (recordPathTypes)
							{
								potentialColumns.HJ(markerValue, "array");
							}
							if (flattensArrays())
							{
								// If a flattened path is already in use, only the new bracket is
								// added; otherwise the path starts from the marker.
								if (jp.j() > 0)
								{
									jp.m(s.X(s.k() - 2));
								}
								else
								{
									jp.j(markerValue);
								}
							}
						}
					}
				}
				else if (jp.j() > 0)
				{
					if (akl || this.V)
					{
						index = s.k() - 2;
						// Skips the array levels right above, so that the index is the one of the
						// enclosing element.
						while (WJ.E(s, index))
						{
							index--;
						}
						if (isWithinFlattenDepth(s.u(index)))
						{
							if (s.X(index).Equals("["))
							{
								jp.w(s.u(index));
							}
							else
							{
								jp.m();
							}
							// Only the outermost flattened element opens a marker; deeper levels
							// extend the path of the same column.
							if (markerMap.J() < 2)
							{
								if (this.V && !allPaths)
								{
									flattenedPath = jp.ToString();
									markerMap.h(flattenedPath);
									if (recordPathTypes)
									{
										potentialColumns.HJ(flattenedPath, "object");
									}
								}
								else if (akl && flattensArrays())
								{
									flattenedPath = jp.ToString();
									markerMap.h(flattenedPath);
									if (recordPathTypes)
									{
										potentialColumns.HJ(flattenedPath, "array");
									}
								}
							}
						}
						else
						{
							// Beyond the flattening depth, the last path step is removed and the
							// nested content stays part of the current value.
							jp.K();
						}
					}
					else
					{
						jp.m(value);
					}
				}
				if (!markerMap.X())
				{
					if (akl)
					{
						markerMap.q(s.X(s.k() - 2));
					}
					else if (this.V)
					{
						markerMap.E(s.X(s.k() - 2));
					}
				}
			}
			catch (Exception e)
			{
				((WJ)this).I = e;
			}
		}

		/// <summary>
		/// <p>
		/// Commits a value to the current row.  When the flattened element
		/// ends, the value collected for it is recorded.
		/// </p>
		/// </summary>
		/// <param name="value">Value 
		/// The value that maybe associated with one or more element definitions
		/// in the element map</param>
		public override void c(string value)
		{
			try
			{
				bool isEmpty = pO.YF(value);
				int index;
				if (!markerMap.X())
				{
					if (value.Equals("]"))
					{
						markerMap.V();
						if (markerMap.w())
						{
							recordCachedResult(markerMap.F(), markerMap.g());
							markerMap.Q();
							akh = false;
						}
					}
					else if (value.Equals("}"))
					{
						markerMap.p();
						if (markerMap.w())
						{
							recordCachedResult(markerMap.F(), markerMap.g());
							markerMap.Q();
						}
					}
					else if (isEmpty || (s.Q() != 0 && s.Q() != 1))
					{
						if (markerMap.J() < 2 && jp.j() > 0)
						{
							if (isEmpty)
							{
								// For an empty value, the array index is added to the path so each
								// entry becomes its own column, for example "a/b[2]".
								index = s.u(s.k() - 1);
								if (isWithinFlattenDepth(index))
								{
									jp.w(index);
									recordCachedResult(jp.ToString(), ajy);
									jp.w();
								}
							}
							else
							{
								recordCachedResult(jp.ToString(), ajy);
							}
						}
						if (!markerMap.w())
						{
							markerMap.w(value, TableNameList.ToString());
						}
					}
				}
				else if (isEmpty && aka.j() == ajx.R().Length)
				{
					index = s.u(s.k() - 1);
					if (isWithinFlattenDepth(index))
					{
						aka.w(index);
						recordCachedResult(aka.ToString(), ajy);
						aka.w();
					}
				}
				// Empty values leave the path alone, since their index step was already taken off
				// above.
				if (!isEmpty)
				{
					jp.w();
				}
				base.c(value);
			}
			catch (Exception e)
			{
				((WJ)this).I = e;
			}
			finally
			{
				// The element name is cleared after every token so it cannot be taken as the name
				// of the next value.
				TableNameList.U(0);
			}
		}

		/// <summary>
		/// <p>
		/// Records the value of the current element in the current row.
		/// </p>
		/// </summary>
		/// <param name="elementName">Element Name</param>
		protected internal override void sy(string elementName)
		{
			string stickyPath = aka.ToString();
			if (!a && !pO.YF(base.I) && AW.w(base.I, stickyPath))
			{
				aki = ajy;
			}
			if (ajx.q() && markerMap.X())
			{
				// Without an active flattened element, the value goes straight into the row under
				// its own path.
				ajx.q(stickyPath, ajy);
			}
		}

		/// <summary>
		/// <p>Records the value of a column in the current row.</p>
		/// </summary>
		/// <param name="elementName">Column location of response</param>
		/// <param name="value">Value of the column</param>
		protected internal virtual void recordCachedResult(string elementName, string value)
		{
			ajx.q(elementName, value);
		}

		private bool flattensArrays()
		{
			return depthOfFlatArray != 0;
		}

		private bool isWithinFlattenDepth(int depth)
		{
			// A negative depth removes the limit. With depth 2, indexes 0 and 1 are flattened, and
			// 2 is not.
			return depthOfFlatArray < 0 || depth < depthOfFlatArray;
		}

	}
}
