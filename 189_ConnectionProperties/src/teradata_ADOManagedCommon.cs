/*
 * Keeps a table's contents safe during a change and puts them back if needed, either by renaming
 * the table aside or by copying its rows into a second table. The backup table has the original's
 * schema and catalog with a fixed suffix on its name. StepFlags switches between BackupStep and
 * RestoreStep, so Backup acts only from the first state and Restore and DropBackupTable only from
 * the second, with each successful step flipping the flag. Every database action runs inside
 * TempTableHelper begin, complete or fail, and release calls.
 */
namespace ConnectionProperties
{
	using System;

	internal abstract class TableBackupOperation
	{
		protected internal DatabaseMetaDataBase Connection;
		protected internal ILogSink2 Logger;
		/// <summary>
		/// Holds BackupStep or RestoreStep and starts at BackupStep.
		/// </summary>
		protected internal int StepFlags;
		/// <summary>
		/// Set by the copy variant's Backup, or lazily by DropBackupTable; the rename variant never
		/// assigns it.
		/// </summary>
		protected internal FilterBuilder BackupTable;
		private bool isSynchronizeSchema;

		public static readonly int BackupStep = 1;
		public static readonly int RestoreStep = 2;

		public abstract void Backup(FilterBuilder table);

		public abstract void Restore(FilterBuilder table);

		public TableBackupOperation(DatabaseMetaDataBase connection, bool isSync, ILogSink2 logger)
		{
			Connection = connection;
			Logger = logger;
			isSynchronizeSchema = isSync;
			StepFlags = BackupStep;
		}

		/// <summary>
		/// Does nothing unless a backup is pending. Errors are logged and swallowed, so a failed
		/// drop returns normally and leaves StepFlags at RestoreStep.
		/// </summary>
		public void DropBackupTable(FilterBuilder table)
		{
			if (!HasStep(RestoreStep))
				return;
			if (BackupTable == null)
				BackupTable = GetBackupTableName(table);
			try
			{
				try
				{
					try
					{
						TempTableHelper.BeginInteraction(Connection, true, isSynchronizeSchema, Logger);
						TempTableHelper.DropTable(Connection, BackupTable);
						TempTableHelper.CompleteInteraction(Connection, true, isSynchronizeSchema, Logger);
					}
					catch (Exception ex)
					{
						TempTableHelper.FailInteraction(Connection, true, isSynchronizeSchema, Logger, ex);
						throw;
					}
				}
				finally
				{
					TempTableHelper.ReleaseInteraction(Connection, true);
				}
				// Reached only when the drop succeeded.
				this.StepFlags = BackupStep;
			}
			catch (Exception ex)
			{
				if (this.Logger != null)
				{
					object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
					Logger.WriteLog(2, LogCategory.General.For(Connection.GetProviderName()), "Unable to drop the backup table of '{0}'. Error: {1}", group);
				}
			}
		}

		public bool HasStep(int step)
		{
			// A bit test: with StepFlags = 2, HasStep(1) computes 1 & 2 = 0 and returns false.
			return (step & this.StepFlags) > 0;
		}

		protected internal static FilterBuilder GetBackupTableName(FilterBuilder table)
		{
			// For a table named orders, the backup is orders_evdefen_backup_table_ in the same
			// schema and catalog.
			string name = table.GetName() + "_evdefen_backup_table_";
			FilterBuilder obj = FilterBuilder.Create(table.GetSchema(), table.GetCatalog(), name).ParseFullName();
			return obj;
		}
	}

	/// <summary>
	/// Backs up by renaming the table to the backup name, and restores by dropping the table and
	/// renaming the backup back.
	/// </summary>
	internal sealed class RenameBackupOperation : TableBackupOperation
	{
		private bool isSync;

		public RenameBackupOperation(DatabaseMetaDataBase connection, bool isSync, ILogSink2 logger)
			: base(connection, isSync, logger)
		{
			this.isSync = isSync;
		}

