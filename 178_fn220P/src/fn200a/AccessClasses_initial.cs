/*
 * Runs statement-based requests against a remote HTTP API and writes table metadata through a
 * shared WhO context. ConcurTableAccessor holds the state that both subclasses use. Initialize
 * copies properties, connection and query out of the context and runs ConnectionProperties on
 * them. Prepare calls Initialize, checks the statement and builds urlBuilder, schema and
 * tableInfo. ConcurInsertAccessor must call Prepare before it touches urlBuilder, tableInfo or
 * query. It then sends a POST whose body comes from BuildPostData, and WriteResults reads the rows
 * that Hz has appended to results. ConcurTablesAccessor calls only Initialize and writes one
 * output row for each hard-coded table definition.
 */
namespace fn200a
{
    internal class ConcurTableAccessor
    {
        /// <summary>
        /// Stores context and reads properties, connection and query out of it. The casts to Lj and
        /// jhv throw InvalidCastException if the context holds another type under those keys.
        /// tableName is first taken from the 'tablename' property, and Prepare replaces it later.
        /// </summary>
        protected internal void Initialize(WhO context)
        {
            this.context = context;
            properties = context.rn();
            connection = (Lj)context.sq("connection");
            this.query = (jhv)context.sq("query");
            FO.jR(context.rm(), properties, false);
            tableName = properties.Pm("tablename");
            FO.jd(properties, ErrorMessageXPaths);
            // ConnectionProperties.Initialize is given the same properties object, and its Region,
            // OAuth and BaseUrl entries are set before baseUrl is read on the next line.
            new ConnectionProperties().Initialize(properties, connection);
            baseUrl = properties.Pm("baseurl");
        }
        /// <summary>
        /// This is the precondition for every statement-based operation. Initialize runs first. A
        /// missing statement, or one that is not Select, Insert, Update or Delete, throws a "500"
        /// error before any URL work starts.
        /// </summary>
        protected internal void Prepare(WhO context)
        {
            this.Initialize(context);
            bool isEmpty = this.query == null;
            if (isEmpty)
            {
                throw ppE.T("500", "Statement is empty");
            }
            jaa statementType = this.query.o();
            switch (statementType)
            {
                case jaa.Select:
                case jaa.Insert:
                case jaa.Update:
                case jaa.Delete:
                    break;
                default:
                    throw ppE.T("500", string.Format("Statement {0} is not supported", dF.UU(statementType)));
            }
            // The statement's table name, lower-cased, replaces the value read in Initialize.
            // schema, urlBuilder and tableInfo below are all derived from this lower-cased name.
            this.tableName = this.query.S().f().ToLower();
            this.schema = dF.w(this.connection, this.tableName);
            // A new urlBuilder is made on each Prepare call and is given schema, table name and
            // login id in that order. Subclasses use it only after Prepare returns.
            this.urlBuilder = new pWy();
            this.urlBuilder.w(this.schema);
            this.urlBuilder.e(this.tableName);
            this.loginId = this.properties.Pm("loginid");
            this.urlBuilder.y(this.loginId);
            this.tableInfo = dF.p(this.context, this.tableName, true);
            this.table = this.query.S();
        }
        /// <summary>
        /// Builds the request body from the statement's columns. Columns for which FO.Se holds on
        /// other:postDataName are skipped. Each remaining column adds entries to postData under a
        /// /JSON/ path, and the string form of postData is returned.
        /// </summary>
        public string BuildPostData(jBS<gk> columns)
        {
            Bn postData = new Bn();
            for (int i = 0; i < columns.ts(); i++)
            {
                gk column = columns.gj(i);
                string postDataName = column.i.tx("other:postDataName");
                bool isArrayOfPrimitives = FO.mA(column.i.tx("other:isArrayOfPrimitives"), false);
                int dataType = dF.Hp(column.ni().e(), pC<pE>.M);
                bool noName = FO.Se(postDataName);
                if (!noName)
                {
                    // Type codes 5 and 6 pass the lower-cased value through ka.R and dE with an
                    // empty string, instead of writing the text as given.
                    if (dataType == 5 || dataType == 6)
                    {
                        postData.U("/JSON/" + postDataName, ka.R(column.nt().ToLower()).dE(""), dataType);
                    }
                    else
                    {
                        // Example: a column named ids marked other:isArrayOfPrimitives, whose
                        // value FO.uF turns into three elements for the ',' separator, adds
                        // /JSON/ids[0], /JSON/ids[1] and /JSON/ids[2], each with the element's
                        // text.
                        if (isArrayOfPrimitives)
                        {
                            string[] values = FO.uF(column.nt(), ",");
                            for (int j = 0; j < values.Length; j++)
                            {
                                postData.U(string.Concat(new object[]
                                {
                                    "/JSON/",
                                    postDataName,
                                    "[",
                                    j,
                                    "]"
                                }), values[j], dataType);
                            }
                        }
                        else
                        {
                            // Type code 3 is lower-cased before it is written. Every other type
                            // keeps the column value unchanged.
                            postData.U("/JSON/" + postDataName, (dataType == 3) ? column.nt().ToLower() : column.nt(), dataType);
                        }
                    }
                }
            }
            string result = postData.ToString();
            return result;
        }
        /// <summary>
        /// The three gc calls on the shared properties object come before context.nz, which
        /// receives that object. Later requests that reuse properties therefore follow these calls.
        /// The FormCode of each returned element is added in order, so an empty array gives an
        /// empty list.
        /// </summary>
        public jBS<string> GetFormCodes()
        {
            jBS<string> formCodes = new jBS<string>();
            this.properties.gc("requestType", "GET");
            this.properties.gc("repeatElementXPath", "/json");
            this.properties.gc("url", this.baseUrl + "expense/expensereport/v1.1/report/Forms");

            WLn[] forms = this.context.nz(new ppO(), this.properties);
            int j = 0;
            while (j < forms.Length)
            {
                formCodes.Add(forms[j].Pm("FormCode"));
                j++;
            }
            return formCodes;
        }
        /// <summary>
        /// Adds the derived name of each entry to tableNames unless it is already there. Repeats in
        /// the input, or names already listed, leave one entry, and the existing order is kept.
        /// </summary>
        protected internal void AddTableNames(jBS<string> tableNames, string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                string item = this.GetTableName(names[i]);
                bool exists = tableNames.Contains(item);
                if (!exists)
                {
                    tableNames.Add(item);
                }
            }
        }
        /// <summary>
        /// Returns the element at index 1 of the array FO.uF gives for name and '_'. An array with
        /// fewer than two elements makes the indexer throw IndexOutOfRangeException.
        /// </summary>
        protected internal string GetTableName(string name)
        {
            string[] parts = FO.uF(name, "_");
            string result = parts[1];
            return result;
        }
        protected internal void WriteResults()
        {
            this.context.rW().Pu(true);
           int affectedRows;
            // For Delete the count is fixed at 1, whatever results holds. Other statement kinds
            // take the value from results.ts(), turned into a decimal string by the concatenation
            // below.
            if (query.o() == jaa.Delete)
            {
                affectedRows = 1;
            }
            else {
                affectedRows = results.ts();
            }
            this.context.nk("@affectedrows", "" + affectedRows);
            this.context.rg();
           
            using (WXL<WLn> rows = results.X())
            {
                while (rows.MoveNext())
                {
                    WLn current = rows.Current;
                    this.context.rW().Pt(current.rP());
                    this.context.rW().PF(current.rr());
                    this.context.rg();
                }
            }
        }
        /// <summary>
        /// Filled by ConcurInsertAccessor.Hz and read by WriteResults.
        /// </summary>
        protected internal jBS<WLn> results = new jBS<WLn>();
        protected internal string tableName = "";
        /// <summary>
        /// Both paths are passed with properties to FO.jd during Initialize.
        /// </summary>
        public static string[] ErrorMessageXPaths = new string[]
        {
            "/json/Message",
            "json/Error/Message"
        };
        protected internal WLn properties = null;
        protected internal WhO context = null;
        protected internal jhv query = null;
        protected internal jQy tableInfo = null;
        protected internal Lj connection = null;
        protected internal Qy schema = null;
        protected internal string baseUrl = "";
        protected internal string loginId = "";
        /// <summary>
        /// Set at the end of Prepare from the same query.S() call that supplies tableName.
        /// </summary>
        protected internal jFI table;
        protected internal pWy urlBuilder;
    }

    /// <summary>
    /// Handles Insert statements. The table must carry other:supportsInsert, the request is a POST
    /// built from the statement's columns, and rows passed to Hz are reported afterwards.
    /// </summary>
    internal class ConcurInsertAccessor : ConcurTableAccessor, QC, EB
    {
        public void HW(WhO context)
        {
            // Prepare must come first because urlBuilder, tableInfo and query are set there. J is
            // called before the support check, so the builder is configured even for a statement
            // that is then rejected.
            this.Prepare(context);
            this.urlBuilder.J(this.query.S(), this.query.o());
            bool unsupported = !FO.mA(this.tableInfo.tx("other:supportsInsert"), false);
            // The error is thrown before postdata, url or requesttype are given to properties, and
            // its message names the statement kind from query.o().
            if (unsupported)
            {
                throw ppE.T("500", string.Format("{0} is not supported for this table.", dF.UU(this.query.o())));
            }
            // The body and the URL both come from urlBuilder after J has seen the statement. url
            // is baseUrl followed by whatever urlBuilder.L returns.
            this.properties.gc("postdata", this.BuildPostData(this.urlBuilder.R(this.query.S().tV())));
            this.properties.gc("url", this.baseUrl + this.urlBuilder.L());
            this.properties.gc("requesttype", "POST");
            this.properties.gc("repeatElementXPath", "/json");
            // this is passed as the third argument, and WriteResults then reads whatever Hz has
            // appended to results by that point.
            context.ms(new ppO(), this.properties, this);
            this.WriteResults();
        }
        
      
        public string Hq()
        {
            return null;
        }
        /// <summary>
        /// Appends each row in the order received and keeps duplicates.
        /// </summary>
        public void Hz(WLn row)
        {
            this.results.Add(row);
        }
    }

    internal class ConcurTablesAccessor : ConcurTableAccessor, QC
    {
        public string Hq()
        {
            return null;
        }
        public void HW(WhO context)
        {
            // Everything below runs only when dF.Ut(context) is true. Otherwise HW writes nothing
            // and Initialize is never called.
            bool flag = dF.Ut(context);
            if (flag)
            {
                this.Initialize(context);
                
               
                
                // Flags are passed in the order insert, update, delete. For example, ListItems
                // allows insert and delete but not update, and ReceiptImages allows only delete.
                string name = "Entries";
                string description = "Lists all expense entries owned by the user";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, true, true, ConcurTablesAccessor.ItemsXPath, description));
               
                
                
                
                name = "ListItems";
                 description = "Lists all list items based on the search criteria";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, false, true, ConcurTablesAccessor.ItemsXPath, description));
				
				
				name = "Lists";
                 description = "Lists all lists based on the search criteria";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, false, false, ConcurTablesAccessor.ItemsXPath, description));
                
                
                name = "AttendeeTypes";
                description = "Lists all active attendee types for the company";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, false, false, ConcurTablesAccessor.ItemsXPath, description));
                
                
                name = "Attendees";
                description = "Lists all attendees owned by the specified user";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, true, false, ConcurTablesAccessor.ItemsXPath, description));
               
                
                
                name = "EntryAttendeeAssociations";
                description = "Lists all entry-attendee associations owned by the user. These are the associations between an expense entry and an attendee";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, true, true, ConcurTablesAccessor.ItemsXPath, description));
               
                
                
                name = "Itemizations";
                description = "Lists all expense itemizations owned by the user";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, true, true, ConcurTablesAccessor.ItemsXPath, description));
               
                
                
                name = "ReceiptImages";
                description = "Lists of all receipt IDs owned by the user";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, false, false, true, ConcurTablesAccessor.ItemsXPath, description));
                
                
                name = "Reports";
                description = "Lists all reports owned by the user based on the search criteria";
                this.tables.Add(new ConcurTablesAccessor.TableDefinition(name, true, true, false, ConcurTablesAccessor.ItemsXPath, description));
                
                
                
                // Tables are written in the order they were added above.
                this.WriteTables();
            }
        }
        /// <summary>
        /// Writes nine values per table, followed by context.rg. Catalog and schema are read once
        /// and repeated for every table. The flags are concatenated from bool, so they appear as
        /// "True" or "False".
        /// </summary>
        private void WriteTables()
        {
            string catalogName = connection.mg();
            string schemaName = connection.mu();
            using (WXL<ConcurTablesAccessor.TableDefinition> entries = this.tables.X())
            {
                while (entries.MoveNext())
                {
                    ConcurTablesAccessor.TableDefinition current = entries.Current;
                    this.context.nk("TableName", current.Name);
                    this.context.nk("Description", current.Description);
                    this.context.nk("BaseCatalogName", catalogName);
                    this.context.nk("BaseSchemaName", schemaName);
                    this.context.nk("other:supportsInsert", "" + current.SupportsInsert);
                    this.context.nk("other:supportsUpdate", "" + current.SupportsUpdate);
                    this.context.nk("other:supportsDelete", "" + current.SupportsDelete);
                    this.context.nk("other:repeatElementXPath", current.RepeatElementXPath);
                    this.context.nk("TableType", "TABLE");
                    this.context.rg();
                }
            }
        }
        /// <summary>
        /// Every definition uses this path. It ends in a slash, unlike the "/json" used for form
        /// and insert requests.
        /// </summary>
        private static string ItemsXPath = "/json/Items/";
        /// <summary>
        /// Holds one table's metadata in public mutable fields. The constructor takes description
        /// last, after the XPath.
        /// </summary>
        public sealed class TableDefinition
        {
            public TableDefinition(string name, bool supportsInsert, bool supportsUpdate, bool supportsDelete, string repeatElementXPath, string description)
            {
                this.Name = name;
                this.Description = description;
                this.SupportsInsert = supportsInsert;
                this.SupportsUpdate = supportsUpdate;
                this.SupportsDelete = supportsDelete;
                this.RepeatElementXPath = repeatElementXPath;
            }
            public string Name;
            public string Description;
            public bool SupportsInsert;
            public bool SupportsUpdate;
            public bool SupportsDelete;
            public string RepeatElementXPath;
        }
        /// <summary>
        /// Filled by HW with nine definitions and read by WriteTables.
        /// </summary>
        internal jBS<ConcurTablesAccessor.TableDefinition> tables = new jBS<ConcurTablesAccessor.TableDefinition>();
    }
}
