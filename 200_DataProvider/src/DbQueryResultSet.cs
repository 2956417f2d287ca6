/*
 * Forward-only cursor over one data reader that turns raw column values into the program's value
 * types. Column metadata is built on the first GetColumns call, by the owning DataAccessBase or
 * from the reader's schema table, and is cached until the next result set. Each read goes through
 * ReadRawValue, which handles nulls, boolean sentinel strings and metadata-driven parsing, then
 * ConvertValue, which wraps date and time values and either passes the value through or
 * round-trips it through text into the requested type code. Conversion failures for type codes
 * listed in the ignoretypeerrors connection option are logged and yield null instead of throwing.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider
{
	//
	// --- RealDbQueryResultSet
	//
	internal class DbQueryResultSet : ResultSet, ResultCursor
	{
		public DbQueryResultSet(DbCommand sourceCommand, IDataReader dataReader, int columnCount, DataAccessBase parent)
			: this(sourceCommand, dataReader, null, columnCount, parent)
		{
		}

		/// <summary>
		/// Set to null by Close; reads after that fail in ReadRawValue and are rewrapped as a
		/// DetailedException.
		/// </summary>
		private IDataReader dbReader = null;
		/// <summary>
		/// Not a column count: GetRecordsAffected returns it, and ResetResultState sets it back to
		/// -1.
		/// </summary>
		private int columnCount = -1;
		/// <summary>
		/// Row position, -1 before the first successful ReadNext.
		/// </summary>
		private int index = -1;
		private DataAccessBase owner;
		private ValueConverter3 converter;
		private ValueConverter3 rawConverter;
		private Boolean fetchNativeBoolean = true;

		/// <summary>
		/// Null means no type errors are ignored, an empty array means all are, otherwise it holds
		/// the type codes whose conversion errors are ignored.
		/// </summary>
		private int[] ignoretypeerrors;

		/// <summary>
		/// Filled lazily by GetColumns; ReadRawValue's boolean and parsing step only runs once this
		/// is set.
		/// </summary>
		private ConnectionSettings5[] tableInfo = null; // Cache obtained table information
		private ColumnSchemaRow columnInfoT;
		private System.Data.Common.DbCommand dbCommand;

		/// <summary>
		/// The converter pair comes from the owner's options provider when there is one, otherwise
		/// from clones of the default converter.
		/// </summary>
		public DbQueryResultSet(DbCommand sourceCommand, IDataReader dataReader, ColumnSchemaRow columnInfo, int columnCount, DataAccessBase parent)
		{
			this.dbReader = dataReader;
			this.columnCount = columnCount;
			this.index = -1;
			this.owner = parent;

			ignoretypeerrors = null;
			columnInfoT = columnInfo;
			tableInfo = null;
			dbCommand = sourceCommand;

			if (owner != null)
			{
				if (owner.avf is OptionsProvider)
				{
					converter = ((OptionsProvider)owner.avf).GetStatistics();
					rawConverter = ((OptionsProvider)owner.avf).GetCounters();
				}
				else
				{
					converter = ValueConverter3.Default.Clone();
					rawConverter = ValueConverter3.Default.Clone();
				}
				// The option is a comma-separated list of type names converted to codes; for
				// example "*" alone, or any list containing "*", replaces the array with an empty
				// one and stops, meaning every type is ignored.
				string strErrTypes = owner.avf.GetConnectionOption("ignoretypeerrors");
				if (!StringUtil.vO(strErrTypes))
				{
					string[] arr = StringUtil.Ui(strErrTypes, ',');
					ignoretypeerrors = new int[arr.Length];
					for (int i = 0; i < arr.Length; i++)
					{
						string s = arr[i];
						if (s.Equals("*"))
						{
							ignoretypeerrors = new int[0];
							break;
						}
						ignoretypeerrors[i] = DataTypeNames.K(s);
					}
				}
			}
			else
			{
				converter = ValueConverter3.Default.Clone();
				rawConverter = ValueConverter3.Default.Clone();
			}
		}

		public void SetConvertValues(Boolean enabled)
		{
			fetchNativeBoolean = enabled;
		}

		/// <summary>
		/// Not supported for forward only cursor
		/// </summary>
		/// <returns>false</returns>
		public bool MovePrevious()
		{
			// Reports the unsupported move through ErrorFactory5.d and still returns false.
			ErrorFactory5.d("RealDbQueryResultSet", "Moving previous is not supported by current cursor.");
			return false;
		}

		public bool ReadNext()
		{
			try
			{
				// The row index only advances when Read actually returns a row.
				bool b = (dbReader != null) && dbReader.Read();
				if (b)
				{
					index++;
				}
				return b;
			}
			catch (Exception e)
			{
				throw new DetailedException("RealDbQueryResultSet", ExceptionFormatter.T(e), e);
			}
		}

		/// <summary>
		/// Unlike MovePrevious, this always throws.
		/// </summary>
		public Boolean MoveAbsolute(Int32 position)
		{
			throw new DetailedException("RealDbQueryResultSet", ErrorFactory5.q("Moving absolute is not supported by current cursor."));
		}

		/// <summary>
		/// Release resources occupied by the cursor
		/// </summary>
		public void Close()
		{
			// The finally block drops the reader even if closing it fails, so the reader is never
			// closed twice.
			try
			{
				if (dbReader != null)
				{
					dbReader.Close();
				}
			}
			finally
			{
				dbReader = null;
			}

			try
			{
				// Disposal errors are swallowed so Close always finishes and clears the command.
				if (dbCommand != null)
				{
					dbCommand.Dispose();
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			dbCommand = null;
		}

		/// <summary>
		/// Collects metainformation about the open cursor
		/// </summary>
		/// <returns>Metainformation about the open cursor</returns>
		public ConnectionSettings5[] GetColumns()
		{
			// Built once per result set; with no reader the cached result is an empty array.
			if (tableInfo == null)
			{
				RecordList2<ExtendedSettings> columns;
				if (dbReader == null)
				{
					columns = new RecordList2<ExtendedSettings>();
				}
				else if (owner == null)
				{
					columns = BuildColumnInfo(dbReader, columnInfoT);
				}
				else
				{
					columns = owner.ReadColumnSchema(dbReader, columnInfoT);
				}
				tableInfo = columns.ToTypedArray(typeof(ExtendedSettings));
			}

			return tableInfo;
		}

		public object GetValue(Int32 column)
		{
			var value = GetNativeValue(column);
			return value;
		}

		public object GetConvertedValue(Int32 column, Int32 targetType)
		{
			var value = GetTypedValue(column, targetType);
			return value;
		}

		/// <summary>
		/// Count columns in the open cursor
		/// </summary>
		/// <returns>Count of columns in the open cursor</returns>
		public int GetColumnCount()
		{
			// Any failure while building metadata is swallowed and reported as 0 columns.
			int count = 0;
			try
			{
				count = GetColumns().Length;
			}
			catch (Exception)
			{ }
			return count;
		}

		public Int32 GetRecordsAffected()
		{
			var count = columnCount;
			return count;
		}

		public void SetObserver(IConnectionHandler observer)
		{ }

		/// <summary>
		/// Uses -99 so ConvertValue returns the value as read, with no type conversion.
		/// </summary>
		private object GetNativeValue(Int32 pColumn)
		{
			var value = ConvertValue(pColumn, -99, 0);
			return value;
		}

		/// <summary>
		/// Derives the length argument for the conversion from the column metadata; an out-of-range
		/// column or another target type keeps 0.
		/// </summary>
		private object GetTypedValue(int pColumn, int targetType)
		{
			int l = 0;

			ConnectionSettings5[] infos = GetColumns();
			if (0 <= pColumn && infos != null && pColumn < infos.Length)
			{
				switch (targetType)
				{
					case 7:
						// For target 7, the column's pool size is used only if the column's own
						// type code is also 7, otherwise -1.
						l = infos[pColumn].GetPort() != 7 ? -1 : infos[pColumn].GetPoolSize();
						break;

					case 8:
					case 15:
						l = infos[pColumn].GetPoolSize();
						break;
				}
			}
			var value = ConvertValue(pColumn, targetType, l);
			return value;
		}

		/// <summary>
		/// The sqlType argument is passed on as the length to the raw converter's ReadObject in the
		/// final fallback.
		/// </summary>
		private object ConvertValue(Int32 pColumn, int targetType, int sqlType)
		{
			object val = ReadRawValue(pColumn, targetType);

			if (val is DateTime)
			{
				var temp = new DateTimeParser((DateTime)val);
				// Metadata is fetched here to narrow the value to a time-only or date-only form by
				// the column's type code.
				ConnectionSettings5 info = GetColumns()[pColumn];
				if (info.GetPort() == 17)
				{
					temp.ql(2); // time
				}
				else if (info.GetPort() == 5)
				{
					temp.ql(1); // date
				}
				val = temp;
			}
			else if (val is TimeSpan)
			{
				// A TimeSpan is turned into a time-only value by adding its ticks to
				// DataTypeNames.UtcTicks.
				var temp = new DateTimeParser(((TimeSpan)val).Ticks + DataTypeNames.UtcTicks, false, false);
				temp.ql(2); // time
				val = temp;
			}

			if (val is DateTimeOffset)
			{
				val = new DateTimeParser(((DateTimeOffset)val).UtcDateTime);
			}

			try
			{
				// Type codes 16 and 23 always get the converter's text, whatever the source value
				// is.
				if (targetType == 16 || targetType == 23)
				{
					return converter.ToText(val);
				}
				else if (targetType == 1)
				{
					return val;
				}
				else if (targetType == -99)
				{
					return val;
				}
				else if ((targetType == 17 || targetType == 5 || targetType == 6) && (val is DateTimeParser || val is DateTime || val is DateValue))
				{
					return val;
				}
				else if (targetType == 17 && val is TimeOfDay)
				{
					return val;
				}
				else if (val is Guid)
				{
					return val;
				}
				else if (targetType == 1002)
				{
					return val;
				}
				else if (targetType == 7 && val is decimal)
				{
					return val;
				}
				else if ((val is byte[]))
				{
					return val;
				}
				// Anything not passed through above is formatted as text and parsed back into the
				// target type.
				var token = this.rawConverter.ToText(val);
				return this.rawConverter.ReadObject(token, targetType, sqlType);
			}
			catch (Exception e)
			{
				// Only conversion failures for ignored type codes are logged and turned into null;
				// all others are rethrown unchanged.
				if (IsIgnoredTypeError(targetType))
				{
					if (owner.avf != null)
					{
						Logger logger = owner.avf.GetEventLog();
						if (logger != null)
						{
							logger.a(0, LogEntry.SqlResultSetLog, ExceptionFormatter.T(e));
						}
					}
					return null;
				}
				else
				{
					throw;
				}
			}
		}

		private object ReadRawValue(Int32 pColumn, Int32 targetType)
		{
			try
			{
				object value;
				// Database nulls become null before any conversion or boolean handling.
				if (dbReader.IsDBNull(pColumn))
				{
					value = null;
				}
				else
				{
					if (owner == null)
					{
						value = dbReader.GetValue(pColumn);
					}
					else
					{
						value = owner.ReadValue(dbReader, pColumn, targetType);
					}

					string s = value as string;
					// These sentinel strings are mapped to booleans regardless of column type or
					// the fetchNativeBoolean setting.
					if (s != null && s.Equals("__0_false__"))
					{
						value = false;
					}
					else if (s != null && s.Equals("__1_true__"))
					{
						value = true;
					}
					else if (fetchNativeBoolean && value != null && tableInfo != null)
					{
						ConnectionSettings5 coldInfo = tableInfo[pColumn];
						// For columns with type code 3, the strings "true" and "1" give true, any
						// other string gives false, and non-strings go through Convert.ToBoolean.
						if (coldInfo.GetPort() == 3)
						{
							if (s != null)
							{
								if (s == "true" || s == "1" || s == "__1_true__")
								{
									value = true;
								}
								else
								{
									value = false;
								}
							}
							else
							{
								value = System.Convert.ToBoolean(value);
							}
						}
						else if (value is string && targetType != 16)
						{
							// String values in other columns are parsed with the column's type
							// code and pool size unless type code 16 was requested.
							return converter.ReadObject(value as string, coldInfo.GetPort(), coldInfo.GetPoolSize());
						}
					}

					return value;
				}

				return value;
			}
			catch (Exception e)
			{
				if (owner != null)
				{
					// The failure is logged through the owner when there is one, then rewrapped
					// with the column index appended.
					owner.H(DataAccessBase.auv, "RealDbQueryResultSet.getObjectInternal is failed.. Error: {0}, Trace: {1}", ExceptionFormatter.T(e), StringUtil.xH(e));
				}
				throw new DetailedException("RealDbQueryResultSet", ExceptionFormatter.T(e) + " ColumnIndex: " + pColumn + ".", e);
			}
		}

		// Check whether the excption should be ignored due to driver bug
		private bool IsIgnoredTypeError(int type)
		{
			// Example: with the option "*" the array is empty and every type is ignored; with no
			// option it is null and none are.
			if (ignoretypeerrors == null)
			{
				return false;
			}
			if (ignoretypeerrors.Length == 0)
			{
				return true;
			}
			foreach (int t in ignoretypeerrors)
			{
				if (t == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds column metadata straight from the reader's schema table; optional schema columns
		/// such as IsKey, Ordinal or ColumnSize fall back to defaults when absent.
		/// </summary>
		private static RecordList2<ExtendedSettings> BuildColumnInfo(IDataReader dr, ColumnSchemaRow pIColumnInfo)
		{
			DataTable dtSchema = dr.GetSchemaTable();

			int rec_count = dr.FieldCount;

			RecordList2<ExtendedSettings> retValue = new RecordList2<ExtendedSettings>();
			for (int ii = 0; ii < rec_count; ii++)
			{
				int i = ii;

				DataRow row = dtSchema.Rows[i];
				Type clsType = (Type)row["DataType"];

				String CatalogName = null;
				try
				{
					CatalogName = row["BaseCatalogName"] as String;
				}
				catch (Exception)
				{
				}

				String SchemaName = (row["BaseSchemaName"] as String);
				string table_name = null;

				// The caller's column info supplies the table name only when it lists exactly as
				// many entries as the reader has fields.
				if (pIColumnInfo != null && pIColumnInfo.Ga() != null && pIColumnInfo.Ga().E() == rec_count)
				{
					QualifiedName qualifiedName = DataAccessBase.vC(pIColumnInfo, ii);
					if (qualifiedName != null)
					{
						table_name = qualifiedName.GetName();
					}
				}
				if (table_name == null)
				{
					try
					{
						// BaseTableName is tried first; if reading it throws, TableName is used
						// instead.
						table_name = row["BaseTableName"] as String;
					}
					catch
					{
						try
						{
							table_name = row["TableName"] as String;
						}
						catch
						{ }
					}
				}

				String Name = (row["ColumnName"] as String);
				bool pb_is_primary = false;
				if (dtSchema.Columns.IndexOf("IsKey") > -1)
				{
					pb_is_primary = DataAccessBase.vx(row["IsKey"], false);
				}

				// The type code comes from the column's CLR type unless the provider type name
				// check below overrides it.
				int t = (int)ConnectionHelper.ToDbType(clsType);
				string native_type_name = ConnectionHelper.ToTypeName((DbType)t);

				// When the reader exposes provider type names, names matched by StringUtil.tA
				// against tinyint, integer, bigint, double or decimal replace both the type code
				// and the type name.
				if (dr is ProviderTypeInfo)
				{
					ProviderTypeInfo r = (ProviderTypeInfo)dr;
					String dataTypeName = r.GetDataTypeName(i);
					if (StringUtil.tA("tinyint", dataTypeName))
					{
						native_type_name = dataTypeName;
						t = 14;
					}
					else if (StringUtil.tA("integer", dataTypeName))
					{
						native_type_name = dataTypeName;
						t = 11;
					}
					else if (StringUtil.tA("bigint", dataTypeName))
					{
						native_type_name = dataTypeName;
						t = 12;
					}
					else if (StringUtil.tA("double", dataTypeName))
					{
						native_type_name = dataTypeName;
						t = 8;
					}
					else if (StringUtil.tA("decimal", dataTypeName))
					{
						native_type_name = dataTypeName;
						t = 7;
					}
				}

				RecordList2<string> jSqlTypeName = new RecordList2<string>();
				jSqlTypeName.Add("SystemDataType");
				jSqlTypeName.Add(native_type_name);

				// Nullability defaults to the opposite of the key flag when the schema has no
				// IsNullable column.
				retValue.Add(new ExtendedSettings((dtSchema.Columns.IndexOf("Ordinal") > -1 ? DataAccessBase.vv(row["Ordinal"], i) : i),
										 (CatalogName),
										 (SchemaName),
										 (table_name),
										 (table_name),
										 Name,
										 Name,
										 t,
										 0,
										 (dtSchema.Columns.IndexOf("ColumnSize") > -1 ? DataAccessBase.vv(row["ColumnSize"], 0) : 0),
										 (dtSchema.Columns.IndexOf("NumericPrecision") > -1 ? DataAccessBase.vv(row["NumericPrecision"], 0) : 0),
										 (dtSchema.Columns.IndexOf("NumericScale") > -1 ? DataAccessBase.vv(row["NumericScale"], 0) : 0),
										 false,
										 false,
										 false,
										 (dtSchema.Columns.IndexOf("IsNullable") > -1 ? DataAccessBase.vx(row["IsNullable"], !pb_is_primary) : !pb_is_primary),
										 (dtSchema.Columns.IndexOf("IsReadOnly") > -1 ? DataAccessBase.vx(row["IsReadOnly"], false) : false),
										 pb_is_primary,
										 (dtSchema.Columns.IndexOf("IsAutoIncrement") > -1 ? DataAccessBase.vx(row["IsAutoIncrement"], false) : false),
										 null,
										 null,
										 jSqlTypeName));
			}

			return retValue;
		}

		/// <summary>
		/// Move to next set
		/// </summary>
		public bool NextResultSet()
		{
			// Clears cached metadata before advancing the reader, so the next GetColumns describes
			// the new result set.
			if (dbReader == null)
			{
				return false;
			}
			ResetResultState();
			return dbReader.NextResult();
		}

		/// <summary>
		/// Always false: one reader yields no nested result sets.
		/// </summary>
		public bool HasNestedResults()
		{
			bool b = false;
			return b;
		}

		/// <summary>
		/// Reset attributes describing current resultset
		/// </summary>
		private void ResetResultState()
		{
			tableInfo = null;
			index = -1;
			columnCount = -1;
		}
	}
}
