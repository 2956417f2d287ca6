/*
 * Overrides a family of boolean checks on the parts of a statement, and the answers depend on a
 * mode chosen once per statement. tY sets G from tt() and picks mode 3, 2 or 1 from the
 * statement's table. It stores that mode and the statement in fields, then calls base.tY. tS, tC,
 * tP, tf, tr and to then read mode, and every one returns false for a mode outside 1 to 3. In mode
 * 2, column checks fetch metadata through G.qZ, and a usage code picks the rule. tr sets
 * checkingHaving around its tC call, so comparisons may then also contain aggregate functions.
 */
namespace jwo220B
{
    using System;
    using System.Data;

    class MoJ : qlV
    {
        /// <summary>
        /// Set by tY and read by every check override. The values 1, 2 and 3 each select a branch,
        /// and any other value makes the checks return false.
        /// </summary>
        private int mode;

        protected internal override qlI tY(qaW statement)
        {
            qlI result;
            qxN[] tables;
            bool isReport;

            // G is refreshed from tt() on each call, so the mode tests below and later
            // GetColumnType lookups use the current value.
            G = tt();

            // The report test runs only when Mra.e(G) holds and the statement has a table. In
            // every other case isReport is false.
            if (Mra.e(G) && statement.Cx() != null)
            {
                qaZ table = statement.Cx();
                // The table reference is passed through MoD.p with tt() before its F() is
                // examined. GetColumnType does the same before its lookup.
                table = MoD.p(tt(), table);

                // When tx.hB holds for the table's F(), the tables from G.qE for the statement's
                // rD() are fetched, and only the first one's u() is tested against "Reports". An
                // empty array or any exception counts as not a report.
                if (tx.hB(table.F()))
                {
                    try
                    {
                        tables = G.qE(null, null, statement.rD());

                        if (tables.Length > 0)
                        {
                            isReport = tx.YN(tables[0].u(), "Reports");
                        }
                        else
                        {
                            isReport = false;
                        }
                    }
                    catch (Exception)
                    {
                        isReport = false;
                    }
                }
                else
                {
                    // Otherwise the table's own F() is tested against "Reports".
                    isReport = tx.YN(table.F(), "Reports");
                }
            }
            else
            {
                isReport = false;
            }

            // Mode 3 takes precedence because it is tested first, even though reaching it already
            // required Mra.e(G), which would otherwise give mode 2.
            if (isReport)
            {
                mode = 3;
            }
            else if (Mra.e(G))
            {
                mode = 2;

                // This needs a table, Mra.i(G) false and statement.Ch().O() of at least 70. Then j
                // gets the table with a JPP built from Select and 70, and k gets
                // qxS.ListAggregation. For example, a value of 69 skips both calls.
                if (statement.Cx() != null && !Mra.i(G) && statement.Ch().O() >= 70)
                {
                    j(statement.Cx(), new JPP(JPP.nD.Select, 70));
                    k(qxS.ListAggregation);
                }
            }
            else
            {
                mode = 1;
            }

            // Stored before base.tY runs. GetColumnType and tS read currentStatement, so any of
            // them invoked during that call see this statement and not the previous one.
            currentStatement = statement;
            result = base.tY(statement);

            return result;
        }

