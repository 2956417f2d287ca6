/*
 * Reads PostgreSQL logical-decoding changes for one table through a replication slot, using peek
 * queries except when old changes are released. The method i reads the slot's plugin once, allows
 * only test_decoding or wal2json, and caches per table the first and last pending xid, which st,
 * sP and P read back. sQ(XZ, JGp) resolves columns, finds the last lsn of the start transaction
 * and opens a reader over later rows, passing command, reader and decoder to XA. For test_decoding
 * that reader also receives every COMMIT row with its timestamp. Q consumes slot changes older
 * than five days before the checkpoint and clears the table's cached range.
 */
using System;
using System.Collections.Generic;

namespace rxo220u
{
	internal class XW : le
	{
		/// <summary>
		/// Each query runs here; its command and reader are closed at once, except the change
		/// reader passed to XA.
		/// </summary>
		private dQ connection;

		/// <summary>
		/// Slot name, put into SQL only via EscapeLiteral; i rejects an empty one.
		/// </summary>
		private string slotName;

		private Xl logContext;

		/// <summary>
		/// Null until i reads it from pg_replication_slots; ConsumeOldChanges chooses its query by
		/// this value, so i must have run before it.
		/// </summary>
		private string plugin;

		/// <summary>
		/// Keyed by BuildCacheKey; i adds entries and Q removes them.
		/// </summary>
		private cut cdcInfoCache = new cut();

		public XW(dQ dataConnection, string replicationSlot, Xl context)
		{
			connection = dataConnection;
			slotName = replicationSlot;
			logContext = context;
		}

		/// <summary>
		/// Gives the table's xid range, hitting the database only when the key is not cached. The
		/// xid queries span the whole slot, so the names only form the key and fill the XB.
		/// </summary>
		public XB i(string catalog, string schema, string table)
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
			// A missing slot returns no row, leaving plugin null; the check below then throws and
			// the next call queries again.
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
					// Close failures are ignored so the original exception, if any, is the one
					// that surfaces.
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
			// Unsupported plugins are rejected before any cache entry is made.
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
					// Without order, this is whichever row the slot would give first; nothing is
					// consumed.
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
					// No pending change means no xid; "-1" then stands for both ends, as P and
					// ConsumeOldChanges expect.
					if (!pO.YF(info.X))
					{
						// Newest xid by lsn marks the end of the range.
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
				O("Query CDC information completed. Begin xid: " + info.X + ", End xid: " + info.L, dX.auh);
				// An empty slot's "-1" range is cached too, and stays until Q clears it.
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
			string beginXid = i(catalog, schema, table).X;
			return beginXid;
		}

		public string sP(string catalog, string schema, string table)
		{
			string endXid = i(catalog, schema, table).L;
			return endXid;
		}

		/// <summary>
		/// Always the column name xid, whichever table is given.
		/// </summary>
		public string sQ(string catalog, string schema, string table)
		{
			string columnName = "xid";
			return columnName;
		}

