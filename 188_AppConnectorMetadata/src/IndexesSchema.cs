/*
 * Builds the "sys_indexes" metadata table, one row per IndexRecord the connection returns for the
 * catalog, schema and table restrictions. The restrictions are passed to GetIndexes as plain
 * values, with no pattern filtering here. Every returned record is copied into a ten-column row by
 * the static ordinals. A failed fetch is rethrown as a ConnectorException, whereas the foreign-key
 * and key-column listings log the error and continue.
 */
namespace App.Connector.Metadata {

internal sealed class IndexesSchema : SchemaRowsBase {

    public IndexesSchema() : base( "sys_indexes" ) {
        this.FixedColumnCount = 10;
        base.ExtraColumns = new ColumnBase[0];
        // Ten slots, matching ordinals 0 to 9, since ExtraColumns is empty.
        Columns = new ResultColumn[ this.FixedColumnCount + base.ExtraColumns.Length ];
        Columns[ CatalogNameOrdinal ] = this.CreateStringColumn( CatalogNameOrdinal, "CatalogName", 255 );
        Columns[ SchemaNameOrdinal ] = this.CreateStringColumn( SchemaNameOrdinal, "SchemaName", 255 );
        Columns[ TableNameOrdinal ] = this.CreateStringColumn( TableNameOrdinal, "TableName", 512 );
        Columns[ IndexNameOrdinal ] = this.CreateStringColumn( IndexNameOrdinal, "IndexName", 255 );
        Columns[ ColumnNameOrdinal ] = this.CreateStringColumn( ColumnNameOrdinal, "ColumnName", 255 );
        Columns[ IsUniqueOrdinal ] = this.CreateBooleanColumn( IsUniqueOrdinal, "IsUnique" );
        Columns[ IsPrimaryOrdinal ] = this.CreateBooleanColumn( IsPrimaryOrdinal, "IsPrimary" );
        Columns[ TypeOrdinal ] = CreateNumberColumn( TypeOrdinal, "Type" );
        Columns[ SortOrderOrdinal ] = this.CreateStringColumn( SortOrderOrdinal, "SortOrder", 255 );
        Columns[ OrdinalPositionOrdinal ] = CreateNumberColumn( OrdinalPositionOrdinal, "Ordinal_Position" );
        this.InitializeColumns();
    }

    public override ResultList<AuthParameters> GetIndexes( DataStage stage, TableReference restrictions, ParameterList parameters ) {
        DataConnectionBase connection = (DataConnectionBase) ((ProviderContext) stage).GetConnection();
        string catalog = this.GetRestrictionValue( restrictions, "CatalogName", parameters );
        string schema = this.GetRestrictionValue( restrictions, "SchemaName", parameters );
        string table = this.GetRestrictionValue( restrictions, "TableName", parameters );
        IndexQueryOptions options = new IndexQueryOptions();
        // This lookup bypasses the cache, excludes hidden entries and requests both details and
        // extended information.
        options.UseCache = false;
        options.IncludeHidden = false;
        options.IncludeDetails = true;
        options.IncludeExtended = true;
        IndexRecord[] indexes;
        try {
            indexes = connection.GetIndexes( catalog, schema, table, options );
        }
        catch ( System.Exception ex ) {
            // The wrapped exception carries the original as its inner exception and its text from
            // StringHelper.GetMessage, with an empty first argument.
            throw new ConnectorException( "", StringHelper.GetMessage( ex ), ex );
        }
        // A null array from the connection gives an empty list; an empty array gives an empty list
        // through the loop.
        if ( indexes == null ) {
            return new ResultList<AuthParameters>();
        }
        ResultList<AuthParameters> rows = new ResultList<AuthParameters>();
        for ( int index = 0;  index < indexes.Length;  ++index ) {
            IndexRecord indexRecord = indexes[ index ];
            BatchRequest row = new BatchRequest( Columns.Length );
            row.SetSize( Columns.Length );
            row.SetValue( CatalogNameOrdinal, indexRecord.GetCatalogName() );
            row.SetValue( SchemaNameOrdinal, indexRecord.GetSchemaName() );
            row.SetValue( TableNameOrdinal, indexRecord.GetTableName() );
            row.SetValue( IndexNameOrdinal, indexRecord.GetIndexName() );
            row.SetValue( ColumnNameOrdinal, indexRecord.GetColumnName() );
            // string.Concat of one value yields its ToString text. A bool therefore becomes "True"
            // or "False" and a number its decimal form, so an ordinal position of 2 becomes "2".
            // The boolean and number columns all receive strings built this way.
            row.SetValue( IsUniqueOrdinal, string.Concat( indexRecord.IsUnique() ) );
            row.SetValue( IsPrimaryOrdinal, string.Concat( indexRecord.IsPrimary() ) );
            row.SetValue( TypeOrdinal, string.Concat( indexRecord.GetIndexType() ) );
            row.SetValue( SortOrderOrdinal, indexRecord.GetSortOrder() );
            row.SetValue( OrdinalPositionOrdinal, string.Concat( indexRecord.GetOrdinalPosition() ) );
            AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, RowMetadata, row ) ), true );
            rows.Add( result );
        }
        return rows;
    }
    public static readonly int CatalogNameOrdinal = 0;
    public static readonly int SchemaNameOrdinal = 1;
    public static readonly int TableNameOrdinal = 2;
    public static readonly int IndexNameOrdinal = 3;
    public static readonly int ColumnNameOrdinal = 4;
    public static readonly int IsUniqueOrdinal = 5;
    public static readonly int IsPrimaryOrdinal = 6;
    public static readonly int TypeOrdinal = 7;
    public static readonly int SortOrderOrdinal = 8;
    public static readonly int OrdinalPositionOrdinal = 9;
}
}
