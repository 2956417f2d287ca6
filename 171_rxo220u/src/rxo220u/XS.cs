/*
 * Reads PostgreSQL logical-decoding changes for one table through a replication slot, mostly with
 * peek queries that leave the slot's position alone. G reads the slot's plugin once and accepts
 * only test_decoding or wal2json. It then caches, per table, the first and last xid pending in the
 * slot, and st, sP and P read those values. sQ(XZ, JGp) picks the output columns, finds the last
 * lsn of the starting transaction and opens a reader over later changes, handing command, reader
 * and a plugin-specific decoder to Vk. Q first releases slot changes older than five days before
 * the checkpoint, then drops the table's cache entry so the next G queries the xids again.
 */
using System;
using System.Collections.Generic;

namespace rxo220u
{
	internal class XS : le
	{
		/// <summary>
		/// Every query runs on this connection, and each command and reader is closed before the
		/// method goes on, except the change reader that sQ hands to Vk.
		/// </summary>
		private dQ connection;

		/// <summary>
		/// Inserted into SQL only through EscapeLiteral; G throws if it is empty.
		/// </summary>
		private string slotName;

		private Xl logContext;

		/// <summary>
		/// Output plugin of the slot, null until G reads it; ConsumeOldChanges picks its query text
		/// from this value, so it depends on G having run first.
		/// </summary>
		private string plugin;

		/// <summary>
		/// Per-table xid ranges keyed by BuildCacheKey; G fills entries and Q removes them.
		/// </summary>
		private cut cdcInfoCache = new cut();

		public XS(dQ dataConnection, string replicationSlot, Xl context)
		{
			connection = dataConnection;
			slotName = replicationSlot;
			logContext = context;
		}

