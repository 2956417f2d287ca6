/*
 * Builds the evaluation nodes of a query expression tree: the ISNULL, CAST, MOD and CASE functions
 * with their WHEN clauses, the NOT, AND/OR, membership and arithmetic operators, constant strings,
 * and a comparer for two runtime values. Each node computes its value by calling Evaluate on its
 * children with the same context and connection, and reports its type as a ColumnMapping through
 * GetTypeInfo or GetResultInfo. The four function nodes and ArithmeticOperator work out that
 * mapping on the first request, keep it in a field and reuse it on every later call. Result types
 * are chosen with TypePrecedence.IsIncompatible, and results are converted through the context's
 * primary converter. ComparisonEvaluator picks a text, integer, floating-point or date mode from
 * the runtime types of both values before it applies an AtomKind operator.
 */
using System;

namespace QueryEngine {
internal sealed class IsNullFunction : FunctionExpression
{

    /// <summary>
    /// Mapping of the first parameter, filled on the first GetTypeInfo call and never reset, so
    /// later calls reuse it even when they pass a different context.
    /// </summary>
    private ColumnMapping typeInfo;

    public IsNullFunction(RoutineReference routine, TypedList<Expression2> parameters)
        : base(routine, "ISNULL", parameters)
    {
    }

    /// <summary>
    /// A null from the base FunctionExpression evaluation is returned as null without conversion;
    /// any other value is converted through the primary converter to the mapping of parameter 0.
    /// </summary>
    public override object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        object value = base.Evaluate(context, connection);
        if (value == null)
        {
            return null;
        }
        ColumnMapping dt = GetTypeInfo(context);
        return context.GetPrimaryConverter().ConvertTo(value, dt.X, dt.k, null);
    }

    public override ColumnMapping GetTypeInfo(EvaluationContext context)
    {
        if (typeInfo == null)
        {
            typeInfo = GetParameter(0).GetResultInfo(context);
        }
        return typeInfo;
    }
}

internal sealed class CastFunction : FunctionExpression
{

    /// <summary>
    /// Filled once from the CAST arguments; no later call rebuilds it.
    /// </summary>
    private ColumnMapping typeInfo;

    public CastFunction(RoutineReference routine, TypedList<Expression2> parameters)
        : base(routine, "CAST", parameters)
    {
    }

