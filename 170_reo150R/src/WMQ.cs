/*
 * Exposes mail-message query values through the bI contract. Da and sv are forwarded unchanged to
 * one WMe created with each instance, so all name handling lives in WMe.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Core.Context;
using EvdeFen.Core.Internal;
using EvdeFen.Core.Internal.SearchCriteria;
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;
using EvdeFen.Core.Remoting.Queries;
using EvdeFen.Core.Remoting.Queries.SearchCriteria;

namespace reo150R
{
	internal class WMQ : bI
	{
		private WMe messageQueries = new WMe();

		public override Wce<string> Da()
		{
			Wce<string> result = messageQueries.Da();
			return result;
		}

		public override string sv(string name, pv query)
		{
			string result = messageQueries.sv(name, query);
			return result;
		}
	}
}