		public override void Backup(FilterBuilder table)
		{
			if (!HasStep(BackupStep))
				return;
			FilterBuilder backupTable = GetBackupTableName(table);
			try
			{
				try
				{
					TempTableHelper.BeginInteraction(Connection, true, this.isSync, Logger);
					try
					{
						// Any table already holding the backup name is dropped first; a failure is
						// logged at level 5 and ignored, so the rename still runs.
						TempTableHelper.DropTable(Connection, backupTable);
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(5, LogCategory.General.For(Connection.GetProviderName()), "Unable to drop the table '{0}' for backup. Error: {1}", group);
						}
					}
					try
					{
						TempTableHelper.RenameTable(Connection, table, backupTable);
						// RestoreStep is set only after the rename succeeds, so after a failed
						// rename Backup can run again.
						this.StepFlags = RestoreStep;
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(2, LogCategory.General.For(Connection.GetProviderName()).WithTag("[Insert Temporary Table Mode]"),
								"Unable to rename the table '{0}' for backup. Error: {1}", group);
						}
						throw;
					}
					TempTableHelper.CompleteInteraction(Connection, true, this.isSync, Logger);
				}
				catch (Exception ex)
				{
					TempTableHelper.FailInteraction(Connection, true, this.isSync, Logger, ex);
					throw;
				}
			}
			finally
			{
				TempTableHelper.ReleaseInteraction(Connection, true);
			}
		}

		public override void Restore(FilterBuilder table)
		{
			if (!HasStep(RestoreStep))
				return;
			try
			{
				try
				{
					TempTableHelper.BeginInteraction(Connection, true, this.isSync, Logger);
					try
					{
						// If this drop fails, the backup stays in place and the flag stays
						// RestoreStep, so Restore can be retried.
						TempTableHelper.DropTable(Connection, table);
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(5, LogCategory.General.For(Connection.GetProviderName()), "Unable to drop the table '{0}' for restoration. Error: {1}", group);
						}
						throw;
					}
					FilterBuilder backupTable = GetBackupTableName(table);
					try
					{
						TempTableHelper.RenameTable(Connection, backupTable, table);
						this.StepFlags = BackupStep;
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(2, LogCategory.General.For(Connection.GetProviderName()),
								"Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", group);
						}
						throw;
					}
					TempTableHelper.CompleteInteraction(Connection, true, this.isSync, Logger);
				}
				catch (Exception ex)
				{
					TempTableHelper.FailInteraction(Connection, true, this.isSync, Logger, ex);
					throw;
				}
			}
			finally
			{
				TempTableHelper.ReleaseInteraction(Connection, true);
			}
		}
	}

	/// <summary>
	/// Backs up by creating a copy table and copying rows into it; restores by clearing the
	/// original, copying the rows back and dropping the backup.
	/// </summary>
	internal sealed class CopyBackupOperation : TableBackupOperation
	{
		private bool isSync;

		public CopyBackupOperation(DatabaseMetaDataBase connection, bool isSync, ILogSink2 logger)
			: base(connection, isSync, logger)
		{
			this.isSync = isSync;
		}

		public override void Backup(FilterBuilder table)
		{
			if (!HasStep(BackupStep))
				return;
			BackupTable = GetBackupTableName(table);
			try
			{
				try
				{
					TempTableHelper.BeginInteraction(Connection, true, this.isSync, Logger);
					try
					{
						// The returned table reference replaces the computed name, and Restore and
						// DropBackupTable use it.
						BackupTable = Connection.CopyTable(table, BackupTable, true, null);
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(2, LogCategory.General.For(Connection.GetProviderName()), "Unable to create the backup table of the '{0}' for backup. Error: {1}", group);
						}
						throw;
					}
					try
					{
						TempTableHelper.CopyRows(Connection, table, BackupTable);
						// Set only after both the table creation and the row copy succeed.
						this.StepFlags = RestoreStep;
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(2, LogCategory.General.For(Connection.GetProviderName()), "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", group);
						}
						throw;
					}
					TempTableHelper.CompleteInteraction(Connection, true, this.isSync, Logger);
				}
				catch (Exception ex)
				{
					TempTableHelper.FailInteraction(Connection, true, this.isSync, Logger, ex);
					throw;
				}
			}
			finally
			{
				TempTableHelper.ReleaseInteraction(Connection, true);
			}
		}

		public override void Restore(FilterBuilder table)
		{
			if (!HasStep(RestoreStep))
				return;
			try
			{
				try
				{
					TempTableHelper.BeginInteraction(Connection, true, this.isSync, Logger);
					try
					{
						// The original table is kept and only its rows are removed before the
						// backup rows are copied in.
						TempTableHelper.ClearTable(Connection, table);
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(2, LogCategory.General.For(Connection.GetProviderName()), "Unable to clear rows of the original table '{0}'. Error: {1}", group);
						}
						throw;
					}
					try
					{
						TempTableHelper.CopyRows(Connection, BackupTable, table);
						// Called while StepFlags is still RestoreStep, so the drop goes ahead; its
						// own errors are logged rather than thrown.
						this.DropBackupTable(table);
						this.StepFlags = BackupStep;
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							object[] group = new object[2] { table.GetFullName(), StringUtil2.GetMessage(ex) };
							Logger.WriteLog(2, LogCategory.Critical.For(Connection.GetProviderName()),
								"Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", group);
						}
						throw;
					}
					TempTableHelper.CompleteInteraction(Connection, true, this.isSync, Logger);
				}
				catch (Exception ex)
				{
					TempTableHelper.FailInteraction(Connection, true, this.isSync, Logger, ex);
					throw;
				}
			}
			finally
			{
				TempTableHelper.ReleaseInteraction(Connection, true);
			}
		}
	}
}
