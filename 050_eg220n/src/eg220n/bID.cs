/*
 * Rewrites a select so the joins before the first one that touches an item from context.f(EGb.ECg)
 * are folded into a new aliased derived table, and the stopped join and the tables after it hang
 * off that table. bq walks the join chain from statement.XG(). For EnS.EBp joins it can pull
 * condition parts containing an excluded item out into the statement's filter, using CG. It then
 * rebuilds the kept joins back to front with CS and sets the wrapped result on the XS() copy. It
 * returns null when the statement is not an ERm, has no first table, or keeps no join.
 */
namespace eg220n
{
    internal class bID : bIh
    {
        public bID(bIw context)
            : base(context)
        {
        }

        protected override ERR bq(bIw context)
        {
            var statement = context.t();
            if (!(statement is ERm))
            {
                return null;
            }

            var excluded = context.f(EGb.ECg);
            var table = statement.XG();
            if (table == null)
            {
                return null;
            }

            var copy = (ERm)statement.XS();
            // joins and conditions are parallel lists filled in walk order. movedCondition gathers
            // the parts pulled out of EnS.EBp join conditions, and the remaining* locals describe
            // the first join that is not kept.
            EIT<Eoo> joins = null;
            EDh<EIq> conditions = null;
            EIq movedCondition = null;
            ERZ remainingTable = null;
            EnS remainingType = EnS.EBn;
            EIq remainingCondition = null;
            // Each step reads the current table's join L() and moves to that join's right table
            // R(). The walk ends at a table with no join or at the first join that is not kept.
            while (table != null && table.L() != null)
            {
                var join = table.L();
                var joinedTable = table.j();
                table = join.R();

                bool keepJoin = true;
                EIq condition = join.s();
                if (excluded != null)
                {
                    foreach (var item in excluded)
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        // A join is stopped outright when an excluded item is the join itself, its
                        // whole condition, the table j() reached from it, or that table's join.
                        if (item == join || item == condition)
                        {
                            keepJoin = false;
                            break;
                        }

                        if (joinedTable != null && (item == joinedTable || item == joinedTable.L()))
                        {
                            keepJoin = false;
                            break;
                        }

                        // Only items that bIw.V reports as Ho.ech against the condition go on to
                        // splitting; other items leave the join unchanged.
                        if (bIw.V(condition, item) != bIw.Ho.ech)
                        {
                            continue;
                        }

                        // Parts can be pulled out only from EnS.EBp joins, so any other join type
                        // holding such an item stops the walk here.
                        if (join.g() != EnS.EBp)
                        {
                            keepJoin = false;
                            break;
                        }

                        var parts = CG(condition, item);
                        if (parts == null)
                        {
                            keepJoin = false;
                            break;
                        }

                        // Pieces from several items or joins are chained left to right with
                        // Eou.eDB, and condition keeps what is left after each removal.
                        movedCondition = movedCondition == null ? parts[0] : new EIl(movedCondition, Eou.eDB, parts[0]);
                        condition = parts[1];
                    }
                }

                // The stopped join keeps its reduced condition and type, and its right table
                // becomes the join target of the new derived table. Any pieces already moved from
                // it stay in movedCondition.
                if (!keepJoin)
                {
                    remainingTable = table;
                    remainingCondition = condition;
                    remainingType = join.g();
                    break;
                }

                if (joins == null)
                {
                    joins = new EIT<Eoo>();
                }

                if (conditions == null)
                {
                    conditions = new EDh<EIq>();
                }

                joins.Add(join);
                conditions.Add(condition);
            }

            // Null here means the first table had no join or the very first join was stopped, so
            // there is nothing to fold.
            if (joins == null)
            {
                return null;
            }

            Eoo chain = null;
            // Going from the last kept join back to the first lets each new Eoo wrap the chain
            // built so far, and the last kept table gets a null join, which cuts off everything
            // after it. With kept joins J0 and J1, index 1 gives Eoo(J1 type, CS(J1.R(), null),
            // c1), and index 0 then gives Eoo(J0 type, CS(J0.R(), that), c0).
            for (int index = joins.M() - 1; index >= 0; index--)
            {
                var joinTable = CS(joins.w(index).R(), chain);
                var joinCondition = conditions.Wb(index);
                var joinType = joins.w(index).g();
                chain = new Eoo(joinType, joinTable, joinCondition);
            }

            // The copy's first table receives the rebuilt chain and becomes the j() of the derived
            // table. That table's own join, present only when a join was stopped, leads on to the
            // remaining tables.
            var baseTable = CS(copy.XG(), chain);
            var remainingJoin = remainingTable == null ? null : new Eoo(remainingType, remainingTable, remainingCondition);
            var alias = bIS.a("\x006D\x006A\x0031\x0032\x0033\x0034\x0035\x0036\x0037\x0038\x0039\x0030");
            var subquery = new ERZ((string)null, (string)null, alias, alias, remainingJoin, baseTable, (ERR)null, (Eqc)null);
            copy.vC(subquery);

            var where = copy.Pk();
            // Moved parts are combined with any existing Pk() filter through Eou.eDB and set back
            // with vq.
            if (movedCondition != null)
            {
                if (where != null)
                {
                    copy.vq(new EIl(where, Eou.eDB, movedCondition));
                }
                else
                {
                    copy.vq(movedCondition);
                }
            }

            return copy;
        }

        /// <summary>
        /// Builds a new ERZ from every accessor value of table except the join, which is replaced
        /// by join, possibly null.
        /// </summary>
        public static ERZ CS(ERZ table, Eoo join)
        {
            ERZ result = new ERZ(table.e(), table.V(), table.x(), table.i(), join, table.j(), table.t(), table.O(), table.f(), table.Y());
            return result;
        }

        /// <summary>
        /// Splits condition into [the part equal to target, the rest]. Only a tree of Eou.eDB nodes
        /// with EIq sides can be split. A side equal to target by == is returned with its sibling;
        /// otherwise recursion enters the side that bIw.V reports as Ho.ech, and the other side is
        /// reattached to the rest. For (A x B) x C with target B, the left side gives [B, A], so
        /// the result is [B, A x C]. Any other shape gives null.
        /// </summary>
        private EIq[] CG(EIq condition, object target)
        {
            if (condition is EIl)
            {
                EIl binary = (EIl)condition;
                if (binary.c() != Eou.eDB)
                {
                    return null;
                }

                EID leftExpression = binary.N();
                if (!(leftExpression is EIq))
                {
                    return null;
                }

                EIq left = (EIq)leftExpression;
                EID rightExpression = binary.Y();
                if (!(rightExpression is EIq))
                {
                    return null;
                }

                EIq right = (EIq)rightExpression;
                if (left == target)
                {
                    return new EIq[2] { left, right };
                }

                if (right == target)
                {
                    return new EIq[2] { right, left };
                }

                if (bIw.V(left, target) == bIw.Ho.ech)
                {
                    var parts = CG(left, target);
                    if (parts == null)
                    {
                        return null;
                    }

                    return new EIq[2] { parts[0], new EIl(parts[1], Eou.eDB, right) };
                }

                if (bIw.V(right, target) == bIw.Ho.ech)
                {
                    var parts = CG(right, target);
                    if (parts == null)
                    {
                        return null;
                    }

                    return new EIq[2] { parts[0], new EIl(parts[1], Eou.eDB, left) };
                }
            }

            return null;
        }
    }
}
