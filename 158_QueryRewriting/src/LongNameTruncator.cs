/*
 * Rebuilds a select's column list when a routine column carries an over-long generated alias.
 * Binary nodes are handled by recursing into both children, and a RewriteScope runs on each select
 * first.
 */
using System;

namespace QueryRewriting
{
	internal class LongNameTruncator : RewriteStep
	{
		public LongNameTruncator(RewriteStep parent, ValueList<Exception> errors) : base(parent, errors)
		{
		}

		public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(node is SourceItem))
			{
				return;
			}
			if (node is BinaryOperatorNode)
			{
				this.Process(((BinaryOperatorNode)((object)node)).A(), context, rewriteContext);
				this.Process(((BinaryOperatorNode)((object)node)).G(), context, rewriteContext);
				return;
			}
			RewriteScope scope = new RewriteScope(this, this.Errors, context, rewriteContext);
			scope.Y(node);
			SelectStatement2 select = (SelectStatement2)node;
			ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();
			bool changed = false;
			using (ListEnumerator<NamedReference> enumerator = select.GetDefinitionColumns().N())
			{
				while (enumerator.MoveNext())
				{
					NamedReference column = enumerator.Current;
					// Applies only when the alias equals the one a new RoutineReference with the
					// same name and arguments would get, and that alias is longer than 128
					// characters. A 200-character generated alias, for example, is passed through
					// StringSlice.s with 0 and 128. A different alias is kept as it is.
					if (column is RoutineReference && StringUtil.nk(column.GetAlias(), new RoutineReference(column.GetName(), ((RoutineReference)column).GetArguments()).GetAlias()) && column.GetAlias().Length > 128)
					{
						changed = true;
						string alias = column.GetAlias();
						alias = StringSlice.s(alias, 0, 128);
						// The rebuilt column keeps its concrete type, so an
						// IgnorableRoutineReference keeps its ignore option.
						if (column is IgnorableRoutineReference)
						{
							columns.Add(new IgnorableRoutineReference(column.GetName(), alias, ((IgnorableRoutineReference)column).GetArguments(), column.IsDelimited(), ((IgnorableRoutineReference)column).GetName(), ((IgnorableRoutineReference)column).GetIgnoreOption()));
						}
						else
						{
							columns.Add(new RoutineReference(column.GetName(), alias, ((RoutineReference)column).GetArguments(), column.IsDelimited(), ((RoutineReference)column).GetName()));
						}
					}
					else
					{
						columns.Add(column);
					}
				}
			}
			// The column list is replaced only when at least one alias changed.
			if (changed)
			{
				select.ApplyColumns(columns);
			}
		}
	}
}
