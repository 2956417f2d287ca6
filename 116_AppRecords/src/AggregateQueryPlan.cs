/*
 * Builds a data reader for an aggregate query over one collection. CreatePlan makes two passes
 * over the source columns. The first pass feeds a projection built from every column. The second
 * builds a grouping list in which MIN, MAX and SUM are replaced by their argument, and COUNT,
 * COUNT_DISTINCT and AVG are dropped. Keys resolved from that grouping give headers to the
 * matching columns. AVG and COUNT columns get fixed double and integer headers instead. The
 * headers, the request and the projection then go into the returned cursor.
 */
using System;

namespace App.Records {
    internal sealed class AggregateQueryPlan : StatementHandlerBase {
        protected internal AggregateQueryPlan(IConnectionContext context, Session session, PlanNode node, CommandParameters parameters) : base(context, session, node, parameters) {
        }

        protected internal override DataReader CreatePlan() {
            this.Materializer = new ScanBuilder(this.Config, this.Settings);
            this.Request = new OperationRequest(this.CollectionName, CollectionInfo.Root, this.Settings.Options);
            // -1 is the same value SimpleQueryPlan treats as no limit set, so the aggregate
            // request is not capped here.
            this.Request.Limit = -1;

            CollectionLookup lookup;
            // flag is true for servers older than 3.5, which then read from ".result". For
            // example, 3.4 gives Major 3 and Minor 4, so flag is true. Version 3.6 or 4.0 gives
            // false and reads ".cursor.firstBatch".
            bool flag = this.Settings.ServerVersion.Major < 3
                || (this.Settings.ServerVersion.Major == 3 && this.Settings.ServerVersion.Minor < 5);
            if(!flag) {
                lookup = CollectionLookup.Parse(new ConnectionTarget(CollectionInfo.Root + ".cursor.firstBatch"));
            } else {
                lookup = CollectionLookup.Parse(new ConnectionTarget(CollectionInfo.Root + ".result"));
            }
            // This one GroupingSpec has its columns set twice: first to the projection list, which
            // is analyzed below, then to the grouping list used for key resolution.
            GroupingSpec filter = new GroupingSpec((NullSource)null);

            ResultSet<IRootStage> list = new ResultSet<IRootStage>();

            var columns = this.Source.GetColumns().GetEnumerator();
            // The enumerator is disposed in finally, so it is released even if building an item
            // throws.
            try {
                while(columns.MoveNext()) {
                    var column = columns.Current;

                    IRootStage item;
                    if(column.IsAliased()) {
                        item = new ExpressionItem(column.GetAlias());
                    } else {
                        // A column without an alias is named by combining its alias and name with
                        // "," and the first path separator, then joining the parts with "_".
                        FieldName fieldName = FieldName.Create(column.GetAlias(), column.GetName(), ",", this.Settings.PathSeparators[0]);
                        item = new ExpressionItem(FieldName.Join(fieldName, "_"));
                    }
                    list.Add(item);
                }
            } finally {
                if(columns != null) {
                    ((System.IDisposable)columns).Dispose();
                }
            }

            filter.SetColumns(list);
            filter.SetTable(this.Source.GetTable());

            // The analysis is taken while the filter still holds the full projection list.
            // Replacing the columns later does not change the projection.
            ClauseAnalyzer analysis = ClauseAnalyzer.Analyze(filter);

            this.Projection = new FieldSource(this.Settings, lookup.Path, analysis.Fields, analysis.Expressions);

            // Filter and sort come from the original Source, not from the rebuilt GroupingSpec.
            this.Materializer.Prepare(this.Source);
            this.Request.Filter = this.Materializer.GetFilter();
            this.Request.Sort = this.Materializer.GetSort();

            this.Selector = new AggregateProjector(this.Session, this.Config.GetCatalog());
            ResultSet<IRootStage> groupList = new ResultSet<IRootStage>();

            var groupColumns = this.Source.GetColumns().GetEnumerator();
            try {
                while(groupColumns.MoveNext()) {
                    var column = groupColumns.Current;

                    var groupColumn = column;
                    // Only DocumentStage columns named by a handled aggregate are rewritten. Every
                    // other column passes into the grouping list unchanged.
                    if(column is DocumentStage) {
                        DocumentStage stage = (DocumentStage)column;
                        if(DataHelper.EqualsIgnoreCase("MIN", column.GetName()) || DataHelper.EqualsIgnoreCase("MAX", column.GetName()) || DataHelper.EqualsIgnoreCase("SUM", column.GetName())) {
                            var subColumn = ((IRootStage)stage.GetArguments().Get(0));
                            // For example, MAX(price) aliased "top" becomes an expression item
                            // named "price" with alias "top". The key lookup below relies on this
                            // pairing.
                            groupColumn = new ExpressionItem(subColumn.GetName(), stage.GetAlias());
                        } else if(DataHelper.EqualsIgnoreCase("COUNT", column.GetName()) || DataHelper.EqualsIgnoreCase("COUNT_DISTINCT", column.GetName())) {
                            // COUNT and COUNT_DISTINCT are left out of key resolution; their
                            // headers are built with a fixed type further down.
                            groupColumn = null;
                        } else if(DataHelper.EqualsIgnoreCase("AVG", column.GetName())) {
                            groupColumn = null;
                        }
                    }
                    if(groupColumn != null) {
                        groupList.Add(groupColumn);
                    }
                }
            } finally {
                if(groupColumns != null) {
                    ((System.IDisposable)groupColumns).Dispose();
                }
            }

            filter.SetColumns(groupList);

            KeyInfo[] keys = new KeyInfo[0];
            // With an empty grouping list, ResolveKeys is skipped and keys stays empty. Every
            // later key search then falls back to a header made from the column's name and alias.
            if(groupList.Count() > 0) {
                keys = this.Selector.ResolveKeys(this.CollectionName, filter);
            }


            // There is one header per source column, in source order. j is both the array index
            // and the position passed to each KeyInfo.
            KeyInfo[] headers = new KeyInfo[this.Source.GetColumns().Count()];
            for(int j = 0; j < headers.Length; j++) {
                var column = this.Source.GetColumns().Get(j);
                KeyInfo header;
                if(DataHelper.EqualsIgnoreCase("AVG", column.GetName()) && column is DocumentStage) {
                    // The sizes come from type code 8, the same code passed to KeyInfo together
                    // with the "double" type name.
                    int[] sizes = TypeInfoProvider.GetTypeSizes(8, null, null);
                    header = new KeyInfo(j, column.GetName(), this.Config.GetCatalog(), this.CollectionName, this.Source.GetSchema(), this.Source.GetTable().GetName(), column.GetName(), column.GetAlias(), 8, sizes[0], sizes[1], sizes[2], "double", false, false, false, false, true, false, false, (string)null, (string)null, (ConnectionSettings)null);
                    headers[j] = header;
                } else if((DataHelper.EqualsIgnoreCase("COUNT", column.GetName()) || DataHelper.EqualsIgnoreCase("COUNT_DISTINCT", column.GetName())) && column is DocumentStage) {
                    int[] sizes = TypeInfoProvider.GetTypeSizes(11, null, null);
                    header = new KeyInfo(j, column.GetName(), this.Config.GetCatalog(), this.CollectionName, this.Source.GetSchema(), this.Source.GetTable().GetName(), column.GetName(), column.GetAlias(), 11, sizes[0], sizes[1], sizes[2], "integer", false, false, false, false, true, false, false, (string)null, (string)null, (ConnectionSettings)null);
                    headers[j] = header;
                } else if((DataHelper.EqualsIgnoreCase("MIN", column.GetName()) || DataHelper.EqualsIgnoreCase("MAX", column.GetName()) || DataHelper.EqualsIgnoreCase("SUM", column.GetName())) && column is DocumentStage) {
                    // MIN, MAX and SUM must match a key on both fields: the argument name against
                    // the key's column name, and the alias against the key's name. This mirrors
                    // the renaming done in the grouping pass.
                    var subColumn = ((IRootStage)((DocumentStage)column).GetArguments().Get(0));
                    KeyInfo fieldHeader = null;
                    var candidates = keys;
                    for(int k = 0; k < candidates.Length; k++) {
                        var headerKey = candidates[k];
                        if(DataHelper.EqualsIgnoreCase(subColumn.GetName(), headerKey.GetColumnName()) && DataHelper.EqualsIgnoreCase(column.GetAlias(), headerKey.GetName())) {
                            fieldHeader = headerKey;
                            break;
                        }
                    }
                    if(fieldHeader != null) {
                        headers[j] = new KeyInfo(j, fieldHeader);
                    } else {
                        // If no key matches, a header is built from the column's own name and
                        // alias so that the position is still filled.
                        headers[j] = new KeyInfo(j, new KeyInfo(column.GetName(), column.GetAlias()));
                    }
                } else {
                    // Any other column is matched against the keys by alias alone, and the first
                    // match wins.
                    KeyInfo fieldHeader = null;
                    var candidates = keys;
                    for(int k = 0; k < candidates.Length; k++) {
                        var headerKey = candidates[k];
                        if(DataHelper.EqualsIgnoreCase(column.GetAlias(), headerKey.GetName())) {
                            fieldHeader = headerKey;
                            break;
                        }
                    }
                    if(fieldHeader != null) {
                        headers[j] = new KeyInfo(j, fieldHeader);
                    } else {
                        headers[j] = new KeyInfo(j, new KeyInfo(column.GetName(), column.GetAlias()));
                    }
                }
            }

            var dataReader = new PlanCursor(headers, new PlanRuntime(this.Session, this.Request, this.Projection), this.Config);

            return dataReader;
        }

    }
}
