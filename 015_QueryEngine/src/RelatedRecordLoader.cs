/*
 * Before the base load runs, adds filters for related tables to a query request. Comparisons are
 * gathered from the request's filter into the map E, keyed by lower-cased column name. Then, for
 * the main table and each joined table, the loader looks up foreign keys. Unless a key column is
 * already constrained for that table's alias, it fills a dummy SELECT template, parses it, and
 * hands the parsed filter to the request. E is replaced afterwards, so each call starts empty.
 */
using QueryEngine;
using System;

namespace QueryEngine
{
    internal partial class RelatedRecordLoader : MetadataProviderBase
    {
        /// <summary>
        /// When R.EH() holds, related entries are skipped. Otherwise they are added first, so the
        /// base Load sees the extra filters.
        /// </summary>
        public override IResultSet Load(DbCommandRequest request, ParameterList parameters, int mode)
        {
            IResultSet result;
            if (R.EH())
            {
                result = base.Load(request, parameters, mode);
            }
            else
            {
                this.LoadRelatedEntries(request);
                result = base.Load(request, parameters, mode);
            }

            return result;
        }

        public virtual void LoadRelatedEntries(DbCommandRequest request)
        {
            // Only requests whose M().F() is ColumnKind.ed get related filters.
            if (request.M().F() != ColumnKind.ed) {
                return;
            }

            var source = request.M().i();

            // The main table is handled first, then every joined table, each under its own alias.
            // Nothing happens without a main table.
            if (source.vK() != null)
            {
                this.BuildRelatedQuery(request, source.vK().a(), source.vK().p());

                foreach (var condition in source.Pu().S())
                {
                    this.BuildRelatedQuery(request, condition.C().a(), condition.C().p());
                }
            }

            // 呼び出しの度に丁寧にUnsetする
            E = new AliasMap<string, QueryParameter>();

        }

        public virtual void BuildRelatedQuery(DbCommandRequest request, string tableName, string tableAlias)
        {
            // The filter is collected again for each table, so E builds up across tables within
            // one LoadRelatedEntries call.
            var filter = request.M().i().vP();
            if (filter != null)
            {
                this.CollectRelations(filter, tableAlias);
            }

            var keys = this.FindKeys(tableName);

            // With no foreign keys there is nothing to constrain, and the request is left as it
            // is.
            if (keys == null || keys.S() <= 0)
            {
                return;
            }

            bool found = false;

            // The search stops at the first key column that already has a collected condition for
            // this alias.
            foreach (var key in keys.d())
            {
                found = this.IsAlreadyLoaded(tableAlias, key.U);
                if (found == true)
                {
                    break;
                }
            }

            if (found == false)
            {

                // Only the first foreign key shapes the generated filter.
                var keyInfo = keys.PQ(0);

                //Rダミー作成

                TextBuilder builder = new TextBuilder();

                if (StringHelper.Ev(keyInfo.t))
                {
                    builder.Ys("Select * From Dummy {4}");
                }
                else if (keyInfo.C != null && !StringHelper.Ev(R.sR(keyInfo.C)))
                {
                    builder.Ys("Select * From Dummy WHERE {0}.{1} IN ('")
                        .Ys(R.sR(keyInfo.C))
                        .Ys("')");
                }
                else
                {
                    // Each listed value is quoted, and inner quotes are doubled, so O'Neil becomes
                    // 'O''Neil'.
                    if (keyInfo.R != null && keyInfo.R.Length > 0)
                    {
                        builder.Ys("Select * From Dummy WHERE {0}.{1} IN (");

                        for (int index = 0; index < keyInfo.R.Length; index++)
                        {
                            builder.Ys(index == 0 ? "" : ",")
                                .Ys("'" + (keyInfo.R[index] ?? "").Replace("'", "''") + "'");
                        }

                        builder.Ys(")");
                    }
                    else
                    {
                        // Without explicit values, the key is limited to values found in the other
                        // table.
                        builder.Ys("Select * From Dummy WHERE {0}.{1} IN (SELECT {2}.{3} FROM {2} {4})");
                    }
                }

                string template = builder.ToString();

                // The placeholders are {0} alias, {1} key.U, {2} key.t, {3} key.b and {4} the
                // suffix. Example: alias o, U CustId, t Cust, b Id gives "WHERE o.CustId IN
                // (SELECT Cust.Id FROM Cust ...)".
                var queryText = StringHelper.gC(template,
                                    tableAlias,
                                    keyInfo.U,
                                    keyInfo.t,                      // 子
                                    keyInfo.b,                      // 親
                                    StringHelper.mH(keyInfo.a, ""));

                // reduce
                var command = ColumnCheck.n(queryText);

                request.M().U().vJ(command.i().vP());

            }

        }

        /// <summary>
        /// Walks the filter tree and records column-versus-value comparisons into E. Every path
        /// returns false, so the stored entries are the only result.
        /// </summary>
        public virtual bool CollectRelations(ITerm term, string tableAlias)
        {

            if (term is IPairTerm)
            {
                var pair = (IPairTerm)(object)term;

                // When r is set, only INNER pairs are walked into, and other branches are ignored.
                if (r && pair.H() != FilterOperator2.INNER)
                {
                    return false;
                }

                this.CollectRelations(pair.n(), tableAlias);
                this.CollectRelations(pair.r(), tableAlias);
            }
            else if (term is IWrapTerm)
            {
                return this.CollectRelations(((IWrapTerm)(object)term).p(), tableAlias);
            }
            else if (term is ISpanTerm)
            {
                var span = (ISpanTerm)(object)term;

                var kind = span.r();

                // 比較以外
                if (!this.IsSupportedKind(kind))
                {
                    return false;
                }

                // 子と親
                ColumnExpr column = null;
                ITerm valueTerm = null;

                // The column may stand on either side of the comparison, and the other side gives
                // the value.
                if (span.G() is ColumnExpr)
                {
                    column = (ColumnExpr)(object)span.G();
                    valueTerm = span.H();
                }
                else if (span.H() is ColumnExpr)
                {
                    column = (ColumnExpr)(object)span.H();
                    valueTerm = span.G();
                }

                if (column == null || valueTerm == null)
                {
                    return false;
                }

                var parameter = new QueryParameter();

                parameter.SetName(column.C());
                parameter.SetValue(valueTerm.vR().S(null));
                parameter.SetDefinition(column.vl());
                parameter.SetOperator(kind);

                // The lower-cased key lets IsAlreadyLoaded match names whatever their case.
                this.E.j(parameter.GetName().ToLower(), parameter);
            }

            return false;
        }
        public virtual bool IsSupportedKind(ColumnCategory kind)
        {
            // Only IN comparisons are collected, and all other kinds stop the walk at that term.
            bool supported = (kind == ColumnCategory.IN);

            return supported;
        }

        private bool IsAlreadyLoaded(string tableAlias, string columnName)
        {
            var parameter = this.E.U(StringHelper.mH(columnName, "").ToLower());

            if (parameter == null)
            {
                return false;
            }

            // A stored condition counts as loaded for this alias when it has no column definition,
            // or when the definition matches the alias by mK.
            if (parameter.GetDefinition() == null || StringHelper.mK(parameter.GetDefinition().p(), tableAlias) == true)
            {
                return true;
            }

            return false;
        }

        public virtual Off<ForeignKeyInfo> FindKeys(string tableName)
        {
            Off<ForeignKeyInfo> result = null;

            return result;
        }
    }
}