    /// <summary>
    /// Parameter 1 is the target type name, parameter 2 an optional dimension and parameter 3 an
    /// optional second dimension. All three are evaluated with a null connection, so they must not
    /// depend on one. With fewer than two parameters typeInfo stays null and the error below is
    /// thrown.
    /// </summary>
    public override ColumnMapping GetTypeInfo(EvaluationContext context)
    {
        if (typeInfo == null)
        {
            int argCount = GetParameterCount();
            object dimensions = null;
            object precision = null;
            // Four or more parameters supply both dimensions; exactly three supply only the first.
            if (argCount >= 4)
            {
                dimensions = GetParameter(2).Evaluate(context, null);
                precision = GetParameter(3).Evaluate(context, null);
            }
            else if (argCount >= 3)
            {
                dimensions = GetParameter(2).Evaluate(context, null);
            }

            if (argCount >= 2)
            {
                String type = (String)GetParameter(1).Evaluate(context, null);
                int typeCode = 0;
                Object sizeArg = null;
                Object precisionArg = null;
                Object scaleArg = null;
                // The branches are tested in order, so a name accepted by an earlier test never
                // reaches a later one. Depending on the type, the first dimension becomes the
                // size, the precision or the scale, and the second becomes the scale.
                if (StringUtil.Ql(type, "varchar") || StringUtil.Ql(type, "string") || StringUtil.Ql(type, "nvarchar") || StringUtil.Ql(type, "nchar") || StringUtil.Ql(type, "char"))
                {
                    typeCode = 16;
                    sizeArg = dimensions;
                }
                else if (StringUtil.Ql(type, "tinyint"))
                {
                    typeCode = 2;
                    precisionArg = dimensions;
                }
                else if (StringUtil.Ql(type, "short") || StringUtil.Ql(type, "smallint"))
                {
                    typeCode = 10;
                    precisionArg = dimensions;
                }
                else if (StringUtil.FS(StringUtil.ck(type), "int", true))
                {
                    typeCode = 11;
                    precisionArg = dimensions;
                }
                else if (StringUtil.Ql(type, "long") || StringUtil.Ql(type, "bigint"))
                {
                    typeCode = 12;
                    precisionArg = dimensions;
                }
                else if (StringUtil.Ql(type, "real"))
                {
                    typeCode = 15;
                    precisionArg = dimensions;
                    scaleArg = precision;
                }
                else if (StringUtil.Ql(type, "double") || StringUtil.Ql(type, "float"))
                {
                    typeCode = 8;
                    precisionArg = dimensions;
                    scaleArg = precision;
                }
                else if (StringUtil.Ql(type, "decimal") || StringUtil.Ql(type, "numeric") || StringUtil.Ql(type, "number"))
                {
                    typeCode = 7;
                    precisionArg = dimensions;
                    scaleArg = precision;
                }
                else if (StringUtil.Ql(type, "bool") || StringUtil.Ql(type, "boolean"))
                {
                    typeCode = 3;
                }
                else if (StringUtil.FS(StringUtil.ck(type), "datetime", true) || StringUtil.Ql(type, "timestamp"))
                {
                    typeCode = 6;
                    scaleArg = dimensions;
                }
                else if (StringUtil.FS(StringUtil.ck(type), "date", true))
                {
                    typeCode = 5;
                    scaleArg = dimensions;
                }
                else if (StringUtil.Ql(type, "time"))
                {
                    typeCode = 17;
                    scaleArg = dimensions;
                }
                else if (StringUtil.Ql(type, "guid") || StringUtil.Ql(type, "uuid"))
                {
                    typeCode = 9;
                    sizeArg = dimensions;
                }
                else if (StringUtil.Ql(type, "binary") || StringUtil.Ql(type, "varbinary") || StringUtil.Ql(type, "longvarbinary"))
                {
                    // Binary target names are recognised here only so they get their own error
                    // message, separate from the one for unknown names.
                    throw ErrorFactory.q("sql:function", "{0} is not supported as a target type for CAST.", type);
                }
                else
                {
                    throw ErrorFactory.q("sql:function", "Unknown datatype: {0}.", type);
                }
                // Each dimension is passed as text, or as null when it is absent. For example, a
                // name that passes the decimal tests with dimensions 10 and 2 calls
                // ComputeColumnSizes(host, 7, null, "10", "2", false), and the three returned ints
                // become the mapping.
                int[] dt = SchemaHelper.ComputeColumnSizes(context.GetHost(), typeCode, sizeArg == null ? null : sizeArg.ToString(), precisionArg == null ? null : precisionArg.ToString(), scaleArg == null ? null : scaleArg.ToString(), false);
                typeInfo = new ColumnMapping(typeCode, dt[0], dt[1], dt[2]);
            }
            if (typeInfo == null)
            {
                throw ErrorFactory.q("Formula", "Invalid CASE expression.", new object[0]);
            }
        }
        return typeInfo;
    }
}

internal sealed class ModFunction : FunctionExpression
{

    private ColumnMapping typeInfo;

    public ModFunction(RoutineReference routine, TypedList<Expression2> parameters)
        : base(routine, "MOD", parameters)
    {
    }

    /// <summary>
    /// The result code comes from the X values of both operands. If either is 8 the result is 8;
    /// otherwise, if either is 15 the result is 15; otherwise, if either is 12 the result is 12.
    /// Codes 10 and 11 are kept only when both sides share them. For example, X values 11 and 12
    /// give 12, while 11 and 10 match no branch and throw.
    /// </summary>
    public override ColumnMapping GetTypeInfo(EvaluationContext context)
    {
        if (typeInfo == null)
        {
            int dt = GetParameter(0).GetResultInfo(context).X;
            int db = GetParameter(1).GetResultInfo(context).X;
            int id = -99;
            if (dt == 8 || db == 8)
            {
                id = 8;
            }
            else if (dt == 15 || db == 15)
            {
                id = 15;
            }
            else if (dt == 12 || db == 12)
            {
                id = 12;
            }
            else if (dt == 10 && db == 10)
            {
                id = 10;
            }
            else if (dt == 11 && db == 11)
            {
                id = 11;
            }
            if (id == (-99))
            {
                throw ErrorFactory.q("Formula", "Invalid MOD expression.", new object[0]);
            }
            // No size, precision or scale text is passed, so the sizes are whatever
            // ComputeColumnSizes returns for the bare code.
            int[] rf = SchemaHelper.ComputeColumnSizes(context.GetHost(), id, null, null, null, false);
            typeInfo = new ColumnMapping(id, rf[0], rf[1], rf[2]);
        }
        return typeInfo;
    }
}

