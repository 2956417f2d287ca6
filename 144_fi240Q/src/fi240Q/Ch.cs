/*
 * Provides a shared validator whose d does nothing and whose N returns false.
 */
namespace fi240Q
{
	internal class Ch : CF
	{
		public static Ch Y = new Ch();

		private Ch()
		{
		}

		public void d(tj log, byte[] certificate, object state, bool[] accepted)
		{
		}

		public bool N()
		{
			return false;
		}
	}
}
