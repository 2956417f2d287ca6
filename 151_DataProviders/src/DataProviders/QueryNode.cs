/*
 * Abstract base for query statements. It holds the select list, DISTINCT flag, filter, grouping,
 * source scope, HAVING and paging that parsers and visitors read and write through the accessors.
 * Subclasses must supply column binding and listing. The virtual members give defaults for a query
 * with no subquery source, joins, ordering or aggregates.
 */
using System;
        
namespace DataProviders {
public abstract class QueryNode: CommandParameters {
	
	protected SqlExpr Selected;
	
	protected bool distinct = false;
	
	protected SqlExpr Filter;
	
	protected SqlExpr Grouping;
	
	protected ScopeDepth Source;
	
	protected SqlExpr Having;
	
	protected PagingInfo Paging;
	
	protected QueryNode(SqlDialect dialect): base(dialect) { }
	
	public virtual bool IsFromSubquery() {
		bool  result = false;
		return result;
	}
	
	public virtual void  ApplyDistinct(bool value) { }
	
	/// <summary>
	/// Returns a new empty list on every call, so adding to the result changes nothing stored.
	/// </summary>
	public virtual ExprList<JoinNode> GetSources() {
		ExprList<JoinNode>  result = new ExprList<JoinNode>();
		return result as ExprList<JoinNode>;
	}
	
	public virtual ExprList<SqlExpr> GetOrderColumns() {
		// Same as GetSources: the fresh list is discarded after the caller is done with it.
		ExprList<SqlExpr>  result = new ExprList<SqlExpr>();
		return result as ExprList<SqlExpr>;
	}
	
	public virtual bool IsAggregate() {
		bool  result = false;
		return result;
	}
	
	public abstract void  BindColumns(ExprList<OrderItem> columns);
	
	public abstract ExprList<OrderItem> GetColumns();
	
	public void SetDistinct(bool value) {
		distinct = value;
	}
	
	public bool IsDistinct() {
		bool  result = distinct;
		return result;
	}
	
	public void SetFilter(SqlExpr value) {
		Filter = value;
	}
	
	public SqlExpr GetFilter() {
		SqlExpr  result = Filter;
		return result as SqlExpr;
	}
	
	public void SetSelected(SqlExpr value) {
		Selected = value;
	}
	
	public SqlExpr GetSelected() {
		SqlExpr  result = Selected;
		return result as SqlExpr;
	}
	
	public void SetHaving(SqlExpr value) {
		Having = value;
	}
	
	public SqlExpr GetHaving() {
		SqlExpr  result = Having;
		return result as SqlExpr;
	}
	
	/// <summary>
	/// Returns -1 when there is no filter or when reading its offset throws. Otherwise it returns
	/// whatever GetOffset gives when passed -1.
	/// </summary>
	public int FilterPosition() {
		int  position = -1;
		try {
			if (Filter !=  null) {
				return ((SqlExpr)Filter).GetDescriptor().GetOffset(position);
			}
		} catch (Exception ) { }
		return position;
	}
	
	/// <summary>
	/// Same rule as FilterPosition, applied to the select list.
	/// </summary>
	public int SelectedPosition() {
		int  position = -1;
		try {
			if (Selected !=  null) {
				return ((SqlExpr)Selected).GetDescriptor().GetOffset(position);
			}
		} catch (Exception ) { }
		return position;
	}
	
	public ScopeDepth GetSource() {
		ScopeDepth  result = Source;
		return result as ScopeDepth;
	}
	
	public void SetSource(ScopeDepth value) {
		Source = value;
	}
	
	public bool IsValid() {
		// Validity is decided entirely by QueryParser.IsValidSource over the tables the base class
		// reports.
		bool  result = QueryParser.IsValidSource(((CommandParameters)this).GetTables());
		return result;
	}
	
	public void SetPaging(PagingInfo value) {
		Paging = value;
	}
	
	public PagingInfo GetPaging() {
		PagingInfo  result = Paging;
		return result as PagingInfo;
	}
	
	/// <summary>
	/// Only Grouping is cloned. Selected, Filter, Source, Having and Paging are shared with the
	/// source node, so changing one of those objects affects both nodes.
	/// </summary>
	protected override void  CopyFrom(CommandParameters source) {
		base.CopyFrom(source);
		// The cast throws InvalidCastException unless source is a QueryNode, so subclasses must
		// pass an instance of their own kind.
		QueryNode  other = (QueryNode)source;
		Selected = other.Selected;
		Filter = other.Filter;
		Grouping = other.Grouping == null ? null : (SqlExpr)other.Grouping.Clone();
		distinct = other.distinct;
		Source = other.Source;
		Having = other.Having;
		Paging = other.Paging;
	}
}

}
