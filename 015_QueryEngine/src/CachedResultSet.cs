/*
 * Serves query rows held in memory as a cursor over a sequence of pages, and turns each cell's
 * stored text into a typed value on request. The position is pageOffset (rows in pages already
 * passed) plus pageRow (index within the current rows), and GetAbsoluteRowIndex returns their sum.
 * MoveNext steps through the current page and, at its end, calls LoadNextPage, which either
 * replays a page recorded in pageQueue or pulls a new one from pageSource, rebuilding columnMaps
 * each time. ReadValue uses columnMaps to find where a column's text lives in a row entry, then
 * uses that column's ColumnReader to convert it. Values written to this object are passed on to
 * each registered listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal class CachedResultSet : ITransport, IValueSink, IBitSet
	{
		/// <summary>
		/// Locates one result column inside a row entry. A resultIndex of 0 or more is a position
		/// in the entry's list, -1 resolves accessor against the entry itself, and -2 asks
		/// rowResolver using accessor.
		/// </summary>
		internal sealed class ColumnMap
		{
			public int resultIndex;

			public AttributeSpec accessor;
		}

		/// <summary>
		/// Snapshot of one page and the column maps built for it, queued in pageQueue so earlier
		/// pages can be revisited. The row count is taken from page.S() at construction, so
		/// GetPageRowCount still answers after ReleasePage drops the page reference.
		/// </summary>
		internal sealed class CachedPageState : PageQueueItem
		{
			public CachedResultSet.ColumnMap[] maps;

			public Off<IEntry> page;

			private int rowCount;

			public CachedPageState(CachedResultSet.ColumnMap[] maps, Off<IEntry> page)
			{
				this.maps = maps;
				this.page = page;
				this.rowCount = page.S();
			}

			public override void ReleasePage()
			{
				this.page = null;
			}

			public override int GetPageRowCount()
			{
				return this.rowCount;
			}
		}

		/// <summary>
		/// Rows of the current page; pageRow indexes into this list.
		/// </summary>
		private Off<IEntry> rows;

		private IDataSetSource pageSource;

		/// <summary>
		/// One map per result column, parallel to columnDescs and readers. It is rebuilt for each
		/// new page because BuildColumnMaps reads positions from the first row of rows.
		/// </summary>
		private CachedResultSet.ColumnMap[] columnMaps;

		private ColumnDesc[] columnDescs;

		private ColumnReader[] readers;

		private PageQueue pageQueue;

		private bool forceExactNames;

		private bool useTableAlias;

		private ByteStreamBase openStream;

		/// <summary>
		/// Cache used by LookupBinaryValue: cachedValues holds one slot per column for the absolute
		/// row cachedRowIndex, with DBNull marking a lookup that found nothing; -1 means no row is
		/// cached.
		/// </summary>
		private int cachedRowIndex;

		private int cachedColumnIndex;

		private object[] cachedValues;

		private bool usePaging;

		private IEntry rowResolver;

		private IErrorLogger logger;

		/// <summary>
		/// Returned by GetRowIndexHint; -1 until a hint is set, and Reset2 restores -1.
		/// </summary>
		private int rowIndexHint = -1;

		/// <summary>
		/// Number of rows in pages before the current one, added to pageRow to give the absolute
		/// index.
		/// </summary>
		private int pageOffset = 0;

		/// <summary>
		/// Index in rows of the current row; -1 means before the first row, which ReadValue refuses
		/// to read.
		/// </summary>
		protected internal int pageRow = -1;

		/// <summary>
		/// Position of the current page in pageQueue; LoadNextPage increments it before looking for
		/// a queued page.
		/// </summary>
		private int pageIndex = 0;

		protected internal Off<IValueSink> listeners = new Off<IValueSink>();

		private bool qualifyColumnNames = false;

		public CachedResultSet()
		{
		}

		/// <summary>
		/// Wraps an already fetched page and builds its column maps at once from the first row,
		/// with table aliases used for qualified names.
		/// </summary>
		public CachedResultSet(Off<IEntry> rows, ColumnSpec spec, IProviderContext context, CommandBase command) : this(spec, context, command)
		{
			this.rows = rows;
			this.rowIndexHint = -1;
			this.forceExactNames = false;
			this.useTableAlias = true;
			this.BuildColumnMaps();
			this.columnDescs = this.CreateColumnDescs();
			this.readers = this.CreateReaders();
		}

		public CachedResultSet(ColumnSpec spec, IProviderContext context, CommandBase command) : base(spec, context, command)
		{
			this.cachedRowIndex = -1;
			this.cachedColumnIndex = -1;
			this.columnDescs = this.CreateColumnDescs();
			this.readers = this.CreateReaders();
		}

		/// <summary>
		/// Call this after the paging and naming setters, because it builds column maps from them
		/// and, when usePaging is set, seeds pageQueue with the current rows as page 0. The logger
		/// is created only when base.f is set.
		/// </summary>
		public void Initialize()
		{
			this.BuildColumnMaps();
			bool flag = base.f != null;
			if (flag)
			{
				bool flag2 = this.usePaging;
				if (flag2)
				{
					this.pageQueue = new PageQueue();
					this.pageQueue.o(new CachedResultSet.CachedPageState(this.columnMaps, this.rows));
				}
				this.logger = ((IConnectionContext)base.f).CreateLogger();
			}
		}

		public void SetPageSource(IDataSetSource source)
		{
			this.pageSource = source;
		}

		public void SetRowIndexHint(int hint)
		{
			this.rowIndexHint = hint;
		}

		public void SetUsePaging(bool value)
		{
			this.usePaging = value;
		}

		public void SetForceExactNames(bool value)
		{
			this.forceExactNames = value;
		}

		public void SetUseTableAlias(bool value)
		{
			this.useTableAlias = value;
		}

		public void SetQualifyColumnNames(bool value)
		{
			this.qualifyColumnNames = value;
		}

		public void SetRowResolver(IEntry resolver)
		{
			this.rowResolver = resolver;
		}

		internal IDataSetSource GetPageSource()
		{
			return this.pageSource;
		}

		/// <summary>
		/// Null and duplicate sinks are ignored, so each sink receives each value once.
		/// </summary>
		public override void AddListener(IValueSink sink)
		{
			bool flag = sink == null;
			if (!flag)
			{
				bool flag2 = !this.listeners.Contains(sink);
				if (flag2)
				{
					this.listeners.Add(sink);
				}
			}
		}

		/// <summary>
		/// Moves back only within the current page: at pageRow 0 or before the first row it returns
		/// false, even if earlier pages are held in pageQueue.
		/// </summary>
		public override bool TryMovePrevious()
		{
			bool result;
			bool flag = this.rows == null;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = this.pageRow <= 0;
				if (flag2)
				{
					result = false;
				}
				else
				{
					this.pageRow--;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Advances while pageRow is below rows.S() minus one. For example, with rows.S() of 3,
		/// pageRow goes from -1 to 0, 1 and 2, and the next call hands off to LoadNextPage.
		/// </summary>
		public override bool MoveNext()
		{
			bool flag = this.logger != null;
			if (flag)
			{
				int value = (this.rows == null) ? 0 : this.rows.S();
				this.logger.LogText(6, "", "QueryRS.Cursor: " + (this.pageRow + 1).ToString() + " of " + value.ToString());
			}
			bool result;
			bool flag2 = this.rows == null;
			if (flag2)
			{
				result = false;
			}
			else
			{
				bool flag3 = this.pageRow < this.rows.S() - 1;
				if (flag3)
				{
					this.pageRow++;
					result = true;
				}
				else
				{
					result = this.LoadNextPage();
				}
			}
			return result;
		}

		/// <summary>
		/// An index of -1 with pageQueue.U() above 0 is delegated to IsEmpty. Otherwise -1 rewinds
		/// only while still on page 0 and returns false once later pages have been loaded.
		/// </summary>
		public override bool TrySeek(int index)
		{
			bool flag = this.pageQueue != null && index == -1 && this.pageQueue.U() > 0;
			bool result;
			if (flag)
			{
				result = this.IsEmpty();
			}
			else
			{
				bool flag2 = index == -1;
				if (flag2)
				{
					bool flag3 = this.pageIndex > 0;
					if (flag3)
					{
						result = false;
						return result;
					}
					this.pageIndex = 0;
					this.pageOffset = 0;
					this.pageRow = -1;
				}
				// The absolute index becomes a page-relative row. For example, with pageOffset 100
				// and index 105, pageRow becomes 5; an accepted result ranges from -1 to rows.S()
				// minus one.
				int num = index - this.pageOffset;
				bool flag4 = num >= -1 && num < this.rows.S();
				if (flag4)
				{
					this.pageRow = num;
					result = true;
				}
				else
				{
					// An index outside the current page throws rather than loading another page.
					string filename = "QueryResultSet";
					string format = "Index out of range: The index must be between 1 and {0}.";
					object[] array = new object[2];
					array[0] = 0;
					array[1] = this.rows.S();
					throw new ConnectionException(filename, ErrorFactory.y(format, array));
				}
			}
			return result;
		}

		/// <summary>
		/// Clears all paging state and the binary-value cache so the cursor can be filled again.
		/// pageSource.Open() is called before base.Reset2 so later FetchPage calls can read from
		/// the source again.
		/// </summary>
		public override void Reset2()
		{
			this.columnMaps = null;
			this.rows = null;
			this.pageRow = -1;
			this.pageOffset = 0;
			this.pageQueue = null;
			this.pageIndex = 0;
			this.rowIndexHint = -1;
			this.ReleaseCachedValues();
			bool flag = this.pageSource != null;
			if (flag)
			{
				this.pageSource.Open();
			}
			base.Reset2();
		}

		public override int GetAbsoluteRowIndex()
		{
			return this.pageOffset + this.pageRow;
		}

		public override ITransport Clone()
		{
			// CopyTo gives the copy its own rows list but shares columnMaps, columnDescs, readers
			// and pageQueue by reference, so pages queued through either instance are seen by
			// both.
			CachedResultSet copy = new CachedResultSet();
			this.CopyTo(copy);
			return copy;
		}

		public override int GetRowIndexHint()
		{
			return this.rowIndexHint;
		}

		/// <summary>
		/// Forwards the value to every listener in registration order.
		/// </summary>
		public void WriteValue(object value)
		{
			int num = 0;
			while (true)
			{
				bool flag = num >= this.listeners.S();
				if (flag)
				{
					break;
				}
				this.listeners.PQ(num).WriteValue(value);
				num++;
			}
		}

		public void WriteTyped(OIt value)
		{
			int num = 0;
			while (true)
			{
				bool flag = num >= this.listeners.S();
				if (flag)
				{
					break;
				}
				this.listeners.PQ(num).WriteTyped(value);
				num++;
			}
		}

		/// <summary>
		/// A valid index also moves the cursor: any value from -1 to GetSetCount() minus one
		/// becomes pageRow.
		/// </summary>
		public bool IsSet(int index)
		{
			bool result;
			bool flag = index < -1 || index >= this.GetSetCount();
			if (flag)
			{
				result = false;
			}
			else
			{
				this.pageRow = index;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Passed to pageQueue only when paging is on; otherwise it does nothing.
		/// </summary>
		public void SetBit(int index)
		{
			bool flag = this.pageQueue != null;
			if (flag)
			{
				this.pageQueue.t(index);
			}
		}

		public int GetFirstSet()
		{
			bool flag = this.pageQueue != null;
			int result;
			if (flag)
			{
				result = this.pageQueue.G();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Counts rows of the current page only, and returns 0 when there are none.
		/// </summary>
		public int GetSetCount()
		{
			bool flag = this.rows != null;
			int result;
			if (flag)
			{
				result = this.rows.S();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// When pageQueue.q() returns 0, restores page 0 from the queue (its maps and rows) and
		/// positions before its first row, returning true. Otherwise the state is left unchanged
		/// and the method returns false.
		/// </summary>
		public bool IsEmpty()
		{
			bool result;
			bool flag = this.pageQueue != null && this.pageQueue.q() == 0;
			if (flag)
			{
				CachedResultSet.CachedPageState state = (CachedResultSet.CachedPageState)this.pageQueue.e(0);
				this.columnMaps = state.maps;
				this.rows = state.page;
				this.pageIndex = 0;
				this.pageOffset = 0;
				this.pageRow = -1;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Loads the next page, the same step MoveNext takes at the end of a page.
		/// </summary>
		public bool IsFull()
		{
			return this.LoadNextPage();
		}

		public bool Reset()
		{
			return true;
		}

		protected internal override void CopyTo(ITransport target)
		{
			CachedResultSet copy = (CachedResultSet)target;
			copy.rowIndexHint = this.rowIndexHint;
			copy.rows = new Off<IEntry>();
			copy.rows.t(this.rows);
			copy.columnMaps = this.columnMaps;
			copy.columnDescs = this.columnDescs;
			copy.readers = this.readers;
			copy.pageRow = this.pageRow;
			copy.pageOffset = this.pageOffset;
			copy.pageQueue = this.pageQueue;
			copy.pageIndex = this.pageIndex;
			base.CopyTo(target);
		}

		/// <summary>
		/// Gets a column's value for the current row. Maps with -2 are answered by rowResolver. The
		/// others take text from the row entry, which may be replaced by a value computed through
		/// desc.b or desc.P, and then pass it to the column's reader. A request for type 1 on a
		/// definition whose G() is 1 and n() is 3 goes through LookupBinaryValue instead, when a
		/// lookup is available.
		/// </summary>
		protected internal override object ReadValue(int column, int type, int scale)
		{
			bool flag = this.pageRow == -1;
			if (flag)
			{
				throw new ConnectionException("CBaseResultSet", ErrorFactory.y("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			ColumnDesc desc = this.columnDescs[column];
			bool flag2 = desc == null || this.rows == null;
			object result;
			if (flag2)
			{
				result = null;
			}
			else
			{
				CachedResultSet.ColumnMap map = this.columnMaps[column];
				int index = map.resultIndex;
				string text = null;
				// A -2 map bypasses the row entry entirely.
				bool flag3 = -2 == index;
				if (flag3)
				{
					result = this.rowResolver.hA(map.accessor.C);
				}
				else
				{
					IEntry entry = this.rows.PQ(this.pageRow);
					bool flag4 = entry == null;
					if (flag4)
					{
						result = null;
					}
					else
					{
						bool flag5 = index > -1;
						if (flag5)
						{
							// For a positional entry, an index past the end of the list leaves
							// text null, and the reader converts that null.
							ArrayList arrayList = ((BagAdapter)entry).hZ();
							bool flag6 = arrayList.Count > index;
							if (flag6)
							{
								text = (string)arrayList[index];
							}
						}
						else
						{
							bool flag7 = !entry.hE();
							if (flag7)
							{
								text = ((BagAdapter)entry).B().su(map.accessor, true);
							}
						}
						// The computed value is returned unconverted only when its converter's
						// GetRank() equals the requested type. Otherwise cnz.z turns it into text,
						// which then flows through the reader below.
						bool flag8 = desc.b != null && desc.J;
						if (flag8)
						{
							try
							{
								int num = -99;
								IValueConverter valueConverter = desc.b.bs();
								bool flag9 = valueConverter != null;
								if (flag9)
								{
									num = desc.b.bs().GetRank();
								}
								object obj = desc.b.bP(entry);
								bool flag10 = num == type;
								if (flag10)
								{
									result = obj;
									return result;
								}
								text = cnz.z(obj);
							}
							catch (Exception ex)
							{
								// Any failure here, including one from the computation, surfaces
								// as a ConnectionException that wraps the original.
								throw new ConnectionException("", CryptoException.e(ex), ex);
							}
						}
						else
						{
							bool flag11 = desc.P != null && desc.cxx;
							if (flag11)
							{
								text = desc.P.S((string)null);
							}
						}
						ColumnDefinition definition = desc.W();
						bool flag12 = type == 1;
						if (flag12)
						{
							bool flag13 = definition.G() == 1 && definition.n() == 3;
							if (flag13)
							{
								IRecordLookup lookup = (base.n == null) ? null : base.n.e();
								bool flag14 = lookup != null;
								if (flag14)
								{
									result = this.LookupBinaryValue(lookup, definition, column, text);
									return result;
								}
							}
						}
						object obj2;
						// A conversion failure is rethrown unless base.d(type) holds; in that case
						// it is logged at level 0 and null is returned.
						try
						{
							ColumnReader reader = this.readers[column];
							obj2 = reader.ConvertValue(text, type, scale);
						}
						catch (Exception ex2)
						{
							string str = "Error obtaining value for column '" + definition.H() + "': " + StringHelper.Cd(ex2);
							bool flag15 = !base.d(type);
							if (flag15)
							{
								throw new ConnectionException("", str, ex2);
							}
							bool flag16 = this.logger != null;
							if (flag16)
							{
								this.logger.LogText(0, "", str);
							}
							result = null;
							return result;
						}
						result = obj2;
					}
				}
			}
			return result;
		}

		internal Off<IEntry> GetCachedRows()
		{
			return this.rows;
		}

		internal void SetCachedRows(Off<IEntry> rows)
		{
			this.rows = rows;
		}

		public override int GetRowCount()
		{
			return (this.rows == null) ? 0 : this.rows.S();
		}

		/// <summary>
		/// Builds one reader per column node of E: definitions whose G() is 5, 6 or 17 get a
		/// DateTimeColumnReader variant, and all others get a DefaultColumnReader. The result is an
		/// empty array rather than null when there are no nodes.
		/// </summary>
		private ColumnReader[] CreateReaders()
		{
			ColumnReader[] array = null;
			bool flag = this.E != null;
			if (flag)
			{
				IReferenceList<INode> nodes = this.E.vv();
				bool flag2 = nodes.H() > 0;
				if (flag2)
				{
					array = new ColumnReader[nodes.H()];
					for (int i = 0; i < array.Length; i++)
					{
						ColumnDesc desc = nodes.r(i).p();
						ColumnDefinition definition = desc.W();
						ColumnReader reader = null;
						switch (definition.G())
						{
						case 5:
						case 6:
						case 17:
							reader = DateTimeColumnReader.Create(base.f, definition);
							break;
						default:
							reader = DefaultColumnReader.Create(base.f, definition);
							break;
						}
						array[i] = reader;
					}
				}
			}
			return (array != null) ? array : new ColumnReader[0];
		}

		/// <summary>
		/// Entry i comes from node i, which keeps columnDescs aligned with readers and columnMaps.
		/// </summary>
		private ColumnDesc[] CreateColumnDescs()
		{
			bool flag = this.E == null;
			ColumnDesc[] result;
			if (flag)
			{
				result = new ColumnDesc[0];
			}
			else
			{
				IReferenceList<INode> nodes = this.E.vv();
				ColumnDesc[] array = new ColumnDesc[nodes.H()];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = nodes.r(i).p();
				}
				result = array;
			}
			return result;
		}

		/// <summary>
		/// Decides, for each column, where ReadValue will find its text. When the first row
		/// satisfies hE(), its hm() table maps names to positions; otherwise resultIndex is -1 and
		/// an accessor is built from the name.
		/// </summary>
		protected internal void BuildColumnMaps()
		{
			Hashtable hashtable = null;
			bool flag = this.rows != null && this.rows.S() > 0 && ((BagAdapter)this.rows.PQ(0)).hE();
			if (flag)
			{
				hashtable = ((BagAdapter)this.rows.PQ(0)).hm();
			}
			bool flag2 = this.E == null;
			if (flag2)
			{
				this.columnMaps = new CachedResultSet.ColumnMap[0];
			}
			else
			{
				this.columnMaps = new CachedResultSet.ColumnMap[this.E.vv().H()];
				for (int i = 0; i < this.E.vv().H(); i++)
				{
					CachedResultSet.ColumnMap map = new CachedResultSet.ColumnMap();
					ColumnDesc desc = this.E.vv().r(i).p();
					// A non-empty cxy sends the column to rowResolver with -2, whatever the rows
					// contain.
					bool flag3 = !StringHelper.Ev(desc.cxy);
					if (flag3)
					{
						map.resultIndex = -2;
						map.accessor = PathResolver.wV(desc.T);
					}
					else
					{
						bool flag4 = hashtable != null && desc.T != null;
						if (flag4)
						{
							bool flag5 = !this.forceExactNames && this.qualifyColumnNames && desc.b == null;
							string key;
							if (flag5)
							{
								// The prefix comes from Pb() when useTableAlias is set and from
								// d() otherwise; for example, prefix t and column Name give the
								// key t.name.
								string str = this.useTableAlias ? desc.W().Pb() : desc.W().d();
								key = (str + "." + desc.T).ToLower();
							}
							else
							{
								key = desc.T.ToLower();
							}
							object obj = null;
							bool flag6 = hashtable.ContainsKey(key);
							if (flag6)
							{
								obj = hashtable[key];
							}
							else
							{
								// Falls back to the column name as written, for a table keyed in
								// its original case.
								bool flag7 = hashtable.ContainsKey(desc.T);
								if (flag7)
								{
									obj = hashtable[desc.T];
								}
							}
							bool flag8 = obj != null;
							if (flag8)
							{
								map.resultIndex = (int)obj;
							}
							else
							{
								// With no match, resultIndex is -1 and no accessor is set on this
								// path.
								map.resultIndex = -1;
							}
						}
						else
						{
							map.resultIndex = -1;
							string text;
							bool flag9 = this.qualifyColumnNames;
							if (flag9)
							{
								string str2 = desc.W().d();
								bool flag10 = str2 == null;
								if (flag10)
								{
									// When d() gives no table name, the query clause's a()
									// supplies the qualifier.
									IQueryClause clause = this.E.vK();
									bool flag11 = clause != null;
									if (flag11)
									{
										str2 = clause.a();
									}
								}
								text = str2 + "." + desc.T;
							}
							else
							{
								text = desc.T;
							}
							bool flag12 = text != null;
							if (flag12)
							{
								text = StringHelper.mT(text, true);
								// If no accessor can be built from the text, desc.T itself is
								// rewritten by StringHelper.MF and the build is tried again, which
								// changes the column description in place.
								bool flag13 = desc != null && (map.accessor = PathResolver.wV(text)) == null;
								if (flag13)
								{
									desc.T = StringHelper.MF(desc.T);
									map.accessor = PathResolver.wV(desc.T);
								}
							}
						}
					}
					this.columnMaps[i] = map;
				}
			}
		}

		/// <summary>
		/// Tries the next queued page first and, when there is none, fetches from pageSource. A
		/// null fetch leaves an empty page and returns false. An empty page recurses, so pageIndex
		/// advances each time. A non-empty page becomes current at pageRow 0, gets fresh maps and
		/// is appended to pageQueue when paging is on.
		/// </summary>
		private bool LoadNextPage()
		{
			this.pageIndex++;
			bool flag = this.pageQueue != null && this.pageIndex < this.pageQueue.U();
			bool result;
			if (flag)
			{
				CachedResultSet.CachedPageState state = (CachedResultSet.CachedPageState)this.pageQueue.e(this.pageIndex);
				// pageOffset grows by the size of the page being left; for example, leaving a
				// 50-row page at offset 100 puts the new page at offset 150.
				this.pageOffset += (this.rows == null) ? 0 : this.rows.S();
				this.columnMaps = state.maps;
				this.rows = state.page;
				this.pageRow = 0;
				result = true;
			}
			else
			{
				// num is taken before the rows are cleared, so pageOffset can still count the
				// discarded rows.
				int num = (this.rows == null) ? 0 : this.rows.S();
				bool flag2 = this.rows != null && this.pageQueue == null;
				if (flag2)
				{
					// Without a queue, the old rows are dropped and cannot be revisited.
					this.rows.Clear();
				}
				Off<IEntry> off = this.FetchPage();
				bool flag3 = off == null;
				if (flag3)
				{
					this.rows = new Off<IEntry>();
					this.pageRow = 0;
					result = false;
				}
				else
				{
					bool flag4 = off.S() == 0;
					if (flag4)
					{
						// On an empty fetch, discarded rows are counted here only if they were
						// cleared. The recursive call then sees an empty rows list and does not
						// count them twice, while queued rows are counted by that later call.
						if (flag2)
						{
							this.pageOffset += num;
						}
						result = this.LoadNextPage();
					}
					else
					{
						this.pageOffset += num;
						this.rows = off;
						this.BuildColumnMaps();
						this.pageRow = 0;
						bool flag5 = this.pageQueue != null;
						if (flag5)
						{
							this.pageQueue.o(new CachedResultSet.CachedPageState(this.columnMaps, this.rows));
						}
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when there is no source or it is not open. Otherwise it gets the rows and
		/// passes this cursor to every listener's WriteValue before returning them. Any failure is
		/// logged and rethrown as a ConnectionException.
		/// </summary>
		private Off<IEntry> FetchPage()
		{
			bool flag = this.pageSource == null;
			Off<IEntry> result;
			if (flag)
			{
				result = null;
			}
			else
			{
				try
				{
					bool flag2 = !this.pageSource.IsOpen();
					if (flag2)
					{
						result = null;
					}
					else
					{
						Off<IEntry> off = this.pageSource.GetRows();
						for (int i = 0; i < this.listeners.S(); i++)
						{
							this.listeners.PQ(i).WriteValue(this);
						}
						result = off;
					}
				}
				catch (Exception ex)
				{
					bool flag3 = this.logger != null;
					if (flag3)
					{
						this.logger.LogException(0, "", ex);
					}
					throw new ConnectionException("", CryptoException.e(ex), ex);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets a binary value through lookup, keyed by the cell's text, and caches it per absolute
		/// row. A cached byte[] or DBNull for the same row is returned without a lookup, while an
		/// empty slot triggers a fresh one. Moving to a new row replaces the whole cache array. The
		/// lookup runs only when base.f is a ConnectionBase; otherwise DBNull is cached.
		/// </summary>
		private object LookupBinaryValue(IRecordLookup lookup, ColumnDefinition definition, int column, string text)
		{
			object obj = null;
			bool flag = this.cachedValues != null && this.cachedRowIndex == this.GetAbsoluteRowIndex();
			object result;
			if (flag)
			{
				obj = this.cachedValues[column];
				bool flag2 = obj is byte[];
				if (flag2)
				{
					result = obj;
					return result;
				}
				bool flag3 = obj == System.DBNull.Value;
				if (flag3)
				{
					result = null;
					return result;
				}
			}
			else
			{
				this.cachedValues = new object[this.bD()];
			}
			IEntry session = ConfigurationFactory.CreateSession();
			session.sh("Value", text);
			bool flag4 = base.f is ConnectionBase;
			if (flag4)
			{
				obj = lookup.LookupRecord((ConnectionBase)base.f, definition, session);
			}
			this.cachedRowIndex = this.GetAbsoluteRowIndex();
			this.cachedColumnIndex = column;
			bool flag5 = obj != null;
			if (flag5)
			{
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				ByteStreamBase stream = (ByteStreamBase)obj;
				byte[] array = new byte[1024];
				// Copies in 1024-byte chunks until Jf returns 0 or less, then calls hK on the
				// stream and keeps the collected bytes.
				while (true)
				{
					int num = stream.Jf(array, 0, 1024);
					bool flag6 = num > 0;
					if (!flag6)
					{
						break;
					}
					memoryStream.Write(array, 0, num);
				}
				stream.hK();
				obj = memoryStream.ToArray();
			}
			this.cachedValues[column] = ((obj != null) ? obj : System.DBNull.Value);
			result = obj;
			return result;
		}

		/// <summary>
		/// An error from hK on openStream is swallowed and the field is cleared anyway, so a close
		/// failure cannot stop Reset2. The row cache returns to its no-row state.
		/// </summary>
		private void ReleaseCachedValues()
		{
			bool flag = this.openStream != null;
			if (flag)
			{
				try
				{
					try
					{
						this.openStream.hK();
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					this.openStream = null;
				}
			}
			this.cachedRowIndex = -1;
			this.cachedColumnIndex = -1;
			this.cachedValues = null;
		}
	}
}
