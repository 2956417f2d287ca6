using System;

namespace QueryRewriting
{
    /// <summary>
    /// The class used to compare two bool criterion.
    /// </summary>
    internal abstract partial class CriteriaComparer
    {
        /// <summary>
        /// Whether the compare of two strings is case-sensitive.
        /// </summary>
        protected internal bool CaseSensitive = false;

        /// <summary>
        /// Whether strings can be compared.
        /// </summary>
        protected internal bool CompareStrings = false;

        /// <summary>
        /// Whether booleans can be compared.
        /// </summary>
        protected internal bool CompareBooleans = false;

        /// <summary>
        /// Whether numbers can be compared.
        /// </summary>
        protected internal bool CompareComparables = false;

        /// <summary>
        /// Whether date values can be compared.
        /// </summary>
        protected internal bool CompareObjects = false;

        /// <summary>
        /// Compare two criterias, and distinguish whether they are same.
        /// </summary>
        /// <param name="eBB1">The criterion.</param>
        /// <param name="fBB1">The refernece.</param>
        /// <param name="gBB1">The type of the compared values.</param>
        /// <param name="hBB1">The operation between the criterion.</param>
        /// <returns>Return true, if it can.</returns>
        public abstract bool Compare(BinaryExpression eBB1,
            BinaryExpression fBB1, int gBB1, LogicalOperator hBB1);

        /// <summary>
        /// Compare two criteria with an unknown type.
        /// </summary>
        /// <param name="e">The two criterion.</param>
        /// <param name="f">The two criterion again.</param>
        /// <returns>Return true, if it can.</returns>
        public bool CompareDefault(BinaryExpression e, BinaryExpression f)
        {
            // Uses -99 so the type is inferred from both constants, and the first logical operator
            // is assumed.
            bool _hBB1 = Compare(e, f, -99, LogicalOperator.K);
            return _hBB1;
        }

        /// <summary>
        /// Determine the target relation of two expresions.
        /// </summary>
        /// <param name="e">The expression.</param>
        /// <param name="f">The expression that is referenced.</param>
        /// <param name="g">The type of the compared values.</param>
        /// <returns></returns>
        public CriteriaComparer.ComparisonResult CompareOperands(Expression e,
            Expression f, int g)
        {
            VariableExpression _iBB1;
            VariableExpression _jBB1;

            if ((e is VariableExpression) && (f is VariableExpression))
            {
                _iBB1 = (VariableExpression)e;
                _jBB1 = (VariableExpression)f;
            }
            else
            {
                // Only two constant operands can be ordered; anything else gives the result that
                // means not comparable.
                return CriteriaComparer.ComparisonResult.Y;
            }

            if (!_iBB1.HasScope() || !_jBB1.HasScope())
            {
                return CriteriaComparer.ComparisonResult.Y;
            }

            SqlValue _kBB1 = _iBB1.GetScope();
            SqlValue _lBB1 = _jBB1.GetScope();

            return CompareValues(_kBB1, _lBB1, g);
        }

        /// <summary>
        /// Compare two constant.
        /// </summary>
        /// <param name="e">The constant.</param>
        /// <param name="f">The constant.</param>
        /// <param name="g">The type of the compared values.</param>
        /// <returns>Return ComparisonResult, if it can be compared.</returns>
        public CriteriaComparer.ComparisonResult CompareValues(SqlValue e, SqlValue f, int g)
        {
            // If either value is of this kind, the result is not comparable.
            if ((e.c() == ValueKind.H) || (f.c() == ValueKind.H))
            {
                return CriteriaComparer.ComparisonResult.Y;
            }

            // An unknown type is inferred; it stays unknown if the two constants differ in kind.
            if (g == -99)
            {
                g = CommonKind(e, f);
            }

            if (g == -99)
            {
                return CriteriaComparer.ComparisonResult.Y;
            }

            try
            {
                // Conversion or comparison errors fall through to the not comparable result.
                return CompareTyped(e, f, g);
            }
            catch (Exception)
            {
            }

            return ComparisonResult.Y;
        }

        /// <summary>
        /// Get the compared type of two constants.
        /// Return -99 if the constants can't be compared or
        /// their types are not same.
        /// </summary>
        /// <param name="e">The constant.</param>
        /// <param name="f">The constant that constrasts to c.</param>
        /// <returns>Return the type, if the constants can be compared.</returns>
        public virtual int CommonKind(SqlValue e, SqlValue f)
        {
            int _iBB1
                = GetKind(e);
            if (_iBB1 == -99)
            {
                return -99;
            }

            int _jBB1
                = GetKind(f);

            if (_iBB1 != _jBB1)
            {
                return -99;
            }

            return _iBB1;
        }

