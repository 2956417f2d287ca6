/*
 * Maps the static DateTime.Now and DateTime.UtcNow properties in queries to the SQL functions
 * CURRENT_TIMESTAMP and SYSUTCDATETIME. Every other member, including those declared on
 * DateTimeOffset, gets null so other translators can handle it.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

#nullable enable

namespace Annotations;

#pragma warning disable EF1001 // Internal EF Core API usage.
internal sealed class DateTimeMemberTranslator : IMemberTranslator
{
    public DateTimeMemberTranslator(ISqlExpressionFactory sqlExpressionFactory)
    {
        _sqlExpressionFactory = sqlExpressionFactory;
    }

    public SqlExpression? Translate(
        SqlExpression? instance,
        MemberInfo member,
        Type returnType,
        IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        var declaringType = member.DeclaringType;
        if (declaringType != typeof(DateTime))
            return null;

        switch (member.Name)
        {
            case nameof(DateTime.Now):
                // Both functions take no arguments and no type mapping is passed. instance is
                // ignored because both members are static.
                return _sqlExpressionFactory.Function("CURRENT_TIMESTAMP", Array.Empty<SqlExpression>(), returnType, null);
            case nameof(DateTime.UtcNow):
                return _sqlExpressionFactory.Function("SYSUTCDATETIME", Array.Empty<SqlExpression>(), returnType, null);
        }

        return null;
    }

    private readonly ISqlExpressionFactory _sqlExpressionFactory;
}
