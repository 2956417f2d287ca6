/*
 * Wraps one forward-only IDataReader result and turns its fields into typed values. Column
 * metadata is built on first request, either by the schema provider or from the reader's schema
 * table, and kept for the object's life. Values pass through ReadFieldValue, which normalises
 * nulls, boolean markers and string-held values, then through ReadConvertedValue, which wraps
 * dates and applies the requested type. Conversion errors for types listed in the provider's
 * ignoretypeerrors setting are logged and read as null instead of thrown.
 */
namespace QueryEngine
{
	using System;
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// @exclude 
	/// </summary>
	internal class SingleResultSet : IResultSet
	{
		private BaseSchemaProvider schemaProvider = null;
		
		private ValueFormatter formatter;
		/// <summary>
		/// null means no type errors are ignored, an empty array means all are, and otherwise the
		/// array lists the ignored type codes.
		/// </summary>
		private int[] ignoredTypes = null;
		private ColumnSpec columnSpec = null;
		private DbCommand command = null;

		public SingleResultSet(DbCommand dbCommand, IDataReader dataReader, int affectedRows, BaseSchemaProvider provider) : this(dbCommand, dataReader, null, affectedRows, provider)
		{
		}

		private IDataReader reader = null;
		private int rowsAffected = -1;
		private int rowIndex = -1;
		private ColumnDefinition[] columns = null;
		private bool convertValues = true;

		public SingleResultSet(DbCommand dbCommand, IDataReader dataReader, ColumnSpec spec, int affectedRows, BaseSchemaProvider provider)
		{
			reader = dataReader;
			rowsAffected = affectedRows;
			rowIndex = -1;
			schemaProvider = provider;
			ignoredTypes = null;
			columnSpec = spec;
			columns = null;
			command = dbCommand;

			if(schemaProvider != null)
			{
				if(schemaProvider.cij is SettingsWrapper)
				{
					formatter = ((SettingsWrapper)schemaProvider.cij).t();
				}
				else
				{
					formatter = ValueFormatter.cow;
				}
				// Entries are split on commas and mapped with SchemaUtil.a; a * anywhere stops
				// parsing and ignores every type, so a,* gives an empty array. The array is only
				// filled when a provider exists, so IsIgnoredTypeError returns false whenever
				// schemaProvider is null, and the catch in ReadConvertedValue never reaches
				// schemaProvider.cij without a provider.
				string ignoreTypeErrors = schemaProvider.cij.ResolveConnection("ignoretypeerrors");
				if(!StringHelper.Ev(ignoreTypeErrors))
				{
					string[] typeNames = StringHelper.mZ(ignoreTypeErrors, ',');
					ignoredTypes = new int[typeNames.Length];
					for(int i = 0; i < typeNames.Length; i++)
					{
						string typeName = typeNames[i];
						if(typeName.Equals("*"))
						{
							ignoredTypes = new int[0];
							break;
						}

						ignoredTypes[i] = SchemaUtil.a(typeName);
					}
				}
			}
			else
			{
				formatter = ValueFormatter.cow;
			}
		}

		public void SetConvertValues(bool convert)
		{
			this.convertValues = convert;
		}

		public bool HasRows()
		{
			ErrorFactory.q("RealDbSingleResultSet", "Moving previous is not supported by current cursor.");
			return false;
		}

		public bool IsClosed()
		{
			bool hasRow;
			try
			{
				// Only forward movement is possible; rowIndex counts rows read, starting from -1.
				hasRow = (reader != null && reader.Read());
				if (hasRow) {
					rowIndex ++;
				}
				return hasRow;
			}
			catch(Exception e)
			{
				throw new ConnectionException("RealDbSingleResultSet", CryptoException.e(e), e);
			}
		}

		public bool HasRowAt(int index)
		{
			throw new ConnectionException("RealDbSingleResultSet", ErrorFactory.y("Moving absolute is not supported by current cursor."));
		}

		public void Close()
		{
			try
			{
				// The reader field is cleared in finally even if Close throws, so later calls see
				// no reader; command disposal errors are swallowed.
				if(reader != null)
				{
					reader.Close();
				}
			}
			finally
			{
				reader = null;
			}

			try
			{
				if(command != null)
				{
					command.Dispose();
				}
			} 
			catch(Exception)
			{
			}

			command = null;
		}

		public ColumnDefinition[] GetColumns()
		{
			// Built once and cached; a null reader gives an empty column list.
			if(columns == null)
			{
				Off<ColumnInfo2> columnInfos;

				if (reader == null)
				{
					columnInfos = new Off<ColumnInfo2>();
				}
				else if (schemaProvider == null)
				{
					columnInfos = BuildColumnInfos(reader, columnSpec);
				}
				else
				{
					columnInfos = schemaProvider.IQ(reader, columnSpec);
				}

				columns = columnInfos.a(typeof(ColumnInfo2));
			}
			return columns;
		}

