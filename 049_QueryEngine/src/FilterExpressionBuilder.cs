/*
 * Evaluates and renders a single comparison leaf of a filter. The constructor picks one
 * OperatorStrategy from the leaf's operator. BindFilter then gives that strategy the comparer and
 * both operands, and CompareOperands sends every runtime comparison through it. BuildPredicate
 * turns the leaf into a FilterSet. Depending on the shape, it splits IN lists into chunked
 * tuple-IN or equality predicates, inlines constant operands, remaps columns through a
 * ColumnKeyMap, or prints the leaf as it is. It also attaches a known result and, when the
 * comparer allows, a Disjunction that describes a column-versus-constant range.
 */
namespace QueryEngine {
    internal class FilterExpressionBuilder : FilterNodeBase, IRelation, IMatcher
    {
        /// <summary>
        /// Taken from expression.g() in the constructor. IsInOperator, IsNullSafeOperator,
        /// BuildDisjunction and MirrorOperator all test it.
        /// </summary>
        private AtomKind operatorKind;
        /// <summary>
        /// Chosen once in the constructor and never replaced. BindFilter initializes it, and every
        /// CompareOperands call goes through it.
        /// </summary>
        private OperatorStrategy strategy;
        private Binding binding;
        private bool forcedInclude;
        /// <summary>
        /// True only for the operator kinds that BuildPredicate may rewrite with InlineConstants
        /// and RemapColumns. MTCH, LIKE, unmatched kinds and placeholder operands leave it false.
        /// </summary>
        private bool simpleOperator = false;

