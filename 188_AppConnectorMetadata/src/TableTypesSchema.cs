/*
 * Lists the table and view types that the connection's metadata source reports, as the two-column
 * "sys_tableTypes" table. Each row pairs a type name with "TABLE" or "VIEW". Without a metadata
 * source, the list falls back to a single "TABLE" type and a single "VIEW" type.
 */
namespace App.Connector.Metadata {

internal sealed class TableTypesSchema : SchemaRowsBase {

    public TableTypesSchema() : base( "sys_tableTypes" ) {
        this.FixedColumnCount = 2;
        ExtraColumns = new ColumnBase[0];
        Columns = new ResultColumn[ this.FixedColumnCount + ExtraColumns.Length ];
        // Both columns are built directly as ColumnMapping instances rather than through the
        // Create helpers. Their arguments are identical except for the ordinal and the name.
        Columns[ NameOrdinal ] = new ColumnMapping( NameOrdinal, "EvdeFen", "D365FinOp", SchemaTableName, SchemaTableName, "Name", "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null );
        Columns[ TypeOrdinal ] = new ColumnMapping( TypeOrdinal, "EvdeFen", "D365FinOp", SchemaTableName, SchemaTableName, "Type", "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null );
        this.InitializeColumns();
    }

    public override ResultList<AuthParameters> GetTableTypes( DataStage stage, TableReference restrictions, ParameterList parameters ) {
        DataConnectionBase connection = (DataConnectionBase) ((ProviderContext) stage).GetConnection();
        MetadataSource source = connection.GetMetadataSource();
        string[] tableTypes, viewTypes;
        if ( source != null ) {
            tableTypes = source.GetTableTypes();
            viewTypes = source.GetViewTypes();
        }
        else {
            tableTypes = new string[ 1 ];
            tableTypes[ 0 ] = "TABLE";
            viewTypes = new string[ 1 ];
            viewTypes[ 0 ] = "VIEW";
        }
        ResultList<AuthParameters> rows = new ResultList<AuthParameters>();
        for ( int index = 0;  index < tableTypes.Length;  ++index ) {
            BatchRequest row = new BatchRequest( Columns.Length );
            // Values are appended with Add rather than SetValue, so their order must match the
            // ordinals: name first, then type. For example, a source reporting "TABLE" and "SYSTEM
            // TABLE" yields the rows (TABLE, TABLE) and (SYSTEM TABLE, TABLE).
            row.Add( tableTypes[ index ] );
            row.Add( "TABLE" );
            AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, RowMetadata, row ) ), true );
            rows.Add( result );
        }
        // View types follow all table types, each tagged "VIEW" in the type column.
        for ( int index = 0;  index < viewTypes.Length;  ++index ) {
            BatchRequest row = new BatchRequest( Columns.Length );
            row.Add( viewTypes[ index ] );
            row.Add( "VIEW" );
            AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, RowMetadata, row ) ), true );
            rows.Add( result );
        }
        return rows;
    }
    public static readonly int NameOrdinal = 0;
    public static readonly int TypeOrdinal = 1;
}
}
