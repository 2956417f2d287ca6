/*
 * Returns one row for each column of the table named by the query's tablename criterion that
 * carries enumeration values, giving the values, the table name and the column name.
 */
namespace NetSuiteConnector
{
	internal class EnumerationValuesHandler : NetSuiteRequest, IRecordHandler, IResultSink
	{
		public void Execute(ConfigSource config)
		{
			Initialize(config);
			string tableName = TypeMapper.uh(Query.f().tv(), "tablename");
			// An empty or missing tablename produces no rows and no error.
			if (!StringUtil.Ot(tableName))
			{
				// Custom tables are refused before any column definitions are read.
				RecordMetadata tableMetadata = TypeMapper.h(config.nB("connection"), null, null, tableName, true, true);
				if (StringUtil.yV(tableMetadata.go("other:iscustomtable"), false))
				{
					throw ErrorMessages2.CreateException("EnumerationValues", "Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.", new object[0]);
				}
				ColumnDefinition2[] definitions = TypeMapper.b(config, tableName);
				for (int i = 0; i < definitions.Length; i++)
				{
					ColumnDefinition2 definition = definitions[i];
					// Columns without values are skipped, so a table with no enumerated columns
					// yields nothing.
					if (!StringUtil.Ot(definition.go("other:values")))
					{
						string values = definition.go("other:values");
						Context.qY("values", values);
						Context.qY("tablename", definition.G());
						Context.qY("columnname", definition.M());
						Context.Pc();
					}
				}
			}
		}

		public string GetDefaultText()
		{
			string text = "";
			return text;
		}

		public void AddRow(SearchRow row)
		{
			this.PendingRecords.Add(row);
		}
	}
}
