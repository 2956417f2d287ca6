/*
 * Builds the "sys_procedureparameters" metadata table, one row per parameter the connection
 * returns for the catalog, schema and procedure restrictions. GetProcedureParameters fetches
 * SourceColumn records with fixed options, filters them by the ColumnName restriction and copies
 * fifteen fields into each row by the static ordinals. A fetch failure is rethrown as a
 * ConnectorException, and a null result gives an empty list.
 */
namespace App.Connector.Metadata {

internal sealed class ProcedureParametersSchema : SchemaRowsBase {

    public ProcedureParametersSchema() : base( "sys_procedureparameters" ) {
        this.FixedColumnCount = 15;
        ExtraColumns = new ColumnBase[0];
        // Fifteen slots for ordinals 0 to 14, with no extra columns.
        Columns = new ResultColumn[ this.FixedColumnCount + ExtraColumns.Length ];
        Columns[ CatalogNameOrdinal ] = this.CreateStringColumn( CatalogNameOrdinal, "CatalogName", 255 );
        Columns[ SchemaNameOrdinal ] = this.CreateStringColumn( SchemaNameOrdinal, "SchemaName", 255 );
        Columns[ ProcedureNameOrdinal ] = this.CreateStringColumn( ProcedureNameOrdinal, "ProcedureName", 512 );
        Columns[ ColumnNameOrdinal ] = this.CreateStringColumn( ColumnNameOrdinal, "ColumnName", 512 );
        Columns[ DirectionOrdinal ] = this.CreateIntegerColumn( DirectionOrdinal, "Direction" );
        Columns[ DataTypeOrdinal ] = this.CreateIntegerColumn( DataTypeOrdinal, "DataType" );
        Columns[ DataTypeNameOrdinal ] = this.CreateStringColumn( DataTypeNameOrdinal, "DataTypeName", 32 );
        Columns[ NumericPrecisionOrdinal ] = this.CreateIntegerColumn( NumericPrecisionOrdinal, "NumericPrecision" );
        Columns[ LengthOrdinal ] = this.CreateIntegerColumn( LengthOrdinal, "Length" );
        Columns[ NumericScaleOrdinal ] = this.CreateIntegerColumn( NumericScaleOrdinal, "NumbericScale" );
        Columns[ IsNullableOrdinal ] = this.CreateBooleanColumn( IsNullableOrdinal, "IsNullable" );
        Columns[ IsRequiredOrdinal ] = this.CreateBooleanColumn( IsRequiredOrdinal, "IsRequired" );
        Columns[ IsArrayOrdinal ] = this.CreateBooleanColumn( IsArrayOrdinal, "IsArray" );
        Columns[ DescriptionOrdinal ] = this.CreateStringColumn( DescriptionOrdinal, "Description", 512 );
        Columns[ OrdinalPositionOrdinal ] = this.CreateIntegerColumn( OrdinalPositionOrdinal, "Ordinal" );
        this.InitializeColumns();
    }

