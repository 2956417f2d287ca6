/*
 * Exception for rsb:break; ScriptElement catches it and stops running the remaining children.
 */
namespace cos160P {
internal sealed class BreakException : MelmeTroScriptException
{
	public BreakException( XmlNode node )
		 : base ("rsb:break", "rsb:break can only be used within a loop or call.", node)
	{
	}
}
}
