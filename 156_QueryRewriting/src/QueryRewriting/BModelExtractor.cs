/*
 * Builds the rows of four virtual system tables, each a SchemaRowsetBase subclass that declares
 * its columns in Initialize and fills a new ResultList on every BuildRows call. Each BuildRows
 * reaches the session the same way: it casts the query source to ConnectionAdapter and then casts
 * the result of gn() to Connection. Every row is built the same way: a RowValues sized to the
 * merged column array is filled by column index, then wrapped in RowSource, ResultSource and
 * RowResult. Column positions come from the static index fields, so Initialize and BuildRows must
 * agree on them. sys_lastresultinfo instead takes both its columns and its rows from the session's
 * cached last result.
 */
using System;
using System.Data.Common;
using System.Web;

using EvdeFen.ODBCm;
using QueryRewriting;

namespace QueryRewriting {
  //sys_connection_hierarchy(*, rpc)
  internal sealed class ConnectionHierarchyTable : SchemaRowsetBase {
    public ConnectionHierarchyTable()
      : base( "sys_connection_hierarchy" ) {
    }


#region Internal Methods

    /// <summary>
    /// The array holds exactly two slots, ContextColumn (0) and DefinitionColumn (1), and Columns
    /// is filled before base.Initialize runs.
    /// </summary>
    public override void Initialize() {
      this.Columns = new ColumnInfo2[ 2 ];
      this.Columns[ ContextColumn ] = CreateColumn( ContextColumn, "Context", 255 );
      this.Columns[ DefinitionColumn ] = CreateColumn( DefinitionColumn, "Definition", 20000 );

      base.Initialize();
    }

    /// <summary>
    /// Adds one row per entry in ResourceFiles, then one row per API hierarchy when the session has
    /// a view manager. A non-null Context value in the query keeps only the entries for which
    /// StringUtil2.uQ returns true, and a null Context keeps all of them in both loops.
    /// </summary>
    public override ResultList<ResultRow> BuildRows( IQuerySource source, ColumnSetNode node, BindParameterList parameters ) {
      string context = ResolveName( node, "Context", parameters );

      ResultList<ResultRow> _results = new ResultList<ResultRow>();
      ColumnInfo2[] columns = MergeColumns( this.Columns, null );
      FPS _columnInfos = BuildColumnIndex( columns );

      for( int k = 0; k < ConnectionHierarchyTable.ResourceFiles.Length; k++ ) {
        if( context != null && !StringUtil2.uQ( context, ConnectionHierarchyTable.ResourceFiles[ k ] ) ) {
          continue;
        }

        // The resource is read under the name minus its first character, while the Context column
        // stores the full name unchanged.
        string resourcePath = ConnectionHierarchyTable.ResourceFiles[ k ].Substring( 1 );
        string definition;

        try {
          definition = ( string )StringUtil2.gz( "HierarchyData", resourcePath );
        } catch( Exception ex ) {
          throw SqlExceptionFactory.WrapException( ErrorCode.wuh, ex, "Error reading the resource file : '{0}'", resourcePath );
        }

        RowValues _nativeColumnInfo = new RowValues( columns.Length );
        _nativeColumnInfo.R( columns.Length );
        _nativeColumnInfo.W( ConnectionHierarchyTable.ContextColumn, ConnectionHierarchyTable.ResourceFiles[ k ] );
        _nativeColumnInfo.W( ConnectionHierarchyTable.DefinitionColumn, definition );

        RowResult _row = new RowResult( new ResultSource( "", new RowSource( false, _columnInfos, _nativeColumnInfo, null ) ), true );
        _results.Add( _row );
      }

      // The cast chain requires the source to be a ConnectionAdapter; any other source type throws
      // InvalidCastException here.
      Connection rpcSession = ( Connection )( ( ConnectionAdapter )( ( object )source ) ).gn();

      INameBuilder rpcSchema = rpcSession.GetViewManager();

      // Without a view manager the API hierarchies are skipped and only the resource-file rows are
      // returned.
      if( rpcSchema != null ) {
        // The array holds flat pairs: each even index is the path passed to Quote, and the odd
        // index after it is the context name written to the row.
        string[] csAPIPaths = new string[] { "Resources/ado.json", "_api_ado",
          "Resources/jdbc.json", "_api_jdbc",
          "Resources/synch.json", "_api_synch",
          "Resources/enthubh.json", "_api_enthubh",
          "Resources/datahubh.json", "_api_datahubh"
        };

        // The loop steps by 2 so each pass reads one pair, e.g. _pathInd 2 reads
        // "Resources/jdbc.json" and "_api_jdbc".
        for( int _pathInd = 0; _pathInd < csAPIPaths.Length; _pathInd += 2 ) {
          string csAPIFragment = csAPIPaths[ _pathInd + 1 ];

          if( context != null && !StringUtil2.uQ( context, csAPIFragment ) ) {
            continue;
          }

          string definition = null;
          // Unlike the resource-file loop, a failure here only logs a level-2 warning, and the row
          // is still added with a null Definition.
          try {
            definition = rpcSchema.Quote( csAPIPaths[ _pathInd ], false );
          } catch( Exception ) {
            rpcSession.LogMessage( 2, LogCategory.CoreGeneral, "Warning: Unable to find the '{0}' hierarchy in the profile archive.", csAPIFragment );
          }

          RowValues _nativeColumnInfo = new RowValues( columns.Length );
          _nativeColumnInfo.R( columns.Length );
          _nativeColumnInfo.W( ConnectionHierarchyTable.ContextColumn, csAPIFragment );
          _nativeColumnInfo.W( ConnectionHierarchyTable.DefinitionColumn, definition );

          RowResult _row = new RowResult( new ResultSource( "", new RowSource( false, _columnInfos, _nativeColumnInfo, null ) ), true );
          _results.Add( _row );
        }

      }

      return _results;
    }

#endregion
#region Public Variables

