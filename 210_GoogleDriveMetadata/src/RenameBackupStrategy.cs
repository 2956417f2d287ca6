/*
 * Backs up a table by renaming it to its backup name, and restores it by dropping whatever holds
 * the original name and renaming the backup back. createdBackupTable is never set in this class,
 * so both methods and DropBackupTable use GetBackupTableName.
 */
using System;

namespace GoogleDrive.Metadata
{
	internal sealed class RenameBackupStrategy : BackupStrategy
	{
		public RenameBackupStrategy(DatabaseSession session, TransferLogger logger)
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
				// Clears any table left under the backup name; a failure is logged at level 5 and
				// ignored so the rename below still runs.
				SqlCommandHelper.DropTable(provider, backupTable);
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(5, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for backup. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
			}
			try
			{
				SqlCommandHelper.RenameTable(provider, table, backupTable);
				enabledSteps = StepRestore;
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to rename the table '{0}' for backup. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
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
				// Unlike the drop in Backup, a failure here is rethrown and leaves the mask at
				// StepRestore.
				SqlCommandHelper.DropTable(provider, table);
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(5, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for restoration. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
				throw;
			}
			QualifiedName backupTable = BackupStrategy.GetBackupTableName(table);
			try
			{
				SqlCommandHelper.RenameTable(provider, backupTable, table);
				enabledSteps = StepBackup;
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
				throw;
			}
		}
	}
}
