/*
 * Fetches one bulk job by id and writes its /jobInfo element through uE.
 */
namespace rfo220k
{
	internal class UaH:UCH,Him
	{
		public string WC()
		{
			string result=null;
			return result;
		}
		public void qr(RvR context)
		{
			((HXQ)this).J=context;
			D(context);
			string id=context.XW("id"),url=UCH.k(fly)+id;
			// The id is checked only after the URL is built, so an empty id still throws before
			// any request is sent.
			if(Htv.gj(id)){throw UKR.v("300","The attribute {0} is required by {1}.",new object[2]{"Id","GetJob"});}
			HXU request=new HXU(context.pF());
			request.Eg(url);request.SI("application/xml; charset=UTF-8");request.P("X-SFDC-Session",flx);
			HUN connection=new HUN(request);
			D(context);
			try
			{
				string response=new HXS().P(connection);
				HRt document=new HRt();document.qO(response);
				uE(context,document,"/jobInfo",true,"GetJob");
			}
			finally{connection.U();}
		}
	}
}
