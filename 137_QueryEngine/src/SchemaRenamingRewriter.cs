/*
 * Rewrites statements so table references keep or drop their catalog and schema qualifiers
 * according to two flags. Column data types are mapped through the metadata resolver. The table,
 * projection and column-reference overrides strip the qualifiers before the base traversal
 * continues. Column definitions get their type, length and scale replaced in place from the
 * resolver's mapping.
 */
namespace QueryEngine
{
	internal class SchemaRenamingRewriter : QueryTreeRewriter
	{
		protected internal DatabaseMetaDataBase resolver;

		/// <summary>
		/// When false, the catalog name is cleared from each table reference this rewriter builds;
		/// includeSchema does the same for schemas.
		/// </summary>
		private bool includeCatalog;

		private bool includeSchema;

		public SchemaRenamingRewriter(DatabaseMetaDataBase resolver, bool includeCatalog, bool includeSchema)
		{
			this.resolver = resolver;
			this.includeCatalog = includeCatalog;
			this.includeSchema = includeSchema;
		}

		/// <summary>
		/// Projection and column nodes are always rebuilt, even when their table is unchanged, so
		/// the base code sees them as changed.
		/// </summary>
		protected override Expression Rewrite(Expression expression)
		{
			if (expression is ProjectionClause)
			{
				ProjectionClause projection = (ProjectionClause)expression;
				return new ProjectionClause(ApplyQualifiers(projection.GetTable()));
			}
			if (expression is ColumnExpression)
			{
				ColumnExpression column = (ColumnExpression)expression;
				if (column.HasAlias())
				{
					return new ColumnExpression(ApplyQualifiers(column.GetTable()), column.GetName(), column.GetAlias(), column.GetExpression());
				}
				return new ColumnExpression(ApplyQualifiers(column.GetTable()), column.GetName(), column.GetExpression());
			}
			return base.Rewrite(expression);
		}

		protected override TableInfo Rewrite(TableInfo table)
		{
			return base.Rewrite(ApplyQualifiers(table));
		}

		/// <summary>
		/// The definition is changed in place and the same object is returned, so list rewriting
		/// reports no change for it.
		/// </summary>
		protected override ColumnDefinition Rewrite(ColumnDefinition column)
		{
			if (!StringUtil.IsNullOrEmpty(column.DataType))
			{
				// The returned array is read as type name, length and scale, in that order.
				string[] array = ResolveNames(column.DataType, column.Length, column.Scale, column.IsUnsigned);
				column.DataType = array[0];
				column.Length = array[1];
				column.Scale = array[2];
			}
			return base.Rewrite(column);
		}

		protected virtual string[] ResolveNames(string dataType, string length, string scale, bool unsigned)
		{
			TypeMapping mapping = this.resolver.GetTypeMapping(dataType, length);
			return DatabaseMetaDataBase.MapType(mapping, length, scale);
		}

		/// <summary>
		/// Null passes through. A new TableInfo is built only when a qualifier was actually
		/// cleared, so an unqualified table keeps its identity.
		/// </summary>
		private TableInfo ApplyQualifiers(TableInfo table)
		{
			if (table != null)
			{
				string catalog = table.GetCatalog();
				string schema = table.GetSchema();
				if (!includeCatalog)
				{
					catalog = null;
				}
				if (!includeSchema)
				{
					schema = null;
				}
				if (!StringUtil.AreEqual(catalog, table.GetCatalog()) || !StringUtil.AreEqual(schema, table.GetSchema()))
				{
					return new TableInfo(catalog, schema, table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNextTable(), table.GetQuery(), table.GetOptions(), table.GetHints(), table.GetFlags());
				}
				return table;
			}
			return table;
		}
	}
}