		/// <summary>
		/// Starts replication for the table in the command's query and returns an XA that owns the
		/// open command and reader.
		/// </summary>
		public lO sQ(XZ command, JGp replicationInput)
		{
			JMk tableRef = command.Hy().G().E().og();
			JOl[] allColumns = connection.X(tableRef.f(), tableRef.A(), tableRef.G());
			XB info = i(tableRef.f(), tableRef.A(), tableRef.G());
			JOl[] columns = null;
			Jhp<JhX> selectList = command.Hy().G().E().oX();
			int index;
			// One wildcard item means all columns. Otherwise each item is looked up by name in the
			// table's columns, keeping select-list order, with null where no column matches.
			// Without a select list, columns stays null.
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
						for (int k = 0; k < candidates.Length; k++)
						{
							JOl candidate = candidates[k];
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
			// A non-empty first input value replaces the cached begin xid as the start point.
			if (replicationInput != null && replicationInput.w() != 0 && replicationInput.w(0) != null && !pO.YF((string)replicationInput.w(0).w()))
			{
				startXid = (string)replicationInput.w(0).w();
			}
			else
			{
				startXid = info.X;
			}
			// No begin xid or no query: the result is a Vk with no command, reader or decoder.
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
				// The start transaction's newest lsn becomes the lower bound. If XidLiteral gave
				// NULL or the xid is gone, lastLsn stays null and all slot changes are read.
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
			// The prefix length is passed to XY to skip the text in front of each row. Names are
			// quoted as test_decoding quotes them.
			tablePrefix = "table " + QuoteIdentifier(tableRef.A()) + "." + QuoteIdentifier(tableRef.G()) + ": ";
			changesSql = null;
			decoder = null;
			if (pO.QN(plugin, "test_decoding"))
			{
				if (!pO.YF(lastLsn))
				{
					// Besides the table's rows, COMMIT rows of every transaction pass the filter,
					// and include-timestamp on makes them carry their commit time.
					format = "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where lsn > '{1}' and (data like '{2}%' or data like '{3}%')";
					changesSql = pO.rr(format, EscapeLiteral(slotName), EscapeLiteral(lastLsn), EscapeLiteral(tablePrefix), "COMMIT ");
				}
				else
				{
					format = "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where data like '{1}%' or data like '{2}%'";
					changesSql = pO.rr(format, EscapeLiteral(slotName), EscapeLiteral(tablePrefix), "COMMIT ");
				}
				decoder = new XY(tablePrefix.Length);
			}
			else if (pO.QN(plugin, "wal2json"))
			{
				if (!pO.YF(lastLsn))
				{
					// wal2json narrows to the table through add-tables, given as schema.table with
					// no quoting.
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
				// The reader is left open on success; the returned XA receives it along with the
				// command.
				reader = connection.sD(changesCommand, null, 0);
				return new XA(columns, allColumns, changesCommand, reader, decoder);
			}
			catch (System.Exception ex)
			{
				error = ex;
				// Reached only on failure, since otherwise the XA holds both objects.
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
		/// Frees old slot changes, then drops the cached range so i will read new xids next time.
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
		/// Null watermark gives dX.aun; an empty slot (begin "-1") gives dX.D. Otherwise a
		/// watermark of "-1", or a begin xid at most 1 above it as pO.Qw reads them, gives dX.aum,
		/// else dX.aun. With numeric values, begin 101 over watermark 100 gives dX.aum, while begin
		/// 105 over 100 gives dX.aun.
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
			// Example: ("Db", "Public", "T1") gives db.public.t1, and an empty catalog gives
			// public.t1.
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
		/// Quotes names containing anything but ASCII lower-case letters, underscores and, after
		/// the first character, digits, as test_decoding quotes such names.
		/// </summary>
		private string QuoteIdentifier(string name)
		{
			// For example orders and order_2 pass bare; Orders, 2x and names with non-ASCII bytes
			// from pO.FE are quoted.
			bool needsQuotes = false;
			byte[] bytes = pO.FE(name);
			byte[] chars = bytes;
			for (int k = 0; k < chars.Length; k++)
			{
				byte b = chars[k];
				if (!((b >= 97 && b <= 122) || b == 95 || (k > 0 && b >= 48 && b <= 57)))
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
			// a'b becomes a''b so it fits inside a quoted SQL literal; null is returned as null.
			return value == null ? null : value.Replace("'", "''");
		}

		private static string XidLiteral(string value)
		{
			long xid;
			// Invariant long parsing; " 42" becomes 42, while anything unparsable becomes NULL,
			// and xid=NULL matches nothing.
			if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out xid))
			{
				return xid.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return "NULL";
		}

		/// <summary>
		/// Advances the slot past changes committed more than five days ago and before the
		/// checkpoint transaction. A null, empty or "-1" checkpoint is ignored.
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
				// The bound is the checkpoint transaction's highest lsn; if that xid is not in the
				// slot the max is NULL and no row qualifies.
				string checkpointFilter = " AND lsn < (SELECT max(lsn) FROM pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) WHERE xid=" + XidLiteral(checkpointText) + ")";
				try
				{
					string oldChangesSql = null;
					if (pO.QN(plugin, "test_decoding"))
					{
						// The commit time is pulled from text after "at" in COMMIT rows and
						// compared as a string with now minus five days; the highest qualifying
						// lsn is the cutoff.
						oldChangesSql = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL, 'include-timestamp', 'true') WHERE data LIKE 'COMMIT%') AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + checkpointFilter + " ORDER BY lsn desc limit 1;";
					}
					else if (pO.QN(plugin, "wal2json"))
					{
						// For wal2json the time comes from the JSON timestamp field of each row.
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
				// No qualifying commit means nothing is released.
				if (cutoffLsn == null)
				{
					return;
				}
				try
				{
					// pg_logical_slot_get_changes removes everything up to the cutoff lsn from the
					// slot, unlike the peek queries.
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
					error = ex;
					// Only logged, so Q still clears the cache entry after a failed consume.
					O("Failed to consume slot changes, error: " + pO.Fh(error), dX.B);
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
		/// Without a log context or logger the message is discarded.
		/// </summary>
		public void O(string message, int level)
		{
			if (logContext != null && logContext.IH() != null)
			{
				logContext.IH().Wo(level, "[PGSQL CDC]", message);
			}
		}
	}
}
