/*
 * Implements rsb:continue. Construction rejects any attributes. Execute calls context.d, passes
 * the element's index to the context and then throws a CallBreakException to unwind to its
 * catcher.
 */
using System;

namespace cos160P {
internal sealed class ContinueElement : IExecutable
{
	private XmlNode element;

	public ContinueElement( XmlNode node)
	{
		this.element = node;
		//there should not be any attributes.
		if (!(node.Namespaces == null || node.Namespaces.Or() == 0))
		{
			throw new MelmeTroScriptException("rsb:continue", "rsb:continue should not have any attributes.", this.element);
		} 
	}

	public void Execute( ExecutionContext context )
	{
		context.d();
		context.Hn(this.element.Index);
		CallBreakException signal = new CallBreakException(this.element);
		throw signal;
	}
}
}
