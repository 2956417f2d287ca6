/*
 * Runs a replicate statement that copies rows from source tables, views or a query into cache
 * tables. Jl merges statement options with defaults read from the connection's SYS_SQLINFO. Jq
 * then builds one ReplicationTask per source, parses the start and end dates and opens the status
 * table. JY runs each task under a lock on its cache table. ReplicationTask.Q splits the work into
 * windows on a time-check column: each window may issue a delete query, then an insert-select,
 * then a status write. The calls must come in the order Jl, Jq, JY, and all tasks share the
 * owner's options (c), session, status table and date bounds.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace dpp200R {
internal sealed class Opc : wO {
	/// <summary>
	/// Marker for "searched, but no time-check column found", compared by reference. A null
	/// timeColumn instead means the search has not run yet.
	/// </summary>
	private static OVL NoTimeColumn = new OVL(null);
	public static string blw = "evdefen_sync_status.db";
	private qL logger;
	public OGj c;
	private ReplicationTask[] tasks;
	private NR startDate;
	private NR endDate;
	/// <summary>
	/// Cache tolerance checked in ShouldReplicate against the time since the last modification.
	/// Zero turns the check off, and Jl resets it to zero.
	/// </summary>
	public int o;
	private int insertedCount;
	private int deletedCount;
	private OpR statusTable;
	private mR session;
	private IIO<string, string> sqlInfo;
	/// <summary>
	/// Jl stores any setup failure here instead of throwing it, and Jq rethrows it before doing any
	/// other work.
	/// </summary>
	private System.Exception initError;
	private Odt statusStore;
	public Opc()
		: this(true) {
	}

	/// <summary>
	/// The flag is stored in bby; Jm checks the provider's REPLICATE capability only when it is
	/// true.
	/// </summary>
	public Opc(bool b)
		: base() {
		this.bby = b;
	}

	/// <summary>
	/// One unit of replication. Subclasses supply the source query (iN), source table (it), cache
	/// table (iV), time-check column (ii) and column removal (Nb). iJ must run before Q, because it
	/// builds the column list that the queries use.
	/// </summary>
	internal abstract class ReplicationTask {
		protected Opc owner;
		public OcH o;
		public OcI x;
		protected OcH sourceTable;
		protected OcH cacheTable;
		protected OmL<Omz> columns;
		protected qL logger;
		protected OGj options;
		protected int affectedRows;
		protected int deletedRows;
		protected Omz timeColumn;
		public abstract void Nb(string column);
		public abstract OcH it();
		public abstract OmR iN();
		public abstract OcH iV();
		public abstract Omz ii();
		protected abstract jG GetColumns(OcH table);
		protected ReplicationTask(Opc owner, OcH table) {
			this.owner = owner;
			this.o = table;
			this.logger = owner.y.hl();
			this.options = this.owner.c;
			// Starts as the owner's statement. TableTask replaces it in its constructor, and
			// CreateQueryTask replaces it after construction.
			this.x = owner.G().mK();
		}

		public int G() {
			var count = this.affectedRows;
			return count;
		}

		public int R() {
			var count = this.deletedRows;
			return count;
		}

		/// <summary>
		/// Subclasses call this last from their iJ. Clearing timeColumn makes ii() search for the
		/// time-check column again the next time it is asked.
		/// </summary>
		public virtual void iJ() {
			this.affectedRows = 0;
			this.deletedRows = 0;
			this.timeColumn = null;
		}

		/// <summary>
		/// Runs the task window by window and returns the rows affected, summed over all windows.
		/// It returns 0 without running anything when the cache tolerance says skip, or when the
		/// source query selects no columns.
		/// </summary>
		public int Q(string jobId, OqO parameters) {
			NR runStart;
			runStart = NR.y();
			this.affectedRows = 0;
			this.deletedRows = 0;
			NR lastModified = null;
			NR lastRecordTime = null;
			bool hasStatus = false;
			// The last status is read only when a status table exists and neither options.m nor
			// options.U is set. With either flag set, lastModified stays null, so ShouldReplicate
			// also lets the run proceed.
			if (!(this.owner.statusTable == null || this.options.m || this.options.U)) {
				this.owner.statusTable.B(this.x);
				if (this.owner.statusTable.s()) {
					hasStatus = true;
					lastModified = this.owner.statusTable.C();
					lastRecordTime = this.owner.statusTable.y();
				}
			}

			if (!this.owner.ShouldReplicate(lastModified)) {
				if (!(this.logger == null)) {
					this.logger.i(2, "[ |Q-Id]\t[META|Cache ] ", "LastModifiedTime, '" + (lastRecordTime == null ? "" : lastModified.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.", "META", "Cache ");
				}

				return 0;
			}

			bool nextPass = false;
			// When the task is not incremental, the range has no start and no end: a single
			// unbounded window runs, and X() stops after it.
			DateRange range = new DateRange(this, lastRecordTime);
			wR statement = this.owner.CreateStatement();
			TaskQuery query, deletedQuery;
			query = this.BuildSelectQuery(range, parameters);
			deletedQuery = null;
			// A delete pass needs an earlier status row. The first run of a task therefore only
			// inserts.
			if (hasStatus) {
				deletedQuery = this.BuildDeletedQuery(range);
			}

			try {
				while (query != null) {
					if (deletedQuery != null) {
						try {
							this.PrepareDeleteStatement(statement, jobId, deletedQuery);
							this.owner.ExecuteQuery(statement, deletedQuery);
						}
						catch (System.Exception) {
							// With options.bvy set, a failing delete pass is ignored and the
							// insert pass still runs for this window.
							if (!this.options.bvy)
								throw;
						}
					}

					this.PrepareStatement(statement, jobId, query);
					// From the second window on, bit 1 is cleared in the three flag fields that
					// FillOptions set. For example, bvb goes from 3 to 2 and bvd from 59 to 58.
					if (nextPass) {
						statement.bci.bvb &= ~1;
						statement.bci.bvd &= ~1;
						statement.bci.bvc &= ~1;
						statement.bci.bvk = true;
					}

					this.affectedRows = this.affectedRows + this.owner.ExecuteQuery(statement, query);
					// An error message that comes back in the result row becomes an exception, so
					// the catch below records it as an error status.
					if (!Ud.my(query.F)) {
						throw new System.Exception(query.F);
					}

					if (!(this.owner.statusTable == null)) {
						// Status is written after every window, with the window end (query.M) as
						// the last time. The next run can then start from the last completed
						// window.
						this.owner.WriteStatus(this.x, this.affectedRows, query.B, runStart, query.M, query.J, query.F, this.timeColumn);
					}

					// X() moves the range to the next window or reports that the range is
					// exhausted.
					if (!range.X()) {
						break;
					}

					query = this.BuildSelectQuery(range, parameters);
					if (hasStatus) {
						deletedQuery = this.BuildDeletedQuery(range);
					}

					runStart = NR.y();
					nextPass = true;
				}
			}
			catch (System.Exception ex) {
				// The message is recorded on the select query even when the delete pass failed. It
				// is written as status "E" before the exception is rethrown.
				query.F = Ud.Pm(ex);
				if (!(this.owner.statusTable == null)) {
					this.owner.WriteStatus(this.x, this.affectedRows, query.B, runStart, query.M, query.J, query.F, this.timeColumn);
				}

				throw;
			}
			finally {
				try {
					// The shared statement is closed once after all windows, and errors while
					// closing are ignored.
					statement.JU();
				}
				catch (System.Exception) {
				}
			}

			int result = this.affectedRows;
			return result;
		}

		/// <summary>
		/// Keeps the catalog and schema only when settings (Ojy)124 and (Ojy)125 enable them; the
		/// table name is always kept.
		/// </summary>
		protected OcH QualifyTable(OcH table) {
			string catalog = null;
			string schema = null;
			OcH result;
			if (paf.cxn.j((Ojy)124, false)) {
				catalog = table.w();
			}

			if (paf.cxn.j((Ojy)125, false)) {
				schema = table.f();
			}

			result = new OcH(catalog, schema, table.C());
			return result;
		}

		/// <summary>
		/// Upper case (bwc) wins over lower case (P). Only plain column references (OVL that are
		/// not Oct), aliased functions and aliased constants are rewritten; any other column is
		/// returned unchanged.
		/// </summary>
		protected Omz ApplyColumnCase(Omz column) {
			bool upper = this.options.bwc;
			bool lower = this.options.P;
			if (upper || lower) {
				if (column is OVL && !(column is Oct)) {
					string name = column.f();
					// When the column already has an alias, the alias is cased instead of the
					// name. The original f() name is still passed to the new OVL next to the cased
					// text.
					if (column.UN()) {
						name = column.v();
					}

					name = this.ChangeCase(name, upper, lower);
					column = new OVL(column.Up(), column.f(), name, column.Uh(), true);
				}
				else if (column is OVE) {
					OVE function = (OVE)column;
					if (function.UN()) {
						string alias = this.ChangeCase(column.v(), upper, lower);
						column = new OVE(function.f(), alias, function.C(), true, function.G());
					}
				}
				else if (column is OVc) {
					OVc constant = (OVc)column;
					if (constant.UN()) {
						string alias = this.ChangeCase(column.v(), upper, lower);
						column = new OVc(alias, (OcG)constant.Ut());
					}
				}
			}

			Omz result;
			result = column;
			return result;
		}

		/// <summary>
		/// Cases catalog, schema and name alike. ChangeCase returns null or empty parts unchanged.
		/// </summary>
		protected OcH ApplyTableCase(OcH table) {
			bool upper = this.options.bwc;
			bool lower = this.options.P;
			if (upper || lower) {
				string catalog = this.ChangeCase(table.w(), upper, lower);
				string schema = this.ChangeCase(table.f(), upper, lower);
				string name = this.ChangeCase(table.C(), upper, lower);
				return new OcH(catalog, schema, name);
			}

			return table;
		}

		/// <summary>
		/// Decides whether windows bounded by the time-check column are used. A task with options.K
		/// set, or with no time-check column, is never incremental. A multi-table query always is.
		/// When no record time exists yet, a table listed in setting (Ojy)94 is not incremental;
		/// the name match ignores case.
		/// </summary>
		private bool IsIncremental(NR lastRecordTime) {
			if (this.options.K) {
				return false;
			}

			Omz column = this.ii();
			if (column == Opc.NoTimeColumn) {
				return false;
			}

			OmR query = this.iN();
			if (query is Oca) {
				if (((Oca)query).X().G() > 1) {
					return true;
				}
			}

			if (lastRecordTime == null) {
				OcH table = query.iY();
				string tableName = table.C().ToLower();
				string[] excluded = paf.cxn.s((Ojy)94);
				if (!(excluded == null)) {
					foreach (string entry in excluded) {
						if (entry.ToLower().Equals(tableName)) {
							return false;
						}
					}
				}

				return true;
			}

			return true;
		}

		private TaskQuery BuildSelectQuery(DateRange range, OqO parameters) {
			if (this.iN().iF().G() == 0) {
				return null;
			}

			Omf insert = new Omf(null);
			insert.Vd(this.iV());
			OmR query = (OmR)this.iN().iS();
			Omz column = this.ii();
			if (column != Opc.NoTimeColumn) {
				// Throws if the source query's own WHERE clause already references the time-check
				// column. The window conditions would otherwise clash with it.
				this.CheckCondition((Omb)this.iN().ie(), column.f());
				if (range.u != null) {
					query.VU(new OVm((Omb)column, range.M, new OcG("@replparam1")));
					if (range.b != null) {
						query.VU(new OVm((Omb)column, range.J, new OcG("@replparam2")));
					}
				}
			}

			insert.X(query);
			Omw writer = Omw.C();
			writer.M(insert);
			OHt sql = OHt.C(writer.P());
			return new TaskQuery(sql, range.u, range.b, parameters);
		}

		/// <summary>
		/// Returns null in each of these cases: setting (Ojy)92 is off, the range has no start,
		/// deletes are skipped, options.m or options.U is set, there is no time-check column, there
		/// is no single source table, or the table's metadata sets SupportGetDeleted to false. A
		/// missing SupportGetDeleted counts as true.
		/// </summary>
		private TaskQuery BuildDeletedQuery(DateRange range) {
			bool enabled = paf.cxn.j((Ojy)92, false);
			if (!enabled) {
				return null;
			}

			if (range.u == null) {
				return null;
			}

			// "SkipDelete" in bwl can come from Jq or from GetCacheOptions when the provider's
			// SQL_CAP lacks DELETE.
			bool skipDeleted = this.options.O || Ud.Tm(this.options.bwl, "SkipDelete");
			if (skipDeleted || this.options.m || this.options.U) {
				if (skipDeleted && this.logger != null) {
					this.logger.i(2, "[ |Q-Id]\t[META|Cache ] ", "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.", "META", "Cache ");
				}

				return null;
			}
			else {
				Omz column = this.ii();
				if (column == Opc.NoTimeColumn) {
					return null;
				}
				OcH table = this.it();
				if (table == null) {
					return null;
				}
				OqH tableInfo = this.owner.FindTable(table);
				if (!(tableInfo == null || Ud.TN(tableInfo.Vg("SupportGetDeleted"), true))) {
					return null;
				}
				if (table.bC()) {
					table = new OcH(table.w(), table.f(), table.C());
				}

				// The delete query uses the same window conditions as the select, and its result
				// is again wrapped in an INSERT aimed at the cache table.
				OVG delete = new OVG(null);
				delete.Vd(table);
				delete.Vi(new OVm((Omb)column, range.M, new OcG("@replparam1")));
				if (range.b != null) {
					delete.VU(new OVm((Omb)column, range.J, new OcG("@replparam2")));
				}

				Omf insert = new Omf(null);
				insert.Vd(this.iV());
				insert.X((OmR)delete);
				return new TaskQuery(OHt.C(Omw.C().OM(insert)), range.u, range.b, null);
			}
		}

		/// <summary>
		/// Configures the shared statement again for each window: the owner's connection, this
		/// query's SQL, the session and fresh settings from FillOptions. Jl is called only after
		/// bci is assigned.
		/// </summary>
		private void PrepareStatement(wR statement, string jobId, TaskQuery query) {
			if (!(query == null)) {
				statement.H(this.owner.y);
				statement.WY(query.R);
				statement.n(this.x.E());
				statement.T(1);
				statement.f(this.owner.y.OV());
				statement.K((mH)this.owner.session);
				OGw settings = new OGw();
				this.FillOptions(settings);
				if (this.options.m || this.options.U) {
					settings.bvk = false;
				}

				settings.F = jobId;
				// bvi is true only when the window has an end value.
				settings.bvi = !(query.M == null);
				statement.bci = settings;
				statement.Jl();
			}
		}

		/// <summary>
		/// Differs from PrepareStatement in three ways: bvb is 4 instead of 3, bvi is always true,
		/// and n() is not called with the task statement.
		/// </summary>
		private void PrepareDeleteStatement(wR statement, string jobId, TaskQuery query) {
			if (!(query == null)) {
				statement.H(this.owner.y);
				statement.WY(query.R);
				statement.T(1);
				statement.f(this.owner.y.OV());
				statement.K((mH)this.owner.session);
				OGw settings = new OGw();
				this.FillOptions(settings);
				settings.bvb = 4;
				settings.F = jobId;
				settings.bvi = true;
				statement.bci = settings;
				statement.Jl();
			}
		}

		/// <summary>
		/// Walks the condition tree recursively. OVN nodes check both sides, OVH nodes check their
		/// single operand, and OVm comparisons check both operands. Other node types are not
		/// inspected.
		/// </summary>
		private void CheckCondition(Omb condition, string column) {
			if (!(condition == null)) {
				if (condition is OVN) {
					OVN logical = (OVN)condition;
					this.CheckCondition(logical.v(), column);
					this.CheckCondition(logical.R(), column);
				}
				else if (condition is OVH) {
					OVH unary = (OVH)condition;
					this.CheckCondition(unary.u(), column);
				}
				else if (condition is OVm) {
					OVm comparison = (OVm)condition;
					this.CheckOperand(comparison.G(), column);
					this.CheckOperand(comparison.R(), column);
				}
			}
		}

		/// <summary>
		/// Throws only for an operand that is a column whose f() name matches the time-check
		/// column.
		/// </summary>
		private void CheckOperand(Omb operand, string column) {
			if (!(operand == null || !(operand is Omz) || !Ud.Tm(((Omz)operand).f(), column))) {
				throw qb.Q("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", new object[] {
					column
				});
			}
		}

		/// <summary>
		/// Turns task options into statement settings. bvd is 59 whenever m is set, 58 when only v
		/// is set, and 0 otherwise. For example, v=true and m=false gives 58. bvc collects bit 1 (U
		/// without m), bit 2 (I) and bit 4 (J).
		/// </summary>
		private void FillOptions(OGw settings) {
			OGj options;
			options = this.options;
			settings.bvb = 3;
			if (options.v && options.m) {
				settings.bvd = 59;
			}
			else if (options.v && !options.m) {
				settings.bvd = 58;
			}
			else if (!options.v && options.m) {
				settings.bvd = 59;
			}
			else {
				settings.bvd = 0;
			}

			settings.bvc = 0;
			if (options.U && !options.m) {
				settings.bvc |= 1;
			}

			if (options.I) {
				settings.bvc |= 2;
			}

			if (options.J) {
				settings.bvc |= 4;
			}

			if (options.bwc) {
				settings.bvf = 1;
			}
			else if (options.P) {
				settings.bvf = 2;
			}
			else {
				settings.bvf = 0;
			}

			// A DATA_TRUNCATE entry anywhere in options.A sets bit 1 of settings.J; duplicate
			// entries have no further effect.
			if (options.A != null) {
				for (int index = 0; index < options.A.Length; index++) {
					if (Ud.Tm(options.A[index], "DATA_TRUNCATE")) {
						settings.J |= 1;
					}
				}
			}

			settings.K = (options.bwf ? 0 : 1);
			settings.T = options.G;
			settings.bve = false;
			settings.l = options.bvx;
			settings.m = options.bvv;
			settings.bvh = true;
			settings.bvk = true;
			settings.e = options.bwg;
			settings.q = options.S;
			// Passes the time-check column name, or null when the task has no time-check column.
			settings.p = ((object)this.ii() == (object)Opc.NoTimeColumn) ? (null) : (this.ii().f());
			settings.a = options.bwd;
			settings.F = null;
			settings.bvg = !options.bvt;
			settings.w = options.bwh;
			settings.bvl = options.q;
			settings.s = options.bwj;
			settings.E = options.bwk;
			settings.bvm = options.g;
			settings.bvn = options.bwl;
		}

		/// <summary>
		/// Upper wins when both flags are set; null or empty input is returned as is.
		/// </summary>
		private string ChangeCase(string value, bool upper, bool lower) {
			string result = value;
			if (Ud.my(value)) {
				return value;
			}

			if (upper) {
				return result.ToUpper();
			}

			if (lower) {
				return result.ToLower();
			}

			return result;
		}

		/// <summary>
		/// A replication window. u is the start and b the end, and either may be null. M and J are
		/// the operator codes for the start and end comparisons.
		/// </summary>
		private sealed class DateRange {
			private Opc.ReplicationTask task;
			public NR u;
			public NR b;
			public OUw M;
			public OUw J;
			public DateRange(Opc.ReplicationTask task, NR lastRecordTime)
				: base() {
				this.task = task;
				this.M = (OUw)3;
				this.J = (OUw)4;
				// For a non-incremental task, u and b stay null. Otherwise a record time from
				// status keeps M at 3. Without one, M becomes 2 and the start comes from the
				// owner's startDate; failing that, from GetInitialStartDate.
				if (task.IsIncremental(lastRecordTime)) {
					this.u = lastRecordTime;
					if (this.u == null) {
						this.M = (OUw)2;
						this.u = task.owner.GetStartDate(task);
					}

					if (this.u == null) {
						this.u = task.owner.GetInitialStartDate(task);
					}

					if (this.u != null) {
						// The end is the start plus options.C(), capped by the owner's end date.
						// It is null when the interval is zero or less.
						this.b = task.owner.GetNextEndDate(this.u, task.options.C());
					}
				}
			}

			/// <summary>
			/// Advances to the next window. It returns false when there is no end, or when the end
			/// has reached the owner's endDate. Example: windows ending at A, B and then endDate
			/// (the cap) give true, true and then false once b equals endDate.
			/// </summary>
			public bool X() {
				bool result;
				if (this.b == null) {
					result = false;
					return result;
				}

				if (this.b == null || this.task.owner.endDate == null) {
					;
				}
				else if (this.b.JJ(this.task.owner.endDate) >= 0) {
					result = false;
					return result;
				}

				this.u = this.b;
				if (this.u != null) {
					// Every window after the first uses M=3, even if the first window used 2.
					this.M = (OUw)3;
					this.b = this.task.owner.GetNextEndDate(this.u, this.task.options.C());
				}

				result = true;
				return result;
			}
		}
	}

	/// <summary>
	/// Replicates one table or view. Its columns come from table metadata, and pseudo columns are
	/// left out.
	/// </summary>
	internal sealed class TableTask : ReplicationTask {
		private jG tableColumns;
		private Oca query;
		public TableTask(Opc owner, OcH table)
			: base(owner, table) {
			// Replaces the base x with a statement aimed at this table. It copies P() and E() from
			// the owner's statement.
			this.x = new OcI(null);
			this.x.Vd(table);
			this.x.C(owner.G().mK().P());
			this.x.s(owner.G().mK().E());
		}

		public override void iJ() {
			this.tableColumns = this.owner.GetTableColumns(this.o);
			this.sourceTable = this.QualifyTable(this.o);
			this.columns = new OmL<Omz>();
			OjN column;
			OjN[] list = this.tableColumns.L();
			int index = 0;
			while (index < list.Length) {
				column = list[index];
				bool pseudo = Ud.TN(column.Vg("IsPseudoColumn"), false);
				if (!pseudo) {
					this.columns.Add(this.ApplyColumnCase((Omz)new OVL(this.QualifyTable(o), column.T())));
				}
				index++;
			}
			this.query = new Oca(null);
			this.query.Vd(this.sourceTable);
			this.query.VV(this.columns);
			// The cache table is named with the bare table name only, after casing; catalog and
			// schema are dropped.
			this.cacheTable = this.ApplyTableCase(new OcH(this.o.C()));
			base.iJ();
		}

		/// <summary>
		/// Removes the first selected column whose name matches; a name with no match is ignored.
		/// This must run after iJ, which rebuilds the list.
		/// </summary>
		public override void Nb(string column) {
			Omz found = this.FindColumn(column);
			if (!(found == null)) {
				this.columns.Remove(found);
			}
		}

		public override OcH it() {
			OcH table = this.sourceTable;
			return table;
		}

		public override OmR iN() {
			OmR result = this.query;
			return result;
		}

		public override OcH iV() {
			OcH table = this.cacheTable;
			return table;
		}

		/// <summary>
		/// Searches lazily: the first name from Km.j that exists in the table's columns becomes the
		/// time-check column. When none exists, the marker is stored, so the search is not repeated
		/// until iJ.
		/// </summary>
		public override Omz ii() {
			string[] names;
			jG list;
			if (this.timeColumn == null) {
				names = Km.j((HR)this.owner.y, this.o, this.owner.logger);
				list = this.GetColumns(null);
				foreach (string name in names) {
					if (list.s(name)) {
						this.timeColumn = new OVL(name);
						break;
					}
				}

				if (this.timeColumn == null) {
					this.timeColumn = Opc.NoTimeColumn;
				}
			}

			Omz result;
			result = this.timeColumn;
			return result;
		}

		protected override jG GetColumns(OcH table) {
			jG list = this.tableColumns;
			return list;
		}

		private Omz FindColumn(string name) {
			using (Omd<Omz> items = this.columns.E()) {
				while (items.MoveNext()) {
					Omz column = items.Current;
					if (Ud.Tm(name, column.f())) {
						Omz found = column;
						return found;
					}
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Replicates an arbitrary query. Its columns are the query's select items after casing, and
	/// its cache table is the target of x.
	/// </summary>
	internal sealed class QueryTask : ReplicationTask {
		private OmR sourceQuery;
		private IIO<string, jG> queryColumns;
		public QueryTask(Opc owner, string name, OmR query)
			: base(owner, new OcH(name)) {
			this.sourceQuery = query;
		}

		public override void iJ() {
			// Collects metadata for each table the query references, keyed by lower-cased name,
			// for use by GetColumns.
			this.queryColumns = this.owner.GetQueryColumns(this.sourceQuery);
			this.columns = new OmL<Omz>();
			Omz column;
			using (Omd<Omz> items = this.sourceQuery.iF().E()) {
				while (items.MoveNext()) {
					column = items.Current;
					this.columns.Add(this.ApplyColumnCase((Omz)column.iS()));
				}
			}

			this.cacheTable = this.ApplyTableCase(this.x.iY());
			base.iJ();
		}

		/// <summary>
		/// A query task keeps its select list as given, so removing a column does nothing.
		/// </summary>
		public override void Nb(string column) {
		}

		/// <summary>
		/// Returns null for a multi-table query, which makes BuildDeletedQuery skip the delete
		/// pass.
		/// </summary>
		public override OcH it() {
			OmL<OcH> tables;
			OcH table;
			if (this.sourceQuery is Oca) {
				tables = ((Oca)this.sourceQuery).X();
				if (tables.G() > 1) {
					table = null;
					return table;
				}
			}

			table = this.sourceQuery.iY();
			return table;
		}

		public override OmR iN() {
			OmR result = this.sourceQuery;
			return result;
		}

		public override OcH iV() {
			OcH table = this.cacheTable;
			return table;
		}

		/// <summary>
		/// Searches each referenced table in turn. For a table, the first candidate name found in
		/// its metadata decides the outcome. A pseudo column uses the metadata name. Otherwise the
		/// query's selected column is used, or the metadata name when the query selects all of that
		/// table's columns. A later table can replace an earlier match.
		/// </summary>
		public override Omz ii() {
			OmL<OcH> tables;
			OmR query;
			OcH table;
			string[] names;
			jG list;
			if (this.timeColumn == null) {
				query = this.iN();
				if (query is Oca) {
					tables = ((Oca)query).X();
				}
				else {
					tables = new OmL<OcH>();
					tables.Add(query.iY());
				}

				using (Omd<OcH> items = tables.E()) {
					while (items.MoveNext()) {
						table = items.Current;
						names = Km.j((HR)this.owner.y, table, this.logger);
						list = this.GetColumns(table);
						foreach (string name in names) {
							if (list.s(name)) {
								bool pseudo = false;
								try {
									pseudo = Ud.TN(list.pq(name, "IsPseudoColumn"), false);
								}
								catch (System.Exception ex) {
									if (!(this.logger == null)) {
										this.logger.cY(2, "[ |Q-Id]\t[SQL |Transc] ", Ud.Pm(ex));
									}
								}

								if (pseudo) {
									try {
										string columnName = list.E(name);
										// The column is qualified with its table only when the
										// query joins more than one table.
										this.timeColumn = new OVL((tables.G() > 1) ? (table) : (null), columnName);
									}
									catch (NH ex) {
										if (!(this.logger == null)) {
											this.logger.cY(2, "[ |Q-Id]\t[SQL |Transc] ", Ud.Pm(ex));
										}
									}
								}
								else {
									Omz selected = query.K(table.T(), name);
									if (!(selected == null)) {
										this.timeColumn = new OVL(selected.f());
									}
									else if (this.SelectsAllColumns(query, table)) {
										try {
											string columnName = list.E(name);
											this.timeColumn = new OVL((tables.G() > 1) ? (table) : (null), columnName);
										}
										catch (NH ex) {
											if (!(this.logger == null)) {
												this.logger.cY(2, "[ |Q-Id]\t[SQL |Transc] ", Ud.Pm(ex));
											}
										}
									}
								}

								break;
							}
						}
					}
				}

				if (this.timeColumn == null) {
					this.timeColumn = Opc.NoTimeColumn;
				}
			}

			Omz result;
			result = this.timeColumn;
			return result;
		}

		/// <summary>
		/// Returns null when no metadata was collected under the lower-cased table name.
		/// </summary>
		protected override jG GetColumns(OcH table) {
			string key = table.C().ToLower();
			if (this.queryColumns.ContainsKey(key)) {
				jG list = this.queryColumns.X(key);
				return list;
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// Returns true when the select list has an Oct item that is unqualified, or whose
		/// qualifier resolves through Vl to a table with the same name.
		/// </summary>
		private bool SelectsAllColumns(OmR query, OcH table) {
			Omz column;
			using (Omd<Omz> items = query.iF().E()) {
				while (items.MoveNext()) {
					column = items.Current;
					if (column is Oct) {
						OcH owner = column.Up();
						if (owner == null) {
							return true;
						}

						OcH resolved = query.Vl(owner.C());
						if (Ud.Tm(resolved.C(), table.C())) {
							return true;
						}
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// One window's SQL (R), start (K) and end (M), plus caller parameters (g). ExecuteQuery fills
	/// in the outputs: last record time (J), row count (B) and error text (F).
	/// </summary>
	internal sealed class TaskQuery {
		public readonly OHt R;
		public readonly NR K;
		public readonly NR M;
		public NR J;
		public int B;
		public string F;
		public OqO g;
		public TaskQuery(OHt sql, NR start, NR end, OqO parameters) {
			this.R = sql;
			this.K = start;
			this.M = end;
			this.J = null;
			this.B = 0;
			this.F = null;
			this.g = parameters;
		}

		/// <summary>
		/// Copies the caller's parameters, then adds replparam1 and, when an end exists,
		/// replparam2. A window with a start and no end therefore binds only replparam1, matching
		/// the single condition built for it.
		/// </summary>
		public OqO v() {
			OqO parameters = new OqO();
			if (!(this.g == null)) {
				using (Omd<OqX> items = this.g.E()) {
					while (items.MoveNext()) {
						var parameter = items.Current;
						parameters.Add(parameter);
					}
				}
			}

			if (!(this.K == null)) {
				parameters.Add(new OqX("replparam1", 6, (object)this.K));
				if (!(this.M == null)) {
					parameters.Add(new OqX("replparam2", 6, (object)this.M));
				}
			}

			OqO result;
			result = parameters;
			return result;
		}
	}

	/// <summary>
	/// Reads only the first result row, finding columns by name. A missing row or column leaves
	/// that field at its default.
	/// </summary>
	internal sealed class TaskResult {
		private HS reader;
		public NR J;
		public int H;
		public string b;
		public TaskResult(HS reader)
			: base() {
			this.reader = reader;
		}

		public void R() {
			if (!this.reader.WJ()) {
				return;
			}

			jG fields = new jG(this.reader.WN());
			int index = fields.I("LAST_RECORD_MAX_TIME", null);
			if (index > -1) {
				object maxTime = this.reader.pp(index, 6);
				if (!(maxTime == null)) {
					this.J = (NR)maxTime;
				}
			}

			index = fields.I("AFFECTED_ROWS", null);
			if (index > -1) {
				object rows = this.reader.pp(index, 11);
				if (!(rows == null)) {
					this.H = (int)rows;
				}
			}

			index = fields.I("LAST_ERROR_MESSAGE", null);
			if (index > -1) {
				this.b = (string)this.reader.pp(index, 16);
			}
		}
	}

	/// <summary>
	/// Computes the options once per statement. Defaults come from the connection's SYS_SQLINFO and
	/// statement options from the WITH list. Any failure is kept in initError for Jq.
	/// </summary>
	public override void Jl() {
		base.Jl();
		try {
			mR connection = this.Q();
			OGj defaults = Opc.GetCacheOptions(this.GetSqlInfo(connection));
			IIO<string, string> statementOptions = Opc.GetOptions(this.bbu.mK().P());
			this.c = OGj.u(this.y.hb(), statementOptions, defaults);
			bool hasTempTable = !Ud.my(this.c.bwh);
			// An empty temporary table name is replaced with a fixed default.
			if (!hasTempTable) {
				this.c.bwh = "evdefen_replicate_temporary_table";
			}

			this.c.q = paf.cxn.j((Ojy)62, false);
		}
		catch (System.Exception ex) {
			this.initError = ex;
		}

		this.o = 0;
	}

	/// <summary>
	/// The capability check is skipped when the statement was built with false.
	/// </summary>
	protected internal override void Jm() {
		base.Jm();
		if (this.bby && this.y.kp(qH.V) == false) {
			throw qb.Q("ReplicationStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
				"REPLICATE"
			});
		}
	}

	/// <summary>
	/// Validates the statement and builds tasks. In bwe mode only the status table is opened.
	/// Otherwise the start and end dates are parsed: the end defaults to NR.y(), and a date that
	/// cannot be parsed throws with the text that was given.
	/// </summary>
	protected internal override void Jq() {
		System.Exception cause;
		string message, detail;
		Odt store;
		if (!(this.initError == null)) {
			throw this.initError;
		}

		this.logger = this.y.hl();
		this.tasks = this.CreateTasks(this.bbu.mK());
		if (this.c.bwe) {
			if (!this.c.e) {
				this.statusTable = OpR.X(this.y, this.c);
			}
		}
		else {
			this.startDate = null;
			if (!Ud.my(this.c.bwa)) {
				try {
					this.startDate = NR.I(this.c.bwa);
				}
				catch (System.Exception ex) {
					cause = ex;
					message = qb.n("Failed to parse ReplicateStartDate.");
					detail = qb.n("Error parsing date value [{0}].", new object[] {
						this.c.bwa
					});
					throw new System.Exception(message + detail, cause);
				}
			}

			if (Ud.my(this.c.bwb)) {
				this.endDate = NR.y();
			}
			else {
				try {
					this.endDate = NR.I(this.c.bwb);
				}
				catch (System.Exception ex) {
					cause = ex;
					message = qb.n("Failed to parse ReplicateEndDate.");
					detail = qb.n("Error parsing date value [{0}].", new object[] {
						this.c.bwb
					});
					throw new System.Exception(message + detail, cause);
				}
			}

			// When bbu.mL().B() is true, the delete pass is turned off for every task.
			if (this.bbu.mL().B()) {
				this.c.O = true;
				this.c.bwl = "SkipDelete";
			}

			if (!this.c.e) {
				this.statusTable = OpR.X(this.y, this.c);
				store = this.GetStatusStore();
				// A status store still in the old format stops execution until it is upgraded.
				if (store.X()) {
					throw qb.Q("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.");
				}
			}
		}
	}

	/// <summary>
	/// Logs the statement text before execution.
	/// </summary>
	protected internal override void Jr() {
		base.Jr();
		if (!(this.logger == null)) {
			qL log = this.logger;
			int level = 2;
			string prefix = "[ |Q-Id]\t[EXEC|Orignl] ";
			string format = "Executing query: [{0}]";
			object[] args = new object[1];
			args[0] = this.bbu.L();
			qL target = log;
			target.i(level, prefix, qt.G(format, args), "EXEC", "Orignl");
		}
	}

	protected internal override HS JY() {
		// In bwe mode no data is copied. The result is the sum of the status counts for all tasks.
		if (this.c.bwe) {
			int total = 0;
			ReplicationTask[] list = this.tasks;
			foreach (ReplicationTask task in list) {
				HS counts = this.GetStatusCounts(task.x);
				total += counts.Wi();
			}

			HS summary;
			summary = new Opy(this.y, null).a(total).v();
			return summary;
		}

		string jobId = null;
		HS result;
		this.insertedCount = 0;
		this.deletedCount = 0;
		try {
			// Registers a job id used for every task. The finally block releases it even after a
			// failure, and jobId is still null if the registration itself threw.
			jobId = Opm.X(this, NR.y());
			Opm.y(jobId, true);
			ReplicationTask[] all = this.tasks;
			foreach (ReplicationTask task in all) {
				OdS tableLock = null;
				try {
					try {
						// Each task holds the lock on its cache table while it runs. A locked
						// table (OdE) is skipped with a warning, and its rows are not counted.
						tableLock = this.AcquireLock(task.iV());
						task.Q(jobId, this.M());
					}
					catch (OdE) {
						if (!(this.logger == null)) {
							this.logger.i(4, "[ |Q-Id]\t[META|Cache ] Warning ", qt.G("The [{0}] cache table is locked.", new object[] {
								task.iV().C()
							}), "META", "Cache ");
						}

						continue;
					}
					catch (System.Exception ex) {
						if (!(this.logger == null)) {
							this.logger.i(1, "[ |Q-Id]\t[META|Cache ] ", qt.G("Cache failed: {0}", new object[] {
								Ud.Pm(ex)
							}), "META", "Cache ");
						}

						// Other failures skip only this task, and only when bvu is set and more
						// than one task exists; otherwise the whole run stops.
						if (this.c.bvu && this.tasks.Length > 1) {
							continue;
						}

						throw;
					}
				}
				finally {
					this.ReleaseLock(tableLock);
				}

				// Only tasks that finished add to the totals, because the continue statements
				// above bypass these lines.
				this.insertedCount = this.insertedCount + task.G();
				this.deletedCount = this.deletedCount + task.R();
			}

			// The result holds the inserted/updated count only; the deleted count goes only to the
			// log in WF.
			result = new Opy(this.y, null).a(this.insertedCount).v();
		}
		catch (System.Exception ex) {
			if (!(this.logger == null)) {
				this.logger.i(0, "[ |Q-Id]\t[SQL |Transc] ", "Replication Failed. Error: " + ILw.w(ex), "SQL ", "Transc");
			}

			throw;
		}
		finally {
			Opm.a(jobId);
		}

		return result;
	}

	/// <summary>
	/// Logs both counts and the time since bca, then returns the result unchanged.
	/// </summary>
	protected internal override HS WF(HS b) {
		if (!(this.logger == null)) {
			string message = qt.G("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[] {
				this.bbu.L(),
				this.deletedCount,
				this.insertedCount,
				IwK.R() - this.bca
			});
			this.logger.i(1, "[ |Q-Id]\t[SQL |Transc] ", message, "SQL ", "Transc");
		}

		HS result;
		result = b;
		return result;
	}

	/// <summary>
	/// Calls cl() only on a session whose cm().I is true, which is the kind Q took and called cU()
	/// on. A session that Q got with hN(false) is not closed here.
	/// </summary>
	public override void JU() {
		if (!(this.session == null || this.session.cm().I == false)) {
			this.session.cl();
			this.session = null;
		}

		base.JU();
	}

	/// <summary>
	/// Creates the session lazily. It prefers the one from hN(true) when its cm().I is set, and
	/// otherwise falls back to hN(false).
	/// </summary>
	public mR Q() {
		if (this.session == null) {
			mR shared = this.y.hN(true);
			if (shared.cm().I) {
				this.session = shared;
				this.session.cU();
			}
			else {
				this.session = this.y.hN(false);
			}
		}

		mR result;
		result = this.session;
		return result;
	}

	protected internal HS hq(wR b, OqO h) {
		HS result;
		result = b.WS(h);
		return result;
	}

	/// <summary>
	/// On success the last time is the window end, then the result's record time. It is runStart
	/// only when the task has a time-check column and rows &gt; 0. An error writes "E", the message
	/// and a null last time.
	/// </summary>
	private void WriteStatus(OcI statement, int affected, int rows, NR runStart, NR rangeEnd, NR lastRecordTime, string error, Omz timeColumn) {
		NR lastTime;
		lastTime = null;
		string status, message;
		if (Ud.my(error)) {
			status = "S";
			message = "Records affected: " + affected;
			if (!(rangeEnd == null)) {
				lastTime = rangeEnd;
			}

			if (lastTime == null) {
				if (!(lastRecordTime == null)) {
					lastTime = lastRecordTime;
				}
			}

			// Example: an unbounded window with a time-check column, no returned record time and 5
			// rows stores runStart. With 0 rows it stores null.
			if (!(lastTime != null || timeColumn == Opc.NoTimeColumn || !(rows > 0))) {
				lastTime = runStart;
			}
		}
		else {
			status = "E";
			message = error;
		}

		this.statusTable.g(statement, lastTime, runStart, status, message, affected, "");
	}

	/// <summary>
	/// Builds tasks from four statement forms: all tables and views, an explicit table list, a
	/// query, or a single table. A non-empty prefix (bwi) turns each table into a QueryTask whose
	/// target is prefix plus the table name.
	/// </summary>
	private ReplicationTask[] CreateTasks(OcI statement) {
		Oad<ReplicationTask> list = new Oad<ReplicationTask>();
		string prefix = this.c.bwi;
		if (statement.y()) {
			bool withCatalog = paf.cxn.C((Ojy)124);
			bool withSchema = paf.cxn.C((Ojy)125);
			ONO tables = this.y.f(null, null, null);
			IjO<OqH> tableItems = tables.D().L();
			try {
				while (tableItems.MoveNext()) {
					OqH info = tableItems.Current;
					OcH table = new OcH(withCatalog ? info.I() : null, withSchema ? info.w() : null, info.L());
					if (!Ud.my(prefix)) {
						list.Add(this.CreateQueryTask(table, prefix));
					}
					else {
						list.Add(new TableTask(this, table));
					}
				}
			}
			finally {
				if (!(tableItems == null)) {
					tableItems.Dispose();
				}
			}

			ONO views = this.y.o(null, null, null);
			IjO<OqH> viewItems = views.D().L();
			try {
				while (viewItems.MoveNext()) {
					OqH info = viewItems.Current;
					OcH view = new OcH(withCatalog ? info.I() : null, withSchema ? info.w() : null, info.L());
					if (!Ud.my(prefix)) {
						list.Add(this.CreateQueryTask(view, prefix));
					}
					else {
						list.Add(new TableTask(this, view));
					}
				}
			}
			finally {
				if (!(viewItems == null)) {
					viewItems.Dispose();
				}
			}

			// In the all-tables form, names listed in setting (Ojy)96 are split into catalog,
			// schema and name and removed.
			string[] excluded = paf.cxn.s((Ojy)96);
			if (!(excluded == null || excluded.Length <= 0)) {
				string[] entries = excluded;
				foreach (string entry in entries) {
					string[] parts = Oyy.B(new Ocy(entry));
					this.ExcludeTable(list, new OcH(parts[0], parts[1], parts[2]));
				}
			}
		}
		else if (statement.M().G() > 0) {
			using (Omd<OcH> items = statement.M().E()) {
				while (items.MoveNext()) {
					OcH table = items.Current;
					if (!Ud.my(prefix)) {
						list.Add(this.CreateQueryTask(table, prefix));
					}
					else {
						list.Add(new TableTask(this, table));
					}
				}
			}
		}
		else if (statement.my() != null) {
			list.Add(new QueryTask(this, ((OmR)statement).u(), statement.my()));
		}
		else if (statement.my() == null) {
			list.Add(new TableTask(this, statement.iY()));
		}

		IjO<ReplicationTask> taskItems = list.L();
		try {
			while (taskItems.MoveNext()) {
				ReplicationTask task = taskItems.Current;
				// iJ runs before exclusions and column removal, because it builds the column lists
				// that Nb edits.
				task.iJ();
			}
		}
		finally {
			if (!(taskItems == null)) {
				taskItems.Dispose();
			}
		}

		if (statement.f().G() > 0) {
			using (Omd<OcH> items = statement.f().E()) {
				while (items.MoveNext()) {
					OcH table = items.Current;
					this.ExcludeTable(list, table);
				}
			}
		}

		if (statement.X().G() > 0) {
			using (Omd<Omz> items = statement.X().E()) {
				while (items.MoveNext()) {
					Omz column = items.Current;
					OcH table = column.Up();
					// Each listed column must name its table, so the matching task can be found;
					// an unqualified column throws.
					if (!(table == null || Ud.my(table.C()))) {
						ReplicationTask task = Opc.FindTask(list, table);
						if (!(task == null)) {
							task.Nb(column.f());
						}
					}
					else {
						string source = "ReplicateStatement";
						string format = "The column '{0}' in the include expression must contain a table name, such as Table1.Column1";
						object[] args = new object[1];
						args[0] = column.f();
						throw qb.Q(source, format, args);
					}
				}
			}
		}

		ReplicationTask[] result;
		result = list.H();
		return result;
	}

	/// <summary>
	/// Returns the full column metadata, including extra properties such as IsPseudoColumn.
	/// </summary>
	private jG GetTableColumns(OcH table) {
		jG result;
		result = this.y.f(table.w(), table.f(), table.C(), true);
		return result;
	}

	/// <summary>
	/// Keys are lower-cased so that QueryTask.GetColumns can look them up without regard to case.
	/// </summary>
	private IIO<string, jG> GetQueryColumns(OmR query) {
		IIO<string, jG> columns = new IIO<string, jG>();
		using (Omd<OcH> items = Ocq.v(query).E()) {
			while (items.MoveNext()) {
				OcH table = items.Current;
				columns.u(table.X().ToLower(), this.y.f(table.w(), table.f(), table.C(), true));
			}
		}

		IIO<string, jG> result;
		result = columns;
		return result;
	}

	/// <summary>
	/// Tables are searched before views, and the first match is returned. A name matching neither
	/// throws.
	/// </summary>
	private OqH FindTable(OcH table) {
		ONO tables = this.y.f(table.w(), table.f(), table.C());
		if (tables != null && tables.w() > 0) {
			OqH found = tables.C(0);
			return found;
		}

		ONO views = this.y.o(table.w(), table.f(), table.C());
		if (views != null && views.w() > 0) {
			OqH found = views.C(0);
			return found;
		}
		else {
			string source = "ListTables";
			string format = "A table could not be found that matches {0}.";
			object[] args = new object[1];
			args[0] = table.I();
			throw qb.Q(source, format, args);
		}
	}

	/// <summary>
	/// Removes the first matching task. An unmatched name only logs a warning.
	/// </summary>
	private void ExcludeTable(Oad<ReplicationTask> list, OcH table) {
		ReplicationTask task = Opc.FindTask(list, table);
		if (!(task == null)) {
			list.Remove(task);
			if (!(this.logger == null)) {
				this.logger.cY(4, "[ |Q-Id]\t[SQL |Transc] ", "Exclude the table '" + table.v('[', ']') + "'");
			}
		}
		else if (!(this.logger == null)) {
			this.logger.i(2, "[ |Q-Id]\t[SQL |Transc] Warning", "Unable to exclude the table '" + table.v('[', ']') + "'. No such table included in the current Replication.", "SQL ", "Transc");
		}
	}

	/// <summary>
	/// Wraps a table in a SELECT of all its columns aimed at prefix plus the table name. For
	/// example, prefix "c_" and table Orders give target c_Orders. x must be replaced before iJ,
	/// because QueryTask.iJ takes the cache table from x.
	/// </summary>
	private ReplicationTask CreateQueryTask(OcH table, string prefix) {
		OcO query = new Oca(new Gw());
		OmL<Omz> columns = new OmL<Omz>();
		columns.Add(new Oct());
		query.Vd(table);
		query.VV(columns);
		ReplicationTask task = new QueryTask(this, table.C(), query);
		OcI statement = new OcI(null);
		OcH target = new OcH(prefix + table.C());
		statement.Vd(target);
		statement.X((OmR)query);
		task.x = statement;
		ReplicationTask result;
		result = task;
		return result;
	}

	/// <summary>
	/// Tries three sources in order: the custom start-time query, the MIN query, then the
	/// configured date. Returns null when the task has no time-check column.
	/// </summary>
	private NR GetInitialStartDate(ReplicationTask task) {
		Omz column = task.ii();
		if (column == Opc.NoTimeColumn) {
			return null;
		}

		NR start = this.QueryCustomStartTime(task, column);
		if (start == null) {
			start = this.QueryMinTime(task, column);
		}

		if (start == null) {
			start = this.GetConfiguredStartDate();
		}

		NR result;
		result = start;
		return result;
	}

	/// <summary>
	/// Returns null when setting (Ojy)90 is unset or cannot be parsed; a parse error is only
	/// logged.
	/// </summary>
	private NR GetConfiguredStartDate() {
		string value = paf.cxn.R((Ojy)90, null);
		if (Ud.my(value)) {
			return null;
		}

		NR date = null;
		try {
			date = NR.I(value);
		}
		catch (System.Exception ex) {
			if (!(this.logger == null)) {
				this.logger.i(2, "[ |Q-Id]\t[SQL |Transc] ", Ud.Pm(ex), "SQL ", "Transc");
			}
		}

		NR result;
		result = date;
		return result;
	}

	/// <summary>
	/// Runs a query applying the function named in setting (Ojy)89 to the time-check column,
	/// aliased "Min", over the task's source table. The first column of the first row is the
	/// result. Any error is logged and yields null.
	/// </summary>
	private NR QueryMinTime(ReplicationTask task, Omz column) {
		string function = paf.cxn.R((Ojy)89, null);
		if (Ud.my(function)) {
			return null;
		}

		OIw command = null;
		HS reader = null;
		NR minTime = null;
		try {
			OmL<Omb> arguments = new OmL<Omb>();
			arguments.Add(new OVL(column.f()));
			OmL<Omz> columns = new OmL<Omz>();
			columns.Add(new OVE(function, "Min", arguments));
			Oca query = new Oca(null);
			query.Vd(task.iN().iY());
			query.VV(columns);
			Omw writer = Omw.C();
			writer.M(query);
			command = new OIw();
			command.H(this.y);
			command.WY(OHt.C(writer.P()));
			command.T(1);
			command.Jl();
			reader = this.ExecuteCacheQuery(command);
			if (reader.WJ()) {
				minTime = (NR)reader.pp(0, 6);
			}
		}
		catch (System.Exception ex) {
			if (!(this.logger == null)) {
				this.logger.i(2, "[ |Q-Id]\t[SQL |Transc] ", Ud.Pm(ex), "SQL ", "Transc");
			}
		}
		finally {
			if (!(reader == null)) {
				try {
					reader.Wt();
				}
				catch (System.Exception) {
				}
			}

			if (!(command == null)) {
				try {
					command.JU();
				}
				catch (System.Exception) {
				}
			}
		}

		NR result;
		result = minTime;
		return result;
	}

	/// <summary>
	/// Replaces the "table" and "time_check_column" placeholders in the template from setting
	/// (Ojy)88, runs it and reads the first column of the first row. Any error is logged and yields
	/// null.
	/// </summary>
	private NR QueryCustomStartTime(ReplicationTask task, Omz column) {
		string template = paf.cxn.R((Ojy)88, null);
		if (Ud.my(template)) {
			return null;
		}

		OIw command = null;
		HS reader = null;
		NR startTime = null;
		try {
			Omw writer = Omw.C();
			OmL<Omz> columns = new OmL<Omz>();
			columns.Add(column);
			Iwz values = new Iwz();
			values.u("table", writer.Oa(task.it()));
			values.u("time_check_column", writer.OW(columns));
			template = Ud.lf(template, values);
			OHt sql = OHt.C(template);
			command = new OIw();
			command.H(this.y);
			command.WY(sql);
			command.T(1);
			command.Jl();
			reader = this.ExecuteCacheQuery(command);
			if (reader.WJ()) {
				startTime = (NR)reader.pp(0, 6);
			}
		}
		catch (System.Exception ex) {
			if (!(this.logger == null)) {
				this.logger.i(2, "[ |Q-Id]\t[SQL |Transc] ", Ud.Pm(ex), "SQL ", "Transc");
			}
		}
		finally {
			if (!(reader == null)) {
				try {
					reader.Wt();
				}
				catch (System.Exception) {
				}
			}

			if (!(command == null)) {
				try {
					command.JU();
				}
				catch (System.Exception) {
				}
			}
		}

		NR result;
		result = startTime;
		return result;
	}

	/// <summary>
	/// Example: with o=60, an elapsed value of 30 returns false and the task is skipped. A value of
	/// 60 or more, a zero o, options m or U, no lastModified, or a failed comparison all return
	/// true.
	/// </summary>
	private bool ShouldReplicate(NR lastModified) {
		if (this.o == 0) {
			return true;
		}

		if (this.c.m || this.c.U) {
			return true;
		}

		if (lastModified == null) {
			return true;
		}

		try {
			long elapsed = NR.y().y(lastModified, 3);
			if (elapsed < (long)this.o) {
				return false;
			}
		}
		catch (System.Exception) {
		}

		return true;
	}

	/// <summary>
	/// The statement's start date applies only to tasks that have a time-check column.
	/// </summary>
	private NR GetStartDate(ReplicationTask task) {
		Omz column = task.ii();
		NR result;
		if (column == Opc.NoTimeColumn) {
			result = null;
			return result;
		}

		result = this.startDate;
		return result;
	}

	/// <summary>
	/// Example: a start S with endDate E gives S+interval while that is before E, and otherwise E
	/// itself. With no endDate, it gives S+interval only if that is before NR.y(), and otherwise
	/// null. An interval of zero or less gives null, so only one window runs.
	/// </summary>
	private NR GetNextEndDate(NR start, int interval) {
		if (interval <= 0 || start == null) {
			return null;
		}

		NR next = new NR(start.tK());
		next.T(interval);
		if (!(this.endDate == null)) {
			if (next.JJ(this.endDate) < 0) {
				NR result;
				result = next;
				return result;
			}
			else {
				NR result;
				result = this.endDate;
				return result;
			}
		}

		if (next.JJ(NR.y()) < 0) {
			NR result;
			result = next;
			return result;
		}

		return null;
	}

	/// <summary>
	/// Creates the status store once and reuses it for the version check and for status counts.
	/// </summary>
	private Odt GetStatusStore() {
		if (this.statusStore == null) {
			this.statusStore = new Odt(this.y, this.statusTable.o(), this.c);
		}

		Odt result;
		result = this.statusStore;
		return result;
	}

	private HS GetStatusCounts(OcI statement) {
		Odt store = this.GetStatusStore();
		HS result;
		result = new Opy(this.y, null).a(store.n(statement, this.statusTable.Z(), this.statusTable.sJ())).v();
		return result;
	}

	/// <summary>
	/// Logs the SQL and the elapsed time or error around a metadata query; the caller must close
	/// the returned reader.
	/// </summary>
	private HS ExecuteCacheQuery(wO command) {
		HS reader;
		try {
			if (!(this.logger == null)) {
				this.logger.i(1, "[ |Q-Id]\t[META|Cache ] ", qt.G("Executing cache query: [{0}]", new object[] {
					command.G().L()
				}), "META", "Cache ");
			}

			long started = IwK.R();
			if (command is OIK) {
				((OIK)command).s(1);
			}

			reader = command.WS(new OqO());
			if (!(this.logger == null)) {
				this.logger.i(1, "[ |Q-Id]\t[SQL |Transc] ", qt.G("Success: ({0} ms)", new object[] {
					IwK.R() - started
				}), "SQL ", "Transc");
			}

			HS result;
			result = reader;
			return result;
		}
		catch (System.Exception ex) {
			if (!(this.logger == null)) {
				this.logger.i(1, "[ |Q-Id]\t[SQL |Transc] ", qt.G("Error: {0}", new object[] {
					Ud.Pm(ex)
				}), "SQL ", "Transc");
			}

			throw;
		}
	}

	/// <summary>
	/// Copies the result row's record time, row count and error text into the query, closes the
	/// reader, and returns the row count.
	/// </summary>
	private int ExecuteQuery(wR statement, TaskQuery query) {
		HS reader = null;
		TaskResult outcome;
		try {
			reader = this.hq(statement, query.v());
			outcome = new TaskResult(reader);
			outcome.R();
			query.J = outcome.J;
			query.B = outcome.H;
			query.F = outcome.b;
		}
		catch (System.Exception ex) {
			if (!(this.logger == null)) {
				this.logger.i(1, "[ |Q-Id]\t[META|Cache ] ", Ud.Pm(ex), "META", "Cache ");
			}

			throw;
		}
		finally {
			if (!(reader == null)) {
				try {
					reader.Wt();
				}
				catch (System.Exception) {
				}
			}
		}

		int result;
		result = query.B;
		return result;
	}

	/// <summary>
	/// The lock is named after the cache table. Its wait comes from the connection property
	/// ReplicateWaitTime, or 1200000 when that is unset.
	/// </summary>
	private OdS AcquireLock(OcH table) {
		string name = table.I();
		OdS tableLock = OdS.M(name, 0);
		int waitTime = Ud.TT(this.y.hp("ReplicateWaitTime"), 1200000);
		tableLock.Vz(waitTime);
		OdS result;
		result = tableLock;
		return result;
	}

	private void ReleaseLock(OdS tableLock) {
		if (!(tableLock == null)) {
			tableLock.US();
		}
	}

	/// <summary>
	/// Attaches the current session when one exists, so the per-window statements run on it.
	/// </summary>
	private wR CreateStatement() {
		wR statement = new wR(false);
		wR result;
		if (!(this.session == null)) {
			statement.K((mH)this.session);
		}

		result = statement;
		return result;
	}

	/// <summary>
	/// Reads SYS_SQLINFO once, and only when connection.cm().C is true. Rows with null values are
	/// skipped, and any error leaves the map empty or partly filled.
	/// </summary>
	private IIO<string, string> GetSqlInfo(mR connection) {
		if (this.sqlInfo == null) {
			this.sqlInfo = new IIO<string, string>();
			if (connection.cm().C) {
				OHt sql = OHt.C("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
				qR command = null;
				HS reader = null;
				try {
					command = connection.ce(new Oqm(sql, 1));
					reader = connection.Y(command, null, 0);
					while (reader.WJ()) {
						string name = (string)reader.pp(0, 16);
						string value = (string)reader.pp(1, 16);
						if (!(value == null)) {
							this.sqlInfo.u(name, value);
						}
					}
				}
				catch (System.Exception) {
				}
				finally {
					if (!(reader == null)) {
						try {
							reader.Wt();
						}
						catch (System.Exception) {
						}
					}

					if (!(command == null)) {
						try {
							command.tA();
						}
						catch (System.Exception) {
						}
					}
				}
			}
		}

		IIO<string, string> result;
		result = this.sqlInfo;
		return result;
	}

	/// <summary>
	/// PREFERRED_CACHE_OPTIONS supplies the default options. An SQL_CAP list without DELETE forces
	/// skip-delete. For example, "SELECT,INSERT" sets O and bwl.
	/// </summary>
	private static OGj GetCacheOptions(IIO<string, string> sqlInfo) {
		OGj options;
		if (sqlInfo.ContainsKey("PREFERRED_CACHE_OPTIONS")) {
			IIO<string, string> values = new IIO<string, string>();
			string preferred = sqlInfo.X("PREFERRED_CACHE_OPTIONS");
			if (!Ud.my(preferred)) {
				OGj.E(preferred, values);
			}

			options = OGj.u("", values, null);
		}
		else {
			options = new OGj();
		}

		if (sqlInfo.ContainsKey("SQL_CAP")) {
			string capabilities = sqlInfo.X("SQL_CAP");
			if (!Ud.my(capabilities)) {
				string[] parts = Ud.dd(capabilities, ',');
				if (Ud.TU(parts, "DELETE") == -1) {
					options.O = true;
					options.bwl = "SkipDelete";
				}
			}
		}

		OGj result;
		result = options;
		return result;
	}

	/// <summary>
	/// Catalog and schema are compared only when the search name has them; the table name must
	/// always match. For example, a plain "Orders" matches a task for dbo.Orders.
	/// </summary>
	private static ReplicationTask FindTask(Oad<ReplicationTask> list, OcH table) {
		IjO<ReplicationTask> items = list.L();
		try {
			while (items.MoveNext()) {
				ReplicationTask task = items.Current;
				OcH name = task.o;
				if ((table.w() == null || Ud.Tm(table.w(), name.w())) && (table.f() == null || Ud.Tm(table.f(), name.f())) && Ud.Tm(table.C(), name.C())) {
					return task;
				}
			}
		}
		finally {
			if (!(items == null)) {
				items.Dispose();
			}
		}

		return null;
	}

	/// <summary>
	/// Keys are lower-cased option names mapped to their value text. Returns null when the
	/// statement has no options.
	/// </summary>
	private static IIO<string, string> GetOptions(OmL<Omq> options) {
		if (!(options == null || options.G() <= 0)) {
			IIO<string, string> values = new IIO<string, string>();
			using (Omd<Omq> items = options.E()) {
				while (items.MoveNext()) {
					Omq option = items.Current;
					values.u(option.M().ToLower(), option.D().Uc().L(""));
				}
			}

			IIO<string, string> result;
			result = values;
			return result;
		}

		return null;
	}
}

}

#pragma warning restore 1591
