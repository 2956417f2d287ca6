/*
 * Turns parsed function calls from a cache query into column accessors. A call whose name matches
 * an entry in CacheQueryStatement.SpecialFunctions has each argument converted through SF. Its
 * accessor is then built as a ParserFunction or a FunctionExpression, depending on the name. Any
 * other call gets a PlaceholderFunction, whose BW always returns an idP named "Dummy". Table nodes
 * always map to null.
 */
namespace Archiving
{
    internal sealed class CacheExpressionBuilder : ExpressionBuilder
    {
        protected internal override ColumnAccessor So(TableNode a)
        {
            ColumnAccessor c = null;
            return c;
        }

        protected internal override ColumnAccessor So(FunctionCall a)
        {
            string c = ((Clause)a).D();
            BufferList<Expression> e = a.b();
            // The first entry that StringUtil.Nu matches against the call name decides the result;
            // the loop returns inside that branch.
            for (int f = 0; f < CacheQueryStatement.SpecialFunctions.Length; f++)
            {
                bool m = !(StringUtil.Nu(CacheQueryStatement.SpecialFunctions[f], c));
                if (!m)
                {
                    ItemList2<ColumnAccessor> g = new ItemList2<ColumnAccessor>(e.L());
                    for (int h = 0; h < e.L(); h++)
                    {
                        g.Add(this.SF(e.w(h)));
                    }

                    // m ends up false when the name matches any of these five, which routes to
                    // ParserFunction; JSON_AVG, XML_EXTRACT and EXPR take the FunctionExpression
                    // branch.
                    m = !StringUtil.Nu("JSON_EXTRACT", c) && !StringUtil.Nu("JSON_COUNT", c) && !StringUtil.Nu("JSON_SUM", c) &&
                        !StringUtil.Nu("JSON_MIN", c) && !StringUtil.Nu("JSON_MAX", c);
                    if (!m)
                    {
                        ColumnAccessor j = new ParserFunction(a, c, g);
                        ColumnAccessor proxied = j;
                        ColumnAccessor result = (proxied);
                        return result;
                    }
                    else
                    {
                        // Passes the list's own spelling of the name rather than the call's text
                        // in c.
                        FunctionExpression o = new FunctionExpression(a, CacheQueryStatement.SpecialFunctions[f], g);
                        ColumnAccessor proxied = o;
                        ColumnAccessor result = (proxied);
                        return result;
                    }
                }
            }

            // Reached only when no SpecialFunctions entry matches the call name.
            CacheExpressionBuilder.PlaceholderFunction rf = new CacheExpressionBuilder.PlaceholderFunction();
            ColumnAccessor result2 = rf;
            return result2;
        }

        internal sealed class PlaceholderFunction : FunctionExpression
        {
            public override ColumnMatch BW(EvaluationContext a)
            {
                ColumnMatch c = new idP("Dummy", 0, 0, 0);
                return c;
            }

            /// <summary>
            /// All base values are null, so this instance carries no call, name or arguments.
            /// </summary>
            public PlaceholderFunction() : base(null, null, null)
            {
            }
        }
    }
}
