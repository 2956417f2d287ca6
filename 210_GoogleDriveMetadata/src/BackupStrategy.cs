/*
 * Holds the state both backup strategies share: the session, the logger, the backup table name and
 * a step bitmask that makes Backup and Restore alternate. A subclass's Backup sets the mask to
 * StepRestore on success, and Restore or DropBackupTable set it back to StepBackup. Until that
 * happens, a repeated Backup returns at once.
 */
using System;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
	internal abstract class BackupStrategy
	{
		public static readonly int StepBackup = 1;
		public static readonly int StepRestore = 2;
		/// <summary>
		/// Bitmask of the step allowed next; it starts at StepBackup.
		/// </summary>
		protected internal int enabledSteps;

		protected internal DatabaseSession provider;
		protected internal TransferLogger logger;

		// The name a backup table was created under, when the strategy creates one; null uses the
		// name from GetBackupTableName.
		protected internal QualifiedName createdBackupTable;

		public BackupStrategy(DatabaseSession session, TransferLogger logger) {
			provider = session;
			this.logger = logger;
			enabledSteps = StepBackup;
		}

		protected internal static QualifiedName GetBackupTableName(QualifiedName table) {
			// Example: a table whose N() is "Files" gets the backup name
			// "Files(evdefen_backup_table)", with m() and A() copied unchanged.
			return new QualifiedName(table.m(), table.A(), table.N() + "(evdefen_backup_table)");
		}

		public void DropBackupTable(QualifiedName table) {
			if (!IsStepEnabled(StepRestore))
			{
				return;
			}
			QualifiedName backupTable = createdBackupTable ?? BackupStrategy.GetBackupTableName(table);
			try
			{
				SqlCommandHelper.DropTable(provider, backupTable);
				// A failed drop leaves StepRestore set; the error is logged, not thrown.
				enabledSteps = StepBackup;
			}
			catch (System.Exception error)
			{
				if (logger != null)
				{
					logger.I(2, "", "[" + provider.hw() + "|Q-Id]\t[{2}|{3}] Unable to drop the backup table of '{0}'. Error: {1}", new string[] { table.V(), TextUtility.nL(error), "SQL ", "Transc" }, "SQL ", "Transc");
				}
			}
		}

		public bool IsStepEnabled(int step) {
			return (step & this.enabledSteps) > 0;
		}

		public abstract void Backup(QualifiedName table);
		public abstract void Restore(QualifiedName table);
	}
}
