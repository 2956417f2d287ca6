/*
 * Implements command handlers that list table columns, list tables, run SELECT queries and run
 * data-changing statements over a connection named in the request. Both listing commands follow
 * the same sequence: read inputs, hand the connection id to a new ConnectionManager, call eT when
 * yy is false, fetch a row list, call eF in a finally block, and only then write each row to the
 * request. The query and statement commands hand all the work to QueryRunner.A or
 * StatementRunner.m, passing themselves, the request and its 'connection' input. Every Variant
 * class inherits its base unchanged.
 */
using System;


namespace AdoOperations
{
    class GetTableColumnsCommand : ICommand
    {
        public String GetDescription()
        {
            // Returns an empty description, unlike GetTablesCommand, which returns an rsb:info
            // block.
            return "";
        }

        /// <summary>
        /// Both the connection id and "query:table" are checked before the try, so a missing one
        /// throws a plain Exception that ErrorFactory.Q does not wrap and eF is not reached.
        /// </summary>
        public void Execute( CommandRequest request )
        {
            ConnectionManager manager = new ConnectionManager();
            ItemList<IDataRow> rows = null;

            // These defaults mean that a request with neither flag set takes the manager.Q path
            // with sysresults on.
            bool listPseudoColumns = false;
            bool sysResults = true;
            String connectionId = request.td( ConnectionManager.ayo );
            String table = request.td( "query:table" );
            if ( connectionId == null )
            {
                throw new Exception( "Connection ID must be specified to get table columns." );
            }
            if ( table == null )
            {
                throw new Exception( "The table must be specified to get table columns." );
            }

            try
            {
                manager.r( connectionId );
                if ( !manager.yy() )
                    manager.eT();

                // The flag is parsed only when the input is present; when it is true, the Ho
                // branch runs and sysresults is never read.
                if ( request.td( "listpseudocolumns" ) != null )
                    listPseudoColumns = BoolParser.r( request.td( "listpseudocolumns" ) );

                if ( listPseudoColumns )
                {
                    rows = manager.Ho( table );
                }
                else
                {
                    if ( request.td( "sysresults" ) != null )
                        sysResults = BoolParser.r( request.td( "sysresults" ) );

                    if ( sysResults )
                    {
                        rows = manager.Q( table, ExecutionMode.qe.Details, true, false );
                    }
                    else
                    {
                        // This is thrown inside the try, so the catch below rewraps it under the
                        // "adoGetTableColumns" code like any other failure.
                        throw new ConnectorException( "getTableColumns", "The sysresults input is deprecated." );
                    }
                }
            }
            catch ( Exception ex )
            {
                // The caught exception is formatted with ExceptionFormatter.v and inserted at {0}.
                throw ErrorFactory.Q( "adoGetTableColumns", "Unable to get table columns. {0}", ExceptionFormatter.v( ex ) );
            }
            finally
            {
                // eF runs whether or not the lookup succeeded; an exception from it is rethrown as
                // a ConnectorException carrying only its message.
                try
                {
                    manager.eF();
                }
                catch ( Exception ex )
                {
                    throw new ConnectorException( "adoGetTableColumns", ex.Message );
                }
            }

            // Rows are written only after the finally block has run; a null list writes nothing,
            // and each row gets one aw call followed by one ta call.
            if ( rows != null )
            {
                using ( ItemEnumerator<IDataRow> enumerator = rows.P() )
                {
                    while ( enumerator.MoveNext() )
                    {
                        IDataRow row = enumerator.Current;
                        request.tf().aw( row );
                        request.ta();
                    }
                }
            }
        }
    }

    class GetTableColumnsCommandVariant : GetTableColumnsCommand
    {
    }

    class GetTablesCommand : ICommand
    {
        /**
        * Gets the info for the service - metadata.
        */
        public String GetDescription()
        {
            // The connection input's name comes from ConnectionManager.ayo, so it stays equal to
            // the key that Execute reads.
            return "<rsb:info " +
                "desc='Gets the table descriptors. Uses the internal cache if applicable.'>" +
                "<ns prefix='ado' name='http://www.melmetro.com/ns?AdoOps/'/>" +
                "<input name='" + ConnectionManager.ayo + "' desc='The connection string used to initialize a connection.' req='true'/>" +
                "<input name=sysresults desc='Should the listing be as exactly as it is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/>" +
                "<input name='tablename' desc='The tablename used to narrow the results.'/>" +
                "<input name='includinghidden' desc='Determines whether to return the hidden tables.' def='true'/>" +
                "<output name='*:*' desc='The table descriptors.'/>" +
                "</rsb:info>";
        }

