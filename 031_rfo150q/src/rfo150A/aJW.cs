/*
 * Deletes rows from the query's table. It first tries T on bulk connections, or w otherwise. Only
 * when neither returns true does it send the ids itself through aMo, with this as the callback. kS
 * adds every returned row to P. The SOAP case hands P to K, while every other case pushes only the
 * first row's id and success through OutputResult.
 */
using rfo150A;

namespace rfo150A
{
	class aJW : acZ, va, cU
	{
		public void hF(aRy request)
		{
			x(request);
			bool useBulkAPI = false;
			bool useSOAP = false;
			aHf languageService = (aHf) coo.ue("language.service");
			aso connection = languageService.up("_connection");
			aso query = languageService.up("_query");
			S.iC("objectname", query.vS("table"));

			bool bulkApiEnabled = aBo.P(connection.vS("usebulkapi"), false);
			if (bulkApiEnabled)
			{
				useBulkAPI = T("salesforceDeleteRow", this);
			}
			else
			{
				useSOAP = w("salesforceDeleteRow", this);
			}

			if (!(useBulkAPI || useSOAP))
			{
				// A comma-separated id input such as "a,b" yields two id# entries, but
				// OutputResult still reports only the first result row.
				string[] ids = aBo.yi(coo.uN("id"), ",");
				for (int i = 0; i < ids.Length; i++)
				{
					S.iC("id#", ids[i]);
				}
				S.iC("connectionobject", aJa.U(request));
				P.Clear();
				((aRI) request).tW(new aMo(), S, this);
			}
			if (useSOAP)
			{
				K(P);
			}
			else
			{
				OutputResult(P);
			}
		}
		
		public string iF()
		{
			axx info = new axx();
			info.vo("<rsb:info                     desc='Executes a delete.'>");
			info.vo("<input name='*'               desc='Inputs may vary for various operations.' />"); 
			info.vo("<output name='id'             desc='Id of the deleted entity.' />");
			info.vo("<output name='*'              desc='Entities may be returned with additional values.' />");
			info.vo("</rsb:info>");
			string res = info.ToString();
			return res;
		}

		public void kS(aso row)
		{
			aRv record = ((asB)row).R();
			P.Add(record);
		}

		private void OutputResult(aIk results)
		{
			if (results.l() > 0)
			{
				aRv record = (aRv)results.H(0);
				coo.gN("id", record.G("id"));
				coo.gN("successs", record.G("sf:success"));
				coo.ui();
			}
		}
	}
}
