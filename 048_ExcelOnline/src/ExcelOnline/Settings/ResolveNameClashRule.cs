/*
 * Makes clashing column names in a definition distinct by appending a count. Apply passes the
 * QueryNode to ResolveNames. For an IDefinition, ResolveNames hands the wT() collection and hZ()
 * to RenameDuplicates, then passes the same collection to ps. Other nodes come back untouched, and
 * any exception is recorded in the shared errors list instead of stopping Normalize.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ResolveNameClashRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ResolveNameClashRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.OPTIMIZE_FUTURE_PROVIDER, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            try
            {
                ResolveNames((QueryNode) expression);
            }
            catch (System.Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }

        private static QueryNode ResolveNames(QueryNode node)
        {
            QueryNode result;
            if (node is IDefinition)
            {
                IDefinition definition = (IDefinition) node;
                var columns = definition.wT();
                var having = definition.k();
                var filter = definition.wY();
                var attributes = definition.wh();
                var expressions = definition.wx();
                var items = definition.R();
                var labels = ((IExpression) definition).t();
                var flag = definition.ww();
                var first = definition.u();
                var second = definition.n();
                // RenameDuplicates writes its changes through columns.y, and the same collection
                // object then goes to ps.
                RenameDuplicates(columns, definition.hZ());
                definition.ps(columns);
                result = definition;
            }
            else
            {
                result = node;
            }
            return result;
        }

        /// <summary>
        /// Walks the entries from the last index down to zero. For each eligible entry it counts
        /// how many other entries share its name and qualify as the same column; a non-zero count
        /// renames the entry to its name followed by that count. A null collection returns at once.
        /// </summary>
        private static void RenameDuplicates(ColumnCollection<ColumnEntry> columns, SelectItem source)
        {
            if ((columns == null))
            {
                return;
            }
            var index = columns.C() - 1;
            while (index >= 0)
            {
                var entry = columns.d(index);
                // Only INamedParameter entries that are not IArrayAccess, and IAggregateFunction
                // entries, can be renamed. Entries of any other type are left alone but can still
                // count as a match for these.
                if (((entry is INamedParameter && !(entry is IArrayAccess)) || entry is IAggregateFunction))
                {
                    string name = entry.H();
                    var count = 0;
                    if (name != null)
                    {
                        // Every other position is scanned, skipping the entry itself. An entry
                        // whose name is null keeps a count of 0 and is never renamed.
                        for (var i = 0; i < columns.C(); i++)
                        {
                            var other = columns.d(i);
                            if (i == index)
                            {
                                continue;
                            }

                            if (other.H() != null)
                            {
                                var same = false;
                                // Names are compared with string Equals, so case matters. The
                                // qualifiers then decide: when both wO() are present, their u()
                                // values go to NameUtil.k; when only one is present, its u() is
                                // compared with source.u(); when neither is present, the entries
                                // count as the same.
                                if (name.Equals(other.H()))
                                {
                                    if (other.wO() != null && entry.wO() != null)
                                    {
                                        string left = other.wO().u();
                                        string right = entry.wO().u();
                                        if (NameUtil.k(left, right))
                                        {
                                            same = true;
                                        }
                                    }
                                    else if (other.wO() != null)
                                    {
                                        string left = other.wO().u();
                                        string right = source.u();
                                        if (NameUtil.k(left, right))
                                        {
                                            same = true;
                                        }
                                    }
                                    else if (entry.wO() != null)
                                    {
                                        string left = entry.wO().u();
                                        string right = source.u();
                                        if (NameUtil.k(left, right))
                                        {
                                            same = true;
                                        }
                                    }
                                    else
                                    {
                                        same = true;
                                    }
                                }
                                if (same)
                                {
                                    count++;
                                }
                            }
                        }
                    }
                    if (count > 0)
                    {
                        // For example, with entries at 0, 1 and 2 all named "x" and no wO(), both
                        // others match at index 2, so count is 2 and that entry becomes "x2".
                        var newName = name + count;
                        if (entry is INamedParameter)
                        {
                            // A new INamedParameter or IAggregateFunction is built with the new
                            // name and the entry's other parts, then stored at the same index
                            // through y.
                            entry = new INamedParameter(entry.wO(), entry.n(), newName, entry.wD());
                        }
                        else if (entry is IAggregateFunction)
                        {
                            entry = new IAggregateFunction(entry.n(), newName, ((IAggregateFunction) entry).L(), ((IAggregateFunction) entry).n());
                        }
                        columns.y(index, entry);
                    }
                }
                index--;
            }
        }
    }
}
