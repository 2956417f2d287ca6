/*
 * Converts ADO.NET schema DataTables into the provider's metadata objects: catalogs, tables,
 * procedures, functions, their parameters, columns, result columns and indexes. Most cells are
 * read through GetValueOrDefault, which falls back to a default when a column is missing, null or
 * of another runtime type, and the caller's default catalog and schema replace row values that
 * StringUtil2.Ak accepts. Type names are mapped to numeric type codes by GetDataTypeCode, and
 * sizes then go through TypeHelper.j or the connection's schema provider. BuildParameterList
 * separately walks command text and matches each parameter token to the collection by name or by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace ConnectionProperties
{
	internal class SchemaMetadataReader
	{
		/// <summary>
		/// Builds one SchemaInfo per row from CATALOG_NAME and SCHEMA_NAME and returns the
		/// CatalogCollection's Q array; the table must not be null, unlike the procedure, function,
		/// column and index readers, which return an empty array for null.
		/// </summary>
		public static SchemaInfo[] GetCatalogs(System.Data.DataTable table, string defaultCatalog)

		{
			CatalogCollection catalogs = new CatalogCollection();
			int index = 0;
			while (index < table.Rows.Count)
			{
				System.Data.DataRow row = table.Rows[index];
				string catalogName = (string)SchemaMetadataReader.GetValueOrDefault(row, "CATALOG_NAME", "");
				string schemaName = (string)SchemaMetadataReader.GetValueOrDefault(row, "SCHEMA_NAME", "");
				SchemaInfo schema = new SchemaInfo((StringUtil2.Ak(catalogName) ? defaultCatalog : catalogName), schemaName, null);
				catalogs.t(schema);
				index++;
			}
			SchemaInfo[] result;
			SchemaInfo[] items = catalogs.Q();
			result = items;
			return result;
		}
		/// <summary>
		/// One TableInfo per row from the TABLE_* columns, with catalog and schema replaced by the
		/// defaults when StringUtil2.Ak accepts them; the table must not be null.
		/// </summary>
		public static TableInfo[] GetTables(System.Data.DataTable table, string defaultCatalog, string defaultSchema)

		{
			MetadataTables tables = new MetadataTables();
			int index = 0;
			while (index < table.Rows.Count)
			{
				System.Data.DataRow row = table.Rows[index];
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_CATALOG", "");
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_SCHEMA", "");
				string tableName = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_NAME", "");
				string tableType = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_TYPE", "");
				TableInfo info = new TableInfo((StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), tableName, tableType, "", "", false, null);
				tables.t(info);
				index++;
			}
			TableInfo[] result;
			TableInfo[] items = tables.a();
			result = items;
			return result;
		}
		/// <summary>
		/// A null table gives an empty array; otherwise one ProcedureInfo per row, in row order.
		/// </summary>
		public static ProcedureInfo[] GetProcedures(System.Data.DataTable table, string defaultCatalog, string defaultSchema)
		{
			ProcedureInfo[] procedures = new ProcedureInfo[0];
			bool hasTable = table != null;
			if (hasTable)
			{
				// The array is sized from the row count up front and filled by index, so the
				// result keeps row order.
				procedures = new ProcedureInfo[table.Rows.Count];
			}
			int index = 0;
			while (index < procedures.Length)
			{
				System.Data.DataRow row = table.Rows[index];
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_CATALOG", "");
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_SCHEMA", "");
				string procedureName = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_NAME", "");
				// PROCEDURE_TYPE falls back to "PROCEDURE" when the cell is missing, null or not a
				// string.
				string procedureType = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_TYPE", "PROCEDURE");
				ProcedureInfo procedure = new ProcedureInfo((StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), procedureName, procedureType, null, null);
				procedures[index] = procedure;
				index++;
			}
			ProcedureInfo[] result;
			ProcedureInfo[] items = procedures;
			result = items;
			return result;
		}
		/// <summary>
		/// One ProcedureParameterInfo per row, its ordinal being the row index; a null table gives
		/// an empty array.
		/// </summary>
		public static ProcedureParameterInfo[] GetProcedureParameters(System.Data.DataTable table, string defaultCatalog, string defaultSchema)
		{
			ProcedureParameterInfo[] parameters = new ProcedureParameterInfo[0];
			bool hasTable = table != null;
			if (hasTable)
			{
				parameters = new ProcedureParameterInfo[table.Rows.Count];
			}
			int index = 0;
			while (index < parameters.Length)
			{
				System.Data.DataRow row = table.Rows[index];
				int ordinal = index;
				// Catalog and schema fall back to null here, not empty text; string.Concat treats
				// null as empty, so fullName then holds empty brackets.
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_CATALOG", null);
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_SCHEMA", null);
				string procedureName = (string)SchemaMetadataReader.GetValueOrDefault(row, "PROCEDURE_NAME", "");
				string parameterName = (string)SchemaMetadataReader.GetValueOrDefault(row, "PARAMETER_NAME", "");
				// The fallback mode text matches none of the direction cases below, so a missing
				// mode leaves direction 0.
				string mode = (string)SchemaMetadataReader.GetValueOrDefault(row, "PARAMETER_MODE", "PARAMTER_MODE_NOT_SPECIFIED");
				string dataTypeName = (string)SchemaMetadataReader.GetValueOrDefault(row, "DATA_TYPE", "PARAMTER_DATA_TYPE_NOT_SPECIFIED");
				// These three cells are read through the DataRow indexer directly, so a missing
				// column throws ArgumentException instead of falling back.
				object length = row["CHARACTER_MAXIMUM_LENGTH"];
				object precision = row["NUMERIC_PRECISION"];
				object scale = row["NUMERIC_SCALE"];
				// Example: catalog C, schema S, procedure P and parameter X give "[C][S][P][@X]".
				string fullName = string.Concat(new string[]
				{
					"[",
					catalog,
					"][",
					schema,
					"][",
					procedureName,
					"][@",
					parameterName,
					"]"
				});
				int typeCode = SchemaMetadataReader.GetDataTypeCode(dataTypeName);
				// ExtensionColumnFactory.KI derives the stored type name from the code alone.
				string typeName = ExtensionColumnFactory.KI(typeCode);
				// Length becomes the precision only when length is empty; otherwise the character
				// length is kept and reaches the size calculation.
				length = ((length == null || length == DBNull.Value) ? precision : length);
				// Example: length DBNull and NUMERIC_PRECISION 10 give lengthText "10"; when both
				// are DBNull, lengthText is null.
				string lengthText = (length != null && length != DBNull.Value) ? length.ToString() : null;
				string scaleText = (scale != null && scale != DBNull.Value) ? scale.ToString() : null;
				// The returned array's first three slots are taken as size, precision and scale,
				// in that order.
				int[] sizes = TypeHelper.j(typeCode, lengthText, scaleText);
				int size = sizes[0];
				int precisionValue = sizes[1];
				int scaleValue = sizes[2];
				// "I" gives 1, "O" gives 4, "INOUT" gives 2, and any other text leaves 0; the
				// comparisons are exact and case-sensitive, so "in" or "IN" also give 0.
				int direction = 0;
				string modeText = mode;
				if (modeText != null)
				{
					if (!(modeText == "I"))
					{
						if (!(modeText == "O"))
						{
							if (modeText == "INOUT")
							{
								direction = 2;
							}
						}
						else
						{
							direction = 4;
						}
					}
					else
					{
						direction = 1;
					}
				}
				// Where GetFunctionParameters passes IS_NULLABLE and REMARKS, this call passes
				// false and an empty string.
				parameters[index] = new ProcedureParameterInfo(ordinal, fullName, (StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), procedureName, parameterName, direction, typeCode, size, precisionValue, scaleValue, false, false, typeName, "", null);
				index++;
			}
			ProcedureParameterInfo[] result;
			ProcedureParameterInfo[] items = parameters;
			result = items;
			return result;
		}
		/// <summary>
		/// One ProcedureInfo per row from the UDF_* columns plus FUNCTION_TYPE and REMARKS, using a
		/// different ProcedureInfo constructor from GetProcedures; a null table gives an empty
		/// array.
		/// </summary>
		public static ProcedureInfo[] GetUserFunctions(System.Data.DataTable table, string defaultCatalog, string defaultSchema)
		{
			ProcedureInfo[] functions = new ProcedureInfo[0];
			bool hasTable = table != null;
			if (hasTable)
			{
				functions = new ProcedureInfo[table.Rows.Count];
			}
			int index = 0;
			while (index < functions.Length)
			{
				System.Data.DataRow row = table.Rows[index];
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "UDF_CATALOG", "");
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "UDF_SCHEMA", "");
				string functionName = (string)SchemaMetadataReader.GetValueOrDefault(row, "UDF_NAME", "");
				string functionType = (string)SchemaMetadataReader.GetValueOrDefault(row, "FUNCTION_TYPE", "");
				string remarks = (string)SchemaMetadataReader.GetValueOrDefault(row, "REMARKS", "");
				ProcedureInfo function = new ProcedureInfo((StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), functionName, null, functionType, false, remarks, null);
				functions[index] = function;
				index++;
			}
			ProcedureInfo[] result;
			ProcedureInfo[] items = functions;
			result = items;
			return result;
		}
		/// <summary>
		/// Follows GetProcedureParameters over the UDF_* columns, additionally reading REMARKS and
		/// IS_NULLABLE.
		/// </summary>
		public static ProcedureParameterInfo[] GetFunctionParameters(System.Data.DataTable table, string defaultCatalog, string defaultSchema)

		{
			ProcedureParameterInfo[] parameters = new ProcedureParameterInfo[0];
			bool hasTable = table != null;
			if (hasTable)
			{
				parameters = new ProcedureParameterInfo[table.Rows.Count];
			}
			int index = 0;
			while (index < parameters.Length)
			{
				System.Data.DataRow row = table.Rows[index];
				int ordinal = index;
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "UDF_CATALOG", null);
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "UDF_SCHEMA", null);
				string functionName = (string)SchemaMetadataReader.GetValueOrDefault(row, "UDF_NAME", "");
				string parameterName = (string)SchemaMetadataReader.GetValueOrDefault(row, "PARAMETER_NAME", "");
				// Mode falls back to empty text here, which, like any unknown text, leaves
				// direction 0.
				string mode = (string)SchemaMetadataReader.GetValueOrDefault(row, "PARAMETER_MODE", "");
				string dataTypeName = (string)SchemaMetadataReader.GetValueOrDefault(row, "DATA_TYPE", "");
				string remarks = (string)SchemaMetadataReader.GetValueOrDefault(row, "REMARKS", "");
				// IS_NULLABLE counts only when the cell is a bool; a missing, null or non-bool
				// cell, such as a "Y" string, yields true.
				bool isNullable = (bool)SchemaMetadataReader.GetValueOrDefault(row, "IS_NULLABLE", true);
				object length = row["CHARACTER_MAXIMUM_LENGTH"];
				object precision = row["NUMERIC_PRECISION"];
				object scale = row["NUMERIC_SCALE"];
				string fullName = string.Concat(new string[]
				{
					"[",
					catalog,
					"][",
					schema,
					"][",
					functionName,
					"][@",
					parameterName,
					"]"
				});
				int typeCode = SchemaMetadataReader.GetDataTypeCode(dataTypeName);
				string typeName = ExtensionColumnFactory.KI(typeCode);
				length = ((length == null || length == DBNull.Value) ? precision : length);
				string lengthText = (length != null && length != DBNull.Value) ? length.ToString() : null;
				string scaleText = (scale != null && scale != DBNull.Value) ? scale.ToString() : null;
				int[] sizes = TypeHelper.j(typeCode, lengthText, scaleText);
				int size = sizes[0];
				int precisionValue = sizes[1];
				int scaleValue = sizes[2];
				int direction = 0;
				string modeText = mode;
				if (modeText != null)
				{
					if (!(modeText == "I"))
					{
						if (!(modeText == "O"))
						{
							if (modeText == "INOUT")
							{
								direction = 2;
							}
						}
						else
						{
							direction = 4;
						}
					}
					else
					{
						direction = 1;
					}
				}
				parameters[index] = new ProcedureParameterInfo(ordinal, fullName, (StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), functionName, null, parameterName, direction, typeCode, size, precisionValue, scaleValue, isNullable, false, typeName, remarks, null);
				index++;
			}
			ProcedureParameterInfo[] result;
			ProcedureParameterInfo[] items = parameters;
			result = items;
			return result;
		}
		/// <summary>
		/// Builds one ColumnInfo per columnsTable row, flags it as primary key when a
		/// primaryKeysTable row matches its names, and attaches foreign-key text from
		/// GetForeignKeyReferences. A null columnsTable gives an empty array, but when it has rows
		/// both key tables must be non-null.
		/// </summary>
		public static ColumnInfo[] GetColumns(ConnectionHandle connection, System.Data.DataTable columnsTable, System.Data.DataTable foreignKeysTable, System.Data.DataTable primaryKeysTable, string defaultCatalog, string defaultSchema)
		{
			ColumnInfo[] columns = new ColumnInfo[0];
			bool hasTable = columnsTable != null;
			if (hasTable)
			{
				columns = new ColumnInfo[columnsTable.Rows.Count];
			}
			int index = 0;
			while (index < columns.Length)
			{
				System.Data.DataRow row = columnsTable.Rows[index];
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_CATALOG", "");
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_SCHEMA", "");
				string tableName = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_NAME", "");
				string columnName = (string)SchemaMetadataReader.GetValueOrDefault(row, "COLUMN_NAME", "");
				// When COLUMN_TYPE is absent, the type text is DATA_TYPE_NOT_SPECIFIED, which
				// GetDataTypeCode tests for the code -99.
				string columnType = (string)SchemaMetadataReader.GetValueOrDefault(row, "COLUMN_TYPE", "DATA_TYPE_NOT_SPECIFIED");
				int typeCode = SchemaMetadataReader.GetDataTypeCode(columnType);
				bool isNullable = false;
				bool isPrimaryKey = false;
				string nullableText = (string)SchemaMetadataReader.GetValueOrDefault(row, "IS_NULLABLE", "");
				// Only text that StringUtil2.gM pairs with "Y" sets nullable; any other or missing
				// value leaves it false.
				bool matches = StringUtil2.gM(nullableText, "Y");
				if (matches)
				{
					isNullable = true;
				}
				int keyIndex = 0;
				// The key table is scanned once for each column, stopping at the first match;
				// matching uses schema, table and column names only.
				while (keyIndex < primaryKeysTable.Rows.Count)
				{
					System.Data.DataRow keyRow = primaryKeysTable.Rows[keyIndex];
					matches = (StringUtil2.gM(schema, (string)SchemaMetadataReader.GetValueOrDefault(keyRow, "TABLE_SCHEMA", "")) && StringUtil2.gM(tableName, (string)SchemaMetadataReader.GetValueOrDefault(keyRow, "TABLE_NAME", "")) && StringUtil2.gM(columnName, (string)SchemaMetadataReader.GetValueOrDefault(keyRow, "COLUMN_NAME", "")));
					if (matches)
					{
						isPrimaryKey = true;
						break;
					}
					keyIndex++;
				}
				// Length, precision and scale are read only for the type codes that use them; the
				// rest arrive at the schema provider as -1.
				int length = SchemaMetadataReader.GetCharacterLength(row, typeCode);
				int precision = SchemaMetadataReader.GetNumericPrecision(row, typeCode);
				int scale = SchemaMetadataReader.GetNumericScale(row, typeCode);
				// The cast requires a DataConnection; the schema provider's Q result supplies
				// three of the constructor's values through its G, u and y fields.
				TypeMapping mapping = ((DataConnection)connection).GetSchemaProvider().Q(typeCode, length, precision, scale);
				bool isReadOnly = false;
				bool isAutoIncrement = false;
				string description = (string)SchemaMetadataReader.GetValueOrDefault(row, "DESCRIPTION", "");
				string references = SchemaMetadataReader.GetForeignKeyReferences(foreignKeysTable, tableName, columnName);
				// Extended properties form a flat name/value list: "SystemDataType" followed by
				// the raw COLUMN_TYPE text.
				ElementList<string> extendedProperties = new ElementList<string>();
				extendedProperties.Add("SystemDataType");
				extendedProperties.Add(columnType);
				columns[index] = new ColumnInfo(index, (StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), tableName, columnName, typeCode, 0, mapping.G, mapping.u, mapping.y, false, false, false, isNullable, isReadOnly, isPrimaryKey, isAutoIncrement, description, references, (System.Collections.Generic.IList<string>)extendedProperties);
				index++;
			}
			ColumnInfo[] result;
			ColumnInfo[] items = columns;
			result = items;
			return result;
		}
		/// <summary>
		/// Turns a reader's schema table into ColumnDefinition objects, one per row, and a null
		/// table gives an empty array. No default catalog or schema is applied, and the table and
		/// column names each fill two constructor slots.
		/// </summary>
		public static ColumnDefinition[] GetColumnSchema(ConnectionHandle connection, System.Data.DataTable schemaTable)
		{
			ColumnDefinition[] columns = new ColumnDefinition[0];
			bool flag = schemaTable != null;
			if (flag)
			{
				columns = new ColumnDefinition[schemaTable.Rows.Count];
			}
			int index = 0;
			while (index < columns.Length)
			{
				System.Data.DataRow row = schemaTable.Rows[index];
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "BaseCatalogName", "");
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "BaseSchemaName", "");
				string tableName = (string)SchemaMetadataReader.GetValueOrDefault(row, "BaseTableName", "");
				string columnName = (string)SchemaMetadataReader.GetValueOrDefault(row, "ColumnName", "");
				// A missing or non-Type DataType falls back to typeof(string).
				System.Type dataType = (System.Type)SchemaMetadataReader.GetValueOrDefault(row, "DataType", typeof(string));
				int typeCode = 16;
				// DateTime columns are classified by provider type: TdDate gives 5, TdTime 17, and
				// TdTimestamp or any other provider type 6.
				flag = !dataType.Equals(typeof(DateTime));
				if (!flag)
				{
					System.Type providerType = (System.Type)SchemaMetadataReader.GetValueOrDefault(row, "ProviderSpecificDataType", typeof(DateTime));
					flag = !providerType.FullName.Equals("Teradata.Client.Provider.TdDate");
					if (!flag)
					{
						typeCode = 5;
					}
					else
					{
						flag = !providerType.FullName.Equals("Teradata.Client.Provider.TdTime");
						if (!flag)
						{
							typeCode = 17;
						}
						else
						{
							flag = !providerType.FullName.Equals("Teradata.Client.Provider.TdTimestamp");
							if (!flag)
							{
								typeCode = 6;
							}
							else
							{
								typeCode = 6;
							}
						}
					}
				}
				else
				{
					// Every non-DateTime column is classified from its full .NET type name.
					typeCode = SchemaMetadataReader.GetDataTypeCode(dataType.FullName);
				}
				string systemTypeName = dataType.FullName;
				bool allowNull = (bool)SchemaMetadataReader.GetValueOrDefault(row, "AllowDBNull", false);
				// IsReadOnly falls back to true, so a column without that entry is reported
				// read-only; AllowDBNull, IsKey and IsAutoIncrement fall back to false.
				bool isReadOnly = (bool)SchemaMetadataReader.GetValueOrDefault(row, "IsReadOnly", true);
				bool isKey = (bool)SchemaMetadataReader.GetValueOrDefault(row, "IsKey", false);
				bool isAutoIncrement = (bool)SchemaMetadataReader.GetValueOrDefault(row, "IsAutoIncrement", false);
				ElementList<string> extendedProperties = new ElementList<string>();
				extendedProperties.Add("SystemDataType");
				extendedProperties.Add(systemTypeName);
				// Size, precision and scale stay raw objects, null when absent or DBNull, and go
				// to the schema provider's o rather than the int-based Q that GetColumns uses.
				object size = SchemaMetadataReader.GetValueOrDefault(row, "ColumnSize", null);
				object precision = SchemaMetadataReader.GetValueOrDefault(row, "NumericPrecision", null);
				object scale = SchemaMetadataReader.GetValueOrDefault(row, "NumericScale", null);
				TypeMapping mapping = ((DataConnection)connection).GetSchemaProvider().o(typeCode, size, precision, scale);
				ColumnDefinition column = new ColumnDefinition(index, catalog, schema, tableName, tableName, columnName, columnName, typeCode, 0, mapping.G, mapping.u, mapping.y, false, false, false, allowNull, isReadOnly, isKey, isAutoIncrement, "", null, extendedProperties);
				columns[index] = column;
				index++;
			}
			ColumnDefinition[] result;
			ColumnDefinition[] items = columns;
			result = items;
			return result;
		}
		/// <summary>
		/// One ColumnInfo2 per row, each row being one column of an index; a null table gives an
		/// empty array.
		/// </summary>
		public static ColumnInfo2[] GetIndexes(System.Data.DataTable table, string defaultCatalog, string defaultSchema)
		{
			ColumnInfo2[] indexes = new ColumnInfo2[0];
			bool hasTable = table != null;
			if (hasTable)
			{
				indexes = new ColumnInfo2[table.Rows.Count];
			}
			int index = 0;
			while (index < indexes.Length)
			{
				System.Data.DataRow row = table.Rows[index];
				string catalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "CATALOG_NAME", "");
				string schema = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_SCHEMA", "");
				string tableName = (string)SchemaMetadataReader.GetValueOrDefault(row, "TABLE_NAME", "");
				string columnName = (string)SchemaMetadataReader.GetValueOrDefault(row, "COLUMN_NAME", "");
				string indexName = (string)SchemaMetadataReader.GetValueOrDefault(row, "INDEX_NAME", "");
				bool isUnique = (bool)SchemaMetadataReader.GetValueOrDefault(row, "UNIQUE", false);
				// PRIMARY_KEY falls back to true, so a row without a bool there is reported as a
				// primary key; UNIQUE falls back to false.
				bool isPrimaryKey = (bool)SchemaMetadataReader.GetValueOrDefault(row, "PRIMARY_KEY", true);
				int indexType = 3;
				// ORDINAL_POSITION counts only when the cell is exactly an Int32; a provider
				// returning Int16 or Int64 yields 0.
				int ordinalPosition = (int)SchemaMetadataReader.GetValueOrDefault(row, "ORDINAL_POSITION", 0);
				string sortOrder = "";
				indexes[index] = new ColumnInfo2((StringUtil2.Ak(catalog) ? defaultCatalog : catalog), (StringUtil2.Ak(schema) ? defaultSchema : schema), tableName, indexName, columnName, isUnique, isPrimaryKey, indexType, sortOrder, ordinalPosition, null);
				index++;
			}
			ColumnInfo2[] result;
			ColumnInfo2[] items = indexes;
			result = items;
			return result;
		}
		/// <summary>
		/// Walks the command text with Tokenizer and, for each token whose N holds, adds the
		/// matching parameter's G to the list in token order; a null or empty parameter collection
		/// skips the scan and returns an empty list.
		/// </summary>
		public static ElementList<string> BuildParameterList(string commandText, ParameterCollection parameters)

		{
			ElementList<string> names = new ElementList<string>();
			Tokenizer tokenizer = new Tokenizer(commandText);
			// Counter for positional tokens: it starts at 1 and advances only after a "?" token,
			// so the first "?" is looked up at position 1 and the second at position 2.
			int position = 1;
			bool flag = parameters != null && parameters.i() > 0;
			if (flag)
			{
				while (!tokenizer.j())
				{
					// Any failure inside the loop, including FindParameter's not-found error, is
					// rethrown as a ProviderException that keeps only the message.
					try
					{
						Token token = tokenizer.k();
						flag = token.N();
						if (flag)
						{
							string name = token.J;
							flag = name.StartsWith("@");
							if (flag)
							{
								name = StringSlicer.S(name, 1);
							}
							QueryParameter parameter = SchemaMetadataReader.FindParameter(position, name, parameters);
							flag = StringUtil2.gM("?", name);
							if (flag)
							{
								position++;
							}
							names.Add(parameter.G());
							tokenizer.e();
						}
					}
					catch (System.Exception ex)
					{
						throw new ProviderException("Resolver", ex.Message);
					}
				}
			}
			ElementList<string> result = names;
			return result;
		}
		/// <summary>
		/// Only codes 1 and 16 read CHARACTER_MAXIMUM_LENGTH, and the cell counts only when it is
		/// an Int32; otherwise, and for every other code, the result is -1.
		/// </summary>
		private static int GetCharacterLength(DataRow row, int typeCode)
		{
			int length;
			int code = typeCode;
			switch (code)
			{
			case 1:
			case 16:
				length = (int)SchemaMetadataReader.GetValueOrDefault(row, "CHARACTER_MAXIMUM_LENGTH", -1);
				break;
			default:
				length = -1;
				break;
			}
			return length;
		}
		/// <summary>
		/// Codes 7, 8, 10, 11 and 12 read NUMERIC_PRECISION; because the fallback is a short,
		/// GetValueOrDefault keeps the cell only when it too is Int16, so an Int32 precision
		/// becomes -1. All other codes give -1.
		/// </summary>
		private static int GetNumericPrecision(DataRow row, int typeCode)
		{
			int precision;
			int code = typeCode;
			switch (code)
			{
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
				precision = Convert.ToInt32(SchemaMetadataReader.GetValueOrDefault(row, "NUMERIC_PRECISION", (short)-1));
				break;
			case 9:
			default:
				precision = -1;
				break;
			}
			return precision;
		}
		/// <summary>
		/// Only code 7 reads NUMERIC_SCALE, under the same Int16-only rule as precision; every
		/// other code gives -1.
		/// </summary>
		private static int GetNumericScale(DataRow row, int typeCode)
		{
			int scale;
			int code = typeCode;
			if (code != 7)
			{
				scale = -1;
			}
			else
			{
				scale = Convert.ToInt32(SchemaMetadataReader.GetValueOrDefault(row, "NUMERIC_SCALE", (short)-1));
			}
			return scale;
		}
		/// <summary>
		/// Returns the cell only when it exists, is neither null nor DBNull, and, when a fallback
		/// is given, has exactly the fallback's runtime type; any exception from the lookup, such
		/// as a missing column, is swallowed. Example: an Int16 cell with fallback 0, an Int32,
		/// yields 0.
		/// </summary>
		public static object GetValueOrDefault(DataRow row, string columnName, object defaultValue)
		{
			object value = defaultValue;
			try
			{
				object cell = row[columnName];
				bool usable = cell != null && cell != DBNull.Value && (defaultValue == null || cell.GetType() == defaultValue.GetType());
				if (usable)
				{
					value = cell;
				}
			}
			catch
			{
			}
			object result = value;
			return result;
		}
		/// <summary>
		/// Collects every row whose PK_COLUMN_NAME and PK_TABLE_NAME match the column and writes it
		/// as column= followed by the FK catalog, schema, table and column, leaving out parts
		/// StringUtil2.Ak accepts; no match returns null. Example: when all four parts are written,
		/// column Id gives "Id=Db.Sales.Orders.CustId". The table must not be null.
		/// </summary>
		private static string GetForeignKeyReferences(System.Data.DataTable table, string tableName, string columnName)
		{
			StringBuilder builder = new StringBuilder();
			int index = 0;
			while (index < table.Rows.Count)
			{
				System.Data.DataRow row = table.Rows[index];
				bool flag = StringUtil2.gM(columnName, (string)SchemaMetadataReader.GetValueOrDefault(row, "PK_COLUMN_NAME", "")) && StringUtil2.gM(tableName, (string)SchemaMetadataReader.GetValueOrDefault(row, "PK_TABLE_NAME", ""));
				if (flag)
				{
					// A comma goes before every entry after the first, so two matches give
					// "Id=...,Id=...".
					flag = (builder.Length != 0);
					if (flag)
					{
						builder.Append(",");
					}
					builder.Append(columnName + "=");
					string foreignCatalog = (string)SchemaMetadataReader.GetValueOrDefault(row, "FK_TABLE_CATALOG", "");
					string foreignSchema = (string)SchemaMetadataReader.GetValueOrDefault(row, "FK_TABLE_SCHEMA", "");
					string foreignTable = (string)SchemaMetadataReader.GetValueOrDefault(row, "FK_TABLE_NAME", "");
					string foreignColumn = (string)SchemaMetadataReader.GetValueOrDefault(row, "FK_COLUMN_NAME", "");
					flag = StringUtil2.Ak(foreignCatalog);
					if (!flag)
					{
						builder.Append(foreignCatalog + ".");
					}
					flag = StringUtil2.Ak(foreignSchema);
					if (!flag)
					{
						builder.Append(foreignSchema + ".");
					}
					flag = StringUtil2.Ak(foreignTable);
					if (!flag)
					{
						builder.Append(foreignTable + ".");
					}
					flag = StringUtil2.Ak(foreignColumn);
					if (!flag)
					{
						builder.Append(foreignColumn);
					}
				}
				index++;
			}
			bool hasReferences = (builder.Length != 0);
			string result = (hasReferences ? builder.ToString() : null);
			return result;
		}
		/// <summary>
		/// Maps a type name to a numeric code by testing names in a fixed order, so the first match
		/// wins: datetime, datetimeoffset and timestamp are tried before date, and date before
		/// time. Null gives 13, and names matching nothing fall back to 16.
		/// </summary>
		private static int GetDataTypeCode(string typeName)
		{
			int encoding;
			int code;
			bool matches = typeName == null;
			if (matches)
			{
				code = 13;
			}
			else
			{
				// Only one prefix is handled, and only the System. branch lower-cases, so xs:
				// names keep their case for the later tests.
				matches = typeName.StartsWith("xs:");
				if (matches)
				{
					typeName = StringSlicer.S(typeName, 3);
				}
				else
				{
					matches = typeName.StartsWith("System.");
					if (matches)
					{
						typeName = StringSlicer.S(typeName, 7).ToLower();
					}
				}
				// These codes line up with ReaderAdapter.GetConvertedValue: 3 reads a bool, 7 a
				// decimal, 8 a double, 10, 11 and 12 Int16, Int32 and Int64, 15 a float, and 5 and
				// 6 a DateTime.
				matches = StringSlicer.C(typeName, "string");
				if (matches)
				{
					code = 16;
				}
				else
				{
					matches = (StringUtil2.gM(typeName, "integer") || StringUtil2.gM(typeName, "int32"));
					if (matches)
					{
						code = 11;
					}
					else
					{
						matches = (StringUtil2.gM(typeName, "BigInt") || StringUtil2.gM(typeName, "int64"));
						if (matches)
						{
							code = 12;
						}
						else
						{
							matches = (StringUtil2.gM(typeName, "smallInt") || StringUtil2.gM(typeName, "int16"));
							if (matches)
							{
								code = 10;
							}
							else
							{
								matches = StringUtil2.gM(typeName, "byteint");
								if (matches)
								{
									code = 14;
								}
								else
								{
									matches = (StringUtil2.gM(typeName, "bool") || StringUtil2.gM(typeName, "boolean"));
									if (matches)
									{
										code = 3;
									}
									else
									{
										matches = (StringUtil2.gM(typeName, "float") || StringUtil2.gM(typeName, "real"));
										if (matches)
										{
											code = 15;
										}
										else
										{
											matches = (StringUtil2.gM(typeName, "double") || StringUtil2.gM(typeName, "number") || StringUtil2.gM(typeName, "double precision"));
											if (matches)
											{
												code = 8;
											}
											else
											{
												matches = StringUtil2.gM(typeName, "Decimal");
												if (matches)
												{
													code = 7;
												}
												else
												{
													matches = (StringUtil2.gM(typeName, "datetime") || StringUtil2.gM(typeName, "datetimeoffset") || StringUtil2.gM(typeName, "timestamp"));
													if (matches)
													{
														code = 6;
													}
													else
													{
														matches = StringUtil2.gM(typeName, "date");
														if (matches)
														{
															code = 5;
														}
														else
														{
															matches = (StringUtil2.gM(typeName, "time") || StringUtil2.gM(typeName, "timespan"));
															if (matches)
															{
																code = 17;
															}
															else
															{
																matches = (StringUtil2.gM(typeName, "Blob") || StringUtil2.gM(typeName, "byte[]") || StringUtil2.gM(typeName, "byte") || StringUtil2.gM(typeName, "varByte") || StringUtil2.gM(typeName, "Clob"));
																if (matches)
																{
																	code = 1;
																}
																else
																{
																	matches = StringUtil2.gM(typeName, "uuid");
																	if (matches)
																	{
																		code = 9;
																	}
																	else
																	{
																		matches = StringUtil2.gM(typeName, "DATA_TYPE_NOT_SPECIFIED");
																		if (matches)
																		{
																			code = -99;
																		}
																		else
																		{
																			// Any name GetBinaryEncoding accepts becomes 1,
																			// whatever its encoding suffix; only a positive
																			// result matters here.
																			encoding = SchemaMetadataReader.GetBinaryEncoding(typeName);
																			matches = (encoding > 0);
																			if (matches)
																			{
																				code = 1;
																			}
																			else
																			{
																				code = 16;
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return code;
		}
		/// <summary>
		/// Returns 0 unless the name is longer than six characters and StringUtil2.gM matches
		/// "binary" against StringSlicer.G's result; then StringSlicer.S's text from position 7,
		/// upper-cased, picks 2 for RAW, 3 for STREAM and 1 for BASE64 or anything else. A
		/// seven-character name skips the suffix test and gives 1.
		/// </summary>
		private static int GetBinaryEncoding(string typeName)
		{
			int length = typeName.Length;
			bool flag = length > 6 && StringUtil2.gM("binary", StringSlicer.G(typeName, 0, 6));
			int result;
			if (flag)
			{
				flag = (length > 7);
				if (flag)
				{
					string encoding = StringSlicer.S(typeName, 7).ToUpper();
					flag = encoding.Equals("RAW");
					if (flag)
					{
						result = 2;
						return result;
					}
					flag = encoding.Equals("STREAM");
					if (flag)
					{
						result = 3;
						return result;
					}
					flag = encoding.Equals("BASE64");
					if (flag)
					{
						result = 1;
						return result;
					}
				}
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// First looks for a parameter whose G matches the name under StringSlicer.C, then for one
		/// whose G matches the position as text, "3" for position 3; if neither exists it throws a
		/// ProviderException naming the position, not the name. A null name skips the first pass.
		/// </summary>
		private static QueryParameter FindParameter(int position, string name, ParameterCollection parameters)
		{
			bool found = name != null;
			QueryParameter result;
			if (found)
			{
				using (ColumnEnumerator<QueryParameter> enumerator = parameters.N())
				{
					while (enumerator.MoveNext())
					{
						QueryParameter parameter = enumerator.Current;
						found = StringSlicer.C(name, parameter.G());
						if (found)
						{
							result = parameter;
							return result;
						}
					}
				}
			}
			using (ColumnEnumerator<QueryParameter> positionalEnumerator = parameters.N())
			{
				while (positionalEnumerator.MoveNext())
				{
					QueryParameter positional = positionalEnumerator.Current;
					found = StringUtil2.gM(positional.G(), "" + position);
					if (found)
					{
						result = positional;
						return result;
					}
				}
			}
			throw new ProviderException("Resolver", Resources2.i("Parameter {0} was not found in the parameter collection.", new object[]
			{
				position
			}));
		}
	}
}
