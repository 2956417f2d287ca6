/*
 * Holds a volatile flag that X sets to true, visible across threads.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace reo220Q
{
	internal class StopFlag
	{
		public void X()
		{
			this.stopped = true;
		}

		private volatile bool stopped = false;
	}
}
