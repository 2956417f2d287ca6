/*
 * Reads a query's result rows with a GET on <billing project>/queries/<JobId>, passing optional
 * paging, timeout, pretty-print and location settings as query parameters. The response is
 * streamed into this handler. LoadKeyColumns and Initialize prepare the handler before the
 * request, and any PendingError is thrown only after Finish.
 */
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	internal class BigQueryGetQueryResults:QueryResponseHandler,IBigQueryActivity{
		public string GetActivityName(){
			string R="";
			return R;
		}
		public void Run(ConnectionContext ti){
			Connection=ti;
			RequireBillingProject();
			LoadKeyColumns();
			if (StringUtils.bJ(Connection.qd("JobId"))){
				throw new BigQueryException("GoogleBigQueryOpsGetQueryResultsJobs","You must specify the JobId for the Google BigQuery job you want to get results for.");
			}
			if (StringUtils.bJ(Connection.qd("OAuthAccessToken"))){
				throw new BigQueryException("GoogleBigQueryOpsGetQueryResultsJobs","You must specify the OAuthAccessToken to authenticate with Google BigQuery.");
			}
			string projectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			JobId=StringUtils.BP(Connection.qd("JobId"),"");
			Location=StringUtils.BP(Connection.qd("Region"),"");
			string pageToken=StringUtils.BP(Connection.qd("pageToken"),"");
			string startIndex=StringUtils.BP(Connection.qd("startIndex"),"");
			string maxResults=StringUtils.BP(Connection.qd("maxResults"),"");
			string timeout=StringUtils.BP(Connection.qd("timeout"),"");
			string prettyPrint=StringUtils.BP(Connection.qd("prettyPrint"),"");
			if (StringUtils.bJ(JobId)){
				throw new BigQueryException("GoogleBigQuery","JobId required to read query results");
			}
			IndentBuilder endpoint=new IndentBuilder().YH(StringUtils.bM(projectId)).YH("/queries/").YH(StringUtils.bM(JobId));
			// firstParameter turns true once a parameter is appended, so the first parameter gets
			// "?" and each later one "&". With only maxResults 100 and Location EU set, the URL
			// ends ?maxResults=100&location=EU, each value passed through bM.
			bool firstParameter=false;
			if (!StringUtils.bJ(pageToken)){
				endpoint.YH(firstParameter ? "&" : "?").YH("pageToken=").YH(StringUtils.bM(pageToken));
				firstParameter=true;
			}
			if (!StringUtils.bJ(startIndex)){
				endpoint.YH(firstParameter ? "&" : "?").YH("startIndex=").YH(StringUtils.bM(startIndex));
				firstParameter=true;
			}
			if (!StringUtils.bJ(maxResults)){
				endpoint.YH(firstParameter ? "&" : "?").YH("maxResults=").YH(StringUtils.bM(maxResults));
				firstParameter=true;
			}
			if (!StringUtils.bJ(timeout)){
				// timeout is in seconds and is sent as timeoutMs: a Bs result of 20 gives 20000. A
				// result of 0 is replaced by 360000 * 60 = 21600000.
				int timeout_ms=StringUtils.Bs(timeout,30) * 1000;
				if (timeout_ms == 0){
					timeout_ms=360000 * 60;
				}
				endpoint.YH(firstParameter ? "&" : "?").YH("timeoutMs=").YH(timeout_ms);
				firstParameter=true;
			}
			if (!StringUtils.bJ(prettyPrint)){
				endpoint.YH(firstParameter ? "&" : "?").YH("prettyPrint=").YH(StringUtils.bM(prettyPrint));
				firstParameter=true;
			}
			if (!StringUtils.bJ(Location)){
				endpoint.YH(firstParameter ? "&" : "?").YH("location=").YH(StringUtils.bM(Location));
				firstParameter=true;
			}
			WebRequestInfo cc=CreateApiRequest(endpoint.ToString(),null);
			HttpClientSession ncStream=new HttpClientSession(cc);
			ncStream.L(this);
			Initialize(this,false,true);
			// ColumnMetadataEnabled is switched off after Initialize whenever pageToken is set, so
			// requests carrying pageToken yield no column metadata.
			if (!StringUtils.bJ(Connection.qd("pageToken"))){
				ColumnMetadataEnabled=false;
			}
			try{
				ncStream.e();
				Finish();
				// Finish runs before a stored PendingError is raised, and ncStream.Z still runs
				// through finally.
				if (PendingError != null){
					throw PendingError;
				}
			}finally{
				ncStream.Z();
			}
		}
	}

}
