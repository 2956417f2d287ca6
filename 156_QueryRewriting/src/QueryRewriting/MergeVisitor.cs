using System;

namespace QueryRewriting
{
    /// <summary>
    /// Merges redundant criteria of the where clause.
    /// </summary>
    internal class MergeVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Column types are resolved against this statement's source, not against each nested
        /// select.
        /// </summary>
        private readonly QueryNode statement;

        #region MergeMatch class, used to store criteria information.

        /// <summary>
        /// Store the criteria information.
        /// </summary>
        internal sealed class MergeMatch
        {
            /// <summary>
            /// The criterion.
            /// </summary>
            private BinaryExpression criteria;

            /// <summary>
            /// The select item that is the operand of criterion.
            /// </summary>
            private string columnName;

            /// <summary>
            /// Whether the criterion can be replaced.
            /// </summary>
            private bool replaceable;

            /// <summary>
            /// Give value.
            /// </summary>
            /// <param name="e">The criterion.</param>
            /// <param name="f">The select item name.</param>
            /// <param name="g">Whether the criterion can be replaced.</param>
            public MergeMatch(BinaryExpression e, string f, bool g)
            {
                criteria = e;
                columnName = f;
                replaceable = g;
            }

            /// <summary>
            /// Get the criterion.
            /// </summary>
            /// <returns>Return the criterion.</returns>
            public BinaryExpression GetCriteria()
            {
                BinaryExpression _fCM = criteria;
                return _fCM;
            }

            /// <summary>
            /// Return the select item that is operand of the criterion.
            /// </summary>
            /// <returns>Return the select item that is operand of the criterion.</returns>
            public string GetColumnName()
            {
                string _fCM = columnName;
                {
                    return _fCM;
                }
            }

            /// <summary>
            /// Return whether the criterion can be replaced.
            /// </summary>
            /// <returns>True if it can be replaced.</returns>
            public bool IsReplaceable()
            {
                bool _fCM = replaceable;
                {
                    return _fCM;
                }
            }
        }
        #endregion

        #region InnerMatcher class. Compare two criterion, and figure out whether replace has side effect.

        /// <summary>
        /// Compare the left's criterion.
        /// </summary>
        internal sealed class InnerMatcher : CriteriaComparer
        {
            /// <summary>
            /// Default construtor.
            /// </summary>
            public InnerMatcher()
            {
                // Only numeric and date-like constants are compared; string and boolean comparison
                // stay off.
                this.CompareComparables = true;
                this.CompareObjects = true;
            }

