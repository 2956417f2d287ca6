/*
 * Collects one group of queued batch statements that share a target table, a temporary table and a
 * command type. For each queued row it keeps the ReaderState and the distinct column names seen,
 * then builds one set-based SQL statement that moves the temp table's rows into the target table.
 * BatchManager creates and keys these objects by GetNormalizedKey, fills them as statements are
 * enqueued, and calls BuildSql and GetResults at commit.
 */
using System;

namespace DataProvider
{
	internal class BatchCommand
	{
		public BatchCommand(string tableName, string tempTableName, int commandType)
		{
			this.tableName = tableName;
			this.tempTableName = tempTableName;
			this.commandType = commandType;
		}

		public void AddResult(ReaderState state)
		{
			this.results.Add(state);
		}

		/// <summary>
		/// The key is the temp table name upper-cased, so "[t@INSERT#Temp]" and "[T@insert#Temp]"
		/// share one command.
		/// </summary>
		public string GetNormalizedKey()
		{
			string text = this.tempTableName;
			string result = text.ToUpper();
			return result;
		}

		public string GetTempTableName()
		{
			string text = this.tempTableName;
			return text;
		}

		public int GetCommandType()
		{
			int num = this.commandType;
			return num;
		}

		/// <summary>
		/// Column names are deduplicated without regard to case, and the first spelling seen is
		/// kept. Order of first appearance fixes the column order in BuildSql. For example, "Name"
		/// followed by "NAME" stores only "Name".
		/// </summary>
		public void AddColumn(string name)
		{
			string text = name.ToUpper();
			bool flag = !this.columnKeys.ContainsKey(text);
			if (flag)
			{
				this.columnKeys.Replace(text, name);
				this.columns.Add(name);
			}
		}

		public void MarkCommitted()
		{
			this.commitCount++;
		}

		/// <summary>
		/// Joins the collected columns as "[A], [B]" and picks a template by commandType 1 to 4;
		/// any other value throws. For example, columns A and B with type 1 give "INSERT INTO [t]
		/// ([A], [B]) SELECT [A], [B] FROM [t@INSERT#Temp]".
		/// </summary>
		public string BuildSql()
		{
			TextBuilder columnList = new TextBuilder();
			for (int i = 0; i < this.columns.GetCount(); i++)
			{
				// A separator is written only once the builder already holds a column, so the list
				// never starts with a comma.
				bool flag = columnList.GetLength() > 0;
				if (flag)
				{
					columnList.Append(", ");
				}
				columnList.Append("[").Append(this.columns.GetAt(i)).Append("]");
			}
			bool isType = this.commandType == 1;
			string text;
			if (isType)
			{
				TextBuilder sql = new TextBuilder();
				sql.Append("INSERT INTO ").Append(this.tableName).Append(" (").Append(columnList.ToString()).Append(") ");
				sql.Append("SELECT ").Append(columnList.ToString()).Append(" FROM ").Append(this.tempTableName);
				text = sql.ToString();
			}
			else
			{
				isType = (this.commandType == 2);
				if (isType)
				{
					TextBuilder sql = new TextBuilder();
					sql.Append("UPDATE ").Append(this.tableName).Append(" (").Append(columnList.ToString()).Append(") ");
					sql.Append("SELECT ").Append(columnList.ToString()).Append(" FROM ").Append(this.tempTableName);
					text = sql.ToString();
				}
				else
				{
					isType = (this.commandType == 3);
					if (isType)
					{
						TextBuilder sql = new TextBuilder();
						sql.Append("DELETE FROM ").Append(this.tableName).Append(" ");
						sql.Append("WHERE EXISTS SELECT ").Append(columnList.ToString()).Append(" FROM ").Append(this.tempTableName);
						text = sql.ToString();
					}
					else
					{
						isType = (this.commandType == 4);
						if (isType)
						{
							TextBuilder sql = new TextBuilder();
							sql.Append("UPSERT INTO ").Append(this.tableName).Append(" (").Append(columnList.ToString()).Append(") ");
							sql.Append("SELECT ").Append(columnList.ToString()).Append(" FROM ").Append(this.tempTableName);
							text = sql.ToString();
						}
						else
						{
							throw new Exception(CacheErrors.Format("Invalid query [{0}].", new object[]
							{
								this.tableName
							}));
						}
					}
				}
			}
			return text;
		}

		public ReaderState[] GetResults()
		{
			ReaderState[] result = this.results.ToArray(typeof(ReaderState));
			return result;
		}

		private string tableName;

		private string tempTableName;

		private int commandType;

		/// <summary>
		/// Maps an upper-cased column name to its original spelling. It serves only as the lookup
		/// set that AddColumn uses to deduplicate.
		/// </summary>
		private TypedHashtable<string, string> columnKeys = new TypedHashtable<string, string>();

		private ItemList<string> columns = new ItemList<string>();

		private int commitCount = 0;

		/// <summary>
		/// States are kept in enqueue order, and ExecuteCommands pairs them by position with rows
		/// read back after the statement runs.
		/// </summary>
		private ItemList<ReaderState> results = new ItemList<ReaderState>();
	}
}
