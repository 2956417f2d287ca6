/*
 * Translates instance members of DateTime and DateTimeOffset into SQL function calls. Year through
 * Millisecond become DATEPART with the part name as a constant first argument. DayOfWeek,
 * DayOfYear and Date become the one-argument functions DAYOFWEEK, DAYOFYEAR and DATE_TRUNC, and
 * any other member returns null. Translate picks the function by member name, and DatePart builds
 * the two-argument call.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace Dto.TypeMappings {
	///<summary> A translator for DateTime and DateTimeOffset functions.</summary>
	internal sealed class MemberTranslatorX : IMemberTranslator {
		private ISqlExpressionFactory sqlExpressionFactory;
		public MemberTranslatorX(ISqlExpressionFactory sqlExpressionFactory) {
			this.sqlExpressionFactory = sqlExpressionFactory;
		}
		public SqlExpression Translate(SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			var declaringType = member.DeclaringType;
			// The test is on the declaring type only, so instance is passed on unchecked; static
			// members such as Now fall to the default case and return null.
			if (declaringType != typeof(DateTime) && declaringType != typeof(DateTimeOffset)) {
				return null;
			}
			switch (member.Name) {
				case "Year":
					return DatePart("year", returnType, instance);
				
				case "Month":
					return DatePart("month", returnType, instance);
				
				case "Day":
					return DatePart("day", returnType, instance);
				
				case "Hour":
					return DatePart("hour", returnType, instance);
				
				case "Minute":
					return DatePart("minute", returnType, instance);
				
				case "Second":
					return DatePart("second", returnType, instance);
				
				case "Millisecond":
					return DatePart("millisecond", returnType, instance);
				
				case "DayOfWeek":
					return sqlExpressionFactory.Function("DAYOFWEEK", new[] {instance}, true, ConfigHelper.Flags[1], returnType);
				
				case "DayOfYear":
					return sqlExpressionFactory.Function("DAYOFYEAR", new[] {instance}, true, ConfigHelper.Flags[1], returnType);
				
				case "Date":
					// Date passes only the instance to DATE_TRUNC, with no unit argument.
					return sqlExpressionFactory.Function("DATE_TRUNC", new[] {instance}, argumentsPropagateNullability: ConfigHelper.Flags[1], nullable: true, returnType: returnType);
				
				default:
					return null;
			}
		}
		/// <summary>
		/// For part "year" the arguments are the constant "year" followed by the instance, with
		/// nullability flags from ConfigHelper.CreateTrueArray sized to those two arguments; the
		/// result is marked nullable.
		/// </summary>
		private SqlExpression DatePart(string part, Type returnType, SqlExpression instance) {
			var args = new SqlExpression[] {sqlExpressionFactory.Constant(part), instance};
			return sqlExpressionFactory.Function("DATEPART", args, true, ConfigHelper.CreateTrueArray(args.Count()), returnType);
		}
	}
}