            /// <summary>
            /// Compare the criteria.
            /// </summary>
            /// <param name="_eBAB">The criterion.</param>
            /// <param name="_fBAB">The criterion that is referenced.</param>
            /// <param name="gBAB">The position.</param>
            /// <param name="hBAB">The relation symbol.</param>
            /// <returns>Return true, if they can be compared.</returns>
            public override bool Compare(BinaryExpression _eBAB,
                BinaryExpression _fBAB, int gBAB, LogicalOperator hBAB)
            {
                // Only the right-hand operands are compared; the caller has already matched the
                // column on the left.
                CriteriaComparer.ComparisonResult _iBAB = CompareOperands(_eBAB.N(),
                    _fBAB.N(), gBAB);
                if (_iBAB == CriteriaComparer.ComparisonResult.Y)
                {
                    // Operands that cannot be compared throw, so the caller keeps both criteria
                    // untouched.
                    throw SqlErrors.S("The criteria can't be compared!");
                }

                // For the first operator the stricter bound wins, and true means the new criterion
                // replaces the stored one.
                if (hBAB == LogicalOperator.K)
                {
                    if (_iBAB == CriteriaComparer.ComparisonResult.F)
                    {
                        return true;
                    }
                    else if (_iBAB == CriteriaComparer.ComparisonResult.I)
                    {
                        ConditionOperator _jBAB = _eBAB.G();
                        ConditionOperator _kBAB = _fBAB.G();

                        // With equal values, the operator pair decides which of the two criteria
                        // is the narrower one.
                        if ((_jBAB == ConditionOperator.T) && (_kBAB == ConditionOperator.p))
                        {
                            return true;
                        }
                        else if ((_jBAB == ConditionOperator.p) && (_kBAB == ConditionOperator.T))
                        {
                            return false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (hBAB == LogicalOperator.R)
                {
                    // For the second operator the choice is reversed, so the looser bound is kept.
                    if (_iBAB == CriteriaComparer.ComparisonResult.F)
                    {
                        return false;
                    }
                    else if (_iBAB == CriteriaComparer.ComparisonResult.I)
                    {
                        ConditionOperator _jBAB = _eBAB.G();
                        ConditionOperator _kBAB = _fBAB.G();

                        if ((_jBAB == ConditionOperator.T) && (_kBAB == ConditionOperator.p))
                        {
                            return false;
                        }
                        else if ((_jBAB == ConditionOperator.p) && (_kBAB == ConditionOperator.T))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    throw SqlErrors.S("Not Supported!");
                }
            }
        }
        #endregion

        #region OuterMatcher class, Compare two criterion, and figure out whether replace has side effect.

        /// <summary>
        /// Compare the left's criterion.
        /// </summary>
        internal sealed class OuterMatcher : CriteriaComparer
        {
            /// <summary>
            /// Default construtor.
            /// </summary>
            public OuterMatcher()
            {
                this.CompareComparables = true;
                this.CompareObjects = true;
            }

            /// <summary>
            /// Compare the criteria.
            /// </summary>
            /// <param name="_eBAC">The criterion.</param>
            /// <param name="_fBAC">The criterion that is referenced.</param>
            /// <param name="gBAC">The position.</param>
            /// <param name="hBAC">The relation symbol.</param>
            /// <returns>Return true, if they can be compared.</returns>
            public override bool Compare(BinaryExpression _eBAC,
                BinaryExpression _fBAC, int gBAC, LogicalOperator hBAC)
            {
                // The outer matcher mirrors the inner one for the other pair of operators, with
                // the outcomes reversed.
                CriteriaComparer.ComparisonResult _iBAC = CompareOperands(_eBAC.N(),
                    _fBAC.N(), gBAC);
                if (_iBAC == CriteriaComparer.ComparisonResult.Y)
                {
                    throw SqlErrors.S("The criteria can't be compared!");
                }

                // Here a larger new value is never preferred, while a smaller one is.
                if (hBAC == LogicalOperator.K)
                {
                    if (_iBAC == CriteriaComparer.ComparisonResult.F)
                    {
                        return false;
                    }
                    else if (_iBAC == CriteriaComparer.ComparisonResult.I)
                    {
                        ConditionOperator _jBAC = _eBAC.G();
                        ConditionOperator _kBAC = _fBAC.G();

                        if ((_jBAC == ConditionOperator.U) && (_kBAC == ConditionOperator.e))
                        {
                            return true;
                        }
                        else if ((_jBAC == ConditionOperator.e) && (_kBAC == ConditionOperator.U))
                        {
                            return false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (hBAC == LogicalOperator.R)
                {
                    if (_iBAC == CriteriaComparer.ComparisonResult.F)
                    {
                        return true;
                    }
                    else if (_iBAC == CriteriaComparer.ComparisonResult.I)
                    {
                        ConditionOperator _jBAC = _eBAC.G();
                        ConditionOperator _kBAC = _fBAC.G();

                        if ((_jBAC == ConditionOperator.U) && (_kBAC == ConditionOperator.e))
                        {
                            return false;
                        }
                        else if ((_jBAC == ConditionOperator.e) && (_kBAC == ConditionOperator.U))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    throw SqlErrors.S("Not Supported!");
                }
            }
        }
        #endregion

        /// <summary>
        /// Construct the object.
        /// </summary>
        /// <param name="e">The parent listener.</param>
        /// <param name="f">The exception collector.</param>
        /// <param name="g">The sql object.</param>
        public MergeVisitor(ExpressionVisitor e, ResultList<Exception> f, QueryNode g)
            : base(e, f)
        {
            statement = g;
        }

        /// <summary>
        /// Walk the sql, find the criteria of the where clause, and merge them.
        /// </summary>
        /// <param name="e">The sql object.</param>
        /// <param name="f">The schema metadata.</param>
        /// <param name="g">The collector for exceptions.</param>
        public override void Rewrite(
            QueryNode e, IDataSource f, QueryScope g)
        {
            if (!(e is ColumnSetNode))
            {
                return;
            }

            if (e is JoinNode)
            {
                Rewrite(((JoinNode)e).t(), f, g);
                Rewrite(((JoinNode)e).E(), f, g);
            }
            else
            {
                SelectNode _eAM = (SelectNode)e;
                ErrorCollectingWalker _fAM = new ErrorCollectingWalker(this, d, f, g);
                _fAM.Walk(_eAM);

                // Only the where condition of this select is merged.
                PredicateNode _hAM = _eAM.Tf();

                // A single comparison has nothing to merge with.
                if ((_hAM == null) || (_hAM is BinaryExpression))
                {
                    return;
                }

                // Zero means the tree mixes logical operators; merging is then skipped because
                // regrouping would change the meaning.
                LogicalOperator _iAM = 0;
                if (UsesOperator(_hAM, LogicalOperator.K))
                {
                    _iAM = LogicalOperator.K;
                }
                else if (UsesOperator(_hAM, LogicalOperator.R))
                {
                    _iAM = LogicalOperator.R;
                }

                if (_iAM == 0)
                {
                    return;
                }

                ResultList<MergeMatch> _jAM = new ResultList<MergeMatch>();
                ResultList<ConditionOperator> _kAM = new ResultList<ConditionOperator>();
                // First pass: only criteria using this pair of operators are merged, with the
                // inner matcher.
                _kAM.Add(ConditionOperator.T);
                _kAM.Add(ConditionOperator.p);
                bool _lAM = false;
                if (CollectCriteria(_hAM, _kAM, new InnerMatcher(), _jAM, _iAM, f, g))
                {
                    // The rebuilt tree feeds the second pass, so both passes can apply to one
                    // condition.
                    _hAM = BuildTree(_jAM, _iAM);
                    _lAM = true;
                }

                // The lists are reset so the second pass starts with no matches left from the
                // first.
                _jAM.Clear();
                _kAM.Clear();
                // Second pass: the other operator pair, with the outer matcher.
                _kAM.Add(ConditionOperator.U);
                _kAM.Add(ConditionOperator.e);

                if (CollectCriteria(_hAM, _kAM, new OuterMatcher(), _jAM, _iAM, f, g))
                {
                    _hAM = BuildTree(_jAM, _iAM);
                    _lAM = true;
                }

                // The where clause is only replaced when a pass actually changed it.
                if (_lAM)
                {
                    _eAM.iw(_hAM);
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Whether the criterion uses the same logical operator everywhere.
        /// </summary>
        /// <param name="e">The criterion.</param>
        /// <param name="f">The logical operator.</param>
        /// <returns>Return true, if it can be.</returns>
        private bool UsesOperator(PredicateNode e, LogicalOperator f)
        {
            // A comparison leaf counts as consistent and any other leaf stops the merge; only
            // logical nodes are checked against the operator.
            if (e is LogicalCondition)
            {
                LogicalCondition _eBAD = (LogicalCondition)e;
                if (f != _eBAD.GetKind())
                {
                    return false;
                }

                Expression _fBAD = _eBAD.GetLeft();

                if (_fBAD is PredicateNode)
                {
                    if (!UsesOperator((PredicateNode)_fBAD, f))
                    {
                        return false;
                    }
                }

                Expression _gBAD = _eBAD.GetRight();

                if (_gBAD is PredicateNode)
                {
                    if (!UsesOperator((PredicateNode)_gBAD, f))
                    {
                        return false;
                    }
                }
            }
            else if (!(e is BinaryExpression))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Whether to deal with the node.
        /// </summary>
        /// <param name="eBAE">The node to be dealt.</param>
        /// <param name="fBAE">The criterion of collecting, sign plus.</param>
        /// <param name="gBAE">The operation of replace.</param>
        /// <param name="hBAE">The set to be added to.</param>
        /// <param name="iBAE">The logical operator.</param>
        /// <param name="jBAE">The schema metadata.</param>
        /// <param name="kBAE">The collector to be added.</param>
        /// <returns>Return true, if it can be replaced.</returns>
        private bool CollectCriteria(Expression eBAE, ResultList<ConditionOperator> fBAE,
            CriteriaComparer gBAE, ResultList<MergeMatch> hBAE, LogicalOperator iBAE,
            IDataSource jBAE, QueryScope kBAE)
        {
            if (eBAE is BinaryExpression)
            {
                BinaryExpression _mBAE = (BinaryExpression)eBAE;
                ConditionOperator _oBAE = _mBAE.G();
                // Criteria that are not on a column keep a null name and are marked as not
                // replaceable, so they survive as they are.
                string _pBAE = null;
                bool _qBAE = true;
                bool _rBAE = false;

                MergeMatch _sBAE = null;

                if (ContainsOperator(_oBAE, fBAE))
                {
                    if (_mBAE.U() is ColumnReference)
                    {
                        ColumnReference _uBAE = (ColumnReference)_mBAE.U();
                        _pBAE = _uBAE.m();

                        Expression _yBAE = _mBAE.N();

                        // A merge is only possible when the right side is a constant value.
                        if ((_yBAE is VariableExpression) && ((VariableExpression)_yBAE).HasScope())
                        {
                            // we could construct the criteria only if
                            // the expression is constant.
                            _sBAE = new MergeMatch(_mBAE, _pBAE, true);

                            // try to replace the existed criteria.
                            for (int _xBAE =
                                hBAE.ra() - 1; _xBAE >= 0; _xBAE--)
                            {
                                MergeMatch _zBAE = hBAE.LB(_xBAE);

                                // Column names are matched through the string helper, not by
                                // object identity.
                                if (!_zBAE.IsReplaceable() || (!StringUtil2.uQ(
                                        _pBAE, _zBAE.GetColumnName())))
                                {
                                    continue;
                                }

                                if (!ContainsOperator(_zBAE.GetCriteria().G(), fBAE))
                                {
                                    continue;
                                }

                                // not support different operations.
                                try
                                {
                                    if (gBAE.Compare(_mBAE,
                                        _zBAE.GetCriteria(), GetColumnType(
                                        _pBAE, jBAE, kBAE), iBAE))
                                    {
                                        // The earlier criterion is removed and the new one is
                                        // added below in its place.
                                        hBAE.U(_xBAE);
                                    }
                                    else
                                    {
                                        // The new criterion is dropped because the earlier one
                                        // already covers it.
                                        _qBAE = false;
                                    }

                                    // Only the first comparable match is handled; later ones wait
                                    // for another pass.
                                    _rBAE = true;
                                    break;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }

                // Every criterion that was not dropped is kept in its original order, so the tree
                // can be rebuilt.
                if (_qBAE)
                {
                    hBAE.Add((_sBAE != null) ? _sBAE : new MergeMatch(
                        _mBAE, _pBAE, false));
                }

                return _rBAE;
            }
            else if (eBAE is LogicalCondition)
            {
                LogicalCondition _tBAE = (LogicalCondition)eBAE;
                // The non-short-circuit OR makes both sides be collected even when the left
                // already reports a change.
                return CollectCriteria(_tBAE.GetLeft(), fBAE, gBAE, hBAE, iBAE,
                    jBAE, kBAE) | CollectCriteria(_tBAE.GetRight(), fBAE, gBAE, hBAE, iBAE,
                    jBAE, kBAE);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Find the type of the column. If not found, throw exception.
        /// </summary>
        /// <param name="e">The column.</param>
        /// <param name="f">The schema metadata.</param>
        /// <param name="g">The collector for exceptions.</param>
        /// <returns>Return the type of the column.</returns>
        private int GetColumnType(string e,
            IDataSource f, QueryScope g)
        {
            SelectQuery _iAL = statement.Tv();
            string _jAL = _iAL.GetName();

            // For names found in the query scope, -99 means the type is unknown, and the comparer
            // then infers it from the constants.
            if (QueryExpressionUtils.NameInScope(_jAL, g))
            {
                return -99;
            }

            ColumnInfo2[] _kAL
                = f.LoadColumns(_iAL.GetCatalog(), _iAL.GetSchema(), _jAL);
            for (int _lAL = 0; _lAL < _kAL.Length;
                _lAL++)
            {
                ColumnInfo2 mAL = _kAL[_lAL];
                if (StringUtil2.uQ(e, mAL.J()))
                {
                    return mAL.m();
                }
            }

            // Throwing here ends up in the caller's catch, which keeps both criteria.
            throw SqlErrors.S("The column meta is not found!");
        }

        /// <summary>
        /// Judge whether the element is in the set.
        /// </summary>
        /// <param name="e">The element.</param>
        /// <param name="f">The set.</param>
        /// <returns>Return true, if it is in the set.</returns>
        private bool ContainsOperator(ConditionOperator e, ResultList<ConditionOperator> f)
        {
            for (int g = 0; g < f.ra(); g++)
            {
                if (e != f.LB(g))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Use specified operation to organize the list to a tree.
        /// </summary>
        /// <param name="e">The list.</param>
        /// <param name="f">The operation to organize a tree.</param>
        /// <returns>Return the tree.</returns>
        private PredicateNode BuildTree(ResultList<MergeMatch> e, LogicalOperator f)
        {
            ResultList<PredicateNode> g = new ResultList<PredicateNode>();
            for (int h = 0; h < e.ra(); h++)
            {
                g.Add(e.LB(h).GetCriteria());
            }

            // The kept criteria are joined again with the single operator the original tree used.
            PredicateNode i = NameNormalizer.E(g, f);
            return i;
        }
        #endregion
    }
}
