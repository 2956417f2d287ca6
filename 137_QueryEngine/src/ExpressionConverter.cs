/*
 * Turns a parsed Expr tree into a ConvertedNode tree by recursive descent. Convert dispatches on
 * the runtime type of each node, converts its children first and wraps the results in the matching
 * node type. Function-like terms go through ConvertFunction, which picks a node class by keyword.
 * CASE terms are split by ConvertCase into a leading expression, WHEN/THEN pairs and an optional
 * ELSE. A null input converts to null, and any unhandled type throws an "Unsupported expression."
 * error. Both ConvertFunction overloads are virtual, so subclasses can change how function terms
 * map.
 */
using System;
using System.Text;

namespace QueryEngine
{
    class ExpressionConverter : ExpressionConverterBase
    {
        /// <summary>
        /// Shared instance; Convert and its helpers keep no fields, so one instance serves every
        /// call.
        /// </summary>
        public static ExpressionConverter Instance = new ExpressionConverter();

        public ConvertedNode Convert(Expr a)
        {
            ConvertedNode result;
            // The checks run top to bottom and the first match wins, so a node matching two
            // branches takes the earlier one.
            if (a is BoolConstant)
            {
                result = new ConstantNode(a.fr());

            }
            else if (a is BinaryExpr)
            {
                var ce = (BinaryExpr)a;
                var ae = this.Convert(ce.C());
                var k = ce.U();
                var r = this.Convert(ce.e());
                result = new BinaryNode2(ae, k, r);
            }
            else if (a is ComparisonNode)
            {
                var ca = (ComparisonNode)a;
                // A Boolean comparison is not converted at all: it becomes the constant FALSE, and
                // its operands are ignored.
                if (ca.Q() == CompareOp.Boolean)
                {
                    result = new ConstantNode(new MarkerStyle(DataKind.T, "FALSE"));
                }
                else
                {
                    var ae = this.Convert(ca.H());
                    var k = ca.Q();
                    // An ExprList right side becomes one converted node per element, while any
                    // other right side is converted as a single value; both shapes build an
                    // InNode.
                    if (ca.I() is ExprList)
                    {
                        var ary = ((ExprList)ca.I()).S();
                        var aex = new ItemList<ConvertedNode>(ary.Length);
                        for (var ax = 0; ax < ary.Length; ax++)
                        {
                            aex.Add(this.Convert(ary[ax]));
                        }

                        result = new InNode(ae, k, aex);
                    }
                    else
                    {
                        var value = this.Convert(ca.I());
                        result = new InNode(ae, k, value);
                    }
                }
            }
            else if (a is AggregateTerm)
            {
                var me = (AggregateTerm)a;
                result = this.ConvertFunction(me);
            }
            else if (a is ColumnExpression)
            {
                var re = (ColumnExpression)a;

                result = new LiteralNode2(re);
            }
            else if (a is ColumnExpr)
            {
                result = this.ConvertFunction((ColumnExpr)a);
            }
            else if (a is AliasExpr)
            {
                // Aliases are transparent: only the wrapped expression from fZ is converted.
                result = this.Convert(((AliasExpr)a).fZ());
            }
            else if (a is NotExpr)
            {
                var pe = (NotExpr)a;
                var ns = this.Convert(pe.U());

                result = new UnaryNode(ns);
            }
            else if (a is BinaryNode)
            {
                var ue = (BinaryNode)a;
                var ae = this.Convert(ue.C());
                var uk = ue.F();
                var ur = this.Convert(ue.W());
                result = new TypedNode(ae, uk, ur);
            }
            else if (a is ColumnReference)
            {
                var te = (ColumnReference)a;
                result = new ParamNode(te);
            }
            else if (a is GroupingNode)
            {
                var se = (GroupingNode)a;
                // Wrapped in a ColumnReference so that it ends up as the same ParamNode a plain
                // ColumnReference produces.
                var te = new ColumnReference(se);
                result = new ParamNode(te);
            }
            else if (a is SubqueryExpr && OperationRegistry.OptionMap.I(ConnectionOption.oracle, false))
            {
                // Reached for a SubqueryExpr only when OptionMap.I(ConnectionOption.oracle, false)
                // is true; otherwise a SubqueryExpr continues to the later checks.
                result = null;
            }
            else if (a is WrapExpr)
            {
                var sex = (WrapExpr)a;
                result = new ValueNode(sex.T());
            }
            else if (a is LiteralNode)
            {
                var jio = (LiteralNode)a;
                // Rebuilt as a GroupingNode and then a ColumnReference, so it yields the same
                // LiteralNode2 type as a ColumnExpression.
                var te = new GroupingNode(jio.L());
                var ts = new ColumnReference(te);
                result = new LiteralNode2(ts);
            }
            else if (a == null)
            {
                // Null fails every is-check above, so it arrives here and converts to null instead
                // of throwing.
                result = null;
            }
            else
            {
                throw ErrorFactory2.g("Formula", "Unsupported expression.", new object[0]);
            }

            return result;
        }

