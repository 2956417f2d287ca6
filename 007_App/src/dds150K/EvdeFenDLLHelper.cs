/*
 * Implements the handlers of a DynamoDB-style data provider: listing tables, describing a table's
 * columns, selecting rows with paging, updating rows and running two named operations. iTp's
 * static constructor maps upper-case operation names to handler types, sets the provider options
 * and registers the iTA factory with YS.N. Every iTl-derived handler calls M(context) first,
 * stages its inputs in W and passes itself to X or context.cl. SY is each handler's only way of
 * filling its results or columns list, so the handler clears that list just before such a call.
 * The handler then writes output properties to the context and calls nQ once per output row. The
 * static strings on iTw name the column properties that iTw writes and that iTQ and iTT read back.
 */
using System;
using System.Web;

using iev150K;
using iJH150K;

namespace dds150K
{
    internal sealed class iTX
    {
        public string t;
        public string y;
        public string a;
    }
    internal sealed class iTJ
    {
        public iDM<iTJ> r = new iDM<iTJ>();
        public iEG<object, iTJ> j = new iEG<object, iTJ>();

        public int K = -1;
        public string I = "";
        public bool t = false;
    }

    /// <summary>
    /// J starts as "UNKNOWN", while W and d start empty.
    /// </summary>
    internal sealed class iTF
    {
        public string W = "";
        public string d = "";
        public string J = "UNKNOWN";
    }

    /// <summary>
    /// Factory type that iTp's static constructor passes to YS.N; each Yx call builds a new iTE.
    /// </summary>
    internal sealed class iTA : Yk
    {
        public override TG Yx()
        {
            var factory = new iTE();
            return factory;
        }
    }

