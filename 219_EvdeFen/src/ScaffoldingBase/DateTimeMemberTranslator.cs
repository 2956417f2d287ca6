/*
 * Maps the static DateTime.Now and DateTime.UtcNow properties to the SQL functions
 * CURRENT_TIMESTAMP and SYSUTCDATETIME, called with an empty argument list.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Reflection;

namespace ScaffoldingBase
{
    internal sealed class DateTimeMemberTranslator : IMemberTranslator
    {
        private ISqlExpressionFactory _sqlExpressionFactory;

        public DateTimeMemberTranslator(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression Translate(Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            // Only members declared on DateTime are considered, so DateTimeOffset.Now and
            // DateTimeOffset.UtcNow fall through to the null result, as does any other DateTime
            // member; null lets the query pipeline try other translators.
            if (member.DeclaringType == typeof(DateTime))
            {
                switch (member.Name)
                {
                    case nameof(DateTime.Now):
                        return _sqlExpressionFactory.Function("CURRENT_TIMESTAMP", Array.Empty<Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression>(), returnType);
                    case nameof(DateTime.UtcNow):
                        return _sqlExpressionFactory.Function("SYSUTCDATETIME", Array.Empty<Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression>(), returnType);
                }
            }

            return null;
        }
    }
}
