/*
 * Translates the Date property of a DateTime or DateTimeOffset expression in LINQ queries into SQL
 * CONVERT(date, value). For every other member it returns null, so EF Core can try other member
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
internal sealed class DateConversionTranslator : IMemberTranslator
{
    public DateConversionTranslator(ISqlExpressionFactory sqlExpressionFactory)
    {
        _sqlExpressionFactory = sqlExpressionFactory;
    }

    public SqlExpression? Translate(
        SqlExpression? instance,
        MemberInfo member,
        Type returnType,
        IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        // Only instance members qualify, since instance is null for static members.
        if (instance is not null
            && (instance.Type == typeof(DateTime)
            || instance.Type == typeof(DateTimeOffset)))
        {
            if (member.Name == nameof(DateTime.Date))
            {
                // date is passed as a raw SQL fragment rather than a constant, so it is emitted as
                // a type name. For DateTimeOffset the result takes the mapping found for
                // returnType, because the result type differs from the instance type; DateTime
                // keeps the instance's mapping.
                return _sqlExpressionFactory
                    .Function(
                        "CONVERT",
                        new[]
                        {
                            _sqlExpressionFactory.Fragment("date"),
                            instance
                        },
                        returnType,
                        instance.Type == typeof(DateTimeOffset)
                            ? _sqlExpressionFactory.FindMapping(returnType)
                            : instance.TypeMapping);
            }
        }

        return null;
    }

    private readonly ISqlExpressionFactory _sqlExpressionFactory;
}
