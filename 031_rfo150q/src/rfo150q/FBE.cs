/*
 * Builds a SOQL SELECT statement for the query's table and submits it through dl. The operation is
 * salesforceQuery, or salesforceQueryMore when a rows@next locator is present. The column list is
 * either the SFFields value or, for SELECT *, every column returned by dn with an HH, minus pseudo
 * columns when the connection's pseudocolumns setting is '*=*'. Join settings and the alias
 * mapping are copied into P alongside the statement. This class has no Ie callback, so results are
 * not collected here.
 */
using System;
namespace rfo150q
{
    internal class FBE : FoT, Hs
    {
        public string Pm()
        {
            string info = "";
            return info;
        }
        public void Gm(FDX context)
        {
            this.context = context;
            FAo languageService = (FAo) context.Wj("language.service");
            this.query = languageService.WX("_query");
            FKE connection = languageService.WX("_connection");
            Y(context);
            string selectColumns = this.query.ve("SelectColumns");
            string table = this.query.ve("table");
            string pseudoColumns = connection.ve("pseudocolumns");
            string soql = context.WO("SOQL");
            if (pseudoColumns != null && pseudoColumns.Equals("*=*"))
            {
                allPseudoColumns = true;
            }
            // The inner-join flags are read only for join queries and stay false otherwise.
            isJoin = XGD.M(this.query.ve("isJoin"));
            if (isJoin)
            {
                parentToChildInnerJoin = FvE.Ry(this.query.ve("P2CInnerJoin"), false);
                childToParentInnerJoin = FvE.Ry(this.query.ve("C2PInnerJoin"), false);
            }
            this.P.PS("aliasmapping", this.query.ve("SFAliasMap"));
            // A SELECT * on a join throws FDE before any metadata lookup, because join columns
            // must be named explicitly.
            if (selectColumns.Equals("*"))
            {
                if (isJoin)
                {
                    throw new FDE("salesforceadops.select:invalid_join", "Invalid join query: You must explicitly specify the columns for a join query.");
                }
                selectColumns = "";
                FKE columnsInput = context.Wd();
                FvE.z(connection, columnsInput, false);
                columnsInput.PS("query:table", table);
                columnsInput.PS("connectionobject", connection.ve("connectionobject"));
                FKE[] columns = ((FDU) (object) context).dn((Hs) new HH(), columnsInput);
                // Pseudo columns are dropped only when pseudocolumns is exactly '*=*'. For columns
                // Id, Name and a pseudo column SOQL, the list becomes 'Id, Name'.
                bool skipPseudoColumns = "*=*".Equals(connection.ve("pseudocolumns"));
                foreach (FKE column in columns)
                {
                    string columnName = column.ve("columnName");
                    if (skipPseudoColumns && XGD.M(column.ve("IsPseudoColumn")))
                    {
                        continue;
                    }
                    // A comma and a space go between names, never before the first.
                    if (selectColumns.Length > 0)
                    {
                        selectColumns += ", ";
                    }
                    selectColumns += columnName;
                }
            }
            else
            {
                // Explicit selections use SFFields rather than the raw SelectColumns text.
                selectColumns = this.query.ve("SFFields");
            }
            if (isJoin)
            {
                this.P.PS("IsJoin", "true");
                // string.Concat on a boxed bool yields 'True' or 'False'.
                this.P.PS("IsP2cInnerJoin", string.Concat((object) parentToChildInnerJoin));
                this.P.PS("IsC2pInnerJoin", string.Concat((object) childToParentInnerJoin));
                this.P.PS("JoinTables", this.query.ve("SFJoinTables"));
            }
            else
            {
                this.P.PS("IsJoin", "false");
            }
            string statement = "SELECT " + selectColumns + " FROM " + table;
            // A non-empty SOQL input is appended as given and replaces every clause built below.
            if (!string.IsNullOrEmpty(soql))
            {
                statement = statement + " " + soql;
            }
            else
            {
                string criteria = this.query.ve("SFCriteria");
                string orderBy = this.query.ve("SFOrderBy");
                string groupBy = this.query.ve("GroupBy");
                string limit = this.query.ve("Limit");
                string offset = this.query.ve("Offset");
                // Clauses are appended in the order WHERE, GROUP BY, ORDER BY, LIMIT, OFFSET, each
                // only when non-empty. For example, table Account with columns 'Id, Name',
                // SFCriteria "Name = 'A'" and Limit 10 gives "SELECT Id, Name FROM Account WHERE
                // Name = 'A' LIMIT 10".
                if (!string.IsNullOrEmpty(criteria))
                {
                    statement = statement + " WHERE " + criteria;
                }
                if (!string.IsNullOrEmpty(groupBy))
                {
                    statement = statement + " GROUP BY " + groupBy;
                }
                if (!string.IsNullOrEmpty(orderBy))
                {
                    statement = statement + " ORDER BY " + orderBy;
                }
                if (!string.IsNullOrEmpty(limit))
                {
                    statement = statement + " LIMIT " + limit;
                }
                if (!string.IsNullOrEmpty(offset))
                {
                    statement = statement + " OFFSET " + offset;
                }
            }
            // Every request sets batchsize to 2000.
            this.P.PS("batchsize", "2000");
            this.P.PS("query", statement);
            string operation = "salesforceQuery";
            // A rows@next value continues an earlier query: it is passed as querylocator and
            // switches the operation to salesforceQueryMore.
            if (context.WO("rows@next") != null)
            {
                this.P.PS("querylocator", context.WO("rows@next"));
                operation = "salesforceQueryMore";
            }
            ((FDU) (object) context).dl(FoT.U(operation), this.P);
        }
        private FDX context;
        private bool allPseudoColumns = false;
        /// <summary>
        /// isJoin and the two inner-join flags are set by Gm for the current query.
        /// </summary>
        private bool isJoin = false;
        private bool parentToChildInnerJoin = false;
        private bool childToParentInnerJoin = false;
        /// <summary>
        /// Assigned from the _query object at the start of Gm.
        /// </summary>
        private FKE query = null;
        private FJn<string, string> values = new FJn<string, string>();

        public FBE()
        {
        }
    }
}
