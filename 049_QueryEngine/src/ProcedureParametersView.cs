/*
 * Serves the sys_procedureparameters system table, with twenty fixed columns plus any extra
 * columns parsed from the ProcedureParameters setting. BuildRows asks the connection for the
 * parameters of the named procedure and drops those whose name fails the ColumnName filter. It
 * builds one row per remaining parameter, and several cells come from named lookup values rather
 * than typed accessors. The IsOdbcTypeCode input switches DataType between the raw code and the
 * result of MapSqlType.
 */
using System;

namespace QueryEngine
{
	internal sealed class ProcedureParametersView : SystemTableBase
	{
		#region Fields (20) 

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int ProcedureNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DirectionIndex = 4;
		public static readonly int DataTypeIndex = 5;
		public static readonly int DataTypeNameIndex = 6;
		public static readonly int NumericPrecisionIndex = 7;
		public static readonly int LengthIndex = 8;
		public static readonly int NumericScaleIndex = 9;
		public static readonly int IsNullableIndex = 10;
		public static readonly int IsRequiredIndex = 11;
		public static readonly int IsArrayIndex = 12;
		public static readonly int DescriptionIndex = 13;
		public static readonly int OrdinalIndex = 14;
		public static readonly int ValuesIndex = 15;
		public static readonly int IsOdbcTypeCodeIndex = 16;
		public static readonly int SupportsStreamsIndex = 17;
		public static readonly int IsPathIndex = 18;
		public static readonly int DefaultIndex = 19;

		#endregion Fields 

		#region Constructors (1) 

		public ProcedureParametersView() : base("sys_procedureparameters") { }

		#endregion Constructors 

		#region Methods (2) 

		// Public Methods (2) 

		public override void InitializeColumns()
		{
			this.ColumnOffset = 20;
			// Extra column specs from settings are appended after index 19, so Columns has 20 +
			// ColumnSpecs.Length slots and every row is sized to match.
			this.ColumnSpecs = this.ParseColumnSpecs(SettingKey.ProcedureParameters);

			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];

			this.Columns[CatalogNameIndex] = this.CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
			this.Columns[SchemaNameIndex] = this.CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
			this.Columns[ProcedureNameIndex] = this.CreateSizedColumn(ProcedureNameIndex, "ProcedureName", 512);
			this.Columns[ColumnNameIndex] = this.CreateSizedColumn(ColumnNameIndex, "ColumnName", 512);
			this.Columns[DirectionIndex] = this.CreateIntegerColumn(DirectionIndex, "Direction");
			this.Columns[DataTypeIndex] = this.CreateIntegerColumn(DataTypeIndex, "DataType");
			this.Columns[DataTypeNameIndex] = this.CreateSizedColumn(DataTypeNameIndex, "DataTypeName", 32);
			this.Columns[NumericPrecisionIndex] = this.CreateIntegerColumn(NumericPrecisionIndex, "NumericPrecision");
			this.Columns[LengthIndex] = this.CreateIntegerColumn(LengthIndex, "Length");
			this.Columns[NumericScaleIndex] = this.CreateIntegerColumn(NumericScaleIndex, "NumericScale");
			this.Columns[IsNullableIndex] = this.CreateDefaultColumn(IsNullableIndex, "IsNullable");
			this.Columns[IsRequiredIndex] = this.CreateDefaultColumn(IsRequiredIndex, "IsRequired");
			this.Columns[IsArrayIndex] = this.CreateDefaultColumn(IsArrayIndex, "IsArray");
			this.Columns[DescriptionIndex] = this.CreateSizedColumn(DescriptionIndex, "Description", 512);
			this.Columns[OrdinalIndex] = this.CreateIntegerColumn(OrdinalIndex, "Ordinal");

