/*
 * Supplies a component whose handler factory returns a DefaultHandler bound to that component.
 */
namespace EmailDriver {
using System.Data.Odbc;
sealed internal class EmailComponent : ComponentBase {
	public EmailComponent ( object owner) : base (null, owner)
	{
	}
	protected internal override Handler CreateHandler ()
	{
	// Each call builds a new handler; none is cached or reused.
	Handler handler = new DefaultHandler(false, this);
return handler;	}
}
}
