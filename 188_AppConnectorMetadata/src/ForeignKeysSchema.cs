/*
 * Builds the "sys_foreignkeys" metadata table. The constructor lays out eleven string columns by
 * the static ordinals. GetForeignKeys fetches foreign-key records from the connection, filters
 * them by LIKE patterns and turns each remaining record into a row. The ForeignKeyType restriction
 * sets the direction: export looks up keys through the Referenced* restrictions, while anything
 * else is treated as import and uses the plain catalog, schema and table restrictions. A fetch
 * error is logged and yields an empty result rather than an exception.
 */
namespace App.Connector.Metadata {

internal sealed class ForeignKeysSchema : SchemaRowsBase {

    public ForeignKeysSchema() : base( "sys_foreignkeys" ) {
        this.FixedColumnCount = 11;
        ExtraColumns = new ColumnBase[0];
        base.Columns = new ResultColumn[ this.FixedColumnCount + ExtraColumns.Length ];
        base.Columns[ CatalogNameOrdinal ] = this.CreateStringColumn( CatalogNameOrdinal, "CatalogName", 255 );
        base.Columns[ SchemaNameOrdinal ] = this.CreateStringColumn( SchemaNameOrdinal, "SchemaName", 255 );
        base.Columns[ TableNameOrdinal ] = this.CreateStringColumn( TableNameOrdinal, "TableName", 512 );
        base.Columns[ ColumnNameOrdinal ] = this.CreateStringColumn( ColumnNameOrdinal, "ColumnName", 512 );
        base.Columns[ PrimaryKeyNameOrdinal ] = this.CreateStringColumn( PrimaryKeyNameOrdinal, "PrimaryKeyName", 255 );
        base.Columns[ ForeignKeyNameOrdinal ] = this.CreateStringColumn( ForeignKeyNameOrdinal, "ForeignKeyName", 255 );
        base.Columns[ ReferencedCatalogNameOrdinal ] = this.CreateStringColumn( ReferencedCatalogNameOrdinal, "ReferencedCatalogName", 512 );
        base.Columns[ ReferencedSchemaNameOrdinal ] = this.CreateStringColumn( ReferencedSchemaNameOrdinal, "ReferencedSchemaName", 512 );
        base.Columns[ ReferencedTableNameOrdinal ] = this.CreateStringColumn( ReferencedTableNameOrdinal, "ReferencedTableName", 512 );
        base.Columns[ ReferencedColumnNameOrdinal ] = this.CreateStringColumn( ReferencedColumnNameOrdinal, "ReferencedColumnName", 512 );
        base.Columns[ ForeignKeyTypeOrdinal ] = this.CreateStringColumn( ForeignKeyTypeOrdinal, "ForeignKeyType", 20 );
        this.InitializeColumns();
    }

