/*
 * Holds the connection set by q and the owner set by B for subclasses. OH returns a UlH handshake.
 */
namespace ruo220N
{
	internal abstract class Ulw
	{
		protected internal UeD j = null;
		protected internal Uei O = null;

		public void q(UeD a)
		{
			j = a;
		}

		public void B(Uei a)
		{
			O = a;
		}

		internal abstract UlH OH();
	}
}
