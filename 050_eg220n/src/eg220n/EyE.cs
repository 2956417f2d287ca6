/*
 * Rewrites a parsed query whose condition compares against a subquery, so that the subquery's
 * table becomes a join on the first table. A `Enn` value fixed at construction selects which
 * condition shapes qualify. `ly` sends the condition through `RewriteCondition`, which recurses
 * through `EIl` and `EIy` nodes and passes results back through one- and two-slot arrays. It then
 * writes the new table, condition and the two subquery values back into the query.
 * `ChooseJoinMode` and `ChooseJoinModeFromCondition` can switch `EnS.Q` to `EnS.o` when the
 * database reports exactly one column with `oe()` set on each side and the compared columns are
 * those columns.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
    internal sealed class EyE : ElE
    {
        /// <summary>
        /// Starting `EnS` value for every rewrite. It is set once in the constructor from `kind`.
        /// </summary>
        private readonly EnS joinMode;
        private readonly Enn kind;
        /// <summary>
        /// One `Eyb` instance shared by all rewrites. `D` retargets it before each `Ely.t` call, so
        /// each qualification uses the table passed most recently.
        /// </summary>
        private readonly Eyb qualifier;

        public EyE(Enn a, ElE e, IList<Exception> f)
            : base(e, f)
        {
            // Example: `Enn.i` or `Enn.q` gives `isOther` false and `joinMode` `EnS.Q`. Any other
            // value, such as `Enn.y`, gives `EnS.o`.
            var isOther = a != Enn.i && !(a == Enn.q);
            if (!isOther)
            {
                joinMode = EnS.Q;
            }
            else
            {
                joinMode = EnS.o;
            }
            kind = a;
            qualifier = new Eyb();
        }

        /// <summary>
        /// Anything that is not `ERR` is left alone. An `ERV` is handled by rewriting its `L()` and
        /// `w()` parts separately.
        /// </summary>
        public override void ly(EnZ a, cyb e)
        {
            if (!(a is ERR))
            {
                return;
            }

            if (a is ERV)
            {
                ly(((ERV)a).L(), e);
                ly(((ERV)a).w(), e);
                return;
            }

            // The `Emb` scope is visited first, so nested parts of the query are processed before
            // this level rewrites its own condition.
            var scope = new Emb(this, q, e);
            a.vn(scope);
            var query = (ERm)a;
            var columns = query.Xz();
            var condition = query.Pk();
            var table = query.XG();
            var tables = query.p();
            // One-element arrays act as out slots: `RewriteCondition` may replace element 0, and
            // the new value is read back afterwards.
            var tableRef = new ERZ[1] { table };
            var conditionRef = new EIq[1] { condition };
            // Slot 0 receives the subquery's `N()` and slot 1 its `B()`. Both stay null when no
            // subquery was folded in.
            var paging = new EID[2];
            RewriteCondition(columns, tableRef, conditionRef, joinMode, paging, e);
            table = tableRef[0];
            condition = conditionRef[0];
            // A reference change means a rewrite happened. Columns left without a table are then
            // qualified against a table built only from the first table's `i()`.
            if ((object)condition != (object)query.Pk())
            {
                condition = (EIq)Ely.t(condition, (EnZ)null, qualifier.D(new ERZ(table.i())));
            }

            // Puts the possibly rebuilt table, with its new join, back at position 0 of the table
            // list.
            tables.K(0, table);
            query.a(tables);
            query.vq(condition);
            // The subquery's values are copied in only where the outer query has none, so the
            // query's own `N()` and `B()` take precedence.
            if (query.N() == null)
            {
                query.V(paging[0]);
            }

            if (query.B() == null)
            {
                query.w(paging[1]);
            }
        }

        /// <summary>
        /// Returns `current` unchanged unless a connection exists and `current` is `EnS.Q`. Each
        /// table must then report exactly one `oe()` column, and both given columns must match
        /// those columns through `cwn.@is`. Only then is `EnS.o` returned.
        /// </summary>
        private EnS ChooseJoinMode(ERZ left, Eow leftColumn, ERZ right, Eow rightColumn, cyb connection, EnS current)
        {
            if (connection == null)
            {
                return current;
            }

            if (current != EnS.Q)
            {
                return current;
            }

            // The catalog is passed as null, while the table's `V()` and `x()` name the schema and
            // table. A failed lookup yields null, which keeps `current`.
            var leftKeys = GetKeyColumns(connection, null, left.V(), left.x());
            if (leftKeys == null || leftKeys.Xb() != 1)
            {
                return current;
            }

            var rightKeys = GetKeyColumns(connection, null, right.V(), right.x());
            if (rightKeys == null || rightKeys.Xb() != 1)
            {
                return current;
            }

            if (cwn.@is(leftColumn.K(), leftKeys.Wb(0).B()) && cwn.@is(rightColumn.K(), rightKeys.Wb(0).B()))
            {
                return EnS.o;
            }

            return current;
        }

        /// <summary>
        /// Walks a condition to find a column-to-column comparison that allows `EnS.o`. For an
        /// `EIl`, the left side is tried first and the right side only when the left does not give
        /// `EnS.o`. Any other node type returns `current`.
        /// </summary>
        private EnS ChooseJoinModeFromCondition(EID condition, cyb connection, ERZ left, ERZ right, EnS current)
        {
            EnS result;
            if (condition is EIu)
            {
                var comparison = (EIu)condition;
                if (!(comparison.e() is Eow && comparison.s() is Eow))
                {
                    result = current;
                }
                else
                {
                    var first = (Eow)comparison.e();
                    var second = (Eow)comparison.s();
                    // Orders the two columns so that the one whose table alias matches `right.i()`
                    // is passed as the right-hand column, whichever side of the comparison it was
                    // written on.
                    var firstIsRight = first.PC() != null && cwn.@is(first.PC().i(), right.i());
                    if (firstIsRight)
                    {
                        result = ChooseJoinMode(left, second, right, first, connection, current);
                    }
                    else
                    {
                        result = ChooseJoinMode(left, first, right, second, connection, current);
                    }
                }
            }
            else if (condition is EIl)
            {
                var leftPart = ((EIl)condition).N();
                var rightPart = ((EIl)condition).Y();
                if (ChooseJoinModeFromCondition(leftPart, connection, left, right, current) == EnS.o)
                {
                    result = EnS.o;
                }
                else if (ChooseJoinModeFromCondition(rightPart, connection, left, right, current) == EnS.o)
                {
                    result = EnS.o;
                }
                else
                {
                    result = current;
                }
            }
            else
            {
                result = current;
            }

            return result;
        }

        /// <summary>
        /// Collects the columns that `yX` reports with `oe()` set. Any exception is swallowed: a
        /// failure inside `yX` returns null, while a failure during enumeration returns the columns
        /// gathered so far.
        /// </summary>
        private EDh<Eyh> GetKeyColumns(cyb connection, string catalog, string schema, string table)
        {
            EDh<Eyh> keys = null;
            try
            {
                var columns = connection.yX(catalog, schema, table);
                keys = new EDh<Eyh>();
                foreach (var column in columns)
                {
                    if (column.oe())
                    {
                        keys.Add(column);
                    }
                }
            }
            catch (Exception)
            {
            }

            return keys;
        }

        /// <summary>
        /// `mode` is a by-value copy, so a join mode chosen here affects only the join built in
        /// this call. Replacements come back through `tableRef`, `conditionRef` and `paging`.
        /// Because the table slot is shared, later branches see tables rebuilt by earlier ones.
        /// </summary>
        private void RewriteCondition(EIT<EIJ> columns, ERZ[] tableRef, EIq[] conditionRef, EnS mode, EID[] paging, cyb connection)
        {
            var condition = conditionRef[0];
            if (condition is EIV || condition is EIu)
            {
                var table = tableRef[0];
                var comparison = (EIu)condition;
                // Handles a comparison whose right operand is an `ERG`, and only when `kind` is
                // `Enn.i` or `Enn.y`.
                if (comparison.s() is ERG && (kind == Enn.i || kind == Enn.y))
                {
                    var subquery = ((ERG)comparison.s()).i();
                    // Folding requires all of the following: `EVJ.g` rejects the subquery's column
                    // list, the subquery has no `Ph()` items, and both tables answer `VV()`. The
                    // left operand and the subquery's first column must also both be `Eow`.
                    var supported = !EVJ.g(subquery.Xz()) && subquery.Ph().M() == 0 && subquery.XG().VV() && table.VV() && comparison.e() is Eow && subquery.Xz().w(0) is Eow;
                    if (!supported)
                    {
                        throw EVb.j("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() });
                    }

                    var alias = table.i();
                    var subqueryAlias = subquery.XG().i();
                    // Equal aliases would make the two sides of the join indistinguishable. For
                    // example, "t" and "t" become "t1" and "t2".
                    if (alias.Equals(subqueryAlias))
                    {
                        alias += "1";
                        subqueryAlias += "2";
                    }

                    var joined = new ERZ(subquery.XG().e(), subquery.XG().V(), subquery.XG().x(), subqueryAlias);
                    var outer = new ERZ(table.e(), table.V(), alias, alias);
                    var inner = new ERZ(joined.e(), table.V(), subqueryAlias, subqueryAlias);
                    // Joins the outer left operand, qualified to `outer`, with the subquery's
                    // first column, qualified to `inner`.
                    var joinCondition = new EIu(Ely.t(comparison.e(), comparison, qualifier.D(outer)), Enc.S, comparison.g(), Ely.t(subquery.Xz().w(0), (EnZ)null, qualifier.D(inner)));
                    mode = ChooseJoinMode(table, (Eow)comparison.e(), subquery.XG(), (Eow)subquery.Xz().w(0), connection, mode);
                    var join = new Eoo(mode, joined, joinCondition);
                    // Rebuilds the outer table with the new join attached, copying its remaining
                    // properties.
                    table = new ERZ(table.e(), table.V(), table.x(), alias, join, table.j(), table.t(), table.O(), table.f(), table.Y());
                    tableRef[0] = table;
                    // The comparison is replaced by the subquery's own condition, with its
                    // unqualified columns bound to the inner alias.
                    conditionRef[0] = (EIq)Ely.t(subquery.Pk(), (EnZ)null, qualifier.D(inner));
                    paging[0] = subquery.N();
                    paging[1] = subquery.B();
                    // Select-list items are qualified to the outer alias in place. Only entries
                    // that actually changed are replaced.
                    for (var index = 0; index < columns.M(); index++)
                    {
                        var column = columns.w(index);
                        var qualified = (EIJ)Ely.t(column, (EnZ)null, qualifier.D(outer));
                        if ((object)qualified != (object)column)
                        {
                            columns.K(index, qualified);
                        }
                    }
                }
            }
            else if (condition is EIm && (kind == Enn.q || kind == Enn.y))
            {
                // Reached for an `EIm` condition when `kind` is `Enn.q` or `Enn.y`. After folding,
                // the condition slot becomes null, so the node disappears from the result.
                var subquery = ((EIm)condition).g();
                var tables = new EIT<ERZ>();
                var table = tableRef[0];
                tables.Add(new ERZ(table.x(), table.i()));
                tables.Add(new ERZ(subquery.XG().x(), subquery.XG().i()));
                // `Ely.M` tests the subquery's condition against just the outer table and the
                // subquery's table. That result is part of the support check below, and a failed
                // check throws.
                var usesOnlyTheseTables = Ely.M(subquery.Pk(), tables);
                var supported = !EVJ.g(subquery.Xz()) && subquery.Ph().M() == 0 && subquery.XG().VV() && usesOnlyTheseTables;
                if (!supported)
                {
                    throw EVb.j("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() });
                }

                mode = ChooseJoinModeFromCondition(subquery.Pk(), connection, table, subquery.XG(), mode);
                // `Ely.X` merges the subquery's table and condition into the outer table, using
                // the chosen join mode.
                table = Ely.X(table, subquery.XG(), mode, false, false, subquery.Pk());
                tableRef[0] = table;
                conditionRef[0] = null;
            }
            else if (condition is EIl)
            {
                // Both sides are rewritten against the same table slot, so a join added while
                // rewriting the left side is already present when the right side is processed.
                var logical = (EIl)condition;
                var left = logical.N();
                var leftRef = new EIq[1] { (EIq)left };
                var right = logical.Y();
                var rightRef = new EIq[1] { (EIq)right };
                // When neither side changes and both are non-null, none of the branches below
                // assign, and the original node stays.
                RewriteCondition(columns, tableRef, leftRef, mode, paging, connection);
                RewriteCondition(columns, tableRef, rightRef, mode, paging, connection);
                // If either side changed and both survive, the node is rebuilt. If one side became
                // null, only the other side is kept. If both are null, the condition is null.
                if (((object)leftRef[0] != (object)left || (object)rightRef[0] != (object)right) && leftRef[0] != null && rightRef[0] != null)
                {
                    conditionRef[0] = new EIl(leftRef[0], logical.c(), rightRef[0]);
                }
                else if (leftRef[0] != null && rightRef[0] == null)
                {
                    conditionRef[0] = leftRef[0];
                }
                else if (rightRef[0] != null && leftRef[0] == null)
                {
                    conditionRef[0] = rightRef[0];
                }
                else if (leftRef[0] == null)
                {
                    conditionRef[0] = null;
                }
            }
            else if (condition is EIy && mode == EnS.Q)
            {
                // Only reached while `mode` is `EnS.Q`. The operand is rewritten with `EnS.S`, and
                // if it changes, the `EIy` wrapper is dropped in favour of the rewritten operand.
                var operand = ((EIy)condition).V();
                if (operand is EIq)
                {
                    var operandRef = new EIq[1] { (EIq)operand };
                    RewriteCondition(columns, tableRef, operandRef, EnS.S, paging, connection);
                    if ((object)operandRef[0] != (object)operand)
                    {
                        conditionRef[0] = operandRef[0];
                    }
                }
            }
        }
    }
}
