/*
 * Writes rows straight into the target table through a command and DataTable that Session.E
 * prepares. Transfer holds the Monitor on Session.u(), clamps a negative W to 0, and runs
 * BulkInsert between Session.Jq and Jx inside the TempTableHelper bracket with flag false. Unlike
 * the other loaders, Transfer here does not set Transformer. Rows are added through Session.JI
 * instead of DataTable.Rows.Add.
 */
namespace ConnectionProperties
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Threading;

	internal sealed class UpsertLoader : BulkWriterBase
	{
		public UpsertLoader(DatabaseMetaDataBase session, ILogSink2 logger, int mode) : base(session, logger, mode)
		{
		}

		public override AlterResult Transfer(QueryResult source, FilterBuilder target_TableName, ColumnInfo[] columns, int[] ordinals, CacheOptions cacheOptions)
		{
			AlterResult result1 = null;
			DbCommand dbCommand = null;
			try
			{
				object syncRoot = Session.u();
				var lockTaken = false;
				try
				{
					// Because lockTaken is set only once the lock is held, the finally exits only
					// a lock this call owns.
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					dbCommand = CreateInsertCommand(target_TableName, columns, ordinals, out var dataTable, cacheOptions);
					UPz batchSettings = cacheOptions.G();
					if (batchSettings.W < 0)
					{
						batchSettings.W = 0;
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
							// Jx runs even when BulkInsert throws; w below is reached only on
							// success.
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

			// A null result from BulkInsert becomes an empty AlterResult.
			if (result1 == null)
			{
				result1 = new AlterResult();
			}

			return result1;
		}

		protected internal override string BuildStatement(FilterBuilder target_TableName, ColumnInfo[] metadatas, int[] ordinals, CacheOptions cacheOptions)
		{
			// Returns null; the command used by Transfer comes from the CreateInsertCommand
			// override below.
			string text = null;
			return text;
		}

		protected internal override DbCommand CreateInsertCommand(FilterBuilder target_TableName, ColumnInfo[] columns, int[] ordinals, out DataTable dataTable, CacheOptions cacheOptions)
		{
			DbCommand result;
			if (Logger != null)
			{
				Logger.WriteLog(4, LogCategory.DD.Jd(Session.JE()), "Preparing upsert statement.");
			}

			// Session.E also fills the out dataTable, which Transfer passes to BulkInsert along
			// with the command.
			result = Session.E(target_TableName, columns, ordinals, out dataTable);
			return result;
		}

		protected internal override void AddRow(DataTable dataTable, object[] values)
		{
			Session.JI(dataTable, values);
		}
	}
}
