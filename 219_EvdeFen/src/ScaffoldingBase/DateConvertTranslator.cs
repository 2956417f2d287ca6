/*
 * Translates the Date member of a DateTime or DateTimeOffset query value into a SQL CONVERT(date,
 * value) call. Every other member gets null, so other member translators can handle it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System;
using System.Reflection;

namespace ScaffoldingBase;

internal sealed class DateConvertTranslator : IMemberTranslator
{
    private ISqlExpressionFactory _sqlExpressionFactory;

    public DateConvertTranslator(ISqlExpressionFactory sqlExpressionFactory)
    {
        _sqlExpressionFactory = sqlExpressionFactory;
    }

    /// <summary>
    /// Static members arrive with a null instance and are never translated here. The name test is
    /// case-sensitive, so only a member named exactly Date on one of the two date types matches.
    /// </summary>
    public Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression Translate(Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        if (instance != null)
        {
            if (instance.Type == typeof(DateTime) || instance.Type == typeof(DateTimeOffset))
            {
                if (member.Name == "Date")
                {
                    // "date" is a raw SQL fragment rather than a parameter. The result keeps the
                    // instance's type mapping when the types match, otherwise it uses the DateTime mapping.
                    return _sqlExpressionFactory.Function("CONVERT", new Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression[2]
                    {
                        _sqlExpressionFactory.Fragment("date"),
                        instance
                    }, returnType, instance.Type == returnType
                        ? instance.TypeMapping : _sqlExpressionFactory.FindMapping(returnType));
                }
            }
        }

        return null;
    }
}
