/*
 * Holds a ValueConverter2 on the left and an AbstractTerm on the right in readonly fields,
 * returned unchanged by GetLeft and GetRight.
 */
namespace QueryRewriting {
  internal sealed class NodePair {
    private readonly ValueConverter2 left;
    private readonly AbstractTerm right;
    public NodePair(ValueConverter2 leftValue, AbstractTerm rightValue) {
      left=leftValue;
      right=rightValue;
    }
    public ValueConverter2 GetLeft() {
      ValueConverter2 result=left;
      return result;
    }
    public AbstractTerm GetRight() {
      AbstractTerm result=right;
      return result;
    }
  }
}
