/*
 * Serves three more system tables: sys_querystats, sys_syncstatus and sys_identity. Each follows
 * the SystemTableBase pattern, where InitializeColumns fills Columns at fixed index fields and
 * BuildRows returns newly built rows. Query statistics come from EntryRegistry, filtered by the
 * requested Id and ConnectionId. Sync status comes from a SyncStatusContext that is loaded and
 * then stepped with Advance. Identity rows describe the connection's last write, read either from
 * rows held in memory or from a LastResultInfo query.
 */
using System;
using System.IO;

using System.Linq;

namespace QueryEngine
{
	#region VCApQueryStats

	/// <summary>
	/// Lists registry entries as query statistics, one row per entry returned for the requested
	/// connection and id.
	/// </summary>
	internal sealed class QueryStatsTable : SystemTableBase{

		public static readonly int IdColumn = 0, SqlColumn = 1, StartTimeColumn = 2, IsRunningColumn = 3, AffectedRowsColumn = 4;

		public QueryStatsTable() : base("sys_querystats")
		{
		}
		public override void InitializeColumns()
		{
			// There are five slots for indices 0 to 4, since ColumnSpecs is empty.
			this.ColumnOffset = 5;
			this.ColumnSpecs = new ColumnDefinition[] {
			};
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[QueryStatsTable.IdColumn] = this.CreateSizedColumn(QueryStatsTable.IdColumn, "Id", 255);this.Columns[QueryStatsTable.SqlColumn] = this.CreateSizedColumn(QueryStatsTable.SqlColumn, "Sql", 255);this.Columns[QueryStatsTable.StartTimeColumn] = this.CreateFloatColumn(QueryStatsTable.StartTimeColumn, "StartTime");this.Columns[QueryStatsTable.IsRunningColumn] = this.CreateDefaultColumn(QueryStatsTable.IsRunningColumn, "IsRunning");this.Columns[QueryStatsTable.AffectedRowsColumn] = this.CreateBigIntColumn(QueryStatsTable.AffectedRowsColumn, "AffectedRows");
			base.InitializeColumns();
		}
		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			// Both values come from the query and are passed unchanged to
			// EntryRegistry.FindEntries.
			string id = this.ResolveName(source, "Id", values);
			string connectionId = this.ResolveName(source, "ConnectionId", values);
			TypedList<ColumnSpec2> rows = this.BuildStatRows(connectionId, id);
			return rows; 
		}

		private TypedList<ColumnSpec2> BuildStatRows(string connectionId, string id)
		{
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			// Rows follow the order of the returned array, one per entry.
			RegistryEntry[] entries = EntryRegistry.FindEntries(connectionId, id);
			RegistryEntry[] array = entries;

			for (int i = 0; i < array.Length; i++)
			{
				RegistryEntry sec = array[i];
				rows.Add(this.CreateRow(sec));
			}
			return rows;
		}