		public object GetValueAt(int index)
		{
			object value = GetRawValue(index);
			return value;
		}

		public object GetValueRange(int index, int type)
		{
			object value = GetConvertedValue(index, type);
			return value;
		}

		public int GetRowCount()
		{
			int count = 0;
			try
			{
				// Returns the column count, or 0 if building the columns throws.
				count = this.GetColumns().Length;
			}
			catch(Exception)
			{
			}
			return count;
		}

		public int GetFieldCount()
		{
			int count = rowsAffected;
			return count;
		}

		public void CloseInto(IValueSink sink)
		{
		}

		private object GetRawValue(int index)
		{
			object value = ReadConvertedValue(index, -99, 0);
			return value;
		}

		private object GetConvertedValue(int index, int type)
		{
			int scale = 0;
			ColumnDefinition[] columnDefinitions = GetColumns();

			// Scale comes from the column only for decimal, double and single requests whose index
			// lies inside the column list; every other case uses 0.
			if (index > -1 && columnDefinitions != null && index < columnDefinitions.Length) {
				switch(type) {
				case (int)OMX.decimal_:
				case (int)OMX.double_:
				case (int)OMX.single_:
				{
					scale = columnDefinitions[index].W();
				}
				break;
				}
			}

			object value = ReadConvertedValue(index, type, scale);
			return value;
		}

		private object ReadConvertedValue(int index,int type,int scale)
		{
			object value = ReadFieldValue(index, type);

			// DateTime values become DateTimeValue with mm(2) for date-time columns and mm(1) for
			// date columns; a DateTimeOffset is reduced to its UTC DateTime, so the offset is not
			// kept.
			if(value is System.DateTime)
			{
				DateTimeValue dateValue = new DateTimeValue((System.DateTime)value);
				ColumnDefinition column = GetColumns()[index];
				if(column.G() == (int)OMX.date_time_)
				{
					dateValue.mm(2);
				}
				else if(column.G() == (int)OMX.date_)
				{
					dateValue.mm(1);
				}
				value = dateValue;

			}
			else if(value is System.DateTimeOffset)
			{
			  System.DateTimeOffset dt_offset = (System.DateTimeOffset)value;
			  value = new DateTimeValue(dt_offset.UtcDateTime);
			}

			// Only this block is covered by the ignore list; ReadFieldValue runs above it, so its
			// ConnectionException always propagates.
			try
			{
				if(type == (int)OMX.string_)
				{
					return formatter.z(value);
				}
				else if(type == (int)OMX.binary_)
				{
					return value;
				}
				else if(type == (int)OMX.object_)
				{
					return value;
				}
				else if( (type == (int)OMX.date_ || type == (int)OMX.time_ || type == (int)OMX.date_time_) && value is DateTimeValue )
				{
				  return value;
				}
				else if(value is System.Guid)
				{
				  return value;
				}
				else if(type == (int)XMn.uuid_)
				{
				  return value;
				}

				// The fallback conversion uses the shared ValueFormatter.cow, not the connection
				// formatter used for string requests.
				string text = ValueFormatter.cow.z(value);
				return ValueFormatter.cow.e(text, type, scale);
			}
			catch(Exception e)
			{
				// Ignored failures are logged at level 0 and yield null; any other failure is
				// rethrown with throw; so the original stack trace is kept.
				if(IsIgnoredTypeError(type))
				{
					if(schemaProvider.cij != null)
					{
						IErrorLogger logger = schemaProvider.cij.CreateLogger();
						if(logger != null)
						{
							logger.LogText(0, "", CryptoException.e(e));
						}
					}
					return null;
				}
				throw;
			}
		}

		private object ReadFieldValue(int index, int type)
		{
			object value;

			try
			{
				if(schemaProvider == null)
				{
					value = reader.GetValue(index);
				}
				else
				{
					value = schemaProvider.Iu(reader, index, type);
				}

				// DBNull becomes null before any other check, so every later step sees either null
				// or a real value.
				if (value == DBNull.Value)
				{
					return null;
				}

				string text = value is string ? (string)value : null;

				if(text != null && text.Equals("__0_false__"))
				{
					return false;
				}
				else if(text != null && text.Equals("__1_true__"))
				{
					return true;
				}

				// 웹 서비스에서 String만 지원한다고 하나 값을 string으로 가져와 처리해서 
				// 타입을 강제적으로 처리해주도록 함.
				if(!convertValues)
				{
					// Conversion against column metadata only happens when columns were already
					// built, for example by GetConvertedValue calling GetColumns; a value read
					// before that skips this conversion.
					return value;
				}
				
				if (value != null && columns != null) {
					ColumnDefinition column = columns[index];
					
					if (column.G() == (int)OMX.boolean_) {
						if (text != null) {
							// The comparison is case-sensitive, so True or yes become false;
							// non-string values go through Convert.ToBoolean.
							if (text == "true" || text == "1" || text == "__1_true__") {
								value = true;
							}
							else {
								value = false;
							}
						}
						else {
							value = Convert.ToBoolean(value);
						}
					} else if (value is string && type != (int)OMX.string_) {
						// String values for non-string requests are converted using the column's
						// declared type and scale, not the requested type.
						return formatter.e(value as string, column.G(), column.W());
					}
				}
				return value;
			}
			catch(Exception e)
			{
				throw new ConnectionException("RealDbSingleResultSet", CryptoException.e(e), e);
			}
		}
		private bool IsIgnoredTypeError(int type)
		{
			if(ignoredTypes == null)
			{
				return false;
			}
			else if(ignoredTypes.Length == 0)
			{
				return true;
			}
			else
			{
				foreach(int ignoredType in ignoredTypes)
				{
					if(ignoredType == type)
					{
						return true;
					}
				}
			}
			return false;
		}

