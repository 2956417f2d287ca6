/*
 * Tests a connection: after ig, it runs MFX as a GET for one account record via context.MU, and
 * turns any failure into a TestConnection GX that carries the original message and a permissions
 * hint.
 */
using eo230H;
using System;

namespace eo230H
{
	internal class MFs : MFh, Ai
	{

		public void NX(qir context)
		{
			try
			{
				ig(context);

				// fetch a single account object to test our connection
				string url = dsc.Dv("hosturl") + "/salesApi/resources/latest/accounts?limit=1";
				dsc.gg("requesttype", "GET");
				dsc.gg("repeatelementxpath", "/json/items");
				dsc.gg("url", url);

				context.MU(new MFX(), dsc);
			}
			catch (Exception e)
			{
				throw new GX("TestConnection", "Connection error: [" + Kv.oa(e) + "]. Ensure that the user account has permissions to access Accounts in order to test the connection.");
			}
		}


		public string qT()
		{
			string info = "";
			return info;
		}


	}
}
