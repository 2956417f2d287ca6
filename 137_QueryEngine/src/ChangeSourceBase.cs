/*
 * Reads the row changes of one PostgreSQL table from a logical replication slot that uses either
 * the test_decoding or the wal2json output plugin, and returns them as a DataReader.
 * ChangeSourceBase looks up the slot's plugin once and keeps it in Plugin. It caches a begin and
 * end transaction id for each table, and Invalidate clears that entry and may consume old slot
 * changes for good. GetChanges resolves the selected columns, finds the last lsn of the starting
 * transaction and runs a peek query from that point. Each subclass builds that peek query.
 * PgSourceWithTimestamps also asks for commit timestamps and wraps the stream in ChangeSetReader,
 * which attaches a commit time to each row and appends bookkeeping columns.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// Holds the slot name, the resolved plugin and the per-table change-info cache. Every server
	/// read peeks the slot without consuming it, except the cleanup in ConsumeOldChanges.
	/// </summary>
	abstract class ChangeSourceBase : IChangeSource
	{
		protected internal PostgreSqlSchemaProvider2 Client;

		/// <summary>
		/// Must be non-empty; GetChangeInfo throws before any query otherwise.
		/// </summary>
		protected internal String SlotName;

		private IResultSource resultSource;

		/// <summary>
		/// Null until the first GetChangeInfo reads it from pg_replication_slots. After that it is
		/// never reread, so a slot recreated with another plugin goes unnoticed by this instance.
		/// </summary>
		protected internal String Plugin;

		/// <summary>
		/// Receives the slot name, the table, the plugin name and the start lsn. A null or empty
		/// lsn means the query has no lsn bound and returns every pending change for the table.
		/// </summary>
		protected internal abstract String BuildChangesQuery(String p0, TableInfo p1, String p2, String p3);

		/// <summary>
		/// Keyed by BuildCacheKey. An entry stays until Invalidate removes it, so begin and end
		/// xids are fixed between invalidations.
		/// </summary>
		private ConnectionContext3 changeInfoCache = new ConnectionContext3();

		public ChangeSourceBase(PostgreSqlSchemaProvider2 a, String b, IResultSource d)
		{
			this.Client = a;
			this.SlotName = b;
			this.resultSource = d;
		}

		/// <summary>
		/// Only doubles single quotes, so the value can sit inside a '...' SQL literal. For example
		/// O'Brien becomes O''Brien. Null passes through as null.
		/// </summary>
		protected internal static String QuoteLiteral(String value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Validates the slot and plugin on every call, then computes and caches the table's xid
		/// range. The catalog argument only feeds the cache key. The xid range is read from the
		/// whole slot, not filtered by table.
		/// </summary>
		public ChangeInfo GetChangeInfo(String a, String b, String d)
		{
			DataReader e = null;
			IResultCursor f = null;
			bool g = StringUtil.IsNullOrEmpty(this.SlotName);
			if (g)
			{
				throw new CdcException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
			}

			// The plugin query runs only while Plugin is null, so later calls skip this round
			// trip.
			g = this.Plugin == null;
			if (g)
			{
				try
				{
					String h = "select plugin from pg_replication_slots where slot_name = '" + QuoteLiteral(this.SlotName) + "'";
					f = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(h), 1));
					e = this.Client.ExecuteReader(f, null, 8);
					// An unknown slot yields no row and leaves Plugin null; the empty check below
					// then throws.
					g = e.HasRows();
					if (g)
					{
						this.Plugin = (String) e.GetValue(0);
					}
				}
				catch (Exception i)
				{
					throw new CdcException("[PGSQL CDC]", "Failed to get the plugin, error: " + StringUtil.GetMessage(i), i);
				}
				finally
				{
					// Close and Reset errors are swallowed so that they cannot replace the
					// exception already being thrown from the try block.
					g = e != null;
					if (g)
					{
						try
						{
							e.Close();
						}
						catch (Exception)
						{
						}
					}

					g = f != null;
					if (g)
					{
						try
						{
							f.Reset();
						}
						catch (Exception)
						{
						}
					}
				}
			}

			g = StringUtil.IsNullOrEmpty(this.Plugin);
			if (g)
			{
				throw new CdcException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
			}

			// Only these two plugins are accepted, matched case-insensitively. Every later branch
			// on Plugin assumes one of them.
			g = StringUtil.EqualsIgnoreCase(this.Plugin, "test_decoding") || StringUtil.EqualsIgnoreCase(this.Plugin, "wal2json");
			if (!g)
			{
				throw new CdcException("[PGSQL CDC]", "Unsupported decoding plugin: " + this.Plugin);
			}

			String k = this.BuildCacheKey(a, b, d);
			g = this.changeInfoCache.ContainsKey((Object) k);
			if (!g)
			{
				ChangeInfo m = new ChangeInfo();
				m.Schema = b;
				m.Table = d;
				try
				{
					// Without ordering, the first peeked row is taken as the begin xid. Peeking
					// leaves the changes in the slot.
					String n = "select xid from pg_logical_slot_peek_changes('" + QuoteLiteral(this.SlotName) + "', NULL, NULL) limit 1";
					f = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(n), 1));
					e = this.Client.ExecuteReader(f, null, 8);
					g = e.HasRows();
					if (g)
					{
						m.BeginXid = (String) e.GetValue(0);
					}
				}
				catch (Exception i)
				{
					throw new CdcException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.GetMessage(i), i);
				}
				finally
				{
					g = e != null;
					if (g)
					{
						try
						{
							e.Close();
						}
						catch (Exception)
						{
						}
					}

					g = f != null;
					if (g)
					{
						try
						{
							f.Reset();
						}
						catch (Exception)
						{
						}
					}
				}

				try
				{
					// An empty slot gives no begin xid. Both ends are then set to "-1", which
					// CheckVersion reports as VersionEmpty and ConsumeOldChanges ignores.
					g = StringUtil.IsNullOrEmpty(m.BeginXid);
					if (!g)
					{
						// Ordering by lsn descending picks the xid of the newest pending change as
						// the end xid.
						String o = "select xid from pg_logical_slot_peek_changes('" + QuoteLiteral(this.SlotName) + "', NULL, NULL) order by lsn desc limit 1";
						f = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(o), 1));
						e = this.Client.ExecuteReader(f, null, 8);
						g = e.HasRows();
						if (g)
						{
							m.EndXid = (String) e.GetValue(0);
						}
					}
					else
					{
						m.BeginXid = "-1";
						m.EndXid = m.BeginXid;
					}
				}
				catch (Exception i)
				{
					throw new CdcException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.GetMessage(i), i);
				}
				finally
				{
					g = e != null;
					if (g)
					{
						try
						{
							e.Close();
						}
						catch (Exception)
						{
						}
					}

					g = f != null;
					if (g)
					{
						try
						{
							f.Reset();
						}
						catch (Exception)
						{
						}
					}
				}

				this.Log("Query CDC information completed. Begin xid: " + m.BeginXid + ", End xid: " + m.EndXid, DatabaseMetaDataBase.LogLevelInfo);
				this.changeInfoCache.Put(k, m);
			}

			// Read back from the cache so that a cached entry and a fresh one return the same
			// object.
			ChangeInfo p = (ChangeInfo) this.changeInfoCache.Get(k);
			return p;
		}

		/// <summary>
		/// Acknowledgement needs no action, because reads only peek and nothing is consumed here.
		/// </summary>
		public void OnAcknowledged(Object a, Object b)
		{
		}

		/// <summary>
		/// Returns "-1" when the slot had no pending changes at the time the info was cached.
		/// </summary>
		public String GetMinVersion(String a, String b, String d)
		{
			String e = this.GetChangeInfo(a, b, d).BeginXid;
			return e;
		}

		public String GetCurrentVersion(String a, String b, String d)
		{
			String e = this.GetChangeInfo(a, b, d).EndXid;
			return e;
		}

		/// <summary>
		/// Versions are transaction ids, so the version column is the xid column of the peek
		/// results.
		/// </summary>
		public String GetVersionColumn(String a, String b, String d)
		{
			String e = "xid";
			return e;
		}

		/// <summary>
		/// Returns a ChangeStreamReader in every path shown. PgSourceWithTimestamps depends on this
		/// when it casts the result.
		/// </summary>
		public virtual DataReader GetChanges(IResultCursor a, ExecutionContext b)
		{
			// The source table comes from the FROM clause of the cursor's select statement.
			TableInfo d = a.GetTable().GetStatement().GetSelect().GetFromTable();
			IColumnInfo[] e = this.Client.GetColumns(d.GetCatalog(), d.GetSchema(), d.GetName(), null);
			bool h = e != null && e.Length != 0;
			if (!h)
			{
				throw new CdcException("[PGSQL CDC]", "All columns can not be found in source." + d.GetFullName());
			}

			// Rebuilds the table identity from the first column's metadata. The cache key and the
			// queries then use the names the server reported rather than the names as written in
			// the query.
			d = new TableInfo(e[0].GetCatalog(), e[0].GetSchema(), e[0].GetTableName());
			ChangeInfo f = this.GetChangeInfo(d.GetCatalog(), d.GetSchema(), d.GetName());
			IColumnInfo[] objectArray = null;
			// A single wildcard selects all columns. Otherwise each expression is matched to a
			// column by name, ignoring case, and a name with no match leaves a null slot in
			// objectArray.
			NodeList<Expression> g = a.GetTable().GetStatement().GetSelect().GetSelectColumns();
			h = g != null && g.Count() > 0;
			if (h)
			{
				h = g.Count() == 1 && (g.Get(0) is ProjectionClause);
				if (h)
				{
					objectArray = e;
				}
				else
				{
					objectArray = new IColumnInfo[g.Count()];
					for (int k = 0; k < objectArray.Length; k++)
					{
						Expression m = g.Get(k);
						h = m is ProjectionClause;
						if (h)
						{
							throw new CdcException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + d.GetFullName());
						}

						String n = m.GetName();
						IColumnInfo[] objectArray2 = e;
						int l = 0;
						while (l < objectArray2.Length)
						{
							IColumnInfo o = objectArray2[l];
							h = StringUtil.EqualsIgnoreCase(o.GetColumnName(), n);
							if (h)
							{
								objectArray[k] = o;
								break;
							}
							l++;
						}
					}
				}
			}

			String p = null;
			// The start xid is the first value of the execution context when that value is a
			// non-empty string. Otherwise it falls back to the cached begin xid.
			h = b != null && b.Count() != 0 && b.Get(0) != null && !StringUtil.IsNullOrEmpty((String) b.Get(0).GetValue());
			if (!h)
			{
				p = f.BeginXid;
			}
			else
			{
				p = (String) b.Get(0).GetValue();
			}

			// Without a begin xid or a full statement chain, an empty reader with no cursor, row
			// source or decoder is returned.
			h = f.BeginXid != null && a != null && a.GetTable() != null && a.GetTable().GetStatement() != null && a.GetTable().GetStatement().GetSelect() != null;
			if (!h)
			{
				return new ChangeStreamReader(objectArray, e, null, null, null);
			}

			String q = null;
			DataReader r = null;
			IResultCursor s = null;
			try
			{
				// A start xid that does not parse becomes 0. "-1" and unknown xids match no row,
				// so q stays null and the change query then has no lsn bound.
				String t = "select lsn from pg_logical_slot_peek_changes('" + QuoteLiteral(this.SlotName) + "', NULL, NULL) where xid=" + StringUtil.ParseLong(p, 0) + " order by lsn desc limit 1";
				s = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(t), 1));
				r = this.Client.ExecuteReader(s, null, 8);
				h = r.HasRows();
				if (h)
				{
					// q is the lsn of the last change of the start transaction. The strict lsn >
					// filter in BuildChangesQuery therefore skips that transaction and resumes
					// after it.
					q = (String) r.GetValue(0);
				}
			}
			catch (Exception i)
			{
				throw new CdcException("[PGSQL CDC]", "Failed to get the log lsn, error: " + StringUtil.GetMessage(i), i);
			}
			finally
			{
				h = r != null;
				if (h)
				{
					try
					{
						r.Close();
					}
					catch (Exception)
					{
					}
				}

				h = s != null;
				if (h)
				{
					try
					{
						s.Reset();
					}
					catch (Exception)
					{
					}
				}
			}

			String x = null;
			ChangeDecoder y = null;
			// The decoder must match the plugin. TestDecodingDecoder is given the length of the
			// "table <name>: " prefix that it strips from each data row.
			h = StringUtil.EqualsIgnoreCase(this.Plugin, "test_decoding");
			if (h)
			{
				x = this.BuildChangesQuery(this.SlotName, d, this.Plugin, q);
				String z = "table " + this.GetQualifiedTable(d) + ": ";
				y = new TestDecodingDecoder(z.Length);
			}
			else
			{
				h = StringUtil.EqualsIgnoreCase(this.Plugin, "wal2json");
				if (h)
				{
					x = this.BuildChangesQuery(this.SlotName, d, this.Plugin, q);
					y = new Wal2JsonDecoder();
				}
			}

			DataReader result;
			try
			{
				// On success the cursor and reader are handed to ChangeStreamReader and stay open
				// until it is closed. Only the failure path below closes them here.
				s = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(x), 1));
				r = this.Client.ExecuteReader(s, null, 0);
				result = new ChangeStreamReader(objectArray, e, s, r, y);
			}
			catch (Exception v)
			{
				h = r != null;
				if (h)
				{
					try
					{
						r.Close();
					}
					catch (Exception)
					{
					}
				}

				h = s != null;
				if (h)
				{
					try
					{
						s.Reset();
					}
					catch (Exception)
					{
					}
				}

				throw new CdcException("[PGSQL CDC]", "Failed to execute CDC replication, error: " + StringUtil.GetMessage(v), v);
			}

			return result;
		}

		/// <summary>
		/// Consumes old changes first, using the version passed in, then drops the cache entry so
		/// that the next GetChangeInfo peeks the slot again.
		/// </summary>
		public void Invalidate(String a, String b, String d, Object e)
		{
			this.ConsumeOldChanges(e);
			String f = this.BuildCacheKey(a, b, d);
			bool g = this.changeInfoCache.ContainsKey((Object) f);
			if (g)
			{
				this.changeInfoCache.Remove(f);
			}
		}

		public bool SupportsTruncate()
		{
			bool a = true;
			return a;
		}

		public bool SupportsBulkCopy()
		{
			bool a = true;
			return a;
		}

		public bool RequiresKeyColumns()
		{
			bool a = false;
			return a;
		}

		/// <summary>
		/// Returns VersionInvalid for a null stored version and VersionEmpty when the slot had no
		/// pending changes. It also returns VersionInvalid when the oldest pending xid is more than
		/// one above the stored version. For example, stored "100" with minimum "102" gives 2 &gt;
		/// 1 and so invalid, while minimum "101" is valid. A stored "-1" skips the gap check.
		/// </summary>
		public int CheckVersion(String a, String b, String d, Object e)
		{
			bool f = e == null;
			if (f)
			{
				int g = DatabaseMetaDataBase.VersionInvalid;
				return g;
			}

			String h = this.GetMinVersion(a, b, d);
			f = h.Equals("-1");
			if (f)
			{
				int g = DatabaseMetaDataBase.VersionEmpty;
				return g;
			}

			f = !e.Equals((Object) "-1") && StringUtil.ParseLong(h, 0) - StringUtil.ParseLong((String) e, 0) > 1;
			if (f)
			{
				int g = DatabaseMetaDataBase.VersionInvalid;
				return g;
			}

			return DatabaseMetaDataBase.VersionValid;
		}

		/// <summary>
		/// No state is reset: the plugin and the cached change info survive this call.
		/// </summary>
		public void Reset()
		{
		}

		/// <summary>
		/// Drops the catalog so that FormatTableName yields only the schema and table. The
		/// test_decoding prefix filter is built from this name.
		/// </summary>
		protected internal String GetQualifiedTable(TableInfo a)
		{
			String b = null;
			TableInfo d = new TableInfo(b, a.GetSchema(), a.GetName());
			String e = this.Client.FormatTableName(d);
			return e;
		}

		/// <summary>
		/// Joins the non-empty parts in lower case with dots, so lookups ignore case. For example
		/// ("Db","Public","Orders") gives "db.public.orders", and (null,"","T") gives "t".
		/// </summary>
		private String BuildCacheKey(String a, String b, String d)
		{
			SqlBuilder e = new SqlBuilder();
			bool f = StringUtil.IsNullOrEmpty(a);
			if (!f)
			{
				e.Append(a.ToLower()).Append(".");
			}

			f = StringUtil.IsNullOrEmpty(b);
			if (!f)
			{
				e.Append(b.ToLower()).Append(".");
			}

			e.Append(d.ToLower());
			String g = e.ToString();
			return g;
		}

		/// <summary>
		/// Permanently removes changes committed more than five days ago, up to the newest such
		/// lsn before the version's transaction. Nothing is removed for a null, empty or "-1" version.
		/// </summary>
		private void ConsumeOldChanges(Object a)
		{
			// A null version, or one that is empty or "-1", returns before any query runs.
			bool b = a == null;
			if (b)
			{
				return;
			}

			String d = (String) a;
			b = d.Equals("") || d.Equals("-1");
			if (b)
			{
				return;
			}

			String e = null;
			IResultCursor f = null;
			DataReader g = null;
			// Limits the search to lsns strictly below the newest lsn of the version's
			// transaction, so that transaction and everything after it are kept.
			String c = " AND lsn < (SELECT max(lsn) FROM pg_logical_slot_peek_changes('" + QuoteLiteral(this.SlotName) + "', NULL, NULL) WHERE xid=" + StringUtil.ParseLong(d, 0) + ")";
			try
			{
				String h = null;
				b = StringUtil.EqualsIgnoreCase(this.Plugin, "test_decoding");
				if (b)
				{
					// With include-timestamp, test_decoding COMMIT rows carry "at <timestamp>".
					// The regex pulls that text out, and it is compared as varchar with the
					// current time minus five days.
					h = "SET quote_all_identifiers TO ON;SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) ([0-9]|0[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + QuoteLiteral(this.SlotName) + "', NULL, NULL, 'include-timestamp', 'true') WHERE data LIKE 'COMMIT%') AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + c + " ORDER BY lsn desc limit 1;";
				}
				else
				{
					b = StringUtil.EqualsIgnoreCase(this.Plugin, "wal2json");
					if (b)
					{
						// wal2json rows carry a "timestamp" JSON field. The same regex approach
						// extracts it from every row, not only commit rows.
						h = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, '\"timestamp\":\"(\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) ([0-9]|0[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + QuoteLiteral(this.SlotName) + "', NULL, NULL, 'include-timestamp', 'true')) AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + c + " ORDER BY lsn desc limit 1;";
					}
				}

				f = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(h), 1));
				g = this.Client.ExecuteReader(f, null, 8);
				b = g.HasRows();
				if (b)
				{
					e = (String) g.GetValue(0);
				}
			}
			catch (Exception i)
			{
				throw new CdcException("[PGSQL CDC]", "Failed to query changes older than 5 days, error: " + StringUtil.GetMessage(i), i);
			}
			finally
			{
				b = g != null;
				if (b)
				{
					try
					{
						g.Close();
					}
					catch (Exception)
					{
					}
				}

				b = f != null;
				if (b)
				{
					try
					{
						f.Reset();
					}
					catch (Exception)
					{
					}
				}
			}

			// When no commit is old enough, nothing is consumed.
			b = e == null;
			if (b)
			{
				return;
			}

			try
			{
				// pg_logical_slot_get_changes with an upto lsn advances the slot past every change
				// up to that lsn, so they can never be peeked again. Errors here are only logged
				// as warnings, unlike the lookup above, which throws.
				String j = "select lsn from pg_logical_slot_get_changes('" + QuoteLiteral(this.SlotName) + "', '" + QuoteLiteral(e) + "', NULL) order by lsn desc limit 1";
				f = this.Client.CreateCursor(new DbRequest(CommandParameter.Parse(j), 1));
				g = this.Client.ExecuteReader(f, null, 8);
				b = g.HasRows();
				if (b)
				{
					String k = (String) g.GetValue(0);
				}
			}
			catch (Exception i)
			{
				this.Log("Failed to consume slot changes, error: " + StringUtil.GetMessage(i), DatabaseMetaDataBase.LogLevelWarning);
			}
			finally
			{
				b = g != null;
				if (b)
				{
					try
					{
						g.Close();
					}
					catch (Exception)
					{
					}
				}

				b = f != null;
				if (b)
				{
					try
					{
						f.Reset();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Messages are dropped silently when there is no result source or logger.
		/// </summary>
		public void Log(String a, int b)
		{
			bool d = this.resultSource == null || this.resultSource.GetLogger() == null;
			if (!d)
			{
				this.resultSource.GetLogger().Write(b, "[PGSQL CDC]", a);
			}
		}
	}

	/// <summary>
	/// Builds plain peek queries without commit timestamps, and its reader is the
	/// ChangeStreamReader returned unwrapped.
	/// </summary>
	class PgTestDecodingSource : ChangeSourceBase
	{
		public PgTestDecodingSource(PostgreSqlSchemaProvider2 a, String b, IResultSource d) : base(a, b, d)
		{
		}

		/// <summary>
		/// test_decoding rows are filtered by their "table name: " prefix. wal2json is restricted
		/// server-side with add-tables. The lsn bound is strict, so rows at the start lsn are
		/// left out.
		/// </summary>
		protected internal override String BuildChangesQuery(String a, TableInfo b, String d, String e)
		{
			bool f = StringUtil.EqualsIgnoreCase(d, "test_decoding");
			if (f)
			{
				// Data rows from test_decoding start with this prefix. The LIKE filter keeps only
				// the target table's changes and drops BEGIN and COMMIT rows.
				String g = "table " + this.GetQualifiedTable(b) + ": ";
				f = StringUtil.IsNullOrEmpty(e);
				if (!f)
				{
					// The SET runs in the same command before the peek and turns on quoting of all
					// identifiers for the session, which affects how names appear in the output
					// rows.
					return StringUtil.Format("SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn > '{1}' and data like '{2}%'", new string[]{QuoteLiteral(a), QuoteLiteral(e), QuoteLiteral(g)});
				}

				return StringUtil.Format("SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'", new string[]{QuoteLiteral(a), QuoteLiteral(g)});
			}

			f = StringUtil.EqualsIgnoreCase(d, "wal2json");
			if (f)
			{
				f = StringUtil.IsNullOrEmpty(e);
				if (!f)
				{
					// wal2json filters server-side via add-tables, which is given the bare
					// schema.name text.
					return StringUtil.Format("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'", new string[]{QuoteLiteral(a), QuoteLiteral(b.GetSchema() + "." + b.GetName()), QuoteLiteral(e)});
				}

				return StringUtil.Format("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')", new string[]{QuoteLiteral(a), QuoteLiteral(b.GetSchema() + "." + b.GetName())});
			}

			throw new CdcException("[PGSQL CDC]", "Unsupported decoding plugin: " + d);
		}
	}

	/// <summary>
	/// Adds commit timestamps to each change and wraps the base stream in ChangeSetReader.
	/// includeVersion controls whether the operation and version columns are added.
	/// </summary>
	class PgSourceWithTimestamps : ChangeSourceBase
	{
		private bool includeVersion;

		public PgSourceWithTimestamps(PostgreSqlSchemaProvider2 b, String d, IResultSource e, bool f) : base(b, d, e)
		{
			this.includeVersion = f;
		}

		/// <summary>
		/// The cast relies on the base method returning a ChangeStreamReader.
		/// </summary>
		public override DataReader GetChanges(IResultCursor b, ExecutionContext d)
		{
			ChangeStreamReader e = (ChangeStreamReader) base.GetChanges(b, d);
			DataReader f = new ChangeSetReader(e, this.includeVersion);
			return f;
		}

		protected internal override String BuildChangesQuery(String b, TableInfo d, String e, String f)
		{
			bool h = StringUtil.EqualsIgnoreCase(e, "test_decoding");
			if (h)
			{
				String i = "table " + this.GetQualifiedTable(d) + ": ";
				h = StringUtil.IsNullOrEmpty(f);
				if (!h)
				{
					// COMMIT rows are kept next to the table's rows. ChangeSetReader needs them
					// because their text holds the commit time for the changes buffered before
					// them.
					return StringUtil.Format("SET quote_all_identifiers TO ON;select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where lsn > '{1}' and (data like '{2}%' or data like '{3}%')", new string[]{QuoteLiteral(b), QuoteLiteral(f), QuoteLiteral(i), "COMMIT "});
				}

				return StringUtil.Format("SET quote_all_identifiers TO ON;select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where data like '{1}%' or data like '{2}%'", new string[]{QuoteLiteral(b), QuoteLiteral(i), "COMMIT "});
			}

			h = StringUtil.EqualsIgnoreCase(e, "wal2json");
			if (h)
			{
				h = StringUtil.IsNullOrEmpty(f);
				if (!h)
				{
					return StringUtil.Format("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on') where lsn > '{2}'", new string[]{QuoteLiteral(b), QuoteLiteral(d.GetSchema() + "." + d.GetName()), QuoteLiteral(f)});
				}

				return StringUtil.Format("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on')", new string[]{QuoteLiteral(b), QuoteLiteral(d.GetSchema() + "." + d.GetName())});
			}

			throw new CdcException("[PGSQL CDC]", "Unsupported decoding plugin: " + e);
		}
	}

	/// <summary>
	/// Wraps a ChangeStreamReader and attaches a commit time to each change, carried in the
	/// record's TableName field. It exposes extra active, start and end columns, plus operation and
	/// version columns when includeVersion is set. GetColumns must run before GetValue, since the
	/// column indexes are -1 and columns is null until then.
	/// </summary>
	sealed class ChangeSetReader : DataReader
	{
		private ColumnDefinition3[] columns;

		private ChangeStreamReader reader;

		private bool includeVersion;

		private ChangeRecord current;

		private int[] columnMap;

		private String commitTime;

		internal int ActiveIndex;

		internal int StartIndex;

		internal int EndIndex;

		internal int OperationIndex;

		internal int VersionIndex;

		/// <summary>
		/// Holds test_decoding changes whose COMMIT row has not yet been read.
		/// </summary>
		private Queue<ChangeRecord> pending;

		public ChangeSetReader(ChangeStreamReader b, bool d)
		{
			this.pending = new Queue<ChangeRecord>();
			this.reader = b;
			this.ActiveIndex = -1;
			this.StartIndex = -1;
			this.EndIndex = -1;
			this.OperationIndex = -1;
			this.VersionIndex = -1;
			this.commitTime = null;
			this.includeVersion = d;
		}

		/// <summary>
		/// Delegates without touching pending or current. Row advancing happens in HasRows.
		/// </summary>
		public bool Read()
		{
			bool b = this.reader.Read();
			return b;
		}

		/// <summary>
		/// Advances to the next change and makes it current. Queued changes are drained first, each
		/// tagged with the latest commit time. A wal2json row is returned at once with the
		/// decoder's timestamp. For test_decoding, insert, update and delete rows (kinds 0, 1, 2)
		/// are queued until a kind 4 row arrives, which sets the commit time and releases the first
		/// queued change. Other kinds are skipped.
		/// </summary>
		public bool HasRows()
		{
			bool d = this.pending != null && this.pending.Count != 0;
			if (d)
			{
				this.current = this.pending.Dequeue();
				this.current.TableName = this.commitTime;
				return true;
			}

			while (true)
			{
				d = this.reader.HasRows();
				if (!d)
				{
					break;
				}

				d = (this.reader.decoder is Wal2JsonDecoder);
				if (d)
				{
					this.current = this.reader.CurrentRecord;
					this.commitTime = ((Wal2JsonDecoder) this.reader.decoder).Timestamp;
					this.current.TableName = this.commitTime;
					return true;
				}

				d = (this.reader.decoder is TestDecodingDecoder);
				if (d)
				{
					d = (this.reader.CurrentRecord.Kind == 4);
					if (d)
					{
						this.commitTime = this.GetCommitTime();
						d = this.pending != null && this.pending.Count != 0;
						if (d)
						{
							this.current = this.pending.Dequeue();
							this.current.TableName = this.commitTime;
							return true;
						}
					}
					else
					{
						d = (this.reader.CurrentRecord.Kind == 0 || this.reader.CurrentRecord.Kind == 1 || this.reader.CurrentRecord.Kind == 2);
						if (d)
						{
							this.pending.Enqueue(this.reader.CurrentRecord);
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Reads the raw upstream row. It parses the data column only when the row's xid matches
		/// the current record's xid, and returns null otherwise. As a side effect it stores that
		/// xid in the reader's label.
		/// </summary>
		public String GetCommitTime()
		{
			bool b = this.reader.decoder is TestDecodingDecoder;
			if (b)
			{
				this.reader.label = (String) this.reader.upstream.GetValue(this.reader.xidSourceIndex);
				b = StringUtil.EqualsIgnoreCase(this.reader.label, (String) this.reader.CurrentRecord.Values[this.reader.xidOutputIndex]);
				if (b)
				{
					String d = (String) this.reader.upstream.GetValue(this.reader.dataSourceIndex);
					String e = this.ParseCommitTime(d);
					return e;
				}
			}

			return null;
		}

		/// <summary>
		/// Scans past the "COMMIT " prefix and returns the text between the first space inside the
		/// first parenthesis and its closing parenthesis. For example "COMMIT 705 (at X)" returns
		/// "X", and text with no parentheses returns null. The loop runs one position past the end
		/// so that the trailing virtual space emits the collected text. A null input fails in the
		/// loop and is rethrown as a CdcException.
		/// </summary>
		private String ParseCommitTime(String b)
		{
			String d = "COMMIT ";
			String e = null;
			bool f = false;
			bool g = false;
			bool h = false;
			SqlBuilder i = new SqlBuilder();
			try
			{
				for (int k = d.Length; k < b.Length + 1; k++)
				{
					char m = (k < b.Length) ? b[k] : ' ';
					bool n = (m == '(');
					if (n)
					{
						n = f || g;
						if (!n)
						{
							f = !f;
						}

						continue;
					}

					n = (m == ')');
					if (n)
					{
						g = !g;
						f = !f;
						h = !h;
						continue;
					}

					n = m == ' ' && h;
					if (n)
					{
						e = i.ToString();
						continue;
					}

					n = f;
					if (n)
					{
						n = g;
						if (n)
						{
							i.Append(m);
						}

						n = m != ' ' || g;
						if (!n)
						{
							g = !g;
						}
					}
				}

				String o = e;
				return o;
			}
			catch (Exception l)
			{
				throw new CdcException("[TestDecoding]", "Failed to parse change time, raw value: " + b, l);
			}
		}

		public bool IsNull(int b)
		{
			bool d = this.reader.IsNull(b);
			return d;
		}

		public void Close()
		{
			this.reader.Close();
		}

		/// <summary>
		/// Builds the columns once and caches them. All upstream columns except the last are
		/// copied, and columnMap[n] holds the largest ordinal seen up to n. The extra columns take
		/// ordinals m+1 onward. For example, five upstream columns with ordinals 0 to 4 give m=3,
		/// so active, start and end fall at 4, 5 and 6. With includeVersion, operation is at 7 and
		/// version at 8, which is j-1.
		/// </summary>
		public IColumnInfo[] GetColumns()
		{
			bool b = this.columns == null;
			if (!b)
			{
				IColumnInfo[] d = this.columns;
				return d;
			}

			IColumnInfo[] e = this.reader.GetColumns();
			String f = e[0].GetCatalog();
			String g = e[0].GetSchema();
			String h = e[0].GetTableName();
			int j;
			int k;
			b = this.includeVersion;
			if (b)
			{
				j = e.Length + 4;
				k = e.Length + 4;
			}
			else
			{
				j = e.Length + 2;
				k = e.Length + 2;
			}

			ColumnDefinition3[] l = new ColumnDefinition3[j];
			this.columnMap = new int[k];
			int m = e[0].GetOrdinal();
			b = this.includeVersion;
			if (b)
			{
				this.VersionIndex = j - 1;
				for (int n = 0; n < e.Length - 1; n++)
				{
					l[n] = new ColumnDefinition3(e[n].GetOrdinal(), e[n].GetCatalog(), e[n].GetSchema(), e[n].GetTableName(), e[n].GetTableName(), e[n].GetColumnName(), e[n].GetColumnName(), e[n].GetDataType(), e[n].GetSubType(), e[n].GetColumnSize(), e[n].GetPrecision(), e[n].GetScale(), false, false, false, true, false, false, false, e[n].GetDefaultValue(), e[n].GetDescription(), ColumnMetadata.FromColumn(e[n]));
					m = ((e[n].GetOrdinal() > m) ? e[n].GetOrdinal() : m);
					this.columnMap[n] = m;
					b = StringUtil.EqualsIgnoreCase(l[n].GetColumnName(), "xid");
					if (b)
					{
						// The version column maps to the position of the upstream column named
						// xid.
						this.columnMap[this.VersionIndex] = n;
					}
				}

				this.ActiveIndex = m + 1;
				this.columnMap[this.ActiveIndex] = m + 1;
				this.StartIndex = m + 2;
				this.columnMap[this.StartIndex] = m + 2;
				this.EndIndex = m + 3;
				this.columnMap[this.EndIndex] = m + 3;
				this.OperationIndex = m + 4;
				this.columnMap[this.OperationIndex] = m + 4;
				l[this.ActiveIndex] = new ColumnDefinition3(this.columnMap[this.ActiveIndex], f, g, h, h, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
				l[this.StartIndex] = new ColumnDefinition3(this.columnMap[this.StartIndex], f, g, h, h, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				l[this.EndIndex] = new ColumnDefinition3(this.columnMap[this.EndIndex], f, g, h, h, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				l[this.OperationIndex] = new ColumnDefinition3(this.columnMap[this.OperationIndex], f, g, h, h, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
				l[this.VersionIndex] = new ColumnDefinition3(this.columnMap[this.VersionIndex], f, g, h, h, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
				this.columns = l;
			}
			else
			{
				for (int n = 0; n < e.Length - 1; n++)
				{
					l[n] = new ColumnDefinition3(e[n].GetOrdinal(), e[n].GetCatalog(), e[n].GetSchema(), e[n].GetTableName(), e[n].GetTableName(), e[n].GetColumnName(), e[n].GetColumnName(), e[n].GetDataType(), e[n].GetSubType(), e[n].GetColumnSize(), e[n].GetPrecision(), e[n].GetScale(), false, false, false, true, false, false, false, e[n].GetDefaultValue(), e[n].GetDescription(), ColumnMetadata.FromColumn(e[n]));
					m = ((e[n].GetOrdinal() > m) ? e[n].GetOrdinal() : m);
					this.columnMap[n] = m;
				}

				this.ActiveIndex = m + 1;
				this.columnMap[this.ActiveIndex] = m + 1;
				this.StartIndex = m + 2;
				this.columnMap[this.StartIndex] = m + 2;
				this.EndIndex = m + 3;
				this.columnMap[this.EndIndex] = m + 3;
				l[this.ActiveIndex] = new ColumnDefinition3(this.columnMap[this.ActiveIndex], f, g, h, h, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
				l[this.StartIndex] = new ColumnDefinition3(this.columnMap[this.StartIndex], f, g, h, h, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				l[this.EndIndex] = new ColumnDefinition3(this.columnMap[this.EndIndex], f, g, h, h, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				this.columns = l;
			}

			IColumnInfo[] o = this.columns;
			return o;
		}

		public Object GetValue(int b)
		{
			Object d = this.GetMappedValue(b, this.columns[b].GetDataType());
			return d;
		}

		/// <summary>
		/// The extra columns are checked before the mapped values. Active is the negation of the
		/// record's delete flag. Start converts the commit time text, and end is always null.
		/// Version, or the upstream xid index itself, returns the raw xid. Operation maps kinds 0,
		/// 1 and 2 to I, U and D, and returns null for any other kind.
		/// </summary>
		public Object GetMappedValue(int b, int d)
		{
			bool e = this.current == null;
			if (e)
			{
				return null;
			}

			e = b == this.ActiveIndex;
			if (e)
			{
				Object f = !((bool) this.current.Values[this.reader.syncDeleteOutputIndex]);
				return f;
			}

			e = b == this.StartIndex;
			if (e)
			{
				Object f = this.reader.converter.ToDateTime(this.current.TableName, null);
				return f;
			}

			e = b == this.EndIndex;
			if (e)
			{
				Object f = null;
				return f;
			}

			e = b == this.VersionIndex || b == this.reader.xidOutputIndex;
			if (e)
			{
				Object f = this.current.Values[this.reader.xidOutputIndex];
				return f;
			}

			e = b == this.OperationIndex;
			if (e)
			{
				int g = this.current.Kind;
				e = g == 0;
				if (e)
				{
					Object f = "I";
					return f;
				}

				e = g == 2;
				if (e)
				{
					Object f = "D";
					return f;
				}

				e = g == 1;
				if (e)
				{
					Object f = "U";
					return f;
				}

				return null;
			}
			else
			{
				// Other columns read the record value through columnMap and convert it by the
				// declared type code. A null value stays null, and an unlisted type code returns
				// the raw value.
				Object h = this.current.Values[this.columnMap[b]];
				e = h == null;
				if (e)
				{
					return null;
				}

				int i = d;
				switch (i)
				{
					case 10:
						return (short) this.reader.converter.ToInt32(h, 0);
					case 11:
						return this.reader.converter.ToInt32(h, 0);
					case 12:
						return this.reader.converter.ToInt64(h, 0L);
					case 7:
					case 21:
						e = h is String;
						if (e)
						{
							// Numeric text is trimmed before the decimal conversion.
							h = ChangeStreamReader.TrimNumericText((String) h);
						}

						return this.reader.converter.ToDecimal(h, 0M);
					case 15:
						return this.reader.converter.ToSingle(h, 0F);
					case 8:
						return this.reader.converter.ToDouble(h, 0D);
					case 16:
						return this.reader.converter.ToStringValue(h, null);
					case 17:
						return this.reader.converter.ToBytes(h, null);
					case 5:
					case 6:
						return this.reader.converter.ToDateTime(h, null);
					case 3:
						return this.reader.converter.ToBoolean(h, false);
				}

				return h;
			}
		}

		/// <summary>
		/// Returns 0 until GetColumns has built the column array.
		/// </summary>
		public int FieldCount()
		{
			bool b = this.columns != null;
			if (b)
			{
				int d = this.columns.Length;
				return d;
			}

			return 0;
		}

		public int RowCount()
		{
			int b = this.reader.RowCount();
			return b;
		}

		public void ApplyFilter(IVisitor2 b)
		{
			this.reader.ApplyFilter(b);
		}
	}

	/// <summary>
	/// Holds one table's cached xid range. Both xids are "-1" when the slot had no pending changes.
	/// </summary>
	class ChangeInfo
	{
		public String Schema;

		public String Table;

		public String BeginXid;

		public String EndXid;

		public ChangeInfo()
		{
		}
	}

	class SourceOptions2
	{
		public SourceOptions2()
		{
		}
	}

	class ConnectionOptions
	{
		public System.Data.Common.DbConnection Connection;

		public bool Transactional = true;

		public bool Verbose = true;

		/// <summary>
		/// Chains to the two-argument constructor with Transactional set to true.
		/// </summary>
		public ConnectionOptions(System.Data.Common.DbConnection a) : this(a, true)
		{
		}

		public ConnectionOptions(System.Data.Common.DbConnection a, bool b)
		{
			this.Connection = a;
			this.Transactional = b;
		}
	}
}
