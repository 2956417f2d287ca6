/*
 * The owner contract for result readers. rc supplies settings, and yM receives the value of
 * environment changes. yz is called with false when a reader starts and with true when it finishes
 * or closes, and rz leads to the cancel path.
 */
namespace ruo220N
{
	internal abstract class Ult
	{
		public abstract UHn rc();

		public abstract long rX();

		public abstract void yM(long p0);

		public abstract bool rM();

		public abstract void yz(bool p0);

		internal abstract UHc rz();
	}
}
