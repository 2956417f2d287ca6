using System;
using System.Collections.Generic;

namespace ljo230d
{
    /// <summary>
    /// Resolves table names against the catalog, recursively for subqueries, joins and statements
    /// that contain queries.
    /// </summary>
    internal sealed class CBB : CHJ
    {
        public CBB(CHJ parent, IList<Exception> errors) : base(parent, errors)
        {
        }

        public override void tv(CQS query, zI context)
        {
            if (query is CoN)
            {
                if (query is CoS)
                {
                    // Row constructors.
                    this.tv(((CoS)query).K(), context);
                    this.tv(((CoS)query).e(), context);
                    return;
                }

                CoI statement = (CoI)query;
                query.kp(new CBt(this, cpf, context));

                // Without a context there is no catalog to resolve names against.
                if (context == null)
                {
                    return;
                }

                Col table = statement.Wn();
                if (table == null || table.eU())
                {
                    return;
                }

                table = ResolveTable(table, context);

                Ctz join = table.o();
                while (join != null)
                {
                    Col joined = ResolveTable(join.e(), context);
                    if (!ReferenceEquals(joined, join.e()))
                    {
                        // A join is rebuilt only when its table resolved to a new instance.
                        table = CBG.P(table, join, new Ctz(join.P(), joined, join.r(), join.d(), join.g()));
                    }

                    join = joined.o();
                }

                statement.kq(table);
            }
            else if (query is Cto || query is Coa || query is CtJ)
            {
                // Resolve the table of the statement.
                if (context != null)
                {
                    query.kq(ResolveTable(query.Wn(), context));
                }

                CoN inner;
                if (query is Cto)
                {
                    inner = ((Cto)query).g();
                }
                else if (query is Coa)
                {
                    inner = ((Coa)query).K();
                }
                else
                {
                    inner = ((CtJ)query).x();
                }

                if (inner != null)
                {
                    // Resolve the tables of the query within the statement.
                    this.tv(inner, context);
                }
            }
        }

        private Col ResolveTable(Col table, zI context)
        {
            // A table with a nested query is resolved by normalizing a wrapper select over it,
            // then keeping the rewritten table under the same alias and joins.
            if (table.eg())
            {
                CoI wrapper = new CoI((EF)null);
                wrapper.kq(table.N());
                wrapper.kE(new CQa<CQx>());
                this.tv(wrapper, context);

                if (!ReferenceEquals(table.N(), wrapper.Wn()))
                {
                    table = new Col((string)null, (string)null, (string)null, table.J(), table.o(), wrapper.Wn(), (CoN)null, (CoP)null);
                }

                return table;
            }

            // Catalog lookup is done only for tables that are not subqueries and lack either part
            // checked by e() or g().
            if (!table.ey() && !(table.e() != null && table.g() != null))
            {
                uCl match = FindTable(table, context);
                if (match != null)
                {
                    table = new Col(match.L(), match.m(), table.U(), table.J(), table.o());
                }
            }

            return table;
        }

        /// <summary>
        /// Gets the table with the schema and name of the given table. Null if the table is not found.
        /// </summary>
        /// <param name="table">The table whose name is being searched for.</param>
        /// <param name="context">The context.</param>
        private static uCl FindTable(Col table, zI context)
        {
            // The first lookup wins; the second lookup runs only when the first finds nothing.
            uCl match = GetSingleMatch(table, context.pu(table.e(), table.g(), table.U()));
            if (match != null)
            {
                return match;
            }

            return GetSingleMatch(table, context.pI(table.e(), table.g(), table.U()));
        }

        /// <summary>
        /// Returns the only table in the matches. Throws a table ambiguity exception if there
        /// is more than one table. Null if there is none.
        /// </summary>
        /// <param name="table">The table whose name is being searched for.</param>
        /// <param name="matches">List of tables to look in.</param>
        private static uCl GetSingleMatch(Col table, uCl[] matches)
        {
            // More than one match throws rather than picking one.
            if (matches != null && matches.Length > 1)
            {
                string name = "Table Ambiguous Exception";

                string message = "Table '{0}' is ambiguous.";

                object[] arguments = new object[1];
                arguments[0] = table.d();

                throw CWK.P(name, message, arguments);
            }

            if (matches != null && matches.Length == 1)
            {
                return matches[0];
            }

            return null;
        }
    }
}
