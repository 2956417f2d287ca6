/*
 * Narrows the predicate translation for comparisons and column references: a comparison becomes an
 * equality criterion between its two translated sides, and a property becomes a column resolved
 * through the inherited table-alias lookup. Every other node kind is translated by the base
 * visitor.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.Internal;
using System.Data.Entity.Core.Common.Internal.Materialization;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.ELinq;
using System.Data.Entity.Core.Query.PlanCompiler;
using System.Data.Entity.Core.SchemaObjectModel;
using System.Data.Entity.Core.Update.Internal;
using System.Data.Entity.Resources;
using System.Data.Entity.Spatial;
using System.Data.Entity.Utilities;
using System.Runtime.Versioning;

namespace SqlCommandTranslation
{
	internal sealed class DirectSqlCommandTreeVisitor : PredicateVisitor
	{
		public DirectSqlCommandTreeVisitor(System.Data.Entity.Core.Common.DbProviderManifest json, ref TypedHashtable<string, string> parameterToConstantMappings)
			: base(json, ref parameterToConstantMappings)
		{
		}

		/// <summary>
		/// Both sides are visited and joined with EqualTo whatever the comparison kind is, so the
		/// base class's IndexOf-to-LIKE rewrite and its operator mapping are never applied here.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbComparisonExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression left = dbExpression.Left.Accept(this);
			EvdeFen.Sql.SqlExpression right = dbExpression.Right.Accept(this);

			EvdeFen.Sql.SqlCriteria sqlExpression = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.EqualTo, right);

			return sqlExpression;
		}

		/// <summary>
		/// Resolves the column through the alias dictionary that the base class receives from
		/// SetTables, so that must be called before visiting.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = CommandTreeSqlGenerator.CreatePropertyColumn(dbExpression, null, this.tables);

			return sqlExpression;
		}
	}
}
