/*
 * Defines the sys_tablecolumns metadata table: twenty fixed columns at ordinals 0 to 19, followed
 * by extra columns configured under CacheFeature.SysTableColumns. BuildRows resolves catalog,
 * schema and table names and the column-name, pseudo-column and key filters from the query. It
 * fetches column descriptions from the connection, drops those the filters reject and writes each
 * remaining one as a row of values, mostly strings. A failure while fetching columns is logged,
 * and the result is an empty list rather than an exception.
 */
using System;

namespace DataProviderSettings
{
	/// <summary>
	/// System metadata 'Columns' query.
	///
	/// - Describes the columns available from each table accessible through the driver that match the specified search pattern(s).
	///
	/// - Pseudo columns are defined by the 'PseudoColumns' connection setting.
	/// </summary>
	internal sealed class TableColumnsTable : SystemTable
	{
		/// <summary>
		/// These ordinals index both the columns array and every row, so they must stay contiguous
		/// from 0 and end one below FixedColumnCount.
		/// </summary>
		public static readonly int CatalogOrdinal = 0;
		public static readonly int SchemaOrdinal = 1;
		public static readonly int TableNameOrdinal = 2;
		public static readonly int ColumnNameOrdinal = 3;
		public static readonly int DataTypeOrdinal = 4;
		public static readonly int DataTypeNameOrdinal = 5;
		public static readonly int LengthOrdinal = 6;
		public static readonly int DisplaySizeOrdinal = 7;
		public static readonly int NumericScaleOrdinal = 8;
		public static readonly int IsNullableOrdinal = 9;
		public static readonly int DescriptionOrdinal = 10;
		public static readonly int OrdinalPositionOrdinal = 11;
		public static readonly int IsAutoIncrementOrdinal = 12;
		public static readonly int IsGeneratedOrdinal = 13;
		public static readonly int IsReadOnlyOrdinal = 14;
		public static readonly int IsKeyOrdinal = 15;
		public static readonly int NumericPrecisionOrdinal = 16;
		public static readonly int IsHiddenOrdinal = 17;
		public static readonly int IsArrayOrdinal = 18;
		public static readonly int IsPseudoColumnOrdinal = 19;

		/// <summary>
		/// Initializes a new instance of the <see cref="TableColumnsTable" /> class.
		/// </summary>
		public TableColumnsTable() : base("sys_tablecolumns")
		{
			// Must equal the count of fixed ordinals; extra columns start at this index, so two
			// configured aliases make a 22-slot array, with the aliases at 20 and 21.
			this.FixedColumnCount = 20;
			this.extraColumns = this.ParseExtraColumns(CacheFeature.SysTableColumns);
			this.columns = new ColumnInfo[this.FixedColumnCount + this.extraColumns.Length];

			// Required columns

			this.columns[TableColumnsTable.CatalogOrdinal] = this.CreateVarcharColumn(TableColumnsTable.CatalogOrdinal, "CatalogName", 255);
			this.columns[TableColumnsTable.SchemaOrdinal] = this.CreateVarcharColumn(TableColumnsTable.SchemaOrdinal, "SchemaName", 255);
			this.columns[TableColumnsTable.TableNameOrdinal] = this.CreateVarcharColumn(TableColumnsTable.TableNameOrdinal, "TableName", 512);
			this.columns[TableColumnsTable.ColumnNameOrdinal] = this.CreateVarcharColumn(TableColumnsTable.ColumnNameOrdinal, "ColumnName", 512);
			this.columns[TableColumnsTable.DataTypeOrdinal] = this.CreateIntColumn(TableColumnsTable.DataTypeOrdinal, "DataType");
			this.columns[TableColumnsTable.DataTypeNameOrdinal] = this.CreateVarcharColumn(TableColumnsTable.DataTypeNameOrdinal, "DataTypeName", 32);
			this.columns[TableColumnsTable.LengthOrdinal] = this.CreateIntColumn(TableColumnsTable.LengthOrdinal, "Length");
			this.columns[TableColumnsTable.DisplaySizeOrdinal] = this.CreateIntColumn(TableColumnsTable.DisplaySizeOrdinal, "DisplaySize");
			this.columns[TableColumnsTable.NumericScaleOrdinal] = this.CreateIntColumn(TableColumnsTable.NumericScaleOrdinal, "NumericScale");
			this.columns[TableColumnsTable.IsNullableOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsNullableOrdinal, "IsNullable");
			this.columns[TableColumnsTable.DescriptionOrdinal] = this.CreateVarcharColumn(TableColumnsTable.DescriptionOrdinal, "Description", 1024);
			this.columns[TableColumnsTable.OrdinalPositionOrdinal] = this.CreateIntColumn(TableColumnsTable.OrdinalPositionOrdinal, "Ordinal");
			this.columns[TableColumnsTable.IsAutoIncrementOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsAutoIncrementOrdinal, "IsAutoIncrement");
			this.columns[TableColumnsTable.IsGeneratedOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsGeneratedOrdinal, "IsGeneratedColumn");
			this.columns[TableColumnsTable.IsReadOnlyOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsReadOnlyOrdinal, "IsReadOnly");
			this.columns[TableColumnsTable.IsKeyOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsKeyOrdinal, "IsKey");
			this.columns[TableColumnsTable.NumericPrecisionOrdinal] = this.CreateIntColumn(TableColumnsTable.NumericPrecisionOrdinal, "NumericPrecision");
			this.columns[TableColumnsTable.IsHiddenOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsHiddenOrdinal, "IsHidden");
			this.columns[TableColumnsTable.IsArrayOrdinal] = this.CreateBoolColumn(TableColumnsTable.IsArrayOrdinal, "IsArray");
			// Only this column is built with an IsPseudoColumn property set to true in its
			// descriptor.
			this.columns[TableColumnsTable.IsPseudoColumnOrdinal] = this.CreateFlaggedBoolColumn(TableColumnsTable.IsPseudoColumnOrdinal, "IsPseudoColumn", true);

			// Must run after every fixed slot is filled: it appends the extra columns and then
			// reads each column's name to build columnIndex, so an empty slot would fail there.
			this.InitializeColumns();
		}