    public override ResultList<AuthParameters> GetForeignKeys( DataStage stage, TableReference restrictions, ParameterList parameters ) {
        DataConnectionBase connection = (DataConnectionBase) ((ProviderContext) stage).GetConnection();
        int keyType;
        SchemaRowsBase.ColumnSpec catalog, schema, table;
        string foreignKeyType = this.GetRestrictionValue( restrictions, "ForeignKeyType", parameters );
        BatchBodyWriter writer = new BatchBodyWriter();
        // The restriction text goes through NormalizeInto and is read back from the writer, so the
        // comparison below sees the normalized form, still matched ignoring case.
        StringHelper.NormalizeInto( foreignKeyType, writer );
        foreignKeyType = writer.ToString();
        // Only "FOREIGNKEY_TYPE_EXPORT" selects key type 2. A missing value or any other text,
        // including "FOREIGNKEY_TYPE_IMPORT", gives type 1.
        if ( StringHelper.EqualsIgnoreCase( "FOREIGNKEY_TYPE_EXPORT", foreignKeyType ) ) {
            keyType = 2;
            // In export mode the referenced names drive the lookup, so catalog, schema and table
            // describe the target side of the keys.
            catalog = GetRestrictionSpec( restrictions, "ReferencedCatalogName", parameters );
            schema = GetRestrictionSpec( restrictions, "ReferencedSchemaName", parameters );
            table = GetRestrictionSpec( restrictions, "ReferencedTableName", parameters );
        }
        else {
            keyType = 1;
            catalog = GetRestrictionSpec( restrictions, "CatalogName", parameters );
            schema = GetRestrictionSpec( restrictions, "SchemaName", parameters );
            table = GetRestrictionSpec( restrictions, "TableName", parameters );
        }
        ForeignKeyRecord[] foreignKeys = null;
        try {
            // Only the Value part of each spec goes to the connection. The Pattern part is applied
            // to the returned records below.
            foreignKeys = connection.GetForeignKeys( catalog.Value, schema.Value, table.Value, keyType );
        }
        catch ( System.Exception ex ) {
            // The exception is logged and swallowed, which leaves foreignKeys null so the method
            // returns an empty list.
            connection.Log( ErrorFormatter.Format( ex ), 1, "SQL ", "Transc" );
        }
        if ( foreignKeys == null ) {
            return new ResultList<AuthParameters>();
        }
        ResultList<AuthParameters> rows = new ResultList<AuthParameters>();
        for ( int index = 0;  index < foreignKeys.Length;  ++index ) {
            ForeignKeyRecord foreignKey = foreignKeys[ index ];
            // Catalog, schema and table patterns are checked here after the fetch.
            if ( catalog.Pattern != null ) {
                if ( !StringHelper.MatchesLike( catalog.Pattern, foreignKey.GetCatalogName() ) ) {
                    continue;
                }
            }
            // A record with a null schema name passes the schema pattern. The catalog pattern
            // above, by contrast, is applied whatever the catalog name is.
            if ( schema.Pattern != null && foreignKey.GetSchemaName() != null ) {
                if ( !StringHelper.MatchesLike( schema.Pattern, foreignKey.GetSchemaName() ) ) {
                    continue;
                }
            }
            if ( table.Pattern != null ) {
                // The table pattern is matched against the side that was restricted: the
                // referenced table for export, the key's own table for import.
                string tableName = keyType == 2 ? foreignKey.GetReferencedTableName() : foreignKey.GetTableName();
                if ( !StringHelper.MatchesLike( table.Pattern, tableName ) ) {
                    continue;
                }
            }
            BatchRequest row = new BatchRequest( base.Columns.Length );
            row.SetSize( base.Columns.Length );
            row.SetValue( CatalogNameOrdinal, foreignKey.GetCatalogName() );
            row.SetValue( SchemaNameOrdinal, foreignKey.GetSchemaName() );
            row.SetValue( TableNameOrdinal, foreignKey.GetTableName() );
            row.SetValue( ColumnNameOrdinal, foreignKey.GetColumnName() );
            row.SetValue( PrimaryKeyNameOrdinal, foreignKey.GetPrimaryKeyName() );
            row.SetValue( ForeignKeyNameOrdinal, foreignKey.GetForeignKeyName() );
            string referencedCatalog = foreignKey.GetReferencedCatalogName();
            // A null referenced catalog or schema is replaced by the connection's default catalog
            // or schema, so these columns fall back to the defaults instead of null.
            row.SetValue( ReferencedCatalogNameOrdinal, referencedCatalog != null ? referencedCatalog : connection.GetDefaultCatalog() );
            string referencedSchema = foreignKey.GetReferencedSchemaName();
            row.SetValue( ReferencedSchemaNameOrdinal, referencedSchema != null ? referencedSchema : connection.GetDefaultSchema() );
            row.SetValue( ReferencedTableNameOrdinal, foreignKey.GetReferencedTableName() );
            row.SetValue( ReferencedColumnNameOrdinal, foreignKey.GetReferencedColumnName() );
            // Reports the direction actually used, so a request with no ForeignKeyType is labelled
            // "FOREIGNKEY_TYPE_IMPORT".
            row.SetValue( ForeignKeyTypeOrdinal, keyType == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT" );
            this.FillExtraColumns( row, foreignKey );
            AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, RowMetadata, row ) ), true );
            rows.Add( result );
        }
        return rows;
    }
    public static readonly int CatalogNameOrdinal = 0;
    public static readonly int SchemaNameOrdinal = 1;
    public static readonly int TableNameOrdinal = 2;
    public static readonly int ColumnNameOrdinal = 3;
    public static readonly int PrimaryKeyNameOrdinal = 4;
    public static readonly int ForeignKeyNameOrdinal = 5;
    public static readonly int ReferencedCatalogNameOrdinal = 6;
    public static readonly int ReferencedSchemaNameOrdinal = 7;
    public static readonly int ReferencedTableNameOrdinal = 8;
    public static readonly int ReferencedColumnNameOrdinal = 9;
    public static readonly int ForeignKeyTypeOrdinal = 10;
}
}
