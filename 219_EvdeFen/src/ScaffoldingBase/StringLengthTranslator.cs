/*
 * Translates the Length property of a string query value into a call to the SQL LEN function.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Reflection;

namespace ScaffoldingBase
{
    internal sealed class StringLengthTranslator : IMemberTranslator
    {
        public Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression Translate(Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            // Three guards return null so that other translators may try: static members with a
            // null instance, non-string instances, and any member not named exactly Length.
            if (instance == null)
            {
                return null;
            }

            if (instance.Type != typeof(string))
            {
                return null;
            }
            if (member.Name != "Length")
            {
                return null;
            }
            // The only argument is the string expression itself, and the result type comes from
            // returnType.
            return _sqlExpressionFactory.Function("LEN", new[]{ instance }, returnType);
        }

        private ISqlExpressionFactory _sqlExpressionFactory;

        public StringLengthTranslator(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }
    }
}
