/*
 * Builds column descriptors for result sets and builds SQL text for batched statements. COR is a
 * one-row result that holds an error code and an optional message. The COd subclasses turn COw
 * column records into GGw descriptor arrays, and each subclass picks table, name and label in its
 * own way. COX queues statement text made by COO and runs the whole queue in one connection call.
 * COO caches an "INSERT INTO table(cols)" prefix for each query text and appends formatted values;
 * for other statements it substitutes the values into the statement and renders that.
 */
using System;


namespace rcp240Y
{
    /// <summary>
    /// Result holding an error code, the columns kept from a record, and an optional message that
    /// lN lets a reader see as a single row.
    /// </summary>
    internal class COR : wq
    {
        public COR(int err_code)
            : this(err_code, null, null, null)
        {
        }
        /// <summary>
        /// Keeps, in index order, only the record columns for which record.wG(i) is true. A null
        /// record adds none. position starts at -1 so that lN can succeed once.
        /// </summary>
        public COR(int err_code, ya record, string msg, ud converter)
        {
            this.converter = converter;
            errorCode = err_code;
            KJV<GGw> list = new KJV<GGw>();

            for (int i = 0; record != null && i < record.X(); i++)
            {
                if (record.wG(i))
                {
                    list.Add(record.q(i));
                }
            }

            // The list is turned into an array with an "as" cast, so columns ends up null if j
            // returns something other than a GGw[].
            columns = list.j(typeof(GGw)) as GGw[];

            message = msg;
            position = -1;
        }

        public void wx(um value)
        {
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool ly()
        {
            bool r;

            r = false;
            return r;
        }

        /// <summary>
        /// Returns true exactly once when a message exists. The first call tests -1 &lt; 0 and
        /// moves position to 0; the next call tests 0 &lt; 0, which is false. When message is null,
        /// short-circuiting leaves position unchanged and every call returns false.
        /// </summary>
        public bool lN()
        {
            bool r;

            r = message != null && position++ < 0;
            return r;
        }

        /// <summary>
        /// Always false, whatever size is passed.
        /// </summary>
        public bool ls(int size)
        {
            bool r;

            r = false;
            return r;
        }

        public void lt()
        {
        }

        public GGw[] lc()
        {
            GGw[] r = columns;
            return r;
        }

        /// <summary>
        /// Uses the first column's W() as the conversion argument, or 16 when there are no columns.
        /// The index is passed to pN, which does not use it.
        /// </summary>
        public object lZ(int i)
        {
            object r;

            if ((columns != null) && (columns.Length > 0))
            {
                r = pN(i, columns[0].W());
            }
            else
            {
                r = pN(i, 16);
            }

            return r;
        }

        /// <summary>
        /// With both a message and a converter, returns converter.pt(message, js, 0); otherwise
        /// returns the message as stored, which may be null. Every index gives the same value.
        /// </summary>
        public object pN(int i, int js)
        {
            object r;

            if ((message != null) && (converter != null))
            {
                r = converter.pt(message, js, 0);
            }
            else
            {
                r = message;
            }

            return r;
        }

        /// <summary>
        /// Count of columns kept by the constructor.
        /// </summary>
        public int lJ()
        {
            int r = columns.Length;
            return r;
        }

        /// <summary>
        /// Returns the error code given to the constructor.
        /// </summary>
        public int ls()
        {
            int r = errorCode;
            return r;
        }

        private int errorCode;
        private GGw[] columns;
        private string message;
        /// <summary>
        /// -1 until lN has returned true once, 0 after that.
        /// </summary>
        private int position;
        private ud converter;
    }

    /// <summary>
    /// Read-only record of one column's raw info. F, L, q and X return the table, column, native
    /// type code and extra info. Schema and type name are reachable only through the public fields
    /// G and R.
    /// </summary>
    internal sealed class COw
    {
        public COw(string schema, string table, string column, int dataType, string typeName, CyF info)
        {
            this.G = schema;
            this.U = table;
            this.e = column;
            this.dfo = dataType;
            this.R = typeName;
            this.x = info;
        }

