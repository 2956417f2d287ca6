/*
 * Streams a two-part combined query as one result. c runs the top command and either runs the
 * bottom one at once or defers it. IJ merges both column lists into shared widened columns, and
 * ReadNext returns converted top rows followed by bottom rows. For the Union kind, Ix skips rows
 * that a RowSet does not accept. Recursive statements read the bottom through a RecursionBuffer,
 * which vd fills with produced rows and which limits the recursion depth.
 */
using System;
using cD;
using cNU;
using System.Collections.Generic;
using cQU;
using cfv;
using cLZ;
using cLr;
using UCR;
using UHg;
using UHR;
using UIk;
namespace ConnectionProperties
{
	internal class UnionQueryReader : Uex, IPropertyHost, INodeContext, IEncodingProvider
	{
		private QueryResult topResult;
		private QueryResult bottomResult;
		private NativeCommand topCommand;
		private NativeCommand bottomCommand;
		private RowSet distinctRows;
		private ColumnInfo[] topColumns;
		private ColumnInfo[] bottomColumns;
		private ColumnInfo[] columns;
		/// <summary>
		/// True while bottom rows are being read; ReadNext clears it once the bottom result is
		/// exhausted.
		/// </summary>
		private bool bottomActive;
		private QueryCommand valueConverter;
		/// <summary>
		/// When set, ReadNext executes the bottom command after the top rows run out, using the
		/// mode from the session's Ud().
		/// </summary>
		private bool deferBottom;
		private IRowValue parameters;
		private IDocumentSession session;
		private string recursiveName;
		private bool isRecursive;
		/// <summary>
		/// Set only for recursive statements when the top rows end, so later reads go straight to
		/// the bottom part.
		/// </summary>
		private bool topDone;
		private IValueHandler recursion;
		/// <summary>
		/// Maps lowercase aliases and names to merged columns; MergeColumns fills it and qx hands
		/// it to the session.
		/// </summary>
		private ConnectionProperties2<string,ElementList<ColumnInfo>> columnMap = new ConnectionProperties2<string,ElementList<ColumnInfo>>();
		internal UnionQueryReader(ITokenReader reader, IContextFactory factory, UgN statement, DataType dataType, UHQ options, bool flag, IBinder binder) : base(reader, factory, statement.t().WI(), dataType, options, flag, binder)
		{
			UcN kind = statement.p();
			// The Intersect and Except kinds throw here; every other kind continues.
			bool check = kind != UcN.Intersect && kind != UcN.Except;
			if (!check)
			{
				throw new Exception(kind + " is not supported.");
			}
			check = kind != UcN.Union;
			// Only the Union kind gets a RowSet, which Ix uses to drop rows it does not accept.
			if (!check)
			{
				distinctRows = new RowSet(binder);
			}
			// Only a UwL statement sets the recursive name and flag; otherwise recursiveName stays
			// null and ExecutePart registers nothing.
			check = statement is UwL;
			if (check)
			{
				recursiveName = ((UwL)statement).k();
				isRecursive = ((UwL)statement).r();
			}
			topCommand = statement.t();
			bottomCommand = statement.V();
			valueConverter = binder.PU(false);
		}
		protected override void vg(QueryResult result)
		{
			// The bottom result, when it exists, gets qE() along with the top one.
			base.vg(result);
			bool hasBottom = bottomResult != null;
			if (hasBottom)
			{
				bottomResult.qE();
			}
		}
		private bool HasRecursion()
		{
			return recursion != null;
		}
		private QueryResult ExecutePart(IValueHandler handler, NativeCommand command, IDocumentSession documentSession, IRowValue values, int mode, string part)
		{
			CommandHandle handle;
			Exception error;
			QueryResult result;
			IErrorSink sink;
			// A handler is registered under the recursive name only when the command handle is an
			// IPathContext. ReadNext passes the recursion handler here for the bottom part.
			if (handler != null && recursiveName != null)
			{
				handle = documentSession.df().UW();
				if (handle is IPathContext)
				{
					((IPathContext)handle).RegisterName(recursiveName, handler);
				}
			}
			error = null;
			result = null;
			sink = ApplyArguments.X(documentSession.df().UW());
			try
			{
				// The log line names the part, and mode 2 is tagged as schema only.
				sink.IR(command, "*** Executing " + part + " union query " + ((mode == 2) ? "(Schema only) " : "") + "*** ");
				result = y(command, values, mode, documentSession);
			}
			catch (Exception ex)
			{
				// The exception is recorded and rethrown, so the finally block can pass it to IZ
				// together with the still-null result.
				error = ex;
				throw;
			}
			finally
			{
				sink.IZ(error, result);
			}
			QueryResult executed = result;
			return executed;
		}
		protected override QueryResult c(IDocumentSession documentSession, FilterBuilder filter, ColumnInfo[] requested, IRowValue values, int mode)
		{
			// Kept for ReadNext, which runs a deferred bottom command later with these same values
			// and this session.
			parameters = values;
			this.session = documentSession;
			topResult = ExecutePart(null, topCommand, documentSession, values, mode, "top");
			int maxRecursion;
			if (PagingRules.j(mode))
			{
				FilterBuilder topTable = topCommand.WI();
				FilterBuilder bottomTable = bottomCommand.WI();
				// When PagingRules.j accepts the mode and both commands' tables share an m() name
				// ignoring case, the bottom runs in mode 2.
				if (StringHelper.EqualsIgnoreCase(topTable.m(), bottomTable.m()))
				{
					mode = 2;
				}
			}
			else
			{
				// Otherwise, if PagingRules.r rejects the mode and the session's MC() holds, the
				// bottom runs now in mode 2 for its columns and again later in ReadNext.
				if (!PagingRules.r(mode) && documentSession.df().Un().MC())
				{
					deferBottom = true;
					mode = 2;
				}
			}
			// Recursive statements never run the bottom here. bottomResult stays null, and a
			// RecursionBuffer capped by what xO returns for "MaximumRecursion" (with 100 passed
			// in) becomes the handler.
			if (isRecursive)
			{
				deferBottom = true;
				maxRecursion = this.session.df().Uv().xO("MaximumRecursion", 100);
				Ph(new UnionQueryReader.RecursionBuffer(maxRecursion));
			}
			else
			{
				bottomResult = ExecutePart(null, bottomCommand, documentSession, values, mode, "bottom");
			}
			QueryResult result = topResult;
			return result;
		}
		protected override ColumnInfo[] IJ(QueryResult result, IDocumentSession documentSession)
		{
			topColumns = topResult.qc();
			// With recursion there is no bottom result yet, so the top columns stand in for both
			// sides.
			bottomColumns = this.HasRecursion() ? topColumns : bottomResult.qc();
			this.columns = this.MergeColumns();
			ColumnInfo[] merged;
			if (this.HasRecursion())
			{
				// The RecursionBuffer returns these top columns from qc() and sizes rows by them
				// in qh().
				this.recursion.PR(this.topColumns);
			}
			merged = this.columns;
			return merged;
		}
		private ColumnInfo[] MergeColumns()
		{
			// Example: a 3-column top against a 4-column bottom throws, with both counts in the
			// message.
			if (topColumns.Length != bottomColumns.Length)
			{
				string format = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
				throw new Exception(string.Format(format, topColumns.Length, bottomColumns.Length));
			}
			ConnectionProperties2<string,ElementList<ColumnInfo>> aliases = new ConnectionProperties2<string,ElementList<ColumnInfo>>();
			ElementList<ColumnInfo> merged = new ElementList<ColumnInfo>();
			for (int index = 0; index < topColumns.Length; index++)
			{
				ColumnInfo top = topColumns[index];
				ColumnInfo wider;
				ColumnInfo other;
				// A positive ad.V for the top and bottom types makes the bottom column the one
				// whose type and sizes are kept; otherwise the top column is kept.
				if (UHg.ad.V(topColumns[index].p(), bottomColumns[index].p()) > 0)
				{
					wider = bottomColumns[index];
					other = topColumns[index];
				}
				else
				{
					other = bottomColumns[index];
					wider = topColumns[index];
				}
				// ad.N must accept the kept type against the other one, or the pair is rejected
				// with both type names.
				if (!UHg.ad.N(wider.p(), other.p()))
				{
					throw new Exception("Incompatible data types in UNION query: " + ExtensionColumnFactory.KI(topColumns[index].p()) + " and " + ExtensionColumnFactory.KI(bottomColumns[index].p()));
				}
				int length = wider.t();
				int precision = wider.w();
				int scale = wider.Ue();
				// Sizes are widened only when both types match exactly; with different types, the
				// kept column's sizes stand.
				if (wider.p() == other.p())
				{
					length = this.Widen(length , other.t());
					precision = this.Widen(precision, other.w());
					scale = this.Widen(scale , other.Ue());
				}
				// Names, table and most attributes come from the top column, while type, H() and
				// sizes come from the kept column.
				ColumnInfo column = new ColumnDefinition(top.e(), top.N(), top.k(), top.m(), top.vq(), top.l(), top.vM(), wider.p(), wider.H(), length, precision, scale, top.UN(), top.Uq(), top.UJ(), top.UO(), top.Uc(), top.Uv(), top.Uk(), top.Ug(), top.Um(), ResultFactory2.u(top));
				string name = column.l();
				string alias = column.vM();
				if (StringHelper.IsNullOrEmpty(alias))
				{
					alias = name;
				}
				alias = alias.ToLower();
				name = name.ToLower();
				// Aliases go in with a duplicate check. Plain names that differ from their alias
				// go into a side map, which later fills only the keys no alias took.
				this.AddColumn(this.columnMap, alias, column, true);
				if (!StringHelper.EqualsIgnoreCase(name, alias))
				{
					this.AddColumn(aliases, name, column, false);
				}
				merged.Add(column);
			}
			System.Collections.Generic.IEnumerator<string> keys = aliases.w().GetEnumerator();
			try
			{
				while (keys.MoveNext())
				{
					string key = keys.Current;
					// An alias key wins over a plain name: a name whose text is already an alias
					// key is not added.
					if (!this.columnMap.ContainsKey(key))
					{
						this.columnMap.w(key, aliases.t(key));
					}
				}
			}
			finally
			{
				if (keys != null)
				{
					keys.Dispose();
				}
			}
			ColumnInfo[] result = merged.m(typeof(ColumnInfo));
			return result;
		}
		private int Widen(int current, int candidate)
		{
			// Example: 10 and 20 give 20; 30 and 20 stay 30; 10 and -1 give -1; a current value of
			// -1 stays -1 whatever the candidate.
			int result = (current >= 0 && (current < candidate || candidate < 0)) ? candidate : current;
			return result;
		}
		private void AddColumn(ConnectionProperties2<string,ElementList<ColumnInfo>> map, string key, ColumnInfo column, bool checkDuplicates)
		{
			ElementList<ColumnInfo> list;
			if (map.ContainsKey(key))
			{
				// In the side name map, an existing key is left as it is.
				if (!checkDuplicates)
				{
					return;
				}
				list = map.t(key);
				RowEnumerator<ColumnInfo> items = list.e();
				try
				{
					while (items.MoveNext())
					{
						ColumnInfo existing = items.get_Current();
						// A column with the same l() and vM() as an existing one, ignoring case,
						// is not added twice under one key.
						if (StringHelper.EqualsIgnoreCase(existing.l(), column.l()) && StringHelper.EqualsIgnoreCase(existing.vM(), column.vM()))
						{
							return;
						}
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
			}
			else
			{
				list = new ElementList<ColumnInfo>();
				map.w(key, list);
			}
			list.Add(column);
		}
		protected override void qx(FilterBuilder table, IDocumentSession documentSession, ColumnInfo[] requested)
		{
			ElementList<FilterBuilder> tables = new ElementList<FilterBuilder>();
			tables.Add(table);
			documentSession.I(false, false, tables, this.columnMap, requested, 0);
		}
		private void ResetBottom()
		{
			// Moves the bottom result with qZ(UKe.O) and marks it active, so ReadNext reads from
			// it after the top.
			this.bottomResult.qZ(UKe.O);
			this.bottomActive = true;
		}
		protected override void vU(QueryResult result)
		{
			base.vU(result);
			bool deferred = this.deferBottom;
			// A deferred bottom is not reset here; ReadNext resets it right after executing it.
			if (!deferred)
			{
				this.ResetBottom();
			}
			deferred = (this.distinctRows != null);
			if (deferred)
			{
				// Clearing the RowSet makes each pass check for duplicates afresh.
				this.distinctRows.Clear();
			}
		}
		private IRowValue ReadNext(QueryResult result, IRowValue row)
		{
			IRowValue next;
			if (!this.topDone)
			{
				IRowValue top = base.Ix(result, row);
				if (top != null)
				{
					int index = 0;
					while (index < result.qh())
					{
						object original = result.MO(index);
						object converted = this.ConvertValue(this.topColumns[index], this.columns[index], original);
						// The stored value is replaced only when conversion returned a different
						// object, compared by reference.
						if (original != converted)
						{
							((IList<IValueNode>)row)[index] = (IValueNode)new UHc(converted, this.columns[index].p(), this.y());
						}
						index++;
					}
					next = top;
					return next;
				}
				if (this.HasRecursion())
				{
					// With recursion, the end of the top rows is marked once. AY makes the buffer
					// take the rows gathered so far as its first level.
					this.topDone = true;
					this.recursion.AY();
				}
			}
			if (!this.bottomActive)
			{
				// Without a deferred bottom, an inactive bottom means both parts are done.
				if (!this.deferBottom)
				{
					next = null;
					return next;
				}
				// The deferred bottom replaces any earlier result, such as the mode 2 one from c,
				// which gets qE() first.
				int mode = this.session.df().Ud();
				if (this.bottomResult != null)
				{
					this.bottomResult.qE();
				}
				this.bottomResult = this.ExecutePart(this.recursion, this.bottomCommand, this.session, this.parameters, mode, this.HasRecursion() ? "recursive" : "bottom");
				this.ResetBottom();
				this.deferBottom = false;
			}
			// Each bottom value is converted from its bottom column to the merged column and
			// appended to the row that Ix cleared.
			if (!this.bottomResult.qn())
			{
				this.bottomActive = false;
				next = null;
			}
			else
			{
				int count = this.bottomResult.qh();
				int index = 0;
				while (index < count)
				{
					object original = this.bottomResult.MO(index);
					object converted = this.ConvertValue(this.bottomColumns[index], this.columns[index], original);
					row.WY(new UHc(converted, this.columns[index].p(), this.y()));
					index++;
				}
				next = row;
			}
			return next;
		}
		protected override IRowValue Ix(QueryResult result, IRowValue row)
		{
			IRowValue next;
			do
			{
				// The loop repeats while a row comes back and the RowSet refuses it. Without a
				// RowSet the first result is returned, including null at the end.
				row.Clear();
				next = this.ReadNext(result, row);
			}
			while (next != null && this.distinctRows != null && !this.distinctRows.AddRowValues(next));
			return next;
		}
		private object ConvertValue(ColumnInfo source, ColumnInfo target, object value)
		{
			object result;
			if (source == target)
			{
				result = value;
			}
			else
			{
				// Different column objects go through valueConverter: Ix on the value, then JE
				// with the target's p() and Ue().
				result = this.valueConverter.JE(this.valueConverter.Ix(value), target.p(), target.Ue());
			}
			return result;
		}
		public void Ph(IValueHandler handler)
		{
			this.recursion = handler;
		}
		protected override void Iq(QueryResult result, IPathWriter writer)
		{
			result.MY(writer);
			bool hasBottom = this.bottomResult != null;
			if (hasBottom)
			{
				this.bottomResult.MY(writer);
			}
		}
		protected override bool vd(ElementList<IRowValue> rows)
		{
			bool result;
			// Without recursion, or with no rows, true is returned at once.
			if (!this.HasRecursion() || rows == null)
			{
				result = true;
			}
			else
			{
				// Rows just produced are queued in the buffer. True follows if any rows came, if
				// base.t() holds, or if the buffer's queue is empty.
				this.recursion.PZ(rows);
				bool more = rows.fs() > 0 || base.t() || this.recursion.AO();
				result = more;
			}
			return result;
		}
		protected override bool gd()
		{
			// False whenever a recursion handler is set.
			return !this.HasRecursion();
		}
		/// <summary>
		/// Serves as both the recursion handler and the bottom result. Rows queued by PZ come back
		/// one at a time from qn, and Advance counts levels as each queued batch is taken.
		/// </summary>
		private sealed class RecursionBuffer : IValueHandler, QueryResult
		{
			private IRowValue current;
			private ColumnInfo[] columns;
			/// <summary>
			/// Rows queued since the current level began; they form the batch for the next level.
			/// </summary>
			private int pendingCount;
			/// <summary>
			/// Rows left to take in the current level.
			/// </summary>
			private int remaining;
			private bool startPending;
			private int maxRecursion;
			private UnionQueryReader.RecursionBuffer.RowQueue queue = new UnionQueryReader.RecursionBuffer.RowQueue();
			private int level = 0;
			public RecursionBuffer(int maxRecursion)
			{
				this.maxRecursion = maxRecursion;
			}
			private void Advance()
			{
				// Example: after AY with 3 rows pending, the first take sets remaining to 3. Takes
				// two to four lower it to 0, which raises level to 1 and starts the batch queued
				// meanwhile. Reaching maxRecursion levels throws.
				if (this.startPending)
				{
					this.remaining = this.pendingCount;
					this.pendingCount = 0;
					this.startPending = false;
				}
				else
				{
					this.remaining--;
					if (this.remaining <= 0)
					{
						this.level++;
						if (this.level >= this.maxRecursion)
						{
							throw new Exception("The maximum recursion " + this.maxRecursion + " has been exhausted before statement completion.");
						}
						this.remaining = this.pendingCount;
						this.pendingCount = 0;
					}
				}
			}
			public void PR(ColumnInfo[] columns)
			{
				this.columns = columns;
			}
			public void PZ(ElementList<IRowValue> rows)
			{
				RowEnumerator<IRowValue> items = rows.e();
				try
				{
					while (items.MoveNext())
					{
						IRowValue row = items.get_Current();
						this.queue.Add(row);
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
				// The count of added rows feeds the batch for the next level.
				this.pendingCount += rows.fs();
			}
			public void AY()
			{
				this.startPending = true;
			}
			public bool AO()
			{
				return this.queue.Count() == 0;
			}
			public bool qT()
			{
				return false;
			}
			public bool qn()
			{
				this.current = null;
				// An empty queue leaves current null, so false is returned and no level is
				// counted.
				if (this.queue.Count() > 0)
				{
					this.current = this.queue.Take();
					this.Advance();
				}
				return this.current != null;
			}
			public bool qZ(int position)
			{
				// Does not reposition; it only drops the current row and reports whether rows
				// remain queued.
				this.current = null;
				return this.queue.Count() > 0;
			}
			public void qE()
			{
			}
			public ColumnInfo[] qc()
			{
				return this.columns;
			}
			public object MO(int index)
			{
				// Returns null when no row is current.
				return (this.current != null) ? this.current.Kf(index).Value() : null;
			}
			public object Jn(int index, int length)
			{
				return this.MO(index);
			}
			public int qh()
			{
				return this.columns.Length;
			}
			public int qR()
			{
				return this.queue.Count();
			}
			public void MY(IPathWriter writer)
			{
			}
			private sealed class RowQueue
			{
				private Queue<IRowValue> rows = new Queue<IRowValue>();
				public int Count()
				{
					return this.rows.Count;
				}
				public void Add(IRowValue row)
				{
					this.rows.Enqueue(row);
				}
				public IRowValue Take()
				{
					// Dequeue on an empty Queue throws InvalidOperationException; qn checks
					// Count() first.
					return this.rows.Dequeue();
				}
			}
		}
	}
}