    /// <summary>
    /// Runs a named operation and copies each row it yields to the context's output.
    /// </summary>
    internal class iTB : iTl,
        hX, Qk
    {
        public void SB(ivT context)
        {
            M(context);
            hX operation = null;

            string operationName = context.nA("operationname");

            if (operationName.Equals("amazonDynamoDbListTables"))
            {
                operation = new iQY();
            }
            else if (operationName.Equals("amazonDynamoDbCreateTable"))
            {
                operation = new iQF();
            }

            // Only "amazonDynamoDbListTables" and "amazonDynamoDbCreateTable" are matched,
            // case-sensitively; any other name leaves operation null, so the call writes no rows.
            if (operation != null)
            {
                // The results field lives as long as the instance, so clearing it keeps rows from
                // an earlier call out of this output.
                results.Clear();
                X(operation, W, this);
                WriteResults(context);
            }
        }

        /// <summary>
        /// Output keeps the order in which SY collected the items: for each one it hands source.f()
        /// to U on the item taken from context.ng(), then calls nQ.
        /// </summary>
        private void WriteResults(ivT context)
        {
            for (int i = 0; i < results.H(); i++)
            {
                ilG source = (ilG)results.y(i);
                ilG target = ((iGz)context.ng()).y();
                target.U(source.f());
                context.nQ();
            }
        }

        /// <summary>
        /// The same descriptor text is returned by iTw, iTc, iTQ and iTT.
        /// </summary>
        public string QE()
        {
            iEu sb = new iEu();
            sb.pd("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.pd("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.pd("<output name='tablename'           desc='Displayed table name.' />");
            sb.pd("<output name='internaltablename'   desc='Internal table name.' />");
            sb.pd("<output name='basetemplate'        desc='Base template for the table.' />");
            sb.pd("</rsb:info>");

            return sb.ToString();
        }

        /// <summary>
        /// A row that is not an iGz makes the cast throw InvalidCastException; only the y() item of
        /// the row is kept.
        /// </summary>
        public void SY(iGM row)
        {
            ilG item = ((iGz)row).y();

            results.Add(item);
        }

        private iDN results = new iDN();
    }

    /// <summary>
    /// Static configuration shared by the provider: the handler registry, the option strings in bzn
    /// and the factory registration.
    /// </summary>
    internal class iTp
    {
        public static bool S = false;
        public static bool T = true;
        public static string[] L = null;
        public static string[] E = null;
        /// <summary>
        /// Seven dotted operation names, each mapped to its handler type in the static constructor.
        /// </summary>
        public static iEG<string, Type> I = new iEG<string, Type>();
        public static iEG<string, Type> m = null;

        public static Qp bzn = new Qp();

        /// <summary>
        /// The static constructor runs once, before the first use of iTp; the factory is registered
        /// with YS.N only after all registry entries and options are in place.
        /// </summary>
        static iTp()
        {

            I.K("MELMETRO.DYNAMODBADOOPS.EXECUTEOPERATION", typeof(iTB));
            I.K("MELMETRO.DYNAMODBADOOPS.SELECT", typeof(iTQ));
            I.K("MELMETRO.DYNAMODBADOOPS.ADD", typeof(iTG));
            I.K("MELMETRO.DYNAMODBADOOPS.UPDATE", typeof(iTT));
            I.K("MELMETRO.DYNAMODBADOOPS.DELETE", typeof(iTD));
            I.K("MELMETRO.DYNAMODBADOOPS.RETURNTABLECOLUMNS", typeof(iTw));
            I.K("MELMETRO.DYNAMODBADOOPS.RETURNTABLES", typeof(iTc));

            // always batch UPDATE and INSERT queries
            bzn.a("IsBulkModeSupport=true");

            // DynamoDB does not require a schema
            bzn.a("FlexibleSchema=true");

            // Don't display row data
            bzn.a("ResultsIncludeSchema=ColumnsOnly");

            // Enable query processing
            bzn.a("RequiresStatementProcessing=true");

            YS.N(new iTA());
        }
    }

    /// <summary>
    /// Builds column metadata for one table: key columns come from the table description, and all
    /// other columns come from a sample of rows.
    /// </summary>
    internal class iTw : iTl,
        hX, Qk
    {
        /// <summary>
        /// Property names written on each column row; iTQ reads M and O and iTT reads T and O, so
        /// renaming one breaks both readers.
        /// </summary>
        public static string T = "other:internalname";
        public static string O = "other:internaltype";
        public static string M = "other:xpath";
        public static string W = "other:keytype";

        public void SB(ivT context)
        {

            // The static string M declared below hides the inherited method of the same name, so
            // the call must go through base.
            base.M(context);

            var service = (iSB)context.nh("language.service");
            var connection = service.nn("_connection");

            tableName = context.nA("tablename");
            // tableName keeps the name as given and is written to TableName, while the C result is
            // what gets sent to the service.
            internalTableName = C(tableName);

            // The static string W declared in this class hides the inherited W, so base is needed
            // here and wherever W is staged.
            base.W.YQ("tablename", internalTableName);

            results.Clear();
            X(new iQw(), base.W, this);
            // The first row SY collected from the iQw call is read as the table description.
            var description = (iGM)results.y(0);

            // Only HASH and RANGE entries are stored; if the schema lists the same key type twice,
            // the later name wins.
            for (int i = 0; i < description.pS("keyschema_attributename"); i++)
            {
                string attributename = description.YB("keyschema_attributename", i);
                string attributetype = description.YB("keyschema_keytype", i);

                if (attributetype.Equals("HASH"))
                {
                    hashKey = attributename;
                }
                else if (attributetype.Equals("RANGE"))
                {
                    rangeKey = attributename;
                }
            }

            for (int i = 0; i < description.pS("attributedefinitions_attributename"); i++)
            {
                // Each entry combines name and type, for example "id" and "S" give "id_S". A
                // sampled attribute named id but typed N then does not match a key.
                keyColumns.Add(description.YB("attributedefinitions_attributename", i) + "_" + description.YB("attributedefinitions_attributetype", i));
            }


            // Default sample size; a RowScanDepth that passes the guard and reads as a positive
            // number replaces it, while zero or a negative value keeps 50.
            int scanCount = 50;

            if (!iJM.IT(connection.pY("RowScanDepth")))
            {
                int tempscanCount = iJM.ph(connection.pY("RowScanDepth"));
                if (tempscanCount > 0)
                {
                    scanCount = tempscanCount;
                }
            }

            base.W.YQ("limit", ""+ scanCount);
            base.W.YQ("SeparatorCharacter", iTk.t(connection.pY("SeparatorCharacter")));

            // Clearing drops the description row, so D sees only the sampled rows.
            results.Clear();
            X(new iQQ(), base.W, this);

            D(context);
        }

        /// <summary>
        /// Emits key columns first, then the other columns, each sorted ascending, as one context
        /// row per column.
        /// </summary>
        public void D(ivT context)
        {
            var service = (iSB)context.nh("language.service");
            var connection = service.nn("_connection");

            bool useSimpleNames = iJM.Z(connection.pY("UseSimpleNames"), false);

            iEG<string, iTh> columnsByName = new iEG<string, iTh>();
            iDM<string> otherColumns = new iDM<string>();

            iDN usedNames = new iDN();
            for (int i = 0; i < results.H(); i++)
            {
                iGM row = (iGM)results.y(i);

                string xpath = row.pY("amz:columnname");
                string datatypename = row.pY("amz:type");

                // A sampled attribute whose name and type match a key definition is skipped.
                // Example: key "id_S" and a sampled id typed N give "id_N", so id also becomes an
                // ordinary column and is later renamed "id2", because the key column has already
                // claimed "id".
                if (!(keyColumns.Contains(xpath + "_" + datatypename)))
                {
                    if (!(otherColumns.Contains(xpath)))
                    {
                        iTh column = new iTh();
                        column.y = xpath;
                        column.V = row.pY("amz:xpath");

                        column.bzp = iQA.s(datatypename);

                        columnsByName.K(xpath, column);
                        otherColumns.Add(xpath);
                    }
                    else
                    {
                        // When the same name appears with several types, the lowest rank from
                        // iQA.s is kept.
                        int typeRank = iQA.s(datatypename);
                        iTh column = (iTh)columnsByName.X(xpath);

                        if (typeRank < column.bzp)
                        {
                            column.bzp = typeRank;
                            columnsByName.K(xpath, column);
                        }
                    }
                }
            }

            // Key columns are emitted first, so they claim the plain names before MakeUnique has
            // to add suffixes to the other columns.
            keyColumns = SortAscending(keyColumns);
            otherColumns = SortAscending(otherColumns);

            for (int i = 0; i < keyColumns.L(); i++)
            {
                string keyColumn = (string)keyColumns.b(i);
                // The index arithmetic reduces to LastIndexOf('_') for the name and to one past it
                // for the type, so names that contain underscores survive. Example: "user_id_S"
                // splits into "user_id" and "S".
                string columnname = iEc.R(keyColumn, 0, keyColumn.Length - (keyColumn.Length - keyColumn.LastIndexOf('_')));
                string datatypename = iEc.R(keyColumn, keyColumn.Length - (keyColumn.Length - keyColumn.LastIndexOf('_') - 1));

                // The raw name is kept for the M and T properties even after simple naming and
                // de-duplication change the display name.
                string internalname = columnname;

                if (useSimpleNames)
                {
                    //Use SimpleNames naming convention
                    columnname = iJM.If(columnname);
                }

                // usedNames holds lower-cased names and is shared by key and other columns, so
                // uniqueness ignores case across both groups.
                columnname = MakeUnique(usedNames, columnname);
                usedNames.Add(columnname.ToLower());

                context.Qv("ColumnName", columnname);
                context.Qv(M, internalname);
                context.Qv("TableName", tableName);
                context.Qv(T, internalname);
                context.Qv("IsNullable", "false");

                context.Qv("IsKey", "true");
                context.Qv("Description", "The primary key column " + columnname + ".");

                // keyColumns holds every attribute definition, which can include attributes that
                // are neither the hash nor the range key. Such a column is marked Secondary here,
                // and the IsNullable, IsKey and Description values written just above are set
                // again.
                if (internalname.Equals(hashKey))
                {
                    context.Qv(W, "HASH");
                }
                else if (internalname.Equals(rangeKey))
                {
                    context.Qv(W, "RANGE");
                }
                else
                {
                    context.Qv(W, "Secondary");
                    context.Qv("IsNullable", "true");
                    context.Qv("IsKey", "false");
                    context.Qv("Description", "The secondary index " + columnname + ".");
                }

                P(context, datatypename);
                context.Qv(O, datatypename);
                context.Qv("IsReadOnly", "false");

                context.nQ();
            }

            for (int i = 0; i < otherColumns.L(); i++)
            {
                string columnName = (string)otherColumns.b(i);
                var column = (iTh)columnsByName.X(columnName);
                // The type is taken from iQA.f applied to the lowest rank seen for this name.
                string datatypename = iQA.f(column.bzp);

                string internalname = columnName;

                if (useSimpleNames)
                {
                    //Use SimpleNames naming convention
                    columnName = iJM.If(columnName);
                }

                columnName = MakeUnique(usedNames, columnName);
                usedNames.Add(columnName.ToLower());

                // Unlike key columns, whose M is the raw name, ordinary columns get the amz:xpath
                // value sampled for that name.
                context.Qv(M, column.V);
                context.Qv("ColumnName", columnName);
                context.Qv("TableName", tableName);
                context.Qv(T, internalname);

                context.Qv("IsKey", "false");
                context.Qv("IsDBGenerated", "false");
                P(context, datatypename);
                context.Qv(O, datatypename);
                context.Qv("IsNullable", "true");
                context.Qv("IsReadOnly", "false");
                context.Qv("Description", "The column " + columnName + ".");

                context.nQ();
            }
        }

        /// <summary>
        /// Matching ignores case and the suffix starts at 2. Example: with "name" and "name2"
        /// already used, "Name" becomes "Name3". The caller adds the result to usedNames.
        /// </summary>
        private string MakeUnique(iDN usedNames, string name)
        {
            if (usedNames.Contains(name.ToLower()))
            {
                for (int i = 2; ; i++)
                {
                    if (!usedNames.Contains(name.ToLower() + i))
                    {
                        name = name + i;
                        break;
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Insertion sort using CompareTo. An item goes before the first strictly greater entry, so
        /// equal items keep their input order and duplicates are kept. An empty input returns an
        /// empty list.
        /// </summary>
        private iDM<string> SortAscending(iDM<string> items)
        {
            iDM<string> sorted = new iDM<string>();

            for (int index = 0; index < items.L(); index++)
            {
                var item = items.b(index);
                bool inserted = false;

                for (int i = 0; i < sorted.L(); i++)
                {
                    var current = sorted.b(i);

                    if (item.CompareTo(current) < 0)
                    {
                        sorted.t(item, i);
                        inserted = true;

                        break;
                    }
                }

                if (!inserted)
                {
                    sorted.Add(item);
                }
            }

            return sorted;
        }

        public string QE()
        {
            iEu sb = new iEu();
            sb.pd("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.pd("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.pd("<output name='tablename'           desc='Displayed table name.' />");
            sb.pd("<output name='internaltablename'   desc='Internal table name.' />");
            sb.pd("<output name='basetemplate'        desc='Base template for the table.' />");
            sb.pd("</rsb:info>");

            return sb.ToString();
        }

        public void SY(iGM row)
        {
            // Rows are stored as they are; SB reads the first one as the description, and D reads
            // the sampled ones.
            results.Add(row);
        }

        private iDN results = new iDN();
    
        /// <summary>
        /// Holds "name_type" strings built from the attribute definitions; D replaces the list with
        /// a sorted copy.
        /// </summary>
        private iDM<string> keyColumns = new iDM<string>();

        /// <summary>
        /// Both stay empty unless the key schema contains a HASH or a RANGE entry.
        /// </summary>
        private string hashKey = "";
        private string rangeKey = "";

        private string internalTableName = "";
        private string tableName = "";
    }

    /// <summary>
    /// Accumulates one non-key column during sampling: y is the raw name, V the sampled xpath, and
    /// bzp the lowest type rank seen, -1 until the first sample.
    /// </summary>
    internal sealed class iTh
    {
        public string y = "";
        public string V = "";
        public int bzp = -1;
    }

    /// <summary>
    /// Lists all tables page by page, then emits one row per table name.
    /// </summary>
    internal class iTc : iTl,
        hX, Qk
    {
        public void SB(ivT context)
        {
            M(context);

            string lastTableName = "";

            // The list is cleared once, before the loop, so rows from every page build up for O.
            results.Clear();

            do
            {
                X(new iQY(), W, this);
                if (results.H() > 0)
                {
                    var row = (iGM)results.C();
                    lastTableName = row.pY("lastevaluatedtablename");
                    // The table name read from the row is sent back as tablestartname, so the next
                    // iQY call continues from that point. The loop repeats while iJM.IT rejects
                    // the value.
                    W.YQ("tablestartname", lastTableName);
                }
                else
                {
                    // Reached when the rows collected so far are still none after a page call.
                    throw iQh.M("ReturnTablesException", "No tables found. Please check your connection settings.");
                }
            } while (!iJM.IT(lastTableName));

            O(context);
        }

        /// <summary>
        /// Walks every collected page row and each of its tablenames values, writing a display name
        /// and the raw internal name.
        /// </summary>
        public void O(ivT context)
        {
            var service = (iSB)context.nh("language.service");
            var connection = service.nn("_connection");

            bool useSimpleNames = iJM.Z(connection.pY("UseSimpleNames"), false);

            iDN usedNames = new iDN();
            for (int i = 0; i < results.H(); i++)
            {
                iGM row = (iGM)results.y(i);

                for (int t = 0; t < row.pS("tablenames"); t++)
                {
                    string tablename = row.YB("tablenames", t);

                    if (useSimpleNames)
                    {
                        //Use SimpleNames naming convention
                        tablename = iJM.If(tablename);
                    }

                    // Example: tables "Orders" and "orders" are listed as "Orders" and "orders2".
                    tablename = MakeUnique(usedNames, tablename);
                    usedNames.Add(tablename.ToLower());
                    context.Qv("tablename", tablename);
                    context.Qv("internaltablename", row.YB("tablenames", t));
                    context.nQ();
                }
            }
        }

        private string MakeUnique(iDN usedNames, string name)
        {
            if (usedNames.Contains(name.ToLower()))
            {
                for (int i = 2; ; i++)
                {
                    if (!usedNames.Contains(name.ToLower() + i))
                    {
                        name = name + i;
                        break;
                    }
                }
            }
            return name;
        }

        public string QE()
        {
            iEu sb = new iEu();
            sb.pd("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.pd("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.pd("<output name='tablename'           desc='Displayed table name.' />");
            sb.pd("<output name='internaltablename'   desc='Internal table name.' />");
            sb.pd("<output name='basetemplate'        desc='Base template for the table.' />");
            sb.pd("</rsb:info>");

            return sb.ToString();
        }

        public void SY(iGM row)
        {
            results.Add(row);
        }

        private iDN results = new iDN();
    }

    /// <summary>
    /// Runs a select against one table and writes an optional schema block, then the data rows,
    /// each carrying a paging token.
    /// </summary>
    internal class iTQ : iTl,
        hX, Qk
    {
        public void SB(ivT context)
        {
            M(context);

            tableName = C(context.nA("table"));
            var typeDetectionSetting = o.pY("disableTypeDetection");
            disableTypeDetection = iJM.Z(typeDetectionSetting, disableTypeDetection);
            // A scan-style iQz is the default; only a where clause with DynamoDBFilterOnlyKeys set
            // switches to iQN.
            hX operation = new iQz();
            // Maps a lower-cased xpath to its output column name, and is used both to find schema
            // names and to remap row indexes.
            iEG<string, string> columnMap = new iEG<string, string>();

            string select = e.pY("DynamoDBSelect");

            // With a projection, the column names and xpaths come from the query. Without one,
            // they come from the hF column metadata in the else branch.
            if (!iJM.IT(select))
            {
                select = "  \"ProjectionExpression\": " + iJM.ID(select);
                W.YQ("ProjectionExpression", select);

                var columns = iJM.Uo(e.pY("DynamoDBSelectColumns"), ',');
                var xpaths = iJM.Uo(e.pY("DynamoDBSelectXPathList"), ',');

                // The two lists are split on commas in parallel, so a column name that contains a
                // comma shifts the count. Example: names "a,b" with xpath "x" give 2 against 1.
                if (columns.Length != xpaths.Length)
                {
                    throw new iJT("The comma character is not currently supported in the column name.");
                }

                for (int i = 0; i < xpaths.Length; i++)
                {
                    columnMap.K(xpaths[i].ToLower(), columns[i]);

                    // Each xpath stages one more entry for ColumnTypesToPush# and one for
                    // ColumnXPathsToPush#, in the same order. Projected columns have no known
                    // type, so the type is "UNKNOWN".
                    W.YQ("ColumnTypesToPush#", "UNKNOWN");
                    W.YQ("ColumnXPathsToPush#", xpaths[i].ToLower());
                }
            }
            else
            {
                // A non-null keyColumns marks the key names as already gathered, so WriteResults
                // does not fetch the metadata a second time.
                keyColumns = new iDM<string>();

                W.YQ("query:table", context.nA("table"));
                W.YQ("connectionobject", o.pY("connectionobject"));
                results.Clear();
                // SY fills results with column metadata rows, whose iTw.M and iTw.O properties
                // give each column's xpath and type.
                context.cl(new hF(), W, this);

                for (int i = 0; i < results.H(); i++)
                {
                    var column = (iGM)results.K(i);

                    if (!iJM.IT(column.pY(iTw.M)) && !columnMap.ContainsKey(column.pY(iTw.M)))
                    {
                        columnMap.K(column.pY(iTw.M).ToLower(), column.pY("ColumnName"));

                        W.YQ("ColumnTypesToPush#", column.pY(iTw.O));
                        W.YQ("ColumnXPathsToPush#", column.pY(iTw.M).ToLower());

                        if (!iJM.IT(column.pY("IsKey")) && iJM.Z(column.pY("IsKey"), false))
                        {
                            keyColumns.Add(column.pY("ColumnName"));
                        }
                    }
                }
            }

            string where = e.pY("DynamoDBWhere");

            if (!iJM.IT(where))
            {
                // With DynamoDBFilterOnlyKeys set, the clause is sent as a KeyConditionExpression
                // for iQN; otherwise it is sent as a FilterExpression for iQz.
                bool filterOnlyKeys = iJM.Z(e.pY("DynamoDBFilterOnlyKeys"), false);

                if (filterOnlyKeys)
                {
                    operation = new iQN();
                    where = "  \"KeyConditionExpression\": " + iJM.ID(where);
                    W.YQ("KeyConditionExpression", where);
                }
                else
                {
                    operation = new iQz();
                    where = "  \"FilterExpression\": " + iJM.ID(where);
                    W.YQ("FilterExpression", where);
                }
            }

            string attributeValues = e.pY("DynamoDBExpressionAttributeValues");

            if (!iJM.IT(attributeValues))
            {
                // The caller's text is wrapped into an object member. Example: ":v": {"S":"a"}
                // becomes "ExpressionAttributeValues": { ":v": {"S":"a"} }.
                attributeValues = "  \"ExpressionAttributeValues\": {  " + attributeValues + "  }";
                W.YQ("ExpressionAttributeValues", attributeValues);
            }

            string attributeNames = e.pY("DynamoDBExpressionAttributeNames");

            if (!iJM.IT(attributeNames))
            {
                attributeNames = "  \"ExpressionAttributeNames\": {  " + attributeNames + "  }";
                W.YQ("ExpressionAttributeNames", attributeNames);
            }

            if (!iJM.IT(e.pY("Limit")))
            {
                maxCount = iJM.ph(e.pY("Limit"));
            }

            // A rows@next token has the form "count|{key}", as built in WriteResults. Example:
            // "100|{...}" sets returnedSoFar to 100 and sends the text from the first brace as
            // ExclusiveStartKey. Later pages skip the schema block.
            var writeSchema = true;
            if (!iJM.IT(W.pY("rows@next")))
            {
                writeSchema = false;

                var nextPage = W.pY("rows@next");
                returnedSoFar = iJM.ph(iEc.R(nextPage, 0, nextPage.IndexOf("|")));
                nextPage = iEc.R(nextPage, nextPage.IndexOf("{"));
                nextPage = "  \"ExclusiveStartKey\": " + nextPage;
                W.YQ("ExclusiveStartKey", nextPage);
            }

            W.YQ("SeparatorCharacter", iTk.t(o.pY("SeparatorCharacter")));
            W.YQ("TableName", tableName);

            // The column metadata rows are dropped here, so results holds only the rows of the
            // select call.
            results.Clear();

            if (maxCount > 0)
            {
                // The page limit is what remains of the overall limit. Example: Limit 100 with 40
                // rows returned so far gives 60. It is sent only when the operation is not iQz.
                pageLimit = maxCount;
                if (returnedSoFar > 0)
                {
                    pageLimit = maxCount - returnedSoFar;
                }

                if (maxCount > 0)
                {
                    if (!(operation is iQz))
                    {
                        W.YQ("Limit", pageLimit + "");
                    }
                    X(operation, W, this);
                    WriteResults(context, columnMap, writeSchema);
                }
            }
            else
            {
                X(operation, W, this);
                WriteResults(context, columnMap, writeSchema);
            }
        }

        /// <summary>
        /// Row 0 of results is read as the schema row, and rows from index 1 on are data rows. The
        /// index map is built once, from the first data row.
        /// </summary>
        private void WriteResults(ivT context, iEG<string, string> columnMap, bool writeSchema)
        {
            if (results.H() > 0)
            {
                // keyColumns is still null only on the projection path, so the key names are
                // fetched here from hF before the schema is written.
                if (keyColumns == null)
                {
                    keyColumns = new iDM<string>();
                    W.YQ("query:table", context.nA("table"));
                    W.YQ("connectionobject", o.pY("connectionobject"));
                    var columns = context.Qu(new hF(), W);
                    foreach (var column in columns)
                    {
                        if (!iJM.IT(column.pY("IsKey")) && iJM.Z(column.pY("IsKey"), false))
                        {
                            keyColumns.Add(column.pY("ColumnName"));
                        }
                    }
                }

                if (writeSchema)
                {
                    var schemaRow = (iGM)results.K(0);
                    var xpathCount = schemaRow.pS("XPath");

                    bze.ng().pv(false);

                    for (int i = 0; i < xpathCount; i++)
                    {
                        var columnName = columnMap.X(schemaRow.YB("XPath", i));
                        
                        // XPaths with no entry in columnMap get no schema row.
                        if (iJM.IT(columnName))
                        {
                            continue;
                        }

                        bze.Qv("@isschema", "true");

                        bze.Qv("ColumnName", columnName);
                        P(context, schemaRow.YB("DataType", i));
                        bze.Qv("TableName", tableName);

                        bze.Qv("IsHidden", "false");
                        bze.Qv("IsDBGenerated", "false");
                        bze.Qv("IsOwnedByDB", "false");

                        if (keyColumns.Contains(columnName))
                        {
                            bze.Qv("IsNullable", "false");
                            bze.Qv("IsKey", "true");
                        }
                        else
                        {
                            bze.Qv("IsNullable", "true");
                            bze.Qv("IsKey", "false");
                        }

                        bze.nQ();
                    }
                }
            }
            bze.ng().pv(true);

            // Because data starts at index 1, i is the one-based data row number, and
            // returnedSoFar + i is the running total of rows across pages.
            for (int i = 1; i < results.H(); i++)
            {
                var row = (iGM)results.K(i);

                if (i == 1)
                {
                    iEl columnIndexes = new iEl();
                    var sourceIndexes = (iEl)row.nv();
                    var keys = iJM.Cn(sourceIndexes);

                    while (keys.nk())
                    {
                        var key = (string)keys.no();

                        // Only source keys found in columnMap are remapped, to the lower-cased
                        // column name; other source columns get no entry.
                        if (columnMap.ContainsKey(key))
                        {
                            int index = (int)sourceIndexes.L(key);
                            columnIndexes.f(columnMap.X(key).ToLower(), index);
                        }
                    }
                    // An extra trailing column holds the page token; its index is the count of
                    // the row's own columns.
                    columnIndexes.f("rows@next", sourceIndexes.P());

                    bze.ng().pr(columnIndexes);
                }

                var values = (iDN)row.nr();

                string nextPage = null;

                if (row.nv().ContainsKey("LastEvaluatedKey"))
                {
                    // A token is built only while the limit has not been reached, and only if the
                    // LastEvaluatedKey value is non-null and passes iJM.IT. Example: Limit 10 with
                    // 8 already returned gives the row at total 9 a token, but not the row at
                    // total 10.
                    if (maxCount <= 0 || maxCount > (returnedSoFar + i))
                    {
                        int keyIndex = (int)(((iEl)row.nv()).L("LastEvaluatedKey"));
                        if (!(values.K(keyIndex) == null || iJM.IT((string)values.K(keyIndex))))
                        {
                            nextPage = (returnedSoFar + i) + "|" + values.K(keyIndex);
                        }
                    }
                }

                // The token is written into the last column slot, past the row's own values, so
                // the list is first grown to reach it; rows without a token get null there.
                int nextIndex = (int)((iEl)bze.ng().nv()).L("rows@next");
                while (values.H() <= nextIndex)
                {
                    values.Add(null);
                }
                values.H(nextIndex, nextPage);

                bze.ng().pu(values);

                // The row is pushed unless its running total exceeds the limit. Example: Limit 10
                // with 8 returned pushes totals 9 and 10 and drops 11.
                if (!(maxCount > 0 && maxCount < (returnedSoFar + i)))
                {
                    context.nQ();
                }
            }
        }

        public string QE()
        {
            iEu sb = new iEu();
            sb.pd("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.pd("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.pd("<output name='tablename'           desc='Displayed table name.' />");
            sb.pd("<output name='internaltablename'   desc='Internal table name.' />");
            sb.pd("<output name='basetemplate'        desc='Base template for the table.' />");
            sb.pd("</rsb:info>");

            return sb.ToString();
        }

        public void SY(iGM row)
        {
            results.Add(row);
        }

        /// <summary>
        /// -1 means no limit; SB overwrites it only when a Limit value is present.
        /// </summary>
        private int maxCount = -1;

        private int pageLimit = -1;

        /// <summary>
        /// Rows delivered on earlier pages, read from the numeric prefix of the rows@next token.
        /// </summary>
        private int returnedSoFar = 0;

        private iDN results = new iDN();
        private iDM<string> keyColumns = null;
        private string tableName = "";
        private bool disableTypeDetection = false;
    }

    /// <summary>
    /// Updates rows in one table: key values are taken from the staged inputs and sent, together
    /// with update and condition expressions, to iTi.
    /// </summary>
    internal class iTT : iTl,
        hX, Qk
    {
        public void SB(ivT context)
        {
            M(context);

            var service = (iSB)context.nh("language.service");
            var connection = service.nn("_connection");
            var query = service.nn("_query");

            tableName = C(context.nA("table"));

            W.YQ("query:table", context.nA("table"));
            W.YQ("connectionobject", connection.pY("connectionobject"));
            // columns is cleared before the hF call, so it holds only this table's metadata rows.
            columns.Clear();
            context.cl(new hF(), W, this);

            var updateExpression = query.pY("DynamoDBUpdate");

            if (!iJM.IT(updateExpression))
            {
                // The update text is placed between literal double quotes exactly as given, unlike
                // the select path, which passes its expressions through iJM.ID.
                updateExpression = "  \"UpdateExpression\":  \"" + updateExpression + "\"";
                W.YQ("updateexpression", updateExpression);
            }

            var conditionExpression = query.pY("DynamoDBUpdateFilter");
            if (!iJM.IT(conditionExpression))
            {
                conditionExpression = "  \"ConditionExpression\": \"" + conditionExpression + "\"";
                W.YQ("ConditionExpression", conditionExpression);
            }

            string attributeValues = e.pY("DynamoDBExpressionAttributeValues");

            if (!iJM.IT(attributeValues))
            {
                attributeValues = "  \"ExpressionAttributeValues\": {  " + attributeValues + "  }";
                W.YQ("ExpressionAttributeValues", attributeValues);
            }

            string attributeNames = e.pY("DynamoDBExpressionAttributeNames");

            if (!iJM.IT(attributeNames))
            {
                attributeNames = "  \"ExpressionAttributeNames\": {  " + attributeNames + "  }";
                W.YQ("ExpressionAttributeNames", attributeNames);
            }

            for (int i = 0; i < columns.H(); i++)
            {
                var column = (iGM)columns.K(i);

                var internalname = column.pY(iTw.T);
                var datatypename = column.pY(iTw.O);
                var isKey = iJM.Z(column.pY("IsKey"), false);
                var columnname = column.pY("ColumnName");

                if (!iJM.IT(internalname))
                {
                    // Columns that carry an internal name are recorded under "name_type" with
                    // their display name as the value.
                    internalColumns.f(internalname + "_" + datatypename, columnname);
                }
                else if (isKey)
                {
                    // A key column without an internal name gets its type from SystemDataType:
                    // int, integer or double give N, boolean gives B, and anything else gives S.
                    // Its display name is used as the internal name.
                    var systemType = column.pY("SystemDataType").ToLower();

                    if (systemType.Equals("int") || systemType.Equals("integer") || systemType.Equals("double") || systemType.Equals("double"))
                    {
                        datatypename = "N";
                    }
                    else if (systemType.Equals("boolean"))
                    {
                        datatypename = "B";
                    }
                    else
                    {
                        datatypename = "S";
                    }

                    internalname = columnname;
                }

                // A key is sent only when W holds a value under its display name. Each such key
                // adds one entry, in matching order, to key_name#, key_valuetype# and key_value#.
                if (W.pY(columnname) != null && isKey)
                {
                    W.YQ("key_name#", internalname);
                    W.YQ("key_valuetype#", datatypename);
                    W.YQ("key_value#", W.pY(columnname));
                }
            }

            W.YQ("tablename", tableName);
            // Clearing the list here means rows from the iTi call land in an empty list.
            columns.Clear();

            X(new iTi(), W, this);

            y();
        }

        public string QE()
        {
            iEu sb = new iEu();
            sb.pd("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.pd("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.pd("<output name='tablename'           desc='Displayed table name.' />");
            sb.pd("<output name='internaltablename'   desc='Internal table name.' />");
            sb.pd("<output name='basetemplate'        desc='Base template for the table.' />");
            sb.pd("</rsb:info>");

            return sb.ToString();
        }

        public void SY(iGM row)
        {
            columns.Add(row);
        }

        private iDN columns = new iDN();
        private iEl internalColumns = new iEl();
        private string tableName = "";
    }

    /// <summary>
    /// Standalone operation that takes one required connectionid input; it does not derive from
    /// iTl, so it does no M setup.
    /// </summary>
    internal class iTY : hX
    {
        public string QE()
        {
            string desc = "<rsb:info desc='Close the alive http connections.'>";
            desc += "<input name='connectionid' desc='The connection id.' required='true' />";
            desc += "</rsb:info>";

            return desc;
        }

        public void SB(ivT context)
        {
            // The connectionid input goes to iTz.b without any checks here.
            iTz.b(context.nA("connectionid"));
        }
    }
}
