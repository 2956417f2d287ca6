using System;


#pragma warning disable 1591, 1573, 0162, 0219


namespace XmlDataProvider
{
  /// <summary>
  /// Retrieves and processes data from the source file into a result set.
  /// \liScope Global
  /// \nosubgrouping
  /// </summary>
  internal class XmlIteratorCommand : XmlProviderOps, ICommand, ColumnMap
  {
    private SchemaDefinition tableSchema;
    internal IRequestParameters[] Columns;
    private bool affectedRowsHandled;

    /// \brief  Retuns an empty string for the caller.
    public string GetCommandText()
    {
      string result = "";
      return result;
    }

    /// \brief  Entry point for reading the result set.
    public void Execute( IExecutionContext pPOM )
    {
      base.Initialize( pPOM );

      bool bBackwardsCompatabilityMode = StringHelper.bL( Schema.YY( "BackwardsCompatibilityMode" ), false );
      // Both paths then run a method that reuses the rows saved under the iterator id when they
      // exist.
      if ( bBackwardsCompatabilityMode )
        this.ExecutePaged( pPOM );
      else
        Initialize( pPOM );
    }

    /// \brief  Reads the result set in backwards compatibility mode.
    public void ExecutePaged( IExecutionContext pPOM )
    {
      string strIteratorID = "XML-" + ConnectionHelper.oe( pPOM, Schema );
      Schema.sh( "iteratorid", strIteratorID );

      // Paging is on by default only for a parsed query that is not a join, an aggregate, or the
      // T() kind; an explicit enablepaging value overrides this.
      UseBuilder = StringHelper.bL( Schema.YY( "enablepaging" ), Query != null && Query.V() != xGB.Join && Query.V() != xGB.Aggregate && !Query.T() );

      // Use the iteratorid to get the state information saved in the state store,
      // so the same columns and row data can be returned without calling the service again.
      IStateStore statestore = (IStateStore) pPOM.Yb( "statestore" );
      SessionHolder objState = (SessionHolder) statestore.br( strIteratorID );

      // Saved state from an earlier call with the same iterator id supplies the reader, so its
      // rows are replayed instead of fetched again.
      if ( objState != null )
        Reader = objState.Handle;
      else
        Reader = null;

      if ( Reader != null && !UseBuilder )
      {
        // When CU() is true, all saved rows are pushed; otherwise the reader is only reset through
        // CA().
        if ( Reader.CU() )
          XmlProviderOps.ReadAllRows( Context, Schema, Reader );
        else
          Reader.CA();
      }
      else
      {
        Schema.sh( "usevectoritems", "TRUE" );

        Schema.sh( "getallrepeatelementtags", StringHelper.bt( Schema.YY( "getallrepeatelementtags" ), "FALSE" ) );

        if ( UseBuilder )
          Schema.sh( "pushrowsnext", "FALSE" );
        else
          Schema.sh( "pushrowsnext", "TRUE" );

        // If the user supplied repeat elements, then use those.
        // If they supplied an xpath, then use that.
        if ( Schema.YC( "repeatelement" ) == 0 && !StringHelper.LJ( Schema.YY( "xpath" ) ) )
        {
          // Split the different XPaths apart.
          int iIndex = 0;
          foreach ( string strPath in StringHelper.lT( Schema.YY( "xpath" ), true, ";" ) )
          {
            Schema.gY( "repeatelement", strPath, iIndex );
            iIndex++;
          }
        }

        if ( Query == null )
        {
          Context.gU( new XmlGetOperation(), Schema, this );
          return;
        }

        if ( Query.T() )
        {
          string strTableName;
          if ( ( Query.Hp() != null ) && ( Query.Hp().Uo() != null ) )
            strTableName = Query.Hp().Uo().F();
          else
            strTableName = Query.c();

          // Because ".rsb" is appended first, the emptiness check below is always true and the
          // throw in the else branch is never reached.
          strTableName = strTableName + ".rsb";
          if ( !StringHelper.LJ( strTableName ) )
          {
            Schema.sh( "@info", "" );
            IRequestParameters[] acdColumns = Context.gm( strTableName, Schema, ( IRequestParameters ) null );
            ItemList acdOutputColumns = new ItemList();

            foreach ( IRequestParameters acdColumn in acdColumns )
            {
              // Only columns whose info:type is output are kept as result columns.
              if ( acdColumn.YY( "info:type" ) != null && acdColumn.YY( "info:type" ).Equals( "output" ) )
                acdOutputColumns.Add( acdColumn );
            }

            Columns = new IRequestParameters[ acdOutputColumns.K() ];

            for ( int i = 0 ; i < acdOutputColumns.K() ; i++ )
            {
              Columns[ i ] = (IRequestParameters) acdOutputColumns.T( i );
            }
            // Must run after Columns is filled, since tableSchema is null on this path and the
            // aggregate lookup reads Columns.
            AdjustAggregatePaths( Schema );
          }
          else
            throw new ProviderException( "XMLProviderError", "Failed to get columns for table." );

          this.MapSchemaColumns( Context, Columns, Schema, this, !UseBuilder );
        }
        else        // Get the columns from the Table Name.
        {
          ITableReference xPath = Query.n();
          ErrorCode node = xPath.Uo();
          string strTableName = node.F();

          // The URI is replaced with a table-specific local URI only when the current one
          // qualifies under DataSourceHelper.u and a non-empty result comes back.
          if ( DataSourceHelper.u( Schema.YY( "uri" ) ) )
          {
            string strLocalURI = DataSourceHelper.n( Context, strTableName );
            if ( !StringHelper.LJ( strLocalURI ) )
              Schema.sh( "uri", strLocalURI );
          }
          ColumnDefinition[] acdColumns = ConnectionHelper.QX( Connection, node.I(), node.w(), node.F() );
          tableSchema = new SchemaDefinition( acdColumns );

          AdjustAggregatePaths( Schema );
          Schema.sh( "query:table", node.F() );
          bool bIsUpdateDeleteInsert = ( Query.V() == xGB.Update || Query.V() == xGB.Upsert || Query.V() == xGB.Delete || Query.V() == xGB.Insert );
          // Reads never report affected rows, so the flag starts as handled for them.
          affectedRowsHandled = !bIsUpdateDeleteInsert;
          this.MapSchemaColumns( Context, tableSchema, Schema, this, !UseBuilder );

          // If no row reported a count during mapping, a count of 1 is pushed so the statement
          // still returns an affected-row result.
          if (!affectedRowsHandled)
          {
            // Have to return the number of affected rows if this was an update/delete/insert statement.
            Context.Jf( "@affectedrows", "1" );
            Context.CJ();
          }
        }
      }
    }

