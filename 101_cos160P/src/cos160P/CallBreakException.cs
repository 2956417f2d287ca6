/*
 * Exception with the rsb:break code that ContinueElement throws after passing its index to the
 * context.
 */
namespace cos160P {
internal sealed class CallBreakException : MelmeTroScriptException
{
    internal CallBreakException( XmlNode node )
        : base ("rsb:break", "rsb:break can only be used within a loop or call.", node)
    {
    }
}
}
