/*
 * Holds a volatile flag that Stop sets, so other threads see the request.
 */
using fi240Q;
namespace fi240Q
{
	internal class StopFlag
	{
		public StopFlag()
		{
		}

		public void Stop()
		{
			this.stopRequested = true;
		}

		private volatile bool stopRequested = false;
	}
}
