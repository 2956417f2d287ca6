/*
 * Lists the deleted rows of the query's table. hF requires SFGetDeletedStart, takes enddate from
 * SFGetDeletedEnd or else from aBt.P() formatted by R(""), and runs aMp with this as the callback.
 * kS pushes each returned row's id as a separate output, so every deleted row is reported.
 */
using rfo150A;

namespace rfo150A
{
	class aJs : acZ, va, cU
	{
		public void hF(aRy request)
		{
			x(request);
			aHf languageService = (aHf) coo.ue("language.service");
			aso query = languageService.up("_query");
			S.iC("objectname", query.vS("table"));
			string startDate = query.vS("SFGetDeletedStart");
			// Without a start value nothing is sent, and aRo is thrown describing the expected
			// query form.
			if (aBo.iU(startDate))
			{
				throw new aRo("InvalidGetDeletedQuery", "The SystemModstamp must be specified to get deleted rows. Please use the query of the form: GETDELETED FROM [TableName] WHERE SystemModstamp > 2013-05-10T15:00:00.");
			}
			S.iC("startdate", startDate);
			string endDate = query.vS("SFGetDeletedEnd");
			if (!aBo.iU(endDate))
			{
				S.iC("enddate", endDate);
			}
			else
			{
				aBt now = aBt.P();
				S.iC("enddate", now.R(""));
			}
			P.Clear();
			((aRI) request).tW(new aMp(), S, this);
		}

		public string iF()
		{
			axx info = new axx();
			info.vo("<rsb:info                     desc='Retrieves deleted entities for a given table.'>");
			info.vo("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.vo("<output name='id'             desc='Id of the returned entity.' />");
			info.vo("<output name='*'              desc='Entities may be returned with many values.' />");
			info.vo("</rsb:info>");
			string res = info.ToString();
			return res;
		}

		public void kS(aso row)
		{
			coo.gN("id", row.vS("id"));
			coo.ui();
		}
	}
}
