/*
 * Builds a trip URL from TripId and LoginId on the base URL Y, gives FO.f(fileLocation) to D.J,
 * then runs D.O() and the content-type check h(), and passes ctc.G() to n.nk under the key
 * Content. The inherited mj must run first, because it creates u, D and ctc and reads Y.
 */
using System;
using evdefen.util;
using evdefen.core.meta.jqj;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.meta.soap;
namespace fn200a
{
	internal class pBB : ppQ, QC
	{
		public void HW(WhO input)
		{
			mj(input, true, "application/x-www-form-urlencoded");
			string tripId = (string) input.sO("TripId");
			string fileLocation = (string) input.sO("FileLocation");
			string loginId = (string) input.sO("LoginId");
			string url = Y + "travel/trip/v1.1?tripId=" + tripId;
			// The user part is added only when FO.Se(loginId) is false. For TripId 42 and LoginId
			// bob the URL ends trip/v1.1?tripId=42&userid_type=login&user_id=bob.
			if (!FO.Se(loginId))
			{
					url = url + "&userid_type=login&user_id=" + loginId;
			}
			u.Wd(url);
			D.J(FO.f(fileLocation));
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
			n.nk("Content", ctc.G());
			n.rg();
		}
		public string Hq()
		{
			string result = null;
			return result;
		}
	}

}
