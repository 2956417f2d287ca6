/*
 * Reads the results of one batch in a bulk job and writes them as output rows. It requires jobid
 * and batchid, calls D, builds the URL from UCH.k(fly) plus both ids, and sends flx in
 * X-SFDC-Session. A contenttype of csv is split on commas and newlines, with one output field per
 * header. Any other contenttype is parsed as XML. Any exception inside the try becomes Success
 * "false" with its message.
 */
namespace rfo220k
{
	internal class UCv:UCH,Him
	{
		public string WC()
		{
			string result=null;
			return result;
		}
		public void qr(RvR context)
		{
			((HXQ)this).J=context;
			string jobId=((HXQ)this).J.XW("jobid"),batchId=((HXQ)this).J.XW("batchid"),contentType=((HXQ)this).J.XW("contenttype"),url;
			HXU request;
			HUN connection;
			string response;
			if(Htv.gj(jobId)){throw UKR.v("300","The attribute {0} is required by {1}.",new object[2]{"JobId","GetBatchResults"});}
			if(Htv.gj(batchId)){throw UKR.v("300","The attribute {0} is required by {1}.",new object[2]{"BatchId","GetBatchResults"});}
			D(context);
			url=UCH.k(fly)+jobId+"/batch/"+batchId+"/result";
			request=new HXU(context.pF());
			request.Eg(url);
			request.SI("application/xml; charset=UTF-8");
			request.P("X-SFDC-Session",flx);
			connection=new HUN(request);
			try
			{
				response=new HXS().P(connection);
				if(Htv.MD(contentType,"csv"))
				{
					HQU csv=new HQU(response,",","\n",true);
					int rowIndex=csv.m();
					for(;rowIndex<csv.v().A();rowIndex++)
					{
						Rzm row=(Rzm)csv.v().g(rowIndex);
						foreach(object header in csv.A())
						{
							string column=header.ToString();
							int columnIndex=csv.n(column);
							// A header named error is written under Errors_Message instead.
							if(Htv.MD(column,"error")){column="Errors_Message";}
							context.Eq(column,row.g(columnIndex).ToString());
						}
						context.pM();
					}
				}
				else
				{
					HRt document=new HRt();
					document.qO(response);
					// If reading with the /results layout throws, the /result-list layout is tried
					// instead.
					try{this.W(context,document,"/results","/results/result","",true,"GetBatchResults");}
					catch(System.Exception){uE(context,document,"/result-list",true,"GetBatchResults");}
				}
			}
			catch(System.Exception ex)
			{
				context.Eq("Success","false");
				context.Eq("Errors_Message",ex.Message);
			}
			finally{connection.U();}
		}
	}
}