/// <summary>
/// The CASE node passes null parameters to the base and keeps the optional operand, the WHEN list
/// and the optional ELSE in its own fields.
/// </summary>
internal sealed class CaseFunction : FunctionExpression
{

    private readonly Expression2 caseOperand;
    private readonly Expression2 elseValue;
    private readonly TypedList<WhenClause> whenClauses;

    private ColumnMapping typeInfo;

    public CaseFunction(RoutineReference routine, Expression2 expr, TypedList<WhenClause> when, Expression2 elseExpr)
        : base(routine, "CASE", null)
    {
        caseOperand = expr;
        whenClauses = when;
        elseValue = elseExpr;
    }

    /// <summary>
    /// When the resolved definition's oF() is true, the value is not computed: it is read from the
    /// connection at the ordinal of the column found for Source, and it throws if no column is
    /// found. Otherwise a null result of the CASE stays null, and any other result is converted to
    /// the CASE's mapping.
    /// </summary>
    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        FunctionDefinition rl = ResolveFunction(context);
        if (rl.oF())
        {
            ColumnMetadata col = context.FindFunction(Source);
            if (col == null)
            {
                throw ErrorFactory.q("Formula", "Unable to find the '{0}' column in the ResultSet.", Source.GetDisplayName());
            }
            return connection.HP(col.GetOrdinal());
        }
        else
        {
            Object eval = EvaluateCase(context, connection);
            if (eval == null)
            {
                return null;
            }
            ColumnMapping dt = GetTypeInfo(context);
            return context.GetPrimaryConverter().ConvertTo(eval, dt.X, dt.k, null);
        }
    }

    /// <summary>
    /// Folds the result mappings of the WHEN clauses in order, keeping the current one unless
    /// IsIncompatible prefers the next, and then folds in the ELSE value. For example, WHEN results
    /// with X 11 and then 8 give 8, because 8 comes earlier than 11 in the precedence order. An
    /// empty WHEN list throws.
    /// </summary>
    public override ColumnMapping GetTypeInfo(EvaluationContext context)
    {
        if (typeInfo == null)
        {
            for (var i = 0; i < whenClauses.CountItems(); ++i)
            {
                ColumnMapping odt = whenClauses.GetAt(i).GetResultInfo(context);
                if (typeInfo == null || TypePrecedence.IsIncompatible(typeInfo.X, odt.X))
                {
                    typeInfo = odt;
                }
            }

            if (typeInfo == null)
            {
                throw ErrorFactory.q("Formula", "Unable to read the WHEN expression.", new object[0]);
            }

            if (elseValue != null)
            {
                ColumnMapping dt = elseValue.GetResultInfo(context);
                if (TypePrecedence.IsIncompatible(typeInfo.X, dt.X))
                {
                    typeInfo = dt;
                }
            }
        }
        return typeInfo;
    }

    /// <summary>
    /// CASE is never reported as constant, even when every branch is constant.
    /// </summary>
    public override bool IsConstant()
    {
        return false;
    }

    /// <summary>
    /// With an operand (simple form), the operand is evaluated once and compared for equality with
    /// each WHEN condition. Without one (searched form), each clause evaluates itself and returns
    /// NoMatch when its condition fails. The first match wins; if nothing matches, the ELSE value
    /// is returned, or null when there is no ELSE.
    /// </summary>
    private object EvaluateCase(EvaluationContext context, DbConnection2 connection)
    {
        Object ae;
        bool hasOperand;
        if (caseOperand != null)
        {
            ae = caseOperand.Evaluate(context, connection);
            hasOperand = true;
        }
        else
        {
            ae = null;
            hasOperand = false;
        }
        if (whenClauses != null)
        {
            for (var i = 0; i < whenClauses.CountItems(); ++i)
            {
                WhenClause aev = whenClauses.GetAt(i);
                if (hasOperand)
                {
                    Object oae = aev.GetCondition().Evaluate(context, connection);
                    if (context.GetExpressionBuilder().Compare(ae, oae, AtomKind.Equal))
                    {
                        return aev.GetResult().Evaluate(context, connection);
                    }
                }
                else
                {
                    Object uae = aev.Evaluate(context, connection);
                    // The reference comparison with the sentinel lets a matched WHEN whose result
                    // is null still stop the search.
                    if (WhenClause.NoMatch != uae)
                    {
                        return uae;
                    }
                }
            }
        }
        if (elseValue != null)
        {
            return elseValue.Evaluate(context, connection);
        }
        else
        {
            return null;
        }
    }
}

