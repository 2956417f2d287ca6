/*
 * Adapts a query visitor to the node callbacks of IVisitor, so that each nested query reachable
 * from a node is visited with the same Context. Each call into the wrapped visitor sits in its own
 * try block. An exception is appended to the shared error list instead of ending the walk, so one
 * failing subquery does not stop its siblings. The list is the one the caller passes in, so
 * callers see the collected errors after Accept returns.
 */
using System;
namespace QueryEngine
{
internal sealed class ErrorCollectingVisitor : IVisitor
{
    private readonly IQueryVisitor visitor;
    private readonly System.Collections.Generic.IList<System.Exception> errors;

    private readonly Context context;
    public ErrorCollectingVisitor(IQueryVisitor b, System.Collections.Generic.IList<System.Exception> c, Context d)
	{
		this.visitor = b;
		this.errors = c;
		context = d;
	}

	/// <summary>
	/// Visits the field's nested query, then recurses through its parent field and the target of
	/// its table reference, so a whole join chain is covered. The table-reference recursion is
	/// outside any try block, but the visits it reaches are guarded as they are here.
	/// </summary>
	public void VisitRequest(QueryField b)
	{
        bool found = b.HasNestedQuery();
        if (found)
        {
            try
            {
				visitor.Visit(b.GetNestedQuery(), context);
			}
			catch (System.Exception error)
			{
                this.errors.Add(error);
			}
		}
        found = b.HasParent();
        if (found)
        {
            try
            {
				VisitRequest(b.GetParentField());
			}
			catch (System.Exception error)
			{
                this.errors.Add(error);
			}
		}
        if (b.HasTableRef())
        {
            VisitRequest(b.GetTableRef().GetTarget());
        }
    }

    /// <summary>
    /// Hint nodes carry nothing to visit.
    /// </summary>
    public void VisitHint(IQueryNode b)
    {
    }

    public void VisitRoute(ColumnBase b)
    {
        bool isFromItem = b is FromItem;
        if (isFromItem)
        {
            try
            {
				// The cast to SubqueryClause is inside the try, so a FromItem whose value source
				// is another kind records an InvalidCastException in the list.
				visitor.Visit(((SubqueryClause)b.GetValueSource()).GetInnerExpression(), context);
			}
			catch (System.Exception error)
			{
                this.errors.Add(error);
			}
		}
    }

    /// <summary>
    /// Dispatches on the expression kind. Parent and child references visit their subquery, and a
    /// leaf expression visits a SubqueryClause on either side; other kinds are ignored.
    /// </summary>
    public void VisitFault(Expression b)
    {
        bool matches = b is ParentRef;
        if (matches)
        {
            try
            {
                visitor.Visit(((ParentRef)b).GetSubquery(), context);
            }
            catch (System.Exception error)
            {
                this.errors.Add(error);
            }
        }
        else
        {
            matches = b is ChildRef;
            if (matches)
            {
                try
                {
                    visitor.Visit(((ChildRef)b).GetSubquery(), context);
                }
                catch (System.Exception error)
                {
                    this.errors.Add(error);
                }
            }
            else
            {
                matches = b is LeafExpression;
                if (matches)
                {
                    LeafExpression leaf = (LeafExpression)b;
                    matches = leaf.GetLeft() is SubqueryClause;
                    if (matches)
                    {
                        // Failures in subqueries on either side of a leaf expression are recorded
                        // in the shared list.
                        try
                        {
                            visitor.Visit(((SubqueryClause)leaf.GetLeft()).GetInnerExpression(), context);
                        }
                        catch (System.Exception error)
                        {
                            this.errors.Add(error);
                        }
                    }
                    // Left and right are checked independently, so the right side is still visited
                    // when the left visit fails.
                    matches = leaf.GetRight() is SubqueryClause;
                    if (matches)
                    {
                        try
                        {
                            visitor.Visit(((SubqueryClause)leaf.GetRight()).GetInnerExpression(), context);
                        }
                        catch (System.Exception error)
                        {
                            this.errors.Add(error);
                        }
                    }
                }
            }
        }
    }
}
}
