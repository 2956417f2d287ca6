using System;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace Dto.TypeMappings {
	///<summary> A translator for the Date member of DateTime and DateTimeOffset.</summary>
	internal sealed class MemberTranslatorB : IMemberTranslator {
		private ISqlExpressionFactory sqlExpressionFactory;
		public MemberTranslatorB(ISqlExpressionFactory sqlExpressionFactory) {
			this.sqlExpressionFactory = sqlExpressionFactory;
		}
		/// <summary>
		/// Date becomes CONVERT(date, instance) and keeps the instance's type mapping, except that a
		/// DateTimeOffset instance gives the mapping of the DateTime result. Static access (null
		/// instance) returns null.
		/// </summary>
		public SqlExpression Translate(SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			if (instance != null) {
				if (((Expression)instance).Type == typeof(DateTime) || ((Expression)instance).Type == typeof(DateTimeOffset)) {
					if (member.Name == "Date") {
						// "date" is a raw fragment, so it is emitted as a type name rather than as
						// a quoted string constant.
						var args = new[] {sqlExpressionFactory.Fragment("date"), instance};
						var typeMapping = ((Expression)instance).Type == typeof(DateTimeOffset)
							? sqlExpressionFactory.FindMapping(returnType) : instance.TypeMapping;
						return sqlExpressionFactory.Function("CONVERT", args, true, ConfigHelper.CreateTrueArray(args.Count()), returnType, typeMapping);
					}
				}
			}
			return null;
		}
	}
}