/// <summary>
/// A single WHEN condition/result pair. GetCondition and GetResult serve the simple CASE form;
/// Evaluate serves the searched form.
/// </summary>
internal sealed class WhenClause : ExpressionBase
{
    private readonly Expression2 condition;
    private readonly Expression2 value;

    public WhenClause(Expression2 condition, Expression2 value)
    {
        this.condition = condition;
        this.value = value;
    }

    public Expression2 GetCondition()
    {
        return this.condition;
    }

    public Expression2 GetResult()
    {
        return this.value;
    }

    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        Object condition = this.condition.Evaluate(context, connection);
        // A boxed true skips conversion. Any other value, including null or false, is run through
        // ToBoolean with default false, and a false result means the clause does not match.
        if (!(condition is bool) || !((bool)condition))
        {
            if (context.GetPrimaryConverter().ToBoolean(condition, false) == false)
            {
                return NoMatch;
            }
        }
        return value.Evaluate(context, connection);
    }

    public override ColumnMapping GetResultInfo(EvaluationContext context)
    {
        return value.GetResultInfo(context);
    }

    /// <summary>
    /// A unique object that no expression can produce, so it cannot be mistaken for a real result,
    /// null included.
    /// </summary>
    public static Object NoMatch = new Object();
}

internal sealed class NotOperator : ExpressionBase
{
    private readonly Expression2 operand;

    public NotOperator(Expression2 operand)
    {
        this.operand = operand;
    }

    /// <summary>
    /// A null operand gives false, so NOT applied to null is false rather than true. Any other
    /// value is negated after ToBoolean with default false.
    /// </summary>
    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        Object value = operand.Evaluate(context, connection);
        if (value == null)
        {
            return false;
        }
        return context.GetPrimaryConverter().ToBoolean(value, false) == false;
    }

    public override ColumnMapping GetResultInfo(EvaluationContext context)
    {
        return ColumnMapping.l;
    }
}

internal sealed class ConstantValue : ExpressionBase
{
    private readonly String value;

    public ConstantValue(String s)
    {
        value = s;
    }

    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        return value;
    }

    /// <summary>
    /// A constant string reports no mapping; this returns null rather than a string type.
    /// </summary>
    public override ColumnMapping GetResultInfo(EvaluationContext context)
    {
        return null;
    }

    public override bool IsConstant()
    {
        return true;
    }
}

internal sealed class LogicalOperator : ExpressionBase
{
    private readonly Expression2 leftOperand;
    private readonly Expression2 rightOperand;
    private readonly Connective connective;

    public LogicalOperator(Expression2 left, Connective type, Expression2 right)
    {
        this.leftOperand = left;
        this.connective = type;
        this.rightOperand = right;
    }

    /// <summary>
    /// Both operands are always evaluated before either is converted. The C# operators then
    /// short-circuit only the conversion of the right value. Each side becomes a bool through
    /// ToBoolean with default false.
    /// </summary>
    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        Object left = leftOperand.Evaluate(context, connection);
        Object right = rightOperand.Evaluate(context, connection);
        if (this.connective == Connective.And)
        {
            return context.GetPrimaryConverter().ToBoolean(left, false) && context.GetPrimaryConverter().ToBoolean(right, false);
        }
        else
        {
            return context.GetPrimaryConverter().ToBoolean(left, false) || context.GetPrimaryConverter().ToBoolean(right, false);
        }
    }

    public override ColumnMapping GetResultInfo(EvaluationContext context)
    {
        return ColumnMapping.l;
    }
}