		/// <summary>
		/// Returns the table's xid range, querying the slot only on a cache miss. The peek queries
		/// cover the whole slot, so catalog, schema and table only shape the key and the XB fields.
		/// </summary>
		public XB G(string catalog, string schema, string table)
		{
			lO reader = null;
			XZ command = null;
			string pluginSql;
			System.Exception error;
			string cacheKey;
			XB info;
			string firstXidSql;
			string lastXidSql;
			XB result;
			if (pO.YF(slotName))
			{
				throw new Af("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
			}
			// If the slot does not exist no row comes back, plugin stays null and the empty check
			// below throws; the lookup is then tried again on the next call.
			if (plugin == null)
			{
				try
				{
					pluginSql = "select plugin from pg_replication_slots where slot_name = '" + EscapeLiteral(slotName) + "'";
					command = connection.sZ(new JGh(JMV.R(pluginSql), 1));
					reader = connection.sD(command, null, 8);
					if (reader.DB())
					{
						plugin = (string)reader.DN(0);
					}
				}
				catch (System.Exception ex)
				{
					error = ex;
					throw new Af("[PGSQL CDC]", "Failed to get the plugin, error: " + pO.Fh(error), error);
				}
				finally
				{
					// Close errors are swallowed so they cannot replace the query's own exception.
					if (reader != null)
					{
						try
						{
							reader.Dt();
						}
						catch (System.Exception)
						{
						}
					}
					if (command != null)
					{
						try
						{
							command.HN();
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			if (pO.YF(plugin))
			{
				throw new Af("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
			}
			// Any other plugin fails here, before anything is cached.
			if (!(pO.QN(plugin, "test_decoding") || pO.QN(plugin, "wal2json")))
			{
				throw new Af("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
			}
			cacheKey = BuildCacheKey(catalog, schema, table);
			if (!cdcInfoCache.ContainsKey(cacheKey))
			{
				info = new XB();
				info.G = schema;
				info.K = table;
				try
				{
					// First row the slot would return, read without consuming it.
					firstXidSql = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) limit 1";
					command = connection.sZ(new JGh(JMV.R(firstXidSql), 1));
					reader = connection.sD(command, null, 8);
					if (reader.DB())
					{
						info.X = (string)reader.DN(0);
					}
				}
				catch (System.Exception ex)
				{
					error = ex;
					throw new Af("[PGSQL CDC]", "Failed to get the CDC info, error: " + pO.Fh(error), error);
				}
				finally
				{
					if (reader != null)
					{
						try
						{
							reader.Dt();
						}
						catch (System.Exception)
						{
						}
					}
					if (command != null)
					{
						try
						{
							command.HN();
						}
						catch (System.Exception)
						{
						}
					}
				}
				try
				{
					// An empty slot yields no xid, so both ends become "-1", the marker that P and
					// ConsumeOldChanges test for.
					if (!pO.YF(info.X))
					{
						// Newest xid by lsn, so the range runs from the first pending row to the
						// latest one.
						lastXidSql = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) order by lsn desc limit 1";
						command = connection.sZ(new JGh(JMV.R(lastXidSql), 1));
						reader = connection.sD(command, null, 8);
						if (reader.DB())
						{
							info.L = (string)reader.DN(0);
						}
					}
					else
					{
						info.X = "-1";
						info.L = info.X;
					}
				}
				catch (System.Exception ex)
				{
					error = ex;
					throw new Af("[PGSQL CDC]", "Failed to get the CDC info, error: " + pO.Fh(error), error);
				}
				finally
				{
					if (reader != null)
					{
						try
						{
							reader.Dt();
						}
						catch (System.Exception)
						{
						}
					}
					if (command != null)
					{
						try
						{
							command.HN();
						}
						catch (System.Exception)
						{
						}
					}
				}
				Y("Query CDC information completed. Begin xid: " + info.X + ", End xid: " + info.L, dX.auh);
				// Even an empty slot's "-1" range is cached, so later calls keep seeing it until Q
				// removes the entry.
				cdcInfoCache.E(cacheKey, info);
			}
			result = (XB)cdcInfoCache.U(cacheKey);
			return result;
		}

		public void sP(object first, object second)
		{
		}

		public string st(string catalog, string schema, string table)
		{
			string beginXid = G(catalog, schema, table).X;
			return beginXid;
		}

		public string sP(string catalog, string schema, string table)
		{
			string endXid = G(catalog, schema, table).L;
			return endXid;
		}

		/// <summary>
		/// The replication column is the literal xid for any table.
		/// </summary>
		public string sQ(string catalog, string schema, string table)
		{
			string columnName = "xid";
			return columnName;
		}

		/// <summary>
		/// Opens replication for the table named in the command's query: it chooses output columns,
		/// decides where reading resumes and returns a Vk holding the streaming command and reader.
		/// </summary>
		public lO sQ(XZ command, JGp replicationInput)
		{
			JMk tableRef = command.Hy().G().E().og();
			JOl[] allColumns = connection.X(tableRef.f(), tableRef.A(), tableRef.G());
			XB info = G(tableRef.f(), tableRef.A(), tableRef.G());
			JOl[] columns = null;
			Jhp<JhX> selectList = command.Hy().G().E().oX();
			int index;
			// A lone wildcard selects every column; otherwise each item is matched by name, in
			// select-list order, and a name with no match leaves a null entry. A null or empty
			// select list leaves columns null.
			if (selectList != null && selectList.w() > 0)
			{
				if (selectList.w() == 1 && selectList.w(0) is Jtn)
				{
					columns = allColumns;
				}
				else
				{
					columns = new JOl[selectList.w()];
					index = 0;
					while (index < columns.Length)
					{
						JhX item = selectList.w(index);
						if (item is Jtn)
						{
							throw new Af("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + tableRef.j());
						}
						string columnName = item.G();
						JOl[] candidates = allColumns;
						for (int i = 0; i < candidates.Length; i++)
						{
							JOl candidate = candidates[i];
							if (pO.QN(candidate.T(), columnName))
							{
								columns[index] = candidate;
								break;
							}
						}
						index++;
					}
				}
			}
			string startXid = null;
			// A non-empty value in the first input entry overrides the cached begin xid as the
			// start.
			if (replicationInput != null && replicationInput.w() != 0 && replicationInput.w(0) != null && !pO.YF((string)replicationInput.w(0).w()))
			{
				startXid = (string)replicationInput.w(0).w();
			}
			else
			{
				startXid = info.X;
			}
			// With no begin xid or no query parts, a Vk with no command, reader or decoder is
			// returned.
			if (info.X == null || command == null || command.Hy() == null || command.Hy().G() == null || command.Hy().G().E() == null)
			{
				return new Vk(columns, allColumns, null, null, null);
			}
			string lastLsn = null;
			lO reader = null;
			XZ changesCommand = null;
			string lsnSql;
			System.Exception lsnError;
			string tablePrefix;
			VZ decoder;
			string changesSql;
			System.Exception error;
			string format;
			try
			{
				// Newest lsn written by the start transaction; only changes after it are read. If
				// nothing matches, for example because XidLiteral gave NULL, lastLsn stays null
				// and the whole slot is read.
				lsnSql = "select lsn from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) where xid=" + XidLiteral(startXid) + " order by lsn desc limit 1";
				changesCommand = connection.sZ(new JGh(JMV.R(lsnSql), 1));
				reader = connection.sD(changesCommand, null, 8);
				if (reader.DB())
				{
					lastLsn = (string)reader.DN(0);
				}
			}
			catch (System.Exception ex)
			{
				lsnError = ex;
				throw new Af("[PGSQL CDC]", "Failed to get the log lsn, error: " + pO.Fh(lsnError), lsnError);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Dt();
					}
					catch (System.Exception)
					{
					}
				}
				if (changesCommand != null)
				{
					try
					{
						changesCommand.HN();
					}
					catch (System.Exception)
					{
					}
				}
			}
			// Example: schema public and table Orders give table public."Orders": with a trailing
			// space, 23 characters, which the LIKE filter matches and whose length goes to XY.
			tablePrefix = "table " + QuoteIdentifier(tableRef.A()) + "." + QuoteIdentifier(tableRef.G()) + ": ";
			changesSql = null;
			decoder = null;
			if (pO.QN(plugin, "test_decoding"))
			{
				if (!pO.YF(lastLsn))
				{
					// Here ">" leaves out the already read rows at the watermark lsn, like the ">"
					// used for wal2json below.
					format = "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn > '{1}' and data like '{2}%'";
					changesSql = pO.rr(format, EscapeLiteral(slotName), EscapeLiteral(lastLsn), EscapeLiteral(tablePrefix));
				}
				else
				{
					format = "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'";
					changesSql = pO.rr(format, EscapeLiteral(slotName), EscapeLiteral(tablePrefix));
				}
				decoder = new XY(tablePrefix.Length);
			}
			else if (pO.QN(plugin, "wal2json"))
			{
				if (!pO.YF(lastLsn))
				{
					// wal2json filters the table itself through add-tables, given as schema.table
					// without quoting.
					format = "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'";
					changesSql = pO.rr(format, EscapeLiteral(slotName), EscapeLiteral(tableRef.A() + "." + tableRef.G()), EscapeLiteral(lastLsn));
				}
				else
				{
					format = "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')";
					changesSql = pO.rr(format, EscapeLiteral(slotName), EscapeLiteral(tableRef.A() + "." + tableRef.G()));
				}
				decoder = new XJ();
			}
			try
			{
				changesCommand = connection.sZ(new JGh(JMV.R(changesSql), 1));
				// On success the reader stays open and goes to the returned Vk with its command.
				reader = connection.sD(changesCommand, null, 0);
				return new Vk(columns, allColumns, changesCommand, reader, decoder);
			}
			catch (System.Exception ex)
			{
				error = ex;
				// Cleanup only on failure, since on success both objects belong to the Vk.
				if (reader != null)
				{
					try
					{
						reader.Dt();
					}
					catch (System.Exception)
					{
					}
				}
				if (changesCommand != null)
				{
					try
					{
						changesCommand.HN();
					}
					catch (System.Exception)
					{
					}
				}
				throw new Af("[PGSQL CDC]", "Failed to execute CDC replication, error: " + pO.Fh(error), error);
			}
		}

		/// <summary>
		/// Releases old slot changes first, then forgets the cached range so the next G reads fresh
		/// begin and end xids.
		/// </summary>
		public void Q(string catalog, string schema, string table, object checkpoint)
		{
			ConsumeOldChanges(checkpoint);
			string key = BuildCacheKey(catalog, schema, table);
			if (cdcInfoCache.ContainsKey(key))
			{
				cdcInfoCache.Remove(key);
			}
		}

		public bool Dk()
		{
			bool supported = true;
			return supported;
		}

		public bool DM()
		{
			bool supported = true;
			return supported;
		}

		public bool DJ()
		{
			bool supported = false;
			return supported;
		}

		/// <summary>
		/// Picks a status from the cached begin xid and the watermark. A null watermark gives
		/// dX.aun, and an empty slot (begin "-1") gives dX.D. Otherwise a watermark of "-1", or a
		/// gap of at most 1 as pO.Qw reads the two values, gives dX.aum; with numeric values, begin
		/// 101 after watermark 100 gives dX.aum, while begin 105 after 100 gives dX.aun.
		/// </summary>
		public int P(string catalog, string schema, string table, object lastWaterMark)
		{
			string beginXid;
			int result;
			if (lastWaterMark == null)
			{
				result = dX.aun;
			}
			else
			{
				beginXid = st(catalog, schema, table);
				if (beginXid.Equals("-1"))
				{
					result = dX.D;
				}
				else if (!(!lastWaterMark.Equals("-1") && pO.Qw(beginXid, 0) - pO.Qw((string)lastWaterMark, 0) > 1))
				{
					result = dX.aum;
				}
				else
				{
					result = dX.aun;
				}
			}
			return result;
		}

		public void DF()
		{
		}

		private string BuildCacheKey(string catalog, string schema, string table)
		{
			// Lower-cases and joins the non-empty parts with dots: ("Db", "Public", "T1") gives
			// db.public.t1, and (null, "public", "t") gives public.t.
			ckS builder = new ckS();
			string result;
			if (!pO.YF(catalog))
			{
				builder.Mg(catalog.ToLower()).Mg(".");
			}
			if (!pO.YF(schema))
			{
				builder.Mg(schema.ToLower()).Mg(".");
			}
			builder.Mg(table.ToLower());
			result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Anything but ASCII lower-case letters, underscores and, after the first character,
		/// digits triggers quoting, as test_decoding quotes such names.
		/// </summary>
		private string QuoteIdentifier(string name)
		{
			// For example orders and order_2 stay bare, while Orders, 2x or a name with bytes from
			// pO.FE above the ASCII range get double quotes.
			bool needsQuotes = false;
			byte[] bytes = pO.FE(name);
			byte[] chars = bytes;
			for (int i = 0; i < chars.Length; i++)
			{
				byte b = chars[i];
				if (!((b >= 97 && b <= 122) || b == 95 || (i > 0 && b >= 48 && b <= 57)))
				{
					needsQuotes = true;
					break;
				}
			}
			string result = needsQuotes ? ("\"" + name + "\"") : name;
			return result;
		}

		private static string EscapeLiteral(string value)
		{
			// Doubling single quotes lets the value sit inside a '...' SQL literal: a'b becomes
			// a''b. Null stays null.
			return value == null ? null : value.Replace("'", "''");
		}

		private static string XidLiteral(string value)
		{
			long xid;
			// Only text that parses as a long is let into SQL, reprinted in invariant digits: "
			// 42" becomes 42, anything else becomes NULL, and xid=NULL matches no row.
			if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out xid))
			{
				return xid.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return "NULL";
		}

		/// <summary>
		/// Consumes slot changes up to the newest commit that is older than five days and lies
		/// before the checkpoint transaction. A null, empty or "-1" checkpoint does nothing.
		/// </summary>
		private void ConsumeOldChanges(object checkpoint)
		{
			if (checkpoint == null)
			{
				return;
			}
			string checkpointText = (string)checkpoint;
			if (!checkpointText.Equals("") && !checkpointText.Equals("-1"))
			{
				string cutoffLsn = null;
				XZ command = null;
				lO reader = null;
				System.Exception error;
				// Limits candidates to lsns below the checkpoint transaction's last lsn; if that
				// transaction is absent the max is NULL, no row passes, and nothing is consumed.
				string checkpointFilter = " AND lsn < (SELECT max(lsn) FROM pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) WHERE xid=" + XidLiteral(checkpointText) + ")";
				try
				{
					string oldChangesSql = null;
					if (pO.QN(plugin, "test_decoding"))
					{
						// Commit time is cut out of each COMMIT row's text after "at" and compared
						// as text against now minus five days; the newest lsn that passes becomes
						// the cutoff.
						oldChangesSql = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL, 'include-timestamp', 'true') WHERE data LIKE 'COMMIT%') AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + checkpointFilter + " ORDER BY lsn desc limit 1;";
					}
					else if (pO.QN(plugin, "wal2json"))
					{
						// Here the time comes from the JSON timestamp field of every row rather
						// than COMMIT rows only.
						oldChangesSql = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, '\"timestamp\":\"(\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL, 'include-timestamp', 'true')) AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + checkpointFilter + " ORDER BY lsn desc limit 1;";
					}
					command = connection.sZ(new JGh(JMV.R(oldChangesSql), 1));
					reader = connection.sD(command, null, 8);
					if (reader.DB())
					{
						cutoffLsn = (string)reader.DN(0);
					}
				}
				catch (System.Exception ex)
				{
					error = ex;
					throw new Af("[PGSQL CDC]", "Failed to query changes older than 5 days, error: " + pO.Fh(error), error);
				}
				finally
				{
					if (reader != null)
					{
						try
						{
							reader.Dt();
						}
						catch (System.Exception)
						{
						}
					}
					if (command != null)
					{
						try
						{
							command.HN();
						}
						catch (System.Exception)
						{
						}
					}
				}
				// No commit older than five days and before the checkpoint transaction means there is
				// nothing to release.
				if (cutoffLsn == null)
				{
					return;
				}
				try
				{
					// Unlike the peeks, pg_logical_slot_get_changes consumes everything up to the
					// cutoff lsn, so those changes are gone from the slot afterwards.
					string consumeSql = "select lsn from pg_logical_slot_get_changes('" + EscapeLiteral(slotName) + "', '" + EscapeLiteral(cutoffLsn) + "', NULL) order by lsn desc limit 1";
					command = connection.sZ(new JGh(JMV.R(consumeSql), 1));
					reader = connection.sD(command, null, 8);
					if (reader.DB())
					{
						string consumedLsn = (string)reader.DN(0);
					}
				}
				catch (System.Exception ex)
				{
					// A failed consume is only logged, so Q still goes on to drop the cache entry.
					error = ex;
					Y("Failed to consume slot changes, error: " + pO.Fh(error), dX.B);
				}
				finally
				{
					if (reader != null)
					{
						try
						{
							reader.Dt();
						}
						catch (System.Exception)
						{
						}
					}
					if (command != null)
					{
						try
						{
							command.HN();
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Messages are dropped when there is no log context or logger.
		/// </summary>
		public void Y(string message, int level)
		{
			if (logContext != null && logContext.IH() != null)
			{
				logContext.IH().Wo(level, "[PGSQL CDC]", message);
			}
		}
	}
}