		/// <summary>
		/// Maps Key to Id, Location to Sql, Source to StartTime, Enabled to IsRunning and Count to
		/// AffectedRows.
		/// </summary>
		private ColumnSpec2 CreateRow(RegistryEntry sec)
		{
			CellBatch cells = new CellBatch(this.Columns.Length);
			cells.u(this.Columns.Length);
			cells.p(QueryStatsTable.IdColumn, sec.Key);
			cells.p(QueryStatsTable.SqlColumn, sec.Location);
			// StartTime is formatted "yyyy-MM-dd HH:mm:ss" through rD, and is null when the entry
			// has no Source.
			cells.p(QueryStatsTable.StartTimeColumn, (sec.Source == null) ? null : sec.Source.rD("yyyy-MM-dd HH:mm:ss"));
			cells.p(QueryStatsTable.IsRunningColumn, sec.Enabled ? "true" : "false");
			// Concatenating with "" turns the count into text, so 42 becomes "42", for the
			// big-integer column.
			cells.p(QueryStatsTable.AffectedRowsColumn, sec.Count + "");
			ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true);
			return row;
		}
	}

	#endregion

	#region VCApSyncStatus

	/// <summary>
	/// Lists the connection's replication status records, optionally narrowed by a Query value.
	/// </summary>
	internal sealed class SyncStatusTable : SystemTableBase{

		public static readonly int ReplicateIdColumn = 0, SourceColumn = 1, DestinationColumn = 2, QueryColumn = 3, LastModTimeColumn = 4, LastRunTimeColumn = 5, StatusColumn = 6, InfoColumn = 7, AffectedRowsColumn = 8, OtherColumn = 9;

		public SyncStatusTable() : base("sys_syncstatus")
		{
		}
		public override void InitializeColumns()
		{
			this.ColumnOffset = 10;
			this.ColumnSpecs = new ColumnDefinition[] {
			};
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[SyncStatusTable.ReplicateIdColumn] = this.CreateSizedColumn(SyncStatusTable.ReplicateIdColumn, "ReplicateId", 255);
			this.Columns[SyncStatusTable.SourceColumn] = this.CreateSizedColumn(SyncStatusTable.SourceColumn, "Source", 4000);
			this.Columns[SyncStatusTable.DestinationColumn] = this.CreateSizedColumn(SyncStatusTable.DestinationColumn, "Destination", 4000);
			this.Columns[SyncStatusTable.QueryColumn] = this.CreateSizedColumn(SyncStatusTable.QueryColumn, "Query", 4000);
			this.Columns[SyncStatusTable.LastModTimeColumn] = this.CreateFloatColumn(SyncStatusTable.LastModTimeColumn, "LastModTime");
			this.Columns[SyncStatusTable.LastRunTimeColumn] = this.CreateFloatColumn(SyncStatusTable.LastRunTimeColumn, "LastRunTime");
			this.Columns[SyncStatusTable.StatusColumn] = this.CreateSizedColumn(SyncStatusTable.StatusColumn, "Status", 255);
			this.Columns[SyncStatusTable.InfoColumn] = this.CreateSizedColumn(SyncStatusTable.InfoColumn, "Info", 255);
			this.Columns[SyncStatusTable.AffectedRowsColumn] = this.CreateBigIntColumn(SyncStatusTable.AffectedRowsColumn, "AffectedRows");
			this.Columns[SyncStatusTable.OtherColumn] = this.CreateSizedColumn(SyncStatusTable.OtherColumn, "Other", 4000);
			base.InitializeColumns();
		}
		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection connection = (DataConnection)((MetadataQueryProvider)provider).GetContext();
			string text = this.ResolveName(source, "Query", values);
			TypedList<ColumnSpec2> rows = this.BuildStatusRows(text, connection);
			return rows;
		}

		private TypedList<ColumnSpec2> BuildStatusRows(string text, DataConnection connection)
		{
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			SqlCommand command = null;
			// An empty Query leaves command null, and Load then receives null.
			if (!StringUtil.yv(text))
			{
				// A non-empty Query is turned into an SqlCommand through SqlText.g(text).cw().
				command = SqlText.g(text).cw();
			}
			// The context is built from the connection and connection.ln(), and Load runs before
			// the first Advance.
			SyncStatusContext status = SyncStatusContext.Create(connection, connection.ln());
			status.Load(command);

			while (status.Advance())
			{
				// Unlike the other tables, these rows are filled by column name through SetValue,
				// so the names here mirror those in InitializeColumns.
				ColumnSpec2 row = SchemaFactory.CreateReader();
				// ReplicateId takes GetSourceId, Source takes GetOther, and Other takes
				// GetReplicateId.
				row.SetValue("ReplicateId", status.GetSourceId());
				row.SetValue("Source", status.GetOther());
				row.SetValue("Destination", status.GetDestinationName());
				row.SetValue("Query", status.GetQuery());

				if (status.GetLastModTime() != null)
				{
					// Both times use the pattern "yyyy-MM-dd'T'HH:mm:ssZ", unlike the
					// space-separated pattern in sys_querystats. A missing time writes null.
					row.SetValue("LastModTime", status.GetLastModTime().rD("yyyy-MM-dd'T'HH:mm:ssZ"));
				}
				else
				{
					row.SetValue("LastModTime", null);
				}

				if (status.GetLastRunTime() != null)
				{
					row.SetValue("LastRunTime", status.GetLastRunTime().rD("yyyy-MM-dd'T'HH:mm:ssZ"));
				}
				else
				{
					row.SetValue("LastRunTime", null);
				}

				row.SetValue("Status", status.GetStatus());
				row.SetValue("Info", status.GetInfo());
				row.SetValue("AffectedRows", status.GetAffectedRows() + "");
				row.SetValue("Other", status.GetReplicateId());
				rows.Add(row);
			}

			return rows;
		}
	}

	#endregion

	#region VCApIdentity

	/// <summary>
	/// Reports one row per record of the connection's last write, with its identity value, batch,
	/// operation and any error message.
	/// </summary>
	internal sealed class IdentityTable : SystemTableBase{

		public static readonly int IdColumn = 0, BatchColumn = 1, OperationColumn = 2, MessageColumn = 3;

		public  IdentityTable() : base("sys_identity")
		{
		}
		public override void InitializeColumns()
		{
			this.ColumnOffset = 4;
			this.ColumnSpecs = new ColumnDefinition[] {
			};
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[IdentityTable.IdColumn] = this.CreateSizedColumn(IdentityTable.IdColumn, "Id", 255);this.Columns[IdentityTable.BatchColumn] = this.CreateSizedColumn(IdentityTable.BatchColumn, "Batch", 255);this.Columns[IdentityTable.OperationColumn] = this.CreateSizedColumn(IdentityTable.OperationColumn, "Operation", 255);this.Columns[IdentityTable.MessageColumn] = this.CreateSizedColumn(IdentityTable.MessageColumn, "Message", 255);
			base.InitializeColumns();
		}
		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			// connection.KG() supplies the last result; when it is null, no rows are returned.
			DataConnection connection = (DataConnection)((MetadataQueryProvider)provider).GetContext(); ExtraProperties lastResult = connection.KG(); TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			if (lastResult != null)
			{
				// The identity column name is empty when none is found, and this changes how Id is
				// filled in both paths below.
				string idColumnName = IdentityTable.FindIdentityValue(lastResult.p(), connection);
				TypedList<ColumnSpec2> resultRows = lastResult.u();
				string batch = lastResult.i();
				SqlText statement = lastResult.a();
				// Insert, Update, Delete and Upsert map to past-tense labels. Any other kind, or a
				// missing statement, leaves "UNKNOWN".
				string operation = "UNKNOWN";

				if (statement != null)
				{
					if (statement.a() == CommandKind.Insert)
					{
						operation = "INSERTED";
					}
					else if (statement.a() == CommandKind.Update)
					{
						operation = "UPDATED";
					}
					else if (statement.a() == CommandKind.Delete)
					{
						operation = "DELETED";
					}
					else if (statement.a() == CommandKind.Upsert)
					{
						operation = "UPSERTED";
					}
				}

				// Rows the result already holds are read directly; otherwise the LastResultInfo
				// query is run.
				if (resultRows != null)
				{
					Cursor2<ColumnSpec2> enumerator = resultRows.CreateEnumerator();

					try
					{
						while (enumerator.MoveNext())
						{
							ColumnSpec2 resultRow = enumerator.Current;
							CellBatch cells = new CellBatch(this.Columns.Length);
							cells.u(this.Columns.Length);
							// With an empty identity column name, the Id cell is read from the
							// result row's "Id" column.
							cells.p(IdentityTable.IdColumn, resultRow.GetString(StringUtil.yv(idColumnName) ? "Id" : idColumnName));
							cells.p(IdentityTable.BatchColumn, batch);
							cells.p(IdentityTable.OperationColumn, operation);

							// A message is written only when Success does not read as true and
							// ErrorMessage is non-empty. Status "400" with "Bad value" gives
							// "400:Bad value", while an empty status code gives just "FAILED".
							if (!StringUtil.QX(resultRow.GetString("Success"), false))
							{
								string errorMessage = resultRow.GetString("ErrorMessage");
								string errorStatusCode = resultRow.GetString("ErrorStatusCode");

								if (!StringUtil.yv(errorMessage))
								{
									string message = StringUtil.yv(errorStatusCode) ? "FAILED" : (errorStatusCode + ":" + errorMessage);
									cells.p(IdentityTable.MessageColumn, message);
								}
							}

							ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, base.Lookup, cells, null)), true);
							rows.Add(row);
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
					Diagnostics2 diagnostics = connection.Ks();
					ConnectionHandle handle = null;
					DbConnection2 reader = null;
					ColumnCollection2 resultColumns;

					// Setup is kept apart from reading so that a failure here releases whatever
					// was obtained and returns the still-empty list.
					try
					{
						QueryField field = new QueryField("LastResultInfo");
						handle = diagnostics.v(field);
						BaseProvider resultProvider = diagnostics.q(field);
						reader = resultProvider.ExecuteQuery(handle, null, 0);
						resultColumns = new ColumnCollection2(reader.HK());
					}
					catch (System.Exception)
					{
						if (reader != null)
						{
							reader.HH();
						}

						if (handle != null)
						{
							handle.KU();
						}

						return rows;
					}

					try
					{
						// Column positions are looked up once by name, before the read loop.
						int successIndex = resultColumns.IndexOfColumn("Success", null);
						int statusCodeIndex = resultColumns.IndexOfColumn("ErrorStatusCode", null);
						int messageIndex = resultColumns.IndexOfColumn("ErrorMessage", null);
						// idIndex is -1 when there is no identity column name, and the Id cell is
						// then left unset.
						int idIndex = StringUtil.yv(idColumnName) ? -1 : resultColumns.IndexOfColumn(idColumnName, null);

						while (reader.HP())
						{
							CellBatch cells = new CellBatch(this.Columns.Length);
							cells.u(this.Columns.Length);

							if (idIndex > -1)
							{
								cells.p(IdentityTable.IdColumn, (string)reader.VD(idIndex, 16));
							}

							cells.p(IdentityTable.BatchColumn, batch);
							cells.p(IdentityTable.OperationColumn, operation);

							// The same message rule as the in-memory path applies, here to values
							// read by index.
							if (!(bool)reader.VD(successIndex, 3))
							{
								string errorMessage = (string)reader.VD(messageIndex, 16);
								string errorStatusCode = (string)reader.VD(statusCodeIndex, 16);

								if (!StringUtil.yv(errorMessage))
								{
									string message = StringUtil.yv(errorStatusCode) ? "FAILED" : (errorStatusCode + ":" + errorMessage);
									cells.p(IdentityTable.MessageColumn, message);
								}
							}

							ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, base.Lookup, cells, null)), true);
							rows.Add(row);
						}
					}
					finally
					{
						// reader.HH() sits in its own try so that an exception from it cannot stop
						// handle.KU() from running.
						try
						{
							reader.HH();
						}
						catch (System.Exception)
						{
						}

						if (handle != null)
						{
							handle.KU();
						}
					}
				}
			}

			return rows;
		}

		/// <summary>
		/// Returns the display name of the first column whose IsHidden() is true, taken from what
		/// options.yN gives for the field's schema, table and column names. A null field, no such
		/// column or any exception gives an empty string. BuildRows passes the connection itself as
		/// the options.
		/// </summary>
		public static string FindIdentityValue(QueryField sec, AdapterOptions options)
		{
			string identity = "";

			try
			{
				if (sec != null)
				{
					ColumnMetadata[] columns = options.yN(sec.GetSchemaName(), sec.GetTableName(), sec.GetColumnName());
					ColumnMetadata[] array = columns;

					for (int i = 0; i < array.Length; i++)
					{
						ColumnMetadata column = array[i];

						if (column.IsHidden())
						{
							identity = column.GetDisplayName();
							break;
						}
					}
				}
			}
			catch (System.Exception)
			{
			}

			return identity;
		}
	}

	#endregion
}
