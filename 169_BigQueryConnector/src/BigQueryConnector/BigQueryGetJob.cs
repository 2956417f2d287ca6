/*
 * Fetches one BigQuery job with a GET on <billing project>/jobs/<JobId>, adding location when
 * Region is not bJ. It parses the reply so that jobReference jobId and location come back as JobId
 * and Region.
 */
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	internal class BigQueryGetJob:QueryResponseHandler,IBigQueryActivity{
		public string GetActivityName(){
			string R="";
			return R;
		}
		public void Run(ConnectionContext ti){
			Connection=ti;
			RequireBillingProject();
			string billingProjectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			JobId=StringUtils.BP(Connection.qd("JobId"),"");
			Location=StringUtils.BP(Connection.qd("Region"),"");
			if (StringUtils.bJ(JobId)){
				throw new BigQueryException("GoogleBigQuery","JobId required to retrieve a job");
			}
			IndentBuilder finalEndpoint=new IndentBuilder().YH(StringUtils.bM(billingProjectId)).YH("/jobs/").YH(StringUtils.bM(JobId));
			if (!StringUtils.bJ(Location)){
				finalEndpoint.YH("?location=").YH(StringUtils.bM(Location));
			}
			WebRequestInfo cc=CreateApiRequest(finalEndpoint.ToString(),null);
			HttpClientSession ncStream=new HttpClientSession(cc);
			JobRequestSender responseText=new JobRequestSender();
			// Holds a failed request's exception while any response body it carried is still
			// parsed. If that parse fails too, this saved exception is thrown instead of the parse
			// error.
			BigQueryException hopeForTheBestException=null;
			JsonResponseParser parser=new JsonResponseParser(Connection);
			string result="";
			try{
				result=responseText.r(ncStream,"GET");
			}catch (BigQueryRateLimitException ww){
				throw;
			}catch (BigQueryException ie){
				hopeForTheBestException=ie;
				result=responseText.t();
				// With no body there is nothing to parse, so the request failure is rethrown at
				// once.
				if (result.Length == 0){
					throw;
				}
			}finally{
				ncStream.Z();
			}
			ConnectionProperties columnMetadata=new ConnectionProperties();
			columnMetadata.h("/json/jobReference/jobId","JobId");
			columnMetadata.h("/json/jobReference/location","Region");
			try{
				parser.f(result,columnMetadata,"/",true);
			}catch (BigQueryException ie2){
				if (hopeForTheBestException != null){
					throw hopeForTheBestException;
				}else{
					throw;
				}
			}
		}
	}

}
