/*
 * Holds the setup and helpers shared by the operations. Initialize ties a request context to the
 * connection settings and fills RequestParams and Connection, which the subclasses then read to
 * build URLs. PrepareQuery turns the context's statement into a QueryBuilder that carries table
 * metadata and annotations. BuildJsonBody turns value clauses into a JSON request body. The fields
 * at the end hold this per-request state between those steps.
 */
using System;

namespace App.Keyed
{
    internal class OperationBase
    {
        /// <summary>
        /// Pattern used to rewrite date values for request bodies and filters; it has three
        /// fractional-second digits and no zone designator.
        /// </summary>
        public static readonly string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";

        /// <summary>
        /// These annotation keys link the operations. ListTablesOperation writes HREF and
        /// KEYCOLUMNNAME, DescribeTableOperation writes QUERYABLE and PATHPARAMETER, and
        /// QueryBuilder reads the last two to decide whether a value goes into the path, the query
        /// string or the body.
        /// </summary>
        public static readonly string HrefAnnotation = "OTHER:HREF";
        public static readonly string PathParameterAnnotation = "OTHER:PATHPARAMETER";
        public static readonly string KeyColumnAnnotation = "OTHER:KEYCOLUMNNAME";
        public static readonly string QueryableAnnotation = "OTHER:QUERYABLE";
         
        /// <summary>
        /// Name, href and key column of one catalog table.
        /// </summary>
        public sealed class TableEntry
        {
            public string Name = null;
            public string Href = null;
            public string KeyColumn = null;
            public TableEntry(
                String name, 
                String href, 
                String keyColumn)
            {
                this.Name = name;
                this.Href = href;
                this.KeyColumn = keyColumn;
            }
        }

        /// <summary>
        /// RequestParams and Connection are assigned before ApplyConnectionProperties, which reads
        /// from Connection and writes into RequestParams, so the order cannot change.
        /// </summary>
        protected internal void Initialize(RequestContext c)
        {
            this.Context = c;
            RequestParams = c.Ky();

            StringSplitter.RH(c.KH(), RequestParams, false);

            Connection = (ConnectionInfo)c.SK("connection");
            ConnectionSetup.ApplyConnectionProperties(c, RequestParams, Connection);
        }

        /// <summary>
        /// The statement's table name drives two lookups: column metadata through CreateQuery, and
        /// the table with its annotations through FindTableByName. Both must be set on the
        /// QueryBuilder before ParseStatement, which uses them to resolve columns and the href.
        /// </summary>
        protected internal void PrepareQuery(RequestContext c)
        {
            Statement = (BatchRequest)c.SK("query");
            string tableName = Statement.b().Y();


            Query = new QueryBuilder();
            Query.SetTableMetadata(CreateQuery(c, tableName));
            Query.SetTable(FindTableByName(c, tableName));
            Query.ParseStatement(Statement.b());
        }

        #region Helper Methods
        /// <summary>
        /// Each clause becomes one entry under "/JSON/" plus the column's name. Its value is
        /// formatted by FormatValue, and its kind is chosen by GetJsonType from the same column
        /// type code.
        /// </summary>
        public String BuildJsonBody(ParameterList<QueryBuilder.FilterClause> values)
        {
            PayloadBuilder jSONObject = new PayloadBuilder();

            for (int i = 0; i < values.O(); i++)
            {
                QueryBuilder.FilterClause param = values.Ma(i);
                String name = param.Column.j();
                String value = FormatValue(param.Value, param.Column.m());
                int type = GetJsonType(param.Column.m());

                jSONObject.X("/JSON/" + name, value, type);
            }
            return jSONObject.ToString();
        }

        /// <summary>
        /// Code 3 is the same code FormatValue turns into the text true or false. Codes 7, 8, 15
        /// and 11 share one kind, and every other code gets KH.X.
        /// </summary>
        private int GetJsonType(int type)
        {
            if (type == 3)
            {
                return KH.beg;
            }

            if (type == 7 || type == 8 || type == 15 || type == 11)
            {
                return KH.M;
            }

            return KH.X;
        }

        /// <summary>
        /// For code 5, the value is passed through DateFormatter and rewritten with DateTimeFormat.
        /// Code 3 becomes "true" or "false" from StringSplitter.R with false as its second
        /// argument. Every other code leaves the value unchanged.
        /// </summary>
        private String FormatValue(String s, int type)
        {
            if (type == 5)
            {
                s = DateFormatter.W(s).A(OperationBase.DateTimeFormat);
            }
            else if (type == 3)
            {
                s = StringSplitter.R(s, false) ? "true" : "false";
            }
            return s;

        }
        #endregion




        public static ColumnSet CreateQuery(RequestContext c, String tableName)
        {
            var table = ConnectorUtils.p(c, tableName);
            return table;
        }

        /// <summary>
        /// Scans the connection's table list for the requested name, turning any exception from
        /// fetching that list into a ConnectorException tagged ListTables.
        /// </summary>
        protected internal static ColumnInfo2 FindTableByName(RequestContext c, String tableName)
        {
            ConnectionInfo o = (ConnectionInfo)c.SK("connection");
            ColumnInfo2[] rgTables = null;

            try
            {
                rgTables = o.Ni(o.yN(), o.yL());
            }
            catch (System.Exception e)
            {
                throw new ConnectorException("ListTables", StringSplitter.vP(e));
            }

            for (int i = 0; i < rgTables.Length; i++)
            {
                if (StringSplitter.WS(rgTables[i].q(), tableName))
                {

                    ColumnInfo2 table = rgTables[i];
                    // When StringSplitter.lt is false for the current annotation, the href is
                    // reset to the connection's hosturl followed by the context's "href" value.
                    // The key column is likewise reset from "keycolumnname".
                    if (!StringSplitter.lt(table.R(HrefAnnotation)))
                    {
                        table.r.h(HrefAnnotation, o.yi("hosturl") + c.SG("href"));
                    }
                    if (!StringSplitter.lt(table.R(KeyColumnAnnotation)))
                    {
                        table.r.h(KeyColumnAnnotation, c.SG("keycolumnname"));
                    }

                    
                    return table;
                }
            }

            // Reached when no table matches, including when the list is empty.
            throw ErrorMessages.CreateException("ListTables", "Unable to find a table that matches {0}.", tableName);
        }

        /// <summary>
        /// RequestParams collects the settings each operation hands to the reader, such as url,
        /// requesttype and repeatElementXpath.
        /// </summary>
        protected internal FilterItem RequestParams = null;
        protected internal ConnectionInfo Connection = null;
        protected internal FilterItem OutputParams = null;
        protected internal RequestContext Context = null;
        protected internal QueryBuilder Query = null;
        protected internal BatchRequest Statement = null;
    }
}