/// <summary>
/// One constructor keeps a single value for binary comparisons; the other keeps a list for In and
/// NotIn, which read only that list.
/// </summary>
internal sealed class MembershipOperator : ExpressionBase
{
    private readonly Expression2 operand;
    private readonly Expression2 value;
    private readonly TypedList<Expression2> values;
    private readonly AtomKind comparison;

    public MembershipOperator(Expression2 expr, AtomKind withComparison, Expression2 val)
    {
        this.operand = expr;
        this.comparison = withComparison;
        this.value = val;
        this.values = null;
    }

    public MembershipOperator(Expression2 expr, AtomKind withComparison, TypedList<Expression2> values)
    {
        this.operand = expr;
        this.comparison = withComparison;
        this.value = null;
        this.values = values;
    }

    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        Object left = operand.Evaluate(context, connection);
        // In returns true on the first list item equal to the operand, evaluating later items only
        // as needed. An empty list gives false for In and true for NotIn.
        if (comparison == AtomKind.In)
        {
            for (var i = 0; i < values.CountItems(); ++i)
            {
                if (context.GetExpressionBuilder().Compare(left, values.GetAt(i).Evaluate(context, connection), AtomKind.Equal))
                {
                    return true;
                }
            }
            return false;
        }
        else if (comparison == AtomKind.NotIn)
        {
            for (var i = 0; i < values.CountItems(); ++i)
            {
                if (context.GetExpressionBuilder().Compare(left, values.GetAt(i).Evaluate(context, connection), AtomKind.Equal))
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            Object js = value.Evaluate(context, connection);
            return context.GetExpressionBuilder().Compare(left, js, comparison);
        }
    }

    public override ColumnMapping GetResultInfo(EvaluationContext context)
    {
        return ColumnMapping.l;
    }
}

internal sealed class ArithmeticOperator : ExpressionBase
{
    private readonly Expression2 leftOperand;
    private readonly Expression2 rightOperand;
    private readonly BinaryOperator operatorType;
    private ColumnMapping typeInfo;

    public ArithmeticOperator(Expression2 left, BinaryOperator type, Expression2 right)
    {
        this.leftOperand = left;
        this.operatorType = type;
        this.rightOperand = right;
    }

    /// <summary>
    /// A null left value returns null before the right side is evaluated, and a null right value
    /// also returns null. Concat, and Add when the result X is 16, join both values as text. Every
    /// other case is computed in the width picked by the result mapping.
    /// </summary>
    public override Object Evaluate(EvaluationContext context, DbConnection2 connection)
    {
        Object fv = leftOperand.Evaluate(context, connection);
        if (fv == null)
        {
            return null;
        }
        Object fv2 = rightOperand.Evaluate(context, connection);
        if (fv2 == null)
        {
            return null;
        }
        ValueConverterBase converter = context.GetPrimaryConverter();
        if (BinaryOperator.Concat == operatorType)
        {
            return converter.ToText(fv, "") + converter.ToText(fv2, "");
        }
        ColumnMapping dt = GetResultInfo(context);
        if (BinaryOperator.Add == operatorType && 16 == dt.X)
        {
            return converter.ToText(fv, "") + converter.ToText(fv2, "");
        }
        switch (dt.X)
        {
        case 12:
            return ComputeInt64(context, fv, fv2, operatorType);
        // The narrower integer results are computed in Int64 and then cast. For example, byte 200
        // + 100 is computed as 300, which the cast turns into 44 in C#'s default unchecked
        // context.
        case 11:
            return (Int32)ComputeInt64(context, fv, fv2, operatorType);
        case 10:
            return (Int16)ComputeInt64(context, fv, fv2, operatorType);
        case 2:
            return (Byte)ComputeInt64(context, fv, fv2, operatorType);
        case 8:
            return ComputeDouble(context, fv, fv2, operatorType);
        case 15:
            return (Single)ComputeDouble(context, fv, fv2, operatorType);
        case 7:
        case 21:
            return ComputeDecimal(context, fv, fv2, operatorType);
        default:
            throw ErrorFactory.q("Formula", "Unable to evaluate the expression.", new object[0]);
        }
    }

