/*
 * Binary decision node with optional low and high children. When a child is unset, GetLow or
 * GetHigh returns the node itself, as the base DecisionNode always does.
 */
namespace QueryRewriting {
  internal sealed class BranchNode:DecisionNode {
    private DecisionNode low;
    private DecisionNode high;
    public BranchNode(ColumnExpression2 expression,IOrderedCursor nodeComparer):base(expression,nodeComparer) {
    }
    internal void SetLowChild(DecisionNode child) {
      low=child;
    }
    internal void SetHighChild(DecisionNode child) {
      high=child;
    }
    /// <summary>
    /// True only once both SetLowChild and SetHighChild have stored a non-null child.
    /// </summary>
    internal bool HasBothChildren() {
      bool result=high!=null&&low!=null;
      return result;
    }
    public override DecisionNode GetLow() {
      DecisionNode result=(low==null?this:low);
      return result;
    }
    public override DecisionNode GetHigh(){
      DecisionNode result=(high==null?this:high);
      return result;
    }
  }
}
