/*
 * Adds scope and response_type, the latter from grant_type, only when given, then outputs the
 * authorization URL from ESG.c as "url".
 */
using System;
using EvdeFen.Trax;
using EvdeFen.Trax.oauth;
using rsb;

namespace by160I
{
	class Elk : Hp
	{
		public string Fp()
		{
			String specificationSchema = "";
			
			return specificationSchema;
		}

		public void Cg (EtU data)
		{
			ESm oauthApp = ESm.EZ (data);
			oauthApp.k (data.aE ("version"));
			oauthApp.b (data.aE ("authorize_url"));
			if (!EWH.Dx (data.aE ("scope"))) {
				oauthApp.uu ().c ("scope", data.aE ("scope"));
			}
			if (!EWH.Dx (data.aE ("grant_type"))) {
				oauthApp.uu ().c ("response_type", data.aE ("grant_type"));
			}
			String url = ESg.c (oauthApp, data, true);
			data.qC("url", url);
			data.aD();
		}
	}
}
