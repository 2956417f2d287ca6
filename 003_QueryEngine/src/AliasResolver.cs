/*
 * Rewrites table-qualified columns whose table alias is registered in a lookup of alias names to
 * column lists, rebinding each one to the table of its matching column. How a column is rebuilt
 * depends on the clause being processed, held in phase. Order items are rewritten only in the
 * ORDER BY phase.
 */
using System;

namespace QueryEngine
{

	internal sealed class AliasResolver : ConditionRewriter
	{
		/// <summary>
		/// Keys are alias names after MetadataHelper.NormalizeName, and Rewrite normalizes the
		/// column's alias the same way before the lookup.
		/// </summary>
		private TypedHashtable<string, ExpressionList<NamedExpression>> aliasTables;

		public AliasResolver(TypedHashtable<string, ExpressionList<NamedExpression>> aliasTables)
		{
			this.aliasTables = aliasTables;
		}

		protected override NamedExpression Rewrite(NamedExpression node)
		{
			if (node is CommandType)
			{
				CommandType column = (CommandType)node;
				if (column.TableName() != null)
				{
					string alias = column.TableName().GetAlias();
					string key = MetadataHelper.NormalizeName(alias);
					if (aliasTables.ContainsKey(key))
					{
						ExpressionList<NamedExpression> tables = aliasTables.Get(key);
						NamedExpression match = FindMatch(column, tables);
						if (match != null && match.TableName() != null)
						{
							// SELECT keeps the column's own name and alias. WHERE and HAVING take
							// the match's name, so a reference made through an alias becomes the
							// underlying column. Other phases reduce it to an unqualified column
							// named by its alias.
							if (phase == ParameterMode.Select)
							{
								node = column.IsRenamed() ? new CommandType(match.TableName(), column.Name(), column.Alias()) : new CommandType(match.TableName(), column.Name());
							}
							else if (phase == ParameterMode.Where || phase == ParameterMode.Having)
							{
								node = new CommandType(match.TableName(), match.Name());
							}
							else
							{
								node = new CommandType(column.Alias());
							}
						}
					}
				}
			}
			NamedExpression result = node;
			return result;
		}

		protected override IOrderItem Rewrite(IOrderItem item)
		{
			if (phase == ParameterMode.OrderBy)
			{
				if (item.GetExpression() is NamedExpression)
				{
					NamedExpression expression = Rewrite((NamedExpression)item.GetExpression());
					item = new IOrderItem(expression, item.GetSortOrder(), item.GetNullOrder(), item.GetPosition());
				}
			}
			IOrderItem result = item;
			return result;
		}

		/// <summary>
		/// Returns the first candidate whose name or alias equals the column's name, or null if
		/// none does or the list is empty.
		/// </summary>
		private NamedExpression FindMatch(NamedExpression column, ExpressionList<NamedExpression> candidates)
		{
			NamedExpression match = null;
			ListEnumerator<NamedExpression> iter = candidates.CreateEnumerator();
			try
			{
				while (iter.MoveNext())
				{
					NamedExpression candidate = iter.Current;
					if (MetadataHelper.NamesEqual(column.Name(), candidate.Name()) || MetadataHelper.NamesEqual(column.Name(), candidate.Alias()))
					{
						match = candidate;
						break;
					}
				}
			}
			finally
			{
				if (iter != null)
				{
					((IDisposable)iter).Dispose();
				}
			}
			NamedExpression result = match;
			return result;
		}
	}
}
