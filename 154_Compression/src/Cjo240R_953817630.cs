/*
 * Formula expression nodes: the function forms CAST, MOD, CASE, ABS and POWER built on
 * FunctionExpression, and the NOT, AND/OR, comparison and arithmetic operators built on
 * ExpressionNode. Each node evaluates by calling Evaluate on its child SqlExpressions with the
 * same IAsyncState and IResultReader. It then converts or combines the child values through the
 * objects the context returns from RW() and RY(). Result types come from the children's types, and
 * the nodes that hold a resultType field fill it on the first call, so the context passed then
 * fixes the type for the node's lifetime. A node is constant only when the children it checks are,
 * and a null input gives a null result except where NOT, AND and OR apply their own rules.
 */
namespace Compression
{
    /// <summary>
    /// Computes the target type of a CAST from its arguments. The expression's value comes from the
    /// base class; this class only supplies the type.
    /// </summary>
    internal sealed class CastExpression : FunctionExpression
    {
        /// <summary>
        /// Filled on the first successful GetResultType call and returned unchanged afterwards.
        /// </summary>
        private DataTypeInfo resultType;

        public CastExpression(DistinctSpec spec, ItemList<SqlExpression> arguments) : base(spec, "CAST", arguments)
        {
        }

        /// <summary>
        /// Turns the type name given by j(1) into a numeric type code plus optional size, precision
        /// and scale. The source returned by context.Rb() then completes these into a DataTypeInfo.
        /// The result is cached, and any failure throws.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            if (resultType == null)
            {
                int argumentCount = i();
                object lengthArgument = null;
                object scaleArgument = null;
                // With four or more arguments, j(2) and j(3) are both evaluated; with exactly
                // three, only j(2) is. Each branch below decides whether the length value becomes
                // column size, precision or scale.
                if (argumentCount >= 4)
                {
                    lengthArgument = j(2).Evaluate(context, null);
                    scaleArgument = j(3).Evaluate(context, null);
                }
                else if (argumentCount >= 3)
                {
                    lengthArgument = j(2).Evaluate(context, null);
                }

                // With fewer than two arguments no type name exists, resultType stays null, and
                // the check at the end throws.
                if (argumentCount >= 2)
                {
                    // A direct cast, so a type-name value that is not a string throws
                    // InvalidCastException.
                    string typeName = (string)j(1).Evaluate(context, null);
                    int dataType;
                    object columnSize = null;
                    object precision = null;
                    object scale = null;

                    // Each of these character names maps to code 16, and the length becomes the
                    // column size.
                    if (StringUtil.Hm(typeName, "varchar") || StringUtil.Hm(typeName, "string") || StringUtil.Hm(typeName, "nvarchar") || StringUtil.Hm(typeName, "nchar") || StringUtil.Hm(typeName, "char") || StringUtil.Hm(typeName, "text") || StringUtil.Hm(typeName, "ntext"))
                    {
                        dataType = 16;
                        columnSize = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "tinyint"))
                    {
                        dataType = 14;
                        precision = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "short") || StringUtil.Hm(typeName, "smallint") || StringUtil.Hm(typeName, "int16"))
                    {
                        dataType = 10;
                        precision = lengthArgument;
                    }
                    else if (StringUtil.Hm("int", typeName) || StringUtil.Hm("integer", typeName) || StringUtil.Hm("int32", typeName))
                    {
                        dataType = 11;
                        precision = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "long") || StringUtil.Hm(typeName, "bigint") || StringUtil.Hm(typeName, "int64"))
                    {
                        dataType = 12;
                        precision = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "real"))
                    {
                        dataType = 15;
                        precision = lengthArgument;
                        scale = scaleArgument;
                    }
                    else if (StringUtil.Hm(typeName, "double") || StringUtil.Hm(typeName, "float"))
                    {
                        dataType = 8;
                        precision = lengthArgument;
                        scale = scaleArgument;
                    }
                    else if (StringUtil.Hm(typeName, "decimal") || StringUtil.Hm(typeName, "numeric") || StringUtil.Hm(typeName, "number"))
                    {
                        dataType = 7;
                        precision = lengthArgument;
                        scale = scaleArgument;
                        // A precision given without a scale gets scale 0. For example, with j(2)
                        // evaluating to 10 and only three arguments, precision is 10 and scale is
                        // 0.
                        if (precision != null && scale == null)
                        {
                            scale = 0;
                        }
                    }
                    else if (StringUtil.Hm(typeName, "bool") || StringUtil.Hm(typeName, "boolean") || StringUtil.Hm(typeName, "bit"))
                    {
                        dataType = 3;
                    }
                    else if (StringUtil.y(StringUtil.Px(typeName), "datetime", true) || StringUtil.Hm(typeName, "timestamp"))
                    {
                        dataType = 6;
                        scale = lengthArgument;
                    }
                    else if (StringUtil.y(StringUtil.Px(typeName), "date", true))
                    {
                        dataType = 5;
                        scale = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "time"))
                    {
                        dataType = 17;
                        scale = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "guid") || StringUtil.Hm(typeName, "uuid"))
                    {
                        dataType = 9;
                        columnSize = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "binary") || StringUtil.Hm(typeName, "varbinary"))
                    {
                        dataType = 1;
                        columnSize = lengthArgument;
                    }
                    else if (StringUtil.Hm(typeName, "longvarbinary"))
                    {
                        object[] notSupportedArgs = new object[1];
                        notSupportedArgs[0] = typeName;
                        throw ResourceFormatter.w("sql:function", "{0} is not supported as a target type for CAST.", notSupportedArgs);
                    }
                    else
                    {
                        object[] unknownArgs = new object[1];
                        unknownArgs[0] = typeName;
                        throw ResourceFormatter.w("sql:function", "Unknown datatype: {0}.", unknownArgs);
                    }

                    // The type details come from one of two paths. When the context source is a
                    // DriverConnection, CE().Q receives the raw objects; otherwise
                    // SqlTypeNameMapper.i receives them as strings.
                    ServiceContext source = context.Rb();
                    if ((object)source is DriverConnection)
                    {
                        DataTypeInfo mapped = ((DriverConnection)(object)source).CE().Q(dataType, columnSize, precision, scale);
                        // The code chosen above is kept, and only the V, d and g parts come from
                        // the connection's mapping.
                        resultType = new DataTypeInfo(dataType, mapped.V, mapped.d, mapped.g);
                    }
                    else
                    {
                        // string.Concat(object) produces the value's string form, so a length of
                        // 255 arrives as "255". Null parts stay null, and the returned array is
                        // read at indexes 0, 1 and 2.
                        int[] typeDetails = SqlTypeNameMapper.i(source, dataType, (columnSize == null ? null : string.Concat(columnSize)), (precision == null ? null : string.Concat(precision)), (scale == null ? null : string.Concat(scale)), false);
                        resultType = new DataTypeInfo(dataType, typeDetails[0], typeDetails[1], typeDetails[2]);
                    }
                }

                // Only reachable when there were fewer than two arguments, since every named
                // branch above either sets resultType or throws.
                if (resultType == null)
                {
                    throw ResourceFormatter.w("Formula", "Invalid CASE expression.", new object[0]);
                }
            }
            return resultType;
        }
    }

    /// <summary>
    /// MOD function: the value comes from the base class, and the numeric result type comes from a
    /// fixed ladder over the two argument types.
    /// </summary>
    internal sealed class ModExpression : FunctionExpression
    {
        private DataTypeInfo resultType;

        public ModExpression(DistinctSpec spec, ItemList<SqlExpression> arguments) : base(spec, "MOD", arguments)
        {
        }

        /// <summary>
        /// A null base result passes through as null. Any other value is converted by RW().KC to
        /// the cached result code and its g part.
        /// </summary>
        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object value = base.Evaluate(context, reader);
            if (value == null)
            {
                return null;
            }
            DataTypeInfo type = GetResultType(context);
            return context.RW().KC(value, type.i, type.g, null);
        }

        /// <summary>
        /// Reads the type codes of j(0) and j(1), picks the result code, and fills in the size
        /// details through SqlTypeNameMapper. The result is cached on first use.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            if (resultType == null)
            {
                int leftType = this.j(0).GetResultType(context).i;
                int rightType = this.j(1).GetResultType(context).i;
                // -99 marks "no code chosen yet"; the check after the ladder throws if it is still
                // set.
                int dataType = -99;
                // Codes 8, 7 and 15 are chosen when either side has them, tested in that order, so
                // one side at 8 and the other at 7 gives 8.
                if (8 == leftType || 8 == rightType)
                {
                    dataType = 8;
                }
                else if (7 == leftType || 7 == rightType)
                {
                    dataType = 7;
                }
                else if (15 == leftType || 15 == rightType)
                {
                    dataType = 15;
                }
                else if (20 == rightType)
                {
                    dataType = 20;
                }
                else if (12 == rightType)
                {
                    dataType = 12;
                }
                else if (19 == rightType)
                {
                    dataType = 19;
                }
                else if (11 == rightType)
                {
                    dataType = 11;
                }
                else if (18 == rightType)
                {
                    dataType = 18;
                }
                else if (10 == rightType)
                {
                    dataType = 10;
                }
                else if (2 == rightType)
                {
                    dataType = 2;
                }
                else if (14 == rightType)
                {
                    dataType = 14;
                }

                if (-99 == dataType)
                {
                    throw ResourceFormatter.w("Formula", "Invalid MOD expression.", new object[0]);
                }
                // Null size, precision and scale ask the mapper for the details of the bare code.
                int[] typeDetails = SqlTypeNameMapper.i(context.Rb(), dataType, (string)null, (string)null, (string)null, false);
                resultType = new DataTypeInfo(dataType, typeDetails[0], typeDetails[1], typeDetails[2]);
            }
            return resultType;
        }
    }

    /// <summary>
    /// CASE in two forms. With an input expression, each WHEN value is compared for equality
    /// against it. Without one, each WHEN condition is tested on its own. The first match wins,
    /// then ELSE, then null.
    /// </summary>
    internal sealed class CaseExpression : FunctionExpression
    {
        /// <summary>
        /// Null selects the searched form, where clauses are tested as conditions.
        /// </summary>
        private readonly SqlExpression inputExpression;

        private readonly SqlExpression elseExpression;

        private readonly ItemList<CaseWhenClause> whenClauses;

        private DataTypeInfo resultType;

        public CaseExpression(DistinctSpec spec, SqlExpression input, ItemList<CaseWhenClause> clauses, SqlExpression elseValue) : base(spec, "CASE", null)
        {
            this.inputExpression = input;
            whenClauses = clauses;
            elseExpression = elseValue;
        }

        /// <summary>
        /// When the transport from CC(context) reports bE(), the value is read from the reader at
        /// the column context.RK(a) finds, instead of being computed. A missing column throws.
        /// Otherwise the computed value is converted to the result type unless it is null.
        /// </summary>
        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            ITransport transport = CC(context);
            if (transport.bE())
            {
                ColumnInfo column = context.RK(a);
                if (column == null)
                {
                    object[] columnArgs = new object[1];
                    columnArgs[0] = a.w();
                    throw ResourceFormatter.w("Formula", "Unable to find the '{0}' column in the ResultSet.", columnArgs);
                }
                return reader.Fq(column.m());
            }

            object value = EvaluateCase(context, reader);
            if (value == null)
            {
                return null;
            }
            DataTypeInfo type = GetResultType(context);
            return context.RW().KC(value, type.i, type.g, null);
        }

        /// <summary>
        /// The result type is taken from the WHEN results and the ELSE branch; the input
        /// expression's type plays no part. It is cached after the first call.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            if (resultType == null)
            {
                for (int index = 0; index < whenClauses.bC(); index++)
                {
                    DataTypeInfo clauseType = whenClauses.pM(index).GetResultType(context);
                    // The first clause's type seeds the result. A later clause replaces it
                    // whenever DataTypePrecedence.X(current, candidate) is true, so the outcome
                    // depends on clause order only through X.
                    if (resultType == null || DataTypePrecedence.X(resultType.i, clauseType.i))
                    {
                        resultType = clauseType;
                    }
                }

                // An empty WHEN list leaves resultType null and throws here.
                if (resultType == null)
                {
                    throw ResourceFormatter.w("Formula", "Unable to read the WHEN expression.", new object[0]);
                }

                if (elseExpression != null)
                {
                    DataTypeInfo elseType = elseExpression.GetResultType(context);
                    // ELSE gets the same replacement test as the clauses, applied last.
                    if (DataTypePrecedence.X(resultType.i, elseType.i))
                    {
                        resultType = elseType;
                    }
                }
            }
            return resultType;
        }

        /// <summary>
        /// A CASE counts as constant only if the input, every WHEN clause, and an ELSE branch are
        /// all constant. A CASE without ELSE is never reported as constant.
        /// </summary>
        public override bool IsConstant()
        {
            if (inputExpression != null && !inputExpression.IsConstant())
            {
                return false;
            }
            for (int index = 0; index < whenClauses.bC(); index++)
            {
                if (!whenClauses.pM(index).IsConstant())
                {
                    return false;
                }
            }
            return elseExpression != null && elseExpression.IsConstant();
        }

        /// <summary>
        /// Walks the WHEN clauses in order and returns the first match's result. Remaining clauses
        /// are then not evaluated.
        /// </summary>
        private object EvaluateCase(IAsyncState context, IResultReader reader)
        {
            bool hasInput;
            object inputValue;
            if (this.inputExpression != null)
            {
                // The input is evaluated once and reused for every clause comparison.
                inputValue = this.inputExpression.Evaluate(context, reader);
                hasInput = true;
            }
            else
            {
                inputValue = null;
                hasInput = false;
            }

            if (this.whenClauses != null)
            {
                for (int index = 0; index < this.whenClauses.bC(); index++)
                {
                    CaseWhenClause clause = this.whenClauses.pM(index);
                    if (hasInput)
                    {
                        object whenValue = clause.Condition().Evaluate(context, reader);
                        // Equality goes through RY().VI, and a null or false answer counts as no
                        // match. If that answer is null, for example, the clause is skipped and
                        // the next one is tried.
                        object matches = context.RY().VI(inputValue, whenValue, BinaryOperator.Equal);
                        if (matches != null && (bool)matches)
                        {
                            return clause.Result().Evaluate(context, reader);
                        }
                    }
                    else
                    {
                        // In the searched form the clause evaluates itself and returns NoValue
                        // when its condition fails. A matching clause whose result is null
                        // therefore still ends the search and yields null.
                        object clauseValue = clause.Evaluate(context, reader);
                        if (CaseWhenClause.NoValue != clauseValue)
                        {
                            return clauseValue;
                        }
                    }
                }
            }

            // No clause matched; without ELSE the CASE yields null.
            if (elseExpression != null)
            {
                return elseExpression.Evaluate(context, reader);
            }
            return null;
        }
    }

    /// <summary>
    /// One WHEN/THEN pair. It is used for its parts by the simple CASE form and evaluated as a
    /// whole by the searched form.
    /// </summary>
    internal sealed class CaseWhenClause : ExpressionNode
    {
        private readonly SqlExpression condition;

        private readonly SqlExpression result;

        public CaseWhenClause(SqlExpression conditionExpression, SqlExpression resultExpression)
        {
            condition = conditionExpression;
            result = resultExpression;
        }

        public SqlExpression Condition()
        {
            return condition;
        }

        public SqlExpression Result()
        {
            return result;
        }

        /// <summary>
        /// Returns the result's value when the condition is a boxed true, or when RW().FZ accepts
        /// the condition value with false as the default. Otherwise it returns the NoValue marker
        /// rather than null.
        /// </summary>
        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object conditionValue = condition.Evaluate(context, reader);
            if (conditionValue is bool && (bool)conditionValue)
            {
                return result.Evaluate(context, reader);
            }
            if (context.RW().FZ(conditionValue, false))
            {
                return result.Evaluate(context, reader);
            }
            return NoValue;
        }

        /// <summary>
        /// The clause's type is its THEN expression's type; the condition's type is not consulted.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            DataTypeInfo type = result.GetResultType(context);
            return type;
        }

        /// <summary>
        /// Missing parts make the clause non-constant instead of throwing.
        /// </summary>
        public override bool IsConstant()
        {
            if (condition == null || result == null)
            {
                return false;
            }
            return condition.IsConstant() && result.IsConstant();
        }

        /// <summary>
        /// A marker compared by reference, so it cannot be confused with a real result, including
        /// null. Since the field is public and not readonly, reassigning it would break the
        /// comparison in CaseExpression.
        /// </summary>
        public static object NoValue = new object();
    }

    /// <summary>
    /// ABS: the value comes from the base class and is converted to the type of j(0).
    /// </summary>
    internal sealed class AbsExpression : FunctionExpression
    {
        private DataTypeInfo resultType;

        public AbsExpression(DistinctSpec spec, ItemList<SqlExpression> arguments) : base(spec, "ABS", arguments)
        {
        }

        /// <summary>
        /// Null stays null; other values are converted by RW().KC to the cached code and g part.
        /// </summary>
        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object value = base.Evaluate(context, reader);
            if (value == null)
            {
                return null;
            }
            DataTypeInfo type = GetResultType(context);
            return context.RW().KC(value, type.i, type.g, null);
        }

        /// <summary>
        /// Adopts j(0)'s DataTypeInfo as is. It throws when the count from i() is zero or that type
        /// is null.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            if (resultType == null)
            {
                int argumentCount = i();
                if (argumentCount > 0)
                {
                    resultType = this.j(0).GetResultType(context);
                }
                if (resultType == null)
                {
                    object[] messageArgs = new object[1];
                    messageArgs[0] = "ABS";
                    throw ResourceFormatter.w("Formula", "Invalid {0} expression.", messageArgs);
                }
            }
            return resultType;
        }
    }

    /// <summary>
    /// POWER: typed by j(0) exactly as ABS is, so the second argument's type never affects the
    /// result type.
    /// </summary>
    internal sealed class PowerExpression : FunctionExpression
    {
        private DataTypeInfo resultType;

        public PowerExpression(DistinctSpec spec, ItemList<SqlExpression> arguments) : base(spec, "POWER", arguments)
        {
        }

        /// <summary>
        /// Null stays null; other values are converted to the cached type through RW().KC.
        /// </summary>
        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object value = base.Evaluate(context, reader);
            if (value == null)
            {
                return null;
            }
            DataTypeInfo type = GetResultType(context);
            return context.RW().KC(value, type.i, type.g, null);
        }

        /// <summary>
        /// Caches j(0)'s type, and throws when there are no arguments or that type is null.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            if (this.resultType == null)
            {
                int argumentCount = i();
                if (argumentCount > 0)
                {
                    this.resultType = this.j(0).GetResultType(context);
                }
                if (this.resultType == null)
                {
                    object[] messageArgs = new object[1];
                    messageArgs[0] = "POWER";
                    throw ResourceFormatter.w("Formula", "Invalid {0} expression.", messageArgs);
                }
            }
            return this.resultType;
        }
    }

    /// <summary>
    /// Logical negation of one operand. A null operand yields false, not null.
    /// </summary>
    internal sealed class NotExpression : ExpressionNode
    {
        private readonly SqlExpression operand;

        public NotExpression(SqlExpression inner)
        {
            operand = inner;
        }

        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object value = operand.Evaluate(context, reader);
            if (value == null)
            {
                return false;
            }
            // Any non-null value is tested through RW().FZ with false as the default, and the
            // answer is inverted.
            return !context.RW().FZ(value, false);
        }

        /// <summary>
        /// Every NOT reports the same fixed type, DataTypeInfo.J, whatever the operand.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            DataTypeInfo type = DataTypeInfo.J;
            return type;
        }

        public override bool IsConstant()
        {
            bool constant = operand.IsConstant();
            return constant;
        }
    }

    /// <summary>
    /// Holds a fixed string and returns it on every evaluation, ignoring context and reader.
    /// </summary>
    internal sealed class ConstantExpression : ExpressionNode
    {
        private readonly string value;

        public ConstantExpression(string text)
        {
            value = text;
        }

        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object result = value;
            return result;
        }

        /// <summary>
        /// Provides no type information; the return value is null.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            DataTypeInfo type = null;
            return type;
        }

        public override bool IsConstant()
        {
            bool constant = true;
            return constant;
        }
    }

    /// <summary>
    /// Marks its place in the tree as never constant; only IsConstant is overridden here.
    /// </summary>
    internal sealed class NonConstantExpression : ExpressionNode
    {
        private readonly FieldReference reference;

        public NonConstantExpression(FieldReference field)
        {
            reference = field;
        }

        public override bool IsConstant()
        {
            bool constant = false;
            return constant;
        }
    }

    /// <summary>
    /// AND/OR with null treated as unknown. Both operands are always evaluated, so there is no
    /// short-circuit and side effects of the right operand always happen.
    /// </summary>
    internal sealed class LogicalExpression : ExpressionNode
    {
        private readonly SqlExpression left;

        private readonly SqlExpression right;

        private readonly LogicalOperator logicalOperator;

        public LogicalExpression(SqlExpression leftOperand, LogicalOperator operation, SqlExpression rightOperand)
        {
            left = leftOperand;
            logicalOperator = operation;
            right = rightOperand;
        }

        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object leftValue = left.Evaluate(context, reader);
            object rightValue = right.Evaluate(context, reader);
            bool known;

            // For AND with one side null: a known false gives false, and a known true gives null.
            // With both sides null the result is null.
            if (logicalOperator == LogicalOperator.And)
            {
                if (leftValue != null && rightValue != null)
                {
                    return context.RW().FZ(leftValue, false) && context.RW().FZ(rightValue, false);
                }
                if (leftValue != null)
                {
                    known = context.RW().FZ(leftValue, false);
                }
                else if (rightValue != null)
                {
                    known = context.RW().FZ(rightValue, false);
                }
                else
                {
                    return null;
                }
                // For example, left null and right testing true gives null, while right testing
                // false gives false.
                return known ? null : (object)false;
            }

            // Any operator other than And is handled as OR.
            if (leftValue != null && rightValue != null)
            {
                return context.RW().FZ(leftValue, false) || context.RW().FZ(rightValue, false);
            }
            if (leftValue != null)
            {
                known = context.RW().FZ(leftValue, false);
            }
            else if (rightValue != null)
            {
                known = context.RW().FZ(rightValue, false);
            }
            else
            {
                return null;
            }
            // For OR with one side null: a known true gives true, and a known false gives null.
            return known ? (object)true : null;
        }

        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            DataTypeInfo type = DataTypeInfo.J;
            return type;
        }

        public override bool IsConstant()
        {
            bool constant = left.IsConstant() && right.IsConstant();
            return constant;
        }
    }

    /// <summary>
    /// Binary comparison, or IN / NOT IN against a list. Each of the two constructors fills either
    /// the right operand or the value list.
    /// </summary>
    internal sealed class ComparisonExpression : ExpressionNode
    {
        private readonly SqlExpression left;

        private readonly SqlExpression right;

        /// <summary>
        /// Set only by the list constructor; null when a right operand is used.
        /// </summary>
        private readonly ItemList<SqlExpression> values;

        private readonly BinaryOperator comparisonOperator;

        public ComparisonExpression(SqlExpression leftOperand, BinaryOperator operation, SqlExpression rightOperand)
        {
            left = leftOperand;
            comparisonOperator = operation;
            right = rightOperand;
            values = null;
        }

        public ComparisonExpression(SqlExpression leftOperand, BinaryOperator operation, ItemList<SqlExpression> valueList)
        {
            left = leftOperand;
            comparisonOperator = operation;
            right = null;
            values = valueList;
        }

        /// <summary>
        /// The left value is evaluated once and reused for every list item.
        /// </summary>
        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            object leftValue = left.Evaluate(context, reader);

            if (comparisonOperator == BinaryOperator.In)
            {
                // List items are evaluated in order until one compares equal; later items are not
                // evaluated after a match.
                for (int index = 0; index < values.bC(); index++)
                {
                    object matches = context.RY().VI(leftValue, values.pM(index).Evaluate(context, reader), BinaryOperator.Equal);
                    if (matches != null && (bool)matches)
                    {
                        return true;
                    }
                }
                // No match, including an empty list or comparisons that all return null, gives
                // false.
                return false;
            }

            if (comparisonOperator == BinaryOperator.NotIn)
            {
                for (int index = 0; index < values.bC(); index++)
                {
                    object matches = context.RY().VI(leftValue, values.pM(index).Evaluate(context, reader), BinaryOperator.Equal);
                    if (matches != null && (bool)matches)
                    {
                        return false;
                    }
                }
                // NOT IN is true unless some item compares equal, so an empty list gives true.
                return true;
            }

            object rightValue = right.Evaluate(context, reader);
            // Other operators return RY().VI's answer unchanged, which may be null.
            return context.RY().VI(leftValue, rightValue, comparisonOperator);
        }

        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            DataTypeInfo type = DataTypeInfo.J;
            return type;
        }

        /// <summary>
        /// Constant only when the left side, any right side and every list item are constant.
        /// </summary>
        public override bool IsConstant()
        {
            if (!left.IsConstant())
            {
                return false;
            }
            if (right != null && !right.IsConstant())
            {
                return false;
            }
            if (values != null)
            {
                for (int index = 0; index < values.bC(); index++)
                {
                    if (!values.pM(index).IsConstant())
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Binary arithmetic and string concatenation. The numeric type code chosen by GetResultType
    /// picks which integer, floating or decimal routine computes the value, and the cast applied
    /// afterwards.
    /// </summary>
    internal sealed class ArithmeticExpression : ExpressionNode
    {
        private readonly SqlExpression left;

        private readonly SqlExpression right;

        private readonly ArithmeticOperator arithmeticOperator;

        private DataTypeInfo resultType;

        public ArithmeticExpression(SqlExpression leftOperand, ArithmeticOperator operation, SqlExpression rightOperand)
        {
            left = leftOperand;
            arithmeticOperator = operation;
            right = rightOperand;
        }

        public override object Evaluate(IAsyncState context, IResultReader reader)
        {
            // The left value is evaluated first, and a null there returns before the right side is
            // evaluated.
            object leftValue = left.Evaluate(context, reader);
            if (leftValue == null)
            {
                return null;
            }
            object rightValue = right.Evaluate(context, reader);
            if (rightValue == null)
            {
                return null;
            }

            ValueConverter converter = context.RW();
            if (arithmeticOperator == ArithmeticOperator.Concat)
            {
                // Concat always joins the string forms from RW().FS with "" as the default,
                // whatever the operand types.
                return converter.FS(leftValue, "") + converter.FS(rightValue, "");
            }

            DataTypeInfo type = GetResultType(context);
            // Add on a result type of code 16 also joins strings instead of adding numbers.
            if (arithmeticOperator == ArithmeticOperator.Add && 16 == type.i)
            {
                return converter.FS(leftValue, "") + converter.FS(rightValue, "");
            }

            // Codes 20, 19, 18 and 2 compute in ulong, then narrow to ulong, uint, ushort or byte.
            // Codes 12, 11, 10 and 14 compute in long, then narrow to long, int, short or sbyte.
            // Code 8 uses double, 15 narrows a double to float, and 7 and 21 use decimal.
            switch (type.i)
            {
            case 20:
                return EvaluateUnsigned(context, leftValue, rightValue, arithmeticOperator);
            case 12:
                return EvaluateSigned(context, leftValue, rightValue, arithmeticOperator);
            case 19:
                return (uint)EvaluateUnsigned(context, leftValue, rightValue, arithmeticOperator);
            case 11:
                return (int)EvaluateSigned(context, leftValue, rightValue, arithmeticOperator);
            case 18:
                return (ushort)EvaluateUnsigned(context, leftValue, rightValue, arithmeticOperator);
            case 10:
                return (short)EvaluateSigned(context, leftValue, rightValue, arithmeticOperator);
            case 2:
                return (byte)EvaluateUnsigned(context, leftValue, rightValue, arithmeticOperator);
            case 14:
                return (sbyte)EvaluateSigned(context, leftValue, rightValue, arithmeticOperator);
            case 8:
                return EvaluateDouble(context, leftValue, rightValue, arithmeticOperator);
            case 15:
                return (float)EvaluateDouble(context, leftValue, rightValue, arithmeticOperator);
            case 7:
            case 21:
                return EvaluateDecimal(context, leftValue, rightValue, arithmeticOperator);
            default:
                throw ResourceFormatter.w("Formula", "Unable to evaluate the expression.", new object[0]);
            }
        }

        /// <summary>
        /// Starts from the left operand's type and switches to the right operand's when
        /// DataTypePrecedence.X(left, right) is true. It is cached after the first call.
        /// </summary>
        public override DataTypeInfo GetResultType(IAsyncState context)
        {
            if (resultType == null)
            {
                resultType = left.GetResultType(context);
                DataTypeInfo rightType = right.GetResultType(context);
                if (DataTypePrecedence.X(resultType.i, rightType.i))
                {
                    resultType = rightType;
                }
            }
            return resultType;
        }

        public override bool IsConstant()
        {
            bool constant = left.IsConstant() && right.IsConstant();
            return constant;
        }

        /// <summary>
        /// Converts both values to long through RW().FH with 0 as the default. Division truncates
        /// toward zero, so 7 / 2 gives 3, and -7 % 3 gives -1.
        /// </summary>
        private long EvaluateSigned(IAsyncState context, object leftValue, object rightValue, ArithmeticOperator operation)
        {
            ValueConverter converter = context.RW();
            long leftNumber = converter.FH(leftValue, 0L);
            long rightNumber = converter.FH(rightValue, 0L);
            switch (operation)
            {
            case ArithmeticOperator.Add:
                return leftNumber + rightNumber;
            case ArithmeticOperator.Subtract:
                return leftNumber - rightNumber;
            case ArithmeticOperator.Modulo:
                return leftNumber % rightNumber;
            case ArithmeticOperator.Multiply:
                return leftNumber * rightNumber;
            case ArithmeticOperator.Divide:
                // A zero divisor in Divide or Modulo throws DivideByZeroException for long.
                return leftNumber / rightNumber;
            default:
                throw ResourceFormatter.w("Formula", "Unable to evaluate the expression.", new object[0]);
            }
        }

        /// <summary>
        /// Unsigned counterpart of EvaluateSigned: both values go through RW().KC with code 20
        /// before the arithmetic.
        /// </summary>
        private ulong EvaluateUnsigned(IAsyncState context, object leftValue, object rightValue, ArithmeticOperator operation)
        {
            ValueConverter converter = context.RW();
            // The unboxing cast succeeds only if KC returns a boxed ulong; any other boxed type
            // throws InvalidCastException.
            ulong leftNumber = (ulong)converter.KC(leftValue, 20, 0, 0);
            ulong rightNumber = (ulong)converter.KC(rightValue, 20, 0, 0);
            switch (operation)
            {
            case ArithmeticOperator.Add:
                return leftNumber + rightNumber;
            case ArithmeticOperator.Subtract:
                return leftNumber - rightNumber;
            case ArithmeticOperator.Modulo:
                return leftNumber % rightNumber;
            case ArithmeticOperator.Multiply:
                return leftNumber * rightNumber;
            case ArithmeticOperator.Divide:
                // As with long, a zero divisor throws DivideByZeroException.
                return leftNumber / rightNumber;
            default:
                throw ResourceFormatter.w("Formula", "Unable to evaluate the expression.", new object[0]);
            }
        }

        /// <summary>
        /// Uses RW().CO with 0 as the default. Division by zero follows IEEE rules and throws
        /// nothing: 1 / 0 gives PositiveInfinity, and 0 / 0 or x % 0 gives NaN.
        /// </summary>
        private double EvaluateDouble(IAsyncState context, object leftValue, object rightValue, ArithmeticOperator operation)
        {
            ValueConverter converter = context.RW();
            double leftNumber = converter.CO(leftValue, 0d);
            double rightNumber = converter.CO(rightValue, 0d);
            switch (operation)
            {
            case ArithmeticOperator.Add:
                return leftNumber + rightNumber;
            case ArithmeticOperator.Subtract:
                return leftNumber - rightNumber;
            case ArithmeticOperator.Modulo:
                return leftNumber % rightNumber;
            case ArithmeticOperator.Multiply:
                return leftNumber * rightNumber;
            case ArithmeticOperator.Divide:
                return leftNumber / rightNumber;
            default:
                throw ResourceFormatter.w("Formula", "Unable to evaluate the expression.", new object[0]);
            }
        }

        /// <summary>
        /// Uses RW().CK with a zero default. Decimal Divide or Modulo by zero throws
        /// DivideByZeroException, and a result outside decimal's range throws OverflowException.
        /// </summary>
        private decimal EvaluateDecimal(IAsyncState context, object leftValue, object rightValue, ArithmeticOperator operation)
        {
            ValueConverter converter = context.RW();
            decimal leftNumber = converter.CK(leftValue, new decimal(0));
            decimal rightNumber = converter.CK(rightValue, new decimal(0));
            switch (operation)
            {
            case ArithmeticOperator.Add:
                return leftNumber + rightNumber;
            case ArithmeticOperator.Subtract:
                return leftNumber - rightNumber;
            case ArithmeticOperator.Multiply:
                return leftNumber * rightNumber;
            case ArithmeticOperator.Divide:
                return leftNumber / rightNumber;
            case ArithmeticOperator.Modulo:
                return leftNumber % rightNumber;
            default:
                throw ResourceFormatter.w("Formula", "Unable to evaluate the expression.", new object[0]);
            }
        }
    }
}
