/*
 * Reads a union as one row stream: the top branch's rows come first, then the bottom branch's rows
 * converted to the top's column types. For UNION (not ALL), a row is skipped when its hash was
 * already seen, and INTERSECT and EXCEPT are rejected. For a NamedSource flagged recursive, the
 * bottom branch is not run up front. Instead a RecursionLimitedCursor is bound under the CTE name,
 * rows handed to ShouldRetry are queued into it, and the bottom query runs against that cursor.
 * The cursor counts levels and throws once MaximumRecursion (default 100) is reached.
 */
using System;
using System.Collections.Generic;
namespace QueryEngine
{
	internal class RecursiveUnionQuery : PushdownReader, IBindable, IDocumentNode2, IHasSession
	{
		private DataReader topReader;
		private DataReader bottomReader;
		private ColumnSet topQuery;
		private ColumnSet bottomQuery;
		/// <summary>
		/// Non-null only for UNION; holds the hashes of rows already returned.
		/// </summary>
		private HashSet<int> seenRowHashes;
		private IColumnInfo[] topColumns;
		private IColumnInfo[] bottomColumns;
		private bool bottomOpen;
		private TypeMap typeMap;
		/// <summary>
		/// True when the bottom branch's real execution is postponed until the first bottom read in
		/// ReadNextRow.
		/// </summary>
		private bool deferBottom = false;
		private IRow currentRow = null;
		private IDocumentModel documentModel = null;
		private string cteName;
		private bool isRecursive;
		private bool topExhausted;
		private CacheEntry recursionCursor;
		private SyncHashtable<string, ItemList<IColumnInfo>> columnIndex = new SyncHashtable<string, ItemList<IColumnInfo>>();
		internal RecursiveUnionQuery(IExecutionSource source, BuildContext context, IAliasedSource union, JoinKind joinKind, ISession2 session)
		: base(source, context, union.I().fu(), joinKind, session)
		{
			UnionKind kind = union.A();
			if (kind == UnionKind.Intersect || kind == UnionKind.Except)
			{
				throw new Exception(kind + " is not supported.");
			}
			if (kind == UnionKind.Union)
			{
				this.seenRowHashes = new HashSet<int>();
			}
			if (union is NamedSource)
			{
				this.cteName = ((NamedSource)union).GetAlias();
				this.isRecursive = ((NamedSource)union).IsDistinct();
			}
			this.topQuery = union.I();
			this.bottomQuery = union.U();
			this.typeMap = context.GetConfig().qa();
		}
		protected override void DisposeState(DataReader reader)
		{
			base.DisposeState(reader);
			if (this.bottomReader != null)
			{
				this.bottomReader.Close();
			}
		}
		private bool HasRecursionCursor()
		{
			return this.recursionCursor != null;
		}
		/// <summary>
		/// When both a recursion cursor and a CTE name exist, the cursor is bound under that name
		/// on the executing command before the branch runs, so the branch's references to the CTE
		/// read the queued rows. The finally block pops the trace output together with any error.
		/// </summary>
		private DataReader ExecuteBranch(CacheEntry cursor, ColumnSet query, IDocumentModel model, IRow row, int mode, string branch)
		{
			if (cursor != null && this.cteName != null)
			{
				IResultCursor request = model.GetContext().GetRequest();
				if (request is ExecutableCommand)
				{
					((ExecutableCommand)request).Bind(this.cteName, cursor);
				}
			}
			Exception error = null;
			DataReader reader = null;
			try
			{
				if (ExecutionModel.tracingEnabled)
				{
					ExecutionModel.PushTrace("*** Executing " + branch + " union query " + (mode == 2 ? "(Schema only) " : "") + "*** ");
				}
				reader = this.ExecuteRemoteQuery(query, row, mode, model);
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				ExecutionModel.PopTrace(error, reader);
			}
			return reader;
		}
		protected override DataReader CreateState(IDocumentModel model, TableInfo table, IColumnInfo[] columns, IRow row, int mode)
		{
			this.currentRow = row;
			this.documentModel = model;
			this.topReader = this.ExecuteBranch(null, this.topQuery, model, row, mode, "top");
			// If both branches start from a table of the same name, the bottom runs with mode 2,
			// which the trace labels schema only.
			if (PageOps.V(mode))
			{
				TableInfo topTable = this.topQuery.fu();
				TableInfo bottomTable = this.bottomQuery.fu();
				if (IdentifierUtil.NamesEqual(topTable.A(), bottomTable.A()))
				{
					mode = 2;
				}
			}
			else if (!PageOps.M(mode) && model.GetContext().GetRegistry().B())
			{
				this.deferBottom = true;
				mode = 2;
			}
			// A recursive CTE never runs its bottom here; the cursor stands in, and CreateColumns
			// copies its columns from the top.
			if (this.isRecursive)
			{
				this.deferBottom = true;
				int maxRecursion = this.documentModel.GetContext().GetSession().ic("MaximumRecursion", 100);
				this.Bind(new RecursiveUnionQuery.RecursionLimitedCursor(maxRecursion));
			}
			else
			{
				this.bottomReader = this.ExecuteBranch(null, this.bottomQuery, model, row, mode, "bottom");
			}
			return this.topReader;
		}
		protected override IColumnInfo[] CreateColumns(DataReader reader, IDocumentModel model)
		{
			this.topColumns = this.topReader.GetColumns();
			// With a recursion cursor there is no bottom reader yet, so the top's columns serve
			// for both sides.
			this.bottomColumns = this.HasRecursionCursor() ? this.topColumns : this.bottomReader.GetColumns();
			this.BuildColumnIndex();
			if (this.HasRecursionCursor())
			{
				this.recursionCursor.SetValues(this.topColumns);
			}
			return this.topColumns;
		}
		private void BuildColumnIndex()
		{
			if (this.topColumns.Length != this.bottomColumns.Length)
			{
				string message = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
				throw new Exception(string.Format(message, this.topColumns.Length, this.bottomColumns.Length));
			}
			// Keys are the alias, or the name if the alias is blank, lowercased. A name that
			// differs from its alias is added afterwards, and only if no alias already uses that
			// key.
			SyncHashtable<string, ItemList<IColumnInfo>> aliases = new SyncHashtable<string, ItemList<IColumnInfo>>();
			for (int i = 0; i < this.topColumns.Length; i++)
			{
				IColumnInfo top = this.topColumns[i];
				IColumnInfo bottom = this.bottomColumns[i];
				IColumnInfo column = top;
				int size = top.mr();
				int bottomSize = bottom.mr();
				// Example widths: top 10 and bottom 25 gives 25; top 10 and bottom -1 gives -1;
				// top -1 stays -1 whatever the bottom is.
				bool keepSize = size < 0 || size >= bottomSize && bottomSize >= 0;
				if (!keepSize)
				{
					size = bottomSize;
					column = new ColumnDefinition3(column.mJ(), column.mw(), column.mK(), column.mc(), column.mq(), column.mf(), column.mu(), column.mm(), 0, size, column.mv(), column.mG(), column.mN(), column.mZ(), column.Xa(), column.XE(), column.Xl(), column.Xy(), column.Xi(), column.Xs(), column.Xh(), ColumnMetadata.U(column));
				}
				string name = column.mf();
				string alias = column.mu();
				if (IdentifierUtil.IsBlank(alias))
				{
					alias = name;
				}
				alias = alias.ToLower();
				name = name.ToLower();
				this.AddColumn(this.columnIndex, alias, column, true);
				if (!IdentifierUtil.NamesEqual(name, alias))
				{
					this.AddColumn(aliases, name, column, false);
				}
			}
			foreach (string key in aliases.GetKeys())
			{
				if (!this.columnIndex.ContainsKey(key))
				{
					this.columnIndex.Put(key, aliases.Get(key));
				}
			}
		}
		/// <summary>
		/// With mergeExisting, a column is appended to an existing key unless one with the same
		/// name and alias is already there. Without it, an existing key is left alone.
		/// </summary>
		private void AddColumn(SyncHashtable<string, ItemList<IColumnInfo>> index, string key, IColumnInfo column, bool mergeExisting)
		{
			ItemList<IColumnInfo> columns;
			if (index.ContainsKey(key))
			{
				if (!mergeExisting)
				{
					return;
				}
				columns = index.Get(key);
				ColumnEnumerator<IColumnInfo> enumerator = columns.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IColumnInfo existing = enumerator.Current;
						if (IdentifierUtil.NamesEqual(existing.mf(), column.mf()) && IdentifierUtil.NamesEqual(existing.mu(), column.mu()))
						{
							return;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			else
			{
				columns = new ItemList<IColumnInfo>();
				index.Put(key, columns);
			}
			columns.Add(column);
		}
		protected override void RegisterColumns(TableInfo table, IDocumentModel model, IColumnInfo[] columns)
		{
			ItemList<TableInfo> tables = new ItemList<TableInfo>();
			tables.Add(table);
			model.Process(false, false, tables, this.columnIndex, columns, 0);
		}
		/// <summary>
		/// Rewinds the bottom reader through IsNull(NoPosition) and marks it readable again.
		/// </summary>
		private void ResetBottom()
		{
			this.bottomReader.IsNull(ExecutionCursor.NoPosition);
			this.bottomOpen = true;
		}
		protected override void CloseState(DataReader reader)
		{
			base.CloseState(reader);
			// A deferred bottom has not run for real yet, so there is nothing to rewind.
			if (!this.deferBottom)
			{
				this.ResetBottom();
			}
			// Clearing the hashes lets a re-run return the same rows again.
			if (this.seenRowHashes != null)
			{
				this.seenRowHashes.Clear();
			}
		}
		private IRow ReadNextRow(DataReader reader, IRow row)
		{
			if (!this.topExhausted)
			{
				IRow topRow = base.ReadRow(reader, row);
				if (topRow != null)
				{
					return topRow;
				}
				// Once the top is drained in recursive mode, Unbind marks the cursor's current
				// level as complete before the bottom runs.
				if (this.HasRecursionCursor())
				{
					this.topExhausted = true;
					this.recursionCursor.Unbind();
				}
			}
			// A closed bottom ends the stream unless it is deferred; a deferred bottom runs now,
			// with the model's depth as its mode.
			if (!this.bottomOpen)
			{
				if (!this.deferBottom)
				{
					return null;
				}
				int mode = this.documentModel.GetContext().GetDepth();
				if (this.bottomReader != null)
				{
					this.bottomReader.Close();
				}
				this.bottomReader = this.ExecuteBranch(this.recursionCursor, this.bottomQuery, this.documentModel, this.currentRow, mode, this.HasRecursionCursor() ? "recursive" : "bottom");
				this.ResetBottom();
				this.deferBottom = false;
			}
			if (!this.bottomReader.HasRows())
			{
				this.bottomOpen = false;
				return null;
			}
			int count = this.bottomReader.FieldCount();
			for (int i = 0; i < count; i++)
			{
				// Each bottom value is converted to the top column's type and wrapped with that
				// type code.
				row.AddNode(new IntegerConstant(this.ConvertValue(i, this.bottomReader.GetValue(i)), this.topColumns[i].mm(), base.UsesLegacyMode()));
			}
			return row;
		}
		protected override IRow ReadRow(DataReader reader, IRow row)
		{
			IRow result;
			int hash;
			// Keeps reading until it reaches a row whose hash is new; ALL unions and the end of
			// data return at once.
			do
			{
				row.Clear();
				result = this.ReadNextRow(reader, row);
				if (result == null || this.seenRowHashes == null)
				{
					return result;
				}
				hash = this.ComputeRowHash(result);
			}
			while (this.seenRowHashes.Contains(hash));
			this.seenRowHashes.Add(hash);
			return result;
		}
		private object ConvertValue(int ordinal, object value)
		{
			// The same type code means no conversion; otherwise typeMap converts the value to the
			// top column's type.
			if (this.topColumns[ordinal].mm() == this.bottomColumns[ordinal].mm())
			{
				return value;
			}
			return this.typeMap.V(this.typeMap.CG(value), this.topColumns[ordinal].mm(), this.topColumns[ordinal].mG());
		}
		private int ComputeRowHash(IRow row)
		{
			return row.GetHashCode();
		}
		public void Bind(CacheEntry cursor)
		{
			this.recursionCursor = cursor;
		}
		protected override void BindFilter(DataReader reader, IVisitor2 filter)
		{
			reader.ApplyFilter(filter);
			if (this.bottomReader != null)
			{
				this.bottomReader.ApplyFilter(filter);
			}
		}
		/// <summary>
		/// Without a recursion cursor, or with null rows, this always returns true. Otherwise the
		/// rows are queued as the next level's input, and it returns true when rows arrived, the
		/// limit is reached or the queue is empty.
		/// </summary>
		protected override bool ShouldRetry(ItemList<IRow> rows)
		{
			if (!(this.HasRecursionCursor() && rows != null))
			{
				return true;
			}
			this.recursionCursor.SetNodes(rows);
			return rows.CountItems() > 0 || this.IsLimitReached() || this.recursionCursor.IsBound();
		}
		/// <summary>
		/// Prefetch is off while a recursion cursor is bound.
		/// </summary>
		protected override bool AllowsPrefetch()
		{
			return !this.HasRecursionCursor();
		}
		/// <summary>
		/// Serves queued rows as a reader for the recursive branch and counts levels:
		/// remainingInLevel holds the rows left in the current level, and pendingCount holds the
		/// rows queued for the next level.
		/// </summary>
		private sealed class RecursionLimitedCursor : CacheEntry, DataReader
		{
			private IRow current;
			private IColumnInfo[] columns;
			private int pendingCount;
			private int remainingInLevel;
			private bool levelComplete;
			private int maxRecursion;
			private RecursiveUnionQuery.RecursionLimitedCursor.RowQueue queue = new RecursiveUnionQuery.RecursionLimitedCursor.RowQueue();
			private int depth = 0;
			public RecursionLimitedCursor(int maxRecursion)
			{
				this.maxRecursion = maxRecursion;
			}
			/// <summary>
			/// Example: levelComplete is set and 3 rows are pending. The first dequeue sets
			/// remainingInLevel to 3, and the next two lower it to 1. The fourth lowers it to 0,
			/// raises depth to 1 and starts a new level from pendingCount. Reaching maxRecursion
			/// throws.
			/// </summary>
			private void AdvanceRecursion()
			{
				if (this.levelComplete)
				{
					this.remainingInLevel = this.pendingCount;
					this.pendingCount = 0;
					this.levelComplete = false;
				}
				else
				{
					this.remainingInLevel--;
					if (this.remainingInLevel > 0)
					{
						return;
					}
					this.depth++;
					if (this.depth >= this.maxRecursion)
					{
						throw new Exception("The maximum recursion " + this.maxRecursion + " has been exhausted before statement completion.");
					}
					this.remainingInLevel = this.pendingCount;
					this.pendingCount = 0;
				}
			}
			public void SetValues(IColumnInfo[] columns)
			{
				this.columns = columns;
			}
			public void SetNodes(ItemList<IRow> rows)
			{
				ColumnEnumerator<IRow> enumerator = rows.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						this.queue.Enqueue(enumerator.Current);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				this.pendingCount += rows.CountItems();
			}
			public void Unbind()
			{
				this.levelComplete = true;
			}
			/// <summary>
			/// True when no rows are queued.
			/// </summary>
			public bool IsBound()
			{
				return this.queue.Count() == 0;
			}
			public bool Read()
			{
				return false;
			}
			/// <summary>
			/// Each successful call dequeues one row as the current row and advances the level
			/// count.
			/// </summary>
			public bool HasRows()
			{
				this.current = null;
				if (this.queue.Count() > 0)
				{
					this.current = this.queue.Dequeue();
					this.AdvanceRecursion();
				}
				return this.current != null;
			}
			/// <summary>
			/// Ignores the position; it clears the current row and reports whether any rows remain
			/// queued.
			/// </summary>
			public bool IsNull(int position)
			{
				this.current = null;
				return this.queue.Count() > 0;
			}
			public void Close()
			{
			}
			public IColumnInfo[] GetColumns()
			{
				return this.columns;
			}
			public object GetValue(int ordinal)
			{
				return this.current == null ? null : this.current.GetAt(ordinal).GetValue();
			}
			public object GetMappedValue(int ordinal, int mapping)
			{
				return this.GetValue(ordinal);
			}
			public int FieldCount()
			{
				return this.columns.Length;
			}
			public int RowCount()
			{
				return this.queue.Count();
			}
			public void ApplyFilter(IVisitor2 filter)
			{
			}
			private sealed class RowQueue
			{
				private Queue<IRow> rows = new Queue<IRow>();
				public int Count()
				{
					return this.rows.Count;
				}
				public void Enqueue(IRow row)
				{
					this.rows.Enqueue(row);
				}
				public IRow Dequeue()
				{
					return this.rows.Dequeue();
				}
			}
		}
	}
}
