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
    internal sealed class MethodCallTranslatorM : IMethodCallTranslator
    {
        /// <summary>
        ///     Substring method.
        /// </summary>
        private static readonly MethodInfo SubstringMethodInfo = typeof(string).GetRuntimeMethod(
            "Substring", new[] { typeof(int), typeof(int) });

        /// <summary>
        ///     The SQL expression factory.
        /// </summary>
        private ISqlExpressionFactory sqlExpressionFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MethodCallTranslatorM" /> class.
        /// </summary>
        /// <param name="sqlExpressionFactory"> The SQL expression factory. </param>
        public MethodCallTranslatorM(ISqlExpressionFactory sqlExpressionFactory)
            => this.sqlExpressionFactory = sqlExpressionFactory;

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
            // Only Substring(int, int) matches. Substring(int) returns null.
            if (Equals(method, SubstringMethodInfo))
            {
				const string functionName = "SUBSTRING";
				// Argument order is source, start index, length. SQL counts from one, so the start gets 1 added.
				var arguments = new[] { instance,
					sqlExpressionFactory.Add(args[0], sqlExpressionFactory.Constant(1)), args[1] };
                // Sized to the argument count, three here, because the factory needs one
                // nullability flag per argument.
                var argumentsPropagateNullability = ConfigHelper.CreateTrueArray(arguments.Count());

                return sqlExpressionFactory.Function(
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