		private static Off<ColumnInfo2> BuildColumnInfos(IDataReader dataReader, ColumnSpec spec)
		{
			DataTable schemaTable = dataReader.GetSchemaTable();
			int fieldCount = dataReader.FieldCount;

			Off<ColumnInfo2> result = new Off<ColumnInfo2>();

			int position = 0;
			while(position < fieldCount)
			{
				int index = position;
				DataRow row = schemaTable.Rows[index];
				System.Type type = (System.Type)row["DataType"];

				string catalogName = null;

				try
				{
					// Read in a try because DataRow's indexer throws when the schema table has no
					// such column.
					catalogName = row["BaseCatalogName"] as string;
				}
				catch(Exception)
				{
				}
				
				string schemaName = row["BaseSchemaName"] as string;

				string tableName = null;
				// A table name from the ColumnSpec is used only when the spec has exactly as many
				// entries as the reader has fields; otherwise BaseTableName is tried, then
				// TableName.
				if(spec != null && spec.vv() != null  && spec.vv().H() == fieldCount)
				{
					IQueryClause tableClause = BaseSchemaProvider.r(spec,position);
					if(tableClause != null)
					{
						tableName  = tableClause.a();
					}
				}

				if(tableName == null)
				{
					try
					{
						tableName = row["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tableName = row["TableName"] as string;
						}
						catch
						{
						}
					}
				}

				string columnName = row["ColumnName"] as string;
				
				bool isKey = false;
				// Optional schema-table columns are checked with IndexOf before reading, each with
				// a default; IsNullable defaults to the opposite of IsKey.
				isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? BaseSchemaProvider.U(row["IsKey"], false) : false;
				
				int dataType = (int)ConnectionHelper.x(type);
				string typeName = ConnectionHelper.S((System.Data.DbType)dataType);
				
				// A reader that exposes type names can override the mapped type; the names are
				// tested in this order, and the first one mK accepts sets both the type code and
				// the reported type name.
				if (dataReader is DataReaderWithTypeName) {
					DataReaderWithTypeName typedReader = (DataReaderWithTypeName)(object)dataReader;
					string dataTypeName = typedReader.GetDataTypeName(index);
					
					if (StringHelper.mK("tinyint", dataTypeName)) {
						typeName = dataTypeName;
						dataType = (int)OMX.byte_;
					}
					else if (StringHelper.mK("integer", dataTypeName)) {
						typeName = dataTypeName;
						dataType = (int)OMX.integer_;
					}
					else if (StringHelper.mK("bigint", dataTypeName)) {
						typeName = dataTypeName;
						dataType = (int)OMX.int64_;
					}
					else if (StringHelper.mK("double", dataTypeName)) {
						typeName = dataTypeName;
						dataType = (int)OMX.double_;
					}
					else if (StringHelper.mK("decimal", dataTypeName)) {
						typeName = dataTypeName;
						dataType = (int)OMX.decimal_;
					}
				}
				
				Off<string> properties = new Off<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				result.Add(new ColumnInfo2(
					schemaTable.Columns.IndexOf("Ordinal") > -1 ? BaseSchemaProvider.y(row["Ordinal"], index) : index,
					catalogName,schemaName,tableName,tableName,columnName,columnName,
					dataType, 0,
					schemaTable.Columns.IndexOf("ColumnSize") > -1 ? BaseSchemaProvider.y(row["ColumnSize"], 0) : 0,
					schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? BaseSchemaProvider.y(row["NumericPrecision"], 0) : 0,
					schemaTable.Columns.IndexOf("NumericScale") > -1 ? BaseSchemaProvider.y(row["NumericScale"], 0) : 0,
					false, false, false,
					schemaTable.Columns.IndexOf("IsNullable") > -1 ? BaseSchemaProvider.U(row["IsNullable"], !isKey) : !isKey,
					schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? BaseSchemaProvider.U(row["IsReadOnly"], false) : false,
					isKey,
					schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? BaseSchemaProvider.U(row["IsAutoIncrement"], false) : false,
					null, null, properties));

				position++;
			}

			return result;
		}
	}
}
