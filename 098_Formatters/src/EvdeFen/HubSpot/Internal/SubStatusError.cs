/*
 * A StatusError subtype whose constructor passes state and message unchanged to the base.
 */
using System;

namespace EvdeFen.HubSpot.Internal
{
	internal class SubStatusError : StatusError
	{
		public SubStatusError(int state, String msg)
			: base(state, msg)
		{
		}
	}
}
