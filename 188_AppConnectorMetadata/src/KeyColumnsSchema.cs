/*
 * Builds the "sys_keycolumns" metadata table by merging two sources into one list: key columns
 * from GetKeyColumns and import foreign keys from GetForeignKeys. The IsKey and IsForeignKey
 * restrictions decide which sources run, and the ColumnName restriction filters both, by pattern
 * or by exact name. Key rows come first, then foreign-key rows, and each row nulls the columns
 * that do not apply to it. Each source has its own try block, so a failure in one is logged and
 * the other still contributes rows.
 */
namespace App.Connector.Metadata {

internal sealed class KeyColumnsSchema : SchemaRowsBase {

    public KeyColumnsSchema() : base("sys_keycolumns") {
        base.FixedColumnCount = 12;
        ExtraColumns = new ColumnBase[0];
        Columns = new ResultColumn[ base.FixedColumnCount + ExtraColumns.Length ];
        Columns[ CatalogNameOrdinal ] = this.CreateStringColumn( CatalogNameOrdinal, "CatalogName", 255 );
        Columns[ SchemaNameOrdinal ] = this.CreateStringColumn( SchemaNameOrdinal, "SchemaName", 255 );
        Columns[ TableNameOrdinal ] = this.CreateStringColumn( TableNameOrdinal, "TableName", 512 );
        Columns[ ColumnNameOrdinal ] = this.CreateStringColumn( ColumnNameOrdinal, "ColumnName", 512 );
        Columns[ IsKeyOrdinal ] = this.CreateBooleanColumn( IsKeyOrdinal, "IsKey" );
        Columns[ IsForeignKeyOrdinal ] = this.CreateBooleanColumn( IsForeignKeyOrdinal, "IsForeignKey" );
        Columns[ PrimaryKeyNameOrdinal ] = this.CreateStringColumn( PrimaryKeyNameOrdinal, "PrimaryKeyName", 255 );
        Columns[ ForeignKeyNameOrdinal ] = this.CreateStringColumn( ForeignKeyNameOrdinal, "ForeignKeyName", 255 );
        Columns[ ReferencedCatalogNameOrdinal ] = this.CreateStringColumn( ReferencedCatalogNameOrdinal, "ReferencedCatalogName", 512 );
        Columns[ ReferencedSchemaNameOrdinal ] = this.CreateStringColumn( ReferencedSchemaNameOrdinal, "ReferencedSchemaName", 512 );
        Columns[ ReferencedTableNameOrdinal ] = this.CreateStringColumn( ReferencedTableNameOrdinal, "ReferencedTableName", 512 );
        Columns[ ReferencedColumnNameOrdinal ] = this.CreateStringColumn( ReferencedColumnNameOrdinal, "ReferencedColumnName", 512 );
        this.InitializeColumns();
    }

