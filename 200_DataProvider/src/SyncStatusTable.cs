using System;
using System.IO;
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
    internal sealed class SyncStatusTable : SystemTableBase
    {
        public static readonly Int32 ReplicateIdColumn = 0;

        public static readonly Int32 SourceColumn = 1;

        public static readonly Int32 DestinationColumn = 2;

        public static readonly Int32 QueryColumn = 3;

        public static readonly Int32 LastModTimeColumn = 4;

        public static readonly Int32 LastRunTimeColumn = 5;

        public static readonly Int32 StatusColumn = 6;

        public static readonly Int32 InfoColumn = 7;

        public static readonly Int32 AffectedRowsColumn = 8;

        public static readonly Int32 OtherColumn = 9;

        public SyncStatusTable()
        : base("sys_syncstatus")
        {
        }
        
        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[ 10 ];
            Columns[ ReplicateIdColumn ] = CreateSizedColumn( ReplicateIdColumn, "ReplicateId", 255 );
            Columns[ SourceColumn ] = CreateSizedColumn( SourceColumn, "Source", 4000 );
            Columns[ DestinationColumn ] = CreateSizedColumn( DestinationColumn, "Destination", 4000 );
            Columns[ QueryColumn ] = CreateSizedColumn( QueryColumn, "Query", 4000 );
            Columns[ LastModTimeColumn ] = CreateFloatColumn( LastModTimeColumn, "LastModTime" );
            Columns[ LastRunTimeColumn ] = CreateFloatColumn( LastRunTimeColumn, "LastRunTime" );
            Columns[ StatusColumn ] = CreateSizedColumn( StatusColumn, "Status", 255 );
            Columns[ InfoColumn ] = CreateSizedColumn( InfoColumn, "Info", 255 );
            Columns[ AffectedRowsColumn ] = CreateStringColumn( AffectedRowsColumn, "AffectedRows" );
            Columns[ OtherColumn ] = CreateSizedColumn( OtherColumn, "Other", 4000 );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            RecordList2<AttributeCollection2> result;
            ConnectionContext context;
            String query;
            
            context = (ConnectionContext)( (ConnectionWrapper2)builder ).GetContext();
            query = GetSearchPattern( statement, "Query", parameters );
            result = GetSyncStatus( query, context );
            return( result );
        }
        
        private RecordList2<AttributeCollection2> GetSyncStatus( String query, ConnectionContext context )
        {
            RecordList2<AttributeCollection2> result;
            DeleteStatement parsed;
            StatusTable status;
            AttributeCollection2 record;

            result = new RecordList2<AttributeCollection2>();
            parsed = null;
            if ( !StringUtil.IsNullOrEmpty( query ) )
            {
                parsed = ParsedStatement.ParseSingle( query ).AsDelete();
            }
            status = StatusTable.Open( context, context.GetServerVersion() );
            status.SetQuery( parsed );
            while ( status.Read() )
            {
                record = ReaderFactory.Create();
                record.SetValue( "ReplicateId", status.GetReplicateId() );
                record.SetValue( "Source", status.GetSource() );
                record.SetValue( "Destination", status.GetDestination() );
                record.SetValue( "Query", status.GetQuery() );
                if ( status.GetLastModTime() != null )
                {
                    record.SetValue( "LastModTime", status.GetLastModTime().Format( "yyyy-MM-dd'T'HH:mm:ssZ" ) );
                }
                else
                {
                    record.SetValue( "LastModTime", null );
                }
                if ( status.GetLastRunTime() != null )
                {
                    record.SetValue( "LastRunTime", status.GetLastRunTime().Format( "yyyy-MM-dd'T'HH:mm:ssZ" ) );
                }
                else
                {
                    record.SetValue( "LastRunTime", null );
                }
                record.SetValue( "Status", status.GetStatus() );
                record.SetValue( "Info", status.GetInfo() );
                record.SetValue( "AffectedRows", status.GetAffectedRows() + "" );
                record.SetValue( "Other", status.GetOther() );
                result.Add( record );
            }
            return( result );
        }
    }
}