    /// \brief  Passes the paths and names of aggregate columns to the parameters.
    private void AdjustAggregatePaths( IRequestParameters pPCC )
    {
      // tableSchema takes priority; Columns is used only when no table schema was built.
      int iCount = 0;

      if ( tableSchema != null )
      {
        iCount = tableSchema.E();
      }
      else
      {
        iCount = Columns.Length;
      }

      for ( int i = 0 ; i < iCount ; i++ )
      {
        string strValueFormat = "";
        // Determine if any of the columns are aggregates.

        if ( tableSchema != null )
          strValueFormat = StringHelper.bt( tableSchema.gi( i, "other:valueformat" ), "" );
        else
          strValueFormat = StringHelper.bt( Columns[ i ].YY( "other:valueformat" ), "" );

        // For every column whose valueformat is aggregate, adds its lower-cased xPath and name to
        // the splitaggregate lists.
        if ( strValueFormat.ToLower().Equals( "aggregate" ) )
        {
          // Determine the aggregate path.
          string strAggregatePath;

          if ( tableSchema != null )
            strAggregatePath = StringHelper.bt( tableSchema.gi( i, "other:xPath" ), "" ).ToLower();
          else
            strAggregatePath = StringHelper.bt( Columns[ i ].YY( "other:xPath" ), "" ).ToLower();

          string strColumnName = "";

          if ( tableSchema != null )
          {
            strColumnName = tableSchema.B( i );
          }
          else
          {
            strColumnName = Columns[ i ].YY( "columnname" );
            // Falls back to info:name when the column row has no columnname.
            if ( strColumnName == null )
              strColumnName = Columns[ i ].YY( "info:name" );
          }

          pPCC.sX( "splitaggregatepath", strAggregatePath );
          pPCC.sX( "splitaggregatename", strColumnName.ToLower() );
        }

      }

    }

