/*
 * Removes WHERE-clause conditions that refer to any of the given names by rewriting the expression
 * tree. A matching ResultColumn seen during the Where phase becomes null, and the two Expression
 * cases pass that null upward so the enclosing conditions collapse around it.
 */
namespace QueryEngine
{
    internal sealed class RestrictionFilter : SqlTreeRewriter
    {
        private string[] restrictedNames;

        public RestrictionFilter(string[] patterns)
        {
            restrictedNames = patterns;
        }

        /// <summary>
        /// Outside the Where phase, or for any node that is not a ResultColumn, the base rewrite
        /// runs unchanged. Example: with {"SchemaName"}, a column whose h() matches SchemaName
        /// under StringUtil.Qn is rewritten to null.
        /// </summary>
        protected override ExpressionBase Rewrite(ExpressionBase marks)
        {
            string fieldName;

            if (currentPhase == ResolveMode.Where && marks is ResultColumn)
            {
                fieldName = ((ResultColumn)marks).h();

                foreach (string prefix in restrictedNames)
                {
                    if (StringUtil.Qn(prefix, fieldName))
                        return null;
                }
            }

            return base.Rewrite(marks);
        }

        protected override Expression Rewrite(Expression marks)
        {
            BinaryExpression fp;
            ExpressionBase lf, rh;
            LeafExpression fexp;
            Expression result;

            if (marks is BinaryExpression)
            {
                fp = (BinaryExpression)marks;

                lf = Rewrite(fp.v());
                rh = Rewrite(fp.t());

                // The comparisons are by reference, so a new node is built only when a side
                // actually changed. If one side was removed, the other side takes the node's
                // place; for example, A op B with B removed becomes A. If both sides were removed,
                // the result is null.
                if (lf != fp.v() || rh != fp.t())
                {
                    if (lf != null && rh != null)
                        result = new BinaryExpression(lf, fp.a(), rh);
                    else if (lf != null)
                        result = (Expression)lf;
                    else if (rh != null)
                        result = (Expression)rh;
                    else
                        result = null;
                }
                else
                {
                    result = fp;
                }
            }
            else if (marks is LeafExpression)
            {
                fexp = (LeafExpression)marks;

                lf = Rewrite(fexp.L());
                rh = Rewrite(fexp.M());

                if (lf != fexp.L() || rh != fexp.M())
                {
                    // A LeafExpression is dropped entirely as soon as either side becomes null,
                    // unlike the binary case.
                    if (lf != null && rh != null)
                        result = new LeafExpression(lf, fexp.g(), rh);
                    else
                        result = null;
                }
                else
                {
                    result = fexp;
                }
            }
            else
            {
                result = base.Rewrite(marks);
            }

            return result;
        }
    }
}
