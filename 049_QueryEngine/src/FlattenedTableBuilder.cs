/*
 * Turns a stream of nested path values into flat rows of cells. Callers push paths with EnterPath,
 * add values through AddColumnSimple, AddPrefixedColumn or AddColumn, and pop with EndPath,
 * CommitPath or LeavePath. Each column name derived from a path gets an index in columnMap, which
 * is cached per raw path in pathIndexes and recorded per entered path in nodeIndexes. Values
 * collect in the PathNode on top of the stack. When control is back at the root node, FlushNode
 * flattens the node tree into rows: each node's columns are merged into its descendants' rows.
 * Callers drain rows with HasRows and DequeueRow, and Reset clears the builder's state for the
 * next input.
 */
using System;

namespace QueryEngine
{
	internal class FlattenedTableBuilder
	{
		/// <summary>
		/// Column naming modes read from columnMode in AddColumn. ModeRepeat treats a generated
		/// name as attribute-style (isAttr). ModeSingle sets rm to 1, so the naming loop qualifies
		/// the name with at least one more segment of the current path.
		/// </summary>
		protected internal static int ModeDefault = 0;
		protected internal static int ModeSingle = 1;
		protected internal static int ModeRepeat = 2;
		protected internal static int ValueModeList = 0;
		protected internal static int ValueModeJoin = 1;

		/// <summary>
		/// OutputDotted changes naming in GetRelativePath. It also makes FlattenNode add a leaf's
		/// values only when ctx.GetValues().u() is positive.
		/// </summary>
		protected internal static int OutputDefault = 0;
		protected internal static int OutputDotted = 1;

		private int outputMode = OutputDefault;


		/// <summary>
		/// Decides how a second value at one column index is kept: ValueModeJoin builds one string
		/// with valueSeparator, and ValueModeList builds a two-item CellBatch.
		/// </summary>
		private int valueMode = ValueModeList;
		private char pathSeparator = '.';
		private string valueSeparator = ",";
		private bool caseInsensitive = true;
		/// <summary>
		/// When true, AddColumn records each generated column name against the raw path it came
		/// from, in headerNames.
		/// </summary>
		private bool trackHeaderNames = false;
		/// <summary>
		/// Set by SetColumnMap. It makes RegisterColumn and CachePathIndex take locks, and it makes
		/// Reset keep columnMap and pathIndexes.
		/// </summary>
		private bool sharedColumnMap = false;
		/// <summary>
		/// Either this or sharedColumnMap lets AddColumn reuse the index of a name already in
		/// columnMap, instead of deriving a qualified name.
		/// </summary>
		private bool useColumnMap = false;
		private int columnMode = ModeDefault;
		/// <summary>
		/// Number of '/'-separated segments that AddColumn cuts from the front of the current path
		/// for attribute-style columns; zero cuts none.
		/// </summary>
		private int attributeDepth = 0;
		private HeaderCollection columnMap;
		private PathNode currentNode;
		private ValueList<CellBatch> rows;
		/// <summary>
		/// Cache from raw path to column index, so a column name is derived only the first time a
		/// path is seen.
		/// </summary>
		private SynchronizedTable<string, int> pathIndexes;
		/// <summary>
		/// Column indexes first added under each entered path; MergeInto and CopyTemplate only
		/// touch these indexes for a node. The root's list is kept under the empty key.
		/// </summary>
		private SynchronizedTable<string, ValueList<int>> nodeIndexes;
		/// <summary>
		/// The list for the node on top of the stack. It is the same instance as that path's entry
		/// in nodeIndexes, except after a root flush, when AddColumn starts a fresh list.
		/// </summary>
		private ValueList<int> currentIndexes;
		private SynchronizedTable<string, string> headerNames;
		/// <summary>
		/// Used as the maximum number of rows one flush may add to a list, and in AddColumn also as
		/// the bound on columnMap.M().
		/// </summary>
		private int flattenRowLimit = 250000;
		/// <summary>
		/// Column indexes where the current node stored a null. A later value at such an index is
		/// paired with that null instead of taking its place, so the count of values is kept.
		/// </summary>
		internal ValueList<int> pendingIndexes = new ValueList<int>();
		internal bool hasPendingIndexes = false;

		public FlattenedTableBuilder()
		{
			columnMap = new HeaderCollection();
			currentNode = new PathNode();
			rows = new ValueList<CellBatch>();
			pathIndexes = new SynchronizedTable<string, int>();
			nodeIndexes = new SynchronizedTable<string, ValueList<int>>();
			headerNames = new SynchronizedTable<string, string>();
		}


