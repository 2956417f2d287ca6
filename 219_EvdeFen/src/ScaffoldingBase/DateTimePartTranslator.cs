/*
 * Translates the date and time component properties of DateTime and DateTimeOffset into SQL
 * function calls. Year through Millisecond go through DATEPART with the part name as the first
 * argument. DayOfWeek, DayOfYear, Date and Today each map to one named function that takes the
 * value itself, and any other member returns null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System;
using System.Reflection;

namespace ScaffoldingBase
{
    internal sealed class DateTimePartTranslator : IMemberTranslator
    {
        public DateTimePartTranslator(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression Translate(Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            var declaringType = member.DeclaringType;

            // Checking the declaring type rather than the instance type lets static members such
            // as Today through, since their instance is null.
            if (declaringType != typeof(DateTime) && declaringType != typeof(DateTimeOffset))
            {
                return null;
            }

            switch (member.Name)
            {
                case nameof(DateTime.Year):
                    return _DatePart("year", returnType, instance);
                case nameof(DateTime.Month):
                    return _DatePart("month", returnType, instance);
                case nameof(DateTime.Day):
                    return _DatePart("day", returnType, instance);
                case nameof(DateTime.Hour):
                    return _DatePart("hour", returnType, instance);
                case nameof(DateTime.Minute):
                    return _DatePart("minute", returnType, instance);
                case nameof(DateTime.Second):
                    return _DatePart("second", returnType, instance);
                case nameof(DateTime.Millisecond):
                    return _DatePart("millisecond", returnType, instance);
                // These cases pass the instance as the only argument, and the result is typed by
                // returnType with no explicit type mapping.
                case nameof(DateTime.DayOfWeek):
                    return _sqlExpressionFactory.Function("DAYOFWEEK", new[] { instance }, returnType);
                case nameof(DateTime.DayOfYear):
                    return _sqlExpressionFactory.Function("DAYOFYEAR", new[] { instance }, returnType);
                case nameof(DateTime.Date):
                    return _sqlExpressionFactory.Function("DATE_TRUNC", new[] { instance }, returnType);
                // Today is static, so instance is normally null and the call gets an empty
                // argument list; a non-null instance would be passed as its single argument.
                case nameof(DateTime.Today):
                    return _sqlExpressionFactory.Function("CURRENT_DATE", instance == null ? Array.Empty<Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression>() : new[] { instance }, returnType);
            }

            return null;
        }

        /// <summary>
        /// Builds DATEPART(part, datetime). The part name is wrapped by Constant as a constant
        /// expression rather than emitted as a raw fragment, so for Year the first argument is the
        /// constant string year.
        /// </summary>
        private Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression _DatePart(string part, Type returnType, Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression datetime)
        {
            return _sqlExpressionFactory.Function("DATEPART", new Microsoft.EntityFrameworkCore.Query.SqlExpressions.SqlExpression[] { _sqlExpressionFactory.Constant(part), datetime }, returnType);
        }

        private ISqlExpressionFactory _sqlExpressionFactory;
    }
}
