/*
 * Records a one-way cancel request in a volatile field, so other threads see it.
 */
namespace DataProviders {
internal class CancelFlag
{
	public void Cancel()
	{
		this.cancelled = true;
	}
	
	private volatile bool cancelled = false;
}
}
