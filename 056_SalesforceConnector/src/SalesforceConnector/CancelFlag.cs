/*
 * Holds a thread-visible flag; Cancel sets it, and nothing here clears it.
 */
namespace SalesforceConnector
{
	internal class CancelFlag
	{
		private volatile bool cancelled = false;
		public void Cancel()
		{
			this.cancelled = true;
		}
	}
}