        /// <summary>
        /// Get the type compared with other constants,
        /// or -99 if the constant can't be compared.
        /// </summary>
        /// <param name="e">The constant.</param>
        /// <returns>Return the type of compare.</returns>
        protected virtual int GetKind(SqlValue e)
        {
            ValueKind _iBB1 = e.c();

            // The value kind is mapped onto the same type codes that the column metadata uses.
            if (_iBB1 == ValueKind.L)
            {
                return 7;
            }
            else if (_iBB1 == ValueKind.Z)
            {
                return 3;
            }
            else
            {
                int _kBB1 = e.I();

                switch (_kBB1)
                {
                    case 5:
                    case 6:
                    case 17:
                        // These three codes are returned as they are and are compared as dates.
                        return _kBB1;
                    default:
                        break;
                }

                if (_iBB1 == ValueKind.U)
                {
                    return 6;
                }

                return -99;
            }
        }

        /// <summary>
        /// Compare the two constant.
        /// </summary>
        /// <param name="eBB4">The constant.</param>
        /// <param name="fBB4">The constant.</param>
        /// <param name="gBB4">The type of the compared values.</param>
        /// <returns>Return ComparisonResult, if two constants can be compared.</returns>
        private CriteriaComparer.ComparisonResult CompareTyped(SqlValue eBB4,
            SqlValue fBB4, int gBB4)
        {
            // Each type code group is read with its own accessor, so that CompareTo sees matching
            // boxed types.
            if ((gBB4 == 11) || (gBB4 == 10) || (gBB4 == 14))
            {
                if (CompareComparables)
                {
                    // Two values of different runtime types here would throw, and the outer catch
                    // turns that into not comparable.
                    IComparable _kBB4 = (IComparable)eBB4.F(0);
                    IComparable _lBB4 = (IComparable)fBB4.F(0);
                    return ToResult(_kBB4.CompareTo(_lBB4));
                }
            }
            else if (gBB4 == 12)
            {
                if (CompareComparables)
                {
                    IComparable _kBB4 = (IComparable)eBB4.N(0L);
                    IComparable _lBB4 = (IComparable)fBB4.N(0L);
                    return ToResult(_kBB4.CompareTo(_lBB4));
                }
            }
            else if (gBB4 == 8)
            {
                if (CompareComparables)
                {
                    IComparable _kBB4 = (IComparable)eBB4.X(0.0);
                    IComparable _lBB4 = (IComparable)fBB4.X(0.0);
                    return ToResult(_kBB4.CompareTo(_lBB4));
                }
            }
            else if (gBB4 == 15)
            {
                if (CompareComparables)
                {
                    IComparable _kBB4 = (IComparable)eBB4.A(0.0f);
                    IComparable _lBB4 = (IComparable)fBB4.A(0.0f);
                    return ToResult(_kBB4.CompareTo(_lBB4));
                }
            }
            else if ((gBB4 == 7) || (gBB4 == 21))
            {
                if (CompareComparables)
                {
                    IComparable _kBB4 = (IComparable)eBB4.q(StringUtil2.f);
                    IComparable _lBB4 = (IComparable)fBB4.q(StringUtil2.f);
                    return ToResult(_kBB4.CompareTo(_lBB4));
                }
            }
            else if ((gBB4 == 6) || (gBB4 == 5) || (gBB4 == 17))
            {
                if (CompareObjects)
                {
                    // If either value cannot be read as a date, the result is not comparable.
                    DateValue _kBB4 = eBB4.b((DateValue)null);

                    if (_kBB4 != null)
                    {
                        DateValue _lBB4 = fBB4.b((DateValue)null);

                        if (_lBB4 != null)
                        {
                            return ToResult(_kBB4.eF(_lBB4));
                        }
                    }

                    // This is only reached after a date conversion failed.
                    return CriteriaComparer.ComparisonResult.Y;
                }
            }
            else if (gBB4 == 3)
            {
                if (CompareBooleans)
                {
                    IComparable _kBB4 = (IComparable)eBB4.yc(false);
                    IComparable _lBB4 = (IComparable)fBB4.yc(false);
                    return ToResult(_kBB4.CompareTo(_lBB4));
                }
            }
            else if ((gBB4 == 23) || (gBB4 == 16))
            {
                if (CompareStrings)
                {
                    string _kBB4 = eBB4.c((string)null);
                    string _lBB4 = fBB4.c((string)null);

                    // Case-insensitive by default, because CaseSensitive starts as false.
                    if (CaseSensitive)
                    {
                        return ToResult(string.Compare(_kBB4, _lBB4, false));
                    }
                    else
                    {
                        return ToResult(string.Compare(
                            _kBB4, _lBB4, true));
                    }
                }
            }

            // A type whose comparison is switched off, or an unknown type, is not comparable.
            return CriteriaComparer.ComparisonResult.Y;
        }

        /// <summary>
        /// Convert the integer to a ComparisonResult.
        /// </summary>
        /// <param name="e">The value to convert.</param>
        /// <returns>The converted ComparisonResult.</returns>
        private static CriteriaComparer.ComparisonResult ToResult(int e)
        {
            // Only the sign of the comparison matters: positive, negative or zero.
            if (e > 0)
            {
                return CriteriaComparer.ComparisonResult.F;
            }
            else if (e < 0)
            {
                return CriteriaComparer.ComparisonResult.J;
            }
            else
            {
                return CriteriaComparer.ComparisonResult.I;
            }
        }
    }
}
