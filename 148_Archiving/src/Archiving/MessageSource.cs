/*
 * A DispatcherTarget subclass that passes its context and name straight to the base constructor.
 */
namespace Archiving
{
	internal class MessageSource : DispatcherTarget
	{

    public MessageSource ( ConnectionContext context, string name ) : base(context, name)
    {
    }
  }
}
