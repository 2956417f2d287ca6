/*
 * Creates the SQL translating expression visitors used during query compilation. The factory
 * stores its dependencies once. On each Create call it pairs them with that query's compilation
 * context and queryable method translator in a new CDataSqlTranslatorExpressionVisitor, which
 * keeps the relational base translation unchanged.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
	public class CDataExpressionVisitorFactory : IRelationalSqlTranslatingExpressionVisitorFactory
	{
		private readonly RelationalSqlTranslatingExpressionVisitorDependencies _dependencies;

		public CDataExpressionVisitorFactory(RelationalSqlTranslatingExpressionVisitorDependencies dependencies)
		{
			_dependencies = dependencies;
		}

		/// <summary>
		/// Each call returns a new visitor, so visitors are not reused across queries.
		/// </summary>
		public virtual RelationalSqlTranslatingExpressionVisitor Create(
			QueryCompilationContext model,
			QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
			=> new CDataSqlTranslatorExpressionVisitor(_dependencies, model, queryableMethodTranslatingExpressionVisitor);
	}

	internal sealed class CDataSqlTranslatorExpressionVisitor : RelationalSqlTranslatingExpressionVisitor
	{
		public CDataSqlTranslatorExpressionVisitor(
			RelationalSqlTranslatingExpressionVisitorDependencies dependencies,
			QueryCompilationContext queryCompilationContext,
			QueryableMethodTranslatingExpressionVisitor queryableMethodTranslatingExpressionVisitor)
			: base(dependencies, queryCompilationContext, queryableMethodTranslatingExpressionVisitor)
		{
		}
	}
}
