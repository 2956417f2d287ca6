/*
 * Sends a request with X-SFDC-Session taken from session_id and feeds the reply to an HPL parser
 * given this object. errorElementXPath is used when sending threw, and repeatElementXPath
 * otherwise.
 */
namespace rfo220k
{
	internal sealed class UaR:HXg,Him
	{
		internal UaR()
		{
		}
		public void qr(RvR context)
		{
			bool failed=false;
			string response="";
			HPL parser=new HPL(context);
			parser.Q("text/xml; charset=utf-8");
			parser.T(this);
			HXU request=new HXU(context.pF());
			request.SI("application/xml; charset=UTF-8");
			request.P("X-SFDC-Session",context.XW("session_id"));
			HUN connection=new HUN(request);
			try
			{
				// The exception is swallowed, so response stays empty and failed is set.
				try{response=new HXS().P(connection);}
				catch(System.Exception){failed=true;}
			}
			finally{connection.U();}
			if(failed)
			{parser.O(response,context.XW("errorElementXPath"));}else{parser.O(response,context.XW("repeatElementXPath"));}
		}
		public void oq(Sge<RWB> records)
		{
		}
		public void oL(RvR context)
		{
			RWB row=context.pr();
			// A row carrying an exceptioncode throws HQa with that code and exceptionmessage; any
			// other row goes on to pM.
			if(!Htv.gj(row.Iy("exceptioncode")))
			{
				throw new HQa(row.Iy("exceptioncode")??"",context.pr().Iy("exceptionmessage"));
			}
			context.pM();
		}
		public string WC()
		{
			string result="";
			return result;
		}
	}
}
