/*
 * Wraps each VQp in a new VWV for listener.EE; with a null listener, events are dropped.
 */
namespace owo220a
{
internal sealed class ResultEventForwarder : XAj
{
	private GoW listener;
	public ResultEventForwarder(GoW listener)
	{
		this.listener = listener;
	}
	public void XZ(Vms sender, VQp args)
	{
		VWV eventArgs;
		bool skip;
		skip = listener == null;
		if (!skip)
		{
			eventArgs = new VWV(args);
			listener.EE(eventArgs);
		}
	}
}
}
