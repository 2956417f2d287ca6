/*
 * Translates date and time members of DateTime and DateTimeOffset in queries into SQL function
 * calls. Year through Millisecond go through the helper Year, which emits DATEPART with the part
 * name as its first argument. DayOfWeek, DayOfYear and Date become one-argument functions on the
 * instance, and Today becomes a no-argument CURRENT_DATE. Unlisted members return null for other
 * translators.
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
internal sealed class DateTimePartTranslator : IMemberTranslator
{
    public DateTimePartTranslator(ISqlExpressionFactory sqlExpressionFactory)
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
        if (declaringType != typeof(DateTime)
            && declaringType != typeof(DateTimeOffset))
            return null;

        // Members are matched by name only, so a DateTimeOffset member such as Year takes the same
        // case as its DateTime counterpart.
        switch (member.Name)
        {
            case nameof(DateTime.Year):
                return Year("year", returnType, instance);
            case nameof(DateTime.Month):
                return Year("month", returnType, instance);
            case nameof(DateTime.Day):
                return Year("day", returnType, instance);
            case nameof(DateTime.Hour):
                return Year("hour", returnType, instance);
            case nameof(DateTime.Minute):
                return Year("minute", returnType, instance);
            case nameof(DateTime.Second):
                return Year("second", returnType, instance);
            case nameof(DateTime.Millisecond):
                return Year("millisecond", returnType, instance);
            case nameof(DateTime.DayOfWeek):
                return _sqlExpressionFactory.Function("DAYOFWEEK", new[] { instance }, returnType, null);
            case nameof(DateTime.DayOfYear):
                return _sqlExpressionFactory.Function("DAYOFYEAR", new[] { instance }, returnType, null);
            case nameof(DateTime.Date):
                return _sqlExpressionFactory.Function("DATE_TRUNC", new[] { instance }, returnType, null);
            // Today is static, so no instance is passed.
            case nameof(DateTime.Today):
                return _sqlExpressionFactory.Function("CURRENT_DATE", Array.Empty<SqlExpression>(), returnType, null);
            default:
                return null;
        }
    }

    /// <summary>
    /// Serves every DATEPART case, not only year. extraction is sent as a SQL constant, so Month,
    /// for example, yields DATEPART with "month" and the instance as arguments. No type mapping is
    /// passed.
    /// </summary>
    private SqlExpression Year(string extraction, Type? returnType, SqlExpression? arguments)
    {
        return _sqlExpressionFactory.Function(
            "DATEPART",
            new[]
            {
                _sqlExpressionFactory.Constant(extraction),
                arguments,
            },
            returnType,
            null);
    }

    private readonly ISqlExpressionFactory _sqlExpressionFactory;
}