    /// \brief  Reads the result set.
    /// \liExceptions None
    public void Initialize( IExecutionContext pPOM )
    {
      string strIteratorID = string.Concat( "XML-", ConnectionHelper.oe( pPOM, Schema ) );
      Schema.sh( "iteratorid", strIteratorID );

      UseBuilder = StringHelper.bL( Schema.YY( "enablepaging" ), Query != null && Query.V() != xGB.Join && Query.V() != xGB.Aggregate && !Query.T() );

      // Use the iteratorid to get the state information saved in the state store,
      // so the same columns and row data can be returned without calling the service again.
      IStateStore statestore = (IStateStore) pPOM.Yb( "statestore" );
      SessionHolder objState = (SessionHolder) statestore.br( strIteratorID );

      if ( objState != null )
        Reader = objState.Handle;
      else
        Reader = null;

      if ( Reader != null && !UseBuilder )
      {
        if ( Reader.CU() )
          XmlProviderOps.ReadAllRows( Context, Schema, Reader );
        else
        {
          Reader.CA();

          // After a reset, the session kept alongside the reader rewrites its cached result rows.
          XmlGetOperation schemaState = objState.Session;
          if ( schemaState != null )
            WriteResultRows( schemaState );
        }
      }
      else
      {
        if ( UseBuilder )
        {
          Schema.sh( "pushrowsnext", "FALSE" );
        }
        else
        {
          Schema.sh( "pushrowsnext", "TRUE" );

          // Another special mode for controlling error pushes.
          bool bPushErrorsInResultSet = DataSourceHelper.F( Context, Schema, Delimiter, WildCard );
          // Error rows are pushed into the result set only in non-paged mode.
          if ( bPushErrorsInResultSet )
          {
            Schema.sh( "pusherrorsinresultset", "TRUE" );
          }
        }

        // Without a parsed query, run the get operation directly.
        if ( Query == null )
        {
          // With no parsed query, the get operation runs directly with the current parameters.
          Context.gU( new XmlGetOperation(), Schema, this );
        }
        else if ( Query.T() )
        {
          // If the user supplied repeat elements, then use those.
          // If they supplied an xpath, then use that.
          if ( Schema.YC( "repeatelement" ) == 0 && !StringHelper.LJ( Schema.YY( "xpath" ) ) )
          {
            // Split the different XPaths apart.
            int iIndex = 0;
            foreach ( string strPath in StringHelper.lT( Schema.YY( "xpath" ), true, ";" ) )
            {
              Schema.gY( "repeatelement", strPath, iIndex );
              iIndex++;
            }
          }

          string strTableName;
          if ( ( Query.Hp() != null ) && ( Query.Hp().Uo() != null ) )
            strTableName = Query.Hp().Uo().F();
          else
            strTableName = Query.c();

          strTableName = strTableName + ".rsb";
          if ( !StringHelper.LJ( strTableName ) )
          {
            Schema.sh( "@info", "" );
            IRequestParameters[] acdColumns = Context.gm( strTableName, Schema, ( IRequestParameters ) null );
            ItemList acdOutputColumns = new ItemList();

            foreach ( IRequestParameters acdColumn in acdColumns )
            {
              if ( acdColumn.YY( "info:type" ) != null && acdColumn.YY( "info:type" ).Equals( "output" ) )
                acdOutputColumns.Add( acdColumn );
            }

            Columns = new IRequestParameters[ acdOutputColumns.K() ];

            for ( int i = 0 ; i < acdOutputColumns.K() ; i++ )
            {
              Columns[ i ] = (IRequestParameters) acdOutputColumns.T( i );
            }
            AdjustAggregatePaths( Schema );
          }
          else
            throw new ProviderException( "XMLProviderError", "Failed to get columns for table." );

          this.MapSchemaColumns( Context, Columns, Schema, this, !UseBuilder );
        }
        else
        {
          string strDataModel;
          bool bRelational;

          // First check to see if the user has specified a data model; if they have, it overrides
          // the connection setting.
          if ( !StringHelper.LJ( Schema.YY( "datamodel" ) ) )
          {
            // A datamodel request parameter overrides the connection's DataModel. Both default to
            // document mode.
            strDataModel = StringHelper.bt( Schema.YY( "datamodel" ), XmlProviderOps.DocumentMode );
            bRelational = strDataModel.ToUpper().Equals( XmlProviderOps.RelationalMode );
          }
          else
          {
            strDataModel = StringHelper.bt( Connection.to( "DataModel" ), XmlProviderOps.DocumentMode );
            bRelational = strDataModel.ToUpper().Equals( XmlProviderOps.RelationalMode );
          }
          ITableReference xPath = Query.n();
          ErrorCode node = xPath.Uo();

          Schema.sh( "query:table", node.F() );

          if ( StringHelper.bt( Schema.YY( "xmlformat" ), "XML" ).ToUpper().Equals( "XMLTABLE" ) )
          {
            // Determine the output settings by reading and parsing the RSD file within the Schema.
            ColumnPathSpec xTableDefinition = null;
            try
            {
              xTableDefinition = ConnectionHelper.lQ( pPOM, node.F(), true );
            }
            catch ( ProviderException )
            {
              // ProviderException is rethrown unchanged; any other failure is wrapped in a
              // ConnectorException.
              throw;
            }
            catch ( Exception exc )
            {
              throw new ConnectorException( exc );
            }
            XmlProviderOps.ApplyColumnPaths( Schema, xTableDefinition );
          }
          else if ( bRelational )
          {
            string strAttributeBase = "";
            string strAttributeTable = "";
            string strAttributePath = "";
            string strRootPrefix = "";

            // Relational names are split at the first and last dots. For "a.b.c", the base is "a",
            // the path "b.c", the table "c" and the root prefix "b".
            int iTableIndex = node.F().LastIndexOf( '.' );

            if ( iTableIndex > 0 )
            {
              strAttributeTable = node.F().Substring( iTableIndex + 1 );
              int iBaseIndex = node.F().IndexOf( '.' );
              strAttributeBase = node.F().Substring( 0, iBaseIndex );
              strAttributePath = node.F().Substring( iBaseIndex + 1 );

              // Check to see if this is a prefix style table or xpath style table.
              if ( iBaseIndex < iTableIndex )
              {
                strRootPrefix = node.F().Substring( iBaseIndex + 1, iTableIndex - iBaseIndex - 1 );
              }
            }

            // First, see if there is a schema file that matches.
            string strCheckXPath = null;
            string strParentTablePath = null;
            try
            {
              ColumnPathSpec xTableDefinition = null;
              xTableDefinition = ConnectionHelper.lQ( pPOM, !StringHelper.LJ( strAttributeTable ) ? strAttributeTable : node.F(), true );

              strCheckXPath = xTableDefinition.Ug( "xpath" );
              strParentTablePath = xTableDefinition.Ug( "parenttablepath" );

              // Check if the table mapping already ends with the table.
              if ( strCheckXPath != null && !StringHelper.LJ( strAttributeTable ) && strCheckXPath.EndsWith( strAttributeTable ) )
              {
                // Splice out the base portions if a table mapping exists,
                // so we don't have duplicate values.
                strAttributeBase = "";
                strAttributePath = "";
              }
            }
            catch ( Exception )
            {
            }

            // Runs only when the name had a base part and no definition matched the table itself.
            if ( !StringHelper.LJ( strAttributeBase ) && StringHelper.LJ( strCheckXPath ) )
            {
              // Look for a schema file of the base table.
              try
              {
                ColumnPathSpec xTableDefinition = null;
                xTableDefinition = ConnectionHelper.lQ( pPOM, strAttributeBase, false );

                strCheckXPath = xTableDefinition.Ug( "xpath" );
              }
              catch ( Exception )
              {
              }

              // Table columns take precedence over the passed-in column.
              if ( StringHelper.LJ( strCheckXPath ) )
              {
                strCheckXPath = Schema.YY( "xpath" );
              }

              if ( StringHelper.LJ( strCheckXPath ) )
              {
                throw new ProviderException( "XMLGet", ( "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table." ) );
              }

              string strUpdatedXPath = XmlProviderOps.ApplyRepeatPath( Schema, strCheckXPath, strAttributeBase, strAttributePath, strDataModel );

              // Set the ParentTablePath
              Schema.sh( "parenttablepath", StringHelper.LJ( strRootPrefix ) ? strUpdatedXPath : strUpdatedXPath + "." + strRootPrefix );
            }
            else
            {
              // Table columns take precedence over the passed-in column.
              if ( StringHelper.LJ( strCheckXPath ) )
              {
                strCheckXPath = Schema.YY( "xpath" );
              }

              if ( !StringHelper.LJ( strParentTablePath ) )
              {
                Schema.sh( "parenttablepath", strParentTablePath );
              }

              XmlProviderOps.ApplyRepeatPath( Schema, strCheckXPath, strAttributeBase, strAttributePath, strDataModel );
            }
          }
          else
          {
            // Determine the base table and path.
            string strAttributeBase = "";
            string strAttributePath = "";

            // Document mode splits at the first dot only: "a.b.c" gives the base "a" and the path
            // "b.c".
            int iTableIndex = node.F().IndexOf( '.' );

            if ( iTableIndex > 0 )
            {
              strAttributeBase = node.F().Substring( 0, iTableIndex );
              strAttributePath = node.F().Substring( iTableIndex + 1 );
            }


            // We also have a scenario where the XPath already has 
            // a table name associated with it. Check the base file.
            bool bBaseFileFound = false;
            string strCheckXPath = null;
            try
            {
              ColumnPathSpec xTableDefinition = null;
              xTableDefinition = ConnectionHelper.lQ( pPOM, !StringHelper.LJ( strAttributeBase ) ? strAttributeBase : node.F(), false );

              strCheckXPath = xTableDefinition.Ug( "xpath" );
              bBaseFileFound = true;
            }
            catch ( Exception )
            {
            }

            // Table columns take precedence over the passed-in column.
            if ( StringHelper.LJ( strCheckXPath ) )
            {
              strCheckXPath = Schema.YY( "xpath" );
            }

            if ( !StringHelper.LJ( strAttributeBase ) )
            {
              // A dotted name needs an XPath, either from the base file or from the parameters;
              // the error depends on whether a base file was found.
              if ( !bBaseFileFound && StringHelper.LJ( strCheckXPath ) )
              {
                throw new ProviderException( "XMLGet", ( "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath." ) );
              }

              if ( StringHelper.LJ( strCheckXPath ) )
              {
                throw new ProviderException( "XMLGet", ( "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table." ) );
              }
            }

            XmlProviderOps.ApplyRepeatPath( Schema, strCheckXPath, strAttributeBase, strAttributePath, strDataModel );
          }

          ObservableList<string> lQualifiedColumns = new ObservableList<string>();

          if ( Query.V() == xGB.Join )
          {
            // Collect the table-qualified column names.
            IConnectionInfo joinInfo = (IConnectionInfo) Query.x();
            IRowCollection<IRowItem> joinColumns = joinInfo.Uv();
            xCR<IRowItem> columnEnumerator = joinColumns.x();
            try
            {
              while ( columnEnumerator.MoveNext() )
              {
                IRowItem joinColumn = columnEnumerator.Current;
                // Only dotted join column names, which are table-qualified, are collected for the
                // mapping.
                if ( joinColumn.H().IndexOf( '.' ) > 0 )
                  lQualifiedColumns.Add( joinColumn.H() );
              }
            }
            finally
            {
              if ( columnEnumerator != null )
                ( (IDisposable) columnEnumerator ).Dispose();
            }
          }

          ColumnDefinition[] acdColumns = ConnectionHelper.QX( Connection, node.I(), node.w(), node.F() );
          tableSchema = new SchemaDefinition( acdColumns );

          bool bIsUpdateDeleteInsert = Query.V() == xGB.Update || Query.V() == xGB.Upsert || Query.V() == xGB.Delete || Query.V() == xGB.Insert;
          affectedRowsHandled = !bIsUpdateDeleteInsert;
          MapXmlTableColumns( Context, lQualifiedColumns, tableSchema, Schema, this, !UseBuilder );

          if ( !affectedRowsHandled )
          {
            // Have to return the number of affected rows if this was an update/delete/insert statement.
            Context.Jf( "@affectedrows", "1" );
            Context.CJ();
          }
        }
      }
    }

