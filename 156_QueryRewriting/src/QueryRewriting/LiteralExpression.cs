/*
 * Holds a fixed string that Evaluate returns for every row; it reports no type descriptor and is
 * always constant.
 */
namespace QueryRewriting
{
internal sealed class LiteralExpression : Si
{ 

  private readonly string text;

  public LiteralExpression (string text) {this.text = text;} 

  public override object Evaluate (ContextBase context, IItemCollection items) {return this.text;}

  public override TypeDescriptor ResolveType (ContextBase context) {return null;}

  public override bool IsConstant () {return true;}
}
}
