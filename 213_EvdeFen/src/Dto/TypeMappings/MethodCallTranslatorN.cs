using System;
using System.Collections.Generic;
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
    internal sealed class MethodCallTranslatorN : IMethodCallTranslator
    {
        /// <summary>
        ///     ToUpper method.
        /// </summary>
        private static readonly MethodInfo ToUpperMethodInfo = typeof(string).GetRuntimeMethod("ToUpper", new Type[0]);

        /// <summary>
        ///     The SQL expression factory.
        /// </summary>
        private ISqlExpressionFactory _sqlExpressionFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MethodCallTranslatorN" /> class.
        /// </summary>
        /// <param name="sqlExpressionFactory"> The SQL expression factory. </param>
        public MethodCallTranslatorN(ISqlExpressionFactory sqlExpressionFactory)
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
            // Only the parameterless ToUpper matches. ToUpper(CultureInfo) and ToUpperInvariant
            // fall through.
            if (Equals(method, ToUpperMethodInfo))
            {
                // Emits UPPER(instance) and keeps the instance's type mapping, so the result is
                // typed like the source column. nullable: true allows a NULL result.
                return _sqlExpressionFactory.Function(
                    "UPPER",
                    new[] { instance },
                    nullable: true,
                    argumentsPropagateNullability: ConfigHelper.Flags[1],
                    method.ReturnType,
                    instance?.TypeMapping);
            }

            // Null lets the query pipeline try the remaining translators.
            return null;
        }
    }
}
