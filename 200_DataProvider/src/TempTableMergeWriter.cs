/*
 * Loads rows from a ResultSet into a destination table through four BulkWriterBase subclasses that
 * share one pattern. Each takes the connection's sync root, prepares a command and a DataTable,
 * and runs WriteBatch inside a transaction, with indexes disabled before the write and restored
 * after it. Each returns the ResultBuffer from that write, or a new empty one when the write
 * produced none. TempTableMergeWriter and its CdcMergeWriter subclass stage rows in a temp table
 * named after the target and then merge them in; TempTableInsertWriter stages rows and then
 * renames or copies the temp table into the target; UpsertWriter and BulkInsertWriter write
 * straight to the target. When Connection.CreateBulkCopy returns an object, it is kept in
 * Interceptor, and CommitAdapter hands each batch to it instead of the base adapter path.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
namespace DataProvider
{
	/// <summary>
	/// Stages source rows in a temp table whose name is built from the target, then calls
	/// ApplyChanges to move them into the target. Subclasses change how the move is done by
	/// overriding ApplyChanges and RequiresMerge.
	/// </summary>
	internal class TempTableMergeWriter : BulkWriterBase
	{
		public TempTableMergeWriter(DataAccessBase d, Logger v, int o) : base(d, v, o)
		{
		}
		/// <summary>
		/// Holds the sync root through every step: derive and qualify the temp name, create the
		/// temp table, bulk-write rows into it, and merge when at least one row was written. In
		/// finally it tries to remove the temp table once a name has been set, then disposes the
		/// command. Returns the buffer from WriteBatch, or a new empty ResultBuffer when that was
		/// null.
		/// </summary>
		public override ResultBuffer Execute(ResultSet d, QualifiedName v, ConnectionSettings5[] o, int[] i, QueryOptions a)
		{
			ResultBuffer t = null;
			DbCommand s = null;
			// c starts as null so the finally block can tell whether a temp name exists yet; if a
			// failure comes before the name is built, no cleanup is attempted.
			QualifiedName c;
			c = null;
			try
			{
				bool b = LogWriter != null;
				if (b)
				{
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", v.BuildQualifiedName('[', ']'));
				}
				lock (Connection.GetSyncRoot())
				{
					// Template supplies the suffix for the temp name; missing or blank text falls
					// back to the fixed default literal.
					string n = a.Template;
					if (!StringUtil.HasText(n))
					{
						n = "evdefen_d_temp";
					}
					// Worked example: schema "dbo", name "Orders" and suffix "stage" give
					// "dbo_Orders_stage"; with no schema text the result is "Orders_stage". The
					// target's catalog and schema carry over into the temp name.
					string b0;
					if (!StringUtil.HasText(v.GetSchema()))
					{
						b0 = v.GetName() + "_" + n;
					}
					else
					{
						b0 = v.GetSchema() + "_" + v.GetName() + "_" + n;
					}
					c = QualifiedName.BeginWithParts(v.GetCatalog(), v.GetSchema(), b0).Build();
					// QualifyName runs after Build, and its result is the name used by every later
					// step: create, write, merge and removal.
					c = Connection.QualifyName(c, true);
					// Indexed decides where the temp table's layout comes from: the source columns
					// in this branch, the destination's metadata in the else branch.
					if (a.Indexed)
					{
						ConnectionSettings5[] bc;
						// Column infos are built from the ResultSet's own columns, so the caller's
						// o and i mapping is not used anywhere in this branch.
						bc = SchemaUtilities.BuildColumnInfos(d.GetColumns(), Connection);
						bool b2;
						b2 = true;
						// Table creation gets its own transaction, opened with true, kept apart
						// from the data write that follows with false. A failure rolls back and
						// rethrows to the outer catch.
						try
						{
							SchemaUtilities.BeginTransaction(Connection, true, a.Enabled, LogWriter);
							c = this.RecreateTempTable(c, bc, a);
							SchemaUtilities.CommitTransaction(Connection, true, a.Enabled, LogWriter);
						}
						catch (Exception exception)
						{
							Exception z2;
							z2 = exception;
							SchemaUtilities.RollbackTransaction(Connection, true, a.Enabled, LogWriter, z2);
							throw;
						}
						finally
						{
							SchemaUtilities.DoNothing(Connection, b2);
						}
						bool j0;
						j0 = LogWriter != null;
						if (j0)
						{
							LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", c.BuildQualifiedName('[', ']'));
						}
						// GetSequentialIndexes maps source column k to column k, which matches the
						// temp table that was just created from the same infos.
						s = this.PrepareCommand(c, bc, GetSequentialIndexes(bc), out var s2, a);
						// The options are cloned so that the MaxRows default set below stays out
						// of the caller's QueryOptions. Worked example: BatchSize 1000 with
						// MaxRows -1 gives 500000; a MaxRows of 0 or more is kept as given.
						QueryOptions bd = a.Clone();
						bool j1;
						j1 = bd.MaxRows >= 0;
						if (!j1)
						{
							bd.MaxRows = bd.BatchSize * 500;
						}
						// When CreateBulkCopy returns null, Interceptor stays null and
						// CommitAdapter falls back to the base path. When it returns an object,
						// that object targets the temp table with the same column infos.
						this.Interceptor = Connection.CreateBulkCopy(a);
						bool j2;
						j2 = this.Interceptor != null;
						if (j2)
						{
							this.Interceptor.SetDestinationTable(c);
							this.Interceptor.SetColumnMappings(bc);
							bool j3;
							j3 = LogWriter != null;
							if (j3)
							{
								LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", this.Interceptor.GetName());
							}
						}
						b2 = true;
						try
						{
							SchemaUtilities.BeginTransaction(Connection, false, a.Enabled, LogWriter);
							try
							{
								// Restore sits in a finally so the indexes come back even when
								// WriteBatch throws, and it runs before this transaction is
								// committed or rolled back.
								Connection.DisableIndexesBeforeWrite(c, a);
								t = WriteBatch(s, s2, d, bc, GetSequentialIndexes(bc), bd);
							}
							finally
							{
								Connection.RestoreIndexesAfterWrite(c, a);
							}
							SchemaUtilities.CommitTransaction(Connection, false, a.Enabled, LogWriter);
						}
						catch (Exception exception2)
						{
							Exception z3;
							z3 = exception2;
							SchemaUtilities.RollbackTransaction(Connection, false, a.Enabled, LogWriter, z3);
							throw;
						}
						finally
						{
							SchemaUtilities.DoNothing(Connection, b2);
						}
					}
					else
					{
						bool b3;
						b3 = true;
						try
						{
							SchemaUtilities.BeginTransaction(Connection, true, a.Enabled, LogWriter);
							// CreateTempTable builds the table from the destination v, and the
							// name it returns replaces c for the rest of the method.
							c = Connection.CreateTempTable(v, c, true, a);
							SchemaUtilities.CommitTransaction(Connection, true, a.Enabled, LogWriter);
						}
						catch (Exception exception3)
						{
							Exception ez;
							ez = exception3;
							SchemaUtilities.RollbackTransaction(Connection, true, a.Enabled, LogWriter, ez);
							throw;
						}
						finally
						{
							SchemaUtilities.DoNothing(Connection, b3);
						}
						bool j4;
						j4 = LogWriter != null;
						if (j4)
						{
							LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", c.BuildQualifiedName('[', ']'));
						}
						// Here the caller's column array o and index map i drive both the insert
						// command and, through SelectByIndexes, the bulk-copy column mappings.
						s = this.PrepareCommand(c, o, i, out var s2, a);
						QueryOptions dd = a.Clone();
						bool j5;
						j5 = dd.MaxRows >= 0;
						if (!j5)
						{
							dd.MaxRows = dd.BatchSize * 500;
						}
						this.Interceptor = Connection.CreateBulkCopy(a);
						bool j6;
						j6 = this.Interceptor != null;
						if (j6)
						{
							this.Interceptor.SetDestinationTable(c);
							this.Interceptor.SetColumnMappings(SchemaUtilities.SelectByIndexes(o, i));
							bool j7;
							j7 = LogWriter != null;
							if (j7)
							{
								LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", this.Interceptor.GetName());
							}
						}
						b3 = true;
						try
						{
							// This uses the same sequence as the indexed branch: data transaction
							// opened with false, indexes disabled, batches written, indexes
							// restored, then commit or rollback.
							SchemaUtilities.BeginTransaction(Connection, false, a.Enabled, LogWriter);
							try
							{
								Connection.DisableIndexesBeforeWrite(c, a);
								t = WriteBatch(s, s2, d, o, i, dd);
							}
							finally
							{
								Connection.RestoreIndexesAfterWrite(c, a);
							}
							SchemaUtilities.CommitTransaction(Connection, false, a.Enabled, LogWriter);
						}
						catch (Exception exception4)
						{
							Exception ev;
							ev = exception4;
							SchemaUtilities.RollbackTransaction(Connection, false, a.Enabled, LogWriter, ev);
							throw;
						}
						finally
						{
							SchemaUtilities.DoNothing(Connection, b3);
						}
					}
					bool j8;
					j8 = LogWriter != null;
					if (j8)
					{
						// t is null when WriteBatch returned nothing; the count is logged as "0"
						// in that case.
						LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", t == null ? "0" : t.Count + "", c.BuildQualifiedName('[', ']'));
					}
					bool j9;
					// The merge runs only when rows reached the temp table. A null or zero-count
					// result skips it, but the temp table is still removed in finally.
					j9 = t != null && t.Count > 0;
					if (j9)
					{
						bool b1;
						// RequiresMerge sets the flag passed to BeginTransaction around the merge
						// step: false in this class, true in CdcMergeWriter.
						b1 = RequiresMerge(a);
						bool b4;
						b4 = true;
						try
						{
							SchemaUtilities.BeginTransaction(Connection, b1, a.Enabled, LogWriter);
							ApplyChanges(c, v, a);
							SchemaUtilities.CommitTransaction(Connection, b1, a.Enabled, LogWriter);
						}
						catch (Exception exception5)
						{
							Exception f0;
							f0 = exception5;
							SchemaUtilities.RollbackTransaction(Connection, b1, a.Enabled, LogWriter, f0);
							throw;
						}
						finally
						{
							SchemaUtilities.DoNothing(Connection, b4);
						}
						bool k0;
						k0 = LogWriter != null;
						if (k0)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", c.BuildQualifiedName('[', ']'), v.BuildQualifiedName('[', ']'));
						}
					}
					else
					{
						bool k1;
						k1 = LogWriter != null;
						if (k1)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.");
						}
					}
				}
				bool k2;
				k2 = LogWriter != null;
				if (k2)
				{
					// The count logged here is the temp-table write count; the merge's own effect
					// is not measured.
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", t == null ? "0" : t.Count + "", v.BuildQualifiedName('[', ']'));
				}
			}
			catch (Exception exception6)
			{
				Exception f1;
				f1 = exception6;
				bool k3;
				k3 = LogWriter != null;
				if (k3)
				{
					// The failure is logged at info level and rethrown unchanged; the finally
					// block below still attempts cleanup.
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil.GetExceptionMessage(f1));
				}
				throw;
			}
			finally
			{
				bool k4;
				k4 = c != null;
				if (k4)
				{
					// Cleanup takes the sync root again because the main lock was released when
					// the earlier block was left.
					lock (Connection.GetSyncRoot())
					try
					{
						bool b5;
						b5 = true;
						try
						{
							SchemaUtilities.BeginTransaction(Connection, true, a.Enabled, LogWriter);
							// ExecuteCreateTable is the call made on the temp name here, and its
							// success is logged as the temp table being deleted.
							SchemaUtilities.ExecuteCreateTable(Connection, c);
							SchemaUtilities.CommitTransaction(Connection, true, a.Enabled, LogWriter);
						}
						catch (Exception exception7)
						{
							Exception f2;
							f2 = exception7;
							SchemaUtilities.RollbackTransaction(Connection, true, a.Enabled, LogWriter, f2);
							throw;
						}
						finally
						{
							SchemaUtilities.DoNothing(Connection, b5);
						}
						bool k5;
						k5 = LogWriter != null;
						if (k5)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "The temporary table {0} is deleted.", c.BuildQualifiedName('[', ']'));
						}
					}
					catch (Exception exception8)
					{
						// A cleanup failure is logged at verbose level and swallowed, so it never
						// replaces the transfer's own exception or its result.
						Exception f3;
						f3 = exception8;
						bool k6;
						k6 = LogWriter != null;
						if (k6)
						{
							LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", c.BuildQualifiedName('[', ']'), StringUtil.GetExceptionMessage(f3));
						}
					}
				}
				bool k7;
				k7 = s != null;
				if (k7)
				{
					s.Dispose();
				}
			}
			bool k8;
			// Callers never receive null: a null result is replaced by an empty ResultBuffer.
			k8 = t == null;
			if (!k8)
			{
				return t;
			}
			t = new ResultBuffer();
			return t;
		}
		protected internal override string BuildCommandText(QualifiedName a, ConnectionSettings5[] o, int[] j, QueryOptions d)
		{
			ItemList2<SqlNode> i;
			i = new ItemList2<SqlNode>();
			for (int i0 = 0; i0 < o.Length; i0 = checked(i0 + 1))
			{
				bool j0 = j[i0] == -1;
				if (!j0)
				{
					i.Add(new ColumnExpression(o[j[i0]].GetPassword(), new ValueExpression("@p" + (i0 + 1))));
				}
			}
			SqlLiteralValue m;
			// The statement node receives the table and the column/value list, and
			// Connection.RenderQuery turns it into the command text.
			m = new SqlLiteralValue(null);
			m.SetTable(a);
			m.SetValues(i);
			string b0;
			b0 = Connection.RenderQuery(m);
			return b0;
		}
		/// <summary>
		/// With an Interceptor, each batch DataTable goes through WriteToServer inside the
		/// adapter's transaction j, and the reported count is the number of rows in the batch.
		/// Without one, the base adapter path handles the batch.
		/// </summary>
		protected internal override ResultBuffer CommitAdapter(DbDataAdapter o, DbTransaction j, DataTable d)
		{
			bool b = this.Interceptor != null;
			if (!b)
			{
				return base.CommitAdapter(o, j, d);
			}
			try
			{
				ResultBuffer i;
				i = new ResultBuffer();
				this.Interceptor.SetTransaction(j);
				this.Interceptor.WriteToServer(d);
				// Rows are counted before the finally block clears them. Clear runs even when
				// WriteToServer throws, so the table starts empty for the next batch.
				i.Count = d.Rows.Count;
				return i;
			}
			finally
			{
				d.Rows.Clear();
			}
		}
		protected internal override void AddRow(DataTable j, object[] i)
		{
			// Appends the raw values as one row, in the table's column order.
			j.Rows.Add(i);
		}
		/// <summary>
		/// The base answer is false. The value only feeds the first argument of BeginTransaction
		/// around ApplyChanges.
		/// </summary>
		protected internal virtual bool RequiresMerge(QueryOptions d)
		{
			bool v;
			v = false;
			return v;
		}
		/// <summary>
		/// Flat selects ResetReplicationState instead of MergeTempTable. Both receive the temp name
		/// a, the target d and the options.
		/// </summary>
		protected internal virtual void ApplyChanges(QualifiedName a, QualifiedName d, QueryOptions v)
		{
			bool d0 = v.Flat;
			if (d0)
			{
				Connection.ResetReplicationState(a, d, v);
			}
			else
			{
				Connection.MergeTempTable(a, d, v);
			}
		}
		/// <summary>
		/// Removes any earlier table under the temp name, then creates the temp table through
		/// ExecuteBulkInsert with the given column infos and returns the same name. A failure in
		/// the existence check or the removal is logged at verbose level and ignored, so creation
		/// is still attempted.
		/// </summary>
		private QualifiedName RecreateTempTable(QualifiedName j, ConnectionSettings5[] l, QueryOptions i)
		{
			try
			{
				bool b = SchemaUtilities.TableExists(Connection, j);
				if (b)
				{
					SchemaUtilities.ExecuteCreateTable(Connection, j);
				}
				bool j0 = LogWriter != null;
				if (j0)
				{
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "The temporary table {0} was dropped.", j.BuildQualifiedName('[', ']'));
				}
			}
			catch (Exception)
			{
				bool b0 = LogWriter != null;
				if (b0)
				{
					LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", j.BuildQualifiedName('[', ']'));
				}
			}
			// With Persist set, the connection's clause from GetDefaultClause(false) is passed;
			// otherwise an empty clause is passed.
			SchemaUtilities.ExecuteBulkInsert(Connection, j, l, i.Persist ? Connection.GetDefaultClause(false) : "", null, i);
			bool j1 = LogWriter != null;
			if (j1)
			{
				LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Temporary Table Mode]"), "The temporary table {0} was created.", j.BuildQualifiedName('[', ']'));
			}
			return j;
		}
		/// <summary>
		/// Builds an identity map: length 3 gives {0, 1, 2}, and an empty array gives an empty map.
		/// </summary>
		private int[] GetSequentialIndexes(ConnectionSettings5[] a)
		{
			int[] b;
			b = new int[a.Length];
			for (int b7 = 0; b7 < a.Length; b7++)
			{
				b[b7] = b7;
			}
			return b;
		}
	}
	/// <summary>
	/// Merge writer for change rows. RequiresMerge always returns true, so the merge transaction is
	/// always opened with true.
	/// </summary>
	internal sealed class CdcMergeWriter : TempTableMergeWriter
	{
		public CdcMergeWriter(DataAccessBase d, Logger v, int o) : base(d, v, o)
		{
		}
		/// <summary>
		/// In Nested mode, finds a key column in the temp table by name and passes it, together
		/// with the full column list, to the CDC calls. Otherwise the plain temp-table calls are
		/// used. In both modes Sortable chooses a single combined merge over two separate steps.
		/// </summary>
		protected internal override void ApplyChanges(QualifiedName d, QualifiedName p, QueryOptions o)
		{
			checked
			{
				bool b = o.Nested;
				if (b)
				{
					// Columns are read from the temp table d, not from the target p.
					ConnectionSettings5[] a = Connection.GetColumns(d.GetCatalog(), d.GetSchema(), d.GetName(), null);
					string c = null;
					int i0 = a.Length - 1;
					for (int i = 0; i <= i0; i = unchecked(i + 1))
					{
						ConnectionSettings5 j = a[i];
						// A column matches when its GetPassword text equals o.Comment, ignoring
						// case, and either AllowBatch is true or Width is 1. The first match in
						// array order wins.
						bool j0 = !j.AllowBatch() && o.Width != 1 || !StringUtil.EqualsIgnoreCase(j.GetPassword(), o.Comment);
						if (!j0)
						{
							c = j.GetPassword();
							break;
						}
					}
					bool k;
					k = c == null;
					if (k)
					{
						// When no column matches, a DetailedException naming o.Comment is thrown
						// before any change call is made.
						throw new DetailedException("[CDC Destination]", "Cannot find the column: " + o.Comment);
					}
					bool k0 = o.Sortable;
					if (k0)
					{
						Connection.MergeCdcChanges(d, a, c, p, o);
					}
					else
					{
						// Deletes are applied before upserts, in that fixed order.
						Connection.ApplyCdcDeletes(d, a, c, p, o);
						Connection.ApplyCdcUpserts(d, a, c, p, o);
					}
				}
				else
				{
					bool k1 = o.Sortable;
					if (k1)
					{
						Connection.MergeTempTable(d, p, o);
					}
					else
					{
						// The update runs first, then the insert, both reading from the temp table
						// d.
						Connection.UpdateFromTempTable(d, p, o);
						Connection.InsertFromTempTable(d, p, o);
					}
				}
			}
		}
		protected internal override bool RequiresMerge(QueryOptions d)
		{
			bool v;
			v = true;
			return v;
		}
	}
	/// <summary>
	/// Writes rows directly to the target with a command from CreateUpsertCommand. No temp table
	/// and no Interceptor are used, so batches go through the base CommitAdapter.
	/// </summary>
	internal sealed class UpsertWriter : BulkWriterBase
	{
		public UpsertWriter(DataAccessBase d, Logger v, int o) : base(d, v, o)
		{
		}
		public override ResultBuffer Execute(ResultSet d, QualifiedName v, ConnectionSettings5[] o, int[] i, QueryOptions a)
		{
			DbCommand t = null;
			ResultBuffer n = null;
			try
			{
				object c;
				c = Connection.GetSyncRoot();
				bool c0 = false;
				try
				{
					// Monitor.Enter with the lockTaken flag, paired with the finally block, makes
					// sure Exit runs only when the lock was actually acquired.
					Monitor.Enter(c, ref c0);
					t = this.PrepareCommand(v, o, i, out var c2, a);
					QueryOptions q;
					q = a.Clone();
					bool c3;
					// A negative MaxRows becomes 0 here, not the BatchSize-based default that
					// TempTableMergeWriter uses.
					c3 = q.MaxRows >= 0;
					if (!c3)
					{
						q.MaxRows = 0;
					}
					bool c4;
					c4 = true;
					try
					{
						SchemaUtilities.BeginTransaction(Connection, false, a.Enabled, LogWriter);
						try
						{
							Connection.DisableIndexesBeforeWrite(v, a);
							n = WriteBatch(t, c2, d, o, i, q);
						}
						finally
						{
							Connection.RestoreIndexesAfterWrite(v, a);
						}
						SchemaUtilities.CommitTransaction(Connection, false, a.Enabled, LogWriter);
					}
					catch (Exception exception)
					{
						Exception w1;
						w1 = exception;
						SchemaUtilities.RollbackTransaction(Connection, false, a.Enabled, LogWriter, w1);
						throw;
					}
					finally
					{
						SchemaUtilities.DoNothing(Connection, c4);
					}
				}
				finally
				{
					bool c5 = c0;
					if (c5)
					{
						Monitor.Exit(c);
					}
				}
			}
			finally
			{
				bool c6 = t != null;
				if (c6)
				{
					t.Dispose();
				}
			}
			bool c7 = n == null;
			if (c7)
			{
				n = new ResultBuffer();
			}
			return n;
		}
		/// <summary>
		/// Returns null. The PrepareCommand override below gets its command from
		/// CreateUpsertCommand and never calls this method.
		/// </summary>
		protected internal override string BuildCommandText(QualifiedName j, ConnectionSettings5[] i, int[] a, QueryOptions d)
		{
			string o = null;
			return o;
		}
		/// <summary>
		/// The DataTable handed back in o is the one created by CreateUpsertCommand, so batches
		/// take the shape the upsert command expects.
		/// </summary>
		protected internal override DbCommand PrepareCommand(QualifiedName a, ConnectionSettings5[] q, int[] v, out DataTable o, QueryOptions d)
		{
			bool j = LogWriter != null;
			if (j)
			{
				LogWriter.Log(4, LogEntry.SqlTranscriptLog.WithPrefix(Connection.GetLogName()), "Preparing upsert statement.");
			}
			DbCommand i;
			i = Connection.CreateUpsertCommand(a, q, v, out var d0);
			o = d0;
			return i;
		}
		/// <summary>
		/// Rows are added through the connection rather than through DataTable.Rows.Add.
		/// </summary>
		protected internal override void AddRow(DataTable j, object[] i)
		{
			Connection.AddRow(j, i);
		}
	}
	/// <summary>
	/// Inserts straight into the target table. It uses bulk copy when CreateBulkCopy returns an
	/// object, and otherwise falls back to the base adapter path.
	/// </summary>
	internal sealed class BulkInsertWriter : BulkWriterBase
	{
		public BulkInsertWriter(DataAccessBase d, Logger v, int o) : base(d, v, o)
		{
		}
		public override ResultBuffer Execute(ResultSet d, QualifiedName v, ConnectionSettings5[] o, int[] i, QueryOptions a)
		{
			DbCommand t = null;
			ResultBuffer n = null;
			try
			{
				object c;
				c = Connection.GetSyncRoot();
				bool c0 = false;
				try
				{
					Monitor.Enter(c, ref c0);
					t = this.PrepareCommand(v, o, i, out var c2, a);
					QueryOptions q;
					q = a.Clone();
					bool c3;
					c3 = q.MaxRows >= 0;
					if (!c3)
					{
						q.MaxRows = 0;
					}
					this.Interceptor = Connection.CreateBulkCopy(a);
					bool c4;
					c4 = this.Interceptor != null;
					if (c4)
					{
						// Bulk copy targets v directly, with column mappings taken from
						// SelectByIndexes(o, i).
						this.Interceptor.SetDestinationTable(v);
						this.Interceptor.SetColumnMappings(SchemaUtilities.SelectByIndexes(o, i));
						bool j8;
						j8 = LogWriter != null;
						if (j8)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}", this.Interceptor.GetName());
						}
					}
					bool c5;
					c5 = true;
					try
					{
						SchemaUtilities.BeginTransaction(Connection, false, a.Enabled, LogWriter);
						try
						{
							Connection.DisableIndexesBeforeWrite(v, a);
							n = WriteBatch(t, c2, d, o, i, q);
						}
						finally
						{
							Connection.RestoreIndexesAfterWrite(v, a);
						}
						SchemaUtilities.CommitTransaction(Connection, false, a.Enabled, LogWriter);
					}
					catch (Exception exception)
					{
						Exception w1;
						w1 = exception;
						SchemaUtilities.RollbackTransaction(Connection, false, a.Enabled, LogWriter, w1);
						throw;
					}
					finally
					{
						SchemaUtilities.DoNothing(Connection, c5);
					}
				}
				finally
				{
					bool c6 = c0;
					if (c6)
					{
						Monitor.Exit(c);
					}
				}
			}
			finally
			{
				bool c7 = t != null;
				if (c7)
				{
					t.Dispose();
				}
			}
			bool c8 = n == null;
			if (c8)
			{
				n = new ResultBuffer();
			}
			return n;
		}
		protected internal override string BuildCommandText(QualifiedName a, ConnectionSettings5[] o, int[] j, QueryOptions d)
		{
			ItemList2<SqlNode> i;
			i = new ItemList2<SqlNode>();
			for (int i0 = 0; i0 < o.Length; i0 = checked(i0 + 1))
			{
				bool j0 = j[i0] == -1;
				if (!j0)
				{
					i.Add(new ColumnExpression(o[j[i0]].GetPassword(), new ValueExpression("@p" + (i0 + 1))));
				}
			}
			SqlLiteralValue m;
			m = new SqlLiteralValue(null);
			m.SetTable(a);
			m.SetValues(i);
			string b0;
			b0 = Connection.RenderQuery(m);
			return b0;
		}
		protected internal override ResultBuffer CommitAdapter(DbDataAdapter o, DbTransaction j, DataTable d)
		{
			bool b = this.Interceptor != null;
			if (!b)
			{
				return base.CommitAdapter(o, j, d);
			}
			try
			{
				ResultBuffer i;
				i = new ResultBuffer();
				this.Interceptor.SetTransaction(j);
				this.Interceptor.WriteToServer(d);
				i.Count = d.Rows.Count;
				return i;
			}
			finally
			{
				d.Rows.Clear();
			}
		}
		protected internal override void AddRow(DataTable j, object[] i)
		{
			j.Rows.Add(i);
		}
	}
	/// <summary>
	/// Loads rows into a freshly prepared temp table, then, in a separate transaction, renames or
	/// copies that table into the target and removes the temp name.
	/// </summary>
	internal sealed class TempTableInsertWriter : BulkWriterBase
	{
		public TempTableInsertWriter(DataAccessBase d, Logger v, int o) : base(d, v, o)
		{
		}
		public override ResultBuffer Execute(ResultSet d, QualifiedName v, ConnectionSettings5[] o, int[] i, QueryOptions a)
		{
			DbCommand t = null;
			ResultBuffer n = null;
			// The name is derived the same way as in the merge writer, but before the lock and the
			// try block, and it is not passed through QualifyName.
			string c = a.Template;
			bool c0 = !StringUtil.HasText(c);
			if (c0)
			{
				c = "evdefen_d_temp";
			}
			QualifiedName d0;
			d0 = null;
			string i0;
			bool j = !StringUtil.HasText(v.GetSchema());
			if (j)
			{
				i0 = v.GetName() + "_" + c;
			}
			else
			{
				i0 = v.GetSchema() + "_" + v.GetName() + "_" + c;
			}
			d0 = QualifiedName.BeginWithParts(v.GetCatalog(), v.GetSchema(), i0).Build();
			try
			{
				bool k = LogWriter != null;
				if (k)
				{
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", v.BuildQualifiedName('[', ']'));
				}
				object c_;
				c_ = Connection.GetSyncRoot();
				bool c1 = false;
				try
				{
					Monitor.Enter(c_, ref c1);
					bool k0;
					k0 = true;
					try
					{
						SchemaUtilities.BeginTransaction(Connection, true, a.Enabled, LogWriter);
						// PrepareTempTable may return a different name, and that name replaces d0
						// for every later step.
						d0 = PrepareTempTable(v, d0, o, true, a);
						SchemaUtilities.CommitTransaction(Connection, true, a.Enabled, LogWriter);
					}
					catch (Exception exception)
					{
						Exception l0;
						l0 = exception;
						SchemaUtilities.RollbackTransaction(Connection, true, a.Enabled, LogWriter, l0);
						throw;
					}
					finally
					{
						SchemaUtilities.DoNothing(Connection, k0);
					}
					t = this.PrepareCommand(d0, o, i, out var d2, a);
					QueryOptions j2;
					j2 = a.Clone();
					bool l1;
					l1 = j2.MaxRows >= 0;
					if (!l1)
					{
						// A negative MaxRows becomes 0, as in the other direct writers.
						j2.MaxRows = 0;
					}
					this.Interceptor = Connection.CreateBulkCopy(a);
					bool l2;
					l2 = this.Interceptor != null;
					if (l2)
					{
						this.Interceptor.SetDestinationTable(d0);
						this.Interceptor.SetColumnMappings(SchemaUtilities.SelectByIndexes(o, i));
						bool j9;
						j9 = LogWriter != null;
						if (j9)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", this.Interceptor.GetName());
						}
					}
					bool l3;
					l3 = true;
					try
					{
						SchemaUtilities.BeginTransaction(Connection, false, a.Enabled, LogWriter);
						try
						{
							Connection.DisableIndexesBeforeWrite(d0, a);
							n = WriteBatch(t, d2, d, o, i, j2);
						}
						finally
						{
							Connection.RestoreIndexesAfterWrite(d0, a);
						}
						SchemaUtilities.CommitTransaction(Connection, false, a.Enabled, LogWriter);
					}
					catch (Exception exception2)
					{
						Exception l5;
						l5 = exception2;
						SchemaUtilities.RollbackTransaction(Connection, false, a.Enabled, LogWriter, l5);
						throw;
					}
					finally
					{
						SchemaUtilities.DoNothing(Connection, l3);
					}
					bool l6;
					l6 = LogWriter != null;
					if (l6)
					{
						LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", n == null ? "0" : n.Count + "", d0.BuildQualifiedName('[', ']'));
					}
					bool l7;
					l7 = true;
					// Replacing the target and removing the temp table share one transaction
					// opened with true. A failure during removal is only logged, so it does not
					// roll back the replacement.
					try
					{
						SchemaUtilities.BeginTransaction(Connection, true, a.Enabled, LogWriter);
						// The ResultSet's own columns are passed as the source layout that
						// EnsureSchema may use.
						this.ReplaceTargetTable(d0, v, d.GetColumns(), a);
						bool j0;
						j0 = LogWriter != null;
						if (j0)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the table {1}.", n == null ? "0" : n.Count + "", v.BuildQualifiedName('[', ']'));
						}
						bool k1;
						k1 = d0 != null;
						if (k1)
						{
							try
							{
								bool l0;
								// The existence check lets this step pass quietly when no table is
								// left under the temp name.
								l0 = SchemaUtilities.TableExists(Connection, d0);
								if (l0)
								{
									SchemaUtilities.ExecuteCreateTable(Connection, d0);
								}
								bool j1 = LogWriter != null;
								if (j1)
								{
									LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "The temporary table {0} is deleted.", d0.BuildQualifiedName('[', ']'));
								}
							}
							catch (Exception exception3)
							{
								Exception y1;
								y1 = exception3;
								bool j3;
								j3 = LogWriter != null;
								if (j3)
								{
									LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", d0.BuildQualifiedName('[', ']'), StringUtil.GetExceptionMessage(y1));
								}
							}
						}
						SchemaUtilities.CommitTransaction(Connection, true, a.Enabled, LogWriter);
					}
					catch (Exception exception4)
					{
						Exception y2;
						y2 = exception4;
						SchemaUtilities.RollbackTransaction(Connection, true, a.Enabled, LogWriter, y2);
						throw;
					}
					finally
					{
						SchemaUtilities.DoNothing(Connection, l7);
					}
				}
				finally
				{
					bool l8 = c1;
					if (l8)
					{
						Monitor.Exit(c_);
					}
				}
			}
			catch (Exception exception5)
			{
				Exception y3;
				y3 = exception5;
				bool k2;
				k2 = LogWriter != null;
				if (k2)
				{
					// Any failure in preparing, writing or replacing is logged at info level and
					// rethrown. This writer does not remove the temp table on that path.
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil.GetExceptionMessage(y3));
				}
				throw;
			}
			finally
			{
				bool k3;
				k3 = t != null;
				if (k3)
				{
					t.Dispose();
				}
			}
			bool k4;
			k4 = n == null;
			if (k4)
			{
				n = new ResultBuffer();
			}
			return n;
		}
		protected internal override string BuildCommandText(QualifiedName a, ConnectionSettings5[] o, int[] j, QueryOptions d)
		{
			ItemList2<SqlNode> i;
			i = new ItemList2<SqlNode>();
			for (int i0 = 0; i0 < o.Length; i0 = checked(i0 + 1))
			{
				bool j0 = j[i0] == -1;
				if (!j0)
				{
					i.Add(new ColumnExpression(o[j[i0]].GetPassword(), new ValueExpression("@p" + (i0 + 1))));
				}
			}
			SqlLiteralValue m;
			m = new SqlLiteralValue(null);
			m.SetTable(a);
			m.SetValues(i);
			string b0;
			b0 = Connection.RenderQuery(m);
			return b0;
		}
		protected internal override ResultBuffer CommitAdapter(DbDataAdapter o, DbTransaction j, DataTable d)
		{
			bool b = this.Interceptor != null;
			if (!b)
			{
				return base.CommitAdapter(o, j, d);
			}
			try
			{
				ResultBuffer i;
				i = new ResultBuffer();
				this.Interceptor.SetTransaction(j);
				this.Interceptor.WriteToServer(d);
				i.Count = d.Rows.Count;
				return i;
			}
			finally
			{
				d.Rows.Clear();
			}
		}
		protected internal override void AddRow(DataTable j, object[] i)
		{
			j.Rows.Add(i);
		}
		/// <summary>
		/// With d true, any table under the temp name is removed first, and failures there are
		/// logged at verbose level and ignored. The destination's metadata is used only when
		/// UseDestinationMetadata is on and the options don't carry both style flag 1 and write
		/// flag 1. Otherwise Settings.CreateTable builds the table from l.
		/// </summary>
		private QualifiedName PrepareTempTable(QualifiedName j, QualifiedName c, ConnectionSettings5[] l, bool d, QueryOptions o)
		{
			bool f = !d;
			if (!f)
			{
				try
				{
					bool b = SchemaUtilities.TableExists(Connection, c);
					if (b)
					{
						SchemaUtilities.ExecuteCreateTable(Connection, c);
					}
					bool j0 = LogWriter != null;
					if (j0)
					{
						LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "The temporary table {0} was dropped.", c.BuildQualifiedName('[', ']'));
					}
				}
				catch (Exception)
				{
					bool b0 = LogWriter != null;
					if (b0)
					{
						LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Unable to drop the temporary table {0}.", c.BuildQualifiedName('[', ']'));
					}
				}
			}
			// Worked example: UseDestinationMetadata true with style flag 1 and write flag 1 both
			// set makes k false, so CreateTable(c, l, o) runs. With either flag missing, k is true
			// and CreateTempTable is used.
			bool k = Settings.Features.UseDestinationMetadata && (!o.HasStyleFlag(1) || !o.HasWriteFlag(1));
			if (!k)
			{
				Settings.CreateTable(c, l, o);
			}
			else
			{
				c = Connection.CreateTempTable(j, c, true, o);
			}
			bool k0 = LogWriter != null;
			if (k0)
			{
				LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "The temporary table {0} was created.", c.BuildQualifiedName('[', ']'));
			}
			return c;
		}
		/// <summary>
		/// Moves temp table a into target d. k records whether the target already exists with
		/// columns, and decides between copying rows into it and renaming a over it.
		/// </summary>
		private void ReplaceTargetTable(QualifiedName a, QualifiedName d, ConnectionSettings5[] j, QueryOptions q)
		{
			ConnectionSettings5[] c;
			try
			{
				// Any failure while reading the target's columns is treated as the target not
				// existing. An empty column array counts the same way.
				c = Connection.GetColumns(d.GetCatalog(), d.GetSchema(), d.GetName(), null);
			}
			catch (Exception)
			{
				c = null;
			}
			bool k = c != null && c.Length > 0;
			bool k0 = !k;
			if (!k0)
			{
				// With style flag 1 and write flag 1, an existing target goes through
				// ExecuteCreateTable (logged as dropped) and k is cleared, so the rename branch
				// runs below.
				bool k1 = q.HasStyleFlag(1) && q.HasWriteFlag(1);
				if (k1)
				{
					SchemaUtilities.ExecuteCreateTable(Connection, d);
					k = false;
					bool k2 = LogWriter != null;
					if (k2)
					{
						LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Drop table {0}", d.BuildQualifiedName('[', ']'));
					}
				}
				else
				{
					// With style flag 2 and read flag 1, ExecuteDropTable runs (logged as
					// truncate) and k stays true, so rows are copied into the existing target.
					bool k3 = q.HasStyleFlag(2) && q.HasReadFlag(1);
					if (k3)
					{
						SchemaUtilities.ExecuteDropTable(Connection, d);
						bool k4 = LogWriter != null;
						if (k4)
						{
							LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Truncate table {0}", d.BuildQualifiedName('[', ']'));
						}
					}
				}
			}
			// When k is true the existing target is kept: EnsureSchema runs only with style flag
			// 1, then CopyTableData copies rows from a to d. When k is false, because the target
			// was missing, had no columns, could not be read, or was handled above,
			// ExecuteRenameTable is applied from a to d.
			bool k5 = k;
			if (k5)
			{
				bool k6;
				k6 = q.HasStyleFlag(1);
				if (k6)
				{
					Settings.EnsureSchema(d, j, c, q);
				}
				bool k7 = LogWriter != null;
				if (k7)
				{
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Ensure the schema for the table {0}", d.BuildQualifiedName('[', ']'));
				}
				SchemaUtilities.CopyTableData(Connection, a, d);
				bool k8 = LogWriter != null;
				if (k8)
				{
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Copy table rows from table {0} to {1}", a.BuildQualifiedName('[', ']'), d.BuildQualifiedName('[', ']'));
				}
			}
			else
			{
				SchemaUtilities.ExecuteRenameTable(Connection, a, d);
				bool l = LogWriter != null;
				if (l)
				{
					LogWriter.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogName()).WithMessage("[Insert Temporary Table Mode]"), "Rename table {0} to {1}", a.BuildQualifiedName('[', ']'), d.BuildQualifiedName('[', ']'));
				}
			}
		}
	}
}