        /// <summary>
        /// A ChildRef source always gets ContainsInStrategy, whatever its operator. Otherwise the
        /// operator kind picks the strategy through the else-if chain below, and any kind the chain
        /// doesn't list falls to UnresolvedStrategy.
        /// </summary>
        public FilterExpressionBuilder(LeafExpression expression, IRelation relation, Binding binding, bool forcedInclude) : base(expression.n(), relation, expression)
        {
            operatorKind = expression.g();
            this.binding = binding;
            this.forcedInclude = forcedInclude;
            AtomKind kind;
            if (IsPlaceholderOperand())
                strategy = new ContainsInStrategy();
            else
            {
                kind = operatorKind;
                // EQ and NSEQ share EqualStrategy, so both compare with lD and treat a wU()
                // operand on either side the same way.
                if (kind.Equals(AtomKind.EQ) || kind.Equals(AtomKind.NSEQ))
                {
                    strategy = new EqualStrategy();
                    simpleOperator = true;
                }
                else
                {
                    if (kind.Equals(AtomKind.GT))
                    {
                        strategy = new GreaterThanStrategy();
                        simpleOperator = true;
                    }
                    else
                    {
                        if (kind.Equals(AtomKind.GTE))
                        {
                            strategy = new GreaterOrEqualStrategy();
                            simpleOperator = true;
                        }
                        else
                        {
                            if (kind.Equals(AtomKind.LT))
                            {
                                strategy = new LessThanStrategy();
                                simpleOperator = true;
                            }
                            else
                            {
                                if (kind.Equals(AtomKind.LTE))
                                {
                                    strategy = new LessOrEqualStrategy();
                                    simpleOperator = true;
                                }
                                else
                                {
                                    if (kind.Equals(AtomKind.NE))
                                    {
                                        strategy = new NotEqualStrategy();
                                        simpleOperator = true;
                                    }
                                    else
                                    {
                                        // MTCH and LIKE are the two kinds that IsNullSafeOperator
                                        // reports. They get the strategies that override
                                        // IsNullOperand to false, and they don't set
                                        // simpleOperator.
                                        if (kind.Equals(AtomKind.MTCH))
                                        {
                                            strategy = new NullSafeEqualStrategy();
                                        }
                                        else
                                        {
                                            if (kind.Equals(AtomKind.LIKE))
                                            {
                                                strategy = new NullSafeNotEqualStrategy();
                                            }
                                            else
                                            {
                                                if (kind.Equals(AtomKind.BLE))
                                                {
                                                    // BLE builds the regex-backed LikeStrategy with a
                                                    // backslash as its escape character.
                                                    strategy = new LikeStrategy("\\");
                                                    simpleOperator = true;
                                                }
                                                else
                                                {
                                                    if (kind.Equals(AtomKind.IN))
                                                    {
                                                        strategy = new InStrategy();
                                                        simpleOperator = true;
                                                    }
                                                    else
                                                    {
                                                        if (kind.Equals(AtomKind.NIN))
                                                        {
                                                            strategy = new NotInStrategy();
                                                            simpleOperator = true;
                                                        }
                                                        else
                                                        {
                                                            if (kind.Equals(AtomKind.BTWN))
                                                            {
                                                                // BTWN maps to FalseStrategy, which returns False
                                                                // for every pair of values, including wU() ones.
                                                                strategy = new FalseStrategy();
                                                                simpleOperator = true;
                                                            }
                                                            else
                                                            {
                                                                // The fallback: its result is always Unknown, and
                                                                // simpleOperator stays false.
                                                                strategy = new UnresolvedStrategy();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool IsSimpleOperator()
        {
            return simpleOperator;
        }

        public override Binding ResultType()
        {
            return binding;
        }

        public AtomKind GetOperator()
        {
            return operatorKind;
        }

        /// <summary>
        /// True when the source leaf is a ChildRef. The constructor and BuildPredicate both branch
        /// on this before they look at the operator kind.
        /// </summary>
        public bool IsPlaceholderOperand()
        {
            return GetSource() is ChildRef;
        }

        public bool IsInOperator()
        {
            return operatorKind == AtomKind.IN;
        }

        /// <summary>
        /// BuildPredicate uses this to withdraw the handled flag when comparer.eo() doesn't contain
        /// the field.
        /// </summary>
        public bool IsNullSafeOperator()
        {
            return operatorKind == AtomKind.LIKE || operatorKind == AtomKind.MTCH;
        }

        /// <summary>
        /// base.BindFilter runs first, then strategy.Initialize. Initialize is where the strategy
        /// gets its comparer, and where LikeStrategy may compile its pattern ahead of time.
        /// </summary>
        public override void BindFilter(ExecutionContext context)
        {
            base.BindFilter(context);
            strategy.Initialize(context.co(), J(), i());

            // When DD() holds on either operand and the node has no source and no forced include,
            // the node is marked True with bH.
            bool alwaysTrue = ((J().DD() || i().DD()) && (!HasSource() && !IsForcedInclude()));
            if (alwaysTrue)
            {
                bH(BooleanValue.True);
            }
        }

        public override bool CanPushDown()
        {
            return true;
        }

        public override bool IsForcedInclude()
        {
            // A forced include passed to the constructor applies even when the base reports none.
            return base.IsForcedInclude() || forcedInclude;
        }

        public override bool HasSource()
        {
            // A non-null binding counts as a source even when the base has none.
            return binding != null || base.HasSource();
        }

        public override string GetSourceName()
        {
            // Returns null when binding or binding.q() is null. Otherwise it returns
            // binding.q().R().
            return binding == null ? null : (binding.q() == null ? null : binding.q().R());
        }

        /// <summary>
        /// Three special shapes are tried in order, and each may return early. The first is a
        /// placeholder InListExpression against a Record whose name matches the field alias. The
        /// second is a placeholder MultiColumnInListExpression against an InTargetsCondition. The
        /// third is a plain IN over an ExpressionList. Anything that doesn't return early reaches
        /// the generic path at the end, which prints the leaf, possibly rewritten, with a resolved
        /// known result and a range Disjunction.
        /// </summary>
        internal FilterSet BuildPredicate(Resolver resolver, bool handled, QueryField field, ColumnKeyMap columnMap, ExpressionSet constants, ComparerSource comparer)
        {
            System.Nullable<bool> knownResult;
            // A null-safe operator (LIKE or MTCH) stays handled only if comparer.eo() contains the
            // field.
            if (handled && IsNullSafeOperator() && !comparer.eo().Contains(field))
            {
                handled = false;
            }
            // An unhandled predicate starts with a known result of true. A handled one starts with
            // null, which ResolveKnownResult may fill in later.
            knownResult = !handled ? true : default(System.Nullable<bool>);
            ColumnRef2 left, right;

            if (IsPlaceholderOperand())
            {
                left = J();
                right = i();
                // InListExpression with a Record on the left is tested before the
                // MultiColumnInListExpression case, and that case is reached only through the
                // else.
                if (right is InListExpression && left is Record)
                {
                    if (IdentifierComparer.NamesEqual(((Record) left).cw().R(), field.GetAlias()))
                    {
                        // When the predicate is handled and the resolver has a source, the node is
                        // marked True and control goes to the generic path instead of producing IN
                        // text.
                        if (handled && resolver.HasSource())
                        {
                            bH(BooleanValue.True);
                        }
                        else
                        {
                            // The IN is produced here only when by() rejects the resolver's
                            // CONJUNCTION bucket. Otherwise control falls through to the generic
                            // path.
                            if (!by(resolver.GetBucket(ExecutionLevel.CONJUNCTION)))
                            {
                                handled = true;
                                knownResult = default(System.Nullable<bool>);
                                ExpressionBase leftExpression = ((LeafExpression) GetSource()).L();
                                ExpressionBase[] targets = new ExpressionBase[] { leftExpression };
                                object cardinality = resolver.GetCached(GetSource());
                                // Chunking happens only when the resolver has cached a
                                // PlanCardinality with HasKind() for this source. BuildInListSet
                                // returns null for an empty row list, and then the single IN text
                                // below is used.
                                if (cardinality is PlanCardinality && ((PlanCardinality) cardinality).HasKind())
                                {
                                    TypedList<TypedList<ExpressionBase>> valueRows = ((InListExpression) right).GetValueRows();
                                    FilterSet chunked = BuildInListSet((PlanCardinality) cardinality, targets, valueRows, handled, knownResult);
                                    if (chunked != null)
                                    {
                                        return chunked;
                                    }
                                }

                                string inText = ((InListExpression) right).GetSqlText();
                                // When the list has no SQL text, the predicate prints as "IN
                                // (NULL)" and its known result is forced to false.
                                if (inText == null)
                                {
                                    knownResult = false;
                                    inText = "IN (NULL)";
                                }

                                TextBuilder builder = new TextBuilder();
                                FormulaPrinter printer = FormulaPrinter.C();
                                builder.NV(printer.Mg(leftExpression));
                                builder.NV(" ").NV(inText);
                                // An IN produced this way carries no Disjunction, so no range
                                // information is attached.
                                return new FilterSet(handled, builder.ToString(), knownResult, (Disjunction) null);
                            }
                        }
                    }
                }
                else
                {
                    if (right is MultiColumnInListExpression && left is InTargetsCondition)
                    {
                        if (handled && resolver.HasSource())
                        {
                            bH(BooleanValue.True);
                        }
                        else
                        {
                            if (!by(resolver.GetBucket(ExecutionLevel.CONJUNCTION)))
                            {
                                handled = true;
                                knownResult = default(System.Nullable<bool>);
                                InTargetsCondition targetsCondition = (InTargetsCondition) left;
                                // The targets come from the InTargetsCondition for this field.
                                // Null targets skip chunking.
                                ExpressionBase[] targets = targetsCondition.CollectTargetValues(field);
                                if (targets != null)
                                {
                                    TypedList<TypedList<ExpressionBase>> valueRows;
                                    valueRows = ((InListExpression) right).GetValueRows();
                                    // This branch builds its own PlanCardinality (cU.Vi, -1) and
                                    // ignores any cached one.
                                    FilterSet chunked = BuildInListSet(new PlanCardinality(PlanCardinality.cU.Vi, -1), targets, valueRows, handled, knownResult);
                                    if (chunked != null)
                                    {
                                        return chunked;
                                    }
                                }

                                // Reached when targets are null or the row list is empty. The
                                // predicate then goes on to the generic path with a known result
                                // of false.
                                knownResult = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // For a non-placeholder IN over an ExpressionList, each item becomes a one-element
                // row. For example, x IN (1, 2, 3) gives rows [1], [2], [3] and the single target
                // x.
                if (IsInOperator())
                {
                    object cardinality;
                    cardinality = resolver.GetCached(GetSource());
                    if (cardinality is PlanCardinality && ((PlanCardinality) cardinality).HasKind())
                    {
                        ExpressionBase listExpression = ((LeafExpression) GetSource()).M();
                        if (listExpression is ExpressionList)
                        {
                            ExpressionBase leftExpression = ((LeafExpression) GetSource()).L();
                            {
                                ExpressionBase[] targets = new ExpressionBase[] { leftExpression };
                                ExpressionBase[] items = ((ExpressionList) listExpression).GetItems();
                                TypedList<TypedList<ExpressionBase>> valueRows = new TypedList<TypedList<ExpressionBase>>();
                                foreach (ExpressionBase item in items)
                                {
                                    TypedList<ExpressionBase> row = new TypedList<ExpressionBase>();
                                    row.Add(item);
                                    valueRows.Add(row);
                                }

                                FilterSet chunked = BuildInListSet((PlanCardinality) cardinality, targets, valueRows, handled, knownResult);
                                if (chunked != null)
                                {
                                    return chunked;
                                }
                            }
                        }
                    }
                }
            }

            // Constants are inlined and columns remapped only for an unhandled simple operator.
            // Either step signals a change by returning a different reference, and that change
            // makes the predicate handled. A null leaf means a constant side had wU(), so the
            // known result becomes false.
            LeafExpression leaf;
            leaf = (LeafExpression) GetSource();
            if (!handled && IsSimpleOperator())
            {
                leaf = InlineConstants(leaf, constants);
                leaf = RemapColumns(leaf, columnMap);
                if (leaf != GetSource())
                {
                    handled = true;
                    knownResult = leaf == null ? false : default(System.Nullable<bool>);
                }
            }

            // Any known result still null is resolved by evaluation here. The Disjunction is built
            // on every path that reaches this point.
            return new FilterSet(handled, FormulaPrinter.C().Mv(leaf), ResolveKnownResult(knownResult), BuildDisjunction(columnMap, comparer));
        }

        /// <summary>
        /// An existing known result is returned as is. Otherwise, when both operands satisfy DV()
        /// and neither is a SubQueryNodeBase, the node is evaluated with br(null): exactly
        /// BooleanValue.True gives true, and any other value gives false. An exception during
        /// evaluation is swallowed and leaves the result null.
        /// </summary>
        private System.Nullable<bool> ResolveKnownResult(System.Nullable<bool> knownResult)
        {
            if (knownResult != null)
            {
                return knownResult;
            }

            {
                ColumnRef2 left;
                ColumnRef2 right;
                left = J();
                right = i();
                if (right.DV() && left.DV() && !(right is SubQueryNodeBase) && !(left is SubQueryNodeBase))
                {
                    try
                    {
                        IValue value = br(null);
                        knownResult = value == BooleanValue.True;
                    }
                    catch (System.Exception)
                    {
                    }
                }

                return knownResult;
            }
        }

        /// <summary>
        /// Each operand that is in the constants set and is a SingleValueExpression is replaced
        /// with a ColumnRef built from its value's Dj() and wN(). Setting expression to null marks
        /// that a new LeafExpression has to be built. With no replacement, the same reference is
        /// returned, which is what BuildPredicate's reference check relies on. If either constant
        /// value has wU(), null is returned.
        /// </summary>
        private LeafExpression InlineConstants(LeafExpression expression, ExpressionSet constants)
        {
            ExpressionBase leftExpression = expression.L();
            ExpressionBase rightExpression = expression.M();
            AtomKind kind = expression.g();
            ColumnRef2 left;
            left = J();
            if (constants.Contains((IRelation) left) && left is SingleValueExpression)
            {
                IValue value = left.br(null);
                if (value.wU())
                {
                    return null;
                }

                leftExpression = new ColumnRef(new ColumnMeta(value.Dj(), value.wN(), (ConnectionInfo) null));
                expression = null;
            }

            ColumnRef2 right;
            right = i();
            if (constants.Contains((IRelation) right) && right is SingleValueExpression)
            {
                IValue value = right.br(null);
                if (value.wU())
                {
                    return null;
                }

                rightExpression = new ColumnRef(new ColumnMeta(value.Dj(), value.wN(), (ConnectionInfo) null));
                expression = null;
            }

            return expression != null ? expression : new LeafExpression(leftExpression, kind, rightExpression);
        }

        /// <summary>
        /// Mapping is all or nothing. If either side can't be mapped, the input expression comes
        /// back unchanged, and only a fully mapped pair produces a new LeafExpression with the same
        /// operator.
        /// </summary>
        private LeafExpression RemapColumns(LeafExpression expression, ColumnKeyMap columnMap)
        {
            if (expression == null)
            {
                return null;
            }

            // A null or empty map leaves the expression as it is, so BuildPredicate sees no change
            // from this step.
            if (columnMap == null || columnMap.GetCount() == 0)
            {
                return expression;
            }

            {
                ExpressionBase leftExpression = MapOperand(J(), expression.L(), columnMap);
                if (leftExpression == null)
                {
                    return expression;
                }

                {
                    ExpressionBase rightExpression = MapOperand(i(), expression.M(), columnMap);
                    if (rightExpression == null)
                    {
                        return expression;
                    }

                    return new LeafExpression(leftExpression, expression.g(), rightExpression);
                }
            }
        }

        /// <summary>
        /// The checks use the J() or i() operand, but a DV() Record returns the given expression,
        /// so a side replaced by InlineConstants keeps its replacement. A Record found in the map
        /// becomes a ResultColumn built from the mapped record's cw() and cD(). An unmapped Record
        /// or any non-Record gives null, which stops RemapColumns.
        /// </summary>
        private ExpressionBase MapOperand(ColumnRef2 operand, ExpressionBase expression, ColumnKeyMap columnMap)
        {
            if (operand is Record)
            {
                if (operand.DV())
                {
                    return expression;
                }

                Record record = (Record) operand;
                if (!columnMap.ContainsKey(record))
                {
                    return null;
                }

                {
                    Record mapped = columnMap.GetValue(record);
                    return new ResultColumn(mapped.cw(), mapped.cD());
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a single tuple IN from all the given rows. For example, targets [a, b] and rows
        /// [[1, 2], [3, 4]] give LeafExpression(ExpressionList[a, b], IN,
        /// ExpressionList[ExpressionList[1, 2], ExpressionList[3, 4]]), which is printed and added
        /// as one Predicate.
        /// </summary>
        private void AddInListPredicate(TypedList<Predicate> predicates, TypedList<TypedList<ExpressionBase>> rows, ExpressionBase[] targets, bool handled, System.Nullable<bool> knownResult)
        {
            ExpressionList[] rowLists = new ExpressionList[rows.CountItems()];
            int index = 0;
            while (index < rows.CountItems())
            {
                TypedList<ExpressionBase> row = rows.GetAt(index);
                ExpressionBase[] values = row.ToTypedArray(typeof(ExpressionBase));
                rowLists[index] = new ExpressionList(values);
                index++;
            }

            ExpressionList valueList = new ExpressionList(rowLists);
            ExpressionList targetList = new ExpressionList(targets);
            LeafExpression inExpression = new LeafExpression((ExpressionBase) targetList, AtomKind.IN, (ExpressionBase) valueList);
            predicates.Add(new Predicate(handled, FormulaPrinter.C().Mv(inExpression), knownResult, true, null));
        }

        /// <summary>
        /// Null or empty rows return null so the caller can use its fallback. When IsSingle()
        /// holds, rows are grouped into tuple-IN predicates of GetRepeatCount() rows each.
        /// Otherwise each row becomes its own AND chain of equalities. Either way the predicates
        /// are returned together as a FilterSet.
        /// </summary>
        private FilterSet BuildInListSet(PlanCardinality cardinality, ExpressionBase[] targets, TypedList<TypedList<ExpressionBase>> valueRows, bool handled, System.Nullable<bool> knownResult)
        {
            if (valueRows == null || valueRows.CountItems() == 0)
            {
                return null;
            }

            {
                TypedList<Predicate> predicates = new TypedList<Predicate>();
                if (cardinality.IsSingle())
                {
                    TypedList<TypedList<ExpressionBase>> chunk = new TypedList<TypedList<ExpressionBase>>();
                    Cursor2<TypedList<ExpressionBase>> cursor = valueRows.CreateEnumerator();
                    try
                    {
                        while (cursor.MoveNext())
                        {
                            TypedList<ExpressionBase> row = cursor.Current;
                            chunk.Add(row);
                            // A chunk is emitted as soon as it reaches the repeat count. For
                            // example, 5 rows with a count of 2 give chunks of 2, 2 and 1. A count
                            // of 0 or less is never reached, so every row ends up in the single
                            // trailing chunk.
                            if (chunk.CountItems() == cardinality.GetRepeatCount())
                            {
                                AddInListPredicate(predicates, chunk, targets, handled, knownResult);
                                // Clear lets the same list collect the next chunk.
                                chunk.Clear();
                            }
                        }
                    }
                    finally
                    {
                        if (cursor != null)
                        {
                            ((System.IDisposable) cursor).Dispose();
                        }
                    }

                    // Rows left over after the last full chunk become one more IN predicate.
                    if (chunk.CountItems() > 0)
                    {
                        AddInListPredicate(predicates, chunk, targets, handled, knownResult);
                    }
                }
                else
                {
                    Cursor2<TypedList<ExpressionBase>> cursor = valueRows.CreateEnumerator();
                    try
                    {
                        while (cursor.MoveNext())
                        {
                            // Row position k pairs with targets[k]. For example, targets [a, b]
                            // and row [1, 2] give a = 1 AND b = 2. A row must not have more values
                            // than there are targets.
                            TypedList<ExpressionBase> row = cursor.Current;
                            ExpressionBase value = row.GetAt(0);
                            ExpressionBase target = targets[0];
                            Expression condition = new LeafExpression(target, AtomKind.EQ, value);
                            {
                                int position = 1;
                                while (position < row.CountItems())
                                {
                                    value = row.GetAt(position);
                                    target = targets[position];
                                    LeafExpression equality = new LeafExpression(target, AtomKind.EQ, value);
                                    condition = new BinaryExpression(condition, Connective.AND, equality);
                                    position++;
                                }
                            }

                            predicates.Add(new Predicate(handled, FormulaPrinter.C().Mv(condition), knownResult, true, null));
                        }
                    }
                    finally
                    {
                        if (cursor != null)
                        {
                            ((System.IDisposable) cursor).Dispose();
                        }
                    }
                }

                return new FilterSet(predicates);
            }
        }

        /// <summary>
        /// A Disjunction is built only when comparer.eK().M() holds and both operands are Records.
        /// The constant side is one that satisfies DV() and isn't a SubQueryNodeBase, and the right
        /// side is checked first. If neither side qualifies, null is returned.
        /// </summary>
        private Disjunction BuildDisjunction(ColumnKeyMap columnMap, ComparerSource comparer)
        {
            if (!comparer.eK().M())
            {
                return null;
            }

            {
                Record constantSide = null;
                Record columnSide = null;
                AtomKind rangeKind = operatorKind;
                if ((J() is Record) && (i() is Record))
                {
                    Record left = (Record) J();
                    Record right = (Record) i();
                    if (right.DV() && !(right is SubQueryNodeBase))
                    {
                        columnSide = left;
                        constantSide = right;
                    }
                    else
                    {
                        if (left.DV() && !(left is SubQueryNodeBase))
                        {
                            columnSide = right;
                            constantSide = left;
                            // With the constant on the left, 5 < x is stored as x > 5.
                            rangeKind = MirrorOperator(operatorKind);
                        }
                    }
                }

                if (constantSide != null)
                {
                    // When the constant is on the left, the ordering operator is mirrored so the
                    // range applies to the column side.
                    Atom atom = new Atom(new SortKey(constantSide, comparer.es()), rangeKind, MergeMode.EXACT);
                    Conjunction conjunction = new Conjunction();
                    conjunction.Add(atom);
                    // The column side is swapped for its mapped Record when the map has it.
                    if (columnMap != null && columnMap.ContainsKey(columnSide))
                    {
                        columnSide = columnMap.GetValue(columnSide);
                    }

                    return new Disjunction(new SortKey(columnSide, comparer.es()), conjunction);
                }

                return null;
            }
        }

        /// <summary>
        /// Only the four ordering operators swap. EQ, NE and every other kind come back unchanged.
        /// </summary>
        private static AtomKind MirrorOperator(AtomKind kind)
        {
            if (kind == AtomKind.GT)
                return AtomKind.LT;
            if (kind == AtomKind.GTE)
                return AtomKind.LTE;
            if (kind == AtomKind.LT)
                return AtomKind.GT;
            if (kind == AtomKind.LTE)
                return AtomKind.GTE;
            return kind;
        }

        /// <summary>
        /// Every runtime comparison goes through the strategy chosen in the constructor.
        /// CompareValues follows the same path.
        /// </summary>
        protected override IValue CompareOperands(IValue left, IValue right)
        {
            IValue result = strategy.Evaluate(left, right);
            return result;
        }

        protected override IValue CompareValues(IValue left, IValue right)
        {
            IValue result = CompareOperands(left, right);
            return result;
        }

        /// <summary>
        /// Matches the regex metacharacters that LikeStrategy escapes with a backslash. Backslash
        /// isn't in the set, so the LIKE escape character passes through unchanged.
        /// </summary>
        private static System.Text.RegularExpressions.Regex regexSpecialChars = new System.Text.RegularExpressions.Regex(
            "[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

        /// <summary>
        /// Evaluate returns Unknown whenever IsNullOperand holds. Otherwise it calls ComputeResult
        /// with the comparer that Initialize stored, which stays null until BindFilter calls
        /// Initialize. Subclasses change the answer by overriding IsNullOperand, ComputeResult or
        /// Prepare.
        /// </summary>
        private abstract class OperatorStrategy
        {
            private ComparerSource comparer;

            protected abstract BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer);

            protected virtual bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = left.wU() || right.wU();
                return isNull;
            }

            public ConstantValue2 Evaluate(IValue left, IValue right)
            {
                if (IsNullOperand(left, right))
                {
                    return BooleanValue.Unknown;
                }

                return ComputeResult(left, right, comparer);
            }

            public void Initialize(ComparerSource comparer, ColumnRef2 left, ColumnRef2 right)
            {
                this.comparer = comparer;
                Prepare(left, right);
            }

            public virtual void Prepare(ColumnRef2 left, ColumnRef2 right)
            {
            }

            protected OperatorStrategy()
            {
            }
        }

        private sealed class GreaterThanStrategy : OperatorStrategy
        {
            /// <summary>
            /// The ordering strategies map the sign of left.lD(right, comparer) to True or False.
            /// This one needs a positive sign.
            /// </summary>
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                BooleanValue result = left.lD(right, comparer) > 0 ? BooleanValue.True : BooleanValue.False;
                return result;
            }

            public GreaterThanStrategy()
            {
            }
        }

        private sealed class GreaterOrEqualStrategy : OperatorStrategy
        {
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                BooleanValue result = left.lD(right, comparer) >= 0 ? BooleanValue.True : BooleanValue.False;
                return result;
            }

            public GreaterOrEqualStrategy()
            {
            }
        }

        private class EqualStrategy : OperatorStrategy
        {
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                // True only when lD returns exactly zero.
                BooleanValue result = left.lD(right, comparer) == 0 ? BooleanValue.True : BooleanValue.False;
                return result;
            }

            public EqualStrategy()
            {
            }
        }

        private class NotEqualStrategy : OperatorStrategy
        {
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                // The inverse of EqualStrategy: any non-zero lD result gives True.
                BooleanValue result = left.lD(right, comparer) == 0 ? BooleanValue.False : BooleanValue.True;
                return result;
            }

            public NotEqualStrategy()
            {
            }
        }

        private sealed class LessThanStrategy : OperatorStrategy
        {
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                // True only for a negative lD result.
                BooleanValue result = left.lD(right, comparer) < 0 ? BooleanValue.True : BooleanValue.False;
                return result;
            }

            public LessThanStrategy()
            {
            }
        }

        private sealed class LessOrEqualStrategy : OperatorStrategy
        {
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                // True for a zero or negative lD result.
                BooleanValue result = left.lD(right, comparer) <= 0 ? BooleanValue.True : BooleanValue.False;
                return result;
            }

            public LessOrEqualStrategy()
            {
            }
        }

        /// <summary>
        /// With IsNullOperand always false, wU() operands go straight to lD, so the result depends
        /// on how lD orders them.
        /// </summary>
        private sealed class NullSafeEqualStrategy : EqualStrategy
        {
            protected override bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = false;
                return isNull;
            }

            public NullSafeEqualStrategy()
            {
            }
        }

        /// <summary>
        /// Also skips the Unknown short-circuit, and returns False only when lD reports equality.
        /// </summary>
        private sealed class NullSafeNotEqualStrategy : NotEqualStrategy
        {
            protected override bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = false;
                return isNull;
            }

            public NullSafeNotEqualStrategy()
            {
            }
        }

        /// <summary>
        /// Matches the left operand's text against the right operand converted to an anchored,
        /// case-insensitive regex. The regex is compiled once in Prepare when the right side
        /// satisfies DV(), and otherwise rebuilt on every evaluation.
        /// </summary>
        private sealed class LikeStrategy : OperatorStrategy
        {
            private System.Text.RegularExpressions.Regex pattern;
            private string escape;
            private bool prepared;

            public LikeStrategy(string escape)
            {
                this.escape = escape;
            }

            private string EscapeRegex(string text)
            {
                string escaped = regexSpecialChars.Replace(text, "\\$0");
                return escaped;
            }

            /// <summary>
            /// Walks left from the first escape+wildcard occurrence to count adjacent escape
            /// characters. An even count, including zero when position is -1 and the loop doesn't
            /// run, replaces every wildcard. An odd count keeps that wildcard literal without its
            /// escape, replaces the wildcards before it, and recurses on the text after position +
            /// 2.
            /// </summary>
            private string ReplaceWildcard(string text, string wildcard, string replacement)
            {
                int escapeCount = 0;
                int position = text.IndexOf(escape + wildcard);
                {
                    int index = position;
                    while (index >= 0)
                    {
                        if (!StringUtil2.C(text, index, index + 1).Equals(escape))
                        {
                            break;
                        }

                        escapeCount++;
                        index--;
                    }
                }

                if (escapeCount % 2 <= 0)
                {
                    return text.Replace(wildcard, replacement);
                }

                {
                    string head = StringUtil2.C(text, 0, position);
                    string tail = ReplaceWildcard(StringUtil2.S(text, position + 2), wildcard, replacement);
                    return head.Replace(wildcard, replacement) + wildcard + tail;
                }
            }

            /// <summary>
            /// Metacharacters are escaped first so that the ".*" and "." added afterwards stay
            /// active. With the backslash escape given by the constructor, the three replacements
            /// at the end undo the escaping of '[', ']' and '^'. For example, "a%b_" becomes
            /// "a.*b." and then "^a.*b.$".
            /// </summary>
            private string ToRegexPattern(string like)
            {
                like = EscapeRegex(like);
                like = ReplaceWildcard(like, "%", ".*");
                like = ReplaceWildcard(like, "_", ".");
                like = like.Replace(escape + "[", "[");
                like = like.Replace(escape + "]", "]");
                like = like.Replace(escape + "^", "^");
                string regex = "^" + like + "$";
                return regex;
            }

            /// <summary>
            /// When the right side satisfies DV(), the pattern is compiled once and prepared is
            /// set, so ComputeResult reuses it.
            /// </summary>
            public override void Prepare(ColumnRef2 left, ColumnRef2 right)
            {
                if (right.DV())
                {
                    BuildPattern(right);
                    this.prepared = true;
                }
            }

            private void BuildPattern(IValue value)
            {
                // A null or wU() pattern value leaves pattern null, and ComputeResult then returns
                // Unknown.
                if (value == null || value.wU())
                {
                    pattern = null;
                    return;
                }

                {
                    string like = value.wN().ToString();
                    string regex = ToRegexPattern(like);
                    // The pattern ignores case, and Singleline lets '.' match newlines, so a
                    // multi-line value can still match ".*".
                    pattern = new System.Text.RegularExpressions.Regex(regex,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                        System.Text.RegularExpressions.RegexOptions.Singleline);
                    return;
                }
            }

            /// <summary>
            /// Only the left value's wU() gives Unknown from Evaluate. A wU() right value gives
            /// Unknown through the null pattern.
            /// </summary>
            protected override bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = left.wU();
                return isNull;
            }

            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                if (!this.prepared)
                {
                    BuildPattern(right);
                }

                if (pattern == null)
                {
                    return BooleanValue.Unknown;
                }

                return pattern.IsMatch(left.wN().ToString()) ? BooleanValue.True : BooleanValue.False;
            }
        }

        /// <summary>
        /// Returns False for every pair, because IsNullOperand never short-circuits.
        /// </summary>
        private sealed class FalseStrategy : OperatorStrategy
        {
            protected override bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = false;
                return isNull;
            }

            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                BooleanValue result = BooleanValue.False;
                return result;
            }

            public FalseStrategy()
            {
            }
        }

        /// <summary>
        /// IN never returns Unknown: a wU() left value gives False rather than Unknown.
        /// </summary>
        private class InStrategy : OperatorStrategy
        {
            protected override bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = false;
                return isNull;
            }

            /// <summary>
            /// Candidates that aren't a RowValueBase never contain anything. Otherwise the items
            /// are scanned in order until one is lD-equal to the value, and the finally block
            /// disposes the cursor even on the early return.
            /// </summary>
            protected virtual bool ContainsValue(IValue value, IValue candidates, ComparerSource comparer)
            {
                if (!(candidates is RowValueBase))
                {
                    return false;
                }

                Cursor2<IValue> cursor = ((RowValueBase) candidates).J();
                try
                {
                    while (cursor.MoveNext())
                    {
                        IValue item = cursor.Current;
                        if (item.lD(value, comparer) == 0)
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        ((System.IDisposable) cursor).Dispose();
                    }
                }

                return false;
            }

            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                BooleanValue result = left.wU() || !ContainsValue(left, right, comparer) ? BooleanValue.False : BooleanValue.True;
                return result;
            }

            public InStrategy()
            {
            }
        }

        /// <summary>
        /// Used for ChildRef sources. A wU() right side gives Unknown, and a wU() left side gives
        /// False through the inherited ComputeResult. The right value must be a ValueSet, because
        /// the cast fails otherwise.
        /// </summary>
        private sealed class ContainsInStrategy : InStrategy
        {
            protected override bool IsNullOperand(IValue left, IValue right)
            {
                bool isNull = right.wU();
                return isNull;
            }

            protected override bool ContainsValue(IValue value, IValue candidates, ComparerSource comparer)
            {
                bool contains = ((ValueSet) candidates).ContainsValue(value);
                return contains;
            }

            public ContainsInStrategy()
            {
            }
        }

        private sealed class NotInStrategy : InStrategy
        {
            /// <summary>
            /// A wU() left value gives False. Otherwise the result is True exactly when no
            /// candidate matches, which includes candidates that aren't a RowValueBase.
            /// </summary>
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                BooleanValue result = left.wU() || ContainsValue(left, right, comparer) ? BooleanValue.False : BooleanValue.True;
                return result;
            }

            public NotInStrategy()
            {
            }
        }

        /// <summary>
        /// Always Unknown: wU() operands short-circuit to Unknown in Evaluate, and every other pair
        /// reaches this ComputeResult.
        /// </summary>
        private sealed class UnresolvedStrategy : OperatorStrategy
        {
            protected override BooleanValue ComputeResult(IValue left, IValue right, ComparerSource comparer)
            {
                BooleanValue result = BooleanValue.Unknown;
                return result;
            }

            public UnresolvedStrategy()
            {
            }
        }
    }
}