    public static readonly int ContextColumn = 0;
    public static readonly int DefinitionColumn = 1;
    /// <summary>
    /// This refers to the same array instance as DriverMetadata.ProtocolAliases, so element changes
    /// made through either name are seen by both.
    /// </summary>
    public static readonly string[] ResourceFiles = DriverMetadata.ProtocolAliases;
#endregion
  }

  //sys_lastresultinfo(*, rpc)
  internal sealed class LastResultInfoTable : SchemaRowsetBase {
    public LastResultInfoTable()
      : base( "sys_lastresultinfo" ) {
    }


#region Internal Methods

    /// <summary>
    /// Columns is left unset and base.Initialize is not called; the shape comes from GetColumns on
    /// each call instead.
    /// </summary>
    public override void Initialize() {
      //No schema needed for this table, it is dynamic based on the result columns of
      //  the last query ran.
    }
    /// <summary>
    /// The column metadata is taken from the session's table cache at call time, so it follows
    /// whichever query last filled that cache on this connection.
    /// </summary>
    public override ColumnInfo2[] GetColumns( IQuerySource source ) {
      //get the driver info (results of the last query).
      Connection rpcSession = ( Connection )( ( ConnectionAdapter )( ( object )source ) ).gn();

      ResultList<ColumnInfo2> driverInfo = rpcSession.GetTableCache().l();
      ColumnInfo2[] columns = driverInfo.J();

      return columns;
    }

    public override ResultList<ResultRow> BuildRows( IQuerySource source, ColumnSetNode node, BindParameterList parameters ) {
      //get the driver info (results of the last query).
      Connection rpcSession = ( Connection )( ( ConnectionAdapter )( ( object )source ) ).gn();

      ResultState lastRecords = rpcSession.GetViewCache();

      ResultList<ResultRow> _results;

      // A dirty cache is reloaded through LoadLastResults; otherwise the results already held are
      // returned.
      if( lastRecords.IsDirty() ) {
        _results = lastRecords.LoadLastResults();
      } else {
        _results = lastRecords.GetResults();
      }

      //In all cases where there are no records to stream, it means we have a result set with no rows.
      return _results == null ? ( new ResultList<ResultRow>() ) : _results;
    }

#endregion
 }

  //SchemaName=sys, TableName=querymetrics
  internal sealed class QueryMetricsTable : SchemaRowsetBase {
    public QueryMetricsTable()
      : base( "sys_querymetrics" ) {
    }


#region Internal Methods

    /// <summary>
    /// There is a single column, at RowsReadColumn, which is 0 because that field is never
    /// assigned.
    /// </summary>
    public override void Initialize() {
      this.Columns = new ColumnInfo2[ 1 ];
      this.Columns[ QueryMetricsTable.RowsReadColumn ] = CreateVariantColumn( QueryMetricsTable.RowsReadColumn, "RowsRead" );

      base.Initialize();
    }


