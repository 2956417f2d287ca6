/*
 * Holds a UnaryOperand and always reports itself as not constant.
 */
namespace QueryRewriting
{
internal sealed class WrappedExpression : Si { 

  private readonly UnaryOperand operand;

  public WrappedExpression (UnaryOperand operand) {this.operand = operand;} 

  public override bool IsConstant () {return false;}
}
}
