using fi240Q;
namespace fi240Q
{
	internal class CCN
	{
		public CCN()
		{
		}

		public void B()
		{
			this.stopRequested = true;
		}

		private volatile bool stopRequested = false;
	}
}
