using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace oto200d
{
    internal sealed class AIf : rX, rr, wY
    {
        private Ue mDataProvider;
        private PX ParameterBuilder;
        private meG newline;

        private DbConnection conn;
        private DbProviderFactory Factory;
        private DbDataAdapter adapter;
        private string DbCatalog;
        private string DbOwner;
        private IDbTransaction ts;

        private readonly DataTable insertTable = new DataTable();

        private int sumOfAffectedRows = 0;

        /// <summary>
        /// Constructor of AIf class.
        /// </summary>
        public AIf(Ue parent)
        {
            mDataProvider = parent;
            if (mDataProvider is ND)
            {
                // ParameterBuilder stays null unless the parent is ND. In that case getNewLine
                // falls back to meG.B().
                ParameterBuilder = ((ND)mDataProvider).cA();
            }
        }

        private void init()
        {
            // The factory must exist before initAdapter runs, because the adapter and its insert
            // command come from the same factory and connection.
            this.initFactory();
            initAdapter();

            DbCatalog = mDataProvider.Ru();
            DbOwner = mDataProvider.RA();
        }

        private void initFactory()
        {
            try
            {
                Factory = DbProviderFactories.GetFactory(PROVIDER_INVARIANTNAME);
            }
            catch (Exception e)
            {
                StringBuilder buf = new StringBuilder();
                buf.Append("The ");
                // The message names the runtime major version and process bitness, because the
                // provider must be registered for the same ones as the running process. An
                // IntPtr.Size of 4 means a 32-bit process.
                if (Environment.Version.Major >= 4)
                {
                    buf.Append(".NET 4.0 ");
                }
                else
                {
                    buf.Append(".NET 2.0 ");
                }
                if (IntPtr.Size == 4)
                {
                    buf.Append("32-bit ");
                }
                else
                {
                    buf.Append("64-bit ");
                }
                // The original exception is not passed on, so the message is all the caller gets.
                throw AIV.G("Connect", "{0} official Teradata ADO driver is not installed!", new object[] { buf.ToString() });
            }

            // The connection is created and opened only after the factory lookup succeeds. A
            // failed Open leaves conn set but not open.
            conn = Factory.CreateConnection();
            conn.ConnectionString = AIl.F(mDataProvider);
            try
            {
                conn.Open();
            }
            catch (Exception e)
            {
                var errMsg = el.wh(e);
                // Renames "UserId" to "User" in the provider's error text before it is reported as
                // a login failure.
                errMsg = el.Rd(errMsg, "UserId", "User");
                throw new BX("Login", errMsg);
            }
        }

        private void initAdapter()
        {
            adapter = Factory.CreateDataAdapter();

            adapter.InsertCommand = conn.CreateCommand();
        }


        /// <summary>
        /// This method is used to check whether the connection is in the state of 
        /// transaction. Since .Net IDbConnection doesn't provide such a method, we
        /// may always return false.
        /// </summary>
        public bool Vu()
        {
            bool retVal = false;
            return retVal;
        }

        /// <summary>
        /// This method is used to set autocommit mode. Since the IDbConnection created
        /// by .Net Provider doesn't provide such a method, we just leave it empty.
        /// </summary>
        public void Vg(bool shouldAutoCommittable)
        {
        }

        /// <summary>
        /// This method is used to begin a transaction. We may just call the IDbConnection
        /// BeginTransaction to implement the method.
        /// </summary>
        public void Vc()
        {
            // Each call replaces ts, so only the most recent transaction is committed or rolled
            // back.
            ts = conn.BeginTransaction();
        }

        /// <summary>
        /// This method is used to commit the changes in the transaction to database and
        /// end the transaction. We may call IDbTransaction.Commit method.
        /// </summary>
        public void Vb()
        {
            // Without an earlier Vc, ts is null and commit does nothing.
            if (ts != null)
            {
                ts.Commit();
                ts = null;
            }
        }

        /// <summary>
        /// This method is used to roll back the changes in the transaction and end the
        /// transaction. We may use IDbTransaction.Rollback method.
        /// </summary>
        public void Vp()
        {
            if (ts != null)
            {
                ts.Rollback();
                ts = null;
            }
        }

        /// <summary>
        /// This method is used to get the isolation level of the transaction.
        /// Since .Net IDbConnection doesn't provide such a method, we just return 0.
        /// </summary>
        public int Vk()
        {
            int retVal = 0;
            return retVal;
        }

        /// <summary>
        /// This method is used to set the isolation level of the transaction.
        /// It does nothing here.
        /// </summary>
        public void Vi(int aLevel)
        {
        }

        /// <summary>
        /// Clears the warnings for the connection.
        /// Since .Net IDbConnection doesn't provide such a method, it does nothing.
        /// </summary>
        public void VT()
        {
        }

        /// <summary>
        /// This method is used to get all the catalogs in the database.
        /// Only the catalog of the data provider is returned.
        /// </summary>
        public mkw[] VA()
        {
            mkw[] retVal;

            mkw[] list = new mkw[1];
            // Only one catalog is ever reported: the one the data provider names.
            list[0] = new mkw(mDataProvider.Ru(), null);
            retVal = list;
            return retVal;
        }

        /// <summary>
        /// This method is used to get all the schemas in the database.
        /// We may call IDbConnection.GetSchema to implement this method.
        /// </summary>
        public moN[] VJ(string aCatalog)
        {
            moN[] retVal = new moN[0];

            if (conn != null)
            {
                // A single null restriction leaves schemas unfiltered. The result is then tied to
                // DbCatalog, not to aCatalog.
                DataTable schemas = conn.GetSchema("Schemata", new string[1]);
                retVal = AIs.P(schemas, DbCatalog);
            }
            return retVal;
        }

        /// <summary>
        /// This method is used to get all the columns in the database.
        /// We may call IDbConnection.GetSchema to implement this method.
        /// </summary>
        public mkq[] p(string aCatalog, string aSchemaPattern, string aTableNamePattern)
        {
            mkq[] retVal = new mkq[0];

            if (conn != null)
            {
                String[] columnFilter = { aSchemaPattern, aTableNamePattern, null };
                DataTable columns = conn.GetSchema("Columns", columnFilter);

                // Foreign keys are filtered by schema only, not by table.
                String[] fkFilter = { aSchemaPattern, null, null };
                DataTable foreignKeys = conn.GetSchema("ForeignKeys", fkFilter);

                String[] pkFilter = { aSchemaPattern, aTableNamePattern };
                DataTable primaryKeys = conn.GetSchema("PrimaryKeys", pkFilter);

                retVal = AIs.N(mDataProvider, columns, foreignKeys, primaryKeys,
                    DbCatalog, DbOwner);
            }
            return retVal;

        }

        /// <summary>
        /// This method is used to get all the indices in the database.
        /// We may call IDbConnection.GetSchema to implement this method.
        /// </summary>
        public mkZ[] s(string aCatalog, string aSchemaPattern, string aTableNamePattern)
        {
            mkZ[] retVal = new mkZ[0];

            if (conn != null)
            {
                // Indexes are requested for the given schema and table patterns.
                DataTable table = conn.GetSchema("Indexes", new string[] { aSchemaPattern, aTableNamePattern });

                retVal = AIs.n(table, DbCatalog, DbOwner);
            }
            return retVal;
        }

        /// <summary>
        /// This method is used to get all the procedures in the database.
        /// We may call IDbConnection.GetSchema to implement this method.
        /// </summary>
        public moq[] q(string aCatalog, string aSchemaPattern, string aTableNamePattern)
        {
            moq[] retVal = new moq[0];

            if (conn != null)
            {
                string[] filter = { aSchemaPattern, aTableNamePattern, null };
                DataTable table = conn.GetSchema("Procedures", filter);
                retVal = AIs.d(table, DbCatalog, DbOwner);
            }
            return retVal;
        }

        /// <summary>
        /// This method is used to get all the procedure paramaters for a sepcific procedure
        /// in the database.
        /// We may call IDbConnection.GetSchema to implement this method.
        /// </summary>
        public mok[] J(string aCatalog, string aSchemaPattern, string aTableNamePattern)
        {
            mok[] retVal = new mok[0];

            if (conn != null)
            {
                string[] filter = { aSchemaPattern, aTableNamePattern, null };
                DataTable table = conn.GetSchema("ProcedureParameters", filter);
                retVal = AIs.F(table, DbCatalog, DbOwner);
            }
            return retVal;
        }

        /// <summary>
        /// This method is used to create a database dependent preparedstatement.
        /// Since this method isn't supported by a .Net Provider, we just 
        /// return null.
        /// </summary>
        public mor VX(tU aService)
        {
            mor retVal = null;
            return retVal;
        }

        /// <summary>
        /// This method is used to create a database dependent statement.
        /// </summary>
        public tU Vh(moo aSentence)
        {
            tU retVal = new tP(mDataProvider, aSentence);
            return retVal;
        }

        
        public Uk h(tU aService, moU parameterList, int aOption)
        {
            moo aSentence = aService.DZ();
            DbCommand statement;

            statement = conn.CreateCommand();
            statement.Transaction = ts as DbTransaction;
            mPr operation = aSentence.B().O();

            string sql;
            if (aSentence.B().d() != null)
            {
                sql = getNewLine().RK(aSentence.B().d());
            }
            else
            {
                sql = aSentence.B().Q();
            }
            statement.CommandText = this.adjustNamedParameter(sql);

            if (parameterList != null)
            {

                int paraSize = parameterList.Count;
                if (paraSize > 0)
                {
                    // Stored procedure parameters are added in list order, not by name.
                    if (operation == mPr.CallableStm)
                    {
                        using (mrX<moH> it = parameterList.e())
                        {
                            while (it.MoveNext())
                            {
                                setupParameter(statement, it.Current);
                            }
                        }

                    }
                    else
                    {
                        // The rewritten SQL uses positional markers, so parameters are added in
                        // the order their names appear in the SQL. For each name, the first
                        // parameter with a matching name is used. A name with no match adds
                        // nothing, which shifts the positions of all later parameters.
                        mXX<string> names = AIs.m(sql, parameterList);

                        for (var i = 0; i < names.Ec(); i++)
                        {
                            using (mrX<moH> it = parameterList.e())
                            {
                                while (it.MoveNext())
                                {
                                    moH parameter = it.Current;
                                    if (el.mP(names[i], parameter.G()))
                                    {
                                        setupParameter(statement, parameter);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Uk result = null;
            try
            {
                if (operation == mPr.Query)
                {
                    result = new AIC(mDataProvider, statement.ExecuteReader());
                }
                else if ((operation == mPr.Update) || (operation == mPr.Delete) || (operation == mPr.Insert))
                {
                    result = new AIj(statement.ExecuteNonQuery());
                }
                else if (operation == mPr.CallableStm)
                {
                    // The command type must be set before execution so the text is run as a
                    // procedure name and not as SQL.
                    statement.CommandType = CommandType.StoredProcedure;
                    result = new AIj(statement.ExecuteNonQuery());
                }
                else
                {
                    // Any operation not listed above is also run as a reader.
                    result = new AIC(mDataProvider, statement.ExecuteReader());
                }
            }
            catch (Exception e)
            {
                // Provider errors during execution are wrapped as "Execute" errors.
                throw new BX("Execute", IsG.x(e));
            }

            return result;
        }

        /// <summary>
        /// This method is used to open a connection to the database.
        /// We may call IDataProvider.GetFactory to open a connection and create adapter.
        /// </summary>
        public void VE()
        {
            // The connection is opened only once. VM always rebuilds the factory, connection and
            // adapter, replacing the current ones.
            if (conn == null)
            {
                init();
            }
        }

        /// <summary>
        /// This method is used to re-open the connection that has been closed.
        /// We may call IDataProvider.GetFactory to open a connection and create adapter.
        /// </summary>
        public void VM()
        {
            init();
        }

        /// <summary>
        /// This method is used to close the connection to the database.
        /// We may call IDbConnection.Close to close the connection. We also need to free the 
        /// transaction if it isn't null;
        /// </summary>
        public void VL()
        {
            if (conn != null)
            {
                conn.Close();
            }

            // The transaction is disposed after the connection is closed, and ts is cleared so
            // Vb or Vp cannot reach it afterwards.
            if (ts != null)
            {
                ts.Dispose();
                ts = null;
            }
        }

        /// <summary>
        /// Cloning is not supported, so null is returned.
        /// </summary>
        public rX VD()
        {
            rX retVal = null;
            return retVal;
        }

        /// <summary>
        /// This API is used to clean up the prepared statement which represents the callable
        /// object with serial versionID equals aServieID.
        /// Nothing needs to be cleaned up here.
        /// </summary>
        public void Vw(tU aServiceID)
        {
        }

        #region Fast load: 2012-03-01

        public void VN(mUB aSentence)
        {
            this.Vo(aSentence, new moU());
        }

        public void Vo(mUB aSentence, moU parameterList)
        {
            DbCommand command = null;
            // A row is queued only when one of these three parts of the sentence is set. Otherwise
            // the call returns without doing anything.
            if (aSentence.uB() != null || aSentence.uy() != null || aSentence.uO() != null)
            {
                command = adapter.InsertCommand;
            }
            if (command == null)
            {
                return;
            }

            // Parameters and the columns of insertTable are built only on the first row of a
            // batch. Later rows reuse them until VJ clears both, so every row in one batch must
            // have the same sentence and parameter layout.
            if (command.Parameters.Count == 0)
            {
                command.CommandText = this.adjustNamedParameter(getNewLine().RK(aSentence.d()));
                mrI<mrr> columns = aSentence.d().EX();
                for (int i = 0; i < columns.Count; i++)
                {
                    moH parameter = parameterList.d(i);
                    DbParameter para = command.CreateParameter();
                    para.ParameterName = parameter.G();
                    para.SourceColumn = columns.d(i).m();
                    command.Parameters.Add(para);
                    this.insertTable.Columns.Add(columns.d(i).m());
                }
                if (aSentence.d().Eg() != null)
                {
                    setupParameter(command, this.insertTable.Columns, aSentence.d().Eg());
                }
            }

            // Values are matched to command parameters by position, so parameterList must list its
            // values in the same order as the columns the first row set up. Parameters appended
            // from Eg() also take positions here.
            DataRow row = this.insertTable.NewRow();
            for (int i = 0; i < command.Parameters.Count; i++)
            {
                DbParameter para = command.Parameters[i];
                object value = parameterList.d(i).P();
                // A Date parameter that holds a Be is stored as a TimeSpan built from the Be's
                // tick value. Date values of any other type fall through to the plain assignment.
                if (DbType.Date == para.DbType && value is Be)
                {
                    row[para.SourceColumn] = new TimeSpan(((Be)value).G());
                }
                else if (DbType.DateTime == para.DbType && value is Be)
                {
                    row[para.SourceColumn] = ((Be)value).DG();
                }
                else
                {
                    row[para.SourceColumn] = value;
                }
            }
            this.insertTable.Rows.Add(row);
            // This counts rows queued in insertTable, not rows the database reports as written. VX
            // returns this count.
            sumOfAffectedRows++;
        }

        public void VJ()
        {
            // Clear removes rows; the columns are removed below, so the next Vo adds them anew.
            insertTable.Clear();
            // Clearing the command text and parameters makes the next Vo rebuild both, along with
            // the columns, from its sentence.
            adapter.InsertCommand.CommandText = null;
            adapter.InsertCommand.Parameters.Clear();
            insertTable.Columns.Clear();
            sumOfAffectedRows = 0;
        }

        public int[] Vh()
        {
            // Update sends every row still in the Added state through InsertCommand, using each
            // parameter's SourceColumn to pick the row value.
            adapter.Update(insertTable);
            //Returns an array of zeros, one per row
            int[] result = new int[insertTable.Rows.Count];
            return result;
        }

        public int VZ(int arrayId)
        {
            int retVal = 0;
            return retVal;
        }

        public Exception Yf(int arrayId)
        {
            Exception retVal = null;
            return retVal;
        }

        public int VX()
        {
            return sumOfAffectedRows;
        }

        #endregion

        #region util methods

        private void setupParameter(DbCommand command, moH aParameter)
        {
            ParameterDirection direction = ParameterDirection.Input;

            // Codes other than 0, 1 and 2 keep the Input direction.
            switch (aParameter.K())
            {
                case 0:
                    direction = ParameterDirection.Input;
                    break;
                case 1:
                    direction = ParameterDirection.Output;
                    break;
                case 2:
                    direction = ParameterDirection.InputOutput;
                    break;
            }

            DbParameter para = command.CreateParameter();
            // The value from t() is cast directly to DbType, so it must use DbType's numbering.
            para.DbType = (DbType)aParameter.t();
            para.Direction = direction;
            para.Value = aParameter.P();
            command.Parameters.Add(para);
        }

        /// <summary>
        /// Walks the expression tree depth first, left before right. Each leaf adds one parameter
        /// and a matching insertTable column, so the order of the walk sets the positions that row
        /// values must follow.
        /// </summary>
        private static void setupParameter(DbCommand command, DataColumnCollection columns, mre aParameter)
        {
            if (aParameter is mro)
            {
                mro leafParameter = (mro)aParameter;
                mPA value = (mPA)leafParameter.C();

                DbParameter para = command.CreateParameter();
                string sourceColumn = leafParameter.l();
                for (int suffix = 1; columns.Contains(sourceColumn); suffix++)
                    sourceColumn = leafParameter.l() + "_" + suffix;
                para.SourceColumn = sourceColumn;
                para.ParameterName = value.W();
                para.Value = value.j();
                command.Parameters.Add(para);

                columns.Add(para.SourceColumn);
            }
            else if (aParameter is mrq)
            {
                mre leftExpr = ((mrq)aParameter).P();
                setupParameter(command, columns, leftExpr);

                mre rightExpr = ((mrq)aParameter).W();
                setupParameter(command, columns, rightExpr);
            }
        }

        private string adjustNamedParameter(string aSql)
        {
            mUC scanner = new mUC(aSql);
            IkC buf = new IkC();

            while (scanner.P())
            {
                try
                {
                    mUs token = scanner.B();
                    if (token.v())
                    {
                        int length = token.f.Length;
                        String nextStr = scanner.d();
                        // A space is added before the marker when the buffer does not already end
                        // in one, so the "?" cannot merge with the text before it.
                        if (buf.e() > 0 && buf.e(buf.e() - 1) != ' ')
                        {
                            buf.bq(" ");
                        }
                        // The scanner's pending text ends with the named-parameter token. Cutting
                        // token.f.Length characters from its end keeps the SQL before the name.
                        // For example, "a = :id" with a 3-character token keeps "a = ", and the
                        // loop then appends "?".
                        buf.bq(Ikt.Q(nextStr, 0, nextStr.Length - length));
                        buf.bq("?");
                        // The pending text is consumed, so it is not appended a second time.
                        scanner.S();
                    }
                }
                catch (Exception e)
                {
                    // Any failure while scanning is rethrown as a "Resolver" error that keeps only
                    // the message.
                    throw new BX("Resolver", e.Message);
                }
            }
            // Any text after the last named parameter is appended here. SQL with no parameters
            // passes through unchanged.
            buf.bq(scanner.d());

            aSql = buf.ToString();

            return aSql;
        }

        private meG getNewLine()
        {
            meG retVal;
            // The converter is built once and then reused for every statement on this connection.
            if (newline == null)
            {
                if (ParameterBuilder != null)
                {
                    newline = meG.y(ParameterBuilder);
                }
                else
                {
                    newline = meG.B();
                }
            }
            retVal = newline;
            return retVal;
        }

        public mol[] u(string aCatalog, string aSchemaPattern, string aTableNamePattern, string[] aTypes)
        {
            mol[] retVal = new mol[0];

            if (conn != null)
            {
                DataTable table;
                if (aTypes == null)
                {
                    // A null type list leaves the table kind unfiltered.
                    string[] filter = { aSchemaPattern, aTableNamePattern, null };
                    table = conn.GetSchema("Tables", filter);
                }
                else
                {
                    // Only a single "VIEW" type, compared without regard to case, asks for views.
                    // Any other non-null type list, including several types, asks for tables only.
                    if (aTypes.Length == 1 && string.Compare("VIEW", aTypes[0], true) == 0)
                    {
                        string[] filter = { aSchemaPattern, aTableNamePattern, "V" };
                        table = conn.GetSchema("Tables", filter);
                    }
                    else
                    {
                        string[] filter = { aSchemaPattern, aTableNamePattern, "T" };
                        table = conn.GetSchema("Tables", filter);
                    }
                }

                retVal = AIs.Q(table, DbCatalog, DbOwner);
            }
            return retVal;
        }
        #endregion

        #region relational catalogs
        public Uk ou(string catalog)
        {
            throw new ZP(el.Yn("The method '{0}' is not supported yet.", "GetRelationalCatalogs"));
        }

        public Uk oA(string catalog)
        {
            throw new ZP(el.Yn("The method '{0}' is not supported yet.", "GetRelationalUsers"));
        }
        #endregion

        #region 2013-10-19 Added

        public mkj[] A(string catalog, string schema, string tableName, int scope)
        {
            throw new ZP(el.Yn("The method '{0}' is not supported yet.", "GetForeignKeys"));
        }


        #endregion

        private static readonly string PROVIDER_INVARIANTNAME = "Teradata.Client.Provider";
    }
}
