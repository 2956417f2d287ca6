/*
 * Runs a query and copies its rows into a target table addressed by a URL-style string. Bind takes
 * the target from k.Y() and picks the first non-empty value among its URL and three table names.
 * It splits that value at "://" into a scheme and a connection string, and when a scheme exists it
 * rebuilds k in the dialect given by H.pS. Build executes the base statement and opens an export
 * provider that accepts only "csv". It then creates the table from the result's columns, pushes
 * every row through one insert session, and returns a statement holding the summed affected count.
 * Without a scheme, Build returns the base statement unchanged.
 */
using System;

namespace QuickBooksAdapter
{
    internal sealed class ExportQueryBuilder : CachedQueryBuilder
    {
        private TableMeta targetTable;
        private string targetUrl;
        /// <summary>
        /// exportScheme and exportConnection stay null unless SplitUrl finds "://"; a null scheme
        /// is what sends Build down the pass-through path.
        /// </summary>
        private string exportScheme;
        private string exportConnection;

        public ExportQueryBuilder()
        {
        }

        protected internal override void Bind()
        {
            FME target = k.Y();
            targetTable = target.u();
            targetUrl = target.W();
            string url = targetUrl;
            TableMeta table = targetTable;
            if (StringHelper2.No(url))
            {
                url = table.eL();
            }
            if (StringHelper2.No(url))
            {
                url = table.ee();
            }
            if (StringHelper2.No(url))
            {
                url = table.eT();
            }
            string[] parts = SplitUrl(url);
            // Only a two-part split is taken; otherwise the scheme keeps its previous value.
            if (parts != null && parts.Length == 2)
            {
                exportScheme = parts[0];
                exportConnection = parts[1];
            }
            if (!StringHelper2.No(exportScheme))
            {
                // A null setting uses "Sqlite", a KME instance is passed on as the dialect object,
                // and any other value is cast to string.
                object dialect = H.pS((Fzj)42);
                if (dialect == null)
                {
                    k = QuerySource.l(QueryDefinition.l("Sqlite").wO(target.E()));
                }
                else if (dialect is KME)
                {
                    k = QuerySource.A(QueryDefinition.A((KME)dialect).wO(target.E()), (KME)dialect);
                }
                else
                {
                    k = QuerySource.l(QueryDefinition.l((string)dialect).wO(target.E()));
                }
            }
            // base.Bind runs after k is replaced, so the cached binding works on the rewritten
            // source.
            base.Bind();
        }

        protected internal override void Initialize()
        {
            base.Initialize();
            // Checked after the base initialization: when M is set and H.Sb(FUG.T) is false, the
            // builder refuses the SELECT INTO.
            if (this.M && !H.Sb(FUG.T))
            {
                throw MessageFormatter.t("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "SELECT INTO" });
            }
        }

        protected internal override Statement Build()
        {
            Statement source = base.Build();
            if (StringHelper2.No(exportScheme))
            {
                return source;
            }
            Statement result;
            // The finally block runs source.rG() whether the export completes or throws.
            try
            {
                ConnectionStringPair pair;
                ConnectionStringWriter writer = new ConnectionStringWriter();
                ConnectionStringReader reader = new ConnectionStringReader(exportConnection);
                // Every pair from the URL's connection part is copied first, and OutputBom, from
                // H.XG with default true, is written after them.
                while ((pair = reader.q()) != null)
                {
                    writer.P(pair.w, pair.l);
                }
                writer.P("OutputBom", StringHelper2.Nu(H.XG("OutputBom", true)));
                exportConnection = writer.J();
                QueryPlan plan = CreateExportProvider(exportScheme, exportConnection);
                // Qa() is called before any statement runs on the plan, and Qy() follows the last
                // insert.
                plan.Qa();
                // This single column array drives the CREATE, the INSERT and the parameters, so
                // parameter i always receives source.pb(i) from the same column position.
                ColumnInfo[] columns = source.rX();
                QuerySource create = QuerySource.l(BuildCreateTableSql(targetTable, columns));
                e = J(plan, new EUn(create, 1, (string)null, (string)null));
                Statement created = plan.kZ(e, null, 0);
                // The create statement is finished with rG() before the insert session is opened.
                created.rG();
                QuerySource insert = QuerySource.l(BuildInsertSql(targetTable, columns));
                EUn insertRequest = new EUn(insert, 1, (string)null, (string)null);
                ISessionState session = plan.Qk(insertRequest);
                plan.QM(session);
                EUE parameters = CreateParameters(columns);
                int affected = 0;
                // Each row rebinds every parameter and runs the session once. For example, three
                // rows that each report rH() of 1 give affected = 3.
                while (source.rM())
                {
                    for (int i = 0; i < parameters.m(); i++)
                    {
                        parameters.d(i).J(source.pb(i));
                    }
                    Statement inserted = plan.kZ(session, parameters, 0);
                    affected += inserted.rH();
                    inserted.rG();
                }
                plan.Qy();
                result = new StatementBuilder(H, null).l(affected).s();
            }
            finally
            {
                source.rG();
            }
            return result;
        }

        /// <summary>
        /// Builds one FdC per result column in order: the name from eT(), the d() and ww() values
        /// as text, a SQL type name from GetSqlTypeName, and O from wA().
        /// </summary>
        private static string BuildCreateTableSql(TableMeta table, ColumnInfo[] columns)
        {
            QueryDefinition definition = QueryDefinition.l();
            definition.f(new FAn((KME)null));
            definition.wQ(table);
            ColumnList<FdC> columnDefinitions = new ColumnList<FdC>();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                FdC columnDefinition = new FdC();
                columnDefinition.exv = column.eT();
                // string.Concat on a boxed value gives its text, and an empty string for null.
                columnDefinition.Y = string.Concat((object)column.d());
                columnDefinition.u = string.Concat((object)column.ww());
                columnDefinition.Q = GetSqlTypeName(column.t());
                columnDefinition.O = column.wA();
                columnDefinitions.Add(columnDefinition);
            }
            definition.wl(columnDefinitions);
            return definition.g();
        }

