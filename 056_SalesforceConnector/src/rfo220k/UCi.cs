/*
 * Requires ReportId, then hands the request to UCD, UaO or UCW.
 */
namespace rfo220k
{
	internal class UCi:Him
	{
		public string WC()
		{
			string result=null;
			return result;
		}
		public void qr(RvR context)
		{
			string reportId=context.XW("ReportId");
			if(Htv.gj(reportId)){throw UKR.v("300","The attribute {0} is required by {1}.",new object[2]{"ReportId","GetCustomReport"});}
			// The empty-named attribute is tested first, so it takes precedence. Otherwise a
			// non-empty reportFilter picks UaO, and UCW is the default.
			if(Htv.Mb(context.XW(""),false))
			{context.Et(new UCD(),context.pF());}else if(!Htv.gj(context.XW("reportFilter"))){context.Et(new UaO(),context.pF());}else{context.Et(new UCW(),context.pF());}
		}
	}
}
