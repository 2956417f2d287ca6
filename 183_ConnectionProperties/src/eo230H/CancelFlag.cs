/*
 * Holds a volatile cancellation flag; l() sets it to true.
 */
namespace eo230H
{
	internal class CancelFlag
	{
		private volatile bool cancelRequested = false;
		public void l()
		{
			cancelRequested = true;
		}
	}
}
