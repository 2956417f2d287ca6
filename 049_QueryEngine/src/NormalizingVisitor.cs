using System;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>Performs a Normalization step on SQL trees.</summary>
	internal sealed class NormalizingVisitor : ChainedVisitor
	{
		/// <summary>
		/// Initializes a new instance of NormalizingVisitor with the specified parent visitor
		/// and warnings.
		/// </summary>
		/// <param name="srv">The visitor this one is chained to.</param>
		public NormalizingVisitor(ChainedVisitor srv, IList<Exception> warnings) : base(srv, warnings)
		{
		}

		/// <summary>Replaces unsupported expressions with supported expressions.</summary>
		/// <param name="resultNode">The SQL tree node being examined.</param>
		/// <param name="context">The current Normalization context.</param>
		public override void Visit(IQueryNode resultNode, Context context)
		{

			// Only column sources are normalized; any other node is left untouched and its
			// children are not visited.
			if (!(resultNode is ColumnSource))
			{
				return;
			}

			// A wrapped query is not a query block itself, so both its inner and right queries are
			// normalized and this node is not cast below.
			if (resultNode is WrappedQuery)
			{
				Visit(((WrappedQuery)resultNode).GetInnerQuery(), context);
				Visit(((WrappedQuery) resultNode).GetRightQuery(), context);

				return;
			}

			QueryBlock queryBlock = (QueryBlock)resultNode;

			// Errors are collected over the whole block before any field is rewritten, so they
			// describe the tree as it was given.
			ErrorCollectingVisitor errorCollector = new ErrorCollectingVisitor(this, base.Errors, context);
			queryBlock.Accept(errorCollector);

			ColumnList<QueryField> itemList = queryBlock.GetFieldList();
			bool bModified = false;

			for (int idx = 0; idx < itemList.C(); idx++)
			{
				QueryField item = itemList.t(idx) as QueryField;

				// A field with a parent chain is flattened first; the rebuilt field replaces the
				// item so the join check below sees the flattened form.
				if (item.HasParent())
				{
					QueryField newExp = RebuildField(item);

					itemList.J(idx, newExp);
					bModified = true;
					item = newExp;
				}

				// A leaf join whose join tree fails validation cannot be rewritten, so the whole
				// statement is rejected instead of being left half normalized.
				if (QueryShapeChecker.IsLeafJoin(item))
				{
					if (QueryShapeChecker.IsJoinTreeValid(item))
					{
						QueryField newExp = RebuildField(item);

						itemList.J(idx, newExp);
						bModified = true;
					}
					else
					{
						throw ErrorFactory2.L("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", queryBlock.ToString());
					}
				}
			}

			// The field list is only written back when a slot was replaced, which leaves unchanged
			// blocks as they were.
			if (bModified)
			{
				queryBlock.SetFieldList(itemList);
			}
		}

		/// <summary>
		/// Walks up to the root of the parent chain, copies it without binding or parent, then
		/// appends the target's bindings to that copy.
		/// </summary>
		private static QueryField RebuildField(QueryField target)
		{
			QueryField result = target;

			if (target.HasParent())
			{
				QueryField child = target.GetParentField();

				result = RebuildField(child);
			}
			else
			{
				result = new QueryField(target.GetSchemaName(), target.GetTableName(), target.GetColumnName(), target.GetAlias(), null, null,
					target.GetNestedQuery(), target.GetGroupSpec(), target.GetAggregateSpec(), target.GetSortSpec());
			}

			if (QueryShapeChecker.IsJoinTreeValid(target))
			{
				ColumnList<Binding> nexps = new ColumnList<Binding>();

				if (target.HasTableRef())
				{
					nexps.Add(target.GetTableRef());
					ColumnRefHelper.qq(nexps, target.GetTableRef().q());
				}

				for (int i = 0; i < nexps.C(); i++)
				{
					Binding nexp = nexps.t(i);
					QueryField current = nexp.q();

					while (current.HasParent())
					{
						current = current.GetParentField();
					}

					// Clone the expression.
					QueryField newExp = new QueryField(current.GetSchemaName(), current.GetTableName(), current.GetColumnName(), current.GetAlias(), null, null,
						current.GetNestedQuery(), current.GetGroupSpec(), current.GetAggregateSpec(), current.GetSortSpec());

					result = TreeRewriter.AppendJoin(result, newExp, nexp.J(), nexp.v(), nexp.n(), nexp.O());
				}
			}
			else
			{
				// When the join tree is not valid, only the direct binding is appended; a target
				// without a binding is returned as rebuilt above.
				Binding nexp = target.GetTableRef();
				if (nexp == null)
				{
					return result;
				}
				result = TreeRewriter.AppendJoin(result, nexp.q(), nexp.J(), nexp.v(), nexp.n(), nexp.O());
			}
			
			return result;
		}
	}
}