        public string F()
        {
            string r = U;
            return r;
        }

        public string L()
        {
            string r = e;
            return r;
        }

        public int q()
        {
            int r = dfo;
            return r;
        }

        public CyF X()
        {
            CyF r = x;
            return r;
        }

        public readonly string G;
        public readonly string U;
        public readonly string e;
        public readonly string R;
        public readonly int dfo;
        public readonly CyF x;
    }

    /// <summary>
    /// Base for the descriptor builders. It holds the schema (T), the settings (R) and the type
    /// table (f) used by every yc override.
    /// </summary>
    internal abstract class COd
    {
        protected internal COd(string schema, CXd settings, Xd types)
        {
            this.T = schema;
            this.R = settings;
            this.f = types;
        }
        protected internal readonly string T;
        protected internal readonly CXd R;
        protected internal readonly Xd f;
        /// <summary>
        /// Maps one COw per column to one GGw descriptor. COi instead builds one per select item of
        /// its statement.
        /// </summary>
        public abstract GGw[] yc(COw[] colInfo);

        /// <summary>
        /// Fixed catalog string that every subclass except COi passes as each descriptor's catalog.
        /// </summary>
        protected internal readonly string r = "EvdeFen";
    }

    internal sealed class COP : COd
    {
        public COP(string name, string schema, CXd settings, Xd types)
            : base(schema, settings, types)
        {

        }

        /// <summary>
        /// Uses each COw's table as both table names and its column as both name and label. The
        /// type name and type code come from COq.L and COq.I applied to the native code.
        /// </summary>
        public override GGw[] yc(COw[] colInfo)
        {
            int num = colInfo.Length;
            GGw[] array = new GCw[num];
            for (int i = 0; i < num; i++)
            {
                COw col = colInfo[i];
                string catalog = this.r;
                string schema = this.T;
                string column = col.L();
                string table = col.F();
                int nativeType = col.q();
                string name = COq.L(nativeType);
                int sqlType = COq.I(nativeType);
                // Native code 14 is reported as code 16 when R.dev is set, so it then gets the
                // size configured for code 16.
                if (nativeType == 14 && this.R.dev)
                {
                    sqlType = 16;
                }
                // Only code 16 passes a size, R.dep, to the type lookup; every other code passes
                // -1.
                Ksi typeInfo = this.f.F(sqlType, (sqlType == 16) ? this.R.dep : -1, -1, -1);
                int columnSize = typeInfo.n;
                int precision = typeInfo.byy;
                int scale = typeInfo.L;
                // For code 7, precision and column size both come from R.deq and scale from R.der,
                // replacing the type table's values.
                if (sqlType == 7)
                {
                    precision = this.R.deq;
                    columnSize = this.R.deq;
                    scale = this.R.der;
                }

                // Every column is reported nullable. The SystemDataType property carries the name
                // from COq.L.
                bool nullable = true;
                Cba properties = new Cba();
                properties.d("SystemDataType", name);
                array[i] = new GCw(
                    i, catalog, schema,
                    table, table, column, column,
                    sqlType, 0, columnSize,
                    precision, scale,
                    false, false, false,
                    nullable, false, false, false,
                    null, null,
                    GCb.L(null, properties)
                    );
            }
            return array;
        }
    }

    internal sealed class CON : COd
    {
        public CON(string name, string schema, CXd settings, Xd types)
            : base(schema, settings, types)
        {
        }

