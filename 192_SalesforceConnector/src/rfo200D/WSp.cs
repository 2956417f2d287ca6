namespace rfo200D
{
	internal class WSp : WtN, jM
	{
		public string HP()
		{
			return null;
		}

        public void HM(fRY q)
		{
			bool noObject = Dz.CT (q.eq ("objectname"));
			
			if (noObject)
			{
				throw new DS ("The 'objectname' input attribute must be specified.");
			}

			noObject = Dz.CT(q.eq("soapbody")) && Dz.CT(q.eq("externalidcolumn"));
			
			if (noObject)
			{
				throw new DS ("The 'externalidcolumn' input attribute must be specified.");
			}
			
			agn = q;
			I (q, "upsert", q.eq ("objectname"));
		}
	}
}