        protected internal ConvertedNode ConvertCase(AggregateTerm a)
        {
            // The items from V are read as index 0 for the leading expression, then WHEN/THEN
            // pairs, then an optional final ELSE. With fv() = 6, item 0 becomes q, the pairs are
            // items 1-2 and 3-4, and item 5 is the ELSE. With fv() = 5 there is no ELSE.
            var tv = a.V();
            ConvertedNode q = null; //result

            if (tv.fv() == 0)
            {
                throw ErrorFactory2.g("Formula", "Invalid CASE clause.", new object[0]);
            }

            // Capacity for the pairs: (6 - 1) / 2 = 2 for six items.
            var xs = new ItemList<WhenNode>((tv.fv() - 1) / 2);
            //when-else;

            var x = tv.A(0);
            // A null first item leaves q null, so the CaseNode gets no leading expression.
            if (x != null)
            {
                q = this.Convert(x);

            }

            ConvertedNode otherwise = null;
            var d = 1;
            // The loop runs while at least two items remain, so a single unpaired last item is
            // left for the ELSE branch below.
            while (d + 1 < tv.fv())
            {
                x = tv.A(d++);
                var us = this.Convert(x);
                if (d < tv.fv())
                {
                    var t = this.Convert(tv.A(d++));
                    xs.Add(new WhenNode(us, t));
                }
                else
                {
                    throw ErrorFactory2.g("Formula", "It expects the THEN clause.", new object[0]);
                }
            }

            if (d < tv.fv())
            {
                var r = this.Convert(tv.A(d));
                // The ELSE is stored as a WhenNode whose condition is ConstantNode.m.
                otherwise = new WhenNode(ConstantNode.m, r);
            }

            var u = new CaseNode(a, q, xs, otherwise);


            return u;
        }

        protected internal virtual ConvertedNode ConvertFunction(ColumnExpr a)
        {
            // Non-aggregate column expressions become a constant of a.fr(), and their parts are
            // not converted.
            return new ConstantNode(a.fr());
        }

        protected internal virtual ConvertedNode ConvertFunction(AggregateTerm a)
        {
            var s = a.e();
            ConvertedNode x;
            // CASE is routed before any items are converted because ConvertCase converts them
            // itself in its own layout.
            if (StringUtil.Ay("CASE", s))
            {
                x = this.ConvertCase(a);
            }
            else
            {
                // For every other keyword, all items from V are converted first, in order, and
                // handed to whichever node type is chosen.
                var ox = a.V();
                var os = new ItemList<ConvertedNode>(ox.fv());
                for (var d = 0; d < ox.fv(); ++d)
                {
                    os.Add(this.Convert(ox.A(d)));
                }

                if (StringUtil.Ay("CAST", s))
                {
                    x = new CastNode(a, os);
                }
                else if (StringUtil.Ay("GREATEST", s))
                {
                    x = new GreatestNode(a, os);
                }
                else if (StringUtil.Ay("LEAST", s))
                {
                    x = new LeastNode(a, os);
                }
                else if (StringUtil.Ay("EXPR", s))
                {
                    x = new ExprNode(a, os);
                }
                else if (StringUtil.Ay("ISNULL", s))
                {
                    x = new IsNullNode(a, os);
                }
                else if (StringUtil.Ay("SUM", s))
                {
                    x = new SumNode(a, os);
                }
                else if (StringUtil.Ay("AVG", s))
                {
                    x = new AvgNode(a, os);
                }
                else if (StringUtil.Ay("NEGATE", s))
                {
                    x = new NegateNode(a, os);
                }
                else if (StringUtil.Ay("_ROW_NUMBER_", s))
                {
                    x = new RowNumberNode(a, os);
                }
                else if (StringUtil.Ay("MOD", s))
                {
                    x = new ModNode(a, os);
                }
                else if ((((StringUtil.Ay("JSON_EXTRACT", s) || StringUtil.Ay("JSON_COUNT", s)) ||
                        StringUtil.Ay("JSON_SUM", s)) || StringUtil.Ay("JSON_MIN", s)) ||
                        StringUtil.Ay("JSON_MAX", s))
                {
                    // The five JSON keywords share JsonNode, which, unlike the other node types,
                    // also receives s.
                    x = new JsonNode(a, s, os);
                }
                else
                {
                    // Any unrecognised keyword falls back to a generic FunctionNode carrying the
                    // string from a.e().
                    x = new FunctionNode(a, a.e(), os);
                }
            }
            return x;
        }








    }
}