        /// <summary>
        /// Ignores native types: every column becomes code 16 with the size looked up for R.dep, no
        /// table name and SystemDataType "string".
        /// </summary>
        public override GGw[] yc(COw[] colInfo)
        {
            KJV<GGw> list = new KJV<GGw>();
            // Starts at -1 so that ++num gives ordinals 0, 1, 2 and so on.
            int num = -1;
            Ksi typeInfo = this.f.F(16, this.R.dep, -1, -1);
            int columnSize = typeInfo.n;
            foreach (COw col in colInfo)
            {
                Cba properties = new Cba();
                properties.d("SystemDataType", "string");
                GGw item = new GCw(
                    ++num, this.r, this.T, null, null, col.L(), col.L(), 16,
                    0, columnSize, 0, 0, false, false, false, true, false, false, false,
                    null, null, GCb.L(null, properties)
                    );
                list.Add(item);
            }
            return list.j(typeof(GGw)) as GGw[];
        }
    }

    internal sealed class COm : COd
    {
        public COm(string name, string schema, CXd settings, Xd types)
            : base(schema, settings, types)
        {
            
        }

        /// <summary>
        /// Builds the same descriptors as COP: table from col.F(), name and label from col.L(), and
        /// the same type-code mapping and overrides.
        /// </summary>
        public override GGw[] yc(COw[] colInfo)
        {
            int num = colInfo.Length;
            GGw[] array = new GCw[num];
            for (int i = 0; i < num; i++)
            {
                COw col = colInfo[i];
                string catalog = this.r;
                string schema = this.T;
                int nativeType = col.q();
                string name = COq.L(nativeType);
                int sqlType = COq.I(nativeType);
                if (nativeType == 14 && this.R.dev)
                {
                    sqlType = 16;
                }
                Ksi typeInfo = this.f.F(sqlType, (sqlType == 16) ? this.R.dep : -1, -1, -1);
                int columnSize = typeInfo.n;
                int precision = typeInfo.byy;
                int scale = typeInfo.L;
                if (sqlType == 7)
                {
                    precision = this.R.deq;
                    columnSize = this.R.deq;
                    scale = this.R.der;
                }

                bool nullable = true;
                Cba properties = new Cba();
                properties.d("SystemDataType", name);
                array[i] = new GCw(
                    i, catalog, schema,
                    col.F(), col.F(), col.L(), col.L(),
                    sqlType, 0, columnSize,
                    precision, scale,
                    false, false, false,
                    nullable, false, false, false,
                    null, null,
                    GCb.L(null, properties)
                    );
            }
            return array;
        }
    }

    /// <summary>
    /// Builds descriptors by matching each column against the select list of its statement, so that
    /// table, name and label follow the statement.
    /// </summary>
    internal sealed class COt : COd
    {
        private Kzs statement;

        public COt(string name, string schema, CXd settings, Xd types, Kzs statement)
            : base(schema, settings, types)
        {
            this.statement = statement;
        }

        public override GGw[] yc(COw[] colInfo)
        {
            int num = colInfo.Length;
            // The select list is read once and searched for every column.
            Kyb<Ksz> selected = this.statement.QA();
            GGw[] array = new GCw[num];
            for (int i = 0; i < num; i++)
            {
                COw col = colInfo[i];
                string catalog = this.r;
                string schema = this.T;
                Ksz match = COt.FindColumn(col, selected);
                // The table comes from the matched item's Qg() when it has one, otherwise from the
                // statement's own table Qe().
                string table = ((match == null || match.Qg() == null) ? this.statement.Qe().L() : match.Qg().L());
                // A matched item supplies the label (I()) and the column name (M()). An unmatched
                // column uses col.L() for both.
                string label = ((match != null) ? match.I() : col.L());
                string column = ((match != null) ? match.M() : col.L());
                int nativeType = col.q();
                string name = COq.L(nativeType);
                int sqlType = COq.I(nativeType);
                if (nativeType == 14 && this.R.dev)
                {
                    sqlType = 16;
                }
                Ksi typeInfo = this.f.F(sqlType, (sqlType == 16) ? this.R.dep : -1, -1, -1);
                int columnSize = typeInfo.n;
                int precision = typeInfo.byy;
                int scale = typeInfo.L;
                // As in COP, code 7 takes precision, size and scale from settings, and code 14
                // becomes 16 when R.dev is set.
                if (sqlType == 7)
                {
                    precision = this.R.deq;
                    columnSize = this.R.deq;
                    scale = this.R.der;
                }

                bool nullable = true;
                Cba properties = new Cba();
                properties.d("SystemDataType", name);
                array[i] = new GCw(
                    i, catalog, schema,
                    table, table, column, label,
                    sqlType, 0, columnSize,
                    precision, scale,
                    false, false, false,
                    nullable, false, false, false,
                    null, null,
                    GCb.L(null, properties)
                    );
            }
            return array;
        }

