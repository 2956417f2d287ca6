/*
 * Rewrites right joins in query field lists into left joins with their sides swapped. Visit walks
 * wrapped queries into their inner and right parts. For each plain query block it first runs an
 * error-collecting visitor and then tests each field with ContainsRightJoin. Matching fields are
 * flattened by FlattenJoinChain into a chain of appended joins, then passed to SwapRightJoins,
 * which exchanges the two sides of each right binding it meets and marks it Left. The block's
 * field list is replaced only when a field changed.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine 
{
	/// <summary>
	/// Keeps no state of its own; the parent and the error list go to the base, and Errors is
	/// shared with the nested error-collecting visitor.
	/// </summary>
	internal sealed class SimplifyingVisitor: ChainedVisitor
 	{
 		public SimplifyingVisitor(ChainedVisitor parent, IList<Exception> exceptions) : base(parent,exceptions)
 		{
 		}

		public override void Visit(IQueryNode node, Context context)
		{
			// Nodes that are not ColumnSource are ignored.
			if (!(node is ColumnSource)) return;
			if (node is WrappedQuery wrapped)
			{
				// Both sides of a wrapped query are visited recursively, so nested wrappers are
				// reached to any depth.
				Visit(wrapped.GetInnerQuery(), context);
				Visit(wrapped.GetRightQuery(), context);
			}
			else
			{
				// Any other ColumnSource is assumed to be a QueryBlock; a type that is neither
				// throws InvalidCastException here.
				var block = (QueryBlock)node;
				// Errors are collected on the block as it stands, before any field below is
				// rewritten.
				block.Accept(new ErrorCollectingVisitor(this, Errors, context));
				                
				ColumnList<QueryField> list = block.GetFieldList();
				bool hasChanges = false;
				for (int index = 0; index < list.C(); ++index)
				{
					var field = list.t(index);
					if (!ContainsRightJoin(field)) continue;
					hasChanges = true;
					// Flattening runs before the swap; each target appended there is copied with a
					// null table ref.
					QueryField flattened = FlattenJoinChain(field);				
					QueryField rewritten = SwapRightJoins(flattened);
					list.J(index, rewritten);
				}
				// The field list is written back only when at least one field was rewritten.
				if (hasChanges)
				{
					block.SetFieldList(list);
				}
			}
		}
		
		private static QueryField FlattenJoinChain(QueryField field)
		{
			// A field without a binding has no join chain and is returned unchanged.
			if (field == null || field.GetTableRef() == null) return field;
			
			QueryField joined;			
			// The left side starts from the parent field, from a field wrapping the nested query,
			// or from a plain column copy without its binding.
			if (field.HasParent())
			{
				joined = field.GetParentField();
			}
			else if (field.HasNestedQuery())
			{
				joined = new QueryField(field.GetNestedQuery(), field.GetAlias());
			}
			else
			{
				joined = new QueryField(field.GetSchemaName(), field.GetTableName(), field.GetColumnName(), field.GetAlias());
			}
           
			Binding head = field.GetTableRef();
			do 
			{
 				QueryField target = head.q();
 				QueryField copy = new QueryField(target.GetSchemaName(), target.GetTableName(), target.GetColumnName(), 
                       target.GetAlias(), null, 
                       target.GetParentField(), target.GetNestedQuery(), target.GetGroupSpec(), target.GetAggregateSpec(), target.GetSortSpec());
 				// A joined field that already has a binding is wrapped in a new field first,
 				// instead of being passed to AppendJoin directly.
 				if (joined.HasTableRef())
                {
 					joined = new QueryField((string)null, joined);
 				}
 
 				joined = TreeRewriter.AppendJoin(joined, copy, head.J(), head.v(), head.n(), head.O());          
 				// The walk follows each target's own binding: for A bound to B bound to C, B is
 				// appended, then C, and the loop ends when C has no binding.
 				head = target.GetTableRef();
 			} while(head != null);
			
			return joined;
		}
		
		private static bool ContainsRightJoin(QueryField field)
		{
			bool result = false;
			// The parent is searched before the binding. Only the first binding's mode is tested
			// here, and deeper bindings are reached by recursing into its target, so for A
			// inner-joined to B right-joined to C the result is true.
			if (field != null && (field.HasTableRef() || field.HasParent()))
			{
				if (field.HasParent()) result = ContainsRightJoin(field.GetParentField());
				if (!result && field.HasTableRef())
				{
					Binding chainList = field.GetTableRef();
					if (ExecMode.Right == chainList.J())
					{
						result = true;
					}
					else
					{
						result = ContainsRightJoin(chainList.q());
					}
				}
			}
			return result;
		}

        private static QueryField SwapRightJoins(QueryField field)
        {
            if (field == null || (!field.HasTableRef() && !field.HasParent())) return field;

            if (field.HasParent()) 
            {
                QueryField parent = field.GetParentField();
                QueryField rewrittenParent = SwapRightJoins(parent);
                // This is a reference comparison: the field is rebuilt, keeping its existing
                // binding, only when the parent's rewrite returned a new object.
                if (parent != rewrittenParent)
               	{
               		field = new QueryField(field.GetSchemaName(), field.GetTableName(), field.GetColumnName(), field.GetAlias(), field.GetTableRef(), rewrittenParent, 
                                 field.GetNestedQuery(), field.GetGroupSpec(), field.GetAggregateSpec(), field.GetSortSpec());        
                }
            }
            
            if (field.GetTableRef() != null)
            {
                Binding chainList = field.GetTableRef();
                // A right binding is reversed: its target becomes the left field and the current
                // field becomes the right side of a new Left binding, so A right-joined to B
                // becomes B left-joined to A.
                if (ExecMode.Right == chainList.J()) 
                {
                    QueryField target = chainList.q();
                    // Only a target with a parent is rewritten; the target's own binding is not
                    // searched here.
                    if (target.HasParent()) 
                    {
                        target = SwapRightJoins(target);
                    }
                    QueryField newLeft = target;
                    QueryField newRight;
                    if (field.HasParent()) 
                    {
                        QueryField parent = field.GetParentField();
                        newRight = new QueryField((string)null, parent);
                    }
                    else if (field.HasNestedQuery())
                    {
                        newRight = new QueryField(field.GetNestedQuery(), field.GetColumnName(), field.GetAlias());           
                    }
                    else if (field.HasGroupSpec())
                    {
                        newRight = new QueryField(field.GetGroupSpec());                 
                    }
                    else
                    {
                        newRight = new QueryField(field.GetSchemaName(), field.GetTableName(), field.GetColumnName(), 
                                     field.GetAlias(), null, 
                                     field.GetParentField(), field.GetNestedQuery(), field.GetGroupSpec(), field.GetAggregateSpec(), field.GetSortSpec());
                    }
                    
                    // The new binding keeps the old binding's O, n and v values, passed in that
                    // order.
                    chainList = new Binding(ExecMode.Left, newRight, 
                                         chainList.O(), chainList.n(), chainList.v());
                    // The result takes newLeft's columns and specs but only the new binding, so
                    // any binding newLeft held is not carried over.
                    field = new QueryField(newLeft.GetSchemaName(), newLeft.GetTableName(), newLeft.GetColumnName(), 
                                 newLeft.GetAlias(), chainList, newLeft.GetParentField(), 
                                 newLeft.GetNestedQuery(), newLeft.GetGroupSpec(), newLeft.GetAggregateSpec(), newLeft.GetSortSpec());
                }
            }
            
            QueryField result = field;
            return result;
        }
        
    }
}
