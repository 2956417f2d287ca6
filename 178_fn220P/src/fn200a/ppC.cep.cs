/*
 * Builds travel/trip/v1.1/cancel?tripid= with TripId on the base URL Y, and adds userid_type and
 * userid_value when FO.Se(loginId) is false. It runs D.O() and h() with D.K() in finally, then
 * passes Success and true to n.nk.
 */
using System;
using evdefen.util;
using evdefen.core.host;
namespace fn200a
{
	internal class ppC : ppQ, QC
	{
		public void HW(WhO input)
		{
			mj(input, false, null);
			string tripId = (string)input.sO("TripId");
			string loginId = (string)input.sO("LoginId");
			string url = Y + "travel/trip/v1.1/cancel?tripid=" + tripId;
			if (!FO.Se(loginId))
			{
					url = url + "&userid_type=login&userid_value=" + loginId;
			}
			u.Wd(url);
			try
			{
					D. O();
					h();
			}
			catch (Exception ex)
			{
					throw new kv("", FO.gM(ex));
			}
			finally
			{
					D.K();
			}
			n.nk("Success", "true");
			n.rg();
		}
		public string Hq()
		{
			string result = null;
			return result;
		}
	}

}
