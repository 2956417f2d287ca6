/*
 * Walks an Entity Framework command tree to decide whether a query reads from any table whose name
 * starts with "asys_", ignoring case. ReferencesAsysTable clears the shared found flag and hands
 * the query root to this visitor. The overrides recurse through relational inputs (project,
 * filter, sort, group, joins, union all, intersect, apply, skip, limit) down to scan expressions.
 * Each scan checks its target's table name and defining query text, and any match sets found,
 * which then stays true for the rest of the walk. Scalar and predicate nodes are not descended
 * into.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Data.Entity.Core.Common.CommandTrees;
namespace SqlCommandTranslation
{
    internal sealed class AsysTableVisitor : DbExpressionVisitor
    {
        /// <summary>
        /// Instance state shared between ReferencesAsysTable and every Visit override, so two walks
        /// running at once on one visitor would mix their results.
        /// </summary>
        private bool found = false;
        public bool ReferencesAsysTable(DbCommandTree commandTree)
        {
            // Reset first so a true left by an earlier call cannot leak into this result.
            found = false;
            // Any tree that is not a query tree is never walked and returns false.
            DbQueryCommandTree queryTree = commandTree as DbQueryCommandTree;
            Boolean result;
            if (queryTree != null)
            {
                queryTree.Query.Accept(this);
            }
            result = found;

            return result;
        }
        public override void Visit(DbScanExpression expression)
        {
            var target = expression.Target;
            string table = MetadataAnnotations.K<string>(target, "Table");
            string definingQuery;
            // The table name must start with the prefix after lowercasing: "ASYS_Users" becomes
            // "asys_users" and matches, while "MyAsys_x" does not.
            if (IsAsysTableName(table))
            {
                found = true;
            }
            // The defining query is checked even when the table name already matched. This is a
            // second way to hit, used for scans whose SQL text reads from such a table.
            definingQuery = MetadataAnnotations.K<string>(target, "DefiningQuery");
            if (!string.IsNullOrEmpty(definingQuery))
            {
                // Matches on the exact lowercased text "from asys_", with one space, anywhere in
                // the SQL: "SELECT * FROM ASYS_LOG" matches.
                if (definingQuery.ToLower().Contains("from asys_"))
                {
                    found = true;
                }
            }
        }
        public override void Visit(DbProjectExpression expression)
        {
            expression.Input.Expression.Accept(this);
        }
        public override void Visit(DbFilterExpression expression)
        {
            expression.Input.Expression.Accept(this);
        }
        public override void Visit(DbSortExpression expression)
        {
            expression.Input.Expression.Accept(this);
        }
        public override void Visit(DbGroupByExpression expression)
        {
            expression.Input.Expression.Accept(this);
        }
        public override void Visit(DbCrossJoinExpression expression)
        {
            // A cross join can have more than two inputs, so each one is walked.
            foreach (var input in expression.Inputs)
            {
                input.Expression.Accept(this);
            }
        }
        /// <summary>
        /// Set operations take plain expressions rather than bindings, so Left and Right are
        /// visited directly.
        /// </summary>
        public override void Visit(DbIntersectExpression expression)
        {
            expression.Left.Accept(this);
            expression.Right.Accept(this);
        }
        public override void Visit(DbJoinExpression expression)
        {
            expression.Left.Expression.Accept(this);
            expression.Right.Expression.Accept(this);
        }
        public override void Visit(DbUnionAllExpression expression)
        {
            expression.Left.Accept(this);
            expression.Right.Accept(this);
        }
        private bool IsAsysTableName(string name)
        {
            bool result;
            if (string.IsNullOrEmpty(name))
            {
                result = false;
            }
            else
            {
                // A null or empty name returns false in the branch above, so StartsWith only ever
                // sees a non-empty string.
                result = name.ToLower().StartsWith("asys_");
            }
            return result;
        }
        /// <summary>
        /// Distinct, Except, Element and the other no-op overrides stop the
        /// walk, so a scan beneath them is never reached and never sets found.
        /// </summary>
        public override void Visit(DbLimitExpression expression) { expression.Argument.Accept(this); }
        public override void Visit(DbComparisonExpression expression) { }
        public override void Visit(DbPropertyExpression expression) { }
        public override void Visit(DbConstantExpression expression) { }
        public override void Visit(DbParameterReferenceExpression expression) { }
        public override void Visit(DbLikeExpression expression) { }
        public override void Visit(DbAndExpression expression) { }
        public override void Visit(DbOrExpression expression) { }
        public override void Visit(DbIsNullExpression expression) { }
        public override void Visit(DbNewInstanceExpression expression) { }
        /// <summary>
        /// Fallback for node types that have no specific override; it does nothing, so the walk
        /// stops there.
        /// </summary>
        public override void Visit(DbExpression expression) { }
        /// <summary>
        /// Both the outer input and the applied expression can contain scans, so both are walked.
        /// </summary>
        public override void Visit(DbApplyExpression expression)
        {
            expression.Input.Expression.Accept(this);
            expression.Apply.Expression.Accept(this);
        }
        public override void Visit(DbArithmeticExpression expression) { }
        public override void Visit(DbCaseExpression expression) { }
        public override void Visit(DbCastExpression expression) { }
        public override void Visit(DbDerefExpression expression) { }
        public override void Visit(DbDistinctExpression expression) { }
        public override void Visit(DbElementExpression expression) { }
        public override void Visit(DbEntityRefExpression expression) { }
        public override void Visit(DbExceptExpression expression) { }
        public override void Visit(DbFunctionExpression expression) { }
        public override void Visit(DbIsEmptyExpression expression) { }
        public override void Visit(DbIsOfExpression expression) { }
        public override void Visit(DbNotExpression expression) { }
        public override void Visit(DbNullExpression expression) { }
        public override void Visit(DbOfTypeExpression expression) { }
        public override void Visit(DbQuantifierExpression expression) { }
        public override void Visit(DbRefExpression expression) { }
        public override void Visit(DbRefKeyExpression expression) { }
        public override void Visit(DbRelationshipNavigationExpression expression) { }
        public override void Visit(DbSkipExpression expression) { expression.Input.Expression.Accept(this); }
        public override void Visit(DbTreatExpression expression) { }
        public override void Visit(DbVariableReferenceExpression expression) { }
    }
}