    public override ResultList<AuthParameters> GetProcedureParameters( DataStage stage, TableReference restrictions, ParameterList parameters ) {
        DataConnectionBase connection = (DataConnectionBase) ((ProviderContext) stage).GetConnection();
        string catalog = this.GetRestrictionValue( restrictions, "CatalogName", parameters );
        string schema = this.GetRestrictionValue( restrictions, "SchemaName", parameters );
        string procedure = this.GetRestrictionValue( restrictions, "ProcedureName", parameters );
        // The column name is read as a spec so it can be a LIKE pattern or a plain value. The
        // other three restrictions go to the connection as plain values.
        SchemaRowsBase.ColumnSpec column = GetRestrictionSpec( restrictions, "ColumnName", parameters );
        ProcedureQueryOptions options = new ProcedureQueryOptions();
        // This lookup uses the cache, excludes hidden entries, and turns details off but extended
        // properties on.
        options.UseCache = true;
        options.IncludeHidden = false;
        options.IncludeDetails = false;
        options.IncludeExtended = true;
        SourceColumn[] procedureParameters;
        try {
            procedureParameters = connection.GetProcedureParameters( catalog, schema, procedure, options );
        }
        catch ( System.Exception ex ) {
            // The original exception becomes the inner exception, and its text comes from
            // StringHelper.GetMessage.
            throw new ConnectorException( "", StringHelper.GetMessage( ex ), ex );
        }
        if ( procedureParameters == null ) {
            return new ResultList<AuthParameters>();
        }
        ResultList<AuthParameters> rows = new ResultList<AuthParameters>();
        for ( int index = 0;  index < procedureParameters.Length;  ++index ) {
            SourceColumn parameter = procedureParameters[ index ];
            // The row is allocated before the column filter runs, so a parameter that fails the
            // filter simply discards its row.
            BatchRequest row = new BatchRequest( Columns.Length );
            row.SetSize( Columns.Length );
            // A LIKE pattern takes precedence. Otherwise a plain column name must match ignoring
            // case, and with neither, every parameter passes.
            if ( column.Pattern != null ) {
                if ( !StringHelper.MatchesLike( column.Pattern, parameter.GetColumnName() ) ) {
                    continue;
                }
            }
            else if ( column.Value != null ) {
                if ( !StringHelper.EqualsIgnoreCase( column.Value, parameter.GetColumnName() ) ) {
                    continue;
                }
            }
            row.SetValue( CatalogNameOrdinal, parameter.GetCatalogName() );
            row.SetValue( SchemaNameOrdinal, parameter.GetSchemaName() );
            row.SetValue( ProcedureNameOrdinal, parameter.GetProcedureName() );
            row.SetValue( ColumnNameOrdinal, parameter.GetColumnName() );
            // string.Concat turns each number or bool into its ToString text, so a length of 50
            // becomes "50" and a nullable flag becomes "True" or "False".
            row.SetValue( DirectionOrdinal, string.Concat( parameter.GetDirection() ) );
            row.SetValue( DataTypeOrdinal, string.Concat( parameter.GetDataType() ) );
            row.SetValue( DataTypeNameOrdinal, parameter.GetDataTypeName() );
            row.SetValue( NumericPrecisionOrdinal, string.Concat( parameter.GetPrecision() ) );
            row.SetValue( LengthOrdinal, string.Concat( parameter.GetLength() ) );
            row.SetValue( NumericScaleOrdinal, string.Concat( parameter.GetScale() ) );
            row.SetValue( IsNullableOrdinal, string.Concat( parameter.IsNullable() ) );
            row.SetValue( IsRequiredOrdinal, string.Concat( parameter.IsRequired() ) );
            // IsArray is read from the extended property text and parsed with false as fallback.
            // It is written as lowercase "true" or "false", so an absent property yields "false".
            bool isArray = StringHelper.ParseBool( parameter.GetExtendedProperty( "IsArray" ), false );
            row.SetValue( IsArrayOrdinal, isArray ? "true" : "false" );
            row.SetValue( DescriptionOrdinal, parameter.GetDescription() );
            row.SetValue( OrdinalPositionOrdinal, string.Concat( parameter.GetOrdinal() ) );
            // Extra columns are filled last, after every fixed slot; this class defines none.
            this.FillExtraColumns( row, parameter );
            AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, RowMetadata, row ) ), true );
            rows.Add( result );
        }
        return rows;
    }
    public static readonly int CatalogNameOrdinal = 0;
    public static readonly int SchemaNameOrdinal = 1;
    public static readonly int ProcedureNameOrdinal = 2;
    public static readonly int ColumnNameOrdinal = 3;
    public static readonly int DirectionOrdinal = 4;
    public static readonly int DataTypeOrdinal = 5;
    public static readonly int DataTypeNameOrdinal = 6;
    public static readonly int NumericPrecisionOrdinal = 7;
    public static readonly int LengthOrdinal = 8;
    public static readonly int NumericScaleOrdinal = 9;
    public static readonly int IsNullableOrdinal = 10;
    public static readonly int IsRequiredOrdinal = 11;
    public static readonly int IsArrayOrdinal = 12;
    public static readonly int DescriptionOrdinal = 13;
    public static readonly int OrdinalPositionOrdinal = 14;
}
}
