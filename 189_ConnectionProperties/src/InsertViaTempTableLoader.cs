/*
 * Loads rows into a temporary table and then moves them into the target. Transfer derives the
 * temporary name from the target's schema, its table and the bdi alias. Holding the Monitor on
 * Session.u(), it runs three bracketed phases: CreateTempTable with flag true, BulkInsert into the
 * temporary table with flag false, and MoveToTargetTable plus temporary table cleanup with flag
 * true. MoveToTargetTable reads the target's columns to choose among the branches logged as drop,
 * truncate, schema check, copy and rename. CommitBatch and AddRow work as in the other bulk
 * loaders, using the Transformer that Transfer set.
 */
namespace ConnectionProperties
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Threading;

	/// <summary>
	/// Summary description for InsertTemporaryTableLoadMode.
	/// </summary>
	internal sealed class InsertViaTempTableLoader : BulkWriterBase
	{
		public InsertViaTempTableLoader(DatabaseMetaDataBase session, ILogSink2 logger, int mode) : base(session, logger, mode)
		{
		}
		public override AlterResult Transfer(QueryResult source, FilterBuilder target_TableName, ColumnInfo[] columns, int[] ordinals, CacheOptions cacheOptions)
		{
			AlterResult result1;
			DbCommand dbCommand = null;
			// When Ak reports true for bdi, the fixed alias below is used instead.
			string table_Alias = cacheOptions.bdi;
			if (StringUtil2.Ak(table_Alias))
			{
				table_Alias = "evdefen_d_temp";
			}

			FilterBuilder temp_TableName = null;
			string name;
			// With schema "sales" and table "Items" the name is "sales_Items_evdefen_d_temp"; when
			// Ak is true for the schema, only the table name and the alias are joined.
			if (StringUtil2.Ak(target_TableName.Q()))
			{
				name = target_TableName.m() + "_" + table_Alias;
			}
			else
			{
				name = target_TableName.Q() + "_" + target_TableName.m() + "_" + table_Alias;
			}
			// The name is built before the try, so a failure here is not logged by the catch
			// further down.
			temp_TableName = FilterBuilder.V(target_TableName.N(), target_TableName.Q(), name).G();
			try
			{
				if (Logger != null)
				{
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", target_TableName.u('[', ']'));
				}

				object syncRoot = Session.u();
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					try
					{
						TempTableHelper.u(Session, true, cacheOptions.x, Logger);
						// dropExisting is true, so CreateTempTable first runs its drop step for
						// this name; the returned name replaces the one computed above.
						temp_TableName = CreateTempTable(target_TableName, temp_TableName, columns, true, cacheOptions);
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
					dbCommand = CreateInsertCommand(temp_TableName, columns, ordinals, out var dataTable, cacheOptions);
					UPz batchSettings = cacheOptions.G();
					// A negative W becomes 0 here, whereas TempTableLoader uses X times 500.
					if (batchSettings.W < 0)
					{
						batchSettings.W = 0;
					}
					// 使用BulkCopy顺序插入
					Transformer = Session.xq(cacheOptions);
					if (Transformer != null)
					{
						Transformer.Mc(temp_TableName);
						Transformer.Mh(TempTableHelper.m(columns, ordinals));
						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}",
								Transformer.sb());
						}
					}

					try
					{
						TempTableHelper.u(Session, false, cacheOptions.x, Logger);
						try
						{
							Session.Jq(temp_TableName, cacheOptions);
							// Jq and Jx bracket only the temporary table; the target is not
							// touched until MoveToTargetTable.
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

					if (Logger != null)
					{
						// A null result from BulkInsert is logged as 0 rows.
						Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", result1 == null ? "0" : result1.G + "", temp_TableName.u('[', ']'));
					}

					// 移动临时表到目的表中
					try
					{
						TempTableHelper.u(Session, true, cacheOptions.x, Logger);
						// source.qc() supplies the column list that MoveToTargetTable hands to its
						// schema step.
						MoveToTargetTable(temp_TableName, target_TableName, source.qc(), cacheOptions);

						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the table {1}.",
								result1 == null ? "0" : result1.G + "",
								target_TableName.u('[', ']'));
						}

						if (temp_TableName != null)
						{
							// 删除临时表
							try
							{
								// Cleanup happens only after a successful move, and D is reached
								// only when e reports the temporary name. A failure here is logged
								// at the awy level and swallowed, so it neither skips the w call
								// nor fails the transfer.
								if (TempTableHelper.e(Session, temp_TableName))
								{
									TempTableHelper.D(Session, temp_TableName);
								}

								if (Logger != null)
								{
									Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "The temporary table {0} is deleted.", temp_TableName.u('[', ']'));
								}
							}
							catch (Exception ex)
							{
								if (Logger != null)
									Logger.WriteLog(DatabaseMetaDataBase.awy, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}",
										temp_TableName.u('[', ']'), StringUtil2.IY(ex));
							}
						}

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
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			catch (Exception ex)
			{
				// A failure from any phase is logged once here with its exception text and
				// rethrown unchanged; dbCommand is still disposed in the finally.
				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil2.IY(ex));
				throw;
			}
			finally
			{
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
				// For example, ordinals {1, 0, -1} give column 1's name with @p1 and column 0's
				// name with @p2; the third position adds nothing.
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
					// The count is taken before the finally clears the table, and clearing there
					// empties the table for the next batch whether or not the Transformer calls
					// throw.
					result2.G = table.Rows.Count;
					result = result2;
				}
				finally
				{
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
		/// A failed drop is only logged at the awy level, and creation is still attempted. The
		/// table is built from columns through Options.F when Options.y.Q is false, or when both
		/// w(1) and m(1) hold; otherwise it is built from the target through Session.n, and the
		/// name that call returns is kept.
		/// </summary>
		private FilterBuilder CreateTempTable(FilterBuilder target_TableName, FilterBuilder temp_TableName, ColumnInfo[] columns, bool dropExisting, CacheOptions cacheOptions)
		{
			FilterBuilder result;
			if (dropExisting)
			{
				try
				{
					if (TempTableHelper.e(Session, temp_TableName))
					{
						TempTableHelper.D(Session, temp_TableName);
					}

					if (Logger != null)
						Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "The temporary table {0} was dropped.", temp_TableName.u('[', ']'));
				}
				catch (Exception)
				{
					if (Logger != null)
						Logger.WriteLog(DatabaseMetaDataBase.awy, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Unable to drop the temporary table {0}.", temp_TableName.u('[', ']'));
				}
			}

			if (!Options.y.Q || (cacheOptions.w(1) && cacheOptions.m(1)))
			{
				Options.F(temp_TableName, columns, cacheOptions);
			}
			else
			{
				temp_TableName = Session.n(target_TableName, temp_TableName, true, cacheOptions);
			}

			if (Logger != null)
				Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "The temporary table {0} was created.", temp_TableName.u('[', ']'));
			result = temp_TableName;
			return result;
		}

		private void MoveToTargetTable(FilterBuilder temp_TableName, FilterBuilder target_TableName, ColumnInfo[] columns, CacheOptions cacheOptions)
		{
			// An exception while reading the target's columns is treated like an empty result. A
			// missing or unreadable target therefore sends the rows down the branch logged as a
			// rename.
			ColumnInfo[] existingColumns = null;
			bool targetExists = false;
			try
			{
				existingColumns = Session.W(target_TableName.N(), target_TableName.Q(), target_TableName.m(), null);
			}
			catch (Exception)
			{
				existingColumns = null;
			}
			if (existingColumns != null && existingColumns.Length > 0)
			{
				targetExists = true;
			}
			else
			{
				targetExists = false;
			}
			if (targetExists)
			{
				// When w(1) and m(1) both hold, the target goes through the branch logged as a
				// drop and is then treated as absent, so the rename branch runs. Otherwise w(2)
				// with a(1) takes the branch logged as a truncate, and the target is still treated
				// as present.
				if (cacheOptions.w(1) && cacheOptions.m(1))
				{
					TempTableHelper.D(Session, target_TableName);
					targetExists = false;
					if (Logger != null)
						Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Drop table {0}", target_TableName.u('[', ']'));
				}
				else if (cacheOptions.w(2) && cacheOptions.a(1))
				{
					TempTableHelper.G(Session, target_TableName);
					if (Logger != null)
						Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Truncate table {0}", target_TableName.u('[', ']'));
				}
			}
			if (targetExists)
			{
				// Options.w receives both the wanted columns and those read from the target; it
				// runs only when w(1) holds, though the log line below is written either way.
				if (cacheOptions.w(1))
				{
					Options.w(target_TableName, columns, existingColumns, cacheOptions);
				}
				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Ensure the schema for the table {0}", target_TableName.u('[', ']'));
				// This three-argument D is the step logged as copying rows from the temporary
				// table into the existing target.
				TempTableHelper.D(Session, temp_TableName, target_TableName);
				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Copy table rows from table {0} to {1}", temp_TableName.u('[', ']'), target_TableName.u('[', ']'));
			}
			else
			{
				TempTableHelper.N(Session, temp_TableName, target_TableName);
				if (Logger != null)
					Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Temporary Table Mode]"), "Rename table {0} to {1}", temp_TableName.u('[', ']'), target_TableName.u('[', ']'));
			}
		}
	}
}
