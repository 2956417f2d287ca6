/*
 * Answers metadata and query requests by reading through a ConnectionManager and reshaping the
 * results into column definitions and row lists. The metadata readers (views, tables, keys,
 * columns) first pass the string from this.y.w() through CheckDatabase, then call the connection
 * manager and wrap any failure as ProviderException code 2. ExecuteQuery takes one of two routes.
 * For the INFORMATION_SCHEMA database it builds synthetic rows from those readers in
 * QueryInformationSchema and matches them with descriptions from GetSchemaFields. Otherwise it
 * runs the SQL through ExecuteStatement and ExecuteCommand and describes the open cursor with
 * GetResultFields. QueryInformationSchema calls N, V and d on the shared object this.y while it
 * loops over schemas, and the readers read this.y afterwards, so the order of those calls matters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace ODataConnector
{
    /// <summary>
    /// Answers metadata and query requests against the service connection.
    /// </summary>
	internal sealed class MetadataProvider : ResponseParser
	{
        /// <summary>
        /// Assigned once in the constructor. Every metadata read, session lookup and schema switch
        /// in this class goes through this instance.
        /// </summary>
        private ConnectionManager connectionManager;

		/// <summary>
		/// Create engine with service connection.
		/// </summary>
        /// <param name="serviceConnection">service connection to the specified data source</param>
		public MetadataProvider( ConnectionManager serviceConnection )
		{
			this.connectionManager = serviceConnection;
		}

        /// <summary>
		/// Create a result set describing the columns of the specified table.
		/// </summary>
		/// <param name="table">the name of the table</param>
		/// <param name="columnNamePattern">not used</param>
		/// <param name="maxStringSize">the maximum string size</param>
		/// <returns>a meta data array as result set</returns>
		public override object ListColumns(string table, string columnNamePattern, int maxStringSize)
		{
            object oResults = null;

			// Any failure in this block, including a ProviderException raised by ReadColumns, is
			// replaced by a code 4 ProviderException with a fixed message, so the caller never
			// sees the original cause.
			try
			{
                // ReadColumns runs CheckDatabase and CheckTable before querying, so an empty table
                // name ends up in the catch below.
                ObjectList fields = this.ReadColumns( table, null );

				// The rows are copied into a typed array because MetadataHelper.m takes
				// ConnectionInfo[] rather than an ObjectList.
				ConnectionInfo[] records = new ConnectionInfo[ fields.m() ];

				for ( int i = 0; i < fields.m(); i ++ )
				{
                    records[i] = (ConnectionInfo)fields.B(i);
				}
				
                // reducedRow starts empty and is filled by MetadataHelper.m. Only the rows that
                // call adds become column descriptions, so fieldDesc is sized after the call
                // rather than from fields.
                ObjectList reducedRow = new ObjectList();
                MetadataHelper.m(records, "ColumnName", (FilterExpression)null, reducedRow);

                ColumnDefinition2[] fieldDesc = new ColumnDefinition2[reducedRow.m()];

                for ( int i = 0; i < reducedRow.m(); i ++ )
                {
                    ConnectionInfo record = (ConnectionInfo)reducedRow.B(i);
                    // The null alias makes CreateColumnDefinition keep the ColumnName from the row
                    // as the visible name.
                    fieldDesc[i] = this.CreateColumnDefinition( record, null, maxStringSize );
                }

                oResults = new ColumnDefinitionSet( fieldDesc );
			}
            catch (System.Exception)
			{
                throw new ProviderException(4, MessageFormatter.m("Cannot list fields for table", new object[0]));
			}

			return oResults;
		}

        /// <summary>
        /// Lists the views of the current database.
        /// </summary>
        protected internal override ObjectList ReadViews(FilterExpression escapeCharacter)
        {
            // CheckDatabase runs outside the try. Otherwise the catch, which takes every
            // System.Exception, would rewrap its "No database selected." error.
            string connectionString = this.y.w();
            CheckDatabase(connectionString);

            try
            {
                string connection = this.y.B();
                // The rows are returned as the manager gives them. Callers such as
                // QueryInformationSchema apply their own TABLE_NAME filter after reshaping each
                // row.
                return this.connectionManager.w(connectionString, connection, (string)null);
            }
            catch (System.Exception ex)
            {
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }
        }

        /// <summary>
        /// Lists the tables of the current database.
        /// </summary>
        protected internal override ObjectList ReadTables(FilterExpression escapeCharacter, string collection)
        {
            string connectionString = this.y.w();
            CheckDatabase(connectionString);

            try
            {
                string connection = this.y.B();
                // The result is unfiltered. QueryInformationSchema later reads each row through
                // the "TableName" and "SchemaName" keys.
                return this.connectionManager.H(connectionString, connection);
            }
            catch (System.Exception ex)
            {
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }
        }

        /// <summary>
        /// Returns an empty list.
        /// </summary>
        protected internal override ObjectList ReadEmpty(string catalog, FilterExpression escapeCharacter)
        {
            // A new list is built on every call, so a caller that adds to it does not affect later
            // calls.
            ObjectList dataArray = new ObjectList();
            return dataArray;
        }

        /// <summary>
        /// Lists the keys of the specified table.
        /// </summary>
        protected internal override ObjectList ReadKeys(string catalog, FilterExpression escapeCharacter)
        {
            string connectionString = this.y.w();
            CheckDatabase(connectionString);
            // Here the catalog argument is checked as a table name, and CheckTable throws the
            // "table cannot be found" error before any query is sent.
            CheckTable(catalog);

            try
            {
                string connection = this.y.B();
                // The rows returned here are read in the STATISTICS branch of
                // QueryInformationSchema through the "column_name", "key_name" and "seq_in_index"
                // keys.
                return this.connectionManager.a(connectionString, catalog, connection);
            }
            catch (System.Exception ex)
            {
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }
        }

        /// <summary>
        /// Lists fields of a given table.
        /// </summary>
        /// <param name="table">Name of the table to query. Cannot be null.</param>
        /// <returns>A list containing all fields of a table.</returns>
        protected internal override ObjectList ReadColumns(string table, FilterExpression escapeCharacter)
        {
            string connectionString = this.y.w();
            CheckDatabase(connectionString);
            // As in ReadKeys, both checks throw before the try, so their messages reach the caller
            // unchanged.
            CheckTable(table);

            try
            {
                string connection = this.y.B();
                // Callers read the returned rows through the keys TableName, ColumnName,
                // ColumnSize, DataType, IsNullable and IsKey.
                return this.connectionManager.l(connectionString, table, connection);

            }
            catch (System.Exception ex)
            {
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }
        }

        /// <summary>
        /// Returns a three-element array: slot 0 is a connection string, slot 1 the column
        /// descriptions, slot 2 the data. The data is an ObjectList of built rows on the
        /// INFORMATION_SCHEMA route and an unread ResultReader on the SQL route.
        /// </summary>
        protected internal override object[] ExecuteQuery( string sqlQuery, ListRequest metadataCollection, ItemList2<ColumnInfo> parameters, int maxStringSize )
        {
            string connectionString = this.y.w();
            CheckDatabase(connectionString);
            object cursor = null;

            // metadataCollection.e holds the target database name. Only a non-null name that
            // StringUtil.F matches against "INFORMATION_SCHEMA" takes the synthetic route.
            string dbName = metadataCollection.e;
            ColumnDefinition2[] fields = null;

            if (dbName != null && StringUtil.F(dbName, "INFORMATION_SCHEMA"))
            {
                string tableName = metadataCollection.bis;
                // The argument order matters here. The database name goes into
                // QueryInformationSchema's sqlName parameter and the table name (TABLES, VIEWS and
                // so on) into its dbName parameter.
                cursor = QueryInformationSchema( dbName, tableName, metadataCollection.x, metadataCollection.bit, metadataCollection.biw, this.y.C() );
                // The same requested column list drives both the rows above and these
                // descriptions, so a name missing from ColumnCatalog fails here even when rows
                // were produced.
                fields = GetSchemaFields( tableName, metadataCollection.x, maxStringSize );
                // On this route slot 0 reports this.y.C(), read after QueryInformationSchema has
                // run, instead of the this.y.w() value checked earlier.
                connectionString = this.y.C();
            }
            else
            {
                cursor = ExecuteStatement( sqlQuery, parameters );
                // The cursor is still unread at this point. GetResultFields only inspects its
                // schema table, and the rows are left for the caller to consume.
                fields = GetResultFields((ResultReader)cursor, maxStringSize);
            }

            object[] oReturn = new object[ 3 ];
            oReturn[ 0 ] = connectionString;
            oReturn[ 1 ] = fields;
            oReturn[ 2 ] = cursor;

            return oReturn;
        }

        /// <summary>
        /// Uses the same three-slot layout as ExecuteQuery, except that slot 2 holds rows already
        /// drained from the cursor by ReadRows rather than the cursor itself.
        /// </summary>
        protected internal override object[] DescribeProcedure( string procedure, ProcedureDescriptor displayCollection, int maxStringSize )
        {
            string connectionString = this.y.w();
            CheckDatabase(connectionString);

            // The name executed comes from displayCollection.m(), and only a null result is
            // rejected here with a code 4 error.
            string strProcName  = displayCollection.m();

            if ( strProcName == null )
            {
                throw new ProviderException( 4, MessageFormatter.m("The procedure name cannot be null.", new object[0]) );
            }

            // ExecuteProcedure checks the supplied values from displayCollection.G() against the
            // procedure's IN parameters before it runs anything.
            ResultReader cursor = this.ExecuteProcedure( strProcName, displayCollection.G() );
            ColumnDefinition2[] fields =  GetResultFields(cursor, maxStringSize);

            // ReadRows reads the cursor by ordinal, which lines up because fields was built from
            // this same cursor's schema.
            ObjectList result = ReadRows(fields, cursor, maxStringSize);

            object[] oReturn = new object[ 3 ];
            oReturn[ 0 ] = connectionString;
            oReturn[ 1 ] = fields;
            oReturn[ 2 ] = result;

            return oReturn;
        }

        /// <summary>
        /// ExecuteCount, ExecuteRowCount and ExecuteAffectedRows have the same body. Each runs the
        /// text through ExecuteStatement with flag 1 and returns kL from the resulting cursor, and
        /// none of them reads its request object.
        /// </summary>
        protected internal override int ExecuteCount( string procedure, CountRequest displayCollection, ItemList2<ColumnInfo> parameters )
        {
            ResultReader cursor = this.ExecuteStatement(procedure, parameters);
            int recordsAffected = cursor.kL();

            return recordsAffected;
        }

        /// <summary>
        /// Same path as ExecuteCount: a parse failure or an execution failure surfaces as
        /// ProviderException code 2.
        /// </summary>
        protected internal override int ExecuteRowCount( string command, ProcedureCountRequest displayCollection, ItemList2<ColumnInfo> parameters )
        {
            ResultReader cursor = this.ExecuteStatement(command, parameters);
            int recordsAffected = cursor.kL();

            return recordsAffected;
        }

        /// <summary>
        /// Same path as ExecuteCount. The count is whatever kL reports on the cursor.
        /// </summary>
        protected internal override int ExecuteAffectedRows( string sqlString, TableCountRequest displayCollection, ItemList2<ColumnInfo> parameters )
        {
            ResultReader cursor = this.ExecuteStatement(sqlString, parameters);
            int recordsAffected = cursor.kL();

            return recordsAffected;
        }

        protected internal override ObjectList ReadEmptyProcedures(FilterExpression escapeCharacter)
        {
            // A new empty list on every call, like ReadEmpty.
            ObjectList factory = new ObjectList();
            return factory;
        }

        /// <summary>
        /// Returns an empty list.
        /// </summary>
        /// <returns></returns>
        protected internal override ObjectList ReadEmptyRoutines(FilterExpression escapeCharacter)
        {
            ObjectList factory = new ObjectList();
            return factory;
        }

        /// <summary>
        /// Parses the command text with QualifiedName.w and runs it with flag 1. A parse failure is
        /// wrapped as code 2 before any session is looked up.
        /// </summary>
        private ResultReader ExecuteStatement(string commandText, ItemList2<ColumnInfo> parameters)
        {
            QualifiedName sqlStatement = null;

            try
            {
                sqlStatement = QualifiedName.w(commandText);
            }
            catch (System.Exception ex)
            {
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }

            // Plain statements pass flag 1, while ExecuteProcedure passes 4 for procedure calls.
            ResultReader oCursor = this.ExecuteCommand(sqlStatement, 1, parameters);

            return oCursor;
        }

        /// <summary>
        /// The only place a command is actually executed. Both ExecuteStatement and
        /// ExecuteProcedure end here with their own flag.
        /// </summary>
        private ResultReader ExecuteCommand( QualifiedName seSqlStatement, int iFlags, ItemList2<ColumnInfo> parameters )
		{
			// The database check is repeated because the count methods reach this point without
			// running CheckDatabase themselves.
			string strConnnection = this.y.w();
			CheckDatabase(strConnnection);

            // A null session is reported as "The connection is not open." instead of failing later
            // inside the builder or executor.
            ConnectionSession iConnection = connectionManager.w(strConnnection, this.y.B());

            if (iConnection == null)
            {
                throw new ProviderException(2, MessageFormatter.m("The connection is not open.", new object[0]));
            }

            // The builder receives the session, then the flags, then the statement, and only after
            // that is its P value copied into the executor's bfu.
            StatementBuilder servConSQLStatement = new StatementBuilder();
            servConSQLStatement.m(iConnection);
            servConSQLStatement.i(iFlags);
            servConSQLStatement.X(seSqlStatement);

            CommandExecutor sqlDatabaseCommand = new CommandExecutor(iConnection);
            sqlDatabaseCommand.bfs = servConSQLStatement;
			sqlDatabaseCommand.bfu = servConSQLStatement.P();
			sqlDatabaseCommand.bfv = 0;

            // Parameters are bound only when the list exists and its d() count is above zero, so
            // an empty list and null behave the same.
            if (parameters != null && parameters.d() > 0)
			{
                sqlDatabaseCommand.q(parameters);
            }

            ResultReader cursor = null;

            try
            {
                cursor = sqlDatabaseCommand.B(seSqlStatement);
            }
            catch (System.Exception ex)
            {
                // Execution errors are wrapped as code 2 with the formatted exception text. Errors
                // before this try, such as a null session, have their own messages.
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }

            return cursor;
		}

        /// <summary>
        /// Reads the procedure's declared parameters, pairs the IN ones by position with the
        /// supplied values, and runs the call with flag 4.
        /// </summary>
        private ResultReader ExecuteProcedure( string procedure, ObjectList parameters )
		{
			string connectionString = this.y.w();
			CheckDatabase(connectionString);

			ConnectionSession connection = connectionManager.w( connectionString, this.y.B() );

            if (connection == null)
            {
                throw new ProviderException(2, MessageFormatter.m("The connection is not open.", new object[0]));
            }

            System.Collections.Generic.IList<ConnectionInfo> records = null;

            try
            {
                // Each returned row describes one declared parameter and is read through the
                // "direction" and "parametername" keys.
                records = connection.Mi(procedure);
            }
            catch (System.Exception ex)
            {
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }

			int paramCount = 0;
            EntryEnumerable<string> parameterNames = new EntryEnumerable<string>();

            if ( records != null )
			{
				foreach ( ConnectionInfo item in records )
				{
                    string type;
		
                    // A row whose "direction" or "parametername" lookup throws ScriptException is
                    // skipped silently and is not counted.
                    try
                    {
                        type = item.WZ("direction");

                        // Only an exact, case-sensitive "IN" counts. Rows with any other direction
                        // are left out of both the count and the pairing below.
                        if ("IN".Equals(type))
						{
                            parameterNames.Add(item.WZ("parametername"));
						}
                    }
                    catch (ScriptException)
                    {
					}
				}
			}

            paramCount = parameterNames.X();

            // A null value list counts as zero values, so a procedure with no IN parameters can be
            // called with null.
            int param = parameters == null ? 0 : parameters.m();

            // The counts must match exactly. Two IN parameters with two values pass, but three
            // values (or one) throw code 2 before anything runs.
            if ( paramCount != param )
			{
                throw new ProviderException(2, MessageFormatter.m("The number of parameters specified is not valid.", new object[0]));
			}

            ItemList2<ColumnInfo> argParams = new ItemList2<ColumnInfo>();

            // Values are paired by position with the IN names. A name that fails the "@" test
            // still uses up its value slot: names "@a", "b", "@c" with values x, y, z bind "@a" to
            // x and "@c" to z, and y is dropped.
            for ( int i = 0; i < paramCount; i ++ )
			{
                string name = parameterNames.i(i);

                if ( !PayloadUtil.IB(name) && name.StartsWith("@") )
				{
					// The direct cast requires every supplied value to be a string. Any other type
					// throws InvalidCastException.
					string value = (string)parameters.B(i);
                    argParams.Add( new ColumnInfo(StringUtil.o(name, 1), value) );
				}
			}

            QualifiedName seSqlStatement = QualifiedName.w(procedure);

            // Flag 4 here, compared with 1 in ExecuteStatement, is the only difference in how
            // ExecuteCommand handles the procedure call.
            ResultReader oCursor = this.ExecuteCommand(seSqlStatement, 4, argParams);

            return oCursor;
		}

		/// <summary>
		/// Builds the descriptions for an INFORMATION_SCHEMA query from the predefined columns that
		/// ColumnCatalog.G returns for the table. It either returns all of them or follows the
		/// requested list in its order.
		/// </summary>
		private static ColumnDefinition2[] GetSchemaFields( string table, ItemList2<QueryNode> fieldsArg, int maxStringSize )
		{
            ColumnDefinition2[] fields_list = null;
            ColumnDefinition2[] fields = ColumnCatalog.G(table);

            // An unknown INFORMATION_SCHEMA table is rejected here, even when
            // QueryInformationSchema produced no rows for it.
            if (fields == null)
            {
                throw new ProviderException(2, MessageFormatter.m("The table '{0}' cannot be found.", new object[] { table }));
            }

            // A "*" anywhere in the request switches to all columns. For example, ["X", "*"]
            // returns the full table and X is ignored.
            if (fieldsArg != null)
            {
                for (int index = 0; index < fieldsArg.d(); index++)
                {
                    string name = fieldsArg.H(index).I;
                    if (name.Equals("*"))
                    {
                        fieldsArg = null;
                        break;
                    }
                }
            }
            
            if (fieldsArg == null)
            {
                fields_list = new ColumnDefinition2[fields.Length];

                // Every entry is passed through ColumnDefinition2.m, so the returned array does
                // not hold the catalog's own objects.
                for (int idx = 0; idx < fields.Length; idx++)
                {
                    fields_list[idx] = ColumnDefinition2.m(fields[idx]);
                }
            }
            else
            {
                fields_list = new ColumnDefinition2[fieldsArg.d()];

                for (int idx = 0; idx < fieldsArg.d(); idx++)
                {
                    QueryNode arg = fieldsArg.H(idx);

                    ColumnDefinition2 qualifiedField = null;
                    // A literal select item is not looked up. It gets a description named by its
                    // alias V, built with fixed type arguments.
                    if (arg.K == NodeKind.Literal)
                    {
                        qualifiedField = new ColumnDefinition2(arg.V, "", "", arg.V, "", 83, 15, 253, 1, 0);
                    }
                    else
                    {
                        string fieldName = arg.I;
                        // FindField is compared against the source name I, not the alias, and
                        // returns the first matching catalog column.
                        qualifiedField = FindField(fields, fieldName);

                        // When the alias differs from the source name, ColumnDefinition2.V is
                        // given the alias for both of its name arguments. Otherwise the catalog
                        // description is used as is.
                        if (qualifiedField != null && fieldName != null && !fieldName.Equals(arg.V))
                        {
                            qualifiedField = ColumnDefinition2.V(qualifiedField, arg.V, arg.V);
                        }
                    }

                    if (qualifiedField == null)
                    {
                        throw new ProviderException(2, MessageFormatter.m("The column '{0}' cannot be found in table '{1}'.", new object[]
					    {
						    arg.I,
						    table
					    }));

                    }
                    fields_list[idx] = ColumnDefinition2.m(qualifiedField);
                }
            }

            return fields_list;
		}

        /// <summary>
        /// A linear scan comparing with StringUtil.F against each field's r() value. The first hit
        /// wins, and null means no match.
        /// </summary>
        private static ColumnDefinition2 FindField(ColumnDefinition2[] fields, string sFieldName)
		{
			for ( int index = 0; index < fields.Length; index ++ )
			{
				ColumnDefinition2 field = fields[ index ];

                if (StringUtil.F(sFieldName, field.r()))
				{
					return field;
				}
			}

            return null;
		}

        /// <summary>
        /// Turns the cursor's schema table into one description per schema row, in the same order
        /// as the cursor's columns.
        /// </summary>
        private static ColumnDefinition2[] GetResultFields(ResultReader cursor, int maxStringSize)
        {
            ColumnDefinition2[] oFields;

            System.Data.DataTable dtSchemaInfo = cursor.kk();

            // A null schema table gives a zero-length array rather than an error, and ReadRows
            // then adds an empty row for each record it reads.
            int recordCount = dtSchemaInfo == null ? 0 : dtSchemaInfo.Rows.Count;

            oFields = new ColumnDefinition2[recordCount];

            for (int c = 0; c < recordCount; c++)
            {
                DataRow row = dtSchemaInfo.Rows [ c ];

                string table = row["TableName"] as string;
                string baseTable = row["BaseTableName"] as string;
                string column = row["ColumnName"] as string;
                string baseColumn = row["BaseColumnName"] as string;
                // These unboxing casts require int and bool values in the schema row. A DBNull in
                // ColumnSize, AllowDBNull, IsUnique, IsAutoIncrement or IsKey throws
                // InvalidCastException out of this method.
                int columnSize = (int)row["ColumnSize"];
                // The CLR type name from the DataType column is mapped to the integer type code
                // through DataTypeMap.G.
                int sqlType = DataTypeMap.G(row["DataType"].ToString());
                bool allowDBNull = (bool)row["AllowDBNull"];
                bool isUnique = (bool)row["IsUnique"];
                bool isIdentity = (bool)row["IsAutoIncrement"];
                bool isKey = (bool)row["IsKey"];

                // The flag bits add up. A non-nullable key column that is unique and
                // auto-incremented gives 1 | 2 | 4 | 512 = 519, and a nullable plain column gives
                // 0.
                int extendedType = 0;

                if (!allowDBNull)
                {
                    extendedType |= 0x1;
                }

                if (isKey)
                {
                    extendedType |= 0x2;
                }

                if (isUnique)
                {
                    extendedType |= 0x4;
                }

                if (isIdentity)
                {
                    extendedType |= 512;
                }

                int numericScale = 0;
                
                // NumericScale is read inside a try, so a missing column or a DBNull value leaves
                // the scale at 0 instead of failing.
                try
                {
                    numericScale = (int)row["NumericScale"];
                }
                catch (System.Exception)
                {
                }

                // The column name fills both the first and fourth arguments. The base table and
                // base column come from the schema so that the source is kept.
                oFields[c] = new ColumnDefinition2(column, table, baseTable, column, baseColumn, maxStringSize, columnSize, sqlType, extendedType, numericScale);
            }

            return oFields;
        }

        /// <summary>
        /// Drains the cursor with kT and builds one RowBuilder per record, keyed by each
        /// description's C() name, with every value converted to a string.
        /// </summary>
        private static ObjectList ReadRows(ColumnDefinition2[] fields, ResultReader cursor, int maxStringSize)
        {
            ObjectList array = new ObjectList();

            try
            {
                while (cursor.kT())
                {
                    RowBuilder resultRow = new RowBuilder();

                    for (int index = 0; index < fields.Length; index++)
                    {
                        ColumnDefinition2 field = fields[ index ];

                        string columnName = field.C();

                        int native_type = field.S();

                        // The value is read by position, so fields must be in the cursor's column
                        // order. GetResultFields guarantees this when both come from the same
                        // cursor.
                        object value = cursor.DW(index);
                        string strValue = null;

                        // Type codes 7, 10, 11 and 12 are formatted as date strings and every
                        // other code goes through ToString. In both cases a null or DBNull value
                        // becomes null.
                        switch (native_type)
                        {
                        case 7:
                        case 10:
                        case 11:
                        case 12:
                            strValue = ToDateString(value, null);
                            break;
                        default:
                            strValue = ToStringValue(value, null);
                            break;
                        }

                        resultRow.kg(columnName, strValue);
                    }

                    array.Add(resultRow);
                }
            }
            catch (System.Exception ex)
            {
                // A failure partway through discards the rows collected so far and raises code 2.
                throw new ProviderException(2, ExceptionFormatter.V(ex));
            }
            return array;
        }

        private static void CheckDatabase(string connectionString)
		{
            // Every caller runs this before touching connectionManager. When PayloadUtil.IB
            // reports true for the value, the request stops with code 2.
            if (PayloadUtil.IB(connectionString))
			{
                throw new ProviderException(2, MessageFormatter.m("No database selected.", new object[0]));
			}
		}

		private static void CheckTable( string table )
		{
            // The message includes the table value as given, which may be null or empty when this
            // check fails.
            if (PayloadUtil.IB(table))
			{
                throw new ProviderException(2, MessageFormatter.m("The table '{0}' cannot be found.", new object[] { table }));
			}
		}

        /// <summary>
        /// Converts the specified Object to a date and time string.
        /// </summary>
        /// <param name="value">
        /// The Object to convert.
        /// </param>
        /// <param name="defaultValue">
        /// Value returned if the value is null, DBNull or not a date.
        /// </param>
        /// <returns>
        /// The value formatted as "yyyy-MM-dd HH:mm:ss", or the default value.
        /// </returns>
        private static string ToDateString( object value, string defaultValue )
        {
            string retVal;

            if (value == null)
            {
                retVal = defaultValue;
            }
            else
            {
                if (value == System.DBNull.Value)
                {
                    retVal = defaultValue;
                }
                else
                {
                    try
                    {
                        // Convert.ToDateTime parses string input with the current culture and
                        // throws for types it cannot convert, which gives the default. In a custom
                        // format ":" is the culture's time separator, so the output's separators
                        // can depend on culture.
                        retVal = System.Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    catch (System.Exception)
                    {
                        retVal = defaultValue;
                    }
                }
            }

            return retVal;
        }

        private static string ToStringValue(object value, string defaultValue)
        {
            string retVal;

            if (value == null)
            {
                retVal = defaultValue;
            }
            else
            {
                if (value == System.DBNull.Value)
                {
                    retVal = defaultValue;
                }
                else
                {
                    // Non-null values use their own ToString, so numbers and other types follow
                    // that type's default and current-culture formatting.
                    retVal = value.ToString();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Adds the requested select-list aliases to an INFORMATION_SCHEMA row so that later
        /// lookups by alias find a value.
        /// </summary>
        private ConnectionInfo ApplyFields( string schemaName, ConnectionInfo row, ItemList2<QueryNode> fields)
        {
            // TABLE_SCHEMA is always overwritten with the given schema name, which replaces the
            // value CreateTableRow or CreateColumnRow derived. Because this happens first, an
            // alias of TABLE_SCHEMA copies this new value.
            row.kg("TABLE_SCHEMA", schemaName);

            for (int i = 0; fields != null && i < fields.d(); i++)
            {
                QueryNode fieldDesc = fields.H(i);

                // A literal item with an alias stores its constant X.L under the alias, which
                // gives every row the same value.
                if (fieldDesc.K == NodeKind.Literal && fieldDesc.V != null)
                {
                    row.kg(fieldDesc.V, fieldDesc.X.L);
                }
                else if (!fieldDesc.I.Equals(fieldDesc.V))
                {
                    row.kg(fieldDesc.V, row.WZ(fieldDesc.I));
                }
            }

            return row;
        }

        /// <summary>
        /// Removes rows in place when their values under the key columns match an earlier row. The
        /// first occurrence of each key is kept, in its original order.
        /// </summary>
        private void RemoveDuplicates( ObjectList list, ItemList2<Operand> keys )
		{
            // With no key columns there is nothing to compare, and the list is left unchanged.
            if (keys.d() == 0)
            {
                return;
            }
            
            ObjectList uniqueList = new ObjectList();

            for (int index = 0; index < list.m(); index++)
            {
                ConnectionInfo value = (ConnectionInfo)list.B(index);

                // The key is the row's WZ values for each operand's L name, in the order of keys.
                string[] key = new string[keys.d()];

                for (int i = 0; i < keys.d(); i++)
                {
                    key[i] = value.WZ(keys.H(i).L);
                }

                bool match = false;
                for (int i = 0; i < uniqueList.m(); i++)
                {
                    string[] uniqueKey = (string[])uniqueList.B(i);

                    bool equalArray = true;

                    for (int j = 0; j < uniqueKey.Length; j++)
                    {
                        if (!(uniqueKey[j].Equals(key[j])))
                        {
                            equalArray = false;
                            break;
                        }
                    }

                    if (equalArray)
                    {
                        match = true;
                        break;
                    }
                }

                if (match)
                {
                    // index-- makes the loop look again at the row that moved into the removed
                    // slot. For key TABLE_NAME, the rows A, B, A become A, B.
                    list.E(index--);
                }
                else
                {
                    uniqueList.Add(key);
                }
            }
        }

        /// <summary>
        /// Builds synthetic INFORMATION_SCHEMA rows. sqlName holds the database name and dbName the
        /// requested table: TABLES, VIEWS, COLUMNS, STATISTICS or SCHEMATA. Any other table name
        /// returns an empty list.
        /// </summary>
        private ObjectList QueryInformationSchema( string sqlName, string dbName, ItemList2<QueryNode> columnsArg, FilterExpression escapeCharacter, ItemList2<Operand> uniqueArg, string schema )
		{
            ObjectList ret = new ObjectList();

            try
            {
                if (StringUtil.F(dbName, "TABLES"))
                {
                    if (StringUtil.F(sqlName, "INFORMATION_SCHEMA"))
                    {
                        string[] scope;

                        // Without an explicit schema, every name from this.y.E() is visited.
                        // Otherwise only the given schema is visited.
                        if (PayloadUtil.IB(schema))
                        {
                            scope = this.y.E();
                        }
                        else
                        {
                            scope = new string[] { schema };
                        }

                        for (int j = 0; j < scope.Length; j++)
                        {
                            // ReadTables reads this.y.w() and this.y.B(), so the N and V calls on
                            // this.y must come before it for each scope.
                            this.y.N(scope[j]);
                            this.y.V(this.connectionManager.o(scope[j]).w());

                            ObjectList tables = ReadTables(null, "TABLES");

                            for (int i = 0; i < tables.m(); i++)
                            {
                                // CreateTableRow falls back to this.y.w() as the schema when the
                                // row has no SchemaName, and takes its CREATE_TIME from
                                // this.y.X().
                                ConnectionInfo row = CreateTableRow((ConnectionInfo)tables.B(i), this.y.w(), this.y.X());
                                row = this.ApplyFields(scope[j], row, columnsArg);
                                // Rows are kept only when MetadataHelper.u accepts them under
                                // TABLE_NAME. Because aliases have already been applied, the
                                // filter sees them too.
                                if (MetadataHelper.u(escapeCharacter, row, "TABLE_NAME"))
                                {
                                    ret.Add(row);
                                }
                            }
                        }

                        // Duplicates are removed only on this multi-scope path, where the same
                        // table can appear under several schemas.
                        this.RemoveDuplicates(ret, uniqueArg);

                        // After all scopes are read, this.y is called with
                        // d("INFORMATION_SCHEMA"), following the N and V calls made for each
                        // scope.
                        this.y.d("INFORMATION_SCHEMA");
                    }
                    else
                    {
                        // For any other database the current this.y state is used as is, with no
                        // scope switching and no duplicate removal.
                        ObjectList tables = ReadTables(null, "TABLES");

                        for (int i = 0; i < tables.m(); i++)
                        {
                            ConnectionInfo row = CreateTableRow((ConnectionInfo)tables.B(i), this.y.w(), this.y.X());
                            row = this.ApplyFields(schema, row, columnsArg);
                            if (MetadataHelper.u(escapeCharacter, row, "TABLE_NAME"))
                            {
                                ret.Add(row);
                            }
                        }
                    }
                }
                else if (StringUtil.F(dbName, "VIEWS"))
                {
                    if ( StringUtil.F(sqlName, "INFORMATION_SCHEMA") )
                    {
                        string[] scope;

                        if (PayloadUtil.IB(schema))
                        {
                            scope = this.y.E();
                        }
                        else
                        {
                            scope = new string[] { schema };
                        }

                        // Same scope loop as for TABLES: N and V are called on this.y before each
                        // ReadViews call, which reads w() and B() from it.
                        for (int j = 0; j < scope.Length; j++)
                        {
                            this.y.N(scope[j]);
                            this.y.V(this.connectionManager.o(scope[j]).w());

                            ObjectList views = ReadViews(null);

                            for (int i = 0; i < views.m(); i++)
                            {
                                ConnectionInfo row = CreateViewRow((ConnectionInfo)views.B(i), this.y.w());
                                row = this.ApplyFields(scope[j], row, columnsArg);
                                if ( MetadataHelper.u(escapeCharacter, row, "TABLE_NAME") )
                                {
                                    ret.Add(row);
                                }
                            }
                        }

                        this.RemoveDuplicates(ret, uniqueArg);

                        this.y.d("INFORMATION_SCHEMA");
                    }
                    else
                    {
                        ObjectList views = ReadViews(null);

                        for (int i = 0; i < views.m(); i++)
                        {
                            ConnectionInfo row = CreateViewRow((ConnectionInfo)views.B(i), this.y.w());
                            row = this.ApplyFields(schema, row, columnsArg);
                            if (MetadataHelper.u(escapeCharacter, row, "TABLE_NAME"))
                            {
                                ret.Add(row);
                            }
                        }
                    }
                }
                else if (StringUtil.F(dbName, "COLUMNS"))
                {
                    // COLUMNS covers both tables and views. The view rows are appended to the
                    // table list with S when any exist, and each entry's columns are then read.
                    ObjectList tables = ReadTables(null, "TABLES");

                    ObjectList columns = ReadViews(null);
                    if (columns != null && columns.m() > 0)
                    {
                        tables.S(columns);
                    }

                    for (int i = 0; i < tables.m(); i++)
                    {
                        ConnectionInfo tableValue = (ConnectionInfo)tables.B(i);

                        string tableName;
                        try
                        {
                            // A table entry whose TableName lookup throws gets a null name and is
                            // passed on to ReadColumns.
                            tableName = PayloadUtil.q(tableValue.WZ("TableName"), "");
                        }
                        catch (System.Exception)
                        {
                            tableName = null;
                        }

                        // Unlike the other branches, the request filter is also forwarded to
                        // ReadColumns, and the reshaped rows are filtered again under COLUMN_NAME
                        // below.
                        ObjectList records = ReadColumns(tableName, escapeCharacter);

                        for (int j = 0; j < records.m(); j++)
                        {
                            ConnectionInfo row = (ConnectionInfo)records.B(j);
                            // j is zero-based, so the first column of each table gets
                            // ORDINAL_POSITION 1.
                            ConnectionInfo newrow = CreateColumnRow(row, j, this.y.w());

                            newrow = this.ApplyFields(schema, newrow, columnsArg);
                            if (MetadataHelper.u(escapeCharacter, newrow, "COLUMN_NAME"))
                            {
                                ret.Add(newrow);
                            }
                        }
                    }
                }
                else if (StringUtil.F(dbName, "STATISTICS"))
                {
                    // STATISTICS takes the table and schema names from the filter itself through
                    // MetadataHelper.P. When the TABLE_SCHEMA lookup fails the StringChecks.o
                    // test, TABLE_SCHEM is tried instead.
                    string tableName = MetadataHelper.P(escapeCharacter, "TABLE_NAME", this);
                    string tableSchema = MetadataHelper.P(escapeCharacter, "TABLE_SCHEMA", this);

                    if (StringChecks.o(tableSchema))
                    {
                        tableSchema = MetadataHelper.P(escapeCharacter, "TABLE_SCHEM", this);
                    }

                    string[] tables;
                    // When the filter names no table, every table from ReadTables is examined.
                    if (StringChecks.o(tableName))
                    {
                        ObjectList queryTables = ReadTables(null, "TABLES");

                        tables = new string[queryTables.m()];

                        for (int i = 0; i < queryTables.m(); i++)
                        {
                            ConnectionInfo tableValue = (ConnectionInfo)queryTables.B(i);
                            tables[i] = tableValue.WZ("TableName");
                        }
                    }
                    else
                    {
                        tables = new string[]{ tableName };
                    }

                    for (int i = 0; i < tables.Length; i++)
                    {
                        ObjectList records = ReadColumns(tables[i], escapeCharacter);
                        ObjectList columns = ReadKeys(tables[i], null);

                        // prid counts key columns per table, starting again at 0 for each table,
                        // and numbers rows that have no matching key entry.
                        int prid = 0;

                        for (int j = 0; j < records.m(); j++)
                        {
                            ConnectionInfo row = (ConnectionInfo)records.B(j);

                            string key = row.WZ("IsKey");
                            // A null IsKey becomes "". After ToUpper, "True" and "true" both match
                            // "TRUE".
                            key = (key == null) ? "" : key.ToUpper();

                            if (key.Equals("TRUE"))
                            {
                                prid++;

                                ConnectionInfo newRow = RecordFactory.K();

                                newRow.kg("TABLE_CATALOG", "def");
                                newRow.kg("TABLE_CAT", "def");
                                newRow.kg("TABLE_SCHEMA", tableSchema);
                                newRow.kg("TABLE_SCHEM", tableSchema);
                                newRow.kg("TABLE_NAME", row.WZ("TableName"));

                                string columnName = row.WZ("ColumnName");

                                newRow.kg("COLUMN_NAME", columnName);
                                bool indexFound = false;

                                // The first key row whose column_name matches supplies the index
                                // name and a sequence number taken from seq_in_index.
                                if (columns != null && columns.m() > 0)
                                {
                                    for (int idx = 0; idx < columns.m(); idx++)
                                    {
                                        ConnectionInfo column = (ConnectionInfo)columns.B(idx);

                                        if (StringUtil.F(columnName, column.WZ("column_name")))
                                        {
                                            newRow.kg("INDEX_NAME", column.WZ("key_name"));
                                            newRow.kg("PK_NAME", column.WZ("key_name"));
                                            newRow.kg("SEQ_IN_INDEX", column.WZ("seq_in_index"));
                                            newRow.kg("ORDINAL_POSITION", column.WZ("seq_in_index"));
                                            newRow.kg("KEY_SEQ", column.WZ("seq_in_index"));
                                            indexFound = true;
                                            break;
                                        }
                                    }
                                }

                                // Without a matching key row the index is named PRIMARY and
                                // numbered by prid. Key columns Id then Code get 1 and 2.
                                if (!indexFound)
                                {
                                    newRow.kg("SEQ_IN_INDEX", prid + "");
                                    newRow.kg("ORDINAL_POSITION", prid + "");
                                    newRow.kg("KEY_SEQ", prid + "");
                                    newRow.kg("INDEX_NAME", "PRIMARY");
                                    newRow.kg("PK_NAME", "PRIMARY");
                                }

                                ret.Add(newRow);
                            }
                        }
                    }
                }
                else if ( StringUtil.F(dbName, "SCHEMATA") )
                {
                    // One row per schema name from this.y.E(). The filter is applied under
                    // SCHEMA_NAME.
                    string[] schemas = this.y.E();

                    // The character set name and collation written into every row come from the l
                    // and w values of CharsetInfo.o(33).
                    CharsetInfo charSet = CharsetInfo.o(33);

                    for ( int index = 0; index < schemas.Length; index ++ )
                    {
                        ConnectionInfo row = RecordFactory.K();

                        row.kg("CATALOG_NAME", "def");
                        row.kg("SCHEMA_NAME", schemas[index]);
                        row.kg("DEFAULT_CHARACTER_SET_NAME", charSet.l());
                        row.kg("DEFAULT_COLLATION_NAME", charSet.w());

                        if (MetadataHelper.u(escapeCharacter, row, "SCHEMA_NAME"))
                        {
                            ret.Add(row);
                        }
                    }
                }
            }
            catch (ScriptException ex)
            {
                // Only ScriptException is converted here, to code 1. ProviderExceptions from the
                // readers and other exceptions pass through unchanged.
                throw new ProviderException(1, ExceptionFormatter.V(ex));
            }

            return ret;
		}

        /// <summary>
        /// Produces a TABLES row in which only the schema, the table name and CREATE_TIME depend on
        /// the input. The remaining columns are fixed constants.
        /// </summary>
        private static ConnectionInfo CreateTableRow( ConnectionInfo inrow, string sqlCatalog, TimeStamp timeConverter )
		{
            ConnectionInfo row = RecordFactory.K();

            row.kg("TABLE_CATALOG", "def");

            string schemaName;

            try
            {
                // A SchemaName lookup that throws is treated like an empty one, and both fall back
                // to sqlCatalog.
                schemaName = PayloadUtil.q(inrow.WZ("SchemaName"), "");
            }
            catch (System.Exception)
            {
                schemaName = "";
            }

            if ("".Equals(schemaName))
            {
                schemaName = sqlCatalog;
            }

            row.kg("TABLE_SCHEMA", schemaName);
            row.kg("TABLE_NAME", PayloadUtil.q(inrow.WZ("TableName"), ""));
            row.kg("TABLE_TYPE", "BASE TABLE");
            row.kg("ENGINE", "MEMORY");
            row.kg("VERSION", 10 + "");
            row.kg("ROW_FORMAT", "Fixed");
            row.kg("TABLE_ROWS", "0");
            row.kg("AVG_ROW_LENGTH", "4096");
            row.kg("DATA_LENGTH", "0");
            row.kg("MAX_DATA_LENGTH", "16384");
            row.kg("INDEX_LENGTH", "0");
            row.kg("DATA_FREE", "0");
            row.kg("CREATE_TIME", timeConverter.G());
            row.kg("TABLE_COLLATION", "utf8_general_ci");
            row.kg("CREATE_OPTIONS", "");
            row.kg("TABLE_COMMENT", "");

            return row;
		}

        private static ConnectionInfo CreateViewRow( ConnectionInfo inrow, string sqlCatalog)
        {
            ConnectionInfo row = RecordFactory.K();

            row.kg("TABLE_CATALOG", "def");

            // Unlike CreateTableRow, this lookup is not guarded, so an exception from WZ
            // propagates. QueryInformationSchema converts only a ScriptException.
            string schemaName = PayloadUtil.q(inrow.WZ("SchemaName"), "");

            if ("".Equals(schemaName))
            {
                schemaName = sqlCatalog;
            }

            row.kg("TABLE_SCHEMA", schemaName);
            row.kg("TABLE_NAME", PayloadUtil.q(inrow.WZ("TableName"), ""));
            row.kg("TABLE_TYPE", "VIEW");
            row.kg("VIEW_DEFINITION", "");
            row.kg("CHECK_OPTION", "NONE");
            row.kg("IS_UPDATABLE", "NO");
            row.kg("DEFINER", "");
            row.kg("SECURITY_TYPE", "");
            row.kg("CHARACTER_SET_CLIENT", "utf8");
            row.kg("COLLATION_CONNECTION", "utf8_general_ci");

            return row;
        }

        /// <summary>
        /// Builds a COLUMNS row from one ReadColumns record. index is the zero-based position of
        /// the record within its table.
        /// </summary>
        private static ConnectionInfo CreateColumnRow( ConnectionInfo inrow, int index, string schemaName)
		{
            ConnectionInfo row = RecordFactory.K();

            row.kg("TABLE_CATALOG", "def");
            row.kg("TABLE_SCHEMA", schemaName);
            row.kg("TABLE_NAME", PayloadUtil.q(inrow.WZ("TableName"), ""));
            row.kg("COLUMN_NAME", PayloadUtil.q(inrow.WZ("ColumnName"), ""));
            row.kg("ORDINAL_POSITION", (index + 1) + "");

            bool nullable = PayloadUtil.G( inrow.WZ("IsNullable"), false );

            if (nullable)
            {
                row.kg("IS_NULLABLE", "YES");
            }
            else
            {
                row.kg("IS_NULLABLE", "NO");
            }

            string fieldType = PayloadUtil.q(inrow.WZ("DataType"), "");
            int[] precisionScale = new int[2];
            // DataTypeMap.P fills precisionScale. An entry left at -1 means the NUMERIC_PRECISION
            // or NUMERIC_SCALE key is simply not written to the row.
            string typeName = DataTypeMap.P(fieldType, precisionScale);
            
            row.kg("DATA_TYPE", typeName);

            // A missing or unreadable ColumnSize gives 0, and that one value is written as both
            // the maximum and the octet length.
            int size = PayloadUtil.j(inrow.WZ("ColumnSize"), 0);
            row.kg("CHARACTER_MAXIMUM_LENGTH", size + "");
            row.kg("CHARACTER_OCTET_LENGTH", size + "");

            if (precisionScale[0] != -1)
            {
                row.kg("NUMERIC_PRECISION", precisionScale[0] + "");
            }

            if (precisionScale[1] != -1)
            {
                row.kg("NUMERIC_SCALE", precisionScale[1] + "");
            }

            row.kg("CHARACTER_SET_NAME", "utf8");
            row.kg("COLLATION_NAME", "utf8_general_ci");

            // COLUMN_TYPE is built from the raw DataType string and the size, not from the mapped
            // typeName.
            row.kg("COLUMN_TYPE", DataTypeMap.r(fieldType, size, false));

            bool isKey = PayloadUtil.G( inrow.WZ("IsKey"), false);

            if (isKey)
            {
                row.kg("COLUMN_KEY", "PRI");
            }
            else
            {
                row.kg("COLUMN_KEY", "");
            }

            row.kg("EXTRA", "");
            row.kg("PRIVILEGES", "");
            row.kg("COLUMN_COMMENT", "");

            return row;
		}

        /// <summary>
        /// Converts a ReadColumns record into a column description. A non-empty alias replaces the
        /// visible name, while baseColumn keeps the original ColumnName.
        /// </summary>
        private ColumnDefinition2 CreateColumnDefinition( ConnectionInfo field, string aliasName, int maxStringSize )
        {
            ColumnDefinition2 fieldDesc;
            try
            {
                string table = PayloadUtil.q(field.WZ("TableName"), "");
                string baseTable = table;

                string column = PayloadUtil.q(field.WZ("ColumnName"), "");
                string baseColumn = column;

                if (!PayloadUtil.IB(aliasName))
                {
                    column = aliasName;
                }

                int columnSize = PayloadUtil.j(field.WZ("ColumnSize"), 0);
                int sqlType = DataTypeMap.G(PayloadUtil.q(field.WZ("DataType"), ""));
                // For type codes 15, 253 and 254 the size is multiplied by a() of the CharsetInfo
                // found for maxStringSize. A size of 50 with a() returning 3 gives 150, and a null
                // lookup leaves 50.
                switch (sqlType)
                {
                    case 15:
                    case 253:
                    case 254:
                        CharsetInfo ocs = CharsetInfo.o(maxStringSize);
                        if (ocs != null)
                        {
                            columnSize *= ocs.a();
                        }
                        break;
                }

                int extendedType = 0;

                // IsKey sets 2, 4 and 512 together, so a non-nullable key gets 1 | 2 | 4 | 512 =
                // 519 and a nullable non-key column gets 0.
                if (!PayloadUtil.G(field.WZ("IsNullable"), false))
                {
                    extendedType |= 0x1;
                }

                if (PayloadUtil.G(field.WZ("IsKey"), false))
                {
                    extendedType |= 0x2;
                    extendedType |= 0x4;
                    extendedType |= 512;
                }

                // The scale is always 5 here, whatever the column's type.
                int numericScale = 5;
                fieldDesc = new ColumnDefinition2(column, table, baseTable, column, baseColumn, maxStringSize, columnSize, sqlType, extendedType, numericScale);
            }
            catch (System.Exception ex)
            {
                // Any failure while reading the record becomes code 4, with text from
                // PayloadUtil.Vk. ListColumns then replaces that exception with its own.
                throw new ProviderException(4, PayloadUtil.Vk(ex));
            }

            return fieldDesc;
        }
	}
}