		public void SetValueMode(int c)
		{
			this.valueMode = c;
		}

		public void SetValueSeparator(string c)
		{
			valueSeparator = c;
		}


		/// <summary>
		/// A map set here is kept by Reset, and registrations into it are made under locks on
		/// columnMap and pathIndexes.
		/// </summary>
		public void SetColumnMap(HeaderCollection c)
		{
			columnMap = c;
			sharedColumnMap = true;
		}

		public string GetCurrentPath()
		{
			String path = currentNode.GetName();
			return path;
		}

		public HeaderCollection GetColumnMap()
		{
			return columnMap;
		}

		public SynchronizedTable<string, string> GetHeaderNames()
		{
			return headerNames;
		}

		public bool HasRows()
		{
			return rows.k() > 0;
		}

		/// <summary>
		/// Rows only reach rows through FlushNode, which runs when LeavePath ends at the root node.
		/// </summary>
		public CellBatch DequeueRow()
		{
			CellBatch buf = rows.h(0);
			rows.L(0);
			return buf;
		}

		public bool HasParent()
		{
			return !(currentNode.GetParent() == null);
		}

		/// <summary>
		/// push (as in stack) path context </summary>
		public void EnterPath(string path)
		{
			// Re-entering a known path reuses its index list. A new child node is pushed only when
			// the top node has a different name, so entering the same path twice in a row does not
			// nest.
			if (nodeIndexes.ContainsKey(path))
			{
				currentIndexes = nodeIndexes.GetItem(path);
				if (!currentNode.GetName().Equals(path))
				{
					PathNode ctx = new PathNode();
					ctx.SetName(path);
					ctx.SetParent(currentNode);
					currentNode.AddChild(ctx);
					currentNode = ctx;
				}
			}
			else
			{
				// At the root, indexes collected before any path was entered are stored under "",
				// the root node's name, so MergeInto still finds them once currentIndexes is
				// replaced.
				if (!HasParent() && currentIndexes != null && currentIndexes.k() > 0)
				{
					nodeIndexes.Swap("", currentIndexes);
				}
				currentIndexes = new ValueList<int>();
				nodeIndexes.Swap(path, currentIndexes);
				PathNode ctx = new PathNode();
				ctx.SetName(path);
				ctx.SetParent(currentNode);
				currentNode.AddChild(ctx);
				currentNode = ctx;
			}
		}

		public void EndPath()
		{
			// At the root, EndPath does nothing. CommitPath still goes on, so it flushes the root
			// node's values into rows.
			LeavePath(currentNode.GetName(), false);
		}

		public void CommitPath()
		{
			LeavePath(currentNode.GetName(), true);
		}

		/// <summary>
		/// pop (as in stack) path context </summary>
		public void LeavePath(string path, bool isHierarchical)
		{
			// Pops to the parent first. Every later step works on the parent, or on the root when
			// there was no parent to pop.
			if (HasParent())
			{
				currentNode = currentNode.GetParent();
			}
			else if (!isHierarchical)
			{
				return;
			}
			if (hasPendingIndexes)
			{
				foreach (int idx in currentIndexes)
				{
					pendingIndexes.g(idx);
				}
				if (pendingIndexes.k() == 0)
				{
					hasPendingIndexes = false;
				}
			}
			// Back at the root, the whole tree is flushed and currentIndexes is set to null, so
			// the next root-level AddColumn starts a fresh list. Otherwise the parent's list is
			// restored, and new columns are recorded under the parent.
			if (!HasParent())
			{
				FlushNode(currentNode);
				currentIndexes = null;
			}
			else
			{
				currentIndexes = nodeIndexes.GetItem(currentNode.GetName());
			}
		}

		public void AddColumnSimple(string path, string val)
		{
			AddPrefixedColumn(path, null, val);
		}

		public void AddPrefixedColumn(string path, string prefix, string val)
		{
			AddColumn(path, null, prefix, val);
		}