    /// <summary>
    /// Starts from the left mapping and switches to the right one when IsIncompatible prefers it.
    /// For example, left X 11 and right X 8 give 8, so 3 + 0.5 goes through ComputeDouble. The
    /// result is cached after the first call.
    /// </summary>
    public override ColumnMapping GetResultInfo(EvaluationContext context)
    {
        if (typeInfo == null)
        {
            typeInfo = leftOperand.GetResultInfo(context);
            ColumnMapping dt = rightOperand.GetResultInfo(context);
            if (TypePrecedence.IsIncompatible(typeInfo.X, dt.X))
            {
                typeInfo = dt;
            }
        }
        return typeInfo;
    }

    /// <summary>
    /// Constant only when both sides are constant.
    /// </summary>
    public override bool IsConstant()
    {
        return leftOperand.IsConstant() && rightOperand.IsConstant();
    }

    /// <summary>
    /// Both values are converted with default 0. Integer division truncates toward zero, so 7 / 2
    /// is 3, and the remainder takes the sign of the dividend, so -7 % 3 is -1. A zero divisor
    /// throws DivideByZeroException for both / and %.
    /// </summary>
    private long ComputeInt64(EvaluationContext context, Object left, Object right, BinaryOperator op)
    {
        ValueConverterBase converter = context.GetPrimaryConverter();
        long lefti = converter.ToInt64(left, 0);
        long righti = converter.ToInt64(right, 0);
        if (BinaryOperator.Add == op)
        {
            return righti + lefti;
        }
        if (BinaryOperator.Subtract == op)
        {
            return lefti - righti;
        }
        if (BinaryOperator.Modulo == op)
        {
            return lefti % righti;
        }
        if (BinaryOperator.Multiply == op)
        {
            return lefti * righti;
        }
        if (BinaryOperator.Divide == op)
        {
            return lefti / righti;
        }
        throw ErrorFactory.q("Formula", "Unable to evaluate the expression.", new object[0]);
    }

    /// <summary>
    /// Unlike the integer and decimal paths, a zero divisor here yields Infinity or NaN instead of
    /// throwing.
    /// </summary>
    private double ComputeDouble(EvaluationContext context, Object left, Object right, BinaryOperator op)
    {
        ValueConverterBase converter = context.GetPrimaryConverter();
        double leftf = converter.ToDouble(left, 0);
        double rightf = converter.ToDouble(right, 0);
        if (BinaryOperator.Add == op)
        {
            return rightf + leftf;
        }
        if (BinaryOperator.Subtract == op)
        {
            return leftf - rightf;
        }
        if (BinaryOperator.Modulo == op)
        {
            return leftf % rightf;
        }
        if (BinaryOperator.Multiply == op)
        {
            return leftf * rightf;
        }
        if (BinaryOperator.Divide == op)
        {
            return leftf / rightf;
        }
        throw ErrorFactory.q("Formula", "Unable to evaluate the expression.", new object[0]);
    }

    /// <summary>
    /// Serves both codes 7 and 21. Decimal division and remainder by zero throw
    /// DivideByZeroException.
    /// </summary>
    private decimal ComputeDecimal(EvaluationContext context, Object left, Object right, BinaryOperator op)
    {
        ValueConverterBase converter = context.GetPrimaryConverter();
        decimal leftd = converter.ToDecimal(left, 0);
        decimal rightd = converter.ToDecimal(right, 0);
        if (BinaryOperator.Add == op)
        {
            return leftd + rightd;
        }
        if (BinaryOperator.Subtract == op)
        {
            return leftd - rightd;
        }
        if (BinaryOperator.Multiply == op)
        {
            return leftd * rightd;
        }
        if (BinaryOperator.Divide == op)
        {
            return leftd / rightd;
        }
        if (BinaryOperator.Modulo == op)
        {
            return leftd % rightd;
        }
        throw ErrorFactory.q("Formula", "Unable to evaluate the expression.", new object[0]);
    }
}

/// <summary>
/// The converter is created here from the settings, separately from any converter held by a
/// context.
/// </summary>
internal sealed class ComparisonEvaluator : IValueComparer
{
    private readonly ValueConverter3 converter;

    public ComparisonEvaluator(DataValueConverter settings)
    {
        converter = new ValueConverter3(settings);
    }