        /// <summary>
        /// Returns the column's "type" metadata property. It returns null when the table can't be
        /// resolved, when no entry's y() matches the column's d(), when tx.hB is false for the
        /// entry's RESTPromptName, or when the lookup throws. A null result makes IsSupportedColumn
        /// accept the column.
        /// </summary>
        private string GetColumnType(qPS column)
        {
            // The table is resolved from the column's u() within currentStatement, so tY must have
            // run before any column check.
            qaZ table = currentStatement.Sr(column.u());

            if (table == null)
            {
                return null;
            }

            table = MoD.p(tt(), table);

            string name = column.d();

            try
            {
                // Metadata is fetched from G.qZ with the table's k(), F() and R() on every call.
                // Exceptions are swallowed and fall through to null.
                qIC[] columns = G.qZ(table.k(), table.F(), table.R());

                foreach (qIC info in columns)
                {
                    if (tx.YN(info.y(), name))
                    {
                        if (!tx.hB(info.SE("RESTPromptName")))
                        {
                            return null;
                        }

                        return info.SE("type");
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Applies rules to the column's type string that depend on usage. Usage 1, the aggregate
        /// argument, needs a type tested as currency or numeric. Usage 2, from tf, refuses
        /// currency. Usage 3, from to, refuses single-instance columns ending ".id", and any other
        /// usage refuses those ending ".descriptor". For every usage, currency columns named
        /// "….currency" and all multi-instance columns are refused. For example, a "Single
        /// instance" column "Worker.id" fails usage 3 but passes usage 4.
        /// </summary>
        private bool IsSupportedColumn(qPS column, int usage)
        {
            string name = column.d();
            string type = GetColumnType(column);

            bool isCurrency;
            bool isSingleInstance;
            bool isMultiInstance;

            // A column with no known type is accepted for every usage.
            if (type == null)
            {
                return true;
            }

            isCurrency = tx.YN(type, "currency");
            isSingleInstance = tx.YN(type, "Single instance") || tx.YN(type, "Self referencing instance");
            isMultiInstance = tx.YN(type, "Multi-instance");

            if (usage == 1)
            {
                if (!(isCurrency || tx.YN(type, "numeric")))
                {
                    return false;
                }
            }
            else if (usage == 2)
            {
                if (isCurrency)
                {
                    return false;
                }
            }

            // This check applies to all usages and runs after the usage-specific one.
            if (isCurrency && name.EndsWith(".currency"))
            {
                return false;
            }

            if (usage == 3)
            {
                if (isSingleInstance && name.EndsWith(".id"))
                {
                    return false;
                }
            }
            else
            {
                if (isSingleInstance && name.EndsWith(".descriptor"))
                {
                    return false;
                }
            }

            if (isMultiInstance)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts COUNT with no argument or with a single qNa argument, so COUNT over a column is
        /// refused here. Any other name must be in aggregateFunctions and have exactly one
        /// argument, and that argument must be a column passing usage 1. For example, SUM(x) passes
        /// only if x's type is tested numeric or currency, or x has no known type.
        /// </summary>
        private bool IsSupportedAggregate(qPt function)
        {
            bool result;
            // Lowered so that the comparisons with "count" and with the lower-case entries of
            // aggregateFunctions ignore the case used in the query.
            string name = function.d().ToLower();
            qfY<qfo> arguments = function.F();
            qPS column;

            if (name.Equals("count"))
            {
                if (arguments.O() == 0)
                {
                    result = true;
                }
                else if ((arguments.O() == 1) && (arguments.B(0) is qNa))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else if (Array.IndexOf(aggregateFunctions, name) == -1)
            {
                result = false;
            }
            else if (arguments.O() != 1)
            {
                result = false;
            }
            else if (!(arguments.B(0) is qPS))
            {
                result = false;
            }
            else
            {
                column = (qPS)arguments.B(0);
                result = IsSupportedColumn(column, 1);
            }

            return result;
        }

        /// <summary>
        /// Mode 1 accepts columns, accepts COUNT over one column under narrow statement conditions,
        /// and passes the rest to base.tS. Mode 2 accepts columns and any function that
        /// IsSupportedAggregate allows. Mode 3 accepts columns only.
        /// </summary>
        protected internal override bool tS(qff expression)
        {
            bool result;

            qPt function;

            switch (mode)
            {
                case 1:
                    if (expression is qPS)
                    {
                        result = true;
                    }
                    else
                    {
                        // COUNT(column) is taken here only when the statement has no CE(), CZ() is
                        // false and its rD() contains no '_'. For example, an rD() of "My_Table"
                        // sends COUNT(x) on to base.tS.
                        if (currentStatement.CE() == null && !currentStatement.CZ() && currentStatement.rD().IndexOf('_') == -1 && expression is qPt)
                        {
                            function = (qPt)expression;

                            if (tx.YN(function.d(), "COUNT"))
                            {
                                if (function.F().O() == 1)
                                {
                                    if (function.F().B(0) is qPS)
                                    {
                                        result = true;
                                        // This break leaves the switch, so base.tS below is
                                        // skipped.
                                        break;
                                    }
                                }
                            }
                        }

                        result = base.tS(expression);
                    }

                    break;

                case 2:
                    if (expression is qPS)
                    {
                        result = true;
                    }
                    else if ((expression is qPt) && this.IsSupportedAggregate((qPt)expression))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    break;

                case 3:
                    if (expression is qPS)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Accepts a comparison between a column, or an aggregate when allowFunctions is set, and
        /// literal values. A list is allowed only with In or NotIn, and every item must be a qNf
        /// with rM() or n() true. A single value must be such a qNf and can't use In, NotIn or
        /// Like, and a null-typed literal works only with Is or IsNot. Last, the column must pass
        /// usage 4, or the function must pass IsSupportedAggregate.
        /// </summary>
        private bool IsSupportedComparison(qfI comparison, bool allowFunctions)
        {
            qPS column;
            qfo value;
            qPt function;
            qoq comparisonOperator;

            // The comparison is passed through MoK.u first, and the returned value is the one
            // inspected from here on.
            comparison = MoK.u(comparison);

            comparisonOperator = comparison.u();
            column = null;
            value = null;
            function = null;

            // A column on either side is looked for first. Functions are considered only when
            // neither side is a column, so SUM(x) > 5 qualifies only when allowFunctions is true.
            if (comparison.L() is qPS)
            {
                column = (qPS)comparison.L();
                value = comparison.O();
            }
            else if (comparison.O() is qPS)
            {
                value = comparison.L();
                column = (qPS)comparison.O();
            }
            else if (allowFunctions)
            {
                if (comparison.L() is qPt)
                {
                    function = (qPt)comparison.L();
                    value = comparison.O();
                }
                else if (comparison.O() is qPt)
                {
                    value = comparison.L();
                    function = (qPt)comparison.O();
                }
            }

            if ((column == null) && (function == null))
            {
                return false;
            }

            // An empty list passes the item loop unchanged and goes straight to the column or
            // function check.
            if (value is qPD)
            {
                if ((comparisonOperator != qoq.In) && (comparisonOperator != qoq.NotIn))
                {
                    return false;
                }

                qfo[] items = ((qPD)value).R();

                foreach (qfo item in items)
                {
                    if (!(item is qNf))
                    {
                        return false;
                    }

                    qNf itemLiteral = (qNf)item;

                    if (!itemLiteral.rM() && !itemLiteral.n())
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (!(value is qNf))
                {
                    return false;
                }

                if ((comparisonOperator == qoq.In) || (comparisonOperator == qoq.NotIn) || (comparisonOperator == qoq.Like))
                {
                    return false;
                }

                qNf literal = (qNf)value;

                if (!literal.rM() && !literal.n())
                {
                    return false;
                }

                qNo literalType = literal.rK();
            
                if ((literalType == null) || (literalType.F() == qNP.Null))
                {
                    if ((comparisonOperator != qoq.IsNot) && (comparisonOperator != qoq.Is))
                    {
                        return false;
                    }
                }
            }

            if (column != null)
            {
                return IsSupportedColumn(column, 4);
            }

            return IsSupportedAggregate(function);
        }

        /// <summary>
        /// Mode 2 walks the filter tree. A logical node needs both of its sides supported, and
        /// comparisons go through IsSupportedComparison. qfh, qfV and qfx nodes are passed to L
        /// with kind; of these, only qfV can succeed, and it returns bhl. Other expression kinds
        /// are accepted. Mode 1 defers to base.tC, and mode 3 refuses.
        /// </summary>
        protected internal override bool tC(qfo expression)
        {
            bool result;

            // kind is Filter while tr is checking and List otherwise. It is handed to every L call
            // below.
            qxJ kind = checkingHaving ? qxJ.Filter : qxJ.List;

            qfb logical;

            switch (mode)
            {
                case 1:
                    result = base.tC(expression);
                    break;

                case 2:
                    if (expression is qfb)
                    {
                        logical = (qfb)expression;
                        // Both sides are always evaluated, so L still receives unsupported parts
                        // on the right even after the left side has failed.
                        bool leftResult = this.tC(logical.T());
                        bool rightResult = this.tC(logical.F());

                        result = leftResult ? rightResult : false;
                    }
                    else if (expression is qfh)
                    {
                        L(expression, kind);
                        // The inner i() expression is still walked so that its own unsupported
                        // parts reach L. Its result is ignored, and the node itself is refused.
                        this.tC(((qfh)expression).i());
                        result = false;
                    }
                    else if (expression is qfV)
                    {
                        L(expression, kind);
                        result = bhl;
                    }
                    else if (expression is qfx)
                    {
                        L(expression, kind);
                        result = false;
                    }
                    else if (expression is qfI)
                    {
                        // checkingHaving is passed as allowFunctions, so aggregates inside
                        // comparisons are allowed only during tr.
                        if (!IsSupportedComparison((qfI)expression, checkingHaving))
                        {
                            L(expression, kind);
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }

                    break;

                case 3:
                    result = false;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns true in mode 2 whatever the expression is, and false in every other mode.
        /// </summary>
        protected internal override bool tP(qfo expression)
        {
            bool result;

            switch (mode)
            {
                case 1:
                case 3:
                    result = false;
                    break;

                case 2:
                    result = true;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only mode 2 can accept, and only a plain column whose type passes usage 2, so columns
        /// tested as currency are refused.
        /// </summary>
        protected internal override bool tf(qfo expression)
        {
            bool result;

            switch (mode)
            {
                case 1:
                case 3:
                    result = false;
                    break;

                case 2:
                    if (!(expression is qPS))
                    {
                        result = false;
                    }
                    else if (!IsSupportedColumn((qPS)expression, 2))
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }

                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// In mode 2 the expression goes through tC with checkingHaving set. This switches kind to
        /// Filter and lets comparisons involve aggregates. The flag is cleared right afterwards so
        /// that later tC calls check plain filters.
        /// </summary>
        protected internal override bool tr(qfG expression)
        {
            bool result;

            bool supported;

            switch (mode)
            {
                case 1:
                case 3:
                    result = false;
                    break;

                case 2:
                    checkingHaving = true;
                    supported = tC(expression);
                    checkingHaving = false;
                    result = supported;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Mode 2 accepts a sort item only when its m() is a column passing usage 3. Any computed
        /// expression is refused.
        /// </summary>
        protected internal override bool to(qaS sortItem)
        {
            bool result;
            qfo expression;

            switch (mode)
            {
                case 1:
                case 3:
                    result = false;
                    break;

                case 2:
                    expression = sortItem.m();

                    if (!(expression is qPS))
                    {
                        result = false;
                    }
                    else if (!IsSupportedColumn((qPS)expression, 3))
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }

                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Lower-case aggregate names searched by IsSupportedAggregate. The name count is decided
        /// before this array is searched.
        /// </summary>
        private static string[] aggregateFunctions = new string[] { "count", "min", "max", "sum", "count", "avg" };
        /// <summary>
        /// Set by tY and read by GetColumnType and tS. It is null until the first tY call.
        /// </summary>
        private qaW currentStatement = null;
        /// <summary>
        /// True only while tr is running tC.
        /// </summary>
        private bool checkingHaving = false;
        /// <summary>
        /// Reassigned from tt() at the start of each tY. GetColumnType fetches column metadata
        /// through it.
        /// </summary>
        internal oC G = null;

        public MoJ()
        {
        }
    }
}
