/*
 * Builds an OAuth app from the request, gives it "refresh" and the stored refresh token, runs it,
 * then saves the tokens through ElU.W.
 */
using System;
using EvdeFen.Trax;
using EvdeFen.Trax.oauth;

namespace by160I
{
	class ElD : Hp
	{
		public void Cg (EtU a)
		{
			ESm oa = ESm.EZ (a);
			oa.Eo ("refresh");
			oa.Ep (a.aE ("refresh_token"));
			ESg.E (oa, a, true, 0);
			ElU.W (a, oa);
		}

		public string Fp()
		{
			String specificationSchema = "";
			return specificationSchema;
		}
	}
}
