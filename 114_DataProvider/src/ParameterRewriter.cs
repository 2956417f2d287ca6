/*
 * Replaces literal constants in query criteria with numbered parameters registered on the current
 * query node. Each constant that is not already a parameter becomes a new parameter carrying its
 * value. The values of an IN list are processed one by one in the same way.
 */
using System;
using System.Security.Permissions;
using System.Data.Common;
using System.Transactions;

namespace DataProvider
{
    internal class ParameterRewriter : QueryRewriter
    {
        protected override AliasName RewriteExpression(AliasName expression)
        {
            if ((currentPhase == QueryRewriter.RewritePhase.Criteria || currentPhase == QueryRewriter.RewritePhase.SyntexOnly) && expression is ConstantValue)
            {
                ConstantValue constant = (ConstantValue)expression;
                //Require wrap
                if (!constant.IsParameter())
                {
                    // Names follow the node's parameter count: with two parameters already
                    // present, the next one is "@3".
                    string name = "@" + (currentNode.GetParameters().Count() + 1);
                    ConstantValue parameter = new ConstantValue(name, constant.GetValue());
                    currentNode.GetParameters().Add(parameter);
                    return parameter;
                }
            }
            else if ((currentPhase == QueryRewriter.RewritePhase.Criteria || currentPhase == QueryRewriter.RewritePhase.SyntexOnly) && expression is InExpression)
            {
                InExpression inExpression = (InExpression)expression;
                AliasName[] values = inExpression.GetValues();
                // The values array is updated in place and the same InExpression is returned,
                // without passing through the base rewrite.
                for (int p = 0; p < values.Length; ++p) { values[p] = this.RewriteExpression(values[p]); }
                return expression;
            }
            return base.RewriteExpression(expression);
        }

        protected override ColumnExpression RewriteFromItem(ColumnExpression item)
        {
            if (currentPhase == QueryRewriter.RewritePhase.Criteria && item is NameExpression)
            {
                NameExpression nameExpression = (NameExpression)item;
                if (nameExpression.GetExpression() != null)
                {
                    AliasName rewritten = this.RewriteExpression(nameExpression.GetExpression());
                    // A new item is built only when the inner expression actually changed, and it
                    // carries just the name and the rewritten expression.
                    if (rewritten != nameExpression.GetExpression()){return new NameExpression(nameExpression.GetName(), rewritten);}
                }
            }
            return base.RewriteFromItem(item);
        }
    }
}
