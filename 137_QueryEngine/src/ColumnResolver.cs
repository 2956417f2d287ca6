/*
 * Expands wildcard select items into explicit column expressions. Visit first lets a ChildVisitor
 * normalize nested subqueries. Then, for a statement where V() is true and fu() has no II(), it
 * rebuilds the column list: other items are copied, an unqualified wildcard is expanded once per
 * table listed by IdentifierValidator.C, and a qualified wildcard goes through ExpandWildcard.
 * With escape on, the columns of a base table come from the connection source's row metadata.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ColumnResolver : NormalizerBase
	{
		private readonly bool escape;

		public ColumnResolver(NormalizerBase context, IList<Exception> errors) : this(context, errors, false)
		{
		}

		public ColumnResolver(NormalizerBase context, IList<Exception> errors, bool escape) : base(context, errors)
		{
			this.escape = escape;
		}

		/// <summary>
		/// A wildcard with a null qualifier adds nothing. A qualifier that is a subquery (IN()
		/// true, L().V() false) yields one column per inner item name, and throws on duplicate
		/// names. An IC() qualifier with a source and escape on yields one column per non-pseudo
		/// catalog column. Any other wildcard is kept as is.
		/// </summary>
		private void ExpandWildcard(ProjectionClause wildcard, NodeList<Expression> target, IConnectionSource source, NodeList<TableInfo> tables)
		{
			if (wildcard.fv() == null)
			{
				return;
			}
			if (wildcard.fv().IN() && !wildcard.fv().L().V())
			{
				NodeList<Expression> columns = wildcard.fv().L().fJ();
				NodeList<Expression> duplicates = new NodeList<Expression>();
				IdentifierValidator.g<Expression>(columns, duplicates, new ColumnResolver.UniqueNameFilter<Expression>());
				if (duplicates.fv() > 0)
				{
					string title = "Column Ambiguous Exception";
					string format = "Column '{0}' is ambiguous.";
					object[] args = new object[1];
					args[0] = duplicates.A(0).n();
					throw ExceptionFactory3.g(title, format, args);
				}
				for (int i = 0; i < columns.fv(); i++)
				{
					Expression column = columns.A(i);
					target.Add(new ColumnExpression(wildcard.fv(), column.n()));
				}
			}
			else if (wildcard.fv().IC() && source != null && escape)
			{
				TableInfo table = wildcard.fv();
				// Looks up the full table entry by its C() name, so the catalog is queried with
				// complete I(), V() and A() parts. The unqualified path passes null and queries
				// with the wildcard's own table.
				for (int i = 0; tables != null && i < tables.fv(); i++)
				{
					TableInfo candidate = tables.A(i);
					if (StringUtil.Ay(table.C(), candidate.C()))
					{
						table = candidate;
						break;
					}
				}
				IColumnInfo[] columnInfos = source.GetTableRows(table.I(), table.V(), table.A());
				for (int i = 0; i < columnInfos.Length; i++)
				{
					if (StringUtil.Ax(columnInfos[i].cD("IsPseudoColumn"), false))
					{
						continue;
					}
					target.Add(new ColumnExpression(wildcard.fv(), columnInfos[i].mf()));
				}
			}
			else
			{
				target.Add(wildcard);
			}
		}

		public override void Visit(DbObject node, IConnectionSource source)
		{
			if (node is IAliasedSource)
			{
				IAliasedSource aliased = (IAliasedSource) node;
				Visit(aliased.I(), source);
				Visit(aliased.U(), source);
				return;
			}
			ChildVisitor visitor = new ChildVisitor(this, est, source);
			node.Kf(visitor);
			JoinStatement statement = (JoinStatement) node;
			if (node.fu() != null && node.fu().II() != null)
			{
				return;
			}
			if (!statement.V())
			{
				return;
			}
			NodeList<TableInfo> tables = null;
			if (escape)
			{
				tables = IdentifierValidator.C(node, Policy);
			}
			NodeList<Expression> columns = node.fJ();
			int count = columns.fv();
			NodeList<Expression> expanded = new NodeList<Expression>();
			for (int i = 0; i < count; i++)
			{
				Expression column = columns.A(i);
				if (!(column is ProjectionClause))
				{
					expanded.Add(column);
					continue;
				}
				if (column.fv() == null)
				{
					if (null == tables)
					{
						tables = IdentifierValidator.C(node, Policy);
					}
					// When no tables are found, the wildcard is kept unchanged.
					if (tables.fv() == 0)
					{
						expanded.Add(column);
					}
					for (int j = 0; j < tables.fv(); j++)
					{
						TableInfo table = tables.A(j);
						ExpandWildcard(new ProjectionClause(table), expanded, source, null);
					}
				}
				else
				{
					ExpandWildcard((ProjectionClause) column, expanded, source, tables);
				}
			}
			statement.KX(expanded);
		}

		private static IColumnMapper Policy = new TransformPolicy(false);

		/// <summary>
		/// Returns 0 for a name it has already seen and -1 otherwise, recording each new name. Null
		/// items and null names return -1 and are not recorded. For the names a, b, a, only the
		/// third returns 0. Each instance keeps its state, so one is created per check.
		/// </summary>
		internal sealed class UniqueNameFilter<T> : IDuplicateFilter<T> where T : Expression
		{
			public int AcceptUnique22(T item)
			{
				if (null == (object) item)
				{
					return -1;
				}
				if (null == item.n())
				{
					return -1;
				}
				if (seen.ContainsKey((object) item.n()))
				{
					return 0;
				}
				seen.Put(item.n(), item.n());
				return -1;
			}

			private SyncHashtable<string, string> seen = new SyncHashtable<string, string>();
		}
	}
}
