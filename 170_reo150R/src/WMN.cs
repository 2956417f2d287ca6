/*
 * Supplies the query-value provider: DX returns a fresh WMQ on every call.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Core.Context;
using EvdeFen.Core.Internal;

namespace reo150R
{
	internal sealed class WMN : Mo
	{
		public override bI DX()
		{
			bI result = new WMQ();
			return result;
		}
	}
}
