using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Data;
#if NET40
using System.Data.Entity.Design.PluralizationServices;
#endif
using EvdeFen.ODBCm;




namespace DataProvider
{
    internal sealed class IdentityTable : SystemTableBase
    {
        public static readonly Int32 IdColumn = 0;

        public static readonly Int32 BatchColumn = 1;

        public static readonly Int32 OperationColumn = 2;

        public static readonly Int32 MessageColumn = 3;

        public IdentityTable()
        : base("sys_identity")
        {
        }
        
        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[ 4 ];
            Columns[ IdColumn ] = CreateSizedColumn( IdColumn, "Id", 255 );
            Columns[ BatchColumn ] = CreateSizedColumn( BatchColumn, "Batch", 255 );
            Columns[ OperationColumn ] = CreateSizedColumn( OperationColumn, "Operation", 255 );
            Columns[ MessageColumn ] = CreateSizedColumn( MessageColumn, "Message", 255 );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            ConnectionContext context;
            ChangeTracker tracker;
            RecordList2<AttributeCollection2> result;
            ConnectionSettings5[] columns;
            CookieJar columnMap;
            String idColumnName;
            RecordList2<AttributeCollection2> results;
            String batchId;
            ParsedStatement parsed;
            String operation;
            AttributeCollection2 row;
            TypeMappingList values;
            String errorMessage, errorCode, message;
            AttributeCollection2 record;
            BulkRowsTableManager manager;
            EvdeFenStatement resultStatement;
            ResultSet resultSet;
            ColumnInfoCollection columnInfo;
            QualifiedName tableName;
            IStatementBuilder connection;
            Int32 successOrdinal, codeOrdinal, messageOrdinal, idOrdinal;
            
            context = (ConnectionContext)( (ConnectionWrapper2)builder ).GetContext();
            tracker = context.GetCursor();
            result = new RecordList2<AttributeCollection2>();
            if ( tracker != null )
            {
                columns = MergeColumns( Columns, null );
                columnMap = BuildColumnMap( columns );
                idColumnName = ExtractErrorText( tracker.GetTable(), context );
                results = tracker.GetResults();
                batchId = tracker.GetBatchId();
                parsed = tracker.GetStatement();
                operation = "UNKNOWN";
                if ( parsed != null )
                {
                    if ( parsed.GetKind() == CommandKind.Insert )
                    {
                        operation = "INSERTED";
                    }
                    else if ( parsed.GetKind() == CommandKind.Update )
                    {
                        operation = "UPDATED";
                    }
                    else if ( parsed.GetKind() == CommandKind.Delete )
                    {
                        operation = "DELETED";
                    }
                    else if ( parsed.GetKind() == CommandKind.Upsert )
                    {
                        operation = "UPSERTED";
                    }
                }
                if ( results != null )
                {
                    // add the results
                    ItemEnumerator<AttributeCollection2> enumerator = results.CreateEnumerator();
                    try
                    {
                        while ( enumerator.MoveNext() )
                        {
                            row = enumerator.Current;
                            values = new TypeMappingList( columns.Length );
                            values.SetCount( columns.Length );
                            values.Set( IdColumn, row.GetValue( StringUtil.IsNullOrEmpty( idColumnName ) ? "Id" : idColumnName ) );
                            values.Set( BatchColumn, batchId );
                            values.Set( OperationColumn, operation );
                            if ( !StringUtil.ParseBool( row.GetValue( "Success" ), false ) )
                            {
                                errorMessage = row.GetValue( "ErrorMessage" );
                                errorCode = row.GetValue( "ErrorStatusCode" );
                                if ( !StringUtil.IsNullOrEmpty( errorMessage ) )
                                {
                                    message = StringUtil.IsNullOrEmpty( errorCode ) ? "FAILED" : errorCode + ":" + errorMessage;
                                    values.Set( MessageColumn, message );
                                }
                            }
                            record = new SchemaRowWrapper( new RowSource( "", new RowDefinition( false, columnMap, values, null ) ), true );
                            result.Add( record );
                        }
                    }
                    finally
                    {
                        if (enumerator != null) ((IDisposable)enumerator).Dispose();
                    }
                }
                else
                {
                    // add the results
                    manager = context.GetSessionInfo();
                    resultStatement = null;
                    resultSet = null;
                    try
                    {
                        tableName = QualifiedName.Begin( "LastResultInfo" ).GetAlias();
                        resultStatement = manager.QueryAllRows( tableName );
                        connection = manager.GetConnection( tableName );
                        resultSet = connection.CreateTable( resultStatement, null, 0 );
                        columnInfo = new ColumnInfoCollection( resultSet.GetColumnInfo() );
                    }
                    catch ( Exception )
                    {
                        if ( resultSet != null )
                        {
                            resultSet.Close();
                        }

                        if ( resultStatement != null )
                        {
                            resultStatement.Close();
                        }

                        return result;
                    }

                    try
                    {
                        successOrdinal = columnInfo.FindOrdinal( "Success", null );
                        codeOrdinal = columnInfo.FindOrdinal( "ErrorStatusCode", null );
                        messageOrdinal = columnInfo.FindOrdinal( "ErrorMessage", null );
                        idOrdinal = StringUtil.IsNullOrEmpty( idColumnName ) ? -1 : columnInfo.FindOrdinal( idColumnName, null );
                        while ( resultSet.Read() )
                        {
                            values = new TypeMappingList( columns.Length );
                            values.SetCount( columns.Length );
                            if ( idOrdinal > -1 )
                            {
                                values.Set( IdColumn, (String)resultSet.GetValue( idOrdinal, 16 ) );
                            }
                            values.Set( BatchColumn, batchId );
                            values.Set( OperationColumn, operation );
                            if ( !(Boolean)resultSet.GetValue( successOrdinal, 3 ) )
                            {
                                errorMessage = (String)resultSet.GetValue( messageOrdinal, 16 );
                                errorCode = (String)resultSet.GetValue( codeOrdinal, 16 );
                                if ( !StringUtil.IsNullOrEmpty( errorMessage ) )
                                {
                                    message = StringUtil.IsNullOrEmpty( errorCode ) ? "FAILED" : errorCode + ":" + errorMessage;
                                    values.Set( MessageColumn, message );
                                }
                            }
                            record = new SchemaRowWrapper( new RowSource( "", new RowDefinition( false, columnMap, values, null ) ), true );
                            result.Add( record );
                        }
                    }
                    finally
                    {
                        try
                        {
                            resultSet.Close();
                        }
                        catch ( Exception )
                        {

                        }

                        if ( resultStatement != null )
                        {
                            resultStatement.Close();
                        }
                    }
                }
            }
            return( result );
        }
        
        public static String ExtractErrorText( QualifiedName table, IDatabase database )
        {
            String result;
            ConnectionSettings5[] keys;
            
            result = "";
            try
            {
                if ( table != null )
                {
                    keys = database.GetIndexes( table.GetCatalog(), table.GetSchema(), table.GetName() );
                    foreach ( ConnectionSettings5 column in keys )
                    {
                        if ( column.AllowBatch() )
                        {
                            result = column.GetPassword();
                            break;
                        }
                    }
                }
            }
            catch ( Exception )
            {
                
            }
            return( result );
        }
    }
}
