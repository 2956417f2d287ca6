/*
 * Four member translators turn .NET property accesses in LINQ queries into SQL function
 * expressions built by an injected ISqlExpressionFactory. Each checks the instance type or
 * declaring type and the member name, and returns null on no match so that another translator can
 * try. No state is shared beyond each translator's own factory. DateOnlyTranslator and
 * DateTimePartTranslator both answer Date on DateTime and DateTimeOffset, one with CONVERT and one
 * with DATE_TRUNC, so the result depends on which translator is asked first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System;
using System.Reflection;


namespace Annotations {
    /// <summary>
    /// Rewrites instance.Date on DateTime or DateTimeOffset as CONVERT(date, x) and keeps the
    /// instance's type mapping, except that a DateTimeOffset gives the mapping of the DateTime
    /// result. A null return leaves the member to other translators.
    /// </summary>
    internal sealed class DateOnlyTranslator : IMemberTranslator {

		private ISqlExpressionFactory factory;

		public DateOnlyTranslator (ISqlExpressionFactory sqlExpressionFactory) {
			factory = sqlExpressionFactory;
		}
		public SqlExpression Translate (SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			if (instance != null) {
				if (instance.Type == typeof (DateTime) || instance.Type == typeof (DateTimeOffset)) {
					if (member.Name == "Date") {
						// The date argument is a raw SQL fragment, not a parameter or constant, so
						// the call reads CONVERT(date, x).
						return factory.Function ("CONVERT", new SqlExpression[] {
							factory.Fragment ("date"),
							instance
						}, returnType, instance.Type == typeof (DateTimeOffset)
							? factory.FindMapping (returnType) : instance.TypeMapping);
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Maps the static DateTime.Now to CURRENT_TIMESTAMP and DateTime.UtcNow to SYSUTCDATETIME,
	/// both with no arguments. Instance is never read, so only the declaring type and the name
	/// decide, and DateTimeOffset members never match here.
	/// </summary>
	internal sealed class DateTimeMemberTranslator : IMemberTranslator {
		private ISqlExpressionFactory factory;

		public DateTimeMemberTranslator (ISqlExpressionFactory sqlExpressionFactory) {
			factory = sqlExpressionFactory;
		}

		public SqlExpression Translate (SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			if (member.DeclaringType == typeof (DateTime)) {
				switch (member.Name) {
					case "Now":
						return factory.Function ("CURRENT_TIMESTAMP", Array.Empty<SqlExpression> (), returnType);
					case "UtcNow":
						return factory.Function ("SYSUTCDATETIME", Array.Empty<SqlExpression> (), returnType);
				}
			}
			return null;
		}
	}

	internal sealed class StringLengthTranslator : IMemberTranslator {
		private ISqlExpressionFactory factory;

		public StringLengthTranslator (ISqlExpressionFactory sqlExpressionFactory) {
			factory = sqlExpressionFactory;
		}

		/// <summary>
		/// All three checks must pass: a non-null instance of type string and the member Length,
		/// which becomes LEN(instance).
		/// </summary>
		public SqlExpression Translate (SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			if (instance == null)
				return null;
			if (instance.Type != typeof (string))
				return null;
			if (member.Name != "Length")
				return null;
			return factory.Function ("LEN", new SqlExpression[] { instance }, returnType);
		}
	}

	/// <summary>
	/// Translates component properties of DateTime and DateTimeOffset. It checks the member's
	/// declaring type rather than the instance's type, and it does not check instance for null.
	/// </summary>
	internal sealed class DateTimePartTranslator : IMemberTranslator {
		private ISqlExpressionFactory factory;

		public DateTimePartTranslator (ISqlExpressionFactory sqlExpressionFactory) {
			factory = sqlExpressionFactory;
		}

		public SqlExpression Translate (SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			Type declaringType = member.DeclaringType;

			if (declaringType != typeof (DateTime) && declaringType != typeof (DateTimeOffset))
				return null;
			// Seven parts go through DatePart, four names map to their own functions, and any
			// other name, such as Ticks, falls to default and returns null.
			switch (member.Name) {
				case "Year":
					return this.DatePart ("year", returnType, instance);
				case "Month":
					return this.DatePart ("month", returnType, instance);
				case "Day":
					return this.DatePart ("day", returnType, instance);
				case "Hour":
					return this.DatePart ("hour", returnType, instance);
				case "Minute":
					return this.DatePart ("minute", returnType, instance);
				case "Second":
					return this.DatePart ("second", returnType, instance);
				case "Millisecond":
					return this.DatePart ("millisecond", returnType, instance);
				case "DayOfWeek":
					return factory.Function ("DAYOFWEEK", new SqlExpression[] { instance }, returnType);
				case "DayOfYear":
					return factory.Function ("DAYOFYEAR", new SqlExpression[] { instance }, returnType);
				case "Date":
					return factory.Function ("DATE_TRUNC", new SqlExpression[] { instance }, returnType);
				// Today is static, so CURRENT_DATE is built with no arguments and instance is
				// ignored.
				case "Today":
					return factory.Function ("CURRENT_DATE", Array.Empty<SqlExpression> (), returnType);
				default:
					return null;
			}
		}

		/// <summary>
		/// Builds DATEPART(part, instance), with the part name passed through factory.Constant
		/// rather than as a raw fragment; Month, for example, gives DATEPART with the constant
		/// month and the instance.
		/// </summary>
		private SqlExpression DatePart (string datePart, Type returnType, SqlExpression instance) {
			return this.factory.Function ("DATEPART", new SqlExpression[] {
				this.factory.Constant (datePart),
				instance
			}, returnType);
		}
	}
}