    /// <summary>
    /// Operators outside the listed AtomKind values return false. NotEqual, NotIn and IsNot are the
    /// exact negations of their positive forms.
    /// </summary>
    public bool Compare(Object left, Object right, AtomKind op)
    {
        switch (op)
        {
        case AtomKind.Equal:
            return AreEqual(left, right);
        case AtomKind.NotEqual:
            return !AreEqual(left, right);
        case AtomKind.GreaterThan:
            return IsGreater(left, right, false);
        case AtomKind.GreaterThanOrEqual:
            return IsGreater(left, right, true);
        case AtomKind.LessThan:
            return IsLess(left, right, false);
        case AtomKind.LessThanOrEqual:
            return IsLess(left, right, true);
        case AtomKind.In:
            return IsInList(left, right);
        case AtomKind.NotIn:
            return !IsInList(left, right);
        case AtomKind.Contains:
            return Contains(left, right);
        case AtomKind.Like:
            return IsLike(left, right);
        case AtomKind.Is:
            return IsSame(left, right);
        case AtomKind.IsNot:
            return !IsSame(left, right);
        default:
            return false;
        }
    }

    /// <summary>
    /// Priority is boolean, then date, then floating point, then integer, and either side can
    /// decide the mode. Booleans therefore compare through ToInt64 (mode 2). For example, 3 against
    /// 2.5 is mode 3, so 3.0 &gt; 2.5 is true; values matching none of the type tests, null
    /// included, fall to text mode 1.
    /// </summary>
    private int GetComparisonKind(Object left, Object right)
    {
        if (IsBoolean(left) || IsBoolean(right))
        {
            return 2;
        }
        if (IsDateTime(left) || IsDateTime(right))
        {
            return 4;
        }
        if (IsFloatingPoint(left) || IsFloatingPoint(right))
        {
            return 3;
        }
        if (IsInteger(left) || IsInteger(right))
        {
            return 2;
        }
        return 1;
    }

    private bool IsInteger(Object value)
    {
        return value is SByte || value is Byte || value is Int16 || value is UInt16 || value is Int32 || value is UInt32 || value is Int64 || value is UInt64;
    }

    private bool IsFloatingPoint(Object value)
    {
        // Decimal counts as floating point here, so decimal values are compared as double.
        return value is Single || value is Double || value is Decimal;
    }

    private bool IsDateTime(Object value)
    {
        return value is DateTimeValue;
    }

    private bool IsBoolean(Object value)
    {
        return value is Boolean;
    }

    /// <summary>
    /// In every mode a null right value gives false, so null = null is false; use Is to test for
    /// null. Date values are equal when their g() values match, and false is returned when either
    /// side cannot be converted to a date.
    /// </summary>
    private bool AreEqual(Object left, Object right)
    {
        switch (GetComparisonKind(left, right))
        {
        case 1:
        {
            if (right == null)
            {
                return false;
            }
            else
            {
                String lefts = converter.ToText(left, "");
                String rights = converter.ToText(right, "");
                return StringUtil.Ql(lefts, rights);
            }
        }
        case 2:
        {
            if (right == null)
            {
                return false;
            }
            else
            {
                Int64 lefti = converter.ToInt64(left, 0L);
                Int64 righti = converter.ToInt64(right, 0L);
                return lefti == righti;
            }
        }
        case 3:
        {
            if (right == null)
            {
                return false;
            }
            else
            {
                Double leftf = converter.ToDouble(left, 0.0D);
                Double rightf = converter.ToDouble(right, 0.0D);
                return leftf == rightf;
            }
        }
        case 4:
        {
            if (right == null)
            {
                return false;
            }
            else
            {
                DateTimeValue lefte = converter.ToDateTimeValue(left, null);
                DateTimeValue righte = converter.ToDateTimeValue(right, null);
                if (lefte == null || righte == null)
                {
                    return false;
                }
                else
                {
                    Int64 lefti = lefte.g();
                    Int64 righti = righte.g();
                    return lefti == righti;
                }
            }
        }
        default:
            return left == right;
        }
    }

