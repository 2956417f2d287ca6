/*
 * Translates the Length property of a string instance into SQL LEN(instance); a static access, a
 * non-string instance or any other member gives null, leaving it to other translators.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace Dto.TypeMappings {
	///<summary> A translator for String functions.</summary>
	internal sealed class MemberTranslatorV : IMemberTranslator {
		private ISqlExpressionFactory sqlExpressionFactory;
		public MemberTranslatorV(ISqlExpressionFactory sqlExpressionFactory) {
			this.sqlExpressionFactory = sqlExpressionFactory;
		}
		public SqlExpression Translate(SqlExpression instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger) {
			if (instance == null) {
				return null;
			}
			if (((Expression)instance).Type != typeof(String)) {
				return null;
			}
			if (member.Name != "Length") {
				return null;
			}
			// Argument nullability flags come from ConfigHelper.Flags[1], the same entry
			// MemberTranslatorX uses for its one-argument calls; the LEN result is marked
			// nullable.
			var args = ConfigHelper.Flags[1];
			return sqlExpressionFactory.Function("LEN", new[] {instance}, argumentsPropagateNullability: args, nullable: true, returnType: returnType);
		}
	}
}
