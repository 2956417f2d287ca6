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
    internal sealed class MethodCallTranslatorC : IMethodCallTranslator
    {
        /// <summary>
        ///     EndsWith method.
        /// </summary>
        private static readonly MethodInfo EndsWithMethodInfo = typeof(string).GetRuntimeMethod(
            "EndsWith", new[] { typeof(string) });

        /// <summary>
        ///     The SQL expression factory.
        /// </summary>
        private ISqlExpressionFactory _sqlExpressionFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MethodCallTranslatorC" /> class.
        /// </summary>
        /// <param name="sqlExpressionFactory"> The SQL expression factory. </param>
        public MethodCallTranslatorC(ISqlExpressionFactory sqlExpressionFactory)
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
            // Only the single-string overload matches. Overloads taking a StringComparison or a
            // culture return null.
            if (Equals(method, EndsWithMethodInfo))
            {
                // The argument must be a SqlConstantExpression. A column or parameter argument
                // is not translated here, and a null constant throws on Value.
                if (args[0] is SqlConstantExpression it)
                {
                    // The engine's LIKE escapes with a backslash, and its string literals take a backslash
                    // as an escape too, so a literal % is written \\% here.
                    string value = it.Value.ToString().Replace("\\", "\\\\\\\\")
                        .Replace("%", "\\\\%").Replace("_", "\\\\_");
                    string pattern = $"%{value}";
                    return _sqlExpressionFactory.Like(instance, _sqlExpressionFactory.Constant(pattern));
                }
            }

            // Null lets the query pipeline try the remaining translators.
            return null;
        }
    }
}