    /// <summary>
    /// Either side being null gives false. Text mode uses String.CompareTo, which compares with the
    /// current culture rather than ordinally.
    /// </summary>
    private bool IsGreater(Object left, Object right, bool orEqual)
    {
        if (left == null || right == null)
        {
            return false;
        }
        Int32 sv = GetComparisonKind(left, right);
        switch (sv)
        {
        case 1:
        {
            String lefts = converter.ToText(left, "");
            String rights = converter.ToText(right, "");
            return orEqual ? (lefts.CompareTo(rights) >= 0) : (lefts.CompareTo(rights) > 0);
        }
        case 2:
        {
            Int64 lefti = converter.ToInt64(left, 0L);
            Int64 righti = converter.ToInt64(right, 0L);
            return orEqual ? (lefti >= righti) : (lefti > righti);
        }
        case 3:
        {
            Double leftf = converter.ToDouble(left, 0.0D);
            Double rightf = converter.ToDouble(right, 0.0D);
            return orEqual ? (leftf >= rightf) : (leftf > rightf);
        }
        case 4:
        {
            DateTimeValue lefte = converter.ToDateTimeValue(left, null);
            DateTimeValue righte = converter.ToDateTimeValue(right, null);
            if (lefte == null || righte == null)
            {
                return false;
            }
            Int64 lefti = lefte.g();
            Int64 righti = righte.g();
            return orEqual ? (lefti >= righti) : (lefti > righti);
        }
        default:
            return false;
        }
    }

    /// <summary>
    /// Mirrors IsGreater, with reversed comparisons and the same null and unconvertible-date rules.
    /// </summary>
    private bool IsLess(Object left, Object right, bool orEqual)
    {
        if (left == null || right == null)
        {
            return false;
        }
        Int32 sv = GetComparisonKind(left, right);
        switch (sv)
        {
        case 1:
        {
            String lefts = converter.ToText(left, "");
            String rights = converter.ToText(right, "");
            return orEqual ? (lefts.CompareTo(rights) <= 0) : (lefts.CompareTo(rights) < 0);
        }
        case 2:
        {
            Int64 lefti = converter.ToInt64(left, 0L);
            Int64 righti = converter.ToInt64(right, 0L);
            return orEqual ? (lefti <= righti) : (lefti < righti);
        }
        case 3:
        {
            Double leftf = converter.ToDouble(left, 0.0D);
            Double rightf = converter.ToDouble(right, 0.0D);
            return orEqual ? (leftf <= rightf) : (leftf < rightf);
        }
        case 4:
        {
            DateTimeValue lefte = converter.ToDateTimeValue(left, null);
            DateTimeValue righte = converter.ToDateTimeValue(right, null);
            if (lefte == null || righte == null)
            {
                return false;
            }
            Int64 lefti = lefte.g();
            Int64 righti = righte.g();
            return orEqual ? (lefti <= righti) : (lefti < righti);
        }
        default:
            return false;
        }
    }

    /// <summary>
    /// Only text mode takes part; if either side is a number, date or boolean, the result is false.
    /// </summary>
    private bool Contains(Object left, Object right)
    {
        if (GetComparisonKind(left, right) == 1)
        {
            String lefts = converter.ToText(left, "");
            String rights = converter.ToText(right, "");
            return lefts.Contains(rights);
        }
        return false;
    }

    /// <summary>
    /// Text mode only; the right value passes through StringUtil.cq before WildcardMatcher uses it
    /// as the pattern.
    /// </summary>
    private bool IsLike(Object left, Object right)
    {
        if (GetComparisonKind(left, right) == 1)
        {
            String lefts = converter.ToText(left, "");
            String rights = converter.ToText(right, "");
            return WildcardMatcher.IsMatch(lefts, StringUtil.cq(rights));
        }
        return false;
    }

    /// <summary>
    /// The right value must be an Object[]; any other value gives false, so NotIn then gives true.
    /// Each element is tested with AreEqual, so a null element never matches.
    /// </summary>
    private bool IsInList(Object left, Object right)
    {
        if (right is Object[])
        {
            Object[] uors = (Object[])right;
            for (var i = 0; i < uors.Length; ++i)
            {
                Object var = uors[i];
                if (AreEqual(left, var))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A null right value tests whether the left is null, and a boolean right value compares both
    /// sides after ToBoolean. Any other right value gives false.
    /// </summary>
    private bool IsSame(Object left, Object right)
    {
        if (right == null)
        {
            return left == null;
        }
        else if (right is Boolean)
        {
            Boolean leftb = converter.ToBoolean(left, false);
            Boolean rightb = converter.ToBoolean(right, false);
            return leftb == rightb;
        }
        else
        {
            return false;
        }
    }
}

}
