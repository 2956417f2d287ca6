/*
 * Builds in-memory catalog result sets with fixed column layouts for tables, statistics, special
 * columns, procedures, foreign and primary keys, procedure columns, columns and type info, and
 * returns them as a DataReader. Each ResultSetBuilder subclass registers its columns in
 * DefineColumns through DefineColumn, then rows are appended as JsonArray values whose positions
 * must follow that column order. ExecuteQuery selects every registered column from a placeholder
 * table and passes the columns and the stored rows to a QueryBuilder, so DefineColumns has to run
 * before any rows are added or the query is executed. ColumnsBuilder turns rows of a source
 * column-metadata reader into Columns rows, filtered by name patterns, and TypeInfoBuilder fills
 * TypeInfo rows from a type registry or from converted parameter descriptions.
 * ForwardingDataReader wraps another reader behind a position counter, and ChunkReader holds a
 * byte buffer with a read position.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using EvdeFen.Raldebex;

namespace QueryEngine
{
	/// <summary>
	/// Base for all catalog builders: owns the column metadata collection and the lazily created
	/// row list that ExecuteQuery turns into a reader; subclasses supply the column layout and the
	/// result name.
	/// </summary>
	internal abstract class ResultSetBuilder
	{
		/// <summary>
		/// Implementations register every column in output order and finish by calling EnsureRows,
		/// so an empty result still has a row list.
		/// </summary>
		public abstract void DefineColumns();

		public void SetConnection(ISessionContext context)
		{
			this.connection = context;
		}

		/// <summary>
		/// Creates the row list only once; later calls keep the rows already added.
		/// </summary>
		protected void EnsureRows()
		{
			if (this.rows == null)
			{
				this.rows = new JsonColumnList<JsonArray>();
			}
		}

		/// <summary>
		/// ordinal is 1-based and is stored as ordinal - 1, so DefineColumn(3, "TABLE_NAME", ...)
		/// lands at index 2. String columns get type code 16 with length 512, Int32 gets 11 with
		/// length 4, and Int16 gets 10 with length 2; Date gets 5 and any other kind gets 16, both
		/// with length 0. The sourceName argument is not passed into the ColumnDefinition3.
		/// </summary>
		protected void DefineColumn(int ordinal, string name, ColumnKind kind, string sourceName)
		{
			int dataType = 0;
			int length = 0;
			ColumnKind columnKind = kind;
			switch (columnKind)
			{
			case ColumnKind.Int32:
				dataType = 11;
				length = 4;
				break;
			case ColumnKind.Int16:
				dataType = 10;
				length = 2;
				break;
			case ColumnKind.String:
				dataType = 16;
				length = 512;
				break;
			default:
				if (columnKind != ColumnKind.Date)
				{
					dataType = 16;
				}
				else
				{
					dataType = 5;
				}
				break;
			}
			// The value from ResultName() is written into both table-name positions of the
			// definition, and the column name is written into both name positions.
			ColumnDefinition3 column = new ColumnDefinition3(ordinal - 1, string.Empty, string.Empty, this.ResultName(), this.ResultName(), name, name, dataType, 0, length, length, 0, false, false, false, true, true, false, false, string.Empty, string.Empty, new ItemList<string>());
			this.columns.Q(column);
		}

		/// <summary>
		/// Creates the row list on first use, so rows can be added even if DefineColumns has not
		/// called EnsureRows. The row is stored as given, and its values must line up with the
		/// registered column order.
		/// </summary>
		public void AddRow(JsonArray row)
		{
			if (this.rows == null)
			{
				this.EnsureRows();
			}
			this.rows.Add(row);
		}

		/// <summary>
		/// Creates the row list on first use in the same way as AddRow, then hands the row and
		/// index to the list's Dv.
		/// </summary>
		public void InsertRow(JsonArray row, int index)
		{
			if (this.rows == null)
			{
				this.EnsureRows();
			}
			this.rows.Dv(row, index);
		}

		/// <summary>
		/// Builds a select list with one column expression per registered column, in enumeration
		/// order. The statement names "__DUMMY_TABLE__" as its table, and the row data comes from
		/// the row list handed to the QueryBuilder together with all column definitions.
		/// </summary>
		public DataReader ExecuteQuery(ISessionContext context)
		{
			NodeList<Expression> selectList = new NodeList<Expression>();
			ColumnEnumerator<IColumnInfo> enumerator = this.columns.B().e();
			// The finally block disposes the enumerator even when building an expression throws.
			try
			{
				while (enumerator.MoveNext())
				{
					IColumnInfo column = enumerator.Current;
					selectList.Add(new ColumnExpression(column.mf()));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			JoinStatement statement = new JoinStatement((EmptyDialect)null);
			statement.KX(selectList);
			statement.KP(new TableInfo("__DUMMY_TABLE__"));
			return new QueryBuilder(context, null).T(this.columns.GetAllColumns(), this.rows).U(null, new ConnectionAdapter(this.columns), statement, false).R();
		}

		public abstract string ResultName();

		/// <summary>
		/// Shared by DefineColumn, which fills it, and ExecuteQuery, which reads it. It starts
		/// empty, so a builder whose DefineColumns was never called produces no columns.
		/// </summary>
		private ColumnMetadataCollection columns = new ColumnMetadataCollection();

		/// <summary>
		/// Stays null until EnsureRows, AddRow or InsertRow creates it.
		/// </summary>
		private JsonColumnList<JsonArray> rows = null;

		private ISessionContext connection = null;
	}

	/// <summary>
	/// Five-column layout for table listings. Each row must hold catalog, schema, name, type and
	/// remarks, in that order.
	/// </summary>
	internal sealed class TablesBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "Tables";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "TABLE_CAT", ColumnKind.String, "catalogname");
			base.DefineColumn(2, "TABLE_SCHEM", ColumnKind.String, "schemaname");
			base.DefineColumn(3, "TABLE_NAME", ColumnKind.String, "tablename");
			base.DefineColumn(4, "TABLE_TYPE", ColumnKind.String, TablesBuilder.OdbcTableTypeKey);
			base.DefineColumn(5, "REMARKS", ColumnKind.String, "");
			this.EnsureRows();
		}

		/// <summary>
		/// Passed as the source name of TABLE_TYPE. These public static fields are not readonly, so
		/// any code can reassign them.
		/// </summary>
		public static string OdbcTableTypeKey = "ODBC_TABLE_TYPE";

		public static string TableTypeValue = "TABLE";

		public static string ViewTypeValue = "VIEW";
	}

	/// <summary>
	/// Thirteen-column layout. NON_UNIQUE, TYPE and ORDINAL_POSITION are Int16, and CARDINALITY and
	/// PAGES are Int32.
	/// </summary>
	internal sealed class StatisticsBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "Statistics";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "TABLE_CAT", ColumnKind.String, "CatalogName");
			base.DefineColumn(2, "TABLE_SCHEM", ColumnKind.String, "SchemaName");
			base.DefineColumn(3, "TABLE_NAME", ColumnKind.String, "TableName");
			base.DefineColumn(4, "NON_UNIQUE", ColumnKind.Int16, "NON_UNIQUE");
			base.DefineColumn(5, "INDEX_QUALIFIER", ColumnKind.String, "");
			base.DefineColumn(6, "INDEX_NAME", ColumnKind.String, "INDEX_NAME");
			base.DefineColumn(7, "TYPE", ColumnKind.Int16, "TYPE");
			base.DefineColumn(8, "ORDINAL_POSITION", ColumnKind.Int16, "Ordinal");
			base.DefineColumn(9, "COLUMN_NAME", ColumnKind.String, "ColumnName");
			base.DefineColumn(10, "ASC_OR_DESC", ColumnKind.String, "");
			base.DefineColumn(11, "CARDINALITY", ColumnKind.Int32, "CARDINALITY");
			base.DefineColumn(12, "PAGES", ColumnKind.Int32, "PAGES");
			base.DefineColumn(13, "FILTER_CONDITION", ColumnKind.String, "FILTER_CONDITION");
			this.EnsureRows();
		}
	}

	/// <summary>
	/// Eight-column layout. COLUMN_SIZE takes its source name from the static ColumnSizeKey field.
	/// </summary>
	internal sealed class SpecialColumnsBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "SpecialColumns";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "SCOPE", ColumnKind.Int16, "SCOPE");
			base.DefineColumn(2, "COLUMN_NAME", ColumnKind.String, "ColumnName");
			base.DefineColumn(3, "DATA_TYPE", ColumnKind.Int16, "DataType");
			base.DefineColumn(4, "TYPE_NAME", ColumnKind.String, "DataTypeName");
			base.DefineColumn(5, "COLUMN_SIZE", ColumnKind.Int32, SpecialColumnsBuilder.ColumnSizeKey);
			base.DefineColumn(6, "BUFFER_LENGTH", ColumnKind.Int32, "BUFFER_LENGTH");
			base.DefineColumn(7, "DECIMAL_DIGITS", ColumnKind.Int16, "NumericScale");
			base.DefineColumn(8, "PSEUDO_COLUMN", ColumnKind.Int16, "PSEUDO_COLUMN");
			this.EnsureRows();
		}

		public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
	}

	/// <summary>
	/// Eight-column layout in which the three NUM_* counts are declared as String columns and
	/// PROCEDURE_TYPE as Int16.
	/// </summary>
	internal sealed class ProceduresBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "Procedures";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "PROCEDURE_CAT", ColumnKind.String, "PROCEDURE_CAT");
			base.DefineColumn(2, "PROCEDURE_SCHEM", ColumnKind.String, "PROCEDURE_SCHEM");
			base.DefineColumn(3, "PROCEDURE_NAME", ColumnKind.String, "PROCEDURE_NAME");
			base.DefineColumn(4, "NUM_INPUT_PARAMS", ColumnKind.String, "");
			base.DefineColumn(5, "NUM_OUTPUT_PARAMS", ColumnKind.String, "");
			base.DefineColumn(6, "NUM_RESULT_SETS", ColumnKind.String, "");
			base.DefineColumn(7, "REMARKS", ColumnKind.String, "");
			base.DefineColumn(8, "PROCEDURE_TYPE", ColumnKind.Int16, "PROCEDURE_TYPE");
			this.EnsureRows();
		}
	}

	/// <summary>
	/// Fourteen-column layout: four primary-key naming columns, four foreign-key naming columns,
	/// then sequence, rules, key names and deferrability.
	/// </summary>
	internal sealed class ForeignKeysBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "ForeignKeys";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "PKTABLE_CAT", ColumnKind.String, "PKTABLE_CAT");
			base.DefineColumn(2, "PKTABLE_SCHEM", ColumnKind.String, "PKTABLE_SCHEM");
			base.DefineColumn(3, "PKTABLE_NAME", ColumnKind.String, "PKTABLE_NAME");
			base.DefineColumn(4, "PKCOLUMN_NAME", ColumnKind.String, "PKCOLUMN_NAME");
			base.DefineColumn(5, "FKTABLE_CAT", ColumnKind.String, "FKTABLE_CAT");
			base.DefineColumn(6, "FKTABLE_SCHEM", ColumnKind.String, "FKTABLE_SCHEM");
			base.DefineColumn(7, "FKTABLE_NAME", ColumnKind.String, "FKTABLE_NAME");
			base.DefineColumn(8, "FKCOLUMN_NAME", ColumnKind.String, "FKCOLUMN_NAME");
			base.DefineColumn(9, "KEY_SEQ", ColumnKind.Int16, "KEY_SEQ");
			base.DefineColumn(10, "UPDATE_RULE", ColumnKind.Int16, "UPDATE_RULE");
			base.DefineColumn(11, "DELETE_RULE", ColumnKind.Int16, "DELETE_RULE");
			base.DefineColumn(12, "FK_NAME", ColumnKind.String, "FK_NAME");
			base.DefineColumn(13, "PK_NAME", ColumnKind.String, "PK_NAME");
			base.DefineColumn(14, "DEFERRABILITY", ColumnKind.Int16, "DEFERRABILITY");
			this.EnsureRows();
		}
	}

	/// <summary>
	/// Six-column layout. KEY_SEQ is the only Int16 column.
	/// </summary>
	internal sealed class PrimaryKeysBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "PrimaryKeys";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "TABLE_CAT", ColumnKind.String, "CatalogName");
			base.DefineColumn(2, "TABLE_SCHEM", ColumnKind.String, "SchemaName");
			base.DefineColumn(3, "TABLE_NAME", ColumnKind.String, "TableName");
			base.DefineColumn(4, "COLUMN_NAME", ColumnKind.String, "ColumnName");
			base.DefineColumn(5, "KEY_SEQ", ColumnKind.Int16, "KEY_SEQ");
			base.DefineColumn(6, "PK_NAME", ColumnKind.String, "PK_NAME");
			this.EnsureRows();
		}
	}

	/// <summary>
	/// Nineteen-column layout. ORDINAL_POSITION is Int32 here, unlike the Int16 ordinal in
	/// StatisticsBuilder.
	/// </summary>
	internal sealed class ProcedureColumnsBuilder : ResultSetBuilder
	{
		public override string ResultName()
		{
			return "ProcedureColumns";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "PROCEDURE_CAT", ColumnKind.String, "PROCEDURE_CAT");
			base.DefineColumn(2, "PROCEDURE_SCHEM", ColumnKind.String, "PROCEDURE_SCHEM");
			base.DefineColumn(3, "PROCEDURE_NAME", ColumnKind.String, "PROCEDURE_NAME");
			base.DefineColumn(4, "COLUMN_NAME", ColumnKind.String, "COLUMN_NAME");
			base.DefineColumn(5, "COLUMN_TYPE", ColumnKind.Int16, "COLUMN_TYPE");
			base.DefineColumn(6, "DATA_TYPE", ColumnKind.Int16, "DATA_TYPE");
			base.DefineColumn(7, "TYPE_NAME", ColumnKind.String, "TYPE_NAME");
			base.DefineColumn(8, "COLUMN_SIZE", ColumnKind.Int32, "COLUMN_SIZE");
			base.DefineColumn(9, "BUFFER_LENGTH", ColumnKind.Int32, "BUFFER_LENGTH");
			base.DefineColumn(10, "DECIMAL_DIGITS", ColumnKind.Int16, "scale");
			base.DefineColumn(11, "NUM_PREC_RADIX", ColumnKind.Int16, "");
			base.DefineColumn(12, "NULLABLE", ColumnKind.Int16, "NULLABLE");
			base.DefineColumn(13, "REMARKS", ColumnKind.String, "description");
			base.DefineColumn(14, "COLUMN_DEF", ColumnKind.String, "");
			base.DefineColumn(15, "SQL_DATA_TYPE", ColumnKind.Int16, "SQL_DATA_TYPE");
			base.DefineColumn(16, "SQL_DATETIME_SUB", ColumnKind.Int16, "");
			base.DefineColumn(17, "CHAR_OCTET_LENGTH", ColumnKind.Int32, "");
			base.DefineColumn(18, "ORDINAL_POSITION", ColumnKind.Int32, "ORDINAL_POSITION");
			base.DefineColumn(19, "IS_NULLABLE", ColumnKind.String, "IS_NULLABLE");
			this.EnsureRows();
		}

		private int odbcVersion = 3;

		private bool enabled = true;

		private bool caseSensitive = false;
	}

	/// <summary>
	/// Builds the eighteen-column Columns result by converting rows of a source column-metadata
	/// reader, using settings and version for type conversion and matchMode with version for name
	/// filtering.
	/// </summary>
	internal sealed class ColumnsBuilder : ResultSetBuilder
	{
		private ConnectionSettings2 settings;

		private int version = 3;

		private int matchMode = 0;

		/// <summary>
		/// version is compared with 3 in Matches and passed to TypeConverter.A. A matchMode of 0
		/// turns on pattern matching in Matches.
		/// </summary>
		public ColumnsBuilder(ConnectionSettings2 settings, int version, int matchMode)
		{
			this.settings = settings;
			this.version = version;
			this.matchMode = matchMode;
		}

		public override string ResultName()
		{
			return "Columns";
		}

		/// <summary>
		/// Several source names come from the public static key fields declared at the end of the
		/// class.
		/// </summary>
		public override void DefineColumns()
		{
			base.DefineColumn(1, "TABLE_CAT", ColumnKind.String, "CatalogName");
			base.DefineColumn(2, "TABLE_SCHEM", ColumnKind.String, "SchemaName");
			base.DefineColumn(3, "TABLE_NAME", ColumnKind.String, "TableName");
			base.DefineColumn(4, "COLUMN_NAME", ColumnKind.String, "ColumnName");
			base.DefineColumn(5, "DATA_TYPE", ColumnKind.Int16, ColumnsBuilder.DataTypeKey);
			base.DefineColumn(6, "TYPE_NAME", ColumnKind.String, "TYPE_NAME");
			base.DefineColumn(7, "COLUMN_SIZE", ColumnKind.Int32, ColumnsBuilder.ColumnSizeKey);
			base.DefineColumn(8, "BUFFER_LENGTH", ColumnKind.Int32, "BUFFER_LENGTH");
			base.DefineColumn(9, "DECIMAL_DIGITS", ColumnKind.Int16, "DECIMAL_DIGITS");
			base.DefineColumn(10, "NUM_PREC_RADIX", ColumnKind.Int16, "");
			base.DefineColumn(11, "NULLABLE", ColumnKind.Int16, ColumnsBuilder.NullableKey);
			base.DefineColumn(12, "REMARKS", ColumnKind.String, "Description");
			base.DefineColumn(13, "COLUMN_DEF", ColumnKind.String, "");
			base.DefineColumn(14, "SQL_DATA_TYPE", ColumnKind.Int16, ColumnsBuilder.SqlDataTypeKey);
			base.DefineColumn(15, "SQL_DATETIME_SUB", ColumnKind.Int16, "");
			base.DefineColumn(16, "CHAR_OCTET_LENGTH", ColumnKind.Int32, "CHAR_OCTET_LENGTH");
			base.DefineColumn(17, "ORDINAL_POSITION", ColumnKind.Int32, ColumnsBuilder.OrdinalPositionKey);
			base.DefineColumn(18, "IS_NULLABLE", ColumnKind.String, ColumnsBuilder.IsNullableKey);
			this.EnsureRows();
		}

		/// <summary>
		/// Reads one row of reader and appends a Columns row only if the catalog, schema and table
		/// names all pass Matches; rows that fail are dropped without notice. Source values are
		/// found by column name in metadata, so metadata must describe reader's columns.
		/// </summary>
		public void AddColumnRow(DataReader reader, string catalogPattern, string schemaPattern, string tablePattern, bool hasCatalog, bool hasSchema, bool useSourceTypeName, ColumnMetadataCollection metadata, ColumnMeta typeMeta)
		{
			JsonArray row = new JsonArray();
			// When hasCatalog or hasSchema is false, that value stays null. Matches then compares
			// the pattern against an empty string.
			string catalog = hasCatalog ? ((string)reader.GetValue(metadata.IndexOfColumnByName("CatalogName", null))) : null;
			string schema = hasSchema ? ((string)reader.GetValue(metadata.IndexOfColumnByName("SchemaName", null))) : null;
			string table = (string)reader.GetValue(metadata.IndexOfColumnByName("TableName", null));
			string columnName = (string)reader.GetValue(metadata.IndexOfColumnByName("ColumnName", null));
			if (this.Matches(catalogPattern, catalog, true) && this.Matches(schemaPattern, schema, false) && this.Matches(tablePattern, table, false))
			{
				bool isKey = Convert.ToBoolean(reader.GetValue(metadata.IndexOfColumnByName("IsKey", null)));
				bool isNullable = Convert.ToBoolean(reader.GetValue(metadata.IndexOfColumnByName("IsNullable", null)));
				// Source ordinals are zero-based, so a source Ordinal of 0 becomes
				// ORDINAL_POSITION 1.
				int ordinal = Convert.ToInt32(reader.GetValue(metadata.IndexOfColumnByName("Ordinal", null))) + 1;
				long length = Convert.ToInt64(reader.GetValue(metadata.IndexOfColumnByName("Length", null)));
				int precision = Convert.ToInt32(reader.GetValue(metadata.IndexOfColumnByName("NumericPrecision", null)));
				int scale = Convert.ToInt32(reader.GetValue(metadata.IndexOfColumnByName("NumericScale", null)));
				// This is a direct unboxing cast, so the value must be a boxed int; any other
				// boxed type throws InvalidCastException.
				int dataType = (int)reader.GetValue(metadata.IndexOfColumnByName("DataType", null));
				string typeName = (string)reader.GetValue(metadata.IndexOfColumnByName("DataTypeName", null));
				int sqlType = TypeConverter.I(ConversionKind.Provider, ConversionKind.Sql, dataType, 0);
				int targetType = TypeConverter.A(sqlType, this.version, (int)length, this.settings);
				// A target type of 0 means the conversion found no usable type. The whole call
				// then fails with a SystemException instead of adding a row.
				if (0 == targetType)
				{
					throw new SystemException(ErrorFactory2.x("Invalid data type", new object[0]));
				}
				TypeConverter.S(targetType, ref typeMeta);
				long columnSize = TypeConverter.k(sqlType, length, precision);
				// When the target type differs from the source SQL type, the size is first
				// formatted under the source type and then again under the target type.
				if (targetType != sqlType)
				{
					columnSize = TypeConverter.R(NumericFormatKind.ColumnSize, sqlType, columnSize, precision, scale);
				}
				columnSize = TypeConverter.R(NumericFormatKind.ColumnSize, targetType, columnSize, precision, scale);
				columnSize = TypeConverter.C(targetType, columnSize, isKey, this.settings);
				int decimalPrecision = (int)TypeConverter.R(NumericFormatKind.Precision, targetType, columnSize, precision, scale);
				short decimalDigits = (short)TypeConverter.R(NumericFormatKind.Scale, targetType, columnSize, decimalPrecision, scale);
				long bufferLength = TypeConverter.R(NumericFormatKind.BufferLength, targetType, columnSize, decimalPrecision, (int)decimalDigits);
				bufferLength = TypeConverter.e(targetType, bufferLength);
				// Octet length takes the buffer length only when one of the three type predicates
				// holds for the target type; otherwise it is 0.
				long octetLength = (TypeConverter.I(targetType) || TypeConverter.V(targetType) || TypeConverter.A(targetType)) ? bufferLength : 0L;
				row.Add(catalog);
				row.Add(schema);
				row.Add(table);
				row.Add(columnName);
				// Values go in the same order as DefineColumns. DATA_TYPE and SQL_DATA_TYPE both
				// receive targetType, and COLUMN_DEF is always null.
				row.Add(targetType);
				row.Add(useSourceTypeName ? typeName : typeMeta.d());
				// The mask keeps the low 31 bits, so the int cast is never negative. For example,
				// 0xFFFFFFFF becomes 2147483647 and 0x100000005 becomes 5.
				row.Add((int)(2147483647L & columnSize));
				row.Add((int)(2147483647L & bufferLength));
				row.Add(decimalDigits);
				row.Add(typeMeta.dU());
				row.Add(isNullable ? 1 : 0);
				row.Add(reader.GetValue(metadata.IndexOfColumnByName("Description", null)));
				row.Add(null);
				row.Add(targetType);
				row.Add(typeMeta.dG());
				row.Add((int)(2147483647L & octetLength));
				row.Add(ordinal);
				row.Add(isNullable ? "YES" : "NO");
				this.AddRow(row);
			}
		}

		/// <summary>
		/// A null pattern matches everything. Otherwise single quotes are trimmed from both ends of
		/// the pattern and the value, so "'dbo'" compares as dbo, and a null value becomes an empty
		/// string.
		/// </summary>
		private bool Matches(string pattern, string value, bool isCatalog)
		{
			bool result;
			if (pattern == null)
			{
				result = true;
			}
			else
			{
				pattern = pattern.Trim(new char[]
				{
					'\''
				});
				string trimmed;
				if (value != null)
				{
					trimmed = value.Trim(new char[]
					{
						'\''
					});
				}
				else
				{
					trimmed = string.Empty;
				}
				value = trimmed;
				bool usePattern = false;
				// With matchMode 0, schema and table names go through PatternMatcher3, while
				// catalog names do so only when version is 3. In every other case the comparison
				// goes through StringUtil.Ay.
				if (0 == this.matchMode)
				{
					if (isCatalog)
					{
						usePattern = (this.version == 3);
					}
					else
					{
						usePattern = true;
					}
				}
				result = (usePattern ? PatternMatcher3.A(pattern, value) : StringUtil.Ay(pattern, value));
			}
			return result;
		}

		public static string DataTypeKey = "ODBC_COLUMN_TYPE_DATA_TYPE";

		public static string SqlDataTypeKey = "ODBC_COLUMN_TYPE_SQL_DATA_TYPE";

		public static string NullableKey = "ODBC_COLUMN_TYPE_NULLABLE";

		public static string IsNullableKey = "ODBC_COLUMN_TYPE_IS_NULLABLE";

		public static string OrdinalPositionKey = "ODBC_COLUMN_TYPE_ORDINAL_POSITION";

		public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
	}

	/// <summary>
	/// Builds the nineteen-column TypeInfo result from registry entries (DescribeType) or from
	/// converted parameter descriptions (AddTypeRows). Both cap COLUMN_SIZE with settings.d().
	/// </summary>
	internal sealed class TypeInfoBuilder : ResultSetBuilder
	{
		public TypeInfoBuilder(ConnectionSettings2 settings)
		{
			this.settings = settings;
		}

		public override string ResultName()
		{
			return "TypeInfo";
		}

		public override void DefineColumns()
		{
			base.DefineColumn(1, "TYPE_NAME", ColumnKind.String, "TYPE_NAME");
			base.DefineColumn(2, "DATA_TYPE", ColumnKind.Int16, "DATA_TYPE");
			base.DefineColumn(3, "COLUMN_SIZE", ColumnKind.Int32, "COLUMN_SIZE");
			base.DefineColumn(4, "LITERAL_PREFIX", ColumnKind.String, "LITERAL_PREFIX");
			base.DefineColumn(5, "LITERAL_SUFFIX", ColumnKind.String, "LITERAL_SUFFIX");
			base.DefineColumn(6, "CREATE_PARAMS", ColumnKind.String, "CREATE_PARAMS");
			base.DefineColumn(7, "NULLABLE", ColumnKind.Int16, "NULLABLE");
			base.DefineColumn(8, "CASE_SENSITIVE", ColumnKind.Int16, "CASE_SENSITIVE");
			base.DefineColumn(9, "SEARCHABLE", ColumnKind.Int16, "SEARCHABLE");
			base.DefineColumn(10, "UNSIGNED_ATTRIBUTE", ColumnKind.Int16, "UNSIGNED_ATTRIBUTE");
			base.DefineColumn(11, "FIXED_PREC_SCALE", ColumnKind.Int16, "FIXED_PREC_SCALE");
			base.DefineColumn(12, "AUTO_UNIQUE_VALUE", ColumnKind.Int16, "AUTO_UNIQUE_VALUE");
			base.DefineColumn(13, "LOCAL_TYPE_NAME", ColumnKind.String, "LOCAL_TYPE_NAME");
			base.DefineColumn(14, "MINIMUM_SCALE", ColumnKind.Int16, "MINIMUM_SCALE");
			base.DefineColumn(15, "MAXIMUM_SCALE", ColumnKind.Int16, "MAXIMUM_SCALE");
			base.DefineColumn(16, "SQL_DATA_TYPE", ColumnKind.Int16, "SQL_DATA_TYPE");
			base.DefineColumn(17, "SQL_DATETIME_SUB", ColumnKind.Int16, "SQL_DATETIME_SUB");
			base.DefineColumn(18, "NUM_PREC_RADIX", ColumnKind.Int32, "NUM_PREC_RADIX");
			base.DefineColumn(19, "INTERVAL_PRECISION", ColumnKind.Int16, "INTERVAL_PRECISION");
			this.EnsureRows();
		}

		/// <summary>
		/// Returns a status message for the requested type code and adds one row when it is
		/// registered. A code of 0 recurses over a fixed list of 26 codes, which does not include
		/// 0, and joins their messages with no separator. A code missing from the registry adds no
		/// row and only reports that it is not supported.
		/// </summary>
		public string DescribeType(int sqlType)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (0 == sqlType)
			{
				stringBuilder.Append(this.DescribeType(1));
				stringBuilder.Append(this.DescribeType(12));
				stringBuilder.Append(this.DescribeType(-1));
				stringBuilder.Append(this.DescribeType(-8));
				stringBuilder.Append(this.DescribeType(-9));
				stringBuilder.Append(this.DescribeType(-10));
				stringBuilder.Append(this.DescribeType(5));
				stringBuilder.Append(this.DescribeType(-6));
				stringBuilder.Append(this.DescribeType(4));
				stringBuilder.Append(this.DescribeType(-5));
				stringBuilder.Append(this.DescribeType(7));
				stringBuilder.Append(this.DescribeType(6));
				stringBuilder.Append(this.DescribeType(3));
				stringBuilder.Append(this.DescribeType(8));
				stringBuilder.Append(this.DescribeType(-7));
				stringBuilder.Append(this.DescribeType(-2));
				stringBuilder.Append(this.DescribeType(-3));
				stringBuilder.Append(this.DescribeType(-4));
				stringBuilder.Append(this.DescribeType(2));
				stringBuilder.Append(this.DescribeType(-11));
				stringBuilder.Append(this.DescribeType(91));
				stringBuilder.Append(this.DescribeType(92));
				stringBuilder.Append(this.DescribeType(93));
				stringBuilder.Append(this.DescribeType(9));
				stringBuilder.Append(this.DescribeType(10));
				stringBuilder.Append(this.DescribeType(11));
			}
			else
			{
				TypeEntry<SqlType> entry = TypeRegistry.W((SqlType)sqlType);
				if (entry != null && entry.T() != null)
				{
					JsonArray row = new JsonArray();
					row.Add(entry.T().O);
					row.Add(entry.T().W);
					// The size is capped only when settings.d() is positive. For example, with a
					// limit of 8000 and an entry size of 2147483647, the row gets 8000; with a
					// limit of 0, the entry size is kept.
					if (this.settings.d() > 0 && entry.T().y > this.settings.d())
					{
						row.Add(this.settings.d());
					}
					else
					{
						row.Add(entry.T().y);
					}
					row.Add(entry.T().C);
					row.Add(entry.T().U);
					row.Add(entry.T().D);
					row.Add(entry.T().T);
					row.Add(entry.T().p);
					row.Add(entry.T().A);
					// Each nullable entry field is written as 0 when it has no value, so the row
					// always has all nineteen positions.
					if (entry.T().a != null)
					{
						row.Add(entry.T().a.Value);
					}
					else
					{
						row.Add(0);
					}
					row.Add(entry.T().r);
					if (entry.T().E != null)
					{
						row.Add(entry.T().E.Value);
					}
					else
					{
						row.Add(0);
					}
					row.Add(entry.T().gtp);
					if (entry.T().l != null)
					{
						row.Add(entry.T().l.Value);
					}
					else
					{
						row.Add(0);
					}
					if (entry.T().gtq != null)
					{
						row.Add(entry.T().gtq.Value);
					}
					else
					{
						row.Add(0);
					}
					row.Add(entry.T().I);
					if (entry.T().i != null)
					{
						row.Add(entry.T().i.Value);
					}
					else
					{
						row.Add(0);
					}
					if (entry.T().u != null)
					{
						row.Add(entry.T().u.Value);
					}
					else
					{
						row.Add(0);
					}
					if (entry.T().s != null)
					{
						row.Add(entry.T().s.Value);
					}
					else
					{
						row.Add(0);
					}
					this.AddRow(row);
					stringBuilder.Append(string.Format("The type '{0}' is added.", sqlType));
				}
				else
				{
					stringBuilder.Append(string.Format("The type '{0}' is not supported.", sqlType));
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Adds one row per ColumnMeta that TypeConverter.V derives from typeInfos, version, mode
		/// and options. The size cap uses this.settings rather than the options parameter.
		/// </summary>
		public void AddTypeRows(int version, ParameterInfo2[] typeInfos, int mode, ConnectionSettings2 options)
		{
			ColumnMeta[] array = TypeConverter.V(typeInfos, version, mode, options);
			foreach (ColumnMeta columnMeta in array)
			{
				JsonArray row = new JsonArray();
				int columnSize = columnMeta.U();
				if (this.settings.d() > 0 && columnMeta.U() > this.settings.d())
				{
					columnSize = this.settings.d();
				}
				short searchable = columnMeta.A();
				// For columns whose H() is -1 or -10, SEARCHABLE is forced to 3, whatever A()
				// returned.
				if (columnMeta.H() == -1 || -10 == columnMeta.H())
				{
					searchable = 3;
				}
				row.Add(columnMeta.d());
				row.Add(columnMeta.H());
				row.Add(columnSize);
				row.Add(columnMeta.k());
				row.Add(columnMeta.x());
				row.Add(columnMeta.e());
				row.Add(columnMeta.F());
				row.Add(columnMeta.T());
				row.Add(searchable);
				row.Add(columnMeta.L());
				row.Add(columnMeta.j());
				row.Add(columnMeta.B());
				row.Add(columnMeta.Y());
				row.Add(columnMeta.dc());
				row.Add(columnMeta.dd());
				row.Add(columnMeta.dH());
				row.Add(columnMeta.dG());
				row.Add(columnMeta.dU());
				row.Add(columnMeta.dk());
				this.AddRow(row);
			}
		}

		private ConnectionSettings2 settings;
	}

	/// <summary>
	/// Passes most calls straight to the wrapped reader, while IsNull, HasRows and Read also update
	/// a position counter that starts at -1.
	/// </summary>
	internal sealed class ForwardingDataReader : DataReader
	{
		private int position;

		private DataReader inner;

		public ForwardingDataReader(DataReader reader)
		{
			this.inner = reader;
			this.position = -1;
		}

		/// <summary>
		/// The ordinal -1 is checked only when the position is 0: it moves the position to -2 and
		/// reports true without asking the inner reader. When the inner reader reports null, the
		/// position is set to that ordinal.
		/// </summary>
		public bool IsNull(int ordinal)
		{
			bool result;
			if (ordinal == -1 && this.position == 0)
			{
				this.position = -2;
				result = true;
			}
			else if (this.inner != null && this.inner.IsNull(ordinal))
			{
				this.position = ordinal;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void ApplyFilter(IVisitor2 visitor)
		{
			this.inner.ApplyFilter(visitor);
		}

		public void Close()
		{
			this.inner.Close();
		}

		public int FieldCount()
		{
			int result = this.inner.FieldCount();
			return result;
		}

		public IColumnInfo[] GetColumns()
		{
			IColumnInfo[] result = this.inner.GetColumns();
			return result;
		}

		public int RowCount()
		{
			int result = this.inner.RowCount();
			return result;
		}

		public object GetValue(int ordinal)
		{
			object result = this.inner.GetValue(ordinal);
			return result;
		}

		public object GetMappedValue(int ordinal, int targetType)
		{
			object result = this.inner.GetMappedValue(ordinal, targetType);
			return result;
		}

		/// <summary>
		/// A position of -2 is reset to 0 and reported as true without consulting the inner reader.
		/// Otherwise each true result from the inner reader adds one to the position, and a null
		/// inner reader gives false.
		/// </summary>
		public bool HasRows()
		{
			bool result;
			if (this.position == -2)
			{
				this.position = 0;
				result = true;
			}
			else if (this.inner != null && this.inner.HasRows())
			{
				this.position++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// When the position is 0, this returns true and sets it to -2 without advancing the inner
		/// reader; for example, after HasRows moves -1 to 0, the next Read does not touch the inner
		/// reader. Otherwise each successful inner Read subtracts one from the position.
		/// </summary>
		public bool Read()
		{
			bool result;
			if (this.position == 0)
			{
				this.position = -2;
				result = true;
			}
			else if (this.inner.Read())
			{
				this.position--;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}

	/// <summary>
	/// Holds a byte buffer with a read position and per-chunk fields. HasMore reports whether
	/// unread bytes remain.
	/// </summary>
	internal sealed class ChunkReader
	{
		/// <summary>
		/// Buffer must be set first: a null Buffer is not the EmptyBytes instance, so the length
		/// check throws NullReferenceException. EmptyBytes is compared by reference, and any other
		/// zero-length array still gives false through the length check.
		/// </summary>
		public bool HasMore()
		{
			bool result;
			if (this.Buffer == ChunkReader.EmptyBytes)
			{
				result = false;
			}
			else if (this.Position >= this.Buffer.Length)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		public static readonly byte[] EmptyBytes = new byte[0];

		public byte[] Buffer = null;

		public int Position = 0;

		public int Flags;

		public int Index;

		public short Precision;

		public IColumnInfo Cell;

		public int Start;

		public int Length;
	}
}