        /// <summary>
        /// Returns the first select item that matches the column name through HG.FG. An item
        /// matches on its I() or its M(), or, for Kyl items, on its formatted expression or that
        /// expression with "system." in front. Items are tried in order and the first match wins;
        /// null means none matched. The enumerator is disposed in finally even on an early return.
        /// </summary>
        private static Ksz FindColumn(COw col, Kyb<Ksz> selected)
        {
            KyH<Ksz> enumerator = selected.q();
            try
            {
                while (enumerator.MoveNext())
                {
                    Ksz current = enumerator.Current;
                    if (HG.FG(col.L(), current.I()))
                    {
                        return current;
                    }

                    if (HG.FG(col.L(), current.M()))
                    {
                        return current;
                    }

                    if (current is Kyl)
                    {
                        string expression = FormatExpression((Kyl)current);
                        if (HG.FG(col.L(), expression))
                        {
                            return current;
                        }

                        if (HG.FG(col.L(), "system." + expression))
                        {
                            return current;
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Formats a new Kyl built from the item's M() and X(), not the item itself. Any exception
        /// gives an empty string instead of ending the search.
        /// </summary>
        private static string FormatExpression(Kyl column)
        {
            COy formatter = new COy(false, false);
            Kyl copy = new Kyl(column.M(), column.X());
            try
            {
                return formatter.LQ(copy);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Takes its descriptors from table metadata rather than from the COw records. The schema
    /// defaults to the statement table's G() and falls back to settings.C.
    /// </summary>
    internal sealed class COi : COd
    {
        private readonly Kzs statement;
        private readonly mV metadata;

        public COi(mV metadata, Kzs statement, CXd settings, Xd types)
            : base((statement.Qe().G() != null) ? statement.Qe().G() : settings.C, settings, types)
        {
            this.metadata = metadata;
            this.statement = statement;
        }

        public override GGw[] yc(COw[] colInfo)
        {
            GlK table = this.statement.Qe();
            string schema = ((table.G() != null) ? table.G() : this.T);
            // Fetches every known column of the statement's table. colInfo is not read.
            GGw[] columns = this.metadata.pe(null, schema, table.k());
            Kyb<Ksz> selected = statement.QA();
            // One descriptor for each select item, so the array length follows the statement, not
            // colInfo.
            GGw[] array = new GGw[selected.n()];
            // Uses L() when the table reports aI(), otherwise k().
            string tableName = (table.aI() ? table.L() : table.k());
            for (int i = 0; i < selected.n(); i++)
            {
                Ksz item = selected.M(i);
                GGw column = null;
                // Linear search for the first metadata column whose C() equals the item's M().
                for (int j = 0; j < columns.Length; j++)
                {
                    if (item.M().Equals(columns[j].C()))
                    {
                        column = columns[j];
                        break;
                    }
                }

                // A select item with no matching table column aborts the whole call with its name
                // in the message.
                if (column == null)
                {
                    throw new Exception(uH.n("Invalid column name '{0}'.", new object[1]
                    {
                        item.M()
                    }));
                }

                // Copies the metadata column with this ordinal, the chosen table name and the
                // item's label.
                array[i] = GCw.H(i, column.R(), tableName, column.C(), item.I(), column);
            }

            return array;
        }
    }

    /// <summary>
    /// Queues statements as SQL text, with optional parameter lists, and runs them together.
    /// </summary>
    internal sealed class COX : Rl
    {
        private readonly CXb connection;
        private readonly mV metadata;
        private readonly COO builder;
        private KJV<string> queries = new KJV<string>();
        private KJV<Csi> parameters = new KJV<Csi>();
        private int[] results;
        private ad[] errors;

        /// <summary>
        /// The value converter is ud.bkn unless the metadata is an Ow, which supplies its own. The
        /// builder shares the connection's settings a().
        /// </summary>
        public COX(CXb connection, mV metadata)
        {
            this.connection = connection;
            this.metadata = metadata;

            ud converter = ud.bkn;
            if (metadata is Ow)
            {
                converter = ((Ow)metadata).wK();
            }
            this.builder = new COO(metadata, this.connection.a(), converter);
        }

        /// <summary>
        /// Same as Dm with an empty value set.
        /// </summary>
        public void Ds(mi command, Kzd statement)
        {
            this.Dm(command, statement, new GCX());
        }

        /// <summary>
        /// When settings deu is on, a Csi gathers the parameter slots for this statement and is
        /// stored beside its text. Otherwise only text is queued and the parameters list does not
        /// grow. A build failure is reported through connection.mf(0, ...) and the statement is not
        /// queued.
        /// </summary>
        public void Dm(mi command, Kzd statement, GCX values)
        {
            try
            {
                Csi statementParameters = null;
                if (connection.a().deu)
                {
                    statementParameters = new Csi();
                    this.queries.Add(this.builder.S(statement, values, statementParameters));
                    this.parameters.Add(statementParameters);
                }
                else
                {
                    this.queries.Add(this.builder.S(statement, values, null));
                }
            }
            catch (Exception ex)
            {
                this.connection.mf(0, HG.Tk(ex));
                return;
            }
        }

        /// <summary>
        /// Empties the queue and forgets the results and errors of the last run.
        /// </summary>
        public void ps()
        {
            this.queries.Clear();
            this.parameters.Clear();
            this.results = null;
            this.errors = null;
        }

        /// <summary>
        /// Runs every queued query in one connection.F call, so each query gets the same outcome.
        /// On a CqX failure every slot gets status 0 and the same ad error, and the failure is also
        /// reported through mf. Otherwise every slot gets 1. For example, three queries and a
        /// failure give {0,0,0}.
        /// </summary>
        public int[] pZ()
        {
            this.results = null;
            this.results = new int[this.queries.mB()];
            this.errors = null;
            this.errors = new ad[this.queries.mB()];
            Ciz outcome = this.connection.F(this.queries, this.parameters);
            int status = 0;
            ad error = null;
            if (outcome is CqX)
            {
                CqX failure = (CqX)outcome;
                error = new ad(string.Concat(failure.P()), failure.k());
                this.connection.mf(0, CXs.W("Batch Query Error, {0}, {1}.", new object[2]
                {
                    failure.P(),
                    failure.k()
                }));
            }
            else
            {
                status = 1;
            }

            // Called for both failure and success, before the per-query arrays are filled.
            outcome.q();
            for (int i = 0; i < this.queries.mB(); i++)
            {
                this.results[i] = status;
                this.errors[i] = error;
            }

            return this.results;
        }

        /// <summary>
        /// Status from the last pZ, or 0 when no batch has run or the index is past the end.
        /// </summary>
        public int re(int index)
        {
            int r;
            if (this.results != null && index < this.results.Length)
            {
                r = this.results[index];
            }
            else
            {
                r = 0;
            }

            return r;
        }

        /// <summary>
        /// Error from the last pZ, or null when none exists or the index is past the end.
        /// </summary>
        public System.Exception rA(int index)
        {
            System.Exception r;
            if (this.errors != null && index < this.errors.Length)
            {
                r = this.errors[index];
            }
            else
            {
                r = null;
            }

            return r;
        }

        /// <summary>
        /// Number of queued queries, counted even before pZ runs.
        /// </summary>
        public int rx()
        {
            int r = this.queries.mB();
            return r;
        }

        public void DZ(string str, string prop)
        {
        }
    }

    /// <summary>
    /// Renders a statement and its values as SQL text, caching insert prefixes.
    /// </summary>
    internal sealed class COO
    {
        /// <summary>
        /// Cache entry: V is the query, f the "INSERT INTO table(cols)" prefix, and i the COq.X
        /// type code for each target column in order.
        /// </summary>
        internal sealed class Qy
        {
            public Kzd V;
            public string f;
            public int[] i = new int[0];
        }

        private readonly mV metadata;
        private readonly CXd settings;
        private readonly ud converter;
        /// <summary>
        /// Keyed by the query text j(), so statements with the same text share one prefix and one
        /// type list.
        /// </summary>
        private readonly Gtt<string, Qy> inserts = new Gtt<string, Qy>();
        public COO(mV metadata, CXd settings, ud converter)
        {
            this.metadata = metadata;
            this.settings = settings;
            this.converter = converter;
        }

        public string S(Kzd query, GCX values, Csi parameters)
        {
            string result;
            // Fast path only when O() equals Gli.bDW and the value count equals the target's
            // column count. That count check makes sure FormatValues never reads past the cached
            // type list.
            if (query.O() == Gli.bDW && values != null && values.n() == query.sp().QA().n())
            {
                if (this.inserts.ContainsKey(query.j()))
                {
                    Qy cached = this.inserts.F(query.j());
                    result = cached.f + " VALUES(" + COO.FormatValues(values, this.converter, cached.i, parameters) + ")";
                }
                else
                {
                    Qy insert = new Qy();
                    insert.V = query;
                    CbO columnList = new CbO();
                    Kuw target = query.sp();
                    insert.i = new int[target.QA().n()];
                    // Metadata for the target table is fetched only the first time a query text is
                    // seen.
                    ya tableColumns = new ya(this.metadata.pe(null, target.Qe().G(), target.L()));
                    for (int k = 0; k < target.QA().n(); k++)
                    {
                        Ksz column = target.QA().M(k);
                        if (columnList.W() > 0)
                        {
                            columnList.iN(",");
                        }

                        // When settings.P is set, column names are wrapped in double quotes. Table
                        // and schema are quoted the same way below.
                        if (this.settings.P)
                        {
                            columnList.iN("\"").iN(column.M()).iN("\"");
                        }
                        else
                        {
                            columnList.iN(column.M());
                        }

                        // Each type code is stored at the column's position, which is the same
                        // position as its value in FormatValues.
                        GGw info = tableColumns.q(column.M());
                        int type = COq.X(info.u());
                        insert.i[k] = type;
                    }

                    GlK table = target.Qe();
                    string text = "";
                    // The schema and its dot are written only when G() is not empty. Example with
                    // P set, schema s, table t and columns a,b: INSERT INTO "s"."t"("a","b").
                    if (!HG.WU(table.G()))
                    {
                        if (this.settings.P)
                        {
                            text = text + "\"" + table.G() + "\".";
                        }
                        else
                        {
                            text = text + table.G() + ".";
                        }
                    }

                    if (!HG.WU(table.k()))
                    {
                        if (this.settings.P)
                        {
                            text = text + "\"" + table.k() + "\"";
                        }
                        else
                        {
                            text += table.k();
                        }
                    }

                    insert.f = "INSERT INTO " + text + "(" + columnList.ToString() + ")";
                    // Caching after the first build lets later calls with the same text skip the
                    // metadata lookup.
                    this.inserts.n(query.j(), insert);
                    result = insert.f + " VALUES(" + COO.FormatValues(values, this.converter, insert.i, parameters) + ")";
                }
            }
            else
            {
                // With a parsed tree, the values are bound into the tree and it is rebuilt against
                // the metadata. Without one, the values are substituted into the text and the
                // result is wrapped in a new Kzd with the same O().
                if (query.q() != null)
                {
                    qK.h(query, values, new GCs(Ciu.dea.W((GGu)132, Gld.A.m), Ciu.dea.W((GGu)132, GCi.m.f), null, null));
                    query = CqH.q(query, this.metadata);
                }
                else
                {
                    string sql = qK.S(query.j(), values);
                    query = new Kzd(sql, null, query.O());
                }

                // When deu is on, a visitor collects the markers in the tree and one unset
                // parameter is added per marker before rendering through CqH.M. Dm creates the Csi
                // whenever deu is set, so parameters is not null here.
                if (this.settings.deu && query.q() != null)
                {
                    Kyb<Ksu> markers = new Kyb<Ksu>();
                    CqP visitor = new CqP(markers, new Cqm());
                    query.q().mt(visitor);
                    KyH<Ksu> enumerator = markers.q();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            Ksu current = enumerator.Current;
                            parameters.X(null, UnsetValue.c, -1);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    result = CqH.M(query.q(), query.j(), this.settings.P, false, true);
                }
                else
                {
                    result = CqH.P(query.q(), query.j(), this.settings.P, false);
                }
            }

            return result;
        }

        /// <summary>
        /// Joins the values with ", ". A null value becomes "?" plus an unset parameter when
        /// parameters is given, and NULL otherwise. types[k] must line up with value k.
        /// </summary>
        private static string FormatValues(GCX values, ud converter, int[] types, Csi parameters)
        {
            CbO builder = new CbO();
            for (int k = 0; k < values.n(); k++)
            {
                GCi item = values.M(k);
                if (builder.W() > 0)
                {
                    builder.iN(", ");
                }

                int type = types[k];
                object data = item.M();
                if (null == data)
                {
                    if (parameters != null)
                    {
                        parameters.X(null, UnsetValue.c, -1);
                        builder.iN("?");
                    }
                    else
                    {
                        builder.iN("NULL");
                    }
                }
                else
                {
                    string text = null;
                    // Codes 17 and 18 cast the value to aN and format it with converter.lx using
                    // an empty pattern. Every other value goes through converter.ep.
                    if (type == 17)
                    {
                        aN date = (aN)data;
                        text = converter.lx(date, "");
                    }
                    else if (type == 18)
                    {
                        aN date = (aN)data;
                        text = converter.lx(date, "");
                    }
                    else
                    {
                        text = converter.ep(data);
                    }

                    // The listed codes are written unquoted. Codes 11, 17 and 18 are wrapped in
                    // single quotes with no escaping. Every other code is quoted and escaped
                    // below.
                    switch (type)
                    {
                        case 2:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 12:
                        case 14:
                        case 15:
                        case 32:
                        case 33:
                        case 34:
                        case 48:
                        case 49:
                            builder.iN(text);
                            break;
                        case 11:
                        case 17:
                        case 18:
                            builder.iN("'").iN(text).iN("'");
                            break;
                        case 3:
                        case 10:
                        case 13:
                        case 16:
                        default:
                            {
                                // Doubles each backslash and each single quote. For example,
                                // it's\x becomes 'it''s\\x'.
                                CbO literal = new CbO("'");
                                for (int pos = 0; pos < text.Length; pos++)
                                {
                                    char ch = text[pos];
                                    if (ch == '\\')
                                    {
                                        literal.iN('\\');
                                    }
                                    else if (ch == '\'')
                                    {
                                        literal.iN('\'');
                                    }

                                    literal.iN(ch);
                                }

                                literal.iN("'");
                                builder.iN(literal.ToString());
                                break;
                            }
                    }
                }
            }

            string result = builder.ToString();
            return result;
        }
    }
}
