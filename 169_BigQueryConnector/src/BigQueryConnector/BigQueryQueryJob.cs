/*
 * Runs a query with a POST on <billing project>/queries carrying a bigquery#queryRequest body, and
 * streams the response rows into this handler. Run resolves the project and dataset, using TableId
 * and the data project as fallbacks, and converts the timeout settings to timeoutMs. It sets up
 * the handler with LoadKeyColumns and Initialize and raises any PendingError only after Finish.
 */
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	internal class BigQueryQueryJob:QueryResponseHandler,IBigQueryActivity{
		public string GetActivityName(){
			string R="";
			return R;
		}
		public void Run(ConnectionContext ti){
			Connection=ti;
			IsAsyncJob=StringUtils.Bv(Connection.qd("PreferAsync"),false);
			bool useLegacySql=StringUtils.Bv(Connection.qd("useLegacySql"),true);
			string pageToken=StringUtils.BP(Connection.qd("pageToken"),"");
			string prettyPrint=StringUtils.BP(Connection.qd("prettyPrint"),"");
			string billingProjectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			string dataProjectId=StringUtils.BP(Connection.qd("DataProjectId"),"");
			string datasetId=StringUtils.BP(Connection.qd("DatasetId"),"");
			string tableId=Connection.qd("TableId");
			if (!StringUtils.bJ(tableId)){
				string[] fullTableId=SplitTableName(dataProjectId,datasetId,tableId,useLegacySql);
				dataProjectId=StringUtils.BP(dataProjectId,fullTableId[0]);
				datasetId=StringUtils.BP(datasetId,fullTableId[1]);
				tableId=fullTableId[2];
			}
			// With no billing project set, the data project is billed.
			if (StringUtils.bJ(billingProjectId)){
				billingProjectId=dataProjectId;
			}
			if (StringUtils.bJ(billingProjectId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
			}
			if (StringUtils.bJ(dataProjectId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
			}
			int timeout=0;
			// ApiTimeout is taken as milliseconds, and Timeout as seconds times 1000; with neither
			// set, the value is 10000. Timeout 20 gives 20000, and a result of 0 becomes 360000 *
			// 60 = 21600000.
			string timeStr=Connection.qd("ApiTimeout");
			if (!StringUtils.bJ(timeStr)){
				timeout=StringUtils.Bs(timeStr,-1);
			}else{
				timeStr=Connection.qd("Timeout");
				if (!StringUtils.bJ(timeStr)){
					timeout=StringUtils.Bs(timeStr,-1) * 1000;
				}else{
					timeout=10000;
				}
			}
			if (timeout == 0){
				timeout=360000 * 60;
			}
			bool useQueryCache=StringUtils.Bv(Connection.qd("UseQueryCache"),true);
			string inQuery=Connection.qd("Query");
			if (StringUtils.bJ(inQuery)){
				throw new BigQueryException("GoogleBigQuery","Query required to execute query job");
			}
			JsonRequestWriter json=new JsonRequestWriter();
			json.WriteStartObject().WriteProperty("kind").WriteString("bigquery#queryRequest").WriteProperty("query").WriteString(inQuery);
			if (!StringUtils.bJ(Connection.qd("MaxResults"))){
				json.WriteProperty("maxResults").WriteRaw(Connection.qd("MaxResults"));
			}
			WriteDefaultDataset(billingProjectId,dataProjectId,datasetId,json);
			// timeoutMs is written raw from the int, so 10000 appears unquoted; maxResults above
			// is likewise raw setting text.
			json.WriteProperty("useLegacySql").WriteBool(useLegacySql).WriteProperty("timeoutMs").WriteRaw(timeout + "").WriteProperty("useQueryCache").WriteBool(useQueryCache);
			json.CloseOpenScopes();
			IndentBuilder endpoint=new IndentBuilder().YH(StringUtils.bM(billingProjectId)).YH("/queries");
			bool parameterAdded=false;
			if (!StringUtils.bJ(pageToken)){
				endpoint.YH(parameterAdded ? "&" : "?").YH("pageToken=").YH(StringUtils.bM(pageToken));
				parameterAdded=true;
			}
			if (!StringUtils.bJ(prettyPrint)){
				endpoint.YH(parameterAdded ? "&" : "?").YH("prettyPrint=").YH(StringUtils.bM(prettyPrint));
				parameterAdded=true;
			}
			LoadKeyColumns();
			Initialize(this,true,true);
			// ColumnMetadataEnabled is switched off after Initialize whenever pageToken is set, so
			// requests carrying pageToken yield no column metadata.
			if (!StringUtils.bJ(Connection.qd("pageToken"))){
				ColumnMetadataEnabled=false;
			}
			WebRequestInfo cc=CreateApiRequest(endpoint.ToString(),"application/json");
			HttpClientSession ncStream=new HttpClientSession(cc);
			// The handler is attached to ncStream before the body is sent. Finish runs before
			// PendingError is checked, and ncStream.Z runs in finally.
			ncStream.L(this);
			try{
				ncStream.X(json.ToString());
				ncStream.x();
				Finish();
				if (PendingError != null){
					throw PendingError;
				}
			}finally{
				ncStream.Z();
			}
		}
	}

}
