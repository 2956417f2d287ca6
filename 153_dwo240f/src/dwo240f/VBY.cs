/*
 * Carries one WV value in k; Ag does nothing.
 */
namespace dwo240f
{
	internal sealed class VBY : IA
	{
		public VBY()
		{
		}

		public WV k = null;

				public void Ag()
		{
		}

	}
}
