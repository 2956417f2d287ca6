/*
 * Builds expense/expensereport/v1.1/report/{ReportId}/submit on the base URL Y and runs D.O() and
 * h(), with D.K() in finally. It then passes Success and true to n.nk.
 */
using System;
using evdefen.core.host;
namespace fn200a
{
	internal class pBW : ppQ, QC
	{
		public void HW(WhO input)
		{
			mj(input, false, null);
			string reportId = (string) input.sO("ReportId");
			string url = Y + "expense/expensereport/v1.1/report/" + reportId + "/submit";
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
