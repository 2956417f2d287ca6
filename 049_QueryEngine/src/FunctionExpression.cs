namespace QueryEngine {
    using System;

    /// <summary>
    /// Represents a function call expression that is evaluated by the function resolved from its routine reference.
    /// </summary>
    internal class FunctionExpression : global::ExpressionBase {
        /// <summary>
        /// Provides the arguments to be passed to the function.
        /// </summary>
        protected internal readonly object[] Arguments;
        /// <summary>
        /// Provides the routine reference the function is resolved from.
        /// </summary>
        protected internal readonly RoutineReference Source;

        /// <summary>
        /// Provides the name of the function.
        /// </summary>
        private readonly string functionName;
        /// <summary>
        /// Provides the argument expressions.
        /// </summary>
        private readonly TypedList<Expression2> argumentExpressions;

        /// <summary>
        /// Represents the resolved function.
        /// </summary>
        private FunctionDefinition ownerFunction;
        /// <summary>
        /// Represents the cached result type.
        /// </summary>
        private ColumnMapping resultType;
        /// <summary>
        /// Represents the cached function table.
        /// </summary>
        private EvaluationContextBase functionTable;

        /// <summary>
        /// Initializes a new instance of this class with the specified routine reference, function name, and argument collection.
        /// </summary>
        /// <param name="source">A RoutineReference value.</param>
        /// <param name="name">The name of the function.</param>
        /// <param name="arguments">A TypedList value.</param>
        public FunctionExpression(RoutineReference source, string name, TypedList<Expression2> arguments) {
            Source = source;
            functionName = name;
            argumentExpressions = arguments;
            ownerFunction = null;
            // The array is sized once from the argument count and reused on every call to
            // Evaluate, so each evaluation overwrites the previous values in place; a null
            // argument list gives an empty array.
            Arguments = new object[argumentExpressions == null ? 0 : argumentExpressions.CountItems()];
            functionTable = null;
        }

        /// <summary>
        /// Gets the result value.
        /// </summary>
        /// <param name="context">An EvaluationContext value.</param>
        /// <param name="connection">A DbConnection2 value.</param>
        /// <returns>The result value.</returns>
        public override object Evaluate(EvaluationContext context, DbConnection2 connection) {
            var resolved = ResolveFunction(context);
            // When oF() holds, the value is read straight from the result set column matched to
            // this routine, and the arguments are never evaluated.
            if (resolved.oF()) {
                var column = context.FindFunction(Source);
                if (column == null) {
                    throw ErrorFactory.q("Formula", "Unable to find the '{0}' column in the ResultSet.", Source.n());
                }

                return connection.HP(column.GetOrdinal());
            }

            int[] parameterTypes = null;
            if (resolved is FunctionBase) {
                parameterTypes = ((FunctionBase)resolved).ow();
            }

            for (int index = 0; index < Arguments.Length; index++) {
                var argument = argumentExpressions.GetAt(index);
                var value = argument == null ? null : argument.Evaluate(context, connection);
                // The date conversion below applies only to arguments that have a declared
                // parameter type; arguments past the end of the parameter type array are passed
                // unchanged.
                if (parameterTypes != null && index < parameterTypes.Length) {
                    if (context.IsAcceptDateTimeStrings()) {
                        // Only string values coming directly from a column reference whose type
                        // code is 16 are converted, and only when the matching parameter type is
                        // 6.
                        if (argument is ColumnReference && argument.GetTypeInfo(context).X == 16) {
                            var parameterType = parameterTypes[index];
                            if (parameterType == 6 && value is string) {
                                value = context.GetPrimaryConverter().lx(value, null);
                            }
                        }
                    }
                }
                Arguments[index] = value;
            }

            // The same Arguments array is handed to the function on every call, so it must not be
            // kept by the function beyond this call.
            return resolved.Go(GetContext(context), Arguments);
        }

        /// <summary>
        /// Gets the result type.
        /// </summary>
        /// <param name="context">An EvaluationContext value.</param>
        /// <returns>A ColumnMapping value.</returns>
        public override ColumnMapping GetTypeInfo(EvaluationContext context) {
            // The result type is computed once and cached; later calls return it even if the
            // context differs.
            if (resultType == null) {
                var options = context.GetHost();
                var resolved = ResolveFunction(context);
                var typeCode = resolved.oo();
                // A type code of -99 means the function does not fix its own type; the type is
                // then taken from the result set column, or else from the first argument whose
                // type is not -99.
                if (-99 == typeCode) {
                    if (resolved.oF()) {
                        var column = context.FindFunction(Source);
                        if (column != null) {
                            resultType = new ColumnMapping(column.GetPrecision(), column.GetMaxLength(), column.GetFieldSize(), column.GetStoreIndex());
                        }
                    }

                    if (resultType == null) {
                        // When ox() holds, the result takes the type of the first argument that
                        // has a known type; for example, with arguments typed -99, 12 and 4, the
                        // result type is 12.
                        if (resolved.ox() && argumentExpressions != null) {
                            for (int index = 0; index < argumentExpressions.CountItems(); index++) {
                                var argumentType = argumentExpressions.GetAt(index).GetTypeInfo(context);
                                if (-99 != argumentType.X) {
                                    resultType = argumentType;
                                    break;
                                }
                            }
                        }
                    }
                }

                // This is the fallback for a fixed type code, or for a -99 code that neither the
                // column nor the arguments could resolve; the sizes then come from the host
                // options.
                if (resultType == null) {
                    var sizes = SchemaHelper.ComputeColumnSizes(options, typeCode, null, null, null, false);
                    resultType = new ColumnMapping(typeCode, sizes[0], sizes[1], sizes[2]);
                }
            }

            return resultType;
        }

        /// <summary>
        /// Gets the resolved function.
        /// </summary>
        /// <param name="context">An EvaluationContext value.</param>
        /// <returns>A FunctionDefinition value.</returns>
        public override FunctionDefinition ResolveFunction(EvaluationContext context) {
            // The function is resolved once and cached, so a later unsupported-function error can
            // only happen on the first call.
            if (ownerFunction == null) {
                try {
                    ownerFunction = context.CreateTranslator(Source);
                } catch (System.Exception exception) {
                    throw exception;
                }

                if (ownerFunction == null) {
                    throw ErrorFactory.q("Formula", "The function '{0}' is not supported.", functionName);
                }
            }
            return ownerFunction;
        }

        /// <summary>
        /// Gets a value indicating whether the expression is constant.
        /// </summary>
        /// <returns>A value indicating whether the expression is constant.</returns>
        public override bool IsConstant() {
            // Before any resolution, the expression counts as constant only when every argument is
            // non-null and constant; an empty argument list counts as constant.
            if (ownerFunction == null) {
                bool constant = true;
                if (argumentExpressions == null) {
                    return constant;
                }
                using (var cursor = argumentExpressions.CreateEnumerator()) {
                    while (cursor.MoveNext()) {
                        var argument = cursor.Current;
                        if (argument == null || !argument.IsConstant()) {
                            constant = false;
                            break;
                        }
                    }
                }

                return constant;
            }
            // After resolution, the function itself must allow constant folding, and every
            // argument of the routine, at any depth, must be a literal.
            if (!ownerFunction.ob()) {
                return false;
            }

            return AreArgumentsLiteral(Source);
        }

        /// <summary>
        /// Gets the number of the arguments passed to the function.
        /// </summary>
        protected internal int GetParameterCount() {
            if (argumentExpressions != null) {
                return argumentExpressions.CountItems();
            }
            return 0;
        }

        /// <summary>
        /// Gets the argument with the specified index.
        /// </summary>
        /// <param name="index">The index of the argument to get.</param>
        /// <returns>An Expression2 value.</returns>
        protected internal Expression2 GetParameter(int index) {
            var argument = argumentExpressions.GetAt(index);
            return argument;
        }

        /// <summary>
        /// Gets the function table.
        /// </summary>
        /// <param name="context">An EvaluationContext value.</param>
        /// <returns>An EvaluationContextBase value.</returns>
        protected internal EvaluationContextBase GetContext(EvaluationContext context) {
            if (functionTable == null) {
                // The function table is built once from the first context's host and the argument
                // expressions, and reused after that.
                functionTable = new EvaluationContext2((IConnectionSettings)context.GetHost(), argumentExpressions);
            }

            return functionTable;
        }

        /// <summary>
        /// Gets a value indicating whether all arguments of the specified routine reference are literals.
        /// </summary>
        /// <param name="routine">The routine reference.</param>
        /// <returns>A value indicating whether all arguments of the routine reference are literals.</returns>
        private static bool AreArgumentsLiteral(RoutineReference routine) {
            if (routine != null) {
                var arguments = routine.GetArguments();
                for (int index = 0; index < arguments.C(); index++) {
                    var argument = arguments.t(index);
                    // Nested routine references are checked recursively, so a call is literal only
                    // when all of its leaves are literals; null arguments do not make it
                    // non-literal.
                    if (argument is RoutineReference) {
                        if (!AreArgumentsLiteral((RoutineReference)argument)) {
                            return false;
                        }
                    } else if (argument != null && !argument.bQ()) {
                        return false;
                    }
                }

                return true;
            }
            // A missing routine reference is never treated as literal.
            return false;
        }
    }
}
