/*
 * Lets a COM client run parameterized SQL through a provider chosen by name, then read the result
 * one row at a time. The client must call SetProviderName, then SetConnectionString, before any
 * query; every other member dereferences the adapter those calls set. Update, Insert, Delete,
 * Select and CallSP check the statement, open the connection if it is closed, run the statement
 * through the adapter, and close the connection again only if they opened it. Select and CallSP
 * store their result table and reset a row cursor. The column accessors, MoveNext and EOF then
 * read that shared state until the next query replaces it.
 */
using System;
using System.Runtime.InteropServices;
using SecureStorage;

namespace SelneVio
{
    /// <summary>
    /// This object is visible in Com world.
    /// </summary>
    [Guid("3204F8D9-6B08-457f-95A8-092032F8C9CD"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class ExcelComModule
    {
        /// <summary>
        /// Set to true only when a query method opened the connection itself, so that its finally
        /// block closes the connection again. A connection the client opened with Open is therefore
        /// left open.
        /// </summary>
        private bool _isOpenByUser = false;
        /// <summary>
        /// Result of the last Select or CallSP. Each call replaces it, with null if the adapter
        /// returns null, and all the row and column accessors read from it.
        /// </summary>
        private System.Data.DataTable _dataTable = null;
        /// <summary>
        /// Filled only through the GetSchema event handler while Select or CallSP runs.
        /// GetColumnType reads its "DataType" column.
        /// </summary>
        private System.Data.DataTable _schemaTable = null;
        /// <summary>
        /// Zero-based cursor into _dataTable.Rows. It is reset to 0 after each Select or CallSP, so
        /// reading starts at the first row.
        /// </summary>
        private System.Int32 _rowIndex = 0;
        private ADODataAdapter _adapter = null;
        /// <summary>
        /// Connection handle returned by OpenConnection. It is passed back unchanged to every
        /// adapter call, so the adapter alone knows what it holds.
        /// </summary>
        private object _executer = null;
#region Com visible methods
        /// <summary>
        /// Sets a provider name to this.adapter
        /// </summary>
        /// <param name="providerName">Com provider name [EvdeFen.(Adaper.dll name).(ADODataAdapter class name)]</param>
        [ComVisible(true)]
        public void SetProviderName(string providerName)
        {
            // The provider is looked up by its full name, built by prefixing the namespace, so
            // "Foo" becomes "SelneVio.Foo". An unknown name gives null and is turned
            // into an exception here.
            _adapter = ADODataAdapter.GetProvider("SelneVio" + "." + providerName);
            if (_adapter == null)
            {
                throw ErrorFactory.CreateException("SetException", "There is not a provider named [{0}].", new object[] { providerName });
            }
        }

        /// <summary>
        /// Opens a connection with the given connection string.
        /// </summary>
        /// <param name="connectionString">ConnectionString</param>
        [ComVisible(true)]
        public void SetConnectionString(string connectionString)
        {
            // Needs SetProviderName first, because _adapter is null until then. A second call
            // replaces the handle that the query methods use.
            this._executer = _adapter.OpenConnection(connectionString, null);
        }

        /// <summary>
        /// [Update] Update method which returns bool value.
        /// </summary>
        /// <param name="queryString">Update query statement.</param>
        /// <param name="paramNames">string[] StringArray = {"paramName1", "paramName2", "paramName3"},</param>
        /// <param name="paramValues">Object[] ObjectArray = {"paramValue1", "paramValue2", "paramValue3"}</param>
        /// <returns>True = Success, False = Fail</returns>
        [ComVisible(true)]
        public bool Update(string queryString, object paramNames, object paramValues)
        {
            // The parser only checks the kind of statement; a null from Update() means the text is
            // not an update, so it is rejected before the connection is touched.
            QueryParser query = QueryParser.Prepare(queryString);
            if (query.Update() == null)
            {
                throw ErrorFactory.CreateException("QueryException", "Input an update statement.", new object[0]);
            }

            // The connection is opened only if it is closed now, and the flag records that this
            // call opened it.
            if (!_adapter.IsOpen(_executer))
            {
                this.Open();
                _isOpenByUser = true;
            }

            try
            {
                // The call succeeds only when at least one row was affected, so an update that
                // matches no rows returns false rather than throwing.
                return (_adapter.DoUpdate(_executer, queryString, GetArray(paramNames), GetArray(paramValues)) > 0);
            }
            finally
            {
                // Runs even when the adapter throws, so a connection this call opened never stays
                // open.
                if (_isOpenByUser)
                {
                    this.Close();
                    _isOpenByUser = false;
                }
            }
        }

        /// <summary>
        /// [Insert] Update method which returns bool value.
        /// </summary>
        /// <param name="queryString">Insert query statement.</param>
        /// <param name="paramNames">string[] StringArray = {"paramName1", "paramName2", "paramName3"},</param>
        /// <param name="paramValues">Object[] ObjectArray = {"paramValue1", "paramValue2", "paramValue3"}</param>
        /// <returns>True = Success, False = Fail</returns>
        [ComVisible(true)]
        public bool Insert(string queryString, object paramNames, object paramValues)
        {
            QueryParser query = QueryParser.Prepare(queryString);
            // Rejects any text that the parser does not recognize as an insert; otherwise the
            // steps are the same as in Update.
            if (query.Insert() == null)
            {
                throw ErrorFactory.CreateException("QueryException", "Input an insert statement.", new object[0]);
            }

            if (!_adapter.IsOpen(_executer))
            {
                this.Open();
                _isOpenByUser = true;
            }

            try
            {
                return (this._adapter.DoInsert(_executer, queryString, GetArray(paramNames), GetArray(paramValues)) > 0);
            }
            finally
            {
                if (_isOpenByUser)
                {
                    this.Close();
                    _isOpenByUser = false;
                }
            }
        }

        /// <summary>
        /// [Delete] Update method which returns bool value.
        /// </summary>
        /// <param name="queryString">Delete query statement.</param>
        /// <param name="paramNames">string[] StringArray = {"paramName1", "paramName2", "paramName3"},</param>
        /// <param name="paramValues">Object[] ObjectArray = {"paramValue1", "paramValue2", "paramValue3"}</param>
        /// <returns>True = Success, False = Fail</returns>
        [ComVisible(true)]
        public bool Delete(string queryString, object paramNames, object paramValues)
        {
            QueryParser query = QueryParser.Prepare(queryString);
            // Rejects any text that the parser does not recognize as a delete; a delete that
            // matches no rows returns false.
            if (query.Delete() == null)
            {
                throw ErrorFactory.CreateException("QueryException", "Input a delete statement.", new object[0]);
            }

            if (!_adapter.IsOpen(_executer))
            {
                this.Open();
                _isOpenByUser = true;
            }

            try
            {
                return (_adapter.DoDelete(_executer, queryString, GetArray(paramNames), GetArray(paramValues)) > 0);
            }
            finally
            {
                if (_isOpenByUser)
                {
                    this.Close();
                    _isOpenByUser = false;
                }
            }

        }

        /// <summary>
        /// Stored Procedure
        /// </summary>
        /// <param name="storedProcedureString">@Format = "Procedure Name/Table Name"</param>
        /// <param name="paramNames">string[] StringArray = {"paramName1", "paramName2", "paramName3"}, (Optional)</param>
        /// <param name="paramValues">Object[] ObjectArray = {"paramValue1", "paramValue2", "paramValue3"}</param>
        /// <returns>True = Success, False = Fail</returns>
        [ComVisible(true)]
        public bool CallSP(string storedProcedureString, [Optional] object paramNames, [Optional] object paramValues)
        {
            // Unlike the other query methods, the procedure text is not parsed, and either
            // parameter array may be omitted by a COM caller; GetArray turns an omission into an
            // empty array.
            if (!_adapter.IsOpen(_executer))
            {
                this.Open();
                _isOpenByUser = true;
            }

            try
            {
                // The handler is attached before execution so the adapter can raise GetSchema
                // during the call and store the schema for GetColumnType.
                _adapter.GetSchema += new System.EventHandler<System.Data.DataTableClearEventArgs>(Select_GetSchema);
                _dataTable = _adapter.DoStoredProcedure(_executer, storedProcedureString, GetArray(paramNames), GetArray(paramValues));
                // The cursor goes back to the first row, so EOF is true at once when the procedure
                // returns no rows.
                _rowIndex = 0;
                return (_dataTable != null);
            }
            finally
            {
                if (_executer != null)
                {
                    // Removing a new delegate works because delegates compare equal by target and
                    // method, which detaches the handler added above. Without this, repeated calls
                    // would keep adding handlers.
                    _adapter.GetSchema -= new System.EventHandler<System.Data.DataTableClearEventArgs>(Select_GetSchema);
                }

                if (_isOpenByUser)
                {
                    this.Close();
                    _isOpenByUser = false;
                }
            }
        }

        /// <summary>
        /// [Select] Select method which returns bool value.
        /// </summary>
        /// <param name="queryString">Select query statement.</param>
        /// <param name="paramNames">string[] StringArray = {"paramName1", "paramName2", "paramName3"},</param>
        /// <param name="paramValues">Object[] ObjectArray = {"paramValue1", "paramValue2", "paramValue3"}</param>
        /// <returns>True = Success, False = Fail</returns>
        [ComVisible(true)]
        public bool Select(string queryString, object paramNames, object paramValues)
        {
            QueryParser query = QueryParser.Prepare(queryString);
            if (query.Select() == null)
            {
                throw ErrorFactory.CreateException("QueryException", "Input a select statement.", new object[0]);
            }

            if (!_adapter.IsOpen(_executer))
            {
                this.Open();
                _isOpenByUser = true;
            }

            try
            {
                // Same schema capture as in CallSP, so GetColumnType reflects the columns of this
                // select.
                _adapter.GetSchema += new System.EventHandler<System.Data.DataTableClearEventArgs>(Select_GetSchema);
                _dataTable = _adapter.DoSelect(_executer, queryString, GetArray(paramNames), GetArray(paramValues));
                // The cursor is reset so that reading starts at the first row of the new result.
                _rowIndex = 0;
                return (_dataTable != null);
            }
            finally
            {
                if (_executer != null)
                {
                    _adapter.GetSchema -= new System.EventHandler<System.Data.DataTableClearEventArgs>(Select_GetSchema);
                }

                if (_isOpenByUser)
                {
                    this.Close();
                    _isOpenByUser = false;
                }
            }
        }

        [ComVisible(true)]
        public void Open()
        {
            // If the client opens the connection before a query, IsOpen is true during the query,
            // so the query leaves the connection open until Close.
            _adapter.Open(_executer);
        }

        [ComVisible(true)]
        public void Close()
        {
            _adapter.CloseConnection(_executer);
        }

        [ComVisible(true)]
        public string GetColumnName(int index)
        {
            if (_dataTable != null)
            {
                // Zero-based index into the result columns; an out-of-range index throws instead
                // of returning an empty string.
                return (this._dataTable.Columns[index].ColumnName);
            }
            else
            {
                return string.Empty;;
            }
        }

        /// <summary>
        /// Maps the CLR type of a result column to a Dotnet.COM.DataType code and returns it as an
        /// int. Types not listed here, and a missing schema, all fall back to ObjectType.
        /// </summary>
        [ComVisible(true)]
        public int GetColumnType(int index)
        {
            if (_schemaTable != null)
            {
                // The schema row is picked by the same index as the column, so the numbering of
                // the schema rows must match the result columns.
                Type type = _schemaTable.Rows[index]["DataType"] as Type;

                if (type.Equals(typeof(System.Boolean)))
                {
                    return (int)Dotnet.COM.DataType.BooleanType;
                }
                else if (type.Equals(typeof(System.Byte)))
                {
                    return (int)Dotnet.COM.DataType.ByteType;
                }
                else if (type.Equals(typeof(System.Decimal)))
                {
                    return (int)Dotnet.COM.DataType.DecimalType;
                }
                else if (type.Equals(typeof(System.DateTime)) || type.Equals(typeof(System.TimeSpan)))
                {
                    // TimeSpan columns are reported with the same code as DateTime.
                    return (int)Dotnet.COM.DataType.DateTimeType;
                }
                else if (type.Equals(typeof(System.Double)))
                {
                    return (int)Dotnet.COM.DataType.DoubleType;
                }
                else if (type.Equals(typeof(System.Int32)))
                {
                    return (int)Dotnet.COM.DataType.IntegerType;
                }
                else if (type.Equals(typeof(System.Int64)))
                {
                    return (int)Dotnet.COM.DataType.Int64Type;
                }
                else if (type.Equals(typeof(System.Int16)))
                {
                    return (int)Dotnet.COM.DataType.ShortType;
                }
                else if (type.Equals(typeof(System.String)))
                {
                    return (int)Dotnet.COM.DataType.StringType;
                }
                else if (type.Equals(typeof(System.Object)))
                {
                    return (int)Dotnet.COM.DataType.ObjectType;
                }
                else
                {
                    return (int)Dotnet.COM.DataType.ObjectType;
                }
            }
            else
            {
                return (int)Dotnet.COM.DataType.ObjectType;
            }
        }

        [ComVisible(true)]
        public int GetColumnCount()
        {
            if (_dataTable != null)
            {
                // Returns 0 before any successful Select or CallSP, so a loop over the columns
                // runs zero times.
                return (_dataTable.Columns.Count);
            }
            else
            {
                return 0;
            }
        }

        [Obsolete("This method is obsolete.  Use method GetColumnValue instead.")]
        [ComVisible(true)]
        public object GetValue(int index)
        {
            // Only forwards to GetColumnValue, so both return the same value.
            object returnValue = GetColumnValue(index);
            return returnValue;
        }

        [ComVisible(true)]
        public object GetColumnValue(int index)
        {
            if (_dataTable != null)
            {
                // Reads the row under the cursor. Once EOF is true the cursor is past the last
                // row, so this indexer throws.
                return (_dataTable.Rows[this._rowIndex][index]);
            }
            else
            {
                return null;
            }
        }

        [ComVisible(true)]
        public bool MoveNext()
        {
            if (_dataTable == null)
            {
                return false;
            }

            // Advances first and then tests. With 3 rows the cursor starts at 0, and MoveNext
            // returns true at 1, true at 2 and false at 3. A reader reads the current row and then
            // calls MoveNext.
            _rowIndex++;
            return _rowIndex < _dataTable.Rows.Count;
        }

        [ComVisible(true)]
        public bool EOF()
        {
            if (_dataTable == null)
            {
                return true;
            }
            else
            {
                // The cursor is valid only while it is below the row count; with no result table,
                // EOF reports true.
                return (_rowIndex >= _dataTable.Rows.Count);
            }
        }
#endregion

        private void Select_GetSchema(object sender, System.Data.DataTableClearEventArgs e)
        {
            // The event arguments carry the schema table, which replaces any schema stored by an
            // earlier query.
            _schemaTable = e.Table;
        }

        /// <summary>
        /// Get Array as string[]
        /// </summary>
        /// <param name="arrayObj">paramNames or paramValues</param>
        /// <returns>string[]</returns>
        private string[] GetArray(object arrayObj)
        {
            // A COM caller that omits an optional argument passes Missing; both Missing and null
            // become an empty array, so the adapter receives no parameters.
            if (arrayObj is System.Reflection.Missing || arrayObj == null)
            {
                return new string[] { };
            }
            else if (arrayObj.GetType() == typeof(string[]))
            {
                // A string array is passed through as the same instance, without copying.
                return arrayObj as string[];
            }
            else if (arrayObj.GetType() != typeof(object[]))
            {
                // Any type other than string[] or object[] is rejected, including a single string
                // or a typed array such as int[].
                throw (new ArgumentException(ErrorFactory.GetMessage("Argument must be an array.", new object[0])));
            }
            else
            {
                object[] ObjectArray = arrayObj as object[];
                string[] StringArray = null;
                if (ObjectArray != null)
                {
                    StringArray = new string[ObjectArray.Length];
                    for (int i = 0; i < ObjectArray.Length; i++)
                    {
                        // Every value is sent to the adapter as a string: null becomes empty and
                        // the rest use ToString, so {5, null, "a"} gives {"5", "", "a"}.
                        StringArray[i] = (ObjectArray[i] == null) ? string.Empty : ObjectArray[i].ToString();
                    }
                }
                return StringArray;
            }
        }
    }
}
