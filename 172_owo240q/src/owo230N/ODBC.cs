/*
 * Runs select, metadata and connection-property requests against a data source through the shared
 * base members djr, djq, djs and djz. Each processor's nC calls R(request) first, then does its
 * work. The select processor hAX rewrites join queries and writes the SQL under "sqltext". It then
 * either reads pages sequentially through a chunk reader kept in the "statestore", or queues one
 * page request per chunk node. Schema rows reaching hAX.pv build schemaColumns, and data rows are
 * aligned to it; the layout is copied into the stored "trunkinfo" so later pages reuse it. The
 * metadata processors choose catalog and schema with fallbacks and re-emit rows, and hmO picks an
 * execution path from the authentication scheme.
 */
using System;
using System.Collections;
using System.Threading;

namespace owo230N
{
	#region ResultSelectProcessor classes
	/// <summary>
	/// Handles select requests. It prepares the SQL once, then streams rows page by page, keeping
	/// the chunk reader, row buffer and column layout in the statestore between calls.
	/// </summary>
	internal class hAX: hAC, pp, ggr
	{
	/// <summary>
	/// Distinct schemas collected by hAp in RewriteJoinColumns. More than one entry switches
	/// GetQueryColumns to the gCe/gVZ path.
	/// </summary>
	private gCg<string> tableSchemas;
	/// <summary>
	/// Maps each lowercased table name (or the alias when the name is null) to its alias, as
	/// collected by hAp.
	/// </summary>
	private rVp<string, string> tableAliases;
	private gCg<reJ> queryColumns;
	/// <summary>
	/// Maps lowercased output column names to positions assigned in AddSchemaRow. GetCachedReader
	/// restores it from trunkinfo, so later pages use the same layout as the first.
	/// </summary>
	private hhN schemaColumns = null;
	private hep chunkReader = null;
	/// <summary>
	/// Keyed by the lowercased alias that RewriteJoinColumns gives a join column. Holds the table
	/// and column names that AddSchemaRow reports for it.
	/// </summary>
	private rVp<string, hAl> mixedColumns;
	private bool isJoinQuery = false;
	/// <summary>
	/// Running row total, seeded from "rows@next" and reported to the page provider after each
	/// page.
	/// </summary>
	private int rowCount = 0;
	private hUd rowBuffer = null;
	private hmp trunkInfo = null;
	private hmd chunkNodes = null;
	/// <summary>
	/// Stays null unless hAU found a key column. AddSchemaRow checks the null before setting IsKey.
	/// </summary>
	private rVp<string, string> keyColumns;

