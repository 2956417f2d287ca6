/*
 * Answers schema-metadata requests for an abstract DbConnection and switches the connection
 * between a per-instance default protocol object and a pooled one in Open and Close.
 * GetSchemaCollection checks that the connection is open when the collection needs it, validates
 * the name and restriction count against a lazily built static definition list, pads empty
 * restrictions, and dispatches to one builder per collection. Builders either turn restrictions
 * into a parameterized LIKE query against a system view through QueryCollection, or wrap in-memory
 * rows through CreateStaticTable. The definition list and the data-source and data-type rows are
 * static and are shared by every instance. The interface callbacks forward info, error and message
 * events to whatever delegates are attached.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;

#pragma warning disable 1591

namespace mivavik170g
{
    /// <summary>
    /// Subclasses supply the driver name and version that appear in the data-source information
    /// row; everything else about metadata and protocol switching lives here.
    /// </summary>
    public abstract class SchemaConnectionBase : DbConnection, Hk, fa
    {
        public const int LogLevel = 5;
        /// <summary>
        /// Filled on the first GetDataSourceInformation call and reused by every instance of every
        /// subclass, so the server-derived values in it come from whichever connection asked first.
        /// </summary>
        private static CSG dataSourceInformationRows; // To save requerying for the datasource information collection.
        /// <summary>
        /// Built once from fN.e() by GetDataTypes and then shared. The rows depend only on .NET
        /// types, so sharing them across connections gives the same answer everywhere.
        /// </summary>
        private static CSG dataTypeRows; // To save requerying for the data type information collection.
        /// <summary>
        /// Definition list read by validation, the meta-collection rows and the restriction rows.
        /// Built lazily by GetMetaCollections, which every reader calls before it enumerates the
        /// list.
        /// </summary>
        private static CSG metaCollections; // Meta collections

        public delegate void InfoMessageHandler(object sender, fX e);
        internal InfoMessageHandler infoMessage;
        /// <summary>
        /// Stored as a plain Delegate and called late-bound, so any signature that accepts (this,
        /// Pu) works. A mismatch only shows up at runtime, when DynamicInvoke throws.
        /// </summary>
        internal Delegate errorHandler;
        internal Delegate messageHandler;

        internal abstract string GetDriverName();
        internal abstract string GetDriverVersion();
        private Tq commandFactory = null;
        internal YT protocol;
        /// <summary>
        /// Each instance owns its own default protocol. It is the one in use before Open, in
        /// non-pooled mode, and again after a pooled Close.
        /// </summary>
        private YT defaultProtocol = new Yb(HGG.v);
        private Hashtable tableCache = new Hashtable();

        /// <summary>
        /// With no subscribers the info message is dropped; otherwise severity and text are wrapped
        /// in an fX with this connection as sender.
        /// </summary>
        void Hk.o(string message, int severity)
        {
            if (infoMessage != null)
            {
                infoMessage(this, new fX(severity, message));
            }
        }

        /// <summary>
        /// DynamicInvoke wraps any exception the handler throws in a TargetInvocationException, so
        /// callers see that wrapper rather than the handler's own exception.
        /// </summary>
        void fa.DM(Pu error)
        {
            if (errorHandler != null)
            {
                errorHandler.DynamicInvoke(this, error);
            }
        }

        void fa.Df(Pu message)
        {
            if (messageHandler != null)
            {
                messageHandler.DynamicInvoke(this, message);
            }
        }

        /// <summary>
        /// The protocol starts as the default one so Open can read the pooling setting through it
        /// before any pooled protocol exists.
        /// </summary>
        public SchemaConnectionBase()
            : base()
        {
            this.protocol = defaultProtocol;
        }

        /// <summary>
        /// Order matters: the open-state check and validation run outside the try, so their errors
        /// reach the caller unwrapped. Only builder and conversion failures pass through HGf.L.
        /// </summary>
        internal DataTable GetSchemaCollection(string collectionName, string[] restrictions)
        {
            GY collection;
            // The four offline collections skip this check; any other name throws error 201 when
            // protocol.r() reports false.
            if (RequiresOpenConnection(collectionName) && !this.protocol.r())
            {
                throw HGf.W(201, null, new object[] { });
            }

            // Validation sees the caller's original array, so a null array passes the count check
            // and is padded below.
            ValidateCollection(collectionName, restrictions);
            collection = null;

            // Padding to a single null lets every builder read restrictions[0] without a length
            // check; for example GetTables with no restrictions gets {null}, leaves TableName
            // null, and QueryCollection adds no WHERE clause.
            if (restrictions == null || restrictions.Length == 0)
            {
                String[] newArr = { null };
                restrictions = newArr;
            }

            try
            {
                // The dispatch names the same fifteen fD constants that GetMetaCollections
                // registers, so a name that passed validation always reaches one builder.
                if (XE.ca(collectionName, fD.L))
                {
                    collection = GetColumns(restrictions);
                }
                else if (XE.ca(collectionName, fD.S))
                {
                    collection = GetConnectionProperties();
                }
                else if (XE.ca(collectionName, fD.a))
                {
                    collection = GetDataSourceInformation();
                }
                else if (XE.ca(collectionName, fD.p))
                {
                    collection = GetDataTypes();
                }
                else if (XE.ca(collectionName, fD.d))
                {
                    collection = GetForeignKeys(restrictions);
                }
                else if (XE.ca(collectionName, fD.N))
                {
                    collection = GetIndexColumns(restrictions);
                }
                else if (XE.ca(collectionName, fD.y))
                {
                    collection = GetIndexes(restrictions);
                }
                else if (XE.ca(collectionName, fD.Q))
                {
                    collection = GetMetaDataCollections(); 
                }
                else if (XE.ca(collectionName, fD.u))
                {
                    collection = GetProcedureParameters(restrictions);
                }
                else if (XE.ca(collectionName, fD.o))
                {
                    collection = GetProcedures(restrictions);
                }
                else if (XE.ca(collectionName, fD.H))
                {
                    collection = GetReservedWords();
                }
                else if (XE.ca(collectionName, fD.e))
                {
                    collection = GetTables(restrictions);
                }
                else if (XE.ca(collectionName, fD.G))
                {
                    collection = GetViewColumns(restrictions);
                }
                else if (XE.ca(collectionName, fD.I))
                {
                    collection = GetViews(restrictions);
                }
                else if (XE.ca(collectionName, fD.m))
                {
                    collection = GetRestrictions();
                }
                
                // A builder that returns null yields an empty DataTable instead of an error;
                // otherwise fN.Of turns the row set into a DataTable labelled with the requested
                // name.
                if (collection == null)
                {
                    return new System.Data.DataTable();
                }
                else
                {
                    return fN.Of(collection, collectionName);
                }
            }
            catch (Exception e)
            {
                throw HGf.L(e);
            }
        }

        /// <summary>
        /// Collections answered from static definitions or cached rows, so they may be requested
        /// before Open.
        /// </summary>
        private static String[] OfflineCollections = { fD.a, fD.S, fD.m, fD.Q };

        /// <summary>
        /// Comparison is culture-invariant and case-insensitive, so any casing of an offline name
        /// counts as offline.
        /// </summary>
        private static bool RequiresOpenConnection(string collectionName)
        {
            foreach (String falseName in OfflineCollections)
                if (falseName.Equals(collectionName, StringComparison.InvariantCultureIgnoreCase))
                    return false;

            return true;
        }

        /// <summary>
        /// Close runs only on explicit disposal, not on the finalizer path, where the protocol
        /// objects may already be gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The pooling setting is read through the current protocol, which before Open is the
        /// default one. In pooled mode YO.L runs before YO.h is used, the pooled object returned by
        /// YO.h.DP replaces protocol, and defaultProtocol.u(null) is called; otherwise the default
        /// protocol's own W() does the work.
        /// </summary>
        public override void Open()
        {
            bool pooled = XE.cm(this.protocol.Dl(YO.T), false);
            if (pooled)
            {
                YO.L(HGG.v);
                protocol = (YT)YO.h.DP(this.protocol.W(false, false));
                defaultProtocol.u(null);
            }
            else
            {
                this.protocol.W();
            }
        }

        public override void Close()
        {
            // The pooling setting is read through the protocol held now, which in pooled mode is
            // the pooled object obtained in Open.
            bool pooled = XE.cm(this.protocol.Dl(YO.T), false);
            if (pooled)
            {
                // If the pool was never set up, or this instance holds no pooled protocol (never
                // opened, or already closed), a pooled Close does nothing.
                if (YO.h != null && this.protocol != defaultProtocol)
                {
                    // The pooled object goes back through YO.h.Dz and the default one is restored,
                    // so a later Open reads its settings from the default protocol again.
                    YO.h.Dz(this.protocol);
                    this.protocol = defaultProtocol;
                }
            }
            else 
            {
                // In non-pooled mode the default protocol itself is shut down and stays assigned,
                // ready for the next Open.
                this.protocol.Ql();
            }
        }

        /// <summary>
        /// Throws error 200 while protocol.r() is true. The message shows that callers use it to
        /// guard connection-string changes.
        /// </summary>
        internal void CheckNotOpen()
        {
            if (this.protocol.r())
            {
                throw HGf.W(200, kS.L("The connection string cannot be modified after the connection has been opened.", new object[] { }), null);
            }
        }

        internal TJ CreateCommandWrapper(int commandType, string commandText)
        {
            // The command gets the protocol current at this call, while the factory may have come
            // from an earlier protocol; see GetCommandFactory.
            TJ command = GetCommandFactory().OQ(protocol, commandType, commandText);
            return command;
        }
        
        internal Tq GetCommandFactory()
        {
            // The factory comes from whichever protocol is current at the first call and is kept
            // across later protocol swaps in Open and Close.
            if (this.commandFactory == null)
            {
                this.commandFactory = protocol.Qj();
            }
            return commandFactory;
        }

        internal YT GetProtocol()
        {
            return protocol;
        }

        private GY GetColumns(string[] restrictions)
        {
            // The log text is built before any query, with ToRestrictionString writing null
            // entries as the word null.
            this.protocol.Of("ADOConnectionImpl.GetColumns(" + ToRestrictionString(restrictions) + ")", 5); 

            string CatalogName = null, SchemaName = null, TableName = null, ColumnName = null;
            // One or two restrictions set only the table name (a second one is ignored). Three or
            // four set catalog, schema and table, and a fourth adds the column. Validation caps
            // the count at four.
            if (restrictions.Length < 3)
            {
                TableName = restrictions[0];
            }
            else if (restrictions.Length == 3 || restrictions.Length == 4)
            {
                CatalogName = restrictions[0];
                SchemaName = restrictions[1];
                TableName = restrictions[2];
            }
            if (restrictions.Length == 4)
            {
                ColumnName = restrictions[3];
            }

            // These labels are matched against fN.aof's column labels in QueryCollection; a label
            // with no match is used as written in the SQL.
            String[] names1 = { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
            string[] values1 = { CatalogName, SchemaName, TableName, ColumnName };
            GY z = QueryCollection("sys_tablecolumns", names1, values1, fN.aof);
            return z;
        }

        private GY GetTables(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetTables(" + ToRestrictionString(restrictions) + ")", 5);
            // Table-type handling lives in GetTablesOfType, which also serves other column sets
            // through its collection argument.
            GY z = GetTablesOfType(restrictions, fN.j);
            return z;
        }

        private GY GetViews(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetViews(" + ToRestrictionString(restrictions) + ")", 5);
            string CATALOG = null;
            string SCHEMA = null;
            string NAME = null;
            // Three or more restrictions set catalog, schema and name. Validation allows a fourth
            // (table type), but this builder does not read it.
            if (restrictions.Length < 3)
            {
                NAME = restrictions[0];
            }
            else if (restrictions.Length >= 3)
            {
                CATALOG = restrictions[0];
                SCHEMA = restrictions[1];
                NAME = restrictions[2];
            }
            String[] names = { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" };
            string[] values = { CATALOG, SCHEMA, NAME };
            GY z = QueryCollection("sys_views", names, values, fN.aoe);
            return z;
        }

        private GY GetProcedures(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetProcedures(" + ToRestrictionString(restrictions) + ")", 5);
            string CATALOG = null;
            string SCHEMA = null;
            string NAME = null;
            // Only exactly three restrictions fill catalog and schema; one or two use just the
            // first as the name.
            if (restrictions.Length < 3)
            {
                NAME = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                CATALOG = restrictions[0];
                SCHEMA = restrictions[1];
                NAME = restrictions[2];
            }
            String[] names = { "CatalogName", "SchemaName", "ProcedureName" };
            string[] values = { CATALOG, SCHEMA, NAME };
            GY z = QueryCollection("sys_procedures", names, values, fN.aog);
            return z;
        }

        private GY GetProcedureParameters(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetProcedureParameters(" + ToRestrictionString(restrictions) + ")", 5);
            string CATALOG = null;
            string SCHEMA = null;
            string NAME = null;
            // Exactly one restriction sets only the name and exactly three set all three. A
            // two-element array leaves all three null, so no filter is applied.
            if (restrictions.Length == 1)
            {
                NAME = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                CATALOG = restrictions[0];
                SCHEMA = restrictions[1];
                NAME = restrictions[2];
            }
            String[] names = { "CatalogName", "SchemaName", "ProcedureName" };
            string[] values = { CATALOG, SCHEMA, NAME };
            GY z = QueryCollection("sys_procedureparameters", names, values, fN.aoh);

            // A null result, or one without column metadata, is returned as is without merging
            // directions.
            if (z == null) return z;
            Pm[] columns = z.Dz();
            if (columns == null)
                return z;
            // The merged table reuses the source's column descriptors, so it reports the same
            // shape as the raw result.
            Sr newTable = new Sr(z.Dz());

            // Fix up the directions
            kY dbProcedureParams = new kY(z.Dz());
            // Column positions come from kY.C by label, so the merge below does not depend on
            // where these columns sit in the view.
            int paramNameCol = dbProcedureParams.C("PARAMETER_NAME");
            int procNameCol  = dbProcedureParams.C("SPECIFIC_NAME");
            int directionCol = dbProcedureParams.C("PARAMETER_MODE");

            Hashtable paramDirectionHash = new Hashtable();
            while (z.Dy())
            {
                string paramNameUC = ((String)z.OI(paramNameCol, 16)).ToUpperInvariant();
                string procNameUC = ((String)z.OI(procNameCol, 16)).ToUpperInvariant();

                // Parameters are keyed case-insensitively by procedure and parameter name; for
                // example procedure GetOrder with parameter id gives the key "GETORDER,ID".
                string key = procNameUC + "," + paramNameUC;
                //if we already have an entry in the hash table, then merge the two entries
                //to make it all one entry.
                if (paramDirectionHash.ContainsKey(key))
                {
                    string rhsParamDirection = (string)z.OI(directionCol, 16);
                    CSG existingCol = (CSG)paramDirectionHash[key];
                    string existingParamDirection = (string)existingCol.d(directionCol);

                    // Only an IN row meeting an OUT row, in either order, becomes INOUT. Any other
                    // repeat (IN after IN, or anything with INOUT) leaves the first row as it is
                    // and drops the duplicate.
                    if ((XE.ca(rhsParamDirection, "IN") && XE.ca(existingParamDirection, "OUT")) ||
                       (XE.ca(rhsParamDirection, "OUT") && XE.ca(existingParamDirection, "IN")))
                    {
                        // existingCol is the same object already added to newTable, so changing it
                        // here changes the row that is returned.
                        existingCol.q(directionCol, "INOUT");
                    }
                }
                else
                {
                    //otherwise create the row.
                    CSG copyCol = new CSG();
                    // Copies every column value of the current row, so later changes touch only
                    // the copy, not the source row set.
                    for (int i = 0; i < columns.Length; i++)
                    {
                        copyCol.Add(z.DB(i));
                    }
                    paramDirectionHash.Add(key, copyCol);
                    newTable.o(copyCol);
                }
            }

            return newTable;
        }

        /// <summary>
        /// Builds two statements: xSQL reads all columns with the restriction filter and supplies
        /// the rows, while xSQLExtended selects the aliased field list and is used only to describe
        /// the result's columns.
        /// </summary>
        private GY QueryCollection(String collectionName, String[] names, String[] restrictionValues, YG[] collection)
        {
            PD parameters = new PD();
            string xSQL = "SELECT * FROM " + collectionName + " ";
            string xSQLExtended = "SELECT " + CreateFieldList(collection) + " FROM " + collectionName + " ";
                
            if (names != null && restrictionValues != null)
            {
                // Restriction names and values pair up by index, so arrays of different lengths
                // raise error 500. Passing null for either skips filtering entirely.
                if (restrictionValues.Length != names.Length)
                {
                    throw HGf.W(500, HGf.g("Invalid parameters.", new object[]{}), new object[]{});
                }
                bool firstCondition = true;

                // reverseMap[i] is the index of the collection column whose label equals names[i],
                // or -1. A match swaps in that column's source name, so a label such as TABLE_NAME
                // filters on the view's real column.
                int[] reverseMap = CreateSchemaMapping(collection, names);
                for (int i = 0; i < names.Length; i++)
                {
                    // A null or empty value means no filter rather than "match empty". Parameters
                    // keep the restriction's index, so {null, null, "T%"} gives "WHERE TABLE_NAME
                    // LIKE @p2" with the single parameter p2.
                    if (String.IsNullOrEmpty(restrictionValues[i]))
                    {
                        continue;
                    }
                    string name = names[i];
                    if (reverseMap[i] != -1)
                    {
                        name = collection[reverseMap[i]].a;
                    }

                    if (firstCondition)
                    {
                        // LIKE makes % and _ in the values act as wildcards. The values are bound
                        // as parameters, while the column names come from these constants or the
                        // collection's definitions.
                        xSQL += " WHERE " + name + " LIKE @p" + i;
                        firstCondition = false;
                    }
                    else
                    {
                        xSQL += " AND " + name + " LIKE @p" + i;
                    }

                    parameters.Add(new Pr("p" + i, restrictionValues[i]));
                }
            }
            
            // Runs the filtering statement on the current protocol with the gathered parameters;
            // the resulting row set feeds the wrapper below.
            TJ cmd = new bO(false);
            cmd.OS(protocol, IL.b(xSQL), 1);
            cmd.A(parameters);
            GY rows = cmd.QD(cmd.Qz());
            IL schemaCommand = IL.b(xSQLExtended);
            // The description statement gets an fY built from the protocol and the collection's
            // column definitions, so the wrapper can report those columns with their declared
            // labels.
            schemaCommand.o().Sj(new fY(protocol, collection));
            // Return a table containing only the columns we're returning.
            return new qr(rows, schemaCommand.o(), protocol);
        }

        /// <summary>
        /// Returns the first column of the first row as text. No row or a null value gives ""
        /// instead of null, so the Contains checks in the capability readers simply find nothing.
        /// </summary>
        private string QueryFirstValue(string sql)
        {
            TJ command = this.CreateCommandWrapper(1, sql);
            GY result = command.QD(command.Qz());
            if (result.Dy())
            {
                object value = result.DB(0);
                if (value == null)
                    return "";
                else
                    return value.ToString();
            }
            return "";
        }

        /// <summary>
        /// Scans every definition without stopping early, so if a name appeared twice the last
        /// entry's restriction count would apply.
        /// </summary>
        private void ValidateCollection(string collectionName, string[] restrictions)
        {
            GetMetaCollections();
            bool found = false;
            int restrictionCount = -1;
            YX entry;
            System.Collections.IEnumerator iter = metaCollections.GetEnumerator();
            while (iter.MoveNext())
            {
                entry = (YX)iter.Current;
                if (XE.ca(entry.Q, collectionName))
                {
                    found = true;
                    // The allowed count is the number of restrictions the definition lists; for
                    // example the entry dispatched to GetTables lists four, so five restrictions
                    // raise error 500.
                    restrictionCount = entry.P.Length;
                }
            }

            if (!found)
            {
                throw HGf.W(500, String.Format("The requested collection ({0}) is not defined.", collectionName), new object[] { });
            }
            else if ((restrictions != null) && (restrictions.Length > restrictionCount))
            {
                throw HGf.W(500, String.Format("More restrictions were provided than the requested schema ('{0}') supports.", collectionName), new object[] { });
            }
        }

        private GY GetTablesOfType(String[] restrictions, YG[] collection)
        {
            string CatalogName = null, SchemaName = null, TableName = null;
            if (restrictions != null && restrictions.Length > 0)
            {
                // The copy has four slots, which matches validation's cap of four restrictions for
                // tables; fewer than three means only the first is read, as the table name.
                string[] newArr = new string[4];
                restrictions.CopyTo(newArr, 0);

                if (restrictions.Length < 3)
                {
                    TableName = newArr[0];
                }
                else
                {
                    CatalogName = restrictions[0];
                    SchemaName = restrictions[1];
                    TableName = restrictions[2];
                }
            }


            int tableTypeValue = 0;
            // Deal with tableTypes :
            if (restrictions.Length > 3)
            {
                if (restrictions[3] == null)
                {
                    tableTypeValue = 0;
                }
                else if (String.Compare("TABLE", restrictions[3], true) == 0 || String.Compare("BASE TABLE", restrictions[3], true) == 0)
                { // Tables
                    tableTypeValue = 1;
                }
                else if (String.Compare("VIEW", restrictions[3], true) == 0)
                {
                    tableTypeValue = 2;
                }
                else
                {
                   return QueryCollection("sys_tables", null, null, collection);
                }
            }

            // The three filters apply the same way to whichever view the type selects.
            String[] names ={ "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" };
            String[] values = { CatalogName, SchemaName, TableName };

            switch (tableTypeValue)
            {
                case 1:
                    return QueryCollection("sys_tables", names, values, collection);
                case 2:
                    return QueryCollection("sys_views", names, values, collection);
                default:
                    // We know both.
                    ST combined = new ST();
                    combined.W(QueryCollection("sys_tablesviews", names, values, collection));
                    return combined;
            }
        }

        private GY GetViewColumns(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetViewColumns(" + ToRestrictionString(restrictions) + ")", 5);
            string CatalogName = null, SchemaName = null, TableName = null, ColumnName = null;
            // Same restriction mapping as GetColumns, but against sys_viewcolumns and the fN.aol
            // column set.
            if (restrictions.Length < 3)
            {
                TableName = restrictions[0];
            }
            else if (restrictions.Length == 3 || restrictions.Length == 4)
            {
                CatalogName = restrictions[0];
                SchemaName = restrictions[1];
                TableName = restrictions[2];
            }
            if (restrictions.Length == 4)
            {
                ColumnName = restrictions[3];
            }

            String[] names1 = { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
            string[] values1 = { CatalogName, SchemaName, TableName, ColumnName };
            GY z;
            z = QueryCollection("sys_viewcolumns", names1, values1, fN.aol);
            return z;
        }

        private GY GetDataSourceInformation()
        {
            this.protocol.Of("ADOConnectionImpl.GetDataSourceInformation()", 5);

            // The row is positional and must line up with fN.aom's columns. Four entries come from
            // sys_sqlinfo queries, which run only on the first call; later calls reuse the cached
            // row.
            if (dataSourceInformationRows == null)
            {
                CSG row = new CSG();
                row.Add("false");
                row.Add("true");
                row.Add(GetQuotedIdentifierOpen());
                row.Add(GetQuotedIdentifierClose());
                row.Add("@");
                row.Add("true");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add(GetOuterJoinSupport());
                // Identifier pattern: the first character is a letter, underscore, @ or #. Later
                // characters may also be digits, the fullwidth low line or $, and the match must
                // end at whitespace or the end of the text.
                row.Add(@"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)");
                
                string parameterNamePattern = null;
                if (this.protocol != null)
                    parameterNamePattern = this.protocol.Dl("DSIParameterNamePattern");

                // An empty or missing DSIParameterNamePattern property falls back to "{0}".
                row.Add(string.IsNullOrEmpty(parameterNamePattern) ? "{0}" : parameterNamePattern);
                row.Add("180");
                row.Add(GetDriverName());
                row.Add(GetDriverVersion());
                row.Add("1");
                row.Add(GetGroupBySupport());
                row.Add(aGO.X.J((Pk)29, "Sqlite"));
                CSG rows = new CSG();
                rows.Add(row);
                dataSourceInformationRows = rows;
            }
            // The cached rows are wrapped in a fresh table on each call, so callers never share a
            // result object.
            return CreateStaticTable(fN.aom, dataSourceInformationRows);
        }

        private GY GetMetaDataCollections()
        {
            this.protocol.Of("ADOConnectionImpl.GetMetadataCollection()", 5);
            // Rows are rebuilt from the definition list on each call; only the list itself is
            // cached.
            GY z = CreateStaticTable(fN.s, CreateMetaDataCollectionRows());
            return z;
        }

        private GY GetRestrictions()
        {
            this.protocol.Of("ADOConnectionImpl.GetRestrictions()", 5);
            GY z = CreateStaticTable(fN.aoi, CreateRestrictionRows());
            return z;
        }

        private GY GetIndexes(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetIndexes(" + ToRestrictionString(restrictions) + ")", 5);
            // Three or more restrictions set catalog, schema and table; a fourth (index name),
            // allowed by validation, is not used as a filter here.
            string CatalogName = null, SchemaName = null, TableName= null;
            string[] restCopy;
            if (restrictions != null && restrictions.Length > 0)
            {
                restCopy = new string[restrictions.Length];
                restrictions.CopyTo(restCopy, 0);

                if (restrictions.Length < 3)
                {
                    TableName = restCopy[0];
                }
                else
                {
                    CatalogName = restrictions[0];
                    SchemaName = restrictions[1];
                    TableName = restrictions[2];
                }
            }

            string[] names = { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" };
            string[] values = { CatalogName, SchemaName, TableName };
            // The index filters use INDEX_CATALOG and INDEX_SCHEMA labels and are matched against
            // fN.i's column labels.
            GY z = QueryCollection("sys_indexes", names, values, fN.i);
            return z;
        }

        private GY GetIndexColumns(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetIndexColumns(" + ToRestrictionString(restrictions) + ")", 5);
            // Reads the same sys_indexes view as GetIndexes but reports fN.E's column set.
            // Validation allows five restrictions, yet only the first three are read.
            string CatalogName = null, SchemaName = null, TableName = null;
            string[] restCopy;
            if (restrictions != null && restrictions.Length > 0)
            {
                restCopy = new string[restrictions.Length];
                restrictions.CopyTo(restCopy, 0);

                if (restrictions.Length < 3)
                {
                    TableName = restCopy[0];
                }
                else
                {
                    CatalogName = restrictions[0];
                    SchemaName = restrictions[1];
                    TableName = restrictions[2];
                }
            }

            string[] names = { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" };
            string[] values = { CatalogName, SchemaName, TableName };

            GY z = QueryCollection("sys_indexes", names, values, fN.E);
            return z;
        }

        private GY GetForeignKeys(string[] restrictions)
        {
            this.protocol.Of("ADOConnectionImpl.GetForeignKeys(" + ToRestrictionString(restrictions) + ")", 5);

            string CatalogName = null, SchemaName = null, TableName = null;
            if (restrictions.Length < 3)
            {
                TableName = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                CatalogName = restrictions[0];
                SchemaName = restrictions[1];
                TableName = restrictions[2];
            }

            // The first pair is fixed, so every query requires IsForeignKey LIKE 'TRUE' and
            // returns only key columns marked as foreign keys; caller restrictions narrow it
            // further.
            string[] names = { "IsForeignKey", "TABLE_CAT", "TABLE_SCHEM", "TABLE_NAME" };
            string[] values = { "TRUE", CatalogName, SchemaName, TableName };
            GY z = QueryCollection("sys_keycolumns", names, values, fN.H);
            return z;
        }

        private GY GetDataTypes()
        {
            this.protocol.Of("ADOConnectionImpl.GetDataTypes()", 5);

            // One row per .NET type from fN.e(), built on first use and then shared by every
            // connection.
            if (dataTypeRows == null)
            {
                CSG ops = new CSG();
                Type[] dbDataTypes = fN.e();
                foreach (Type dbDataType in dbDataTypes)
                {
                    ops.Add(CreateDataTypeRow(dbDataType));
                }
                dataTypeRows = ops;
            }
            return CreateStaticTable(fN.aok, dataTypeRows);
        }

        private GY GetReservedWords()
        {
            this.protocol.Of("ADOConnectionImpl.GetReservedWords()", 5);
            // Always returns zero rows but keeps fN.aoj's column layout, so callers still get the
            // expected schema.
            return CreateStaticTable(fN.aoj, new CSG());
        }

        private GY GetConnectionProperties()
        {
            this.protocol.Of("ADOConnectionImpl.GetConnectionProperties()", 5);
            // Connection properties take no restrictions, so the whole view is returned
            // unfiltered.
            return QueryCollection("sys_connection_props", null, null, fN.q);
        }

        private int GetGroupBySupport()
        {
            // The base flag is always set and the other flags are ORed on by substring. For
            // example "NO_RELATION,EQUALS_SELECT" sets all three, while an empty answer leaves
            // only the base flag.
            fb supportFlags = fb.Flags_SupportsGroupBy;
            string groupBy = QueryFirstValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'GROUP_BY'");
            if (groupBy.Contains("NO_RELATION"))
            {
                supportFlags |= fb.Flags_SupportsNoRelationshipInGroupBy;
            }
            if (groupBy.Contains("EQUALS_SELECT"))
            {
                supportFlags |= fb.Flags_SupportsEqualsSelect;
            }
            return (int)supportFlags;
        }

        private int GetOuterJoinSupport()
        {
            // Flags are ORed onto the starting value, never replacing it. For example "LEFT,RIGHT"
            // yields the starting flag plus the left and right flags, as an int. Contains is
            // case-sensitive.
            fr supportFlags = fr.Flags_NoOuterJoinSupport;
            string OJCap = QueryFirstValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'OJ_CAPABILITIES'");
            if (OJCap.Contains("LEFT"))
            {
                supportFlags |= fr.Flags_SupportsLeftOuterJoin;
            }
            if (OJCap.Contains("RIGHT"))
            {
                supportFlags |= fr.Flags_SupportsRightOuterJoin;
            }
            if (OJCap.Contains("FULL"))
            {
                supportFlags |= fr.Flags_SupportsFullOuterJoin;
            }
            if (OJCap.Contains("INNER"))
            {
                supportFlags |= fr.Flags_SupportsInnerJoin;
            }
            return (int)supportFlags;
        }

        private string GetQuotedIdentifierOpen()
        {
            // An unreported value comes back as "", which goes into the data-source row as is.
            string open = QueryFirstValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
            return open;
        }

        private string GetQuotedIdentifierClose()
        {
            string close = QueryFirstValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
            return close;
        }

        /// <summary>
        /// Gives in-memory rows a result wrapper with a proper column description. Each YG yields a
        /// Pm descriptor named by its label i and typed from m, and the SELECT over TABLE_EMPTY
        /// serves only as the description source for the fY.
        /// </summary>
        private qr CreateStaticTable(YG[] columnsInfo, CSG rows)
        { // For meta collections
            // Need to create a SchemaTable that reports the types correctly.
            try {
            Pm[] columns = new Pm[columnsInfo.Length];
            StringBuilder statement = new StringBuilder();

            statement.Append("SELECT ");
            for (int index = 0; index < columnsInfo.Length; index++)
            {
                if (index > 0)
                    statement.Append(", ");
                statement.Append(columnsInfo[index].i);
                columns[index] = new Pm(-1, "", "", "", "", "", columnsInfo[index].i, columnsInfo[index].i, columnsInfo[index].m,
                                          2000, 0, 0, fN.OP(columnsInfo[index].m,""), false, false, false,
                                          true, true, false, false, null, null, null);
            }
            statement.Append(" FROM TABLE_EMPTY");

            IL command = IL.b(statement.ToString());
            command.t().Sj(new fY(protocol, columnsInfo));

            Sr table = new Sr(columns);

            // Rows are added in enumeration order, and each must have as many values as
            // columnsInfo has entries.
            System.Collections.IEnumerator iter = rows.GetEnumerator();
            while (iter.MoveNext())
            {
                table.o((CSG)iter.Current);
            }

            return new qr(table, command.o(), protocol);
            } catch (Exception e) { throw HGf.L(e); }
        }

        private CSG CreateRow(string[] values)
        {
            CSG row = new CSG();
            for (int i = 0; i < values.Length; i++)
            {
                row.Add(values[i]);
            }
            return row;
        }

        /// <summary>
        /// Produces "source as label" pairs joined by commas; for example two columns give "SRC1 as
        /// A,SRC2 as B".
        /// </summary>
        private string CreateFieldList(YG[] collection)
        {
            StringBuilder fields = new StringBuilder();
            foreach (YG column in collection)
            {
                if (fields.Length != 0)
                {
                    fields.Append(",");
                }
                fields.Append(column.a + " as " + column.i);
            }
            return fields.ToString();
        }

        /// <summary>
        /// Does not stop at the first match, so when several columns share a label the last index
        /// wins; -1 marks a name with no matching column. Example: names {"TABLE_CATALOG", "X"}
        /// against a set whose label at index 0 is TABLE_CATALOG gives {0, -1}.
        /// </summary>
        private int[] CreateSchemaMapping(YG[] columns, string[] names)
        {
            int[] mapping = new int[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                mapping[i] = -1;
                for (int j = 0; j < columns.Length; j++)
                {
                    if (XE.ca(names[i], columns[j].i))
                    {
                        mapping[i] = j;
                    }
                }
            }
            return mapping;
        }

        /// <summary>
        /// Used only for log text; for example {"A", null} becomes "'A',null".
        /// </summary>
        private string ToRestrictionString(string[] values)
        {
            StringBuilder restrictionsString = new StringBuilder();
            foreach (string val in values)
            {
                if (restrictionsString.Length != 0)
                {
                    restrictionsString.Append(",");
                }
                restrictionsString.Append(val == null ? "null" : "'" + val + "'");
            }
            return restrictionsString.ToString();
        }

        /// <summary>
        /// Builds twenty-two positional values that must line up with fN.aok's columns. Boolean
        /// values come out as "True" or "False" through string concatenation, while fixed entries
        /// use "TRUE". For example typeof(uint) gives True at all four derived positions and no
        /// quote prefix or suffix, while typeof(string) gives False, True, True, False and a single
        /// quote as prefix and suffix.
        /// </summary>
        private CSG CreateDataTypeRow(Type type)
        {
            CSG c = new CSG();
            c.Add(type.Name);
            c.Add((int)Tb.A(type));
            c.Add(null);
            c.Add(null);
            c.Add(null);
            c.Add(type.ToString());
            c.Add(null);
            c.Add("TRUE");
            c.Add(null);
            c.Add(null);
            c.Add("" + (type != typeof(string)));
            c.Add(null);
            c.Add("" + (type.IsPrimitive || type == typeof(string)));
            c.Add(null);
            c.Add("TRUE");
            c.Add("" + (type != typeof(object)));
            c.Add(null);
            c.Add("" + (type == typeof(byte) || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)));
            c.Add((type == typeof(string) ? "'" : null));
            c.Add((type == typeof(string) ? "'" : null));
            c.Add(null);
            c.Add(null);
            CSG g = c;
            return g;
        }

        private CSG GetMetaCollections()
        {
            // Fifteen definitions, each a fD name with its restriction list. Counts are four for
            // the tables, columns, views, view-columns and indexes entries, five for index
            // columns, three for procedures, procedure parameters and foreign keys, and none for
            // the rest. ValidateCollection enforces these counts.
            if (metaCollections == null)
            {
                CSG b = new CSG();
                b.Add(new YX(fD.a, new Ym[] { }));//[0]
                // Only this entry passes the extra argument 3; CreateMetaDataCollectionRows
                // reports entry.y for every entry.
                b.Add(new YX(fD.e, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2), new Ym("TableType", 3) }, 3));//[1]
                b.Add(new YX(fD.p, new Ym[] { }));//[2]
                b.Add(new YX(fD.H, new Ym[] { }));//[3]
                b.Add(new YX(fD.S, new Ym[] { }));//[4]
                b.Add(new YX(fD.L, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2), new Ym("Column", 3) }));//[5]
                b.Add(new YX(fD.I, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2), new Ym("TableType", 3) }));//[6]
                b.Add(new YX(fD.G, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2), new Ym("Column", 3) }));//[7]
                b.Add(new YX(fD.o, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Name", 2) }));//[8]
                b.Add(new YX(fD.u, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Name", 2) }));//[9]
                b.Add(new YX(fD.y, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2), new Ym("Name", 3)}));//[10]
                b.Add(new YX(fD.N, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2), new Ym("TableUniqueKey", 3), new Ym("Name", 4) }));//[11]
                b.Add(new YX(fD.d, new Ym[] { new Ym("Catalog", 0), new Ym("Schema", 1), new Ym("Table", 2) }));//[12]
                b.Add(new YX(fD.Q, new Ym[] { }));//[13]
                b.Add(new YX(fD.m, new Ym[] { }));//[14]
                metaCollections = b;
            }
            return metaCollections;
        }

        private CSG CreateMetaDataCollectionRows()
        {
            GetMetaCollections();
            CSG c = new CSG();
            YX entry;
            System.Collections.IEnumerator iter = metaCollections.GetEnumerator();
            while (iter.MoveNext())
            { // Copy the collection restrictions.
                entry = (YX)iter.Current;
                // One row per definition: the name followed by entry.y twice, both turned into
                // text.
                c.Add(CreateRow(new string[] { entry.Q, entry.y + "", entry.y + "" }));
            }
            return c;
        }

        private CSG CreateRestrictionRows()
        {
            GetMetaCollections();
            CSG c = new CSG();
            YX entry;
            System.Collections.IEnumerator iter = metaCollections.GetEnumerator();
            while (iter.MoveNext())
            {
                entry = (YX)iter.Current;
                Ym[] restrictionList = entry.P;
                // One row per restriction per definition, so definitions without restrictions add
                // no rows.
                for (int j = 0; j < restrictionList.Length; j++)
                {
                    Ym restriction = restrictionList[j];
                    c.Add(CreateRow(new string[] { entry.Q, restriction.v, restriction.J, restriction.D + "" }));
                }
            }
            return c;
        }
    }
}
