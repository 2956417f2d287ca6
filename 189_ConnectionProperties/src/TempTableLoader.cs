/*
 * Loads rows into a temporary table and then merges them into the target; derived classes can
 * replace the merge. Under the Monitor on Session.u(), Transfer names the temporary table and
 * creates it, either from the source's metadata when bdl is set or from the target through
 * Session.n. It fills the table with BulkInsert and calls MergeRows only when rows were written.
 * RequiresMerge supplies the flag for the merge bracket; it is false here and overridden by
 * CdcMergeLoader. Once a name exists, the finally attempts temporary table cleanup, taking the
 * same lock again.
 */
namespace ConnectionProperties
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Threading;

	/// <summary>
	/// Summary description for TemporaryTableLoadMode.
	/// </summary>
	internal class TempTableLoader : BulkWriterBase
	{
		public TempTableLoader(DatabaseMetaDataBase session, ILogSink2 logger, int mode) : base(session, logger, mode)
		{
		}

		public override AlterResult Transfer(QueryResult source, FilterBuilder target_TableName, ColumnInfo[] columns, int[] ordinals, CacheOptions cacheOptions)
		{
			AlterResult result1 = null;
			DbCommand dbCommand = null;
			FilterBuilder temp_TableName = null;
			try
			{
				if (Logger != null)
				{
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", target_TableName.u('[', ']'));
				}
				object syncRoot = Session.u();
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					string table_Alias = cacheOptions.bdi;
					if (StringUtil2.Ak(table_Alias))
					{
						table_Alias = "evdefen_d_temp";
					}
					string name;
					// The schema is folded into the name only when one is present, e.g. schema
					// "dbo", table "Orders" gives "dbo_Orders_evdefen_d_temp"; without a schema
					// it is "Orders_evdefen_d_temp".
					if (StringUtil2.Ak(target_TableName.Q()))
					{
						name = target_TableName.m() + "_" + table_Alias;
					}
					else
					{
						name = target_TableName.Q() + "_" + target_TableName.m() + "_" + table_Alias;
					}
					temp_TableName = FilterBuilder.V(target_TableName.N(), target_TableName.Q(), name).G();

					// JM receives the composed name, and its result replaces it for every later
					// step.
					temp_TableName = Session.JM(temp_TableName, true);
					if (cacheOptions.bdl)
					{
						// create table schema from source table
						ColumnInfo[] metadatas = TempTableHelper.Q(source.qc(), Session);

						try
						{
							TempTableHelper.u(Session, true, cacheOptions.x, Logger);
							temp_TableName = CreateTempTable(temp_TableName, metadatas, cacheOptions);
							TempTableHelper.w(Session, true, cacheOptions.x, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.R(Session, true, cacheOptions.x, Logger, ex);
							throw;
						}
						finally
						{
							TempTableHelper.X(Session, true);
						}
						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.awy, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", temp_TableName.u('[', ']'));
						}


						// GetSequentialOrdinals maps each source column to itself, so
						// BuildStatement gives every column a parameter and skips none.
						dbCommand = CreateInsertCommand(temp_TableName, metadatas, GetSequentialOrdinals(metadatas), out var dataTable, cacheOptions);
						UPz batchSettings = cacheOptions.G();
						if (batchSettings.W < 0)
						{
							// A negative W becomes X times 500; for example, X = 4 gives 2000. The
							// direct loaders use 0 instead.
							batchSettings.W = batchSettings.X * 500;
						}

						Transformer = Session.xq(cacheOptions);
						if (Transformer != null)
						{
							Transformer.Mc(temp_TableName);
							Transformer.Mh(metadatas);
							if (Logger != null)
							{
								Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", Transformer.sb());
							}
						}

						try
						{
							TempTableHelper.u(Session, false, cacheOptions.x, Logger);
							try
							{
								Session.Jq(temp_TableName, cacheOptions);
								result1 = BulkInsert(dbCommand, dataTable, source, metadatas, GetSequentialOrdinals(metadatas), batchSettings);
							}
							finally
							{
								Session.Jx(temp_TableName, cacheOptions);
							}
							TempTableHelper.w(Session, false, cacheOptions.x, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.R(Session, false, cacheOptions.x, Logger, ex);
							throw;
						}
						finally
						{
							TempTableHelper.X(Session, true);
						}
					}
					else
					{
						// create temporary table like the destination table

						try
						{
							TempTableHelper.u(Session, true, cacheOptions.x, Logger);
							// Session.n is passed the target name, the temporary name and true;
							// the name it returns is kept for all later steps.
							temp_TableName = Session.n(target_TableName, temp_TableName, true, cacheOptions);
							TempTableHelper.w(Session, true, cacheOptions.x, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.R(Session, true, cacheOptions.x, Logger, ex);
							throw;
						}
						finally
						{
							TempTableHelper.X(Session, true);
						}
						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.awy, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", temp_TableName.u('[', ']'));
						}


						// create insert statement, and then insert rows into the temporary table from the source data table
						dbCommand = CreateInsertCommand(temp_TableName, columns, ordinals, out var dataTable, cacheOptions);
						UPz batchSettings = cacheOptions.G();
						if (batchSettings.W < 0)
						{
							batchSettings.W = batchSettings.X * 500;
						}

						Transformer = Session.xq(cacheOptions);
						if (Transformer != null)
						{
							Transformer.Mc(temp_TableName);
							Transformer.Mh(TempTableHelper.m(columns, ordinals));
							if (Logger != null)
							{
								Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", Transformer.sb());
							}
						}

						try
						{
							TempTableHelper.u(Session, false, cacheOptions.x, Logger);
							try
							{
								Session.Jq(temp_TableName, cacheOptions);
								// This branch inserts with the caller's columns and ordinals, so
								// positions marked -1 are left out of the statement.
								result1 = BulkInsert(dbCommand, dataTable, source, columns, ordinals, batchSettings);
							}
							finally
							{
								Session.Jx(temp_TableName, cacheOptions);
							}
							TempTableHelper.w(Session, false, cacheOptions.x, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.R(Session, false, cacheOptions.x, Logger, ex);
							throw;
						}
						finally
						{
							TempTableHelper.X(Session, true);
						}
					}

					if (Logger != null)
					{
						Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", result1 == null ? "0" : result1.G + "", temp_TableName.u('[', ']'));
					}

					// create merge statement, and then merge rows into the destination table
					if (result1 != null && result1.G > 0)
					{
						// Unlike the insert bracket, which passes false, this flag comes from
						// RequiresMerge: false in this class and true in CdcMergeLoader.
						bool useTransaction = RequiresMerge(cacheOptions);
						try
						{
							TempTableHelper.u(Session, useTransaction, cacheOptions.x, Logger);
							MergeRows(temp_TableName, target_TableName, cacheOptions);
							TempTableHelper.w(Session, useTransaction, cacheOptions.x, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.R(Session, useTransaction, cacheOptions.x, Logger, ex);
							throw;
						}
						finally
						{
							TempTableHelper.X(Session, true);
						}
						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", temp_TableName.u('[', ']'), target_TableName.u('[', ']'));
						}
					}
					else
					{
						if (Logger != null)
							Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.");
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}

				if (Logger != null)
				{
					// This is written after the lock is released, and the count is the one
					// BulkInsert reported for the temporary table, not a count from the merge.
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", result1 == null ? "0" : result1.G + "", target_TableName.u('[', ']'));
				}
			}
			catch (Exception ex)
			{
				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil2.IY(ex));
				throw;
			}
			finally
			{
				// temp_TableName is assigned before the table is created, so this cleanup also
				// runs when creation or insertion failed. It reacquires the lock with
				// lock(Session.u()) and brackets the cleanup with flag true. Any failure is logged
				// at the awy level without rethrowing, so an exception from the transfer is not
				// replaced by one from cleanup.
				if (temp_TableName != null)
				{
					// delete the temporary table
					lock (Session.u())
					try
					{
						try
						{
							TempTableHelper.u(Session, true, cacheOptions.x, Logger);
							TempTableHelper.D(Session, temp_TableName);
							TempTableHelper.w(Session, true, cacheOptions.x, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.R(Session, true, cacheOptions.x, Logger, ex);
							throw;
						}
						finally
						{
							TempTableHelper.X(Session, true);
						}
						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "The temporary table {0} is deleted.", temp_TableName.u('[', ']'));
						}
					}
					catch (Exception ex)
					{
						if (Logger != null)
							Logger.WriteLog(DatabaseMetaDataBase.awy, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", temp_TableName.u('[', ']'), StringUtil2.IY(ex));
					}
				}
				// dbCommand is disposed last, after the temporary table cleanup.
				if (dbCommand != null)
				{
					dbCommand.Dispose();
				}
			}

			if (result1 == null)
			{
				result1 = new AlterResult();
			}
			return result1;
		}

		protected internal override string BuildStatement(FilterBuilder target_TableName, ColumnInfo[] metadatas, int[] ordinals, CacheOptions cacheOptions)
		{
			ColumnCollection<ColumnEntry> assignments = new ColumnCollection<ColumnEntry>();
			for (int i = 0; i < metadatas.Length; i++)
			{
				if (ordinals[i] == -1)
				{
					continue;
				}
				// For example, ordinals {2, -1, 0} pair column 2's name with @p1 and column 0's
				// name with @p3; @p2 is not used.
				assignments.Add(new ComputedColumnInfo(metadatas[ordinals[i]].l(), new ColumnSpec("@p" + (i + 1))));
			}

			BatchInsertRequest insertRequest = new BatchInsertRequest((SessionHandle)null);
			insertRequest.fR(target_TableName);
			insertRequest.fn(assignments);
			string text = Session.xA(insertRequest);
			return text;
		}

		protected internal override AlterResult CommitBatch(DbDataAdapter dataAdapter, DbTransaction transaction, DataTable table)
		{
			AlterResult result;
			if (Transformer == null)
			{
				result = base.CommitBatch(dataAdapter, transaction, table);
			}
			else
			{
				try
				{
					AlterResult result2 = new AlterResult();
					Transformer.ME(transaction);
					Transformer.MR(table);
					result2.G = table.Rows.Count;
					result = result2;
				}
				finally
				{
					// Clearing in finally leaves the table empty for the next batch even if the
					// Transformer calls throw; the count above is taken first.
					table.Rows.Clear();
				}
			}
			return result;
		}

		protected internal override void AddRow(DataTable dataTable, object[] values)
		{
			dataTable.Rows.Add(values);
		}

		/// <summary>
		/// The default is false; derived loaders override it to change the flag that Transfer
		/// passes around MergeRows.
		/// </summary>
		protected internal virtual bool RequiresMerge(CacheOptions cacheOptions)
		{
			bool result = false;
			return result;
		}

		protected internal virtual void MergeRows(FilterBuilder temp_TableName, FilterBuilder target_TableName, CacheOptions cacheOptions)
		{
			// E selects Session.Yg and its absence selects Yd; each call gets the temporary name,
			// the target name and the options.
			if (cacheOptions.E)
			{
				Session.Yg(temp_TableName, target_TableName, cacheOptions);
			}
			else
			{
				Session.Yd(temp_TableName, target_TableName, cacheOptions);
			}
		}

		private FilterBuilder CreateTempTable(FilterBuilder temp_TableName, ColumnInfo[] metadatas, CacheOptions cacheOptions)
		{
			FilterBuilder result;
			try
			{
				// A failure in this drop step is logged at awy and ignored, so H is still
				// attempted on the same name.
				if (TempTableHelper.e(Session, temp_TableName))
				{
					TempTableHelper.D(Session, temp_TableName);
				}

				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "The temporary table {0} was dropped.", temp_TableName.u('[', ']'));
			}
			catch (Exception)
			{
				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.awy, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", temp_TableName.u('[', ']'));
			}
			// When bdo is set, Session.xU(false) is passed as the third argument; otherwise an
			// empty string is passed.
			TempTableHelper.H(Session, temp_TableName, metadatas, cacheOptions.bdo ? Session.xU(false) : "", null, cacheOptions);
			if (Logger != null)
				Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Temporary Table Mode]"), "The temporary table {0} was created.", temp_TableName.u('[', ']'));
			result = temp_TableName;
			return result;
		}

		private int[] GetSequentialOrdinals(ColumnInfo[] metadatas)
		{
			// For three columns this yields {0, 1, 2}, and an empty metadata array yields an empty
			// result.
			int[] ints = new int[metadatas.Length];
			for (int i = 0; i < metadatas.Length; i++)
			{
				ints[i] = i;
			}

			int[] result = ints;
			return result;
		}
	}
}