    /// <summary>
    /// Always returns exactly one row, built from the session's Counter.
    /// </summary>
    public override ResultList<ResultRow> BuildRows( IQuerySource source, ColumnSetNode node, BindParameterList parameters ) {
      Connection rpcSession = ( Connection )( ( ConnectionAdapter )( ( object )source ) ).gn();

      Counter metrics = rpcSession.GetSession2();
      ColumnInfo2[] columns = MergeColumns( this.Columns, null );

      ResultList<ResultRow> _results = new ResultList<ResultRow>();
      FPS _columnInfos = BuildColumnIndex( columns );
      {
        RowValues _nativeColumnInfo = new RowValues( columns.Length );
        _nativeColumnInfo.R( columns.Length );

        // Concatenating with "" turns the counter value into a string before it is stored.
        _nativeColumnInfo.W( QueryMetricsTable.RowsReadColumn, "" + metrics.Read() ); //RowsRead

        RowResult _row = new RowResult( new ResultSource( "", new RowSource( false, _columnInfos, _nativeColumnInfo, null ) ), true );
        _results.Add( _row );
      }

      return _results;
    }
#endregion
#region Public Variables

    /// <summary>
    /// There is no initializer, so this keeps the default 0, which matches the only slot in
    /// Columns.
    /// </summary>
    public static readonly int RowsReadColumn;
#endregion
  }

  //SchemaName=sys, TableName=auth_schemes
  internal sealed class AuthSchemesTable : SchemaRowsetBase {
    public AuthSchemesTable()
      : base( "sys_auth_schemes" ) {
    }

#region Internal Methods

    /// <summary>
    /// Adds one row per key enumerated from authSchemes.W(). When the option is absent, the method
    /// returns an empty result with no rows.
    /// </summary>
    public override ResultList<ResultRow> BuildRows( IQuerySource source, ColumnSetNode node, BindParameterList parameters ) {
      Connection rpcSession = ( Connection )( ( ConnectionAdapter )( ( object )source ) ).gn();
      IPropertySource nRPCSchema = ( IPropertySource )rpcSession.GetOption( OptionKey.vvu );

      ResultList<ResultRow> _results = new ResultList<ResultRow>();
      ColumnInfo2[] columns = MergeColumns( this.Columns, null );
      FPS _columnInfos = BuildColumnIndex( columns );

      if( nRPCSchema == null ) {
        return _results;
      }

      PropertyDictionary<string, AuthScheme> authSchemes = nRPCSchema.GetProperties();

      foreach( string authScheme in authSchemes.W() ) {
        RowValues _nativeColumnInfo = new RowValues( columns.Length );

        AuthScheme authScheme2 = authSchemes.Y( authScheme );

        _nativeColumnInfo.R( columns.Length );
        _nativeColumnInfo.W( AuthSchemesTable.AuthSchemeColumn, authScheme2.D() );
        // Interactive is declared as an integer column, but it is written as the string form of
        // I().
        _nativeColumnInfo.W( AuthSchemesTable.InteractiveColumn, "" + authScheme2.I() );
        _nativeColumnInfo.W( AuthSchemesTable.TokenStoreColumn, authScheme2.A() );

        RowResult _row = new RowResult( new ResultSource( "", new RowSource( false, _columnInfos, _nativeColumnInfo, null ) ), true );
        _results.Add( _row );
      }

      return _results;
    }

    /// <summary>
    /// The three columns occupy indexes 0 to 2, and the index fields below must stay in step with
    /// these array slots.
    /// </summary>
    public override void Initialize() {
      this.Columns = new ColumnInfo2[ 3 ];
      this.Columns[ AuthSchemesTable.AuthSchemeColumn ] = CreateColumn( AuthSchemesTable.AuthSchemeColumn, "AuthScheme", 100 );
      this.Columns[ AuthSchemesTable.InteractiveColumn ] = CreateIntegerColumn( AuthSchemesTable.InteractiveColumn, "Interactive" );
      this.Columns[ AuthSchemesTable.TokenStoreColumn ] = CreateColumn( AuthSchemesTable.TokenStoreColumn, "TokenStore", 100 );
      base.Initialize();
    }

#endregion
#region Public Variables

    public static readonly int AuthSchemeColumn = 0;
    public static readonly int InteractiveColumn = 1;
    public static readonly int TokenStoreColumn = 2;
#endregion
  }
}
