namespace QueryRewriting{
/// <summary>
/// Passes null first and the given object second to the base.
/// </summary>
internal sealed class WrapperNode:NodeBase{public WrapperNode(object aa):base(null,aa){}
/// <summary>
/// Each call returns a new WrapperHandle tied to this node.
/// </summary>
protected internal override StateHandle CreateHandle (){StateHandle aa=new WrapperHandle(false,this);
return aa;}}}
