/*
 * Prepares settings for the REST call, with the url ending in _api/web/ for on-premise and _api/
 * otherwise, then runs O; on-premise errors containing 'Unrecognized response from the server' end
 * the call quietly.
 */
using System;

using System.Runtime.CompilerServices;

namespace obdevan
{
	internal class dIK : dTd, ce
	{
		// Exposed Methods
		public void iU(Uqm context)
		{
			a(context);
			dIv.J(c, context, day);
			bool onPremise = Lc.Mx(day.PP("edition"), "sharepointonpremise");
			day.oq("url", daz + "_api/" + (onPremise ? "web/" : ""));
			try
			{
				O(context);
			}
			catch (Om ex)
			{
				if (onPremise && Lc.XD(ex).Contains("Unrecognized response from the server"))
				{
					return;
				}
				throw ex;
			}
		}

		public string qV()
		{
			string result = "";
			return result;
		}
	}
}
