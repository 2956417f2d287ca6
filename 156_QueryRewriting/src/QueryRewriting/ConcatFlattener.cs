namespace QueryRewriting
{
    /// <summary>
    /// Flattens the concatenations of the select list.
    /// </summary>
    internal sealed class ConcatFlattener : INodeComparer
    {
        /// <summary>
        /// Whether the expresson is a concatenation.
        /// </summary>
        /// <param name="eCB7">The expression.</param>
        /// <param name="fCB7">The parent expression.</param>
        /// <returns>Return true, if it is a concatenation.</returns>
        public bool Compare(Expression eCB7, Expression fCB7)
        {
            // A null list only tests the shape; no operands are collected.
            bool _gCB7 = this.CollectOperands(eCB7, null);
            return _gCB7;
        }

        /// <summary>
        /// Try to find the operands of the concatenation in the given expression.
        /// </summary>
        /// <param name="d">The expression.</param>
        /// <param name="e">The operands found.</param>
        /// <returns>Return true, if the expression is a concatenation.</returns>
        private bool CollectOperands(Expression d, ExpressionList<Expression> e)
        {
            BinaryOperator _mCB7 = null;

            if (d is ColumnAliasNode && ((ColumnAliasNode)d).Ld() is BinaryOperator)
            {
                _mCB7 = (BinaryOperator)((ColumnAliasNode)d).Ld();
            }
            else if (d is BinaryOperator)
            {
                _mCB7 = (BinaryOperator)d;
            }
            else
            {
                return false;
            }

            // Only operator code 0 counts as concatenation; any other binary operator stops the
            // flattening.
            if (_mCB7.W() != 0)
            {
                return false;
            }

            bool _nCB7 = true;

            // Left operands are walked before right ones, so a || b || c keeps the order a, b, c.
            if (_mCB7.E() is BinaryOperator)
            {
                _nCB7 = this.CollectOperands(_mCB7.E(), e);
            }
            else if (e != null)
            {
                e.Add(_mCB7.E());
            }

            bool _oCB7 = true;

            if (_mCB7.Y() is BinaryOperator)
            {
                _oCB7 = this.CollectOperands(_mCB7.Y(), e);
            }
            else if (e != null)
            {
                e.Add(_mCB7.Y());
            }

            // A single nested operator that is not a concatenation makes the whole chain fail.
            return _nCB7 ? _oCB7 : false;
        }

        /// <summary>
        /// Merge the nested concatenations into one CONCAT call.
        /// </summary>
        /// <param name="d">The expression.</param>
        /// <param name="e">The parent expression.</param>
        /// <returns>Return the optimized expression.</returns>
        public Expression Merge(Expression d, Expression e)
        {
            if (d is ColumnAliasNode)
            {
                Expression2 _hCB7 = (Expression2)d;
                BinaryOperator _iCB7 = (BinaryOperator)_hCB7.Ld();
                Expression _jCB7 = Merge(_iCB7, _hCB7);

                // An unchanged inner operator means no merge happened, so the aliased node is
                // kept.
                if (_jCB7 == _iCB7)
                {
                    return _hCB7;
                }
                else
                {
                    // The alias survives by rebuilding the merged call with the original name.
                    if (_hCB7.A() && (_jCB7 is AliasedColumn))
                    {
                        return new AliasedColumn(((Expression2)(AliasedColumn)_jCB7).F(), _hCB7.t(),
                            ((AliasedColumn)_jCB7).U());
                    }
                    else
                    {
                        return _jCB7;
                    }
                }
            }

            ExpressionList<Expression> _eCB7 = new ExpressionList<Expression>();

            if (this.CollectOperands(d, _eCB7))
            {
                for (int _fCB7 = 0; _fCB7 < _eCB7.l(); _fCB7++)
                {
                    Expression _gCB7 = _eCB7.t(_fCB7);
                    // Each operand is rewritten as well, so concatenations nested inside function
                    // arguments are flattened too.
                    Expression _kCB7 = QueryExpressionUtils.RewriteExpression(_gCB7, d, this);

                    if (_gCB7 != _kCB7)
                    {
                        _eCB7.c(_fCB7, _kCB7);
                    }
                }

                // Example: (a || b) || c becomes CONCAT(a, b, c).
                return new AliasedColumn("CONCAT", _eCB7);
            }

            return d;
        }
    }
}