			this.Columns[ValuesIndex] = this.CreateSizedColumn(ValuesIndex, "Values", 2000);
			// IsOdbcTypeCode is built with CreateColumn and a true flag rather than
			// CreateDefaultColumn; BuildRows reads it as an input and never writes its cell.
			this.Columns[IsOdbcTypeCodeIndex] = this.CreateColumn(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
			this.Columns[SupportsStreamsIndex] = this.CreateDefaultColumn(SupportsStreamsIndex, "SupportsStreams");
			this.Columns[IsPathIndex] = this.CreateDefaultColumn(IsPathIndex, "IsPath");
			this.Columns[DefaultIndex] = this.CreateSizedColumn(DefaultIndex, "Default", 2000);

			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection conn = (DataConnection)((MetadataQueryProvider)provider).GetContext();

			string catalog = this.ResolveName(source, "CatalogName", values);
			string schema = this.ResolveName(source, "SchemaName", values);
			string procedureName = this.ResolveName(source, "ProcedureName", values);
			LikeClause columnFilter = this.ResolveLikeClause(source, "ColumnName", values);
			// useOdbcTypeCode decides whether the DataType cell holds MapSqlType of the raw code
			// or the raw code itself.
			bool useOdbcTypeCode = StringUtil.ToBool(this.ResolveName(source, "IsOdbcTypeCode", values), false);

			OptionSetFive options = new OptionSetFive();
			options.Required = true;
			options.Unique = false;
			options.Indexed = false;
			options.Computed = true;
			options.Hidden = true;

			ScanSettings[] parameters = null;
			try
			{
				parameters = conn.GetProcedureParameters(catalog, schema, procedureName, options);
			}
			catch (System.Exception ex)
			{
				// When ShouldSwallow returns true the exception is rethrown; otherwise parameters
				// stays null and an empty list is returned.
				if (this.ShouldSwallow(provider, ex))
				{
					throw;
				}
			}

			if (parameters == null)
			{
				return new TypedList<ColumnSpec2>();
			}

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			for (int i = 0; i < parameters.Length; i++)
			{
				ScanSettings parameter = parameters[i];

				// The batch is created before the filter runs, so a rejected parameter still
				// allocates one, which is then discarded.
				CellBatch cells = new CellBatch(this.Columns.Length);
				cells.SetLength(this.Columns.Length);

				if (columnFilter.Pattern != null)
				{
					// The filter reads GetUnit, the accessor that also fills ColumnName. A Pattern
					// is tried first; otherwise a non-null Escape must match exactly.
					if (!StringUtil.IsLike(columnFilter.Pattern, parameter.GetUnit()))
						continue;
				}
				else if (columnFilter.Escape != null)
				{
					if (!StringUtil.NameEquals(columnFilter.Escape, parameter.GetUnit()))
						continue;
				}

				cells.Set(CatalogNameIndex, parameter.GetText());
				cells.Set(SchemaNameIndex, parameter.GetTitle());
				cells.Set(ProcedureNameIndex, parameter.GetKind());
				cells.Set(ColumnNameIndex, parameter.GetUnit());
				cells.Set(DirectionIndex, Convert.ToString(parameter.GetWidth()));
				// Example: with useOdbcTypeCode false a height of 4 is written as "4"; with it
				// true the cell holds MapSqlType(4) as text instead.
				cells.Set(DataTypeIndex, (useOdbcTypeCode ? this.MapSqlType(parameter.GetHeight()) : parameter.GetHeight()).ToString());
				cells.Set(DataTypeNameIndex, parameter.GetPrefix());
				cells.Set(NumericPrecisionIndex, Convert.ToString(parameter.GetLimit()));
				cells.Set(LengthIndex, Convert.ToString(parameter.GetDepth()));
				cells.Set(NumericScaleIndex, Convert.ToString(parameter.GetOffset()));
				cells.Set(IsNullableIndex, Convert.ToString(parameter.IsEnabled()));
				cells.Set(IsRequiredIndex, Convert.ToString(parameter.IsVisible()));

				// Lookup-derived flags are written as lowercase "true" or "false", while the
				// Convert.ToString cells above produce "True" or "False".
				bool isArray = StringUtil.ToBool(parameter.LookupValue("IsArray"), false);
				cells.Set(IsArrayIndex, isArray ? "true" : "false");
				cells.Set(DescriptionIndex, parameter.GetSuffix());
				cells.Set(OrdinalIndex, Convert.ToString(parameter.GetMode()));

				// Values and Default are copied exactly as LookupValue returns them, with no
				// parsing.
				cells.Set(ValuesIndex, parameter.LookupValue("values"));

				// SupportsStreams is true when either StreamInput or StreamOutput parses as true.
				bool supportsStreams = StringUtil.ToBool(parameter.LookupValue("StreamInput"), false) || StringUtil.ToBool(parameter.LookupValue("StreamOutput"), false);
				cells.Set(SupportsStreamsIndex, supportsStreams ? "true" : "false");
				bool isPath = StringUtil.ToBool(parameter.LookupValue("IsPath"), false);
				cells.Set(IsPathIndex, isPath ? "true" : "false");
				cells.Set(DefaultIndex, parameter.LookupValue("default"));

				this.FillValues(cells, parameter);

				ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, (CellBatch)null)), true);
				rows.Add(row);
			}

			return rows;
		}

		#endregion Methods 
	}
}