        /** Executes the service.
         */
        public void Execute( CommandRequest request )
        {
            // All inputs are read inside the try, so any failure, including one from a missing
            // input, surfaces through ErrorFactory.Q with the "adoGetTables" code.
            ConnectionManager manager = new ConnectionManager();
            ItemList<IDataRow> rows = null;

            try
            {
                manager.r( request.td( ConnectionManager.ayo ) );
                if ( !manager.yy() )
                    manager.eT();

                // Unlike the columns command, these flags are not checked for presence, so a
                // missing input is passed straight to BoolParser.r.
                bool sysResults = BoolParser.r( request.td( "sysresults" ) );
                bool includeHidden = BoolParser.r( request.td( "includinghidden" ) );
                // "tablename" may be null and is passed as is, along with
                // ListingMode.BriefDetails.
                rows = manager.d( ListingMode.BriefDetails, request.td( "tablename" ), sysResults, includeHidden );
            }
            catch ( Exception ex )
            {
                // This uses ExceptionFormatter.L, whereas the columns command uses
                // ExceptionFormatter.v.
                throw ErrorFactory.Q( "adoGetTables", "Unable to get table metadata. Error: {0}", ExceptionFormatter.L( ex ) );
            }
            finally
            {
                try
                {
                    manager.eF();
                }
                catch ( Exception ex )
                {
                    throw new ConnectorException( "adoGetTables", ex.Message );
                }
            }

            if ( rows != null )
            {
                using ( ItemEnumerator<IDataRow> enumerator = rows.P() )
                {
                    while ( enumerator.MoveNext() )
                    {
                        IDataRow row = enumerator.Current;
                        request.tf().aw( row );
                        request.ta();
                    }
                }
            }
        }
    }

    class GetTablesCommandVariant : GetTablesCommand
    {

    }

    /// <summary>
    /// Prepare is an empty virtual hook that receives the manager; neither command class here
    /// overrides it.
    /// </summary>
    class ConnectionOperationBase
    {
        public virtual void Prepare( ConnectionManager manager )
        {

        }
    }

    class ExecuteQueryCommand : ConnectionOperationBase, ICommand
    {
        public String GetDescription()
        {
            return "<rsb:info desc='Executes a SELECT query.'>" +
                    "<input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>" +
                    "<input name='query' desc='The query to be executed.' req='true'/>" +
                    "<input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n" +
                    "<input name='paramname#'  desc='The name of the parameter.'/> \r\n" +
                    "<input name='paramvalue#' desc='The value of the parameter.'/> \r\n" +
                    "<input name='paramtype#'  desc='The type of the parameter.'/>" +
                    "<output name='*:*' desc='The results of the query.'/>" +
                    "</rsb:info>";
        }

        public void Execute( CommandRequest request )
        {
            // The connection string comes from the literal "connection" input, not from the
            // ConnectionManager.ayo key that the listing commands use.
            QueryRunner.A( this, request, request.td( "connection" ) );
        }
    }

    class ExecuteQueryCommandVariant : ExecuteQueryCommand
    {

    }

    class ExecuteStatementCommand : ConnectionOperationBase, ICommand
    {
        public String GetDescription()
        {
            return "<rsb:info desc='Execute a statement - INSERT, UPDATE or DELETE.'>" +
                    "<input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>" +
                    "<input name='query' desc='The statement to be executed.' req='true'/>" +
                    "<input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n" +
                    "<input name='paramname#'  desc='The name of the parameter.'/> \r\n" +
                    "<input name='paramvalue#' desc='The value of the parameter.'/> \r\n" +
                    "<input name='paramtype#'  desc='The type of the parameter.'/>" +
                    "<output name='rows' desc='The number of rows affected by the statement.'/>" +
                    "<output name='*' desc='The other values returned by the statement. E.g. the Id in case of an insert.'/>" +
                    "</rsb:info>";
        }

        public void Execute( CommandRequest request )
        {
            // This mirrors ExecuteQueryCommand but goes through StatementRunner.m.
            StatementRunner.m( this, request, request.td( "connection" ) );
        }
    }

    class ExecuteStatementCommandVariant : ExecuteStatementCommand
    {
        
    }
}
