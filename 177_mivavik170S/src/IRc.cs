/*
 * Turns parsed SQL statements into executors that run against a document-based server, and
 * implements three of them: an eval call that sends code in one request and returns its retval as
 * a single row, a view query that reads rows from cursor.firstBatch and cursor.nextBatch replies,
 * and a CreateSchema call that writes a column description script to a file. The dispatchers IdI,
 * IdR and Idd each pick an executor from the statement's runtime type and shape, and return null
 * when no branch matches. IdO holds shared helpers for column checks, view lookup, value
 * conversion and 12-byte id generation. IdT reads nested IsF nodes along IdU paths and Idn builds
 * them. Ids turns per-document errors into LastResultInfo rows.
 */
using EvdeFen.Sql;
using System;
using Path = System.IO.Path;
using File = System.IO.File;
namespace mivavik170S
{
/// <summary>
/// Executor for the "eval" stored procedure: it runs the code once and exposes the returned value
/// as one row whose columns come from the schema reader.
/// </summary>
internal sealed class IRc : IRR
{
    protected internal IRc(EvdeFen.Sql.IDataConnection connection, IIU client, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection parameters) : base(connection, client, statement, parameters){}
    /// <summary>
    /// Builds the query first, because EvalCommand reads Q.gv() and Q.gN() into its request; it
    /// then lets the schema reader derive columns from the command and fills one row by reading
    /// each column's path from the returned document.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet gx()
    {
        Q = new IAk(o, G);
        Q.gF(x);
        EvalCommand evalCommand = new EvalCommand(I, Q, y);
        IAI schemaReader = new IAR(I, o.GetCatalogName());
        // The reader gets the command before mF is asked for the "EVAL" columns, so the columns
        // can be derived from the eval result.
        schemaReader.j(evalCommand);
        EvdeFen.Sql.ColumnInfo[] columns = schemaReader.mF(y,"EVAL");
        AHA row = PA.a();
        // The first gk call sends the request; index 0 is the single retval node that gk stores.
        IsF document = evalCommand.gk().mR(0);
        object[] values = new object[columns.Length];
        for (int i = 0;i < columns.Length; i++) {
            EvdeFen.Sql.ColumnInfo column = columns[i];
            IdU path = IdU.S(column.GetColumnName(),column.GetColumnName(),",",G.K[0]);
            path.I = i;
            // When the column's path is not found in the document, values[i] is left null and the
            // row gets a null value for that key.
            IdT.U(values,document,path,G.u,G.bor);
            string key = Rz.bQ(column.GetColumnName());
            // The cast requires the stored value to be a string or null; any other object type
            // would throw here.
            row.mm(key,(string)values[i]);
        }
        // The table always holds exactly one row, built from the single retval document.
        IOO table = new IOO(columns);
        table.S.Add(row);
        IOd result = new IOd(table);
        return result;
    }
    /// <summary>
    /// Sends one eval request over the client and caches the parsed reply, so the code runs at most
    /// once per instance however often gk is called.
    /// </summary>
    internal sealed class EvalCommand : IIP
    {
        private readonly IIU client;
        private readonly Idg requests;
        private readonly IAs query;
        private readonly string code;
        private AAE<IsF> results;
        /// <summary>
        /// Scratch buffer handed to IIg.c while the reply is read; it is used only during the one
        /// request that gk sends.
        /// </summary>
        private readonly byte[] buffer = new byte[4096];
        /// <summary>
        /// Lazily runs the request: it registers a response slot under a fresh id, sends the
        /// message, waits for the matching reply, reads it, then checks "ok" and unwraps "retval"
        /// into a one-element list.
        /// </summary>
        public AAE<IsF> gk()
        {
            AAE<IsF> result;
            if (results == null)
            {
                // The response is registered under this id before the message is sent, so a reply
                // carrying the same id already has a slot to be routed into.
                int requestId = this.client.f();
                IIR response = IIR.t(1);
                requests.X(requestId,response);
                // The eval code travels together with the query's gv and gN values; the other
                // arguments are fixed for every eval call.
                byte[] message = IIX.L(requestId, code, IIX.R, query.gv(), query.gN(), 0, -1, false);
                this.client.G(message);
                IdJ reply = IdJ.i(response,requestId);
                Isb reader = new Isb((IsE)null);
                IIg.c(response,reader,buffer);
                // When the reply's E() check is false, IIg.c is called on the reader before the
                // document is taken from it.
                if (!reply.E())
                {
                    IIg.c(reader);
                }
                // Uses the id carried by the reply to update the shared request table once reading
                // is done.
                requests.j(reply.o().E());
                IsF document = reader.W().mR(0);
                IsF ok = IdT.i(document,IdU.n("ok","ok"));
                // An "ok" of "0" or "0.0" parses to zero and raises RU with the server's errmsg
                // text; "1" continues. Parsing uses the current culture.
                if (double.Parse(ok.W) == 0.0d)
                {
                    IsF error = IdT.i(document,IdU.n("errmsg","errmsg"));
                    throw new RU("EvalSimpleRS",error.W);
                }
                IsF retval = IdT.i(document,IdU.n("retval","retval"));
                // A retval already of node type 3 only has its name cleared; any other retval,
                // such as a plain value, is wrapped as the only child of a new type-3 node, so
                // callers always receive a type-3 node.
                if (retval.I == 3)
                {
                    retval.d = null;
                }
                else
                {
                    IsF wrapper = new IsF();
                    wrapper.I = 3;
                    wrapper.A.Add(retval);
                    retval = wrapper;
                }
                // Caching the list here means later gk calls return the same list without sending
                // anything.
                results = new AAE<IsF>();
                results.Add(retval);
            }
            result = results;
            return result;
        }

