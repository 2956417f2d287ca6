using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace Dto.TypeMappings
{
    /// <summary>
    ///     CData method call translator.
    /// </summary>
    internal sealed class MethodCallTranslatorH : IMethodCallTranslator
    {
        /// <summary>
        ///     Replace method.
        /// </summary>
        private static readonly MethodInfo ReplaceMethodInfo = typeof(string).GetRuntimeMethod(
            "Replace", new[] { typeof(string), typeof(string) });

        /// <summary>
        ///     The SQL expression factory.
        /// </summary>
        private ISqlExpressionFactory _sqlExpressionFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MethodCallTranslatorH" /> class.
        /// </summary>
        /// <param name="sqlExpressionFactory"> The SQL expression factory. </param>
        public MethodCallTranslatorH(ISqlExpressionFactory sqlExpressionFactory)
            => _sqlExpressionFactory = sqlExpressionFactory;

        /// <summary>
        ///     Translates the specified instance object.
        /// </summary>
        /// <param name="instance"> The instance. </param>
        /// <param name="method"> The method info. </param>
        /// <param name="args"> The arguments. </param>
        /// <param name="logger"> The logger to use. </param>
        /// <returns> The <see cref="SqlExpression" />. </returns>
        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> args,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            // Only Replace(string, string) matches. The char overload and the StringComparison
            // overloads return null.
            if (Equals(method, ReplaceMethodInfo))
            {
				const string functionName = "REPLACE";
                // Argument order is source, old value, new value, so s.Replace("a", "b") becomes
                // REPLACE(s, 'a', 'b').
                var arguments = new[] { instance }.Concat(args);
                // Sized to the argument count, three here, because the factory needs one
                // nullability flag per argument.
                var argumentsPropagateNullability = ConfigHelper.CreateTrueArray(arguments.Count());

                return _sqlExpressionFactory.Function(
                    functionName,
                    arguments,
                    nullable: true,
                    argumentsPropagateNullability: argumentsPropagateNullability,
                    method.ReturnType,
                    instance?.TypeMapping);
            }

            // Null lets the query pipeline try the remaining translators.
            return null;
        }
    }
}
