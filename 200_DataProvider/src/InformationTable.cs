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
    internal sealed class InformationTable : SystemTableBase
    {
        public static readonly Int32 ProductColumn = 0;

        public static readonly Int32 VersionColumn = 1;

        public static readonly Int32 DatasourceColumn = 2;

        public static readonly Int32 NodeIdColumn = 3;

        public static readonly Int32 HelpUrlColumn = 4;

        public static readonly Int32 LicenseColumn = 5;

        public static readonly Int32 LocationColumn = 6;

        public static readonly Int32 EnvironmentColumn = 7;

        public static readonly Int32 DataSyncVersionColumn = 8;

        public static readonly Int32 DataSyncCategoryColumn = 9;

        public InformationTable()
        : base("sys_information")
        {
        }
        
        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[ 10 ];
            Columns[ ProductColumn ] = CreateSizedColumn( ProductColumn, "Product", 255 );
            Columns[ VersionColumn ] = CreateSizedColumn( VersionColumn, "Version", 2000 );
            Columns[ DatasourceColumn ] = CreateSizedColumn( DatasourceColumn, "Datasource", 255 );
            Columns[ NodeIdColumn ] = CreateSizedColumn( NodeIdColumn, "NodeId", 2000 );
            Columns[ HelpUrlColumn ] = CreateSizedColumn( HelpUrlColumn, "HelpURL", 2000 );
            Columns[ LicenseColumn ] = CreateSizedColumn( LicenseColumn, "License", 255 );
            Columns[ LocationColumn ] = CreateSizedColumn( LocationColumn, "Location", 4096 );
            Columns[ EnvironmentColumn ] = CreateSizedColumn( EnvironmentColumn, "Environment", 255 );
            Columns[ DataSyncVersionColumn ] = CreateSizedColumn( DataSyncVersionColumn, "DataSyncVersion", 255 );
            Columns[ DataSyncCategoryColumn ] = CreateSizedColumn( DataSyncCategoryColumn, "DataSyncCategory", 255 );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            RecordList2<AttributeCollection2> result;
            ConnectionSettings5[] columns;
            CookieJar columnMap;
            TypeMappingList values;
            
            result = new RecordList2<AttributeCollection2>();
            columns = MergeColumns( Columns, null );
            columnMap = BuildColumnMap( columns );
            values = new TypeMappingList( columns.Length );
            values.SetCount( columns.Length );
            values.Set( ProductColumn, DriverConfig.GetProperty( "Product" ) );
            values.Set( VersionColumn, DriverConfig.GetProperty( "Version" ) );
            values.Set( DatasourceColumn, DriverConfig.GetProperty( "Datasource" ) );
            values.Set( NodeIdColumn, DriverConfig.GetProperty( "NodeId" ) );
            values.Set( HelpUrlColumn, DriverConfig.GetProperty( "HelpURL" ) );
            values.Set( LicenseColumn, DriverConfig.GetProperty( "License" ) );
            values.Set( LocationColumn, DriverConfig.GetProperty( "Location" ) );
            values.Set( EnvironmentColumn, DriverConfig.GetProperty( "Environment" ) );
            values.Set( DataSyncVersionColumn, DriverConfig.GetProperty( "DataSyncVersion" ) );
            values.Set( DataSyncCategoryColumn, DriverConfig.GetProperty( "DataSyncCategory" ) );
            result.Add( new SchemaRowWrapper( new RowSource( "", new RowDefinition( false, columnMap, values, null ) ), true ) );
            
            return( result );
        }
    }
}
