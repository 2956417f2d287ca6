/*
 * Collects everything tracked for one target table and one operation kind: the entries in tracking
 * order, the distinct column names and the temp table holding their rows. BuildCommandText turns
 * this into one statement that reads the temp table into the target.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class BatchGroup
	{
		/// <summary>
		/// The target table name, written into the combined statement.
		/// </summary>
		string sqlKey = null;

		private Dictionary<string, string> columnsTable = new Dictionary<string, string>();
		private ResultList<string> columns = new ResultList<string>();
		string tempTableName = null;
		private int type = 0;

		/// <summary>
		/// Incremented once for each successful temp insert.
		/// </summary>
		private int insertCount = 0;
		private ResultList<BatchEntry> resultsInfo = new ResultList<BatchEntry>();

		public BatchGroup(string sqlKey, string tempTableName, int type)
		{
			this.sqlKey = sqlKey;
			this.tempTableName = tempTableName;
			this.type = type;
		}

		public void AddEntry(BatchEntry resultInfo)
		{
			resultsInfo.Add(resultInfo);
		}

		/// <summary>
		/// Uppercasing makes group lookup case-insensitive: Orders_1#Temp and ORDERS_1#TEMP map to
		/// the same group.
		/// </summary>
		public string GetKey()
		{
			string key = tempTableName;
            string keyUc = key.ToUpper();
			return keyUc;
		}

		public string GetTempTableName()
		{
			return tempTableName;
		}

		public int GetKind()
		{
			return type;
		}

		/// <summary>
		/// The first spelling of a name is kept; later spellings that differ only in case are
		/// dropped.
		/// </summary>
		public void AddColumn(string column)
		{
			string columnUc = column.ToUpper();
			if (! columnsTable.ContainsKey(columnUc)) {
				columnsTable[columnUc] = column;
				columns.Add(column);
			}
		}

		public void IncrementRefCount()
		{
			insertCount++;
		}

		/// <summary>
		/// For example, an insert group for Orders with columns A and B gives INSERT INTO [Orders]
		/// ([A], [B]) SELECT [A], [B] FROM [Orders_1#Temp]. Any kind other than 1, 2 or 3 throws.
		/// </summary>
		public string BuildCommandText()
		{
			SqlBuilder columnsSb = new SqlBuilder();
			for (int i = 0; i < columns.h(); i++) {
				if (columnsSb.B() > 0) {
					columnsSb.eW(", ");
				}
				columnsSb.eW("[").eW(columns.Ru(i)).eW("]");
			}

			string tempBatchKey = null;
			if (type == 1) { //INSERT
				SqlBuilder sb = new SqlBuilder();
				sb.eW("INSERT INTO [").eW(sqlKey).eW("] (").eW(columnsSb.ToString()).eW(") ");
				sb.eW("SELECT ").eW(columnsSb.ToString()).eW(" FROM [").eW(tempTableName).eW("]");

				tempBatchKey = sb.ToString();
			} else if (type == 2) { //UPDATE
				SqlBuilder sb = new SqlBuilder();
				sb.eW("UPDATE [").eW(sqlKey).eW("] (").eW(columnsSb.ToString()).eW(") ");
				sb.eW("SELECT ").eW(columnsSb.ToString()).eW(" FROM [").eW(tempTableName).eW("]");

				tempBatchKey = sb.ToString();
			} else if (type == 3) { //DELETE
				SqlBuilder sb = new SqlBuilder();
				sb.eW("DELETE FROM [").eW(sqlKey).eW("] "); 
				sb.eW("WHERE EXISTS SELECT ").eW(columnsSb.ToString()).eW(" FROM [").eW(tempTableName).eW("]");
				
				tempBatchKey = sb.ToString();
			}else {
				throw new Exception(ErrorFactory.G("Invalid query [{0}].", sqlKey));
			}

			return tempBatchKey;
		}

		public BatchEntry[] GetEntries()
		{
			BatchEntry[] resInfos = resultsInfo.M(typeof(BatchEntry));
			return resInfos;
		}
	}
}
