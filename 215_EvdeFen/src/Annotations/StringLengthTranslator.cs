/*
 * Translates the Length property of a string expression in queries into the SQL LEN function on
 * that string. Every other member or instance type returns null, so other member translators can
 * try.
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
internal sealed class StringLengthTranslator : IMemberTranslator
{
    internal static char[]? Separators;

    public StringLengthTranslator(ISqlExpressionFactory sqlExpressionFactory)
    {
        _sqlExpressionFactory = sqlExpressionFactory;
    }

    public SqlExpression? Translate(
        SqlExpression? instance,
        MemberInfo member,
        Type returnType,
        IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        if (instance is not null
            && instance.Type == typeof(string))
        {
            // returnType is passed through unchanged, and no type mapping is given to the
            // function.
            if (member.Name == nameof(string.Length))
                return _sqlExpressionFactory.Function("LEN", new[] { instance }, returnType, null);
        }

        return null;
    }

    private readonly ISqlExpressionFactory _sqlExpressionFactory;
}
