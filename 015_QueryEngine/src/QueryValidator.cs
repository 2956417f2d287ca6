/*
 * Walks the top-level clause of a command request and records, in a map keyed by Level, the parts
 * that need more than a simple schema check. The constructor runs the walk, so the map is filled
 * before any getter is called. The walk covers sources, columns, filter, groupings, join,
 * orderings, limit and offset. GetRecordPairs exposes the map and GetRecordKind returns the mode,
 * while the other three getters return null.
 */
using System.Windows.Forms;
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    /// <summary>
    /// Collects the parts of a command that a simple schema check cannot handle,
    /// grouped by the level at which they occur.
    /// </summary>
    internal sealed class QueryValidator : IRecordInfo
    {
        /// <summary>
        /// Only assigned here and the field is private, so GetRecordKind always reports
        /// Mode.Complete.
        /// </summary>
        private Mode mode = Mode.Complete;

        /// <summary>
        /// Holds one list per Level, created by AddIssue on first use. Filter and Join are added
        /// with a null item, so for them the key exists but the list stays empty.
        /// </summary>
        internal AliasMap<Level, Off<object>> issues = new AliasMap<Level, Off<object>>();

        /// <summary>
        /// Validates the given request.
        /// </summary>
        /// <param name="request">
        /// The request to validate.
        /// </param>
        public QueryValidator(DbCommandRequest request)
        {
            // A null request leaves the issue map empty, as does a command whose clause is null.
            ValidateSchema(request);
        }

        public Mode GetRecordKind()
        {
            Mode result = this.mode;
            return result;
        }

        /// <summary>
        /// Like the two getters after it, this returns null; only the kind and the issue map carry
        /// data.
        /// </summary>
        public DbCommandRequest GetRecordCommand()
        {
            DbCommandRequest result = null;
            return result;
        }

        public Off<object> GetRecordValues()
        {
            Off<object> result = null;
            return result;
        }

        public AliasMap<object, object> GetRecordMap()
        {
            AliasMap<object, object> result = null;
            return result;
        }

        public AliasMap<Level, Off<object>> GetRecordPairs()
        {
            AliasMap<Level, Off<object>> result = this.issues;
            return result;
        }

        /// <summary>
        /// Walks the parts of the command and records those that need more than a
        /// simple schema check.
        /// </summary>
        /// <param name="request">The request to process.</param>
        protected internal void ValidateSchema(DbCommandRequest request)
        {
            if (request == null)
                return;
            ColumnCheck command = request.M();
            // Without a clause there is nothing to walk, so the map stays empty.
            if (command.i() != null)
            {
                ColumnDef clause = command.i();
                // For a reference group, every source from group.k() is tested; any other clause
                // has only its single source from vK() tested.
                if (clause is IReferenceGroup)
                {
                    IReferenceGroup group = (IReferenceGroup)clause;
                    IReferenceEnumerator<IQueryClause> tables = group.k().S();
                    try
                    {
                        while (tables.MoveNext())
                        {
                            IQueryClause current = tables.Current;
                            if (!IsPlainTable(current))
                                AddIssue(current, Level.Table);
                        }
                    }
                    finally
                    {
                        // The finally block disposes the enumerator even when IsPlainTable or
                        // AddIssue throws.
                        if (tables != null)
                            ((System.IDisposable)tables).Dispose();
                    }
                }
                else if (!IsPlainTable(clause.vK()))
                    AddIssue(clause.vK(), Level.Table);
                // Every column condition is recorded without any test, so the Column list gets one
                // entry per selected column.
                IReferenceEnumerator<IReferenceCondition> columns = clause.Pu().S();
                try
                {
                    while (columns.MoveNext())
                    {
                        IReferenceCondition current2 = columns.Current;
                        AddIssue(current2, Level.Column);
                    }
                }
                finally
                {
                    if (columns != null)
                        ((System.IDisposable)columns).Dispose();
                }
                // Only a filter that fails IsSimpleCondition is recorded, and it is recorded
                // without an item. For example, a = 1 AND b IN (...) adds nothing, while a = 1 OR
                // b = 2 adds an empty Filter entry.
                if (clause.vP() != null && !IsSimpleCondition(clause.vP()))
                    AddIssue(null, Level.Filter);
                if (clause.Pw() != null)
                {
                    IReferenceEnumerator<ITerm> groupings = clause.Pw().S();
                    try
                    {
                        while (groupings.MoveNext())
                        {
                            ITerm current3 = groupings.Current;
                            // Every grouping term is recorded as it is, with no test.
                            AddIssue(current3, Level.Grouping);
                        }
                    }
                    finally
                    {
                        if (groupings != null)
                            ((System.IDisposable)groupings).Dispose();
                    }
                }
                // Only a reference group can report a join, and its presence alone marks the Join
                // level.
                if (clause is IReferenceGroup && ((IReferenceGroup)clause).V() != null)
                    AddIssue(null, Level.Join);
                if (clause.PI() != null)
                {
                    IReferenceEnumerator<IOrderItem> orderings = clause.PI().S();
                    try
                    {
                        while (orderings.MoveNext())
                        {
                            IOrderItem current4 = orderings.Current;
                            AddIssue(current4, Level.Ordering);
                        }
                    }
                    finally
                    {
                        if (orderings != null)
                            ((System.IDisposable)orderings).Dispose();
                    }
                }
                // The limit and offset objects are stored themselves, so a consumer can read their
                // values from the map.
                if (clause.C() != null)
                    AddIssue(clause.C(), Level.Limit);
                if (clause.M() != null)
                    AddIssue(clause.M(), Level.Offset);
            }
        }

        /// <summary>
        /// Used to determine if a source is a plain table that needs no tracking.
        /// </summary>
        /// <param name="source">The source to test.</param>
        /// <returns>True if it is a plain table.</returns>
        private bool IsPlainTable(IQueryClause source)
        {
            bool result;
            // The result is true only when both Ow() and OO() are false; either flag set makes the
            // source an issue.
            if (!source.Ow())
            {
                if (!source.OO())
                {
                    result = true;
                    return result;
                }
                result = false;
                return result;
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Checks that a condition only combines supported comparisons with AND.
        /// </summary>
        /// <param name="condition">The condition to process.</param>
        /// <returns>Whether it passes testing.</returns>
        private bool IsSimpleCondition(OrderSpec condition)
        {
            bool result;
            // AND pairs are checked on both sides, and spans must use Equal or In. Any other
            // condition type falls through to true. For example, x = 1 AND (y IN (...) AND z = 2)
            // passes, while any OR pair fails.
            if (condition is IPairTerm)
            {
                IPairTerm pair = (IPairTerm)condition;
                if (pair.H() == FilterOperator2.And)
                {
                    ITerm left = pair.n();
                    // A side that is not an OrderSpec is not checked and does not make the
                    // condition fail.
                    if (left is OrderSpec && !IsSimpleCondition((OrderSpec)left))
                    {
                        result = false;
                        return result;
                    }
                    ITerm right = pair.r();
                    if (right is OrderSpec && !IsSimpleCondition((OrderSpec)right))
                    {
                        result = false;
                        return result;
                    }
                }
                else
                {
                    result = false;
                    return result;
                }
            }
            else if (condition is ISpanTerm)
            {
                ISpanTerm span = (ISpanTerm)condition;
                // A span with any category other than Equal or In makes the whole condition
                // non-simple.
                if (span.r() != ColumnCategory.Equal && span.r() != ColumnCategory.In)
                {
                    result = false;
                    return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// A helper function that will add an object into the issue map.
        /// </summary>
        /// <param name="item">The object to add.</param>
        /// <param name="level">The level it belongs to.</param>
        private void AddIssue(object item, Level level)
        {
            Off<object> entries;
            // The list is created on first use, so a level gets a key even when its first item is
            // null.
            if (!issues.ContainsKey((object)level))
            {
                entries = new Off<object>();
                issues.j(level, entries);
            }
            else
                entries = issues.U(level);
            // A null item only marks that the level occurred and adds no entry.
            if (item != null)
                entries.Add(item);
        }
    }
}