        public EvalCommand(IIU client, IAs query, string code)
        {
            this.client = client;
            // The request table comes from the client, so this command shares it with the client's
            // other requests.
            requests = client.V();
            this.query = query;
            this.code = code;
        }
    }

}

/// <summary>
/// Executor for SELECTs on views: it reads reply batches through cursor paths and maps each
/// selected column to a slot after the status fields.
/// </summary>
internal sealed class IRq : IRR
{
    protected internal IRq(EvdeFen.Sql.IDataConnection connection, IIU client, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection parameters) : base(connection, client, statement, parameters){}
    /// <summary>
    /// Builds the request from the statement and query settings, takes column metadata from IOE,
    /// then wires readers for the first and follow-up batches into an IdE result set.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet gx()
    {
        Q = new IAP(o, G);
        Q.gF(x);
        h = new QueryRequest(y, x.GetTableName(), G.w);
        h.bpg = Q.gv();
        h.H = Q.gN();
        h.p = -1;
        k = new IOE(I, o.GetCatalogName());
        EvdeFen.Sql.ColumnInfo[] columns = k.mJ(y, x);
        // Four status fields are read from every reply and take the first slots of each row
        // buffer.
        IdU[] statusPaths = IdU.G("ok, code, errmsg, cursor.id","ok, code, errmsg, cursor.id");
        IdU firstBatchPath = IdU.n("cursor.firstBatch","cursor.firstBatch");
        IdU nextBatchPath = IdU.n("cursor.nextBatch","cursor.nextBatch");
        IdU[] columnPaths = new IdU[x.GetColumns().Size()];
        for (int i = 0;i < x.GetColumns().Size(); i++) {
            EvdeFen.Sql.SqlColumn column = x.GetColumns().Get(i);
            IdU path = IdU.S(column.GetColumnName(),column.GetAlias(),",",G.K[0]);
            // With four status paths, column 0 goes to slot 4 and column 2 to slot 6, keeping data
            // slots clear of the status slots.
            path.I = i + statusPaths.Length;
            columnPaths[i] = path;
        }
        Idl firstBatchReader = new Idy(G,firstBatchPath,columnPaths,statusPaths);
        Idl nextBatchReader = new Idy(G,nextBatchPath,columnPaths,statusPaths);
        // statusPaths.Length - 1 passes the last status index, 3, and statusPaths.Length tells IdE
        // how many leading slots are status fields.
        EvdeFen.Sql.IResultSet resultSet = new IdE(columns,new IAy(I,h,firstBatchReader,nextBatchReader,statusPaths.Length - 1),statusPaths.Length,o);
        EvdeFen.Sql.IResultSet result = resultSet;
        return result;
    }
}

/// <summary>
/// Executor for the "CreateSchema" call: it reads the schema, collection and file name arguments,
/// describes the collection's columns in an rsb:info block and writes that text to the file.
/// </summary>
internal sealed class IRz : IRR
{
    /// <summary>
    /// Used as the desc attribute of the generated rsb:info element.
    /// </summary>
    private static readonly string SchemaDescription = "generation schema";
    protected internal IRz(EvdeFen.Sql.IDataConnection connection, IIU client, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection parameters) : base(connection, client, statement, parameters){}
    protected internal override EvdeFen.Sql.IResultSet gx()
    {
        string schema = null;
        string collection = "";
        string fileName = "";
        // With four or more arguments the first is skipped and arguments 1 to 3 are used; with
        // three, arguments 0 to 2; with two, the schema comes from G.o. With fewer, schema stays
        // null and collection and fileName stay empty.
        if (x.GetParameterList().Size() > 3)
        {
            schema = x.GetParameterList().Get(1).Evaluate().GetValueAsString("");
            collection = x.GetParameterList().Get(2).Evaluate().GetValueAsString("");
            fileName = x.GetParameterList().Get(3).Evaluate().GetValueAsString("");
        }
        else if (x.GetParameterList().Size() > 2)
        {
            schema = x.GetParameterList().Get(0).Evaluate().GetValueAsString("");
            collection = x.GetParameterList().Get(1).Evaluate().GetValueAsString("");
            fileName = x.GetParameterList().Get(2).Evaluate().GetValueAsString("");
        }
        else if (x.GetParameterList().Size() > 1)
        {
            schema = G.o;
            collection = x.GetParameterList().Get(0).Evaluate().GetValueAsString("");
            fileName = x.GetParameterList().Get(1).Evaluate().GetValueAsString("");
        }
        // When Rz.bp holds for the schema, such as for the null left by a short argument list, the
        // G.o setting is used.
        if (Rz.bp(schema))
        {
            schema = G.o;
        }
        EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(o.GetCatalogName(),schema,collection);
        IOJ view = IOJ.t(table, o);
        IAI schemaReader;
        // A collection that IOJ.t resolves as a view has its columns read by IOU; any other
        // collection uses IAR.
        if (view != null)
        {
            schemaReader = new IOU(I, o.GetCatalogName());
        }
        else
        {
            schemaReader = new IAR(I, o.GetCatalogName());
        }
        EvdeFen.Sql.ColumnInfo[] columns = schemaReader.mF(schema, collection);
        EvdeFen.Sql.IResultSet resultSet;
        AEV script = new AEV();
        script.OJ("");
        script.OJ("  <rsb:info title=\"" + collection + "\" desc=\"" + SchemaDescription + "\">\n");
        script.OJ("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
        EvdeFen.Sql.ColumnInfo[] columnList = columns;
        foreach (EvdeFen.Sql.ColumnInfo column in columnList)
        {
            AEV attribute = new AEV();
            // Each column becomes one self-closing attr element; the data type name appears both
            // as xs:type and, if Rz.bp does not hold for it, as other:datasourcedatatype.
            attribute.OJ("    <attr name=\"" + column.GetColumnName() + "\" xs:type=\"" + column.GetDataTypeName() + "\"");
            if (column.GetIsKey())
            {
                attribute.OJ(" key = \"true\"");
            }
            // A column size of zero or less leaves out the columnsize attribute.
            if (column.GetColumnSize() > 0)
            {
                attribute.OJ(" columnsize = \"" + column.GetColumnSize() + "\"");
            }
            if (column.GetIsReadonly())
            {
                attribute.OJ(" readonly = \"true\"");
            }
            else
            {
                attribute.OJ(" readonly = \"false\"");
            }
            if (!Rz.bp(column.GetDataTypeName()))
            {
                attribute.OJ(" other:datasourcedatatype = \"" + column.GetDataTypeName() + "\"");
            }
            // For views, columns named "P_id" or "_index" get no bsonpath; table columns always
            // get "$." followed by the column name.
            if (view != null)
            {
                if (!Rz.xo("P_id", column.GetColumnName()) && !Rz.xo("_index", column.GetColumnName()))
                {
                    attribute.OJ(" other:bsonpath = \"$." + column.GetColumnName() + "\"");
                }
            }
            else
            {
                attribute.OJ(" other:bsonpath = \"$." + column.GetColumnName() + "\"");
            }
            attribute.OJ("/>\n");
            script.OJ(attribute.ToString());
        }
        script.OJ("  </rsb:info>\n\n");
        script.OJ("  <rsb:set attr=\"collection\" value=\"" + collection + "\"/>\n");
        script.OJ("  <rsb:set attr=\"schema\" value=\"" + schema + "\"/>\n");
        script.OJ("</rsb:script>");
        // Any failure while building the path or writing is logged through I.mx and does not stop
        // the call, which still returns an IdW result.
        try
        {
            // The output path keeps the text of fileName up to the last occurrence of Rz.M's
            // result, then appends that result and Rz.p(fileName).
            string name = Rz.M(fileName);
            int index = fileName.LastIndexOf(name);
            string directory = AEl.D(fileName,0,index);
            string path = directory + name + Rz.p(fileName);
            // The script is written only when Rz.i(path) is false for the path.
            if (!Rz.i(path))
            {
                Rz.Q(script.ToString(),path);
            }
        }
        catch (Exception ex)
        {
            I.mx(Rz.XK(ex),0);
        }
        resultSet = new IdW();
        EvdeFen.Sql.IResultSet result = resultSet;
        return result;
    }
}

/// <summary>
/// Static helpers for bulk-write results: one turns reader rows into error records, the other adds
/// one LastResultInfo row per document.
/// </summary>
internal sealed class Ids
{
    private Ids(){}
    /// <summary>
    /// Adds one row per document to LastResultInfo, marking it failed when an error record carries
    /// the document's index, and copies the document's _id.
    /// </summary>
    public static void c(UE resultInfo, AHA[] documents, AAE<AHA> errors)
    {
        // Columns are defined only once, the first time LastResultInfo is missing, and hold just
        // an _id column of type 16 with size 2000.
        if (!resultInfo.b("LastResultInfo"))
        {
            EvdeFen.Sql.ColumnInfo idColumn = new EvdeFen.Sql.ColumnInfo("_id",16,2000);
            resultInfo.L(new EvdeFen.Sql.ColumnInfo[]{idColumn});
        }
        // Every document scans the whole error list, so the work grows with documents times
        // errors.
        for (int i = 0;i < documents.Length; i++) {
            AHA error = null;
            AEH<AHA> enumerator = errors.u();
            try
            {
                while (enumerator.MoveNext())
                {
                    AHA candidate = enumerator.get_Current();
                    string index = candidate.OH(IOd.w);
                    // Indexes are matched as text: the document at i = 2 pairs with the first
                    // error whose IOd.w value is "2", and any later errors with the same index are
                    // ignored.
                    if (Rz.xo(i + "",index))
                    {
                        error = candidate;
                        break;
                    }
                }
            }
            finally
            {
                if (!(enumerator == null))
                {
                    enumerator.Dispose();
                }
            }
            AHA row = PA.a();
            if (error != null)
            {
                row.mm("Success","false");
                row.mm("ErrorStatusCode",error.OH(IOd.H));
                row.mm("ErrorDescription",error.OH(IOd.s));
            }
            else
            {
                row.mm("Success","true");
            }
            // _id is copied from the sent document whether or not it failed.
            row.mm("_id",documents[i].OH("_id"));
            resultInfo.u("LastResultInfo",row);
        }
    }

