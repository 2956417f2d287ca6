/*
 * Rewrites a derived-table query whose source is a chain of joins. It walks the chain from the
 * root's GX() name and keeps reducing joins until it reaches the first one that an entry of
 * argument list 3 names directly or whose condition cannot give up a matching conjunct. The
 * reduced joins are rebuilt innermost-first with CloneWithJoin and hung under a new uniquely
 * aliased name, together with the join that stopped the walk. Conjuncts pulled out by
 * SplitConjunction are merged into the root's Gy() predicate through af().
 */
namespace DataProvider {
    internal class JoinTreeRewriter : QueryRewriter2 {
        public JoinTreeRewriter(PlanBuilder context) : base(context) { }
        public override bool IsDeferred() {
            bool result = true;
            return result;
        }
        /// <summary>
        /// Returns null, leaving the query untouched, when the root is not a DerivedTable, GX()
        /// gives no name, or no join in the chain can be reduced. Otherwise it edits and returns
        /// the DerivedTable obtained from node.Gh(), not node itself.
        /// </summary>
        protected override SelectStatement Build(PlanBuilder ownerContext, IScopeContext notUsed) {
            ColumnSchemaRow node = ownerContext.GetRoot();
            if (!(node is DerivedTable))
                return null;
            // Entries of argument list 3 decide which joins may be reduced; when the list is null,
            // every join in the chain qualifies.
            RecordList2<object> columnProperties = ownerContext.GetList((ArgumentKind)3);
            QualifiedName from = node.GX();
            if ((from == null))
                return null;
            DerivedTable root = (DerivedTable)node.Gh();
            ItemList2<Projection> reducedJoins = null;
            RecordList2<Predicate> reducedConditions = null;
            Predicate condition = null;
            QualifiedName fromMostLeft = null;
            ColumnKind op = (ColumnKind)9;
            Predicate lastCondition = null;
            // Each pass handles one join. from moves on to visitFrom.g() before the checks, so a
            // reducible join lets the walk continue from there.
            while ((from != null && from.GetCondition() != null)) {
                Projection visitFrom = from.GetCondition();
                QualifiedName visitMostLeft = from.GetParent();
                from = visitFrom.g();
                bool canReduce = true;
                Predicate otherCondition = visitFrom.j();
                if ((columnProperties != null)) {
                    using (ItemEnumerator<object> enumerator = columnProperties.CreateEnumerator()) {
                        while ((enumerator.MoveNext())) {
                            object v = enumerator.Current;
                            if ((v == null))
                                continue;
                            // An entry that is this join, its predicate, the current name's parent
                            // or that parent's join stops reduction here, and this join becomes
                            // the tail.
                            if (((v == visitFrom) || (v == otherCondition)) || ((visitMostLeft != null) && (((v == (object)visitMostLeft) || (v == visitMostLeft.GetCondition()))))) {
                                canReduce = false;
                                break;
                            }
                            if ((PlanBuilder.Match(otherCondition, v) != (PlanBuilder.MatchResult)1))
                                continue;
                            // A matched conjunct is only pulled out of a join whose q() is kind 3;
                            // any other kind blocks the join.
                            if ((visitFrom.q() != (ColumnKind)3)) {
                                canReduce = false;
                                break;
                            }
                            // The matched part is added to condition, chained with operator 1
                            // across joins, and the join keeps the rest. For otherCondition (A, 1,
                            // B) with B matched, condition gains B and otherCondition becomes A.
                            Predicate[] parts = SplitConjunction(otherCondition, v);
                            if ((parts == null)) {
                                canReduce = false;
                                break;
                            }
                            condition = ((condition == null) ? parts[0] : new BinaryPredicate(condition, (CompareOperator)1, parts[0]));
                            otherCondition = parts[1];
                        }
                    }
                }
                if ((canReduce)) {
                    if ((reducedJoins == null)) {
                        reducedJoins = new ItemList2<Projection>();
                    }
                    if ((reducedConditions == null)) {
                        reducedConditions = new RecordList2<Predicate>();
                    }
                    reducedJoins.Add(visitFrom);
                    reducedConditions.Add(otherCondition);
                    continue;
                }
                // The first join that cannot be reduced ends the walk. Its name, its remaining
                // predicate and its kind form the tail that is attached to the new name.
                fromMostLeft = from;
                lastCondition = otherCondition;
                op = visitFrom.q();
                break;
            }
            if ((reducedJoins == null))
                return null;
            Projection join = null;
            // Joins are rebuilt from last to first so that each one nests the next. With reduced
            // joins J1 and J2, J2 is built with a null join, then J1 carries J2, which keeps the
            // original order.
            for (int index = reducedJoins.GetCount() - 1; (index >= 0); index--) {
                QualifiedName joinedName = CloneWithJoin(reducedJoins.GetAt(index).g(), join);
                Predicate joinCondition = reducedConditions.GetAt(index);
                ColumnKind joinKind = reducedJoins.GetAt(index).q();
                join = new Projection(joinKind, joinedName, joinCondition);
            }
            // The root's own GX() name is cloned with the rebuilt chain. The new aliased name
            // takes that clone through E() and the tail through o().
            QualifiedName retVal = CloneWithJoin(root.GX(), join);
            Projection fromTail = ((fromMostLeft == null) ? null : new Projection(op, fromMostLeft, lastCondition));
            string alias = (CreateFor.Uniquify("mj1234567890"));
            QualifiedName newSelectFrom = QualifiedName.BeginWithParts(null, null, alias).o(fromTail).E(retVal).H(null).r(null).U();
            root.yu(newSelectFrom);
            Predicate js = root.Gy();
            // Conditions moved out of the joins are combined with the root's existing Gy()
            // predicate using operator 1, or set alone when there is none.
            if ((condition != null)) {
                if ((js != null)) {
                    root.af(new BinaryPredicate(js, (CompareOperator)1, condition));
                } else {
                    root.af(condition);
                }
            }
            return root;
        }

