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
    internal sealed class QueryStatsTable : SystemTableBase
    {
        public static readonly Int32 IdColumn = 0;

        public static readonly Int32 SqlColumn = 1;

        public static readonly Int32 StartTimeColumn = 2;

        public static readonly Int32 IsRunningColumn = 3;

        public static readonly Int32 AffectedRowsColumn = 4;

        public QueryStatsTable()
        : base("sys_querystats")
        {
        }
        
        public override void InitializeColumns()
        {
            base.Columns = new ConnectionSettings5[ 5 ];
            base.Columns[ IdColumn ] = CreateSizedColumn( IdColumn, "Id", 255 );
            base.Columns[ SqlColumn ] = CreateSizedColumn( SqlColumn, "Sql", 255 );
            base.Columns[ StartTimeColumn ] = CreateFloatColumn( StartTimeColumn, "StartTime" );
            base.Columns[ IsRunningColumn ] = CreatePlainColumn( IsRunningColumn, "IsRunning" );
            base.Columns[ AffectedRowsColumn ] = CreateStringColumn( AffectedRowsColumn, "AffectedRows" );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            RecordList2<AttributeCollection2> result;
            String queryId;
            String connectionId;
            queryId = GetSearchPattern( statement, "Id", parameters );
            connectionId = GetSearchPattern( statement, "ConnectionId", parameters );
            result = GetQueryStats( connectionId, queryId );
            return( result );
        }
        
        private RecordList2<AttributeCollection2> GetQueryStats( String connectionId, String queryId )
        {
            RecordList2<AttributeCollection2> result;
            QueryStatus[] queries;
            
            result = new RecordList2<AttributeCollection2>();
            queries = ProgressTracker2.GetQueries( connectionId, queryId );
            foreach ( QueryStatus query in queries )
            {
                result.Add( CreateRow( query ) );
            }
            return( result );
        }

        private AttributeCollection2 CreateRow( QueryStatus query )
        {
            ConnectionSettings5[] columns;
            CookieJar columnMap;
            TypeMappingList values;
            AttributeCollection2 result;
            columns = MergeColumns( Columns, null );
            columnMap = BuildColumnMap( columns );
            values = new TypeMappingList( columns.Length );
            values.SetCount( columns.Length );
            values.Set( IdColumn, query.Id );
            values.Set( SqlColumn, query.Sql );
            values.Set( StartTimeColumn, query.StartTime == null ? null : query.StartTime.Format( "yyyy-MM-dd HH:mm:ss" ) );
            values.Set( IsRunningColumn, query.IsRunning ? "true" : "false" );
            values.Set( AffectedRowsColumn, query.AffectedRows + "" );
            result = new SchemaRowWrapper( new RowSource( "", new RowDefinition( false, columnMap, values, null ) ), true );
            return( result );
        }
    }
}
