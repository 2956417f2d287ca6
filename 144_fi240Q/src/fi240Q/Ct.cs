/*
 * Provides a shared validator that rejects every certificate and logs a configuration-error
 * message; its N returns true.
 */
using SChannel;
using System.Security;


namespace fi240Q
{
	internal class Ct : CF
	{
		public static Ct C = new Ct();

		private Ct()
		{
		}

		public void d(tj log, byte[] certificate, object state, bool[] accepted)
		{
			// accepted must have at least one element, and its first element is always set to
			// false. log is used without a null check.
			accepted[0] = false;
			log.f(1, dW.x, "Cannot validate SSL connection due to configuration error. See the log for details.", new object[0]);
		}

		public bool N()
		{
			return true;
		}
	}
}
