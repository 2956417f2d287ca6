/*
 * Builds the rows of the "sys_connection_props" metadata table, one per connection property known
 * for a platform. The constructor lays out sixteen columns by the static ordinals.
 * GetConnectionProperties walks a PropertyRecord cursor from PropertyCatalog2 and copies chosen
 * fields of each record into a BatchRequest by those ordinals, wrapping each row as an
 * AuthParameters result. Restrictions pick one of two paths: a session-only listing filled mostly
 * with fixed text, or a full listing that skips restricted properties and, by default, invisible
 * ones. Values come from the live connection, and "*****" replaces any value the connection's
 * rules keep hidden.
 */
namespace App.Connector.Metadata {

internal sealed class ConnectionPropertiesSchema : SchemaRowsBase {

    /// <summary>
    /// Columns must have exactly FixedColumnCount plus ExtraColumns.Length slots. With no extra
    /// columns that is 16, matching ordinals 0 to 15, so a new column needs both a higher count and
    /// a new ordinal. InitializeColumns runs last, after every slot is filled.
    /// </summary>
    public ConnectionPropertiesSchema() : base( "sys_connection_props" ) {
        base.FixedColumnCount = 16;
        ExtraColumns = new ColumnBase[0];
        Columns = new ResultColumn[ base.FixedColumnCount + ExtraColumns.Length ];
        Columns[ NameOrdinal ] = this.CreateStringColumn( NameOrdinal, "Name", 255 );
        Columns[ ShortDescriptionOrdinal ] = this.CreateStringColumn( ShortDescriptionOrdinal, "ShortDescription", 2000 );
        Columns[ TypeOrdinal ] = this.CreateStringColumn( TypeOrdinal, "Type", 255 );
        Columns[ ValuesOrdinal ] = this.CreateStringColumn( ValuesOrdinal, "Values", 2000 );
        Columns[ DefaultOrdinal ] = this.CreateStringColumn( DefaultOrdinal, "Default", 2000 );
        Columns[ CategoryOrdinal ] = this.CreateStringColumn( CategoryOrdinal, "Category", 255 );
        Columns[ RequiredOrdinal ] = this.CreateBooleanColumn( RequiredOrdinal, "Required" );
        Columns[ ValueOrdinal ] = this.CreateStringColumn( ValueOrdinal, "Value", 255 );
        Columns[ IsSessionPropertyOrdinal ] = this.CreateStringColumn( IsSessionPropertyOrdinal, "IsSessionProperty", 255 );
        Columns[ SensitivityOrdinal ] = this.CreateStringColumn( SensitivityOrdinal, "Sensitivity", 255 );
        Columns[ PropertyNameOrdinal ] = this.CreateStringColumn( PropertyNameOrdinal, "PropertyName", 255 );
        Columns[ OrdinalPositionOrdinal ] = this.CreateIntegerColumn( OrdinalPositionOrdinal, "Ordinal" );
        Columns[ CategoryOrdinalPosition ] = this.CreateIntegerColumn( CategoryOrdinalPosition, "CatOrdinal" );
        Columns[ HierarchyOrdinal ] = this.CreateStringColumn( HierarchyOrdinal, "Hierarchy", 255 );
        Columns[ VisibleOrdinal ] = this.CreateBooleanColumn( VisibleOrdinal, "Visible" );
        Columns[ EtcOrdinal ] = this.CreateStringColumn( EtcOrdinal, "ETC", 2000 );
        this.InitializeColumns();
    }

