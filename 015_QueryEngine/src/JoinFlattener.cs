/*
 * Rewrites each table entry of a query group that contains a RightJoin link. The entry is first
 * rebuilt as a chain of TreeRewriter.U combinations, and then its leading RightJoin link is
 * replaced by a LeftJoin link with the two sides swapped. Rewrite sends join nodes into both of
 * their sides. Other ColumnDef nodes get a ScopeRewriter visit and then a scan of their table
 * list. HasRightJoin gates the work, so entries without a RightJoin keep their original object,
 * and the list goes back to the group only when some entry changed. The helpers are static and
 * build new IQueryClause and IReferenceCondition objects instead of editing their inputs.
 */
#region

using System.Collections.Generic;

#endregion

namespace QueryEngine
{
    internal sealed class JoinFlattener : Rewriter
    {
        public JoinFlattener(Rewriter parent, IList<System.Exception> errors) : base(parent, errors)
        {
        }

        public override void Rewrite(ColumnSpec source, IQueryResolver resolver)
        {
            // A source that is not a ColumnDef is left alone. A ColumnDef that is not an
            // IReferenceJoin is cast to IReferenceGroup below, so that branch expects only these
            // two shapes.
            switch (source is ColumnDef)
            {
                case false:
                    return;
                default:
                {
                    switch (source is IReferenceJoin)
                    {
                        case false:
                        {
                            var group = (IReferenceGroup) source;
                            // The scope visit runs before group.k() is read, so the table list
                            // scanned here is whatever the group holds after that visit.
                            var scope = new ScopeRewriter(this, j, resolver);
                            group.vX(scope);
                            var tables = group.k();
                            var changed = false;
                            // Each entry is tested on its own. An entry where HasRightJoin finds
                            // no RightJoin keeps its original object in the list.
                            for (var index = 0; index < tables.H(); index++)
                            {
                                var table = tables.r(index);
                                switch (HasRightJoin(table))
                                {
                                    case false:
                                        continue;
                                }

                                changed = true;
                                // Flattening runs first, so ConvertRightJoins receives the chain
                                // already rebuilt through TreeRewriter.U. The converted clause is
                                // stored back at the same index through tables.e.
                                var flattened = Flatten(table);
                                var converted = ConvertRightJoins(flattened);
                                tables.e(index, converted);
                            }

                            // The list is handed back through group.H only when at least one entry
                            // was replaced, so a group without a RightJoin is not written to.
                            switch (changed)
                            {
                                case true:
                                    group.H(tables);
                                    break;
                            }

                            break;
                        }
                        default:
                        {
                            var join = (IReferenceJoin) source;
                            // Both sides of a join node are rewritten with the same resolver, the
                            // M() side first and then the L() side.
                            Rewrite(join.M(), resolver);
                            Rewrite(join.L(), resolver);
                            break;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds a clause that has a condition chain. The starting table is copied without its
        /// chain. Then each linked table is copied with a null chain and combined onto the running
        /// result by TreeRewriter.U, which receives that link's W(), j(), G() and q(). A null
        /// clause, or one whose F() is null, is returned as the same object.
        /// </summary>
        private static IQueryClause Flatten(IQueryClause clause)
        {
            switch (clause != null && clause.F() != null)
            {
                case false:
                    return clause;
            }

            IQueryClause result;
            // The starting point depends on the clause's shape. For Ow() the clause's i() is used
            // as it is. For z() a two-argument clause is built from r() and p(). Otherwise a
            // four-argument clause is built from t(), L(), a() and p(). None of these passes F()
            // on, so the chain is rebuilt only by the loop below.
            switch (clause.Ow())
            {
                case true:
                {
                    result = clause.i();
                    break;
                }
                default:
                {
                    switch (clause.z())
                    {
                        case true:
                        {
                            result = new IQueryClause(clause.r(), clause.p());
                            break;
                        }
                        default:
                        {
                            result = new IQueryClause(clause.t(), clause.L(), clause.a(), clause.p());
                            break;
                        }
                    }

                    break;
                }
            }

            var condition = clause.F();
            do
            {
                var joined = condition.C();
                // The linked table is copied with null in its F() slot. Its own next link is read
                // separately through joined.F() at the end of the pass, so that link is added as a
                // later step instead of staying nested inside this copy.
                var table = new IQueryClause(joined.t(), joined.L(), joined.a(), joined.p(), null, joined.i(), joined.r(), joined.e(), joined.M());
                // When OD() holds for what has been built so far, that result is wrapped in a new
                // clause before the next table is combined. Example for A, B and C linked in that
                // order: pass one combines the starting copy of A with B. In pass two, if OD() is
                // true for that result, it is wrapped first and then combined with C.
                switch (result.OD())
                {
                    case true:
                        result = new IQueryClause(null, result);
                        break;
                }

                result = TreeRewriter.U(result, table, condition.W(), condition.j(), condition.G(), condition.q());
                condition = joined.F();
            } while (condition != null);

            return result;
        }

        /// <summary>
        /// Reports whether a RightJoin appears in the clause. When Ow() is true it descends into
        /// i(). If nothing is found there, it checks the kind W() of the first link in F(). If that
        /// link is not a RightJoin, it recurses into the link's C(), whose own F() holds the next
        /// link. A null clause, or one where neither OD() nor Ow() is true, gives false.
        /// </summary>
        private static bool HasRightJoin(IQueryClause clause)
        {
            var found = false;
            var skip = clause == null || !(clause.OD() || clause.Ow());
            switch (skip)
            {
                case false:
                {
                    skip = !clause.Ow();
                    switch (skip)
                    {
                        case false:
                        {
                            found = HasRightJoin(clause.i());
                            break;
                        }
                    }

                    // The link is examined only when nothing was found inside i() and OD() is
                    // true. F() is read without a null check, so the code relies on OD() being
                    // true only when F() is set.
                    skip = found || !clause.OD();
                    switch (skip)
                    {
                        case false:
                        {
                            var condition = clause.F();
                            skip = !(FeatureKind2.RightJoin == condition.W());
                            if (!skip)
                            {
                                found = true;
                            }
                            else
                            {
                                found = HasRightJoin(condition.C());
                            }

                            break;
                        }
                    }

                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// For "L RIGHT JOIN R ON c", builds "R LEFT JOIN L ON c". The row set is the same, but the
        /// column order of any "*" follows the new order. Only the first link of the clause is
        /// converted. A right side that is itself nested is converted first, and so is a nested
        /// joined side of any other join.
        /// </summary>
        private static IQueryClause ConvertRightJoins(IQueryClause clause)
        {
            // Holds the copy of the old leading table, which becomes the joined side of the new
            // LeftJoin link.
            IQueryClause left;
            switch (clause != null && (clause.OD() || clause.Ow()))
            {
                case false:
                    return clause;
                default:
                {
                    IQueryClause result;
                    // For an Ow() clause the inner i() is converted first. The clause is rebuilt
                    // only when the conversion returned a different object, so unchanged input
                    // keeps its identity and reference comparisons by callers stay meaningful.
                    switch (clause.Ow())
                    {
                        case true:
                        {
                            var subquery = clause.i();
                            var converted = ConvertRightJoins(subquery);
                            switch (subquery == converted)
                            {
                                case false:
                                    clause = new IQueryClause(clause.t(), clause.L(), clause.a(), clause.p(), clause.F(), converted, clause.r(), clause.e(), clause.M());
                                    break;
                            }

                            break;
                        }
                    }

                    switch (clause.F() != null)
                    {
                        case true:
                        {
                            var condition = clause.F();
                            switch (FeatureKind2.RightJoin == condition.W())
                            {
                                case true:
                                {
                                    var right = condition.C();
                                    // A right side for which Ow() is true is converted before it
                                    // becomes the new leading table.
                                    switch (right.Ow())
                                    {
                                        case true:
                                            right = ConvertRightJoins(right);
                                            break;
                                    }

                                    var rightTable = right;
                                    // The old leading table is copied into left without its F()
                                    // chain, and its shape picks the constructor. Ow() wraps i(),
                                    // which was already converted above. z() keeps r(), a() and
                                    // p(). OO() keeps only e(). Any other clause is copied field
                                    // by field with a null F().
                                    switch (clause.Ow())
                                    {
                                        case true:
                                        {
                                            var inner = clause.i();
                                            left = new IQueryClause(null, inner);
                                            break;
                                        }
                                        default:
                                        {
                                            switch (clause.z())
                                            {
                                                case true:
                                                    left = new IQueryClause(clause.r(), clause.a(), clause.p());
                                                    break;
                                                default:
                                                {
                                                    switch (clause.OO())
                                                    {
                                                        case true:
                                                            left = new IQueryClause(clause.e());
                                                            break;
                                                        default:
                                                            left = new IQueryClause(clause.t(), clause.L(), clause.a(), clause.p(), null, clause.i(), clause.r(), clause.e(), clause.M());
                                                            break;
                                                    }

                                                    break;
                                                }
                                            }

                                            break;
                                        }
                                    }

                                    // The new link keeps the original q(), G() and j() values but
                                    // takes the LeftJoin kind. The clause is then rebuilt from the
                                    // right table's fields with this link in its F() slot, so the
                                    // former right side now leads.
                                    condition = new IReferenceCondition(FeatureKind2.LeftJoin, left, condition.q(), condition.G(), condition.j());
                                    clause = new IQueryClause(rightTable.t(), rightTable.L(), rightTable.a(), rightTable.p(), condition, rightTable.i(), rightTable.r(), rightTable.e(), rightTable.M());
                                    break;
                                }
                                default:
                                {
                                    // For any other join kind, the joined side is converted only
                                    // when Ow() is true. The link and the clause are rebuilt only
                                    // if that conversion produced a new object.
                                    var joined = condition.C();
                                    var converted = joined.Ow() ? ConvertRightJoins(joined) : joined;
                                    switch (joined == converted)
                                    {
                                        case false:
                                            condition = new IReferenceCondition(condition.W(), converted, condition.q(), condition.G(), condition.j());
                                            clause = new IQueryClause(clause.t(), clause.L(), clause.a(), clause.p(), condition, clause.i(), clause.r(), clause.e(), clause.M());
                                            break;
                                    }

                                    break;
                                }
                            }

                            break;
                        }
                    }

                    result = clause;
                    return result;
                }
            }
        }
    }
}
