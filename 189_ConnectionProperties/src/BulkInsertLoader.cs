/*
 * Loads rows from a QueryResult straight into the target table. Transfer holds the Monitor on the
 * object from Session.u() for the whole load. It builds the insert command and its DataTable,
 * clamps a negative W to 0, and stores whatever Session.xq returns as Transformer. It then runs
 * BulkInsert between Session.Jq and Session.Jx, inside the TempTableHelper u, w, R and X bracket
 * with flag false. CommitBatch reads the Transformer that Transfer stored: when it is set, each
 * batch goes through it, otherwise through the base class.
 */
namespace ConnectionProperties
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Threading;

	/// <summary>
	/// 插入模式
	/// </summary>
	internal sealed class BulkInsertLoader : BulkWriterBase
	{
		public BulkInsertLoader(DatabaseMetaDataBase session, ILogSink2 logger, int mode) : base(session, logger, mode)
		{
		}

		public override AlterResult Transfer(QueryResult source, FilterBuilder target_TableName, ColumnInfo[] columns, int[] ordinals, CacheOptions cacheOptions)
		{
			AlterResult result1 = null;
			DbCommand dbCommand = null;
			try
			{
				object syncRoot = Session.u();
				bool lockTaken = false;
				try
				{
					// Monitor.Enter with ref lockTaken sets the flag only once the lock is held,
					// so the finally below exits only a lock this call owns.
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					dbCommand = CreateInsertCommand(target_TableName, columns, ordinals, out var dataTable, cacheOptions);
					UPz batchSettings = cacheOptions.G();
					if (batchSettings.W < 0)
					{
						batchSettings.W = 0;
					}

					// 使用BulkCopy顺序插入
					Transformer = Session.xq(cacheOptions);
					if (Transformer != null)
					{
						Transformer.Mc(target_TableName);
						Transformer.Mh(TempTableHelper.m(columns, ordinals));
						if (Logger != null)
						{
							Logger.WriteLog(DatabaseMetaDataBase.s, LogCategory.N.Jd(Session.JE()).JA("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}",
								Transformer.sb());
						}
					}

					try
					{
						TempTableHelper.u(Session, false, cacheOptions.x, Logger);
						try
						{
							Session.Jq(target_TableName, cacheOptions);
							result1 = BulkInsert(dbCommand, dataTable, source, columns, ordinals, batchSettings);
						}
						finally
						{
							// Jx sits in a finally so it follows Jq even when BulkInsert throws;
							// the w call after it is reached only on success.
							Session.Jx(target_TableName, cacheOptions);
						}

						TempTableHelper.w(Session, false, cacheOptions.x, Logger);
					}
					catch (Exception ex)
					{
						// Rollback is passed false, the same flag the load began with.
						TempTableHelper.R(Session, false, cacheOptions.x, Logger, ex);
						throw;
					}
					finally
					{
						// X runs on success and failure alike, and it is passed true whatever flag
						// u received.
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
			finally
			{
				if (dbCommand != null)
				{
					dbCommand.Dispose();
				}
			}

			// A null result from BulkInsert becomes an empty AlterResult, so this method never
			// returns null.
			if (result1 == null)
			{
				result1 = new AlterResult();
			}
			return result1;
		}

		protected internal override string BuildStatement(FilterBuilder target_TableName, ColumnInfo[] metadatas, int[] ordinals, CacheOptions cacheOptions)
		{
			ColumnCollection<ColumnEntry> assignments = new ColumnCollection<ColumnEntry>();
			int num = 0;
			while (num < metadatas.Length)
			{
				if (ordinals[num] != -1)
				{
					// Parameter numbers follow the position in ordinals, not the mapped column.
					// For example, ordinals {2, -1, 0} pair column 2's name with @p1 and column
					// 0's name with @p3, and @p2 is skipped.
					assignments.Add(new ComputedColumnInfo(metadatas[ordinals[num]].l(), new ColumnSpec("@p" + (num + 1))));
				}
				num++;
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
					// The count is read before the finally clears the rows, so it reflects this
					// batch alone; clearing in finally leaves the table empty for the next batch
					// even if the Transformer calls throw.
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
	}
}