        /// <summary>
        /// Maps column type codes to SQL type names. For example, 11 gives "INT"; a code not
        /// listed, such as 2, falls to "VARCHAR", like 16.
        /// </summary>
        private static string GetSqlTypeName(int type)
        {
            string name;
            switch (type)
            {
                case 16:
                    name = "VARCHAR";
                    break;
                case 11:
                    name = "INT";
                    break;
                case 12:
                    name = "BIGINT";
                    break;
                case 10:
                    name = "SMALLINT";
                    break;
                case 3:
                    name = "BIT";
                    break;
                case 15:
                    name = "FLOAT";
                    break;
                case 8:
                    name = "DOUBLE";
                    break;
                case 7:
                    name = "DECIMAL";
                    break;
                case 6:
                    name = "TIMESTAMP";
                    break;
                case 5:
                    name = "DATE";
                    break;
                case 17:
                    name = "TIME";
                    break;
                case 1:
                    name = "BINARY";
                    break;
                default:
                    name = "VARCHAR";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Builds an insert with one "?" placeholder per column, named by eT(), in the same order
        /// as CreateParameters.
        /// </summary>
        private static string BuildInsertSql(TableMeta table, ColumnInfo[] columns)
        {
            QueryDefinition definition = QueryDefinition.l();
            definition.O((QueryNode)new ReportRequest((KME)null));
            definition.wQ(table);
            ColumnList<ColumnDef> values = new ColumnList<ColumnDef>();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                values.Add(new NameField(column.eT(), (FilterNode)new ValueField("?")));
            }
            // The same values list is handed to both wS and wb.
            definition.wS(values);
            definition.wb(values);
            return definition.g();
        }

        private static EUE CreateParameters(ColumnInfo[] columns)
        {
            EUE parameters = new EUE();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                // Parameters start with a null value and take each column's name and type code;
                // Build fills the values row by row.
                parameters.Add(new EUF(column.eT(), column.t(), (object)null));
            }
            return parameters;
        }

        private static QueryPlan CreateExportProvider(string scheme, string connectionString)
        {
            ConnectionInfo connection = new Kwl("Data Export Provider");
            // The whole connection string is stored under "_connection" before its pairs are added
            // one by one.
            connection.Xo("_connection", connectionString);
            ConnectionStringReader reader = new ConnectionStringReader(connectionString);
            while (true)
            {
                try
                {
                    ConnectionStringPair pair = reader.q();
                    if (pair == null)
                    {
                        break;
                    }
                    connection.Xo(pair.S, pair.l);
                }
                catch (Exception)
                {
                    // A parse failure stops reading but keeps the pairs already added.
                    break;
                }
            }
            // The scheme is checked only after the connection is filled; any scheme other than
            // "csv" throws QbException.
            if (!StringHelper.O(scheme, "csv"))
            {
                throw new QbException("", MessageFormatter.l("Invalid database URL: '{0}'", new object[] { scheme }));
            }
            return new FFH(connection, null);
        }

        private static string[] SplitUrl(string url)
        {
            if (url != null)
            {
                string lower = url.ToLower();
                // The search runs on a lowercased copy, but both parts are cut from the original
                // url, so their case is kept.
                int index = lower.IndexOf("://");
                if (index > -1)
                {
                    return new string[] { StringHelper.g(url, 0, index), StringHelper.g(url, index + 3, url.Length) };
                }
            }
            return null;
        }
    }
}
