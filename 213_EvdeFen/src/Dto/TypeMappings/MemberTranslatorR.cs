/*
 * Translates the static DateTime.Now and DateTime.UtcNow properties into the parameterless SQL
 * functions CURRENT_TIMESTAMP and SYSUTCDATETIME; every other member yields null, leaving it to
 * other translators.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace Dto.TypeMappings {
	///<summary> A translator for DateTime functions.</summary>
	internal sealed class MemberTranslatorR : IMemberTranslator {
		private ISqlExpressionFactory sqlExpressionFactory;
		public MemberTranslatorR(ISqlExpressionFactory sqlExpressionFactory) {
			this.sqlExpressionFactory = sqlExpressionFactory;
		}
		/// <summary>
		/// Only the declaring type and member name are checked, not instance; the empty argument
		/// and nullability arrays make a call with no arguments, and the result is marked nullable.
		/// </summary>
		public SqlExpression Translate(SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			if (member.DeclaringType == typeof(DateTime)) {
				switch (member.Name) {
					case "Now":
						return sqlExpressionFactory.Function("CURRENT_TIMESTAMP", Array.Empty<SqlExpression>(), true, Array.Empty<bool>(), returnType);
					case "UtcNow":
						return sqlExpressionFactory.Function("SYSUTCDATETIME", Array.Empty<SqlExpression>(), true, Array.Empty<bool>(), returnType);
				}
			}
			return null;
		}
	}
}