		public void AddColumn(string path, string ns, string prefix, string val)
		{
			int ndx = -1;
			bool isAttr = false;
			int rm = 0;
			string name = prefix;
			// All naming work happens only the first time a raw path is seen. Later calls take the
			// cached index and only store the value.
			if (!pathIndexes.ContainsKey(path))
			{
				// In the StringUtil.yv branch, the name is derived from the path relative to the
				// current node, and columnMode picks the attribute or extra-segment behaviour.
				if (StringUtil.yv(name))
				{
					isAttr = (columnMode == ModeRepeat);
					rm = (columnMode == ModeSingle ? 1 : 0);
					name = StringUtil.Tv(GetRelativePath(path));
				}

				if (!StringUtil.yv(ns))
				{
					name = ns + name;
				}

				// Lowercased names make columnMap lookups case-insensitive. pathIndexes stays
				// keyed by the raw path.
				if (caseInsensitive)
				{
					name = name.ToLower();
				} // *** end isCaseIns

				if ((useColumnMap || sharedColumnMap) && columnMap.ContainsKey(name))
				{
					ndx = (int)columnMap.M(name);
					CachePathIndex(path, ndx); // cache
				}
				else
				{
					String curPath = GetCurrentPath();
					// Walks attributeDepth slashes, starting after an optional leading '/'. For
					// example, with curPath "/a/b/c" and depth 1, fromNdx starts at 1, and IndexOf
					// finds the slash at 2, so the cut is at index 2. If the slashes run out while
					// depth remains beyond that step, curPath is left as it was.
					if (isAttr && (attributeDepth > 0))
					{
						int cnt2 = attributeDepth;
						int fromNdx = 0;
						if (curPath.StartsWith("/"))
						{
							fromNdx = 1;
						}
						do
						{
							int ndx2 = curPath.IndexOf('/', fromNdx + 1);
							if (ndx2 == -1)
							{
								fromNdx = curPath.Length;
								cnt2--;
								break;
							}
							fromNdx = ndx2;
							cnt2--;
						} while (cnt2 > 0);
						if (cnt2 == 0)
						{
							curPath = StringUtil2.S(curPath, fromNdx);
						}
					}

					String newPath = curPath;
					String tempPath = name;
					// The loop keeps qualifying the name while newPath still holds a '/' and one
					// of three holds: rm is still positive, the column is attribute-style, or the
					// name is already taken in columnMap. This is how two different paths with the
					// same last segment end up in separate columns.
					while ((newPath.IndexOf('/') > -1) && ((rm > 0) || isAttr || columnMap.ContainsKey(tempPath)))
					{
						rm--;
						int slashPos = newPath.LastIndexOf('/');
						newPath = StringUtil2.C(newPath, 0, slashPos);
						tempPath = NormalizePath(StringUtil2.S(curPath, slashPos + 1), pathSeparator) + pathSeparator + name;
						if (caseInsensitive)
						{
							tempPath = tempPath.ToLower();
						} // *** end isCaseIns
					}
					// Drops a leading '.' from an attribute-style name.
					if (isAttr && tempPath.StartsWith("."))
					{
						tempPath = StringUtil2.S(tempPath, 1);
					}

					name = tempPath;
					// The index read, the check and the registration happen under one lock, so two
					// builders sharing the map cannot take the same index for different names.
					lock (columnMap)
					{
						ndx = columnMap.M();
						// cache as key
						if (ndx > pathIndexes.GetCount() && columnMap.ContainsKey(tempPath))
						{
							ndx = (int)columnMap.M(tempPath);
						}
						CachePathIndex(path, ndx);

						RegisterColumn(name, ndx);
					}
				}

				// The row limit doubles as a column bound. Hitting it usually means the path
				// setting does not match the document structure.
				if (columnMap.M() > flattenRowLimit)
				{
					throw new SinkException("OutputNode", "Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
				}
				if (currentIndexes == null)
				{
					currentIndexes = new ValueList<int>();
				}
				// The index is recorded under the node that first saw this path. Only that node's
				// merges carry this column into flattened rows.
				currentIndexes.Add(ndx);

				if (trackHeaderNames)
				{
					headerNames.Swap((caseInsensitive ? name.ToLower() : name), path);
				}
			}
			else
			{
				ndx = pathIndexes.GetItem(path);
			}
			// columnMap.M() is passed as bufSize, so buffers are sized against the map as it
			// stands after any registration.
			SetValue(currentNode, ndx, columnMap.M(), val);
		}

		private void RegisterColumn(string path, int ndx)
		{
			// The caller holds the columnMap lock for the index read and this write; a shared map
			// takes it here again.
			if (sharedColumnMap)
			{
				lock (columnMap)
				{
					columnMap.C(caseInsensitive ? path.ToLower() : path, ndx);
				}
			}
			else
			{
				columnMap.C(caseInsensitive ? path.ToLower() : path, ndx);
			}
		}

		private void CachePathIndex(string path, int ndx)
		{
			// Locking is only done when the map is shared; a private builder writes directly.
			if (sharedColumnMap)
			{
				lock (pathIndexes)
				{
					pathIndexes.Swap(path, ndx);
				}
			}
			else
			{
				pathIndexes.Swap(path, ndx);
			}
		}

		public void PadColumnRows(string path)
		{
			// Does nothing for a path AddColumn has never seen, since no index is cached for it.
			// At the root, it also touches every row already in rows, as SetValue does.
			if (pathIndexes.ContainsKey(path))
			{
				int ndx = pathIndexes.GetItem(path);
				if (currentNode.GetValues().u() > ndx)
				{
					currentNode.GetValues().E(null, ndx);
				}
				if (!HasParent())
				{
					for (int idx = 0; idx < rows.k(); idx++)
					{
						rows.h(idx).E(null, ndx);
					}
				}
			}
		}

		/// <summary>
		/// The node's own buffer tracks pending nulls. At the root, the value also goes to every
		/// row still waiting in rows, without tracking, so a root-level value that arrives after a
		/// flush still reaches those rows.
		/// </summary>
		private void SetValue(PathNode ctx, int ndx, int bufSize, string val)
		{
			SetCellValue(ctx.GetValues(), ndx, bufSize, val, true);
			if (!HasParent())
			{
				for (int idx = 0; idx < rows.k(); idx++)
				{
					SetCellValue(rows.h(idx), ndx, bufSize, val, false);
				}
			}
		}

		private void SetCellValue(CellBatch buf, int ndx, int bufSize, string val, bool addUnique)
		{
			if (bufSize >= buf.u())
			{
				buf.Capacity = bufSize;
				buf.u(bufSize);
			}
			{
				Object o = buf.k(ndx);
				// For an empty slot whose index is a pending null of this node, the new value is
				// paired after that null and the index stops being pending. Otherwise val is
				// stored as given, and a null val makes its index pending.
				if (o == null)
				{
					int dupIdx = -1;
					if (addUnique)
					{
						dupIdx = (hasPendingIndexes ? pendingIndexes.IndexOf(ndx) : -1);
					}
					if (dupIdx >= 0)
					{
						if (this.valueMode == ValueModeJoin)
						{
							if (val == null)
							{
								val = "[null]";
							} // have to here to keep same length as values
                            buf.E("[null]" + valueSeparator + val, ndx);
						}
						else
						{
							CellBatch val2 = new CellBatch(2);
							val2.Add(null);
							val2.Add(val);
							buf.E(val2, ndx);
						}
						if (addUnique)
						{
							pendingIndexes.W(dupIdx);
							if (pendingIndexes.k() == 0)
							{
								hasPendingIndexes = false;
							}
						}
					}
					else
					{
						buf.E(val, ndx);
						if (addUnique && val == null)
						{
							pendingIndexes.Add(ndx);
							hasPendingIndexes = true;
						}
					}
				}
				else
				{
					// A slot that already holds a value keeps both. An existing CellBatch gains
					// val. A string is combined with val: in join mode with separator ",", "a" and
					// "b" give "a,b", and a null val gives "a,[null]".
					if (o is CellBatch)
					{
						((CellBatch)o).Add(val);
					}
					else
					{
						if (this.valueMode == ValueModeJoin)
						{
							if (val == null)
							{
								val = "[null]";
							} // have to here to keep same length as values
                            buf.E((String)o + valueSeparator + val, ndx);
						}
						else
						{
							CellBatch val2 = new CellBatch(2);
							val2.Add((String)o);
							val2.Add(val);
							buf.E(val2, ndx);
						}
					}
				}
			}
		}

		private void FlushNode(PathNode ctx)
		{
			FlattenNode(ctx, rows, null);
		}

		/// <summary>
		/// Copy all path contexts </summary>
		private void FlattenNode(PathNode ctx, ValueList<CellBatch> re, ValueList<CellBatch> Xc)
		{
			int cSize = ctx.GetChildren().k();
			if (cSize > 0)
			{
				// A marked node's children are grouped by runs of equal names, and each run's rows
				// become the templates for the next run's leaves. For children b, b, c, the two b
				// rows are handed to c, and c yields two rows. Only the last run's rows are added
				// to re.
				if (ctx.IsMarked())
				{
					ValueList<CellBatch> parents = new ValueList<CellBatch>();
					String curPath = ctx.GetChildren().h(0).GetName();
					for (int idx = 0; idx < cSize; idx++)
					{
						PathNode ctx2 = ctx.GetChildren().h(idx);
						if (!curPath.Equals(ctx2.GetName()))
						{
							Xc = parents;
							parents = new ValueList<CellBatch>();
							curPath = ctx2.GetName();
						}
						int parentCnt = parents.k();
						FlattenNode(ctx2, parents, Xc);
						for (int pIdx = parentCnt; pIdx < parents.k(); pIdx++)
						{
							MergeInto(parents.h(pIdx), ctx.GetValues(), ctx.GetName());
						}
					}
					int nCnt = parents.k();
					CheckRowLimit(re, nCnt);
					for (int nIdx = 0; nIdx < nCnt; nIdx++)
					{
						re.Add(parents.h(nIdx));
					}
					parents.Clear();
				}
				else
				{
					// An unmarked node has no cross-product: each child's rows are appended in
					// order, and only the rows added for that child get this node's columns.
					for (int idx = 0; idx < cSize; idx++)
					{
						int ndx = re.k();
						FlattenNode(ctx.GetChildren().h(idx), re, Xc);
						for (int nIdx = ndx; nIdx < re.k(); nIdx++)
						{
							MergeInto(re.h(nIdx), ctx.GetValues(), ctx.GetName());
						}
					}
				}
			}
			else
			{
				// Templates reach only leaves, so every template row is repeated once per leaf of
				// the next run.
				if (Xc != null)
				{
					int cnt2 = Xc.k();
					CheckRowLimit(re, cnt2);
					for (int idx = 0; idx < cnt2; idx++)
					{
						re.Add(CopyTemplate(Xc.h(idx), ctx.GetValues(), ctx.GetName()));
					}
				}
				else
				{
					if (outputMode == OutputDotted)
					{
						if (ctx.GetValues().u() > 0)
						{
							CheckRowLimit(re, 1);
							re.Add(ctx.GetValues());
						}
					}
					else
					{
						CheckRowLimit(re, 1);
						re.Add(ctx.GetValues());
					}
				}
			}
			// done with siblings
			ctx.Reset(); // clear children
		}

		/// <summary>
		/// will copy the template buffer, and fill-in any needed data </summary>
		private CellBatch CopyTemplate(CellBatch template, CellBatch buf, string path)
		{
			CellBatch buf2 = new CellBatch();
			buf2.q(template);
			int max = buf.u();
			if (max > buf2.u())
			{
				buf2.u(max);
			}
			ValueList<int> mIdx = nodeIndexes.GetItem(path);
			if (mIdx != null)
			{
				// ensures buffer is large enough to fill any merges gaps
				int mSize = mIdx.k();
				if (mSize > 0 && mIdx.h(mSize - 1) >= buf2.u())
				{
					buf2.u(mIdx.h(mSize - 1) + 1);
				}

				foreach (int idxNum in mIdx)
				{
					if (max <= idxNum)
					{
						buf2.E(null, idxNum); // because only copy over to max
					}
					else
					{
						buf2.E(buf.k(idxNum), idxNum);
					}
				}
			}
			return buf2;
		}

		private void MergeInto(CellBatch template, CellBatch buf, string path)
		{
			// Only the indexes recorded under path in nodeIndexes are walked, so columns filled by
			// other levels stay as they are. Indexes at or beyond max take null instead of
			// buf.k(idxNum).
			int max = buf.u();
			if (max > template.u())
			{
				template.u(max);
			}
			ValueList<int> mIdx = nodeIndexes.GetItem(path);
			if (mIdx != null)
			{
				// ensures buffer is large enough to fill any merges gaps
				int mSize = mIdx.k();
				if (mSize > 0 && mIdx.h(mSize - 1) >= template.u())
				{
					template.u(mIdx.h(mSize - 1) + 1);
				}

				foreach (int idxNum in mIdx)
				{
					if (max <= idxNum)
					{
						template.E(null, idxNum); // because only copy over to max
					}
					else
					{
						template.E(buf.k(idxNum), idxNum);
					}
				}
			}
		}
		/// <summary>
		/// ensures flattening wont cause an issue </summary>
		private void CheckRowLimit(ValueList<CellBatch> xs, int xsCap)
		{
			// Checked before adding. With the default limit of 250000, 249999 rows plus 2 more
			// gives 250001, which throws.
			int xc = xs.k() + xsCap;
			if (xc > flattenRowLimit)
			{
				throw new SinkException("OutputNode", "Over " + flattenRowLimit + " flattened rows would be generated from a single element. Please choose a different DataModel or increase the FlattenRowLimit");
			}
		}

		public void Reset()
		{
			// A shared map is kept so column indexes stay the same across resets. pathIndexes is
			// kept with it because its cached indexes point into that map.
			if (!sharedColumnMap)
			{
				columnMap = new HeaderCollection();
				pathIndexes.Clear(); // used to cache paths to buffer indexes
			}
			rows.Clear();
			nodeIndexes.Clear();
			if (currentIndexes != null)
			{
				currentIndexes.Clear();
			}
			currentNode.Reset();
			currentNode = new PathNode();
		}


		public string GetRelativePath(string path)
		{
			String newPath = "/";
			if (HasParent())
			{ // path ctxt applies
				// fp and lp are the last '/' positions in the current node's name and in path.
				// Equal positions mean both sit at the same depth, while lp beyond fp means path
				// reaches below the current node.
				int fp = currentNode.GetName().LastIndexOf('/');
				int lp = path.LastIndexOf('/');
				if (fp == lp)
				{
					if (outputMode == OutputDotted)
					{
						if (lp == 0)
						{
							// root of doc element column
							newPath = StringUtil2.S(path, 1);
						}
						else
						{
							// xsd:element#"col" - attribute naming of column
							int i2 = path.LastIndexOf('@') + 1;
							if (i2 > lp)
							{
								newPath = StringUtil2.S(path, i2);
								return NormalizePath(newPath, pathSeparator);
							}
						}
					}
					else
					{
						if (path.EndsWith("/*"))
						{
							newPath = StringUtil2.C(path, 0, lp);
							lp = newPath.LastIndexOf('/');
							newPath = StringUtil2.S(newPath, lp + 1);
						}
						else
						{
							newPath = StringUtil2.S(path, lp + 1);
						}
					}
				}

				// For a deeper path, naming restarts after the current node's last slash. One more
				// leading segment is then dropped, except in dotted mode when the node name has
				// length 1 or less.
				if (lp > fp && lp != path.Length - 1)
				{
					newPath = StringUtil2.S(path, fp + 1);
					if (outputMode != OutputDotted || currentNode.GetName().Length > 1)
					{
						newPath = StringUtil2.S(newPath, newPath.IndexOf('/') + 1);
					}
				}

			}
			else
			{
				newPath = path;
			}


			if (outputMode == OutputDotted && newPath.IndexOf('@') > 0)
			{
				newPath = StringUtil.Fd(newPath, "@", "" + pathSeparator);
			}

			return NormalizePath(newPath, pathSeparator);
		}

		/// <summary>
		/// Returns path with each '/' and '[' turned into c, with ']' dropped and with '\' kept.
		/// For example, "a/b[1]" with '.' gives "a.b.1".
		/// </summary>
		public static string NormalizePath(string path, char c)
		{
			// Each input char writes at most one char, so a buffer of path.Length is enough.
			char[] buf = new char[path.Length];
			int bufPos = 0;

			bool skipInvalid = false;
			for (int idx = 0; idx < path.Length; idx++)
			{
				char pc = path[idx];
				if (pc == '/' || pc == '\\')
				{
					// A '/' or '\' right after a written '\' replaces that backslash with itself,
					// so "a\/b" gives "a/b". skipInvalid then survives the continue, so a doubled
					// backslash yields one '\' and does not escape the next slash.
					if (bufPos == 0 || buf[bufPos - 1] != '\\' || skipInvalid)
					{
						buf[bufPos] = (pc == '\\' ? '\\' : c);
						bufPos++;
						skipInvalid = false;
					}
					else
					{
						bufPos--;
						buf[bufPos] = pc;
						bufPos++;
						skipInvalid = true;
						continue;
					}
				}
				else
				{
					if (pc == '[')
					{ // xpath goodness
						buf[bufPos] = c;
						bufPos++;
					}
					else
					{
						if (pc != ']')
						{
							buf[bufPos] = pc;
							bufPos++;
						}
					}
				}

				skipInvalid = false;
			}

			return new string(buf, 0, bufPos);
		}
	}
}
