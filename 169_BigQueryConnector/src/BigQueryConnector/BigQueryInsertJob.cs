/*
 * Submits a BigQuery query job with a POST on <billing project>/jobs and records the returned job
 * reference with the "bigqueryaudit" JobAuditor. Run first settles the billing, data and
 * destination projects and datasets, letting each side fill the other when one is empty. It then
 * writes a bigquery#job body whose query configuration depends on IsDML: a DML statement gets no
 * destination table or dispositions. Nothing waits for the job to finish; only its reference is
 * parsed from the reply.
 */
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	internal class BigQueryInsertJob:QueryResponseHandler,IBigQueryActivity{
		public string GetActivityName(){
			string R="";
			return R;
		}
		public void Run(ConnectionContext ti){
			Connection=ti;
			JobAuditor globalAudit=(JobAuditor)ti.qM("bigqueryaudit");
			string inQuery=Connection.qd("Query");
			string billingProjectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			string dataProjectId=StringUtils.BP(Connection.qd("DataProjectId"),"");
			string datasetId=StringUtils.BP(Connection.qd("DatasetId"),"");
			// destProjectId and destDatasetId start as copies of DataProjectId and DatasetId. They
			// differ only once SplitTableName rewrites them from DestinationTable.
			string destProjectId=StringUtils.BP(Connection.qd("DataProjectId"),"");
			string destDatasetId=StringUtils.BP(Connection.qd("DatasetId"),"");
			string destTableId=StringUtils.BP(Connection.qd("DestinationTable"),"");
			string location=StringUtils.BP(Connection.qd("Region"),"");
			bool isDml=StringUtils.Bv(Connection.qd("IsDML"),false);
			bool useLegacySql=StringUtils.Bv(Connection.qd("UseLegacySQL"),true);
			bool useQueryCache=StringUtils.Bv(Connection.qd("UseQueryCache"),true);
			bool dryRun=StringUtils.Bv(Connection.qd("DryRun"),false);
			string writeDisposition=Connection.qd("WriteDisposition");
			// WRITE_TRUNCATE is used when WriteDisposition is bJ, and the disposition is written
			// only for non-DML jobs.
			if (StringUtils.bJ(writeDisposition)){
				writeDisposition="WRITE_TRUNCATE";
			}
			if (StringUtils.bJ(inQuery)){
				throw new BigQueryException("GoogleBigQuery","Query required to insert job");
			}
			if (!isDml && !StringUtils.bJ(destTableId)){
				string[] fullTableId=SplitTableName(destProjectId,destDatasetId,destTableId,useLegacySql);
				destProjectId=fullTableId[0];
				destDatasetId=fullTableId[1];
				destTableId=fullTableId[2];
			}
			// The data and destination projects each borrow the other when empty, and the billing
			// project then borrows the destination project. For example, DataProjectId empty with
			// DestinationTable resolving to project p2 gives data project p2 and, if none is set,
			// billing project p2.
			if (StringUtils.bJ(dataProjectId)){
				dataProjectId=destProjectId;
				if (StringUtils.bJ(billingProjectId)){
					billingProjectId=destProjectId;
				}
			}else if (StringUtils.bJ(destProjectId)){
				destProjectId=dataProjectId;
				if (StringUtils.bJ(billingProjectId)){
					billingProjectId=destProjectId;
				}
			}
			// Datasets follow the same borrow-the-other rule, but the billing project plays no
			// part here.
			if (StringUtils.bJ(datasetId)){
				datasetId=destDatasetId;
			}else if (StringUtils.bJ(destDatasetId)){
				destDatasetId=datasetId;
			}
			if (StringUtils.bJ(billingProjectId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
			}
			if (StringUtils.bJ(dataProjectId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
			}
			// Destination project and dataset are required only for non-DML jobs, matching where
			// they are written below.
			if (!isDml){
				if (StringUtils.bJ(destProjectId)){
					throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
				}
				if (StringUtils.bJ(destDatasetId)){
					throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.",new object[0]);
				}
			}
			JobId=ResolveJobId();
			JsonRequestWriter json=new JsonRequestWriter();
			// The body nests root, jobReference, configuration and query objects. The WriteEnd
			// after jobId closes jobReference, and the WriteEnd after useQueryCache closes query,
			// so dryRun lands in configuration.
			json.WriteStartObject().WriteProperty("kind").WriteString("bigquery#job").WriteProperty("jobReference");
			json.WriteStartObject().WriteProperty("projectId").WriteString(billingProjectId);
			if (!StringUtils.bJ(location)){
				json.WriteProperty("location").WriteString(location);
			}
			json.WriteProperty("jobId").WriteString(JobId).WriteEnd().WriteProperty("configuration");
			json.WriteStartObject().WriteProperty("query");
			json.WriteStartObject().WriteProperty("query").WriteString(inQuery);
			if (!isDml && !StringUtils.bJ(destTableId)){
				// allowLargeResults is written raw as true whenever a non-DML destination table is
				// set.
				json.WriteProperty("allowLargeResults").WriteRaw("true");
				WriteDestinationTable(destProjectId,destDatasetId,destTableId,json);
			}
			if (!isDml){
				json.WriteProperty("createDisposition").WriteString("CREATE_IF_NEEDED").WriteProperty("writeDisposition").WriteString(writeDisposition);
			}
			WriteDefaultDataset(billingProjectId,dataProjectId,datasetId,json);
			json.WriteProperty("priority").WriteString("INTERACTIVE").WriteProperty("useLegacySql").WriteBool(useLegacySql);
			// maximumBillingTier and maximumBytesBilled are written raw, so their setting text
			// goes into the JSON unchanged and must already be a valid JSON value such as 2.
			if (!StringUtils.bJ(Connection.qd("maximumBillingTier"))){
				json.WriteProperty("maximumBillingTier").WriteRaw(Connection.qd("maximumBillingTier"));
			}
			if (!StringUtils.bJ(Connection.qd("MaximumBytesBilled"))){
				json.WriteProperty("maximumBytesBilled").WriteRaw(Connection.qd("maximumBytesBilled"));
			}
			json.WriteProperty("useQueryCache").WriteBool(useQueryCache).WriteEnd().WriteProperty("dryRun").WriteBool(dryRun);
			// CloseOpenScopes closes configuration and the root, the two scopes still open.
			json.CloseOpenScopes();
			WebRequestInfo cc=CreateApiRequest(StringUtils.bM(billingProjectId)+"/jobs","application/json");
			HttpClientSession ncStream=new HttpClientSession(cc);
			JobRequestSender responseText=new JobRequestSender();
			string result="";
			JsonResponseParser parser=new JsonResponseParser(Connection);
			ConnectionProperties columnMetadata=new ConnectionProperties();
			columnMetadata.h("/json/jobReference/jobId","JobId");
			columnMetadata.h("/json/jobReference/location","Region");
			try{
				ncStream.X(json.ToString());
				result=responseText.r(ncStream,"POST");
				// The parse maps jobReference jobId and location to JobId and Region. The project,
				// job and region in the first record are then handed to RecordJob.
				parser.f(result,columnMetadata,"/",true);
				string projectId=parser.h().dC(0).qV("jobReference_projectId");
				string jobId=parser.h().dC(0).qV("jobId");
				string region=parser.h().dC(0).qV("region");
				globalAudit.RecordJob(projectId,jobId,region);
			}finally{
				ncStream.Z();
			}
		}
	}

}
