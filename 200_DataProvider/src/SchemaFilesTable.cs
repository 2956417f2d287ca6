using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
#if NET40
using System.Data.Entity.Design.PluralizationServices;
#endif
using EvdeFen.ODBCm;




namespace DataProvider
{
    internal sealed class SchemaFilesTable : SystemTableBase
    {
        public static readonly Int32 CatalogNameColumn = 0;

        public static readonly Int32 SchemaNameColumn = 1;

        public static readonly Int32 NameColumn = 2;

        public static readonly Int32 TypeColumn = 3;

        public static readonly Int32 LocationColumn = 4;

        public SchemaFilesTable()
        : base("sys_schema_files")
        {
        }
        
        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[ 5 ];
            Columns[ CatalogNameColumn ] = CreateSizedColumn( CatalogNameColumn, "CatalogName", 255 );
            Columns[ SchemaNameColumn ] = CreateSizedColumn( SchemaNameColumn, "SchemaName", 255 );
            Columns[ NameColumn ] = CreateSizedColumn( NameColumn, "Name", 255 );
            Columns[ TypeColumn ] = CreateSizedColumn( TypeColumn, "Type", 255 );
            Columns[ LocationColumn ] = CreateSizedColumn( LocationColumn, "Location", 2000 );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            ConnectionContext context;
            String catalog;
            String schema;
            String name;
            ColumnKey[] tables;
            TableQueryOptions options;
            RecordList2<AttributeCollection2> result;
            ConnectionSettings5[] columns;
            CookieJar columnMap;
            AttributeCollection2 record;
            Int32 i;
            ColumnKey table;
            String location;
            TypeMappingList values;

            
            context = (ConnectionContext)( (ConnectionWrapper2)builder ).GetContext();
            catalog = GetSearchPattern( statement, "CatalogName", parameters );
            schema = GetSearchPattern( statement, "SchemaName", parameters );
            name = GetSearchPattern( statement, "Name", parameters );
            options = new TableQueryOptions();
            options.IncludeSchemaFiles = context.GetBoolSetting( ConnectionOption.IncludeSchemaFiles, true );
            options.IncludeSystemTables = false;
            options.IncludeDetails = true;
            options.IncludeLocations = true;
            options.IncludeViews = OperationRegistry.FormatOptions.GetBool( ConnectionOption.ShowViews, true );
            try
            {
                tables = context.GetTableRows( catalog, schema, name, null, options );
            }
            catch ( Exception ex )
            {
                throw new DetailedException( "", StringUtil.GetErrorMessage( ex ), ex );
            }
            if ( tables == null )
            {
                result = new RecordList2<AttributeCollection2>();
            }
            else
            {
                result = new RecordList2<AttributeCollection2>();
                columns = MergeColumns( Columns, null );
                columnMap = BuildColumnMap( columns );
                for ( i = 0;
                i < tables.Length;
                i++ )
                {
                    table = tables[ i ];
                    location = table.ResolveName( "Location" );
                    if ( StringUtil.IsNullOrEmpty( location ))
                    {
                        continue;
                    }
                    values = new TypeMappingList( columns.Length );
                    values.SetCount( columns.Length );
                    values.Set( CatalogNameColumn, table.GetCatalog() );
                    values.Set( SchemaNameColumn, table.GetSchema() );
                    values.Set( NameColumn, table.GetTable() );
                    values.Set( TypeColumn, table.GetColumn() );
                    values.Set( LocationColumn, location );
                    record = new SchemaRowWrapper( new RowSource( "", new RowDefinition( false, columnMap, values, null ) ), true );
                    result.Add( record );
                }
            }
            return result;
        }
    }
}
