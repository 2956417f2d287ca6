/*
 * Translates six string methods (StartsWith, EndsWith, ToLower, ToUpper, Replace and Substring)
 * into SQL expressions built through the injected ISqlExpressionFactory. Each class caches the
 * MethodInfo of one overload and compares every incoming method against it. A different method, or
 * an argument shape a class does not handle, gives null so other registered translators can try.
 * The classes share no state beyond their own factory reference, so they can be registered in any
 * order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;

namespace Annotations
{
    #region String Methods

    /// <summary>
    /// Turns string.StartsWith(string) into LIKE with a trailing wildcard: "ab" becomes 'ab%'. The
    /// argument is translated here only when it arrives as a SQL constant.
    /// </summary>
    internal class MethodCallTranslator03 : IMethodCallTranslator
    {
        /// <summary>
        /// Factory used to build the LIKE expression and its pattern constant.
        /// </summary>
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        /// <summary>
        /// Only the StartsWith(string) overload matches; the char and StringComparison overloads
        /// fall through to null.
        /// </summary>
        private static readonly MethodInfo _methodInfo
        = typeof(string).GetRuntimeMethod(nameof(string.StartsWith), new[] { typeof(string) });

        public MethodCallTranslator03(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            // Static object.Equals compares the cached MethodInfo with the one being translated,
            // so a null method simply fails the match.
            if (Equals(_methodInfo, method))
            {
                // A column or query parameter as the argument has no value to build a pattern from
                // at translation time, so the call is left untranslated by this class.
                if (!(arguments[0] is SqlConstantExpression p))
                {
                    return null;
                }
                // The engine's LIKE escapes with a backslash, and its string literals take a backslash
                // as an escape too, so a literal % is written \\% in the SQL text.
                string v = p.Value.ToString().Replace("\\", "\\\\\\\\").Replace("%", "\\\\%").Replace("_", "\\\\_");
                // Example: "ab" becomes the pattern 'ab%', which matches any value beginning with
                // ab.
                string e = string.Format("{0}%", v);
                // No escape character is passed, so the escaped wildcards rely on the engine's
                // default LIKE escaping described above.
                return _sqlExpressionFactory.Like(
                    instance,
                    (SqlExpression)_sqlExpressionFactory.Constant(e),
                    null);


            }

            // Reached for every method other than StartsWith(string).
            return null;
        }
    }

    /// <summary>
    /// Turns string.EndsWith(string) into LIKE with a leading wildcard: "ab" becomes '%ab'. As with
    /// StartsWith, only a SQL constant argument is translated here.
    /// </summary>
    internal class MethodCallTranslator04 : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        /// <summary>
        /// Only the EndsWith(string) overload is matched.
        /// </summary>
        private static readonly MethodInfo _methodInfo
        = typeof(string).GetRuntimeMethod(nameof(string.EndsWith), new[] { typeof(string) });

        public MethodCallTranslator04(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (Equals(_methodInfo, method))
            {
                // Non-constant arguments are not translated, for the same reason as in the
                // StartsWith translator.
                if (!(arguments[0] is SqlConstantExpression p))
                {
                    return null;
                }
                // Same escaping of backslash, % and _ as the StartsWith translator, so these
                // characters in the argument match literally.
                string v = p.Value.ToString().Replace("\\", "\\\\\\\\").Replace("%", "\\\\%").Replace("_", "\\\\_");
                // Example: "ab" becomes '%ab', which matches any value ending in ab.
                string e = string.Format("%{0}", v);
                return _sqlExpressionFactory.Like(
                    instance,
                    (SqlExpression)_sqlExpressionFactory.Constant(e),
                    null);
            }

            return null;
        }
    }

    /// <summary>
    /// Translates the parameterless string.ToLower() into LOWER(instance).
    /// </summary>
    internal class MethodCallTranslator06 : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        private static readonly MethodInfo _methodInfo
        = typeof(string).GetRuntimeMethod(nameof(string.ToLower), Array.Empty<Type>());

        public MethodCallTranslator06(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (Equals(_methodInfo, method))
            {
                // Nullable is true and the single argument propagates nullability, so a null value
                // gives null; the instance's type mapping is reused so the result keeps the
                // column's string mapping, and the null-conditional avoids a throw when the
                // instance is null.
                return _sqlExpressionFactory.Function(
                    "LOWER",
                    new[] { instance },
                    true,
                    new[] { true },
                    method.ReturnType,
                    instance?.TypeMapping);
            }

            return null;
        }
    }

    /// <summary>
    /// Translates the parameterless string.ToUpper() into UPPER(instance), built the same way as
    /// LOWER.
    /// </summary>
    internal class MethodCallTranslator05 : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        private static readonly MethodInfo _methodInfo
        = typeof(string).GetRuntimeMethod(nameof(string.ToUpper), Array.Empty<Type>());

        public MethodCallTranslator05(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (Equals(_methodInfo, method))
            {
                // Same nullability and type mapping handling as the LOWER translation.
                return _sqlExpressionFactory.Function(
                    "UPPER",
                    new[] { instance },
                    true,
                    new[] { true },
                    method.ReturnType,
                    instance?.TypeMapping);
            }

            return null;
        }
    }

    /// <summary>
    /// Translates string.Replace(string, string) into REPLACE(instance, oldValue, newValue).
    /// </summary>
    internal class MethodCallTranslator07 : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        /// <summary>
        /// The char overload Replace(char, char) does not match and gives null.
        /// </summary>
        private static readonly MethodInfo _methodInfo
            = typeof(string).GetRuntimeMethod(nameof(string.Replace), new[] { typeof(string), typeof(string) });

        public MethodCallTranslator07(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (method.Equals(_methodInfo))
            {
                // Concat places the instance before the two arguments, giving the argument order
                // REPLACE expects; the three true flags line up with those three arguments, so a
                // null in any of them makes the result null.
                return _sqlExpressionFactory.Function(
                    "REPLACE",
                    new[] { instance }.Concat(arguments),
                    true,
                    new[] { true, true, true },
                    method.ReturnType);
            }

            return null;
        }
    }

    /// <summary>
    /// Turns string.Substring(int, int) into SUBSTRING(instance, start + 1, length), since SQL
    /// SUBSTRING counts from one. A null in any of the three gives null.
    /// </summary>
    internal class MethodCallTranslator08 : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;
        /// <summary>
        /// Only the two-argument Substring(int, int) matches; Substring(int) gives null.
        /// </summary>
        private static readonly MethodInfo _methodInfo
            = typeof(string).GetRuntimeMethod(nameof(string.Substring), new[] { typeof(int), typeof(int) });

        public MethodCallTranslator08(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(
            SqlExpression instance,
            MethodInfo method,
            IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (method.Equals(_methodInfo))
            {
                // Example: s.Substring(0, 2) becomes SUBSTRING(s, 0 + 1, 2), the first two
                // characters.
                return _sqlExpressionFactory.Function(
                    "SUBSTRING",
                    new[]
                    {
                        instance,
                        _sqlExpressionFactory.Add(arguments[0], _sqlExpressionFactory.Constant(1)),
                        arguments[1]
                    },
                    true,
                    new[] { true, true, true },
                    method.ReturnType);
            }

            return null;
        }
    }
    #endregion
}
