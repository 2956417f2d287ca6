/*
 * LogMiner source whose rows carry an activity flag and commit time instead of a deleted flag.
 * ReadChanges wraps the base reader in SyncColumnResultSet, which describes the trailing columns
 * as _cdatasync_active and _cdatasync_start and adds _cdatasync_end. BuildMineQuery keeps the base
 * shape of the last change per primary key, but ends the select list with the two columns
 * SyncColumnResultSet relies on by position.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class SyncLogMinerSource : LogMinerSourceBase
	{
		#region Methods

        public SyncLogMinerSource(RealDbConnectionBase b) : base(b)
	    {
	    }

		public override DbConnection2 ReadChanges(ConnectionHandle b, DataValueCollection c)
		{
			// The cast holds because the base ReadChanges returns a SyncColumnMapper on every path
			// that does not throw.
			var auQuery = (SyncColumnMapper)base.ReadChanges(b, c);
			var result = new SyncColumnResultSet(auQuery);
			return result;
		}

		public override string BuildMineQuery(string table_owner2, string table_name3, ColumnList<ColumnBase> forClauseField, IndexDefinition[] primaryKeyColumns)
		{
			table_owner2 = EscapeLiteral(table_owner2);
			table_name3 = EscapeLiteral(table_name3);
			string s1 = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND "+LogMinerSourceBase.ScnColumnName+" > ?";
			var stringBuilder = new TextBuilder();
			stringBuilder.NV("SELECT ").NV(LogMinerSourceBase.ScnColumnName).NV(", ");
			for (int i = 0; i < forClauseField.C(); i++)
			{
				stringBuilder.NV(forClauseField.t(i).h());
				if (i != forClauseField.C() - 1)
				{
					stringBuilder.NV(", ");
				}
			}
			// These two must stay last, because SyncColumnResultSet redefines the final two
			// descriptors by position.
			stringBuilder.NV(" ,").NV("_cdatasync_active").NV(", ");
			stringBuilder.NV("_cdatasync_start");
			stringBuilder.NV(" FROM (");
			stringBuilder.NV("SELECT ").NV(LogMinerSourceBase.ScnColumnName);
			// The inverse of LogMinerSource's deleted flag: 0 for a DELETE, 1 for inserts and
			// updates.
			stringBuilder.NV(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
			stringBuilder.NV("_cdatasync_active").NV(", ");
			stringBuilder.NV("SEQUENCE#, ");
			// COMMIT_TIMESTAMP is turned into text of the form yyyy-mm-ddTHH24:MI:SS and read back
			// with TO_UTC_TIMESTAMP_TZ as the row's start time.
			stringBuilder.NV("TO_UTC_TIMESTAMP_TZ(TO_CHAR(COMMIT_TIMESTAMP,'yyyy-mm-dd\"T\"HH24:MI:SS')) AS _cdatasync_start").NV(", ");
			for (int j = 0; j < forClauseField.C(); j++)
			{
				stringBuilder.NV("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				// Owner, table and column are upper-cased inside the MINE_VALUE path, while the
				// alias after END AS keeps the field's own case so the outer select list still
				// matches it.
				stringBuilder.NV("'").NV(table_owner2.ToUpper()).NV(".").NV(table_name3.ToUpper()).NV(".").NV(forClauseField.t(j).h().ToUpper()).NV("') ");
				stringBuilder.NV("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				stringBuilder.NV("'").NV(table_owner2.ToUpper()).NV(".").NV(table_name3.ToUpper()).NV(".").NV(forClauseField.t(j).h().ToUpper()).NV("') ");
				stringBuilder.NV("END AS ").NV(forClauseField.t(j).h());
				if (j != forClauseField.C() - 1)
				{
					stringBuilder.NV(", ");
				}
			}
			stringBuilder.NV(StringUtil.mw(s1, table_owner2, table_name3));
			stringBuilder.NV(") subQuery1 RIGHT JOIN (");
			stringBuilder.NV("SELECT ").NV(LogMinerSourceBase.ScnColumnName).NV(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
			stringBuilder.NV("SELECT ").NV(LogMinerSourceBase.ScnColumnName).NV(", SEQUENCE#, ");
			stringBuilder.NV("ROW_NUMBER() OVER(PARTITION BY ");
			for (int k = 0; k < primaryKeyColumns.Length; k++)
			{
				stringBuilder.NV(primaryKeyColumns[k].GetComment());
				if (k != primaryKeyColumns.Length - 1)
				{
					stringBuilder.NV(",");
				}
			}
			stringBuilder.NV(" ORDER BY ").NV(LogMinerSourceBase.ScnColumnName).NV(" desc, SEQUENCE# desc) AS _INDEX FROM (");
			stringBuilder.NV("SELECT ").NV(LogMinerSourceBase.ScnColumnName).NV(", SEQUENCE#, ");
			for (int l = 0; l < primaryKeyColumns.Length; l++)
			{
				stringBuilder.NV("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				// Key columns are upper-cased the same way in the path but keep their case in the
				// alias that PARTITION BY refers to.
				stringBuilder.NV("'").NV(table_owner2.ToUpper()).NV(".").NV(table_name3.ToUpper()).NV(".").NV(primaryKeyColumns[l].GetComment().ToUpper()).NV("') ");
				stringBuilder.NV("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				stringBuilder.NV("'").NV(table_owner2.ToUpper()).NV(".").NV(table_name3.ToUpper()).NV(".").NV(primaryKeyColumns[l].GetComment().ToUpper()).NV("') ");
				stringBuilder.NV("END AS ").NV(primaryKeyColumns[l].GetComment());
				if (l != primaryKeyColumns.Length - 1)
				{
					stringBuilder.NV(", ");
				}
			}
			stringBuilder.NV(StringUtil.mw(s1, table_owner2, table_name3));
			stringBuilder.NV(")) WHERE _INDEX = 1");
			stringBuilder.NV(") subQuery2 ON subQuery1.").NV(LogMinerSourceBase.ScnColumnName).NV("  = subQuery2.LAST_SCN");
			stringBuilder.NV(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
			var result = stringBuilder.ToString();
			return result;
		}
		#endregion
	}
}
