/*
 * Checks that columns qualified by a table alias point at a known table, raising an error
 * otherwise. VisitRequest walks a field and each union branch chained through its table
 * references, collecting each branch's tables and checking join conditions against them, while
 * VisitRoute and VisitFault check columns against the constructor's list. ContainsTableName is the
 * lookup that RelationChecker also uses.
 */
using System;

namespace QueryEngine
{
	internal sealed class AliasChecker : IVisitor
	{
		private readonly	ColumnList<QueryField>	tables;

		public AliasChecker (ColumnList<QueryField>	knownTables):base()
		{
			tables = knownTables;
		}

		public void	VisitRequest(QueryField	field)
		{
			ColumnList<QueryField> collected = new ColumnList<QueryField>();
			TableCollector	collector = new TableCollector(collected, new NonDeleteRewriter());
			RelationChecker.CheckRelations(field);

			try 
			{
				field.Accept(collector);
			}
			catch(Exception	ex)
			{
				// Any failure while collecting tables is rewrapped as a SinkException under the
				// code SqlQueryChecker, keeping only the message.
				throw	new	SinkException("SqlQueryChecker", StringUtil.GetMessage(ex));
			}

			while(field.HasTableRef())	// union
			{
				Binding	binding = field.GetTableRef();
				ColumnList<QueryField> unionTables = new ColumnList<QueryField>();
				TableCollector	unionCollector = new TableCollector(unionTables, new NonDeleteRewriter());
				try 
				{
					binding.GetTarget().Accept(unionCollector);
				}
				catch(Exception	ex)
				{
					throw	new	SinkException("SqlQueryChecker", StringUtil.GetMessage(ex));
				}

				if((null != binding.GetCondition()))
				{
					RelationChecker	checker = new RelationChecker(collected, unionTables);
					try 
					{
						binding.GetCondition().Accept(checker);
					}
					catch(Exception	ex)
					{
						throw	new	SinkException("SqlQueryChecker", StringUtil.GetMessage(ex));
					}
				}

				field = binding.GetTarget();
				RelationChecker.CheckRelations(field);

				// Added only after the condition check, so a branch's condition sees the tables
				// collected before it plus its own, and later branches see all of them.
				collected.AddRange(unionTables);
			}
		}
		public void	VisitHint(IQueryNode	node)
		{
		}
		public void	VisitRoute(ColumnBase	column)
		{
			// Alias of column doesn't need to exist table.
			if(null == column.GetSource())
				return;

			if(false == AliasChecker.ContainsTableName(column.GetSource().GetAlias(), tables))
				throw	ErrorFactory2.Create("SqlQueryChecker", "No table found with the alias '{0}'.", new	object[]{ column.GetSource().GetAlias()});
		}
		public void	VisitFault(Expression	condition)
		{
			if(condition is LeafExpression)
			{
				LeafExpression	leaf = (LeafExpression)condition;
				if(leaf.GetLeft() is ColumnBase)
					this.VisitRoute((ColumnBase)leaf.GetLeft());

				if(leaf.GetRight() is ColumnBase)
					this.VisitRoute((ColumnBase)leaf.GetRight());

				return;
			}
		}
		#region static methods

		/// <summary>
		/// Matches name case-insensitively against each entry's alias, then its column name, and
		/// stops at the first hit; an empty list gives false, and the enumerator is disposed even
		/// if a comparison throws.
		/// </summary>
		public static bool	ContainsTableName(string name, ColumnList<QueryField> fields)
		{
			bool	found = false;
			ItemSequence<QueryField> enumerator = fields.GetItemEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					QueryField	field = enumerator.Current;
					if(StringUtil.EqualsIgnoreCase(name, field.GetAlias()))
					{
						found = true;
						break;
					}

					if(StringUtil.EqualsIgnoreCase(name, field.GetColumnName()))
					{
						found = true;
						break;
					}
				}
			}
			finally
			{
				if(null != enumerator)
					enumerator.Dispose();
			}

			return	found;
		}

		#endregion
	}
}