    /// <summary>
    /// Called by the framework to allow a data service to process a result set.
    /// </summary>
    /// <param name="output"> The output row. </param>
    public void AddRow( IRequestParameters output )
    {
      if ( UseBuilder )
      {
        // "Playing" a result set after having paged it.
        if ( Builder != null )
        {
          // In paged mode, each row pushed to the builder can trigger a read-ahead of the next
          // row.
          if ( Builder.j( output ) )
            Builder.V( output );   // Read ahead a row.
        }
      }

      // Report the affected rows once for an update/delete/insert statement.
      if ( !affectedRowsHandled )
      {
        // The first row's @affectedrows count is reported once as a separate result, and the flag
        // then stops any further reports.
        string strRowCount = output.YY( "@affectedrows" );
        if ( !StringHelper.LJ( strRowCount ) )
        {
          IRequestParameters pcrResult = Context.Cr();

          // Copy the outputs because they aren't outputs of the procedure.
          if ( output.CX() )
            pcrResult.CQ( true );
          // The output is copied aside before the count row is pushed, then copied back so the
          // column data is still available for this row.
          StringHelper.xF( output, pcrResult, false );

          Context.Jf( "@affectedrows", strRowCount );
          Context.CJ();

          // Copy back because we also have to provide the column data.
          StringHelper.xF( pcrResult, Context.Co(), false );
        }
        affectedRowsHandled = true;
      }
      Context.CJ();
    }
  }
}