        /// <summary>
        /// Copies catalog, schema, name, alias, parent, source, options, ordering and hint from
        /// name into a new QualifiedName, passing join to o() in place of the original's own join.
        /// </summary>
        public static QualifiedName CloneWithJoin(QualifiedName name, Projection join) {
            return QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).U(name.GetAlias()).o(join).E(name.GetParent()).H(name.GetSource()).r(name.GetOptions()).F(name.GetOrdering()).l(name.GetHint()).U();
        }

        /// <summary>
        /// Returns a pair of {matched conjunct, rest}, or null. The predicate must be an operator-1
        /// BinaryPredicate with predicates on both sides. A side that is target itself is taken
        /// directly; otherwise the search recurses into a side that matches target with result 1.
        /// For ((A, B), C) with target B, the left side yields {B, A} and the result is {B, (A,
        /// C)}. When the right side is recursed into, the rest is built as (rest, left).
        /// </summary>
        private Predicate[] SplitConjunction(Predicate predicate, object target) {
            BinaryPredicate binary = predicate as BinaryPredicate;
            if ((binary == null))
                return null;
            if (binary.GetOperator() != (CompareOperator)1)
                return null;
            Expression left = binary.GetLeft();
            Predicate leftPredicate = left as Predicate;
            if ((leftPredicate == null))
                return null;
            Expression right = binary.GetRight();
            Predicate rightPredicate = right as Predicate;
            if ((rightPredicate == null))
                return null;
            if (((leftPredicate == target))) {
                return new Predicate[2] { leftPredicate, rightPredicate };
            } else if (((rightPredicate == target))) {
                return new Predicate[2] { rightPredicate, leftPredicate };
            } else if ((PlanBuilder.Match(leftPredicate, target) == (PlanBuilder.MatchResult)1)) {
                Predicate[] parts = SplitConjunction(leftPredicate, target);
                if ((parts == null))
                    return null;
                return new Predicate[2] { parts[0], new BinaryPredicate(parts[1], (CompareOperator)1, rightPredicate) };
            } else if ((PlanBuilder.Match(rightPredicate, target) == (PlanBuilder.MatchResult)1)) {
                Predicate[] parts = SplitConjunction(rightPredicate, target);
                if ((parts == null))
                    return null;
                return new Predicate[2] { parts[0], new BinaryPredicate(parts[1], (CompareOperator)1, leftPredicate) };
            }
            return null;
        }
    }

    /// <summary>
    /// Adds nothing, so it behaves exactly like JoinTreeRewriter.
    /// </summary>
    internal class CompositeRewriter : JoinTreeRewriter {
        public CompositeRewriter(PlanBuilder context) : base(context) { }
    }
}