    public override ResultList<AuthParameters> GetKeyColumns( DataStage stage, TableReference restrictions, ParameterList parameters ) {
        DataConnectionBase connection = (DataConnectionBase) ((ProviderContext) stage).GetConnection();
        string catalog = this.GetRestrictionValue( restrictions, "CatalogName", parameters );
        string schema = this.GetRestrictionValue( restrictions, "SchemaName", parameters );
        string table = this.GetRestrictionValue( restrictions, "TableName", parameters );
        // The column name is read as a spec so it can be a LIKE pattern or a plain value. Catalog,
        // schema and table go to the connection unchanged as plain values.
        SchemaRowsBase.ColumnSpec column = GetRestrictionSpec( restrictions, "ColumnName", parameters );
        string foreignKeyFilter = this.GetRestrictionValue( restrictions, "IsForeignKey", parameters );
        string keyFilter = this.GetRestrictionValue( restrictions, "IsKey", parameters );
        bool includeForeignKeys, includeKeys;
        // With both flags given, each is parsed with false as fallback. With only IsForeignKey,
        // keys are off; with only IsKey, foreign keys are off and an unparseable IsKey counts as
        // true; with neither, both run. For example, IsForeignKey "true" alone returns only
        // foreign-key rows, and IsKey "false" alone returns an empty list.
        if ( foreignKeyFilter != null && keyFilter != null ) {
            includeForeignKeys = StringHelper.ParseBool( foreignKeyFilter, false );
            includeKeys = StringHelper.ParseBool( keyFilter, false );
        }
        else if ( foreignKeyFilter != null && keyFilter == null ) {
            includeForeignKeys = StringHelper.ParseBool( foreignKeyFilter, false );
            includeKeys = false;
        }
        else if ( foreignKeyFilter == null && keyFilter != null ) {
            includeForeignKeys = false;
            includeKeys = StringHelper.ParseBool( keyFilter, true );
        }
        else {
            includeForeignKeys = true;
            includeKeys = true;
        }
        ResultList<AuthParameters> rows = new ResultList<AuthParameters>();
        if ( includeKeys ) {
            KeyColumnQueryOptions options = new KeyColumnQueryOptions();
            // This lookup asks for cached data, excludes hidden columns and includes details and
            // extended properties.
            options.UseCache = true;
            options.IncludeHidden = false;
            options.IncludeDetails = true;
            options.IncludeExtended = true;
            try {
                ResultColumn[] keyColumns = connection.GetKeyColumns( catalog, schema, table, options );
                // The loop condition treats a null array as empty.
                for ( int index = 0;  keyColumns != null && index < keyColumns.Length;  ++index ) {
                    ResultColumn keyColumn = keyColumns[ index ];
                    // Columns whose IsKey is false are skipped, so only key columns become rows
                    // here.
                    if ( !keyColumn.IsKey() ) {
                        continue;
                    }
                    // A pattern takes precedence over a plain value, and the value is compared
                    // ignoring case. With neither, every column passes.
                    if ( column.Pattern != null ) {
                        if ( !StringHelper.MatchesLike( column.Pattern, keyColumn.GetColumnName() ) ) {
                            continue;
                        }
                    }
                    else if ( column.Value != null ) {
                        if ( !StringHelper.EqualsIgnoreCase( column.Value, keyColumn.GetColumnName() ) ) {
                            continue;
                        }
                    }
                    BatchRequest row = new BatchRequest( Columns.Length );
                    row.SetSize( Columns.Length );
                    row.SetValue( CatalogNameOrdinal, keyColumn.GetCatalogName() );
                    row.SetValue( SchemaNameOrdinal, keyColumn.GetSchemaName() );
                    row.SetValue( TableNameOrdinal, keyColumn.GetTableName() );
                    row.SetValue( ColumnNameOrdinal, keyColumn.GetColumnName() );
                    row.SetValue( IsKeyOrdinal, "true" );
                    row.SetValue( IsForeignKeyOrdinal, "false" );
                    // The primary key name comes from the column's extended properties and is set
                    // only when non-empty. Otherwise the slot keeps whatever SetSize left in it.
                    string primaryKeyName = keyColumn.GetExtendedProperty( "PrimaryKeyName" );
                    if ( !StringHelper.IsNullOrEmpty( primaryKeyName ) ) {
                        row.SetValue( PrimaryKeyNameOrdinal, primaryKeyName );
                    }
                    // Key rows have no referencing side, so the foreign-key columns are set to
                    // null explicitly.
                    row.SetValue( ForeignKeyNameOrdinal, null );
                    row.SetValue( ReferencedCatalogNameOrdinal, null );
                    row.SetValue( ReferencedSchemaNameOrdinal, null );
                    row.SetValue( ReferencedTableNameOrdinal, null );
                    row.SetValue( ReferencedColumnNameOrdinal, null );
                    this.FillExtraColumns( row, keyColumn );
                    AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, base.RowMetadata, row ) ), true );
                    rows.Add( result );
                }
            }
            catch ( System.Exception ex ) {
                // Rows added before the failure stay in the list. The error is logged and the
                // foreign-key source still runs if requested.
                connection.Log( ErrorFormatter.Format( ex ), 1, "SQL ", "Transc" );
            }
        }
        if ( includeForeignKeys ) {
            try {
                // Key type 1 asks for the table's own imported foreign keys, the same value
                // ForeignKeysSchema uses when no export direction is given.
                ForeignKeyRecord[] foreignKeys = connection.GetForeignKeys( catalog, schema, table, 1 );
                for ( int index = 0;  foreignKeys != null && index < foreignKeys.Length;  ++index ) {
                    ForeignKeyRecord foreignKey = foreignKeys[ index ];
                    if ( column.Pattern != null ) {
                        if ( !StringHelper.MatchesLike( column.Pattern, foreignKey.GetColumnName() ) ) {
                            continue;
                        }
                    }
                    else if ( column.Value != null ) {
                        if ( !StringHelper.EqualsIgnoreCase( column.Value, foreignKey.GetColumnName() ) ) {
                            continue;
                        }
                    }
                    BatchRequest row = new BatchRequest( Columns.Length );
                    row.SetSize( Columns.Length );
                    row.SetValue( CatalogNameOrdinal, foreignKey.GetCatalogName() );
                    row.SetValue( SchemaNameOrdinal, foreignKey.GetSchemaName() );
                    row.SetValue( TableNameOrdinal, foreignKey.GetTableName() );
                    row.SetValue( ColumnNameOrdinal, foreignKey.GetColumnName() );
                    row.SetValue( IsKeyOrdinal, "false" );
                    row.SetValue( IsForeignKeyOrdinal, "true" );
                    row.SetValue( PrimaryKeyNameOrdinal, foreignKey.GetPrimaryKeyName() );
                    row.SetValue( ForeignKeyNameOrdinal, foreignKey.GetForeignKeyName() );
                    string referencedCatalog = foreignKey.GetReferencedCatalogName();
                    // As in ForeignKeysSchema, a null referenced catalog or schema falls back to
                    // the connection's default.
                    row.SetValue( ReferencedCatalogNameOrdinal, referencedCatalog != null ? referencedCatalog : connection.GetDefaultCatalog() );
                    string referencedSchema = foreignKey.GetReferencedSchemaName();
                    row.SetValue( ReferencedSchemaNameOrdinal, referencedSchema != null ? referencedSchema : connection.GetDefaultSchema() );
                    row.SetValue( ReferencedTableNameOrdinal, foreignKey.GetReferencedTableName() );
                    row.SetValue( ReferencedColumnNameOrdinal, foreignKey.GetReferencedColumnName() );
                    this.FillExtraColumns( row, foreignKey );
                    AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, base.RowMetadata, row ) ), true );
                    rows.Add( result );
                }
            }
            catch ( System.Exception ex ) {
                connection.Log( ErrorFormatter.Format( ex ), 1, "SQL ", "Transc" );
            }
        }
        // Holds the key rows followed by the foreign-key rows; either part may be partial if its
        // source threw midway.
        ResultList<AuthParameters> allRows = rows;
        return allRows;
    }
    public static readonly int CatalogNameOrdinal = 0;
    public static readonly int SchemaNameOrdinal = 1;
    public static readonly int TableNameOrdinal = 2;
    public static readonly int ColumnNameOrdinal = 3;
    public static readonly int IsKeyOrdinal = 4;
    public static readonly int IsForeignKeyOrdinal = 5;
    public static readonly int PrimaryKeyNameOrdinal = 6;
    public static readonly int ForeignKeyNameOrdinal = 7;
    public static readonly int ReferencedCatalogNameOrdinal = 8;
    public static readonly int ReferencedSchemaNameOrdinal = 9;
    public static readonly int ReferencedTableNameOrdinal = 10;
    public static readonly int ReferencedColumnNameOrdinal = 11;
}
}