		/// <summary>
		/// Retrieves a resultset containing list of table columns for the given catalogs, schemas and tables where the column is also pattern-matched
		/// to the supplied inputs supplied in the provided 'SearchPattern'.
		/// </summary>
		/// <param name="context">Provider context.</param>
		/// <param name="query">The current query.</param>
		/// <param name="parameters">The parameters provided with the request.</param>
		public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag query, ColumnBinder parameters)
		{
			SageConnection jdbcConn = (SageConnection)((ConnectionMetadataProvider)context).GetContext();

			string catalogName = this.ResolveName(query, "CatalogName", parameters);
			string schemaName = this.ResolveName(query, "SchemaName", parameters);
			string tableName = this.ResolveName(query, "TableName", parameters);
			// The column-name filter carries two forms; the loop below uses Resolved when it is
			// non-null and falls back to Escaped otherwise.
			SystemTable.NameResolution inference = this.ResolveNameResolution(query, "ColumnName", parameters);
			// These two flags switch the loop to return only pseudo columns or only key columns.
			bool pseudoColsOnly = KeywordHelper.nT(this.ResolveName(query, "IsPseudoColumn", parameters), false);
			bool isKeysOnly = KeywordHelper.nT(this.ResolveName(query, "IsKey", parameters), false);

			QueryOptions opts = new QueryOptions();
			opts.X = true;
			opts.k = false;
			opts.R = true;
			opts.T = true;

			// opts.l is set only when the ShowAPICallColumn setting is false, which is also its
			// default.
			if (!jdbcConn.GetBoolSetting("ShowAPICallColumn", false))
			{
				opts.l = true;
			}

			// Chooses whether the Ordinal cell comes from the column itself or from how many rows
			// have already been emitted.
			bool naturalOrdinals = jdbcConn.GetBoolSetting("NaturalColumnOrdinal", true);

			ColumnInfo[] columns = null;
			try
			{
				// Unlike the other tables shown, a failure here is logged and swallowed: columns
				// stays null and the method returns an empty list.
				columns = jdbcConn.GetColumnRows(catalogName, schemaName, tableName, opts);
			}
			catch (Exception exception)
			{
				jdbcConn.LogMessage(ErrorHelper.S(exception), 1, "SQL ", "Transc");
			}

			if (columns == null)
			{
				return new RowList<IValueTree>();
			}

			string drivinngspecificPseudoColumns = jdbcConn.GetStringSetting("PseudoColumns");
			// pseudos is derived from the PseudoColumns setting and the requested table name; the
			// pseudo-column filter below checks names against it with DataTypeNames.k.
			RowList<zk> pseudos = DataTypeNames.L(drivinngspecificPseudoColumns, tableName);

			RowList<IValueTree> results = new RowList<IValueTree>();

			Connection typeConverter = jdbcConn.GetTelemetry();

			for (int n = 0; n < columns.Length; n++)
			{
				ColumnInfo column = columns[n];

				bool isPsuedoCol = KeywordHelper.nT(column.sg("IsPseudoColumn"), false);
				// With pseudoColsOnly false, ordinary columns pass, and a pseudo column passes
				// only if DataTypeNames.k finds its name in pseudos. With pseudoColsOnly true,
				// non-pseudo columns are skipped and pseudo columns pass without that check.
				if ((pseudoColsOnly && !isPsuedoCol) || (!pseudoColsOnly && isPsuedoCol && !DataTypeNames.k(pseudos, column.X())))
				{
					continue;
				}

				// isKey is true when QM() is true or Qd() is non-empty; the IsKey cell below
				// writes QM() alone, so the two can differ.
				bool isKey = column.QM() || (!KeywordHelper.Qk(column.Qd()));

				if (isKeysOnly && !isKey)
				{
					continue;
				}

				// When both Resolved and Escaped are null, no name filter applies and every column
				// that got this far is kept.
				if (inference.Resolved != null)
				{
					if (!KeywordHelper.Im(inference.Resolved, column.X()))
					{
						continue;
					}
				}
				else if (inference.Escaped != null)
				{
					if (!KeywordHelper.nF(inference.Escaped, column.X()))
					{
						continue;
					}
				}

				int type = column.b();
				string typeName = LS.E(column, jdbcConn.GetConnectionProvider());
				int size = column.L();
				int scale = column.J();
				bool isArray = KeywordHelper.nT(column.sg("IsArray"), false);

				RowValues row = new RowValues(this.columns.Length);
				row.M(this.columns.Length);
				row.R(TableColumnsTable.CatalogOrdinal, (object)column.M());
				row.R(TableColumnsTable.SchemaOrdinal, (object)column.f());
				row.R(TableColumnsTable.TableNameOrdinal, (object)column.d());
				row.R(TableColumnsTable.ColumnNameOrdinal, (object)column.X());
				// Numbers are stored as strings by concatenating them with an empty string; a size
				// of 255, for instance, becomes "255".
				row.R(TableColumnsTable.DataTypeOrdinal, (object)("" + type));
				row.R(TableColumnsTable.DataTypeNameOrdinal, (object)typeName);
				// A negative size leaves both Length and DisplaySize unwritten; a negative scale
				// does the same for NumericScale, and a negative n() for NumericPrecision.
				if (size > -1)
				{
					row.R(TableColumnsTable.LengthOrdinal, (object)("" + size));
					// The display size is computed by the telemetry object from the type, the size
					// and the broader isKey value.
					row.R(TableColumnsTable.DisplaySizeOrdinal, (object)("" + typeConverter.Vm(type, size, isKey)));
				}
				if (scale > -1)
				{
					row.R(TableColumnsTable.NumericScaleOrdinal, (object)("" + scale));
				}
				row.R(TableColumnsTable.IsNullableOrdinal, (object)("" + column.QS()));
				row.R(TableColumnsTable.DescriptionOrdinal, (object)column.Qf());
				// When naturalOrdinals is false, results.sB() is read before this row is added to
				// results.
				int value2 = naturalOrdinals ? column.S() : results.sB();
				row.R(TableColumnsTable.OrdinalPositionOrdinal, (object)("" + value2));
				row.R(TableColumnsTable.IsAutoIncrementOrdinal, (object)("" + column.QY()));
				row.R(TableColumnsTable.IsGeneratedOrdinal, (object)("" + column.R()));
				row.R(TableColumnsTable.IsReadOnlyOrdinal, (object)("" + column.QQ()));
				row.R(TableColumnsTable.IsKeyOrdinal, (object)("" + column.QM()));
				if (column.n() > -1)
				{
					row.R(TableColumnsTable.NumericPrecisionOrdinal, (object)("" + column.n()));
				}
				row.R(TableColumnsTable.IsHiddenOrdinal, (object)("" + column.Z()));
				// These two flags are written as the literal strings "true" and "false", while the
				// other boolean cells use the default string form of their values.
				row.R(TableColumnsTable.IsArrayOrdinal, (object)(isArray ? "true" : "false"));
				row.R(TableColumnsTable.IsPseudoColumnOrdinal, (object)(isPsuedoCol ? "true" : "false"));

				// Extra configured columns are filled last, from index 20 on, using sg with each
				// alias's DisplayName.
				this.FillRowValues(row, column);

				// Each row is wrapped with columnIndex, the map from lowercased column names to
				// ordinals, so its cells can be found by name.
				RowSource line = new RowSource("", new RowOptions(false, this.columnIndex, row, null));
				IValueTree item = new DataRowWrapper(line, true);

				results.Add(item);
			}

			return results;
		}
	}
}
