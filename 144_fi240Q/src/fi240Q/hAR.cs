/*
 * Obsolete subclass of hAQ whose constructor casts an sM listener to sR.
 */
#pragma warning disable

namespace fi240Q
{
	[System.Obsolete]
	internal class hAR : hAQ
	{
		[System.Obsolete]
		public hAR()
		{
		}

		[System.Obsolete]
		public hAR(sM events) : base((sR)events)
		{
		}
	}
}
