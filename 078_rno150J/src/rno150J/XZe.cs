namespace rno150J
{
/// <summary>
/// Adds nothing to its base. It exists only so the base, which is abstract, can be created.
/// </summary>
internal sealed class XZe : XZq
{ 
	/// <summary>
	/// Constructs the instance of this class.
	/// </summary>
	/// <param name="executor">the command executor</param>
	public XZe(XZp executor):base(executor){}
}
}
