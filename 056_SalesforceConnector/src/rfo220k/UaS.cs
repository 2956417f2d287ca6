/*
 * Lists the batches of one bulk job. qr copies the context's parameters, adds url, session_id and
 * both XPaths, and runs UaR through rM with itself as the third argument. qZ writes the Id and
 * State of each record it is given.
 */
namespace rfo220k
{
	internal class UaS:UCH,Him,Hzv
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
			string jobId=((HXQ)this).J.XW("jobid");
			if(Htv.gj(jobId)){throw UKR.v("300","The attribute {0} is required by {1}.",new object[2]{"JobId","GetJobBatchIds"});}
			string url=UCH.k(fly)+jobId+"/batch/";
			RWB parameters=context.po();
			Htv.vX(context.pF(),parameters,false);
			parameters.dE("url",url);
			parameters.dE("session_id",flx);
			parameters.dE("repeatElementXPath","/batchInfoList/batchInfo");
			parameters.dE("errorElementXPath","/error");
			context.rM(new UaR(),parameters,this);
		}
		public void qZ(RWB record)
		{
			((HXQ)this).J.pr().Is("*");
			((HXQ)this).J.Eq("Id",record.Iy("id"));
			((HXQ)this).J.Eq("State",record.Iy("state"));
			((HXQ)this).J.pM();
		}
	}
}
