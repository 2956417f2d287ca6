/*
 * Builds a schema for one table from the live connection's metadata and writes it to the FileName
 * input, reporting result "success". Execute checks the connection constraint, then calls
 * GenerateSchema. GenerateSchema turns off the connection's schema-file generation for the
 * metadata reads and turns it back on afterwards. It renames the table after the target file
 * through ApplyNameOverride and collects "rsdattr:"-prefixed inputs as extra attributes. It then
 * passes everything to ConnectionParser.BuildSchema together with the op names and a simple-names
 * flag. GetDescription returns fixed text listing the inputs and the output.
 */
using System;

namespace DataProviderSettings
{
	internal class CreateSchemaOperation : IPathProvider
	{
		// Method GetDescription
		public string GetDescription()
		{
			string description;
			description = "<rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>\r\n  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>\r\n</rsb:info>";
			return description;
		}

		// Method Execute
		public virtual void Execute(IEntryTree entries)
		{
			// The constraint check runs before any metadata read, so if it throws, nothing is
			// generated or written.
			SageConnection connection = (SageConnection)entries.GetObject("connection");
			connection.CheckConstraint("createschema", "CreateSchema");
			string schema = GenerateSchema(entries);
			KeywordHelper.WriteSchema(entries, schema, entries.GetString("FileName"), false);
			entries.SetValue("result", "success");
			entries.PushOutput();
		}

		// Method GenerateSchema
		private string GenerateSchema(IEntryTree entries)
		{
			// Reads the catalog and schema inputs through NullIfEmpty and the table name as given,
			// then uses them for both the table and column lookups.
			IDataSource connection = (IDataSource)entries.GetObject("connection");
			string catalog = KeywordHelper.NullIfEmpty(entries.GetString("CatalogName"), null);
			string schema = KeywordHelper.NullIfEmpty(entries.GetString("SchemaName"), null);
			string table = entries.GetString("TableName");
			try
			{
				// A failure to set the property is swallowed, so a source that rejects it still
				// has its metadata read.
				connection.SetProperty("_ignore_generateschemafiles", "true");
			}
			catch (Exception)
			{
			}
			TableInfo tableInfo;
			ColumnInfo[] columns;
			try
			{
				tableInfo = ConnectionParser.GetTableInfo(connection, catalog, schema, table, true, false);
				// The schema's table name comes from the file name, not from the table that was
				// read.
				tableInfo = ApplyNameOverride(tableInfo, entries.GetString("FileName"));
				columns = ConnectionParser.GetColumns(connection, catalog, schema, table);
			}
			finally
			{
				try
				{
					// Restores generation once the reads are done, also when they throw.
					connection.SetProperty("_ignore_generateschemafiles", "false");
				}
				catch (Exception)
				{
				}
			}
			IValueTree attributes = entries.CreateValueTree();
			// Each matching input becomes an attribute without its prefix. For example, input
			// "rsdattr:foo" with value "bar" adds attribute "foo" = "bar".
			string[] names = entries.GetInputs().FindNames("rsdattr:*");
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				attributes.Add(StringHelper2.Substring(name, "rsdattr:".Length), entries.GetString(name));
			}
			// Simple names are used only when both the SimplifyNames input and the connection's
			// UseSimpleNames setting parse as true, each defaulting to true. An input of false
			// skips the connection setting entirely.
			bool simplifyNames = KeywordHelper.ParseBool(entries.GetString("SimplifyNames"), true);
			if (simplifyNames)
			{
				simplifyNames = KeywordHelper.ParseBool(connection.GetStringSetting("UseSimpleNames"), true);
			}
			string result = ConnectionParser.BuildSchema(tableInfo, columns, attributes, entries.GetString("GetOp"), entries.GetString("PostOp"), entries.GetString("MergeOp"), entries.GetString("DeleteOp"), entries.GetString("GetDeletedOp"), simplifyNames);
			return result;
		}

		// Method ApplyNameOverride
		public TableInfo ApplyNameOverride(TableInfo table, string fileName)
		{
			// With no file name, the table info is returned unchanged. Otherwise a copy is made
			// with the file's base name as table name, e.g. ".../Orders.rsd" gives "Orders". Any
			// failure while doing so falls back to the original table info.
			TableInfo result;
			if (KeywordHelper.IsNullOrEmpty(fileName))
			{
				result = table;
			}
			else
			{
				try
				{
					string name = KeywordHelper.GetFileNameWithoutExtension(fileName);
					result = TableInfo.Create(table, table.GetCatalog(), table.GetSchema(), name, table.GetTableType(), table.GetDescription(), table.IsReadOnly(), table.GetAttributes());
				}
				catch (Exception)
				{
					result = table;
				}
			}
			return result;
		}
	}
}