    /// <summary>
    /// Reads the platform, IsSessionProperty and includeinvisible restrictions, then walks the
    /// catalog for that platform and returns one row per property that passes the filters. When the
    /// catalog yields null for the platform, the result is an empty list.
    /// </summary>
    public override ResultList<AuthParameters> GetConnectionProperties( DataStage stage, TableReference restrictions, ParameterList parameters ) {
        DataConnectionBase connection = (DataConnectionBase) ((ProviderContext) stage).GetConnection();
        ResultList<AuthParameters> rows = new ResultList<AuthParameters>();
        // An empty platform restriction falls back to "ado".
        string platform = StringHelper.DefaultIfEmpty( this.GetRestrictionValue( restrictions, "platform", parameters ), "ado" );
        // Absent or unparseable text counts as false, so the full listing is the default.
        bool sessionOnly = StringHelper.ParseBool( this.GetRestrictionValue( restrictions, "IsSessionProperty", parameters ), false );
        if ( sessionOnly ) {
            // Asked once before the loop, this decides for every session property whether its real
            // value or the mask is returned.
            bool revealValues = connection.CanRevealValues();
            PropertyRecord record = PropertyCatalog2.GetProperties( platform );
            if ( record == null ) {
                return new ResultList<AuthParameters>();
            }
            while ( record.MoveNext() ) {
                // Field 13 holds the session flag. Only records whose flag parses as true are
                // listed on this path.
                if ( !StringHelper.ParseBool( record.GetField( 13 ), false ) ) {
                    continue;
                }
                string propertyName = record.GetField( 0 );
                string value;
                if ( revealValues ) {
                    value = connection.GetPropertyValue( propertyName );
                }
                else {
                    value = "*****";
                }
                BatchRequest row = new BatchRequest( Columns.Length );
                row.SetSize( Columns.Length );
                row.SetValue( NameOrdinal, propertyName );
                // Session rows get their description, type and flags as fixed text rather than
                // from the record, and leave sensitivity, both ordinals, hierarchy and ETC null.
                row.SetValue( ShortDescriptionOrdinal, "This is a session property, used to save information about this connection." );
                row.SetValue( TypeOrdinal, "String" );
                row.SetValue( ValuesOrdinal, "" );
                row.SetValue( DefaultOrdinal, "" );
                row.SetValue( CategoryOrdinal, "" );
                row.SetValue( RequiredOrdinal, "false" );
                row.SetValue( ValueOrdinal, value );
                row.SetValue( IsSessionPropertyOrdinal, "true" );
                row.SetValue( SensitivityOrdinal, null );
                row.SetValue( PropertyNameOrdinal, propertyName );
                row.SetValue( OrdinalPositionOrdinal, null );
                row.SetValue( CategoryOrdinalPosition, null );
                row.SetValue( HierarchyOrdinal, null );
                row.SetValue( VisibleOrdinal, "false" );
                row.SetValue( EtcOrdinal, null );
                // The row is paired with the base RowMetadata, so its slots must follow the
                // constructor's ordinals.
                AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, base.RowMetadata, row ) ), true );
                rows.Add( result );
            }
        }
        else {
            // Absent or unparseable includeinvisible counts as false, which hides properties the
            // record marks invisible.
            bool includeInvisible = StringHelper.ParseBool( this.GetRestrictionValue( restrictions, "includeinvisible", parameters ), false );
            PropertyRecord record = PropertyCatalog2.GetProperties( platform );
            if ( record == null ) {
                return new ResultList<AuthParameters>();
            }
            // Names in this list pass both the restricted-property filter and the visibility
            // filter. The list exists only when the platform equals "apiserver", ignoring case,
            // and then holds the single name "RTK". Any other platform leaves it null, so no
            // property is exempt.
            string[] allowedNames = null;
            if ( StringHelper.EqualsIgnoreCase( "apiserver", platform ) ) {
                string[] names = new string[ 1 ];
                names[ 0 ] = "RTK";
                allowedNames = names;
            }
            while ( record.MoveNext() ) {
                string propertyName = record.GetField( 0 );
                bool isSessionProperty = StringHelper.ParseBool( record.GetField( 13 ), false );
                // A restricted property is dropped unless allowedNames contains it, compared
                // ignoring case. For example, on "apiserver" a restricted "RTK" is kept, but any
                // other restricted name is dropped.
                if ( connection.IsRestrictedProperty( propertyName ) && ( allowedNames == null || StringHelper.IndexOfIgnoreCase( allowedNames, propertyName ) == -1 ) ) {
                    continue;
                }
                string value;
                // Session properties show their value only when the connection allows revealing
                // values; others are masked when sensitive or secret.
                if ( isSessionProperty ? connection.CanRevealValues()
                        : ( !connection.IsSensitiveProperty( propertyName )
                            && !connection.IsSecretProperty( propertyName ) ) ) {
                    value = connection.GetPropertyValue( propertyName );
                }
                else {
                    value = "*****";
                }
                // Visibility is checked after the value is chosen. An invisible property is kept
                // only when includeinvisible is true or its name is in allowedNames.
                if ( !includeInvisible && !record.IsVisible() ) {
                    if ( allowedNames == null || StringHelper.IndexOfIgnoreCase( allowedNames, propertyName ) == -1 ) {
                        continue;
                    }
                }
                BatchRequest row = new BatchRequest( Columns.Length );
                row.SetSize( Columns.Length );
                // Record fields map to columns out of order: 1 name, 5 description, 2 type, 4
                // values, 3 default, 7 category, 6 required, 9 sensitivity, 12 hierarchy, 8
                // visible and 14 ETC. Field 0 is the property name used for value lookups.
                row.SetValue( NameOrdinal, record.GetField( 1 ) );
                row.SetValue( ShortDescriptionOrdinal, record.GetField( 5 ) );
                row.SetValue( TypeOrdinal, record.GetField( 2 ) );
                row.SetValue( ValuesOrdinal, record.GetField( 4 ) );
                row.SetValue( DefaultOrdinal, record.GetField( 3 ) );
                row.SetValue( CategoryOrdinal, record.GetField( 7 ) );
                row.SetValue( RequiredOrdinal, record.GetField( 6 ) );
                row.SetValue( ValueOrdinal, value );
                row.SetValue( IsSessionPropertyOrdinal, record.GetField( 13 ) );
                row.SetValue( SensitivityOrdinal, record.GetField( 9 ) );
                row.SetValue( PropertyNameOrdinal, propertyName );
                string ordinal = record.GetField( 10 );
                // Empty ordinal text becomes null, so the integer column gets no value instead of
                // an empty string. The category ordinal on the next lines follows the same rule.
                row.SetValue( OrdinalPositionOrdinal, StringHelper.IsNullOrEmpty( ordinal ) ? null : ordinal );
                string categoryOrdinal = record.GetField( 11 );
                row.SetValue( CategoryOrdinalPosition, StringHelper.IsNullOrEmpty( categoryOrdinal ) ? null : categoryOrdinal );
                row.SetValue( HierarchyOrdinal, record.GetField( 12 ) );
                row.SetValue( VisibleOrdinal, record.GetField( 8 ) );
                row.SetValue( EtcOrdinal, record.GetField( 14 ) );
                AuthParameters result = new ContextAccess( new RowContainer( "", new RowInfo( false, base.RowMetadata, row ) ), true );
                rows.Add( result );
            }
        }
        return rows;
    }
    /// <summary>
    /// These are the slot positions in Columns and in every row. As static readonly fields they are
    /// set before any constructor runs, so the constructor can index by them.
    /// </summary>
    public static readonly int NameOrdinal = 0;
    public static readonly int ShortDescriptionOrdinal = 1;
    public static readonly int TypeOrdinal = 2;
    public static readonly int ValuesOrdinal = 3;
    public static readonly int DefaultOrdinal = 4;
    public static readonly int CategoryOrdinal = 5;
    public static readonly int RequiredOrdinal = 6;
    public static readonly int ValueOrdinal = 7;
    public static readonly int IsSessionPropertyOrdinal = 8;
    public static readonly int SensitivityOrdinal = 9;
    public static readonly int PropertyNameOrdinal = 10;
    public static readonly int OrdinalPositionOrdinal = 11;
    public static readonly int CategoryOrdinalPosition = 12;
    public static readonly int HierarchyOrdinal = 13;
    public static readonly int VisibleOrdinal = 14;
    public static readonly int EtcOrdinal = 15;
}
}