		public void pv(heX row)
		{
			hrp values;
			heX output;
			// Rows flagged "@isschema" describe columns and go to AddSchemaRow; all other rows
			// carry data.
			bool flag = !OK.At(row.kL("@isschema"), false);
			if (!flag)
			{
				this.AddSchemaRow(row);
			}
			else
			{
				values = (hrp)(row.gw());
				// When the row's width differs from the schema's, W is given the larger of the
				// two. For example, schemaColumns.V() of 5 and values.O() of 3 give W(5).
				flag = values.O() == this.schemaColumns.V();
				if (!flag)
				{
					values.W(((this.schemaColumns.V() > values.O())? this.schemaColumns.V() : values.O()));
				}
				// Each emitted row is framed by djr.gI() and djr.gY(); the row also carries
				// schemaColumns as its layout.
				output = (djr.gI());
				output.kq(true);
				output.kM(values);
				output.kr(this.schemaColumns);
				djr.gY();
			}
		}
		public string pY()
		{
			string result = null;
			return result;
		}
		/// <summary>
		/// IT exceptions pass through unchanged; any other exception is wrapped in an IT
		/// "CoreException" that keeps the original as its inner exception.
		/// </summary>
		public void nC(rlK request)
		{
			R(request);
			try
			{
				Run();
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		private void Run()
		{
			// A parallel level of 1 or less, or no parallellevel value at all, takes the
			// sequential path.
			int parallelLevel = OK.Ax(djq.kL("parallellevel"), 0);
			bool flag = parallelLevel <= 1;
			if (!flag)
			{
				// When OK.ip holds for the request's chunkurl, chunks are queued as pages;
				// otherwise the request goes to djr.sC with an hXI.
				flag = !OK.ip(djr.sk("chunkurl"));
				if (!flag)
				{
					this.QueuePages();
				}
				else
				{
					djr.sC(new hXI());
				}
			}
			else
			{
				this.ReadSequential();
			}
		}
		private void ReadSequential()
		{
			try
			{
				// "rows@next" decides whether this is a follow-up page: the query is only prepared
				// when OK.ip holds for it, and its value seeds rowCount.
				string execCount = djq.kL("rows@next");
				gYb where;
				gfg<gmO> top;
				hAU keyVisitor;
				long startTime;
				gCw store;
				hmp info;
				hmd chunknodes;
				heX url;
				hrl<hmK> chunkList;
				int i;
				gVT readerState;
				bool flag = !OK.ip(execCount);
				if (!flag)
				{
					this.RewriteJoinColumns();
					// Without base.d, the query text is sent unchanged; with it, hbV regenerates
					// the SQL from the rewritten select, and key columns are gathered first.
					flag = !base.d;
					if (!flag)
					{
						where = djs.Ij();
						djq.qr("sqltext", OK.iM(djs.It(), false));
						flag = where == null;
						if (!flag)
						{
							top = where.K();
							this.D(djq, top);
						}
					}
					else
					{
						queryColumns = GetQueryColumns(djs.Ig());
						keyVisitor = new hAU(djs.Ig(), queryColumns);
						keyVisitor.Lo(djs);
						keyColumns = keyVisitor.D();
						hbV generator = (new hbV());
						generator.KO(hbO.R);
						djq.qr("sqltext", OK.iM(generator.KE(djs.Ij()), false));
						top = djs.Ij().K();
						flag = top == null || !(top.m() > 0);
						if (!flag)
						{
							J(djq, top, queryColumns);
						}
					}
				}
				// A reader stored by an earlier call under the same key skips execution entirely.
				this.chunkReader = GetCachedReader();
				flag = (this.chunkReader == null);
				if (!flag)
				{
					rowCount = OK.Ax(execCount, 0);
					startTime = hrm.D();
					// An existing reader that reports gb() is read now; otherwise it is started
					// with vo().
					flag = !this.chunkReader.gb();
					if (!flag)
					{
						ReadRows(startTime);
					}
					else
					{
						StartReader();
					}
					return;
				}
				((rld)djr).LY(new hXb(), djq, this);
				store = (gCw)this.djr.sw("statestore");
				flag = (store.ag("trunkinfo") == null);
				if (!flag)
				{
					info = (hmp)(store.ag("trunkinfo"));
					info.u(this.schemaColumns);
				}
				chunknodes = (hmd)store.ag("chunknodes");
				// With no chunk nodes, or when P() holds, no reader is created and no rows are
				// read here.
				flag = chunknodes == null || chunknodes.P();
				if (!flag)
				{
					url = this.djr.gt();
					OK.Of(this.djq, url, false);
					chunkList = chunknodes.T();
					// Every chunk url goes into one url object under "chunkurl", indexed by its
					// position in the node list.
					for (i = 0; i < chunkList.S(); i++)
					{
						url.LC("chunkurl", chunkList.R(i).U, i);
					}
					this.chunkReader = djr.av(new hXJ(), url);
					chunkReader.kk(1);
					chunkReader.kg(OK.Ax(djq.kL("Timeout"), 60));
					readerState = (new gVT());
					readerState.U = chunkReader;
					// The reader state is stored under the same mp.i key GetCachedReader looks up,
					// so the next page finds this reader.
					store.Lv(mp.i(djr, djq), readerState);
					this.ReadRows(hrm.D());
				}
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		/// <summary>
		/// Prepares the query like ReadSequential, executes it, then submits one page request per
		/// chunk node to the page provider instead of reading rows itself.
		/// </summary>
		private void QueuePages()
		{
			bool flag;
			try
			{
				RewriteJoinColumns();
				flag = !base.d;
				if (!flag)
				{
					this.djq.qr("sqltext", OK.iM(djs.It(), false));
					gYb where = djs.Ij();
					flag = (where == null);
					if (!flag)
					{
						gfg<gmO> top = where.K();
						this.D(djq, top);
					}
				}
				else
				{
					queryColumns = GetQueryColumns(djs.Ig());
					hAU keyVisitor = new hAU(djs.Ig(), queryColumns);
					keyVisitor.Lo(this.djs);
					keyColumns = keyVisitor.D();
					hbV generator = (new hbV());
					generator.KO(hbO.R);
					djq.qr("sqltext", OK.iM(generator.KE(djs.Ij()), false));
					gfg<gmO> top = djs.Ij().K();
					flag = top == null || !(top.m() > 0);
					if (!flag)
					{
						J(djq, top, queryColumns);
					}
				}
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
			((rld)djr).LY(new hXb(), djq, this);
			gCw store = (gCw)(djr.sw("statestore"));
			flag = (store.ag("trunkinfo") == null);
			if (!flag)
			{
				trunkInfo = (hmp)(store.ag("trunkinfo"));
				trunkInfo.u(schemaColumns);
			}
			chunkNodes = ((hmd)(store.ag("chunknodes")));
			gOh pageProvider = (gOh)this.djr.sw("pageprovider");
			flag = chunkNodes == null;
			if (!flag)
			{
				hrl<hmK> chunkList = chunkNodes.T();
				// PageSize comes from djz, with 5000 passed to OK.Ax.
				int pageSize = OK.Ax(this.djz.Ln("PageSize"), 5000);
				int pageStartIndex = 0;
				for (int i = 0; i < chunkList.S(); i++)
				{
					hmK chunk = chunkList.R(i);
					heX url = gVq.K();
					OK.Of(djq, url, false);
					url.qr("chunkurl", chunk.U);
					url.qr("chunkindex", OK.Az(chunk.g));
					url.qr("rowcount", OK.Az(chunk.q));
					url.qr("pageindex", OK.Az(pageStartIndex));
					url.qr("chunksize", OK.Az(chunk.i));
					gVO pageRequest = new gVO(OK.Az(chunk.g), url);
					((gOC)pageProvider).S(pageRequest);
					// Page indexes advance by the chunk's row count over the page size, plus one,
					// using integer division. For example, q of 12000 with pageSize 5000 adds
					// 12000/5000+1 = 3; a q of 0 still adds 1.
					pageStartIndex += (chunk.q / pageSize) + 1;
				}
			}
		}
		/// <summary>
		/// Returns the reader stored for this request, or null if none exists, and makes sure a
		/// shared row buffer exists in the statestore.
		/// </summary>
		private hep GetCachedReader()
		{
			gCw store = (gCw)base.djr.sw("statestore");
			rowBuffer = ((hUd)(store.ag("rowbuffer")));
			bool flag = rowBuffer != null;
			if (!flag)
			{
				// The buffer is created once; later calls reuse the stored instance.
				int bufferSize = OK.Ax(base.djq.kL("PageBufferSize"), 50);
				rowBuffer = (new hUd(bufferSize, base.djz));
				store.Lv("rowbuffer", rowBuffer);
			}
			string key = mp.i(base.djr, base.djq);
			gVT readerState = (gVT)(store.ag(key));
			flag = readerState == null;
			hep reader;
			if (!flag)
			{
				// Expects trunkinfo to be present whenever a reader state is stored; schemaColumns
				// is restored from it so data rows keep the first page's layout.
				hmp info = (hmp)(store.ag("trunkinfo"));
				schemaColumns = info.J();
				reader = readerState.U;
			}
			else
			{
				reader = null;
			}
			return reader;
		}
		private void StartReader()
		{
			this.chunkReader.vo();
		}
		private void ReadRows(long startTime)
		{
			// Returns without touching the buffer or page provider when the reader reports no
			// gb().
			bool flag = !this.chunkReader.gb();
			if (!flag)
			{
				this.chunkReader.gz();
			}
			else
			{
				return;
			}
			hUN rowz = rowBuffer.D();
			flag = djt == null;
			if (!flag)
			{
				hhb informationz = (new hhb());
				informationz.kE("[Reading] ").kE(rowz.O()).kE("(rows) ").kE(hrm.D() - startTime).kE(" (ms)");
				djt.r(5, Th.F.l("ChunkDownloader3"), (informationz.ToString()), new object[0]);
			}
			heY evt = ((rld)djr).gs();
			for (int i = 0; i < rowz.O(); i++)
			{
				hrp arrayDataRow = rowz.S(i);
				// Every buffered row is wrapped with the current schemaColumns and sent to the
				// request's event as its own package.
				heA row = new heA(false, schemaColumns, arrayDataRow, (hrp)null);
				rZI pkg = new rZI((string)null, row);
				evt.Vl(pkg);
				rowCount++;
			}
			// The page's rows are handed back through rowBuffer.i() once all of them have been
			// sent.
			rowBuffer.i().O(rowz);
			gNr pageProvider = (gNr)base.djr.sw("PAGEPROVIDER");
			// The provider receives the running total, not the page size. For example, "rows@next"
			// of 100 plus a 50-row page gives "150".
			pageProvider.hj(rowCount.ToString());
		}
		/// <summary>
		/// For join queries only, renames select items that name a known table, so each one's table
		/// and column can be recovered from the result schema.
		/// </summary>
		private void RewriteJoinColumns()
		{
			bool flag = djs.Ij() == null;
			if (!flag)
			{
				gAV query = djs.Ig();
				flag = !query.Mb();
				if (!flag)
				{
					isJoinQuery = true;
					hAp tableVisitor = new hAp();
					tableVisitor.Lo(djs);
					tableAliases = tableVisitor.N();
					tableSchemas = tableVisitor.i();
					gfg<gfJ> newSelectItems = new gfg<gfJ>();
					mixedColumns = new rVp<string, hAl>();
					gYb where = djs.Ij();
					gfg<gfJ> topSelectItems = where.ME();
					for (int i = 0; i < topSelectItems.m(); i++)
					{
						gfJ item = topSelectItems.D(i);
						// Only gbN items with a table expression are candidates; every other item
						// is kept unchanged.
						flag = (item is gbN) && item.IL() != null;
						if (!flag)
						{
							newSelectItems.Add(item);
						}
						else
						{
							gAX compExpr = item.IL();
							string colName = compExpr.c();
							flag = tableAliases.ContainsKey(colName.ToLower());
							if (!flag)
							{
								newSelectItems.Add(item);
							}
							else
							{
								// The new alias is the table name followed directly by the column
								// name. For example, Orders and Id become OrdersId, stored under
								// "ordersid" as ("Orders", "Id").
								string mixedColName = colName + item.i();
								newSelectItems.Add(new gbN(compExpr, item.c(), mixedColName));
								mixedColumns.nk(mixedColName.ToLower(), new hAl(colName, item.i()));
							}
						}
					}
					where.rL(newSelectItems);
					gmV orderBy = djs.IY();
					// djs is replaced by a query built from the same text, the modified select and
					// the original order-by, so later steps see the rewritten columns.
					this.djs = new gAT(djs.It(), where, orderBy);
				}
			}
		}
		/// <summary>
		/// Registers a result column in schemaColumns, then emits a copy of the schema row with its
		/// table, column and key fields corrected.
		/// </summary>
		private void AddSchemaRow(heX row)
		{
			string tbl = row.kL("TableName");
			string col = row.kL("ColumnName");
			schemaColumns = ((schemaColumns == null)? (new hhN()) : schemaColumns);
			string newcol = null;
			bool flag;
			// For joins, the registered name has the form "table.column", so identical column
			// names from different tables get separate positions.
			if (isJoinQuery)
			{
				hAl tc = null;
				if (mixedColumns.ContainsKey(col.ToLower()))
				{
					tc = mixedColumns.V(col.ToLower());
					newcol = (tc.g + "." + tc.q);
				}
				else
				{
					if (!OK.ip(tbl))
					{
						newcol = ((GetTableName(tbl) + ".") + GetColumnName(tbl, col));
					}
					else
					{
						newcol = GetColumnName(tbl, col);
					}
				}
				// Duplicate names keep their first position; a new name takes schemaColumns.V() as
				// its index.
				if (!schemaColumns.ContainsKey(newcol.ToLower()))
				{
					schemaColumns.l(newcol.ToLower(), schemaColumns.V());
				}
			}
			else
			{
				newcol = col.ToLower();
				if (!schemaColumns.ContainsKey(newcol))
				{
					schemaColumns.l(newcol, schemaColumns.V());
				}
			}
			heX output = djr.gI();
			output.kq(true);
			output.kr(row.gE());
			Hashtable indexes = row.gE();
			// The row's values are cloned so that the edits below do not change the incoming row.
			// The indexes table is keyed by lowercased field names such as "tablename".
			hrp values = (hrp)row.gw().Clone();
			if (mixedColumns != null && mixedColumns.ContainsKey(col.ToLower()))
			{
				hAl tc = mixedColumns.V(col.ToLower());
				int index = ((int)indexes["TableName".ToLower()]);
				values.i(index, tc.g);
				index = ((int)indexes["ColumnName".ToLower()]);
				values.i(index, tc.q);
			}
			// A non-join row without a table name gets its table from query.MF().
			if (OK.ip(tbl) && !isJoinQuery)
			{
				gAV query = djs.Ig();
				flag = query == null || query.MF() == null;
				if (!flag)
				{
					tbl = query.MF().c();
					int index = ((int)indexes["TableName".ToLower()]);
					values.i(index, tbl);
				}
			}
			else
			{
				// Names starting with "SYS$" keep their table and column values.
				flag = OK.ip(tbl) || tbl.StartsWith("SYS$");
				if (!flag)
				{
					string localname = GetTableName(tbl);
					flag = OK.ip(localname) || localname.Equals(tbl);
					if (!flag)
					{
						int index = ((int)indexes["TableName".ToLower()]);
						values.i(index, localname);
					}
					string realname = GetColumnName(tbl, col);
					flag = OK.ip(realname) || OK.Ao(realname, col);
					if (!flag)
					{
						int index = ((int)indexes["ColumnName".ToLower()]);
						values.i(index, realname);
					}
				}
			}
			// Columns that hAU recorded as keys are reported with IsKey set to "True".
			flag = keyColumns == null || !keyColumns.ContainsKey(col.ToLower());
			if (!flag)
			{
				int index = ((int)indexes["IsKey".ToLower()]);
				values.i(index, "True");
			}
			output.kM(values);
			djr.gY();
		}
		/// <summary>
		/// Resolves an alias through the parsed query, returning the alias itself when there is no
		/// query or no match.
		/// </summary>
		private string GetTableName(string tableAlias)
		{
			gAV sqlquery = djs.Ig();
			bool flag = (sqlquery == null);
			string tableName;
			if (flag)
			{
				tableName = tableAlias;
			}
			else
			{
				gAX table = sqlquery.rp(tableAlias);
				flag = (table == null);
				if (flag)
				{
					tableName = tableAlias;
				}
				else
				{
					tableName = table.c();
				}
			}
			return tableName;
		}
		/// <summary>
		/// Same fallback as GetTableName: returns the given column alias when there is no query or
		/// no matching column.
		/// </summary>
		private string GetColumnName(string tableAlias, string columnAlias)
		{
			gAV sqlquery = djs.Ig();
			bool flag = (sqlquery == null);
			string columnName;
			if (flag)
			{
				return columnAlias;
			}
			gfJ column = sqlquery.S(tableAlias, columnAlias);
			flag = (column == null);
			if (flag)
			{
				columnName = columnAlias;
			}
			else
			{
				columnName = column.i();
			}
			return columnName;
		}
		private gCg<reJ> GetQueryColumns(gAV sql)
		{
			gCg<reJ> cols = new gCg<reJ>();
			// tableSchemas is only set in RewriteJoinColumns, so non-join queries always take this
			// first branch and build columns from djz.LY.
			bool flag = tableSchemas == null || !(tableSchemas.Ms() > 1);
			if (flag)
			{
				rVp<string, lV> tableColumns = base.djz.LY(sql);
				hhg keys = tableColumns.O();
				while (keys.vq())
				{
					lV columnSet = tableColumns.V((string)keys.va());
					for (int i = 0; i < columnSet.y(); i++)
					{
						cols.Add(reJ.c(-1, columnSet.u(i), columnSet.u(i), columnSet.A(i), columnSet.y(i), ((pr<gZS>)columnSet).u(i)));
					}
				}
			}
			else
			{
				// With several schemas, metadata comes from gVZ; columns that hAZ collects from
				// sql.Mw() are appended after it.
				gCe extractor = new gCe(base.djz, sql);
				gVZ columnService = new gVZ(extractor);
				gCg<reJ> metadata = columnService.O();
				flag = sql.Mw() == null;
				if (!flag)
				{
					hAZ visitor = new hAZ();
					extractor.i(sql.Mw(), null, visitor);
					for (int ic = 0; ic < visitor.g.Ms(); ic++)
					{
						metadata.Add(visitor.g.qk(ic));
					}
				}
				return metadata;
			}
			return cols;
		}
	}
	/// <summary>
	/// Visits a select to rewrite COUNT_BIG and to record which selected columns are key columns in
	/// the given column metadata.
	/// </summary>
	internal sealed class hAU: dT
	{
		private gYb query;
		private rVp<string, string> keyColumns;
		private gCg<reJ> columns;
		public hAU(gYb a, gCg<reJ> b)
		{
			query = a;
			columns = b;
		}
		public rVp<string, string> D()
		{
			rVp<string, string> result = this.keyColumns;
			return result;
		}
		protected override gfJ Ld(gfJ item)
		{
			gfJ result;
			// Outside the Select phase, items pass to the base visitor untouched.
			bool flag = (base.bag == gSA.Select);
			if (!flag)
			{
				result = base.Ld(item);
			}
			else
			{
				flag = !(item is gbh);
				if (!flag)
				{
					item = ReplaceCountBig((gbh)item);
					result = base.Ld(item);
				}
				else
				{
					flag = item is gbN;
					if (!flag)
					{
						result = base.Ld(item);
					}
					else
					{
						gAX table = item.IL();
						flag = table == null;
						if (flag)
						{
							// A column without its own table expression is looked up against
							// query.MF().
							table = query.MF();
						}
						reJ column = hAC.S(table.G(), table.O(), table.c(), item.i(), columns);
						// Only columns whose metadata reports MB() are recorded, under their
						// lowercased name. The map is created on first use, so D() returns null
						// when no key column was seen.
						flag = column == null || !column.MB();
						if (!flag)
						{
							flag = (keyColumns == null);
							if (flag)
							{
								keyColumns = new rVp<string, string>();
							}
							keyColumns.nk(item.i().ToLower(), item.i());
						}
						result = base.Ld(item);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Renames COUNT_BIG to COUNT, keeping its arguments; any other function is returned as it
		/// was.
		/// </summary>
		private gfJ ReplaceCountBig(gbh function)
		{
			gfJ result;
			bool flag = OK.Ao("COUNT_BIG", function.c());
			if (flag)
			{
				result = new gbh("COUNT", function.i(), function.II(), function.Ij());
			}
			else
			{
				result = function;
			}
			return result;
		}
	}
	/// <summary>
	/// Collects table aliases and distinct schemas from the tables a query references.
	/// </summary>
	internal sealed class hAp : dT
	{
		public rVp<string, string> N()
		{
			rVp<string, string> result = this.aliases;
			return result;
		}
		public gCg<string> i()
		{
			gCg<string> result = schemas;
			return result;
		}
		protected override gAX Ld(gAX table)
		{
			bool flag = (table == null);
			gAX result;
			if (flag)
			{
				result = base.Ld(table);
			}
			else
			{
				string name = table.c();
				string alias = table.B();
				// When a table has no name, its alias serves as the key; nk runs even when the key
				// already exists.
				flag = (name == null);
				if (flag)
				{
					this.aliases.nk(alias.ToLower(), alias);
				}
				else
				{
					this.aliases.nk(name.ToLower(), alias);
				}
				string schema = table.O();
				// A schema is added only once, and only when OK.ip does not hold for it.
				flag = OK.ip(schema) || schemas.Contains(schema);
				if (!flag)
				{
					schemas.Add(schema);
				}
				result = base.Ld(table);
			}
			return result;
		}
		private gCg<string> schemas = new gCg<string>();
		private rVp<string, string> aliases = new rVp<string, string>();
	}
	/// <summary>
	/// Table and column pair for a renamed join column; AddSchemaRow reads g as the table and q as
	/// the column.
	/// </summary>
	internal sealed class hAl
	{
		public string g, q;
		public hAl(string a, string b)
		{
			this.g = a;
			this.q = b;
		}
	}
#endregion

	/// <summary>
	/// Gathers items during extraction: d receives each item that passes the l()/K() check, and g
	/// receives the metadata found for it.
	/// </summary>
	internal sealed class hAZ : gwq
	{
		public readonly gCg<gfS> d = new gCg<gfS>();
		public readonly gCg<reJ> g = new gCg<reJ>();
		public void LI(gVZ service, gfS item)
		{
			// Items for which neither l() nor K() holds are skipped.
			bool skip = !item.l() && !item.K();
			if (!skip)
			{
				// A failed metadata lookup is ignored, so d can hold more entries than g.
				try
				{
					g.Add(service.W(item.D()));
				}
				catch (Exception)
				{
				}
				this.d.Add(item);
			}
		}
	}
	#region GetProceduresProcessor classes
	/// <summary>
	/// Lists procedures, passing the resolved catalog, schema and procedure name to an hXf
	/// execution.
	/// </summary>
	internal class hmN : hAC, pp, ggr
	{
		public string pY()
		{
			string result = null;
			return result;
		}
		public void nC(rlK request)
		{
			R(request);
			try
			{
				this.LoadProcedures(request);
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		/// <summary>
		/// No row content is forwarded; only djr.gY() is called.
		/// </summary>
		public void pv(heX row)
		{
			djr.gY();
		}
		private void LoadProcedures(rlK request)
		{
			// Catalog fallback: the request's CatalogName, then the connection's "database", then
			// "_persist_sessiondatabase"; the schema follows the same pattern.
			string catalog = request.sk("CatalogName");
			bool flag = !OK.ip(catalog);
			if (!flag)
			{
				catalog = djq.kL("database");
				flag = !OK.ip(catalog);
				if (!flag)
				{
					catalog = djq.kL("_persist_sessiondatabase");
				}
			}
			string schema = request.sk("SchemaName");
			flag = !OK.ip(schema);
			if (!flag)
			{
				schema = djq.kL("schema");
				flag = !OK.ip(schema);
				if (!flag)
				{
					schema = djq.kL("_persist_sessionschema");
				}
			}
			// SchemaName and CatalogName are only set when resolved; ProcedureName is copied from
			// the request as it is.
			djq.qr("objecttype", "procedure");
			flag = OK.ip(schema);
			if (!flag)
			{
				djq.qr("SchemaName", schema);
			}
			flag = OK.ip(catalog);
			if (!flag)
			{
				djq.qr("CatalogName", catalog);
			}
			djq.qr("ProcedureName", request.sk("ProcedureName"));
			((rld)request).LY(new hXf(), djq, this);
		}
	}
	#endregion

	#region GetSchemasProcessor classes
	/// <summary>
	/// Lists schemas for the resolved catalog and re-emits each result row as a copy.
	/// </summary>
	internal class hmJ : hAC, pp, ggr
	{
		public string pY()
		{
			string result = null;
			return result;
		}
		public void nC(rlK request)
		{
			R(request);
			try
			{
				this.LoadSchemas();
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		/// <summary>
		/// Each row is cloned before it is emitted, so the output does not share the incoming value
		/// array.
		/// </summary>
		public void pv(heX row)
		{
			heX output = (djr.gI());
			output.kq(true);
			output.kr(row.gE());
			output.kM((hrp)row.gw().Clone());
			djr.gY();
		}
		private void LoadSchemas()
		{
			djq.qr("objecttype", "schema");
			string inCatalog = djr.sk("CatalogName");
			bool flag = !OK.ip(inCatalog);
			if (!flag)
			{
				inCatalog = djq.kL("database");
				flag = !OK.ip(inCatalog);
				if (!flag)
				{
					inCatalog = djq.kL("_persist_sessiondatabase");
				}
			}
			flag = OK.ip(inCatalog);
			if (!flag)
			{
				djq.qr("CatalogName", inCatalog);
			}
			((rld)djr).LY(new hXf(), djq, this);
		}
	}
	#endregion

	#region GetTablesProcessor classes
	/// <summary>
	/// Lists tables and views for GET-type requests; any other HTTP method runs generated
	/// modification SQL instead.
	/// </summary>
	internal class hmI : hAC, pp, ggr
	{
	/// <summary>
	/// Set for modification requests; pv then drops the result rows.
	/// </summary>
	private bool isModification = false;

		public string pY()
		{
			string result = null;
			return result;
		}
		public void nC(rlK request)
		{
			R(request);
			try
			{
				this.Dispatch();
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		private void Dispatch()
		{
			string method = djr.sk("@x-http-method");
			// Any method that does not match "get" under OK.Ao is treated as a modification.
			bool flag = !OK.Ao(method, "get");
			if (flag)
			{
				isModification = true;
				ExecuteModification(djr, method);
			}
			else
			{
				LoadTablesAndViews(djr);
			}
		}
		private void LoadTablesAndViews(rlK request)
		{
			string catalog = request.sk("CatalogName");
			bool flag = !OK.ip(catalog);
			if (!flag)
			{
				catalog = djq.kL("database");
				flag = !OK.ip(catalog);
				if (!flag)
				{
					catalog = djq.kL("_persist_sessiondatabase");
				}
			}
			string schema = request.sk("SchemaName");
			flag = !OK.ip(schema);
			if (!flag)
			{
				schema = djq.kL("schema");
				flag = !OK.ip(schema);
				if (!flag)
				{
					schema = djq.kL("_persist_sessionschema");
				}
			}
			// With no TableType values, both tables and views are listed. Otherwise each entry
			// runs its own listing, values other than TABLE and VIEW are ignored, and repeated
			// entries run again.
			int tableTypeCount = djq.kX("TableType");
			flag = (tableTypeCount != 0);
			if (!flag)
			{
				LoadTables(catalog, schema, request);
				LoadViews(catalog, schema, request);
			}
			else
			{
				for (int i = 0; i < tableTypeCount; i++)
				{
					string type = djq.qq("TableType", i);
					flag = !OK.Ao(type, "TABLE");
					if (!flag)
					{
						LoadTables(catalog, schema, request);
					}
					else
					{
						flag = !OK.Ao(type, "VIEW");
						if (!flag)
						{
							LoadViews(catalog, schema, request);
						}
					}
				}
			}
		}
		private void LoadTables(string catalog, string schema, rlK request)
		{
			djq.qr("objecttype", "table");
			bool flag = OK.ip(schema);
			if (!flag)
			{
				djq.qr("SchemaName", schema);
			}
			flag = OK.ip(catalog);
			if (!flag)
			{
				djq.qr("CatalogName", catalog);
			}
			// TableName comes from djq here, whereas hmT takes it from the request.
			djq.qr("TableName", djq.kL("TableName"));
			((rld)request).LY(new hXf(), djq, this);
		}
		private void LoadViews(string catalog, string schema, rlK request)
		{
			djq.qr("objecttype", "view");
			bool flag = OK.ip(schema);
			if (!flag)
			{
				djq.qr("SchemaName", schema);
			}
			flag = OK.ip(catalog);
			if (!flag)
			{
				djq.qr("CatalogName", catalog);
			}
			djq.qr("TableName", djq.kL("TableName"));
			((rld)request).LY(new hXf(), djq, this);
		}
		private void ExecuteModification(rlK request, string method)
		{
			gAT sqlCompQuery = (gAT)request.sw("query");
			string text = BuildModificationSql(method, sqlCompQuery);
			djq.qr("sqltext", OK.iM(text, false));
			((rld)request).LY(new hXb(), djq, this);
		}
		public void pv(heX row)
		{
			bool flag = isModification;
			if (!flag)
			{
				heX output = (djr.gI());
				output.kq(true);
				output.kr(row.gE());
				output.kM((hrp)row.gw().Clone());
				djr.gY();
			}
		}
		/// <summary>
		/// Picks the statement by method: POST uses IF(), DELETE uses Ib() and MERGE uses jY(). Any
		/// other method leaves where null when it reaches KE.
		/// </summary>
		private string BuildModificationSql(string httpmethod, gAT query)
		{
			gYb where = null;
			bool flag = OK.Ao(httpmethod, "POST");
			string sql;
			if (flag)
			{
				where = query.IF();
			}
			else
			{
				flag = OK.Ao(httpmethod, "DELETE");
				if (flag)
				{
					where = query.Ib();
				}
				else
				{
					flag = OK.Ao(httpmethod, "MERGE");
					if (flag)
					{
						where = query.jY();
					}
				}
			}
			sql = null;
			try
			{
				hbS spc = (new hbS());
				gYX pqs = gYX.O(spc);
				pqs.KO(hbO.R);
				sql = pqs.KE(where);
				gCg<string> info = spc.u();
				// Messages collected by hbS during generation are logged as warnings whenever a
				// tracer is available.
				for (int i = 0; i < info.Ms(); i++)
				{
					IJ tracer = djz.Lg();
					flag = tracer != null;
					if (flag)
					{
						tracer.r(2, Th.F.l("Warning"), info.qk(i), new object[0]);
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
			return sql;
		}
	}
	#endregion

	#region GetViewsProcessor classes
	/// <summary>
	/// Lists views using the same catalog and schema fallbacks as hmN, but takes TableName from the
	/// request.
	/// </summary>
	internal class hmT : hAC, pp, ggr
	{
		public string pY()
		{
			string result = null;
			return result;
		}
		public void nC(rlK request)
		{
			R(request);
			try
			{
				this.LoadViews();
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		public void pv(heX row)
		{
			heX output = (djr.gI());
			output.kq(true);
			output.kr(row.gE());
			output.kM((hrp)row.gw().Clone());
			djr.gY();
		}
		private void LoadViews()
		{
			string catalog = djr.sk("CatalogName");
			bool flag = !OK.ip(catalog);
			if (!flag)
			{
				catalog = djq.kL("database");
				flag = !OK.ip(catalog);
				if (!flag)
				{
					catalog = djq.kL("_persist_sessiondatabase");
				}
			}
			string schema = djr.sk("SchemaName");
			flag = !OK.ip(schema);
			if (!flag)
			{
				schema = djq.kL("schema");
				flag = !OK.ip(schema);
				if (!flag)
				{
					schema = djq.kL("_persist_sessionschema");
				}
			}
			djq.qr("objecttype", "view");
			flag = OK.ip(schema);
			if (!flag)
			{
				djq.qr("SchemaName", schema);
			}
			flag = OK.ip(catalog);
			if (!flag)
			{
				djq.qr("CatalogName", catalog);
			}
			djq.qr("TableName", djr.sk("TableName"));
			((rld)djr).LY(new hXf(), djq, this);
		}
	}
	#endregion

	#region SetConnectionPropertiesProcessor classes
	/// <summary>
	/// Resolves connection properties by running the execution path chosen by the authentication
	/// scheme, then emits the collected properties as one row.
	/// </summary>
	internal class hmO : hAC, pp, ggr
	{
		/// <summary>
		/// Filled by pv as executions deliver rows; WriteProperties emits it, and the AzureMSI path
		/// reads its token from it.
		/// </summary>
		private heX properties;
		public string pY()
		{
			string result = null;
			return result;
		}
		public void nC(rlK request)
		{
			R(request);
			properties = (djr.gt());
			properties.kq(true);
			string url = djq.kL("url");
			string account = djq.kL("account");
			bool flag = OK.ip(url) || !OK.ip(account);
			if (!flag)
			{
				int begin = url.IndexOf("://");
				int end = url.IndexOf(".");
				flag = begin <= 0 || !(end > begin);
				if (!flag)
				{
					account = hhC.Lb(url, begin + 3, end);
					flag = OK.ip(account);
					if (!flag)
					{
						djq.qr("account", account);
					}
				}
			}
			string AuthScheme = djq.kL("");
			flag = !OK.Ao(AuthScheme, "PASSWORD");
			if (!flag)
			{
				djr.LY(new hUI(), djq, this);
				this.WriteProperties();
			}
			else
			{
				flag = !OK.Ao(AuthScheme, "OKTA") && !OK.Ao(AuthScheme, "OKTAMFA");
				if (!flag)
				{
					djr.LY(new hUw(), djq, this);
					this.WriteProperties();
				}
				else
				{
					flag = !OK.Ao(AuthScheme, "PRIVATEKEY");
					if (!flag)
					{
						// The built token is passed to hUI under "jwt_token".
						string jwtToken = BuildJwtToken(account, djq.kL("user"));
						djq.qr("jwt_token", jwtToken);
						djr.LY(new hUI(), djq, this);
						this.WriteProperties();
					}
					else
					{
						flag = !OK.Ao(AuthScheme, "AZUREAD") && !OK.Ao(AuthScheme, "PingFederate");
						if (!flag)
						{
							string proofkey = djq.kL("proofkey");
							string externalToken = djq.kL("externaltoken");
							// AZUREAD and PingFederate go through hUI only when neither OK.ip
							// check holds; otherwise they go through hXA.
							flag = OK.ip(proofkey) || OK.ip(externalToken);
							if (!flag)
							{
								djr.LY(new hUI(), djq, this);
							}
							else
							{
								djr.LY(new hXA(), djq, this);
							}
							this.WriteProperties();
						}
						else
						{
							flag = !OK.Ao(AuthScheme, "OAuth") && !OK.Ao(AuthScheme, "PKCE");

							if (!flag)
							{
								// OAuth and PKCE need "oauthaccesstoken" from djz; when OK.ip
								// holds for it, nothing executes and no properties are written.
								string token = djz.Ln("oauthaccesstoken");
								flag = OK.ip(token);
								if (!flag)
								{
									djq.qr("oauth_token", token);
									djr.LY(new hUI(), djq, this);
									this.WriteProperties();
								}
							}
							else
							{
								flag = !OK.Ao(AuthScheme, "ExternalBrowser");
								if (!flag)
								{
									djr.LY(new hXA(), djq, this);
									this.WriteProperties();
								}
								else
								{
									flag = !OK.Ao(AuthScheme, "AzureMSI");
									if (!flag)
									{
										// Without a stored token, AzureMSI requires AzureResource,
										// runs hfN with resource and clientid, then reads the
										// token back from properties.
										string token = djz.Ln("oauthaccesstoken");
										flag = !OK.ip(token);
										if (!flag)
										{
											string resource = djz.Ln("AzureResource");
											flag = !OK.ip(resource);
											if (!flag)
											{
												throw new IT("CoreException", "The URI of an intermediate Azure App for token generation is necessary when enabling " +
                                                    "the Azure Managed Service Identity.");
											}
											djq.qr("resource", resource);
											djq.qr("clientid", djz.Ln("client_id"));
											djr.LY(new hfN(), djq, this);
											token = properties.kL("oauthaccesstoken");
										}
										djq.qr("oauth_token", token);
										djr.LY(new hUI(), djq, this);
										this.WriteProperties();
									}
									else
									{
										throw new IT("CoreException", "Auth Scheme Not Implemented: " + AuthScheme);
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Rows from any execution started in nC are merged into properties through ka.
		/// </summary>
		public void pv(heX row)
		{
			properties.ka(row);
		}
		private void WriteProperties()
		{
			heX output = (djr.gI());
			output.kq(true);
			output.kM(properties.gw());
			output.kr(properties.gE());
			djr.gY();
		}
		/// <summary>
		/// Requires User and PrivateKey; both missing-parameter errors, like every other failure
		/// here, reach the caller as a CoreException.
		/// </summary>
		private string BuildJwtToken(string account, string user)
		{
			try
			{
				bool flag = !OK.ip(user);
				if (!flag)
				{
					throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.", "User"));
				}
				string privateKeyType = djq.kL("privatekeytype");
				string privateKey = djq.kL("privatekey");
				string privateKeyPassword = djq.kL("privatekeypassword");
				string privateKeySubject = djq.kL("privatekeysubject");

				flag = !OK.ip(privateKey);
				if (!flag)
				{
					throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.", "PrivateKey"));
				}
				hfU token = new hfU();
				token.Cv(privateKeyType);
				token.Ck(privateKey);
				token.CC(privateKeyPassword);

				JKK key = new JKK();
				key.S(((OK.MC(privateKeyType))), privateKey, (privateKeyPassword), privateKeySubject);
				// The public key from JKK goes through StripPublicKeyHeaders, then OK.px, then
				// mp.uu with "SHA256" to give the fingerprint.
				string publicKeyFp = OK.pW(mp.uu("SHA256", OK.px(StripPublicKeyHeaders(key.H()))));
				// Account and user are upper-cased. For example, account "myacct" and user "user1"
				// give "MYACCT.USER1", and the subject appends ".SHA256:" and the fingerprint.
				string qualifiedUsername = OK.pW("{0}.{1}", account.ToUpper(), user.ToUpper());
				string subject = OK.pW("{0}.{1}.SHA256:{2}", account.ToUpper(), user.ToUpper(), publicKeyFp);
                token.CY("RS256");
				token.Ca(subject);
				token.Cq(qualifiedUsername);

				token.CF(privateKeySubject);
				return hfl.i(token);
			}
			catch (Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		/// <summary>
		/// Passes the public key text to OK.KQ once for the BEGIN marker and once for the END
		/// marker before it is fingerprinted.
		/// </summary>
		private string StripPublicKeyHeaders(string key)
		{
			key = OK.KQ(key, "-----BEGIN PUBLIC KEY-----", "");
			key = OK.KQ(key, "-----END PUBLIC KEY-----", "");
			string keyval = key;
			return keyval;
		}
	}


	#endregion

	#region ChunkNode classes
	/// <summary>
	/// Chunk node read by QueuePages, which sends U as "chunkurl", g as "chunkindex", q as
	/// "rowcount" and i as "chunksize".
	/// </summary>
	internal class hmK
	{
		public string U;
		public int g;
		public int q, M, i;
	}
	#endregion

	#region ODBCDialect classes
	/// <summary>
	/// Dialect that treats every function as supported except a CAST whose second argument's type
	/// matches "timestamp".
	/// </summary>
	internal class hmV : gww
	{
		/// <summary>
		/// Supported functions map through ghX.D and unsupported ones through ghX.O, both keyed by
		/// the function name.
		/// </summary>
		public override mr nt(gbh function)
		{
			bool supported = IsSupported(function);
			string name = function.c();
			mr result;
			bool flag = !supported;
			if (!flag)
			{
				result = ghX.D(name);
			}
			else
			{
				result = ghX.O(name);
			}
			return result;
		}
		/// <summary>
		/// Only CAST gets a pg instance; every other name returns null.
		/// </summary>
		public override mr hC(string name, int argumentCount, string type)
		{
			bool flag = OK.ip(name) || !OK.Ao(name, "CAST");
			mr result;
			if (!flag)
			{
				result = new pg();
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Left empty, so no function is registered here.
		/// </summary>
		public override void nY(mr function)
		{
		}
		public override bool Ug(gAX from, gbh to)
		{
			bool supported = IsSupported(to);
			return supported;
		}
		private bool IsSupported(gbh function)
		{
			string name = function.c();
			bool flag = OK.Ao(name, "CAST");
			if (flag)
			{
				flag = function.II().m() < 2;
				if (!flag)
				{
					gfN instance = function.II().D(1);
					// The type text comes from IU().S(null) on the second argument; a CAST with
					// fewer than two arguments counts as supported.
					flag = !OK.Ao(instance.IU().S(null), "timestamp");
					if (!flag)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
	#endregion
}
