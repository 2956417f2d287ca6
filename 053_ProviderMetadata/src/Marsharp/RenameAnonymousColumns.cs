/*
 * Gives anonymous aliased select expressions the positional names c1, c2 and so on, inside each
 * query specification it reaches. Set operations are walked down both sides, and nested queries
 * are passed to a NestedQueryVisitor before the outer list is renamed.
 */
using System;
using System.Collections.Generic;

namespace Marsharp
{
    // Output anonymous columns as c1, c2, etc...
    internal sealed class RenameAnonymousColumns : Transformer
    {
        public RenameAnonymousColumns(Transformer next, IList<Exception> errors) : base(next, errors) { }

        /// <summary>
        /// Nodes that are not QueryExpr are ignored. Each specification starts its own count, so
        /// both sides of a set operation can have a c1.
        /// </summary>
        public override void Visit(Node node, MarsharpParser context)
        {
            if (node is QueryExpr)
            {
                if (node is SetOp s)
                {
                    Visit(s.Left(), context);
                    Visit(s.Right(), context);
                }
                else
                {
                    node.Accept(new NestedQueryVisitor(this, Errors, context));
                    var spec = (QuerySpecification)node;
                    int c = 0;
                    var exprs = new NodeList<XClauseSelectExpr>();
                    foreach (var expr in spec.Exprs())
                    {
                        if (!expr.IsAnonymous())
                        {
                            exprs.Add(expr);
                        }
                        else if (expr is AliasedSelectExpr x)
                        {
                            // Only anonymous AliasedSelectExpr items advance the count, so for
                            // example [a, anon, anon] becomes [a, c1, c2]. Other anonymous
                            // expressions keep their place without a name.
                            c++;
                            exprs.Add(new AliasedSelectExpr(expr.Expression(), $"c{c}", x.Uppercase(), x.Token()));
                        }
                        else
                            exprs.Add(expr);
                    }

                    // The rebuilt list is written back only when at least one name was given.
                    if (c > 0)
                        spec.Update(exprs);
                }
            }
        }
    }
}
