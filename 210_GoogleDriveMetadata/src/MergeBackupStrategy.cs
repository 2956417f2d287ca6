/*
 * Backs up a table by creating a separate backup table and carrying the rows into it, and restores
 * the table by clearing the original and carrying the rows back. Backup records the name that
 * provider.wL returns in createdBackupTable, so Restore and DropBackupTable address that table.
 * Each failure is logged and rethrown.
 */
using System;

namespace GoogleDrive.Metadata
{
	internal sealed class MergeBackupStrategy : BackupStrategy
	{
		public MergeBackupStrategy(DatabaseSession session, TransferLogger logger)
			: base(session, logger)
		{
		}

		public override void Backup(QualifiedName table) {
			if (!IsStepEnabled(StepBackup))
			{
				return;
			}
			QualifiedName backupTable = BackupStrategy.GetBackupTableName(table);
			try
			{
				backupTable = this.provider.wL(table, backupTable, true, null);
				// Recorded right away; if the step below fails, the mask stays at StepBackup, so
				// Restore and DropBackupTable both return early.
				createdBackupTable = backupTable;
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
				throw;
			}
			try
			{
				// A failure here is logged as merging the original table into the backup table;
				// Restore is allowed only after this succeeds.
				SqlCommandHelper.CreateIndex(provider, table, backupTable);
				enabledSteps = StepRestore;
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
				throw;
			}
		}

		public override void Restore(QualifiedName table) {
			if (!IsStepEnabled(StepRestore))
			{
				return;
			}
			try
			{
				SqlCommandHelper.TruncateTable(provider, table);
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to clear rows of the original table '{0}'. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
				throw;
			}
			QualifiedName backupTable = createdBackupTable ?? BackupStrategy.GetBackupTableName(table);
			try
			{
				SqlCommandHelper.CreateIndex(provider, backupTable, table);
				// Must run before enabledSteps changes: DropBackupTable returns early unless
				// StepRestore is still set. It logs rather than throws, so a failed drop never
				// reaches the catch below.
				DropBackupTable(table);
				enabledSteps = StepBackup;
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
				throw;
			}
		}

	}
}
