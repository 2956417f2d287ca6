        
/*
 * Immutable holder for a named relation: its parent name, left and right expressions and a column
 * array. All of these are set once in the constructor and read through getters.
 */
namespace DataProviders {
public class RelationInfo {
	
	private readonly ObjectName parent;
	
	private readonly ExprNode left;
	
	private readonly ExprNode right;
	
	private readonly SqlExpr[] columns;
	
	private readonly string name;
	
	public RelationInfo(ObjectName  parent, ExprNode  left, ExprNode  right, SqlExpr[] columns, string name) {
		this.parent = parent;
		this.left = left;
		this.right = right;
		this.columns = columns;
		this.name = name;
	}
	
	public string GetName() {
		string  result = name;
		return result as string;
	}
	
	public ObjectName  GetParent() {
		ObjectName  result = parent;
		return result;
	}
	
	public ExprNode  GetLeft() {
		ExprNode  result = this.left;
		return result;
	}
	
	public ExprNode  GetRight() {
		ExprNode  result = this.right;
		return result;
	}
	
	/// <summary>
	/// The array itself is returned, so changes a caller makes to it show up in this instance.
	/// </summary>
	public SqlExpr[] GetColumns() {
		SqlExpr[] result = columns;
		return result;
	}
}

}