    /// <summary>
    /// Drains the reader: each row's first three values, index, code and errmsg, are logged and
    /// stored as one error record under the IOd.w, IOd.H and IOd.s keys that c looks up.
    /// </summary>
    public static void i(IIn log, IdF reader, AAE<AHA> errors)
    {
        while (reader.gl())
        {
            log.mx(IIl.o("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".",new object[]{reader.gR(0),reader.gR(1),reader.gR(2)}),0);
            AHA error = PA.a();
            // The casts require all three reader values to be strings or null.
            error.mm(IOd.w,(string)reader.gR(0));
            error.mm(IOd.H,(string)reader.gR(1));
            error.mm(IOd.s,(string)reader.gR(2));
            errors.Add(error);
        }
    }
}

/// <summary>
/// Chooses the executor for a general SQL statement from its runtime type and, within a type, from
/// its shape.
/// </summary>
internal sealed class IdI : IdA
{
    private readonly EvdeFen.Sql.IDataConnection connection;
    private readonly IIU client;
    private readonly object statement;
    private readonly EvdeFen.Sql.QueryParameterCollection parameters;
    private readonly bool flag;
    protected internal IdI(EvdeFen.Sql.IDataConnection connection, IIU client, object statement, EvdeFen.Sql.QueryParameterCollection parameters, bool flag)
    {
        this.connection = connection;
        this.client = client;
        this.statement = statement;
        this.parameters = parameters;
        this.flag = flag;
    }

    /// <summary>
    /// Returns null for statement types not listed and for stored procedure names that match none
    /// of the five branches.
    /// </summary>
    public IRR gR()
    {
        IRR executor = null;
        if (statement is EvdeFen.Sql.SqlQueryStatement)
        {
            EvdeFen.Sql.SqlQueryStatement query = (EvdeFen.Sql.SqlQueryStatement)statement;
            // A SELECT that uses an aggregate named in IdO.J, DISTINCT or GROUP BY goes to IRT,
            // whether or not its table is a view.
            if (IdO.o(query,IdO.J) || query.IsDistinct() || query.GetGroupBy().Size() > 0)
            {
                executor = new IRT(connection,client,query,parameters);
            }
            else
            {
                EvdeFen.Sql.SqlTable table = ((EvdeFen.Sql.SqlQueryStatement)statement).GetTable();
                // The view check uses the table's schema, or the client's default when none is
                // given.
                bool isView = IdO.r(connection,IdO.K(table,client.o()),table.GetName());
                if (isView)
                {
                    executor = new IRq(connection,client,query,parameters);
                }
                else
                {
                    EvdeFen.Sql.SqlStatement queryStatement = (EvdeFen.Sql.SqlStatement)query;
                    executor = new IRd(connection,client,queryStatement,parameters);
                }
            }
        }
        else if (statement is EvdeFen.Sql.SqlInsertStatement)
        {
            EvdeFen.Sql.SqlInsertStatement insert = (EvdeFen.Sql.SqlInsertStatement)statement;
            // INSERT, UPDATE and DELETE each have a separate executor for the forms that carry a
            // SELECT.
            if (insert.GetSelect() != null)
            {
                executor = new IRE(connection,client,(EvdeFen.Sql.SqlStatement)statement);
            }
            else
            {
                executor = new IRH(connection,client,(EvdeFen.Sql.SqlStatement)statement,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlUpdateStatement)
        {
            EvdeFen.Sql.SqlUpdateStatement update = (EvdeFen.Sql.SqlUpdateStatement)statement;
            if (update.GetSelect() != null)
            {
                executor = new IRg(connection,client,update);
            }
            else
            {
                executor = new IRP(connection,client,update,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlDeleteStatement)
        {
            EvdeFen.Sql.SqlDeleteStatement delete = (EvdeFen.Sql.SqlDeleteStatement)statement;
            if (delete.GetSelect() != null)
            {
                executor = new IRk(connection,client,delete);
            }
            else
            {
                executor = new IRF(connection,client,delete,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlCreateTableStatement)
        {
            executor = new IRm(connection,client,(EvdeFen.Sql.SqlCreateTableStatement)statement);
        }
        else if (statement is EvdeFen.Sql.SqlCallSPStatement)
        {
            EvdeFen.Sql.SqlCallSPStatement call = (EvdeFen.Sql.SqlCallSPStatement)statement;
            string procedureName = call.GetSPName();
            // Procedure names are compared through Rz.xo in this order, and the first match picks
            // the executor.
            if (Rz.xo("AddDocument",procedureName))
            {
                executor = new IRX(connection,client,call,parameters);
            }
            else if (Rz.xo("GetDocument",procedureName))
            {
                executor = new IRy(connection,client,call,parameters);
            }
            else if (Rz.xo("SearchDocument",procedureName))
            {
                executor = new IRV(connection,client,call,parameters);
            }
            else if (Rz.xo("eval",procedureName))
            {
                executor = new IRc(connection,client,call,parameters);
            }
            else if (Rz.xo("CreateSchema",procedureName))
            {
                executor = new IRz(connection,client,call,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlDropStatement)
        {
            executor = new IRl(connection,client,(EvdeFen.Sql.SqlDropStatement)statement);
        }
        else if (statement is Idz)
        {
            executor = new IRn(connection,client,(Idz)statement);
        }
        return executor;
    }
}

/// <summary>
/// Smaller dispatcher that handles only SELECT, INSERT and Idz statements and returns null for
/// anything else.
/// </summary>
internal sealed class IdR : IdA
{
    private readonly EvdeFen.Sql.IDataConnection connection;
    private readonly IIU client;
    private readonly object statement;
    private readonly EvdeFen.Sql.QueryParameterCollection parameters;
    protected internal IdR(EvdeFen.Sql.IDataConnection connection, IIU client, object statement, EvdeFen.Sql.QueryParameterCollection parameters)
    {
        this.connection = connection;
        this.client = client;
        this.statement = statement;
        this.parameters = parameters;
    }

    /// <summary>
    /// Every SELECT goes to IRO here, with no aggregate or view check.
    /// </summary>
    public IRR gR()
    {
        IRR executor = null;
        if (statement is EvdeFen.Sql.SqlQueryStatement)
        {
            executor = new IRO(connection,client,(EvdeFen.Sql.SqlStatement)statement,parameters);
        }
        else if (statement is EvdeFen.Sql.SqlInsertStatement)
        {
            EvdeFen.Sql.SqlInsertStatement insert = (EvdeFen.Sql.SqlInsertStatement)statement;
            if (insert.GetSelect() != null)
            {
                executor = new IRb(connection,client,insert);
            }
            else
            {
                executor = new IRW(connection,client,insert,parameters);
            }
        }
        else if (statement is Idz)
        {
            executor = new IRJ(connection,client,(Idz)statement);
        }
        IRR result = executor;
        return result;
    }
}

/// <summary>
/// Dispatcher that rewrites the statement for a configured collection in its constructor and picks
/// an executor for the result.
/// </summary>
internal sealed class Idd : IdA
{
    private readonly EvdeFen.Sql.IDataConnection connection;
    private readonly IIU client;
    private readonly EvdeFen.Sql.SqlStatement statement;
    private readonly EvdeFen.Sql.QueryParameterCollection parameters;
    /// <summary>
    /// Rewrites the statement once in the constructor: the table's schema and info are looked up,
    /// Idc is built with the "collection" setting, and it modifies a parser from GetQuery().Clone()
    /// rather than the query's own parser.
    /// </summary>
    protected internal Idd(EvdeFen.Sql.IDataConnection connection, IIU client, EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters)
    {
        this.connection = connection;
        this.client = client;
        this.parameters = parameters;
        string collection = (string)query.GetSettings().a("collection");
        EvdeFen.Sql.SqlTable table = query.GetQuery().GetStatement().GetTable();
        string schema = IdO.K(table,client.o());
        Hs tableInfo = Un.y(this.connection,this.connection.GetCatalogName(),schema,table.GetName());
        Idc modifier = new Idc(tableInfo,collection);
        EvdeFen.Sql.SqlParser parser = (EvdeFen.Sql.SqlParser)query.GetQuery().Clone();
        modifier.Modify(parser);
        statement = parser.GetStatement();
    }
    /// <summary>
    /// Branches on the rewritten statement, so the rewrite can change which executor is chosen.
    /// </summary>
    public IRR gR()
    {
        IRR executor = null;
        if (statement is EvdeFen.Sql.SqlQueryStatement)
        {
            EvdeFen.Sql.SqlQueryStatement select = (EvdeFen.Sql.SqlQueryStatement)statement;
            // A SELECT whose table IOJ.t resolves as a view goes to IRO; others go to IRd.
            IOJ view = IOJ.t(statement.GetTable(),connection);
            if (view != null)
            {
                executor = new IRO(connection,client,statement,parameters);
            }
            else
            {
                executor = new IRd(connection,client,(EvdeFen.Sql.SqlStatement)select,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlInsertStatement || statement is EvdeFen.Sql.SqlXsertStatement)
        {
            executor = new IRH(connection,client,statement,parameters);
        }
        else if (statement is EvdeFen.Sql.SqlUpdateStatement)
        {
            EvdeFen.Sql.SqlUpdateStatement update = (EvdeFen.Sql.SqlUpdateStatement)statement;
            if (update.GetSelect() != null)
            {
                executor = new IRg(connection,client,update);
            }
            else
            {
                executor = new IRP(connection,client,update,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlDeleteStatement)
        {
            EvdeFen.Sql.SqlDeleteStatement delete = (EvdeFen.Sql.SqlDeleteStatement)statement;
            if (delete.GetSelect() != null)
            {
                executor = new IRk(connection,client,delete);
            }
            else
            {
                executor = new IRF(connection,client,delete,parameters);
            }
        }
        else if (statement is EvdeFen.Sql.SqlDropStatement)
        {
            executor = new IRl(connection,client,(EvdeFen.Sql.SqlDropStatement)statement);
        }
        IRR result = executor;
        return result;
    }
}

/// <summary>
/// Shared static helpers: column-name checks, aggregate detection, 12-byte id generation, default
/// schema lookup, view lookup and value conversion by type code.
/// </summary>
internal sealed class IdO
{
    /// <summary>
    /// Aggregate function names that o is checked against in IdI.
    /// </summary>
    public static readonly string[] J;
    /// <summary>
    /// Lock guarding increments of counter in NextCounter.
    /// </summary>
    private static object counterLock;
    private static int counter;
    public static readonly string[] v;
    private IdO(){}
    /// <summary>
    /// Returns false when a column's name equals another column's name or starts with another's
    /// name plus "."; for example columns "a" and "a.b" give false, while "a" and "ab" give true.
    /// </summary>
    public static bool n(EvdeFen.Sql.SqlQueryStatement statement)
    {
        bool result = true;
        for (int i = 0;i < statement.GetColumns().Size(); i++) {
            EvdeFen.Sql.SqlColumn column = statement.GetColumns().Get(i);
            bool prefixed = false;
            for (int j = 0;j < statement.GetColumns().Size(); j++) {
                EvdeFen.Sql.SqlColumn other = statement.GetColumns().Get(j);
                if (j == i)
                {
                    continue;
                }
                string name = column.GetColumnName();
                if (name == other.GetColumnName() || name.StartsWith(other.GetColumnName() + "."))
                {
                    prefixed = true;
                    break;
                }
            }
            if (prefixed)
            {
                result = false;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true when any formula column's name matches an entry of functions through Rz.xo;
    /// other column kinds are skipped.
    /// </summary>
    public static bool o(EvdeFen.Sql.SqlQueryStatement statement, string[] functions)
    {
        EvdeFen.Sql.SqlColumn column;
        EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns().GetEnumerator();
        try
        {
            while (columns.MoveNext())
            {
                column = columns.Current;
                if (column is EvdeFen.Sql.SqlFormulaColumn)
                {
                    bool found = false;
                    for (int i = 0;i < functions.Length; i++) {
                        if (Rz.xo(functions[i],column.GetColumnName()))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        return true;
                    }
                }
            }
        }
        finally
        {
            if (columns != null)
            {
                columns.Dispose();
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a 12-byte id: 4 bytes of seconds, 3 bytes of an MD5 hash of the host name, 2 bytes of
    /// the process id and 3 bytes of a counter, each written low byte first, then encodes it with
    /// Rz.mx as an ASCII string.
    /// </summary>
    public static string E()
    {
        long epochTicks = 621355968000000000L;
        byte[] bytes = new byte[12];
        RF now = RF.D();
        // The epoch constant is subtracted from now.Q(), the difference is divided by 10,000,000
        // and kept to 32 bits; a result of 0x01020304 is stored as bytes 04, 03, 02, 01.
        int seconds = (int)(4294967295L & (now.Q() - epochTicks) / 10000000L);
        bytes[0] = (byte)(seconds & 255L);
        bytes[1] = (byte)(seconds >> 8 & 255L);
        bytes[2] = (byte)(seconds >> 16 & 255L);
        bytes[3] = (byte)(seconds >> 24 & 255L);
        // Only the first three bytes of the host-name hash are used.
        byte[] machine = Hash(GetHostName());
        bytes[4] = machine[0];
        bytes[5] = machine[1];
        bytes[6] = machine[2];
        // Only the low 16 bits of the process id are kept.
        int processId = GetProcessId();
        bytes[7] = (byte)(processId & 255L);
        bytes[8] = (byte)(processId >> 8 & 255L);
        // Only the low 24 bits of the counter are kept, so ids from one process repeat their
        // counter part every 16,777,216 calls.
        int count = NextCounter();
        bytes[9] = (byte)(count & 255L);
        bytes[10] = (byte)(count >> 8 & 255L);
        bytes[11] = (byte)(count >> 16 & 255L);
        byte[] encoded = Rz.mx(bytes,false);
        string result = System.Text.Encoding.ASCII.GetString(encoded);
        return result;
    }

    /// <summary>
    /// A table with no schema falls back to the settings' default schema o.
    /// </summary>
    public static string K(EvdeFen.Sql.SqlTable table, IRs settings)
    {
        string schema = table.GetSchema() != null ? table.GetSchema() : settings.o;
        return schema;
    }

    /// <summary>
    /// Looks for a view with the given name in the schema; when GetViews throws, the list stays
    /// empty and the answer is false.
    /// </summary>
    public static bool r(EvdeFen.Sql.IDataConnection connection, string schema, string name)
    {
        bool found = false;
        EvdeFen.Sql.TableInfo[] views = new EvdeFen.Sql.TableInfo[0];
        try
        {
            views = connection.GetViews(null,schema,null);
        }
        catch (Exception)
        {
        }
        EvdeFen.Sql.TableInfo[] list = views;
        foreach (EvdeFen.Sql.TableInfo view in list)
        {
            if (Rz.xo(view.GetTableName(),name))
            {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// The lock covers only the increment; int arithmetic is unchecked by default, so the counter
    /// wraps past int.MaxValue instead of throwing.
    /// </summary>
    private static int NextCounter()
    {
        int value;
        object lockObject = counterLock;
        System.Threading.Monitor.Enter(lockObject);
        try
        {
            counter += 1;
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
        value = counter;
        return value;
    }

    private static string GetHostName()
    {
        string hostName = System.Net.Dns.GetHostName();
        string result = hostName;
        return result;
    }

    private static int GetProcessId()
    {
        int id = 0;
        id = System.Diagnostics.Process.GetCurrentProcess().Id;
        int result = id;
        return result;
    }

    /// <summary>
    /// Returns the MD5 digest of the bytes Rz.Xp gives for value; if hashing throws, an empty array
    /// is returned.
    /// </summary>
    private static byte[] Hash(string value)
    {
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        md5.Initialize();
        byte[] hash = new byte[0];
        try
        {
            hash = md5.ComputeHash(Rz.Xp(value));
        }
        catch (Exception)
        {
        }
        byte[] result = hash;
        return result;
    }

    /// <summary>
    /// Converts a value between type codes: null passes through; source 6 goes through Ism and, for
    /// targets other than 6 or 16, through converter.D; source 1 is encoded as ISO-8859-1 bytes;
    /// source 9 goes through Rz.XV; any other source is turned into text first.
    /// </summary>
    public static object G(HH converter, int sourceType, int targetType, object value)
    {
        object result;
        if (null == value)
        {
            result = value;
        }
        else if (sourceType == 6)
        {
            if (targetType == 6)
            {
                result = Ism.Y(value);
            }
            else if (targetType == 16)
            {
                result = Ism.t(value);
            }
            else
            {
                string text = Ism.t(value);
                result = converter.D(text,targetType,255);
            }
        }
        else if (sourceType == 1)
        {
            // For target 16 the encoded bytes pass through Rz.XU; for any other target the raw
            // bytes are returned.
            byte[] bytes = Rz.mD((string)value,"ISO-8859-1");
            if (targetType == 16)
            {
                result = Rz.XU(bytes);
            }
            else
            {
                result = bytes;
            }
        }
        else if (sourceType == 9)
        {
            // Source 9 ignores targetType and always returns the bytes from Rz.XV.
            byte[] bytes = Rz.XV((string)value);
            result = bytes;
        }
        else
        {
            string text;
            if (value is string)
            {
                text = (string)value;
            }
            else
            {
                // Strings are passed on as they are; other objects are turned into text by
                // converter.tD before conversion.
                text = converter.tD(value);
            }
            result = converter.D(text,targetType,255);
        }
        return result;
    }

    static IdO()
    {
        string[] aggregates = new string[]{"AVG","SUM","MIN","MAX","COUNT","COUNT_DISTINCT"};
        J = aggregates;
        string[] types = new string[]{"DOCUMENT","TEXT"};
        v = types;
        counterLock = new object();
        // The counter starts at a random non-negative value, so counters in separate processes are
        // unlikely to begin at the same point.
        counter = new System.Random().Next();
    }
}

/// <summary>
/// Reads values out of IsF node trees by following IdU paths.
/// </summary>
internal sealed class IdT
{
    
    public IdT(){}

    /// <summary>
    /// Finds the node at path and stores its value at values[path.I]: nodes of type 3 or 4 are
    /// formatted as text through IIA with the two options, other nodes give their W value, and a
    /// missing node gives null.
    /// </summary>
    internal static void U(object[] values, IsF document, IdU path, bool option1, bool option2)
    {
        if (null == document)
        {
            // A null document returns before the slot is written, so values[path.I] keeps whatever
            // it held.
            return;
        }
        IsF node = i(document,path);
        object value = null;
        if (node != null)
        {
            if (node.I == 3 || node.I == 4)
            {
                IIA formatter = new IIA(option1,option2);
                formatter.gZ(node);
                value = formatter.gd();
            }
            else
            {
                value = node.W;
            }
        }
        values[path.I] = value;
    }

    /// <summary>
    /// Walks recursively: while the path has children, it looks up the first child's name in the
    /// current node and recurses; at a path with no children it returns the current node when its d
    /// equals the path's name or the name is "$ROOT", and null otherwise.
    /// </summary>
    internal static IsF i(IsF document, IdU path)
    {
        IdU child;
        IsF result;
        if (null == document)
        {
            result = null;
        }
        else if (null == path.boz)
        {
            if (path.bpa.Equals(document.d))
            {
                result = document;
            }
            else if (path.bpa.Equals("$ROOT"))
            {
                result = document;
            }
            else
            {
                result = null;
            }
        }
        else
        {
            // Only the first child path is followed, so a path with several children resolves
            // along the first one alone.
            child = path.boz.mR(0);
            result = i(document.i(child.bpa),child);
        }
        return result;
    }
}

/// <summary>
/// Builds IsF node trees from IdU paths, reusing nodes that already exist.
/// </summary>
internal sealed class Idn
{
    
    public Idn(){}

    /// <summary>
    /// Names the node after the path; at a path whose bpb is set it stores the value and type,
    /// otherwise it finds or creates a node for every child path and recurses into each.
    /// </summary>
    public static void G(IdU path, IsF node, int type, string value)
    {
        if (path.bpa != null)
        {
            node.d = path.bpa;
        }
        if (path.bpb)
        {
            node.W = value;
            node.I = type;
        }
        else
        {
            for (int i = 0;i < path.boz.L(); i++) {
                IdU child = path.boz.mR(i);
                IsF childNode = node.i(child.bpa);
                if (childNode == null)
                {
                    childNode = new IsF();
                    childNode.d = child.bpa;
                    // A new node whose child path has children of its own gets type 4 when IdU.f
                    // holds for the first grandchild's name and type 3 otherwise; a child without
                    // children gets its type when the recursion reaches a path with bpb set.
                    if (child.boz != null && child.boz.L() > 0)
                    {
                        if (IdU.f(child.boz.mR(0).bpa))
                        {
                            childNode.I = 4;
                        }
                        else
                        {
                            childNode.I = 3;
                        }
                    }
                    node.A.Add(childNode);
                }
                // Recursion goes into every child, so a single call can build several branches
                // under the same node.
                G(child,childNode,type,value);
            }
        }
    }
}
}
