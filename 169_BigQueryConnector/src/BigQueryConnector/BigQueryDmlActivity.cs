/*
 * Runs one DML statement through the BigQuery queries endpoint and stores the affected-row total
 * on the connection under "affectedrows". Run posts the statement and records the returned job
 * reference with the "bigqueryaudit" JobAuditor. If jobcomplete is "true", it reads the counts
 * from that response. Otherwise it polls BigQueryGetJob until status_state is DONE and reads the
 * counts from the job statistics. A BigQueryException has its response text parsed again for the
 * error message and reason before it is rethrown.
 */
using System;
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	internal class BigQueryDmlActivity:QueryResponseHandler,IBigQueryActivity,IDocumentHandler{
		public string GetActivityName(){
			string R="";
			return R;
		}
		public void Run(ConnectionContext ti){
			Connection=ti;
			RequireDataProjectId();
			RequireBillingProject();
			JobAuditor globalAudit=(JobAuditor)ti.qM("bigqueryaudit");
			string billingProjectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			string dataProjectId=StringUtils.BP(Connection.qd("DataProjectId"),"");
			string datasetId=StringUtils.BP(Connection.qd("DatasetId"),"");
			bool useLegacySql=StringUtils.Bv(Connection.qd("UseLegacySql"),true);
			JobId=ResolveJobId();
			string inQuery=Connection.qd("Query");
			if (StringUtils.bJ(inQuery)){
				throw new BigQueryException("GoogleBigQuery","Query required to execute DML");
			}
			JsonRequestWriter json=new JsonRequestWriter();
			// The body is a queryRequest with priority INTERACTIVE. WriteDefaultDataset appends
			// its part inside the same root object, and CloseOpenScopes then closes that root.
			json.WriteStartObject().WriteProperty("kind").WriteString("bigquery#queryRequest").WriteProperty("query").WriteString(inQuery).WriteProperty("useLegacySql").WriteBool(useLegacySql).WriteProperty("priority").WriteString("INTERACTIVE");
			WriteDefaultDataset(billingProjectId,dataProjectId,datasetId,json);
			json.CloseOpenScopes();
			WebRequestInfo cc=CreateApiRequest(StringUtils.bM(billingProjectId)+"/queries","application/json");
			HttpClientSession ncStream=new HttpClientSession(cc);
			JobRequestSender responseText=new JobRequestSender();
			JsonResponseParser parser=new JsonResponseParser(Connection);
			try{
				ncStream.X(json.ToString());
				string result=responseText.r(ncStream,"POST");
				parser.f(result,null,"/",true);
				ConfigRecord resultSet=parser.h().dC(0);
				string projectId=resultSet.qV("jobReference_projectId");
				string jobId=resultSet.qV("jobReference_jobId");
				string location=resultSet.qV("jobReference_location");
				globalAudit.RecordJob(projectId,jobId,location);
				string jobComplete=resultSet.qV("jobcomplete");
				// When the response already reports jobcomplete "true", the three dmlStats counts
				// are summed: 3 inserted, 0 deleted and 2 updated give 5. numDmlAffectedRows is
				// added only when that sum is 0, so it never adds to a nonzero total.
				if (StringUtils.BY("true",jobComplete)){
					long affectedRows=StringUtils.BF(resultSet.qV("dmlStats_insertedRowCount"),0L);
					affectedRows+=StringUtils.BF(resultSet.qV("dmlStats_deletedRowCount"),0L);
					affectedRows+=StringUtils.BF(resultSet.qV("dmlStats_updatedRowCount"),0L);
					if (affectedRows == 0L){
						affectedRows+=StringUtils.BF(resultSet.qV("numDmlAffectedRows"),0L);
					}
					Connection.BZ("affectedrows",""+affectedRows);
					Connection.YF();
				}else{
					// For an unfinished job, jobRef receives JobId and Region from the response,
					// which are the keys BigQueryGetJob.Run reads. Each polling round runs that
					// activity through ti.dP and inspects the first returned record.
					ConfigRecord jobRef=BigQueryCommand.CreateArguments(ti,false);
					StringUtils.Wk(Connection.Yi(),jobRef,false);
					jobRef.dV("JobId",jobId);
					jobRef.dV("Region",location);
					bool jobIsFinished=false;
					// PollingInterval is in seconds: the Bs result is multiplied by 1000, so 15
					// gives a 15000 ms pause between polls.
					int waitTime=StringUtils.Bs(jobRef.qV("PollingInterval"),15) * 1000;
					while (!jobIsFinished){
						ConfigRecord[] columnMetadata=ti.dP(new BigQueryGetJob(),jobRef);
						// An empty result or a null first record ends polling with an exception
						// instead of waiting again.
						if (columnMetadata.Length > 0 && columnMetadata[0] != null){
							string metaJobStatus=columnMetadata[0].qV("status_state");
							if (StringHelper.I(metaJobStatus,"DONE")){
								// The counts are read from the finished job's query statistics,
								// since the first queries response did not carry them yet.
								ConfigRecord doneJob=columnMetadata[0];
								// Uses the same summing rule as the synchronous branch, but reads
								// the statistics_query_ prefixed keys of the job record.
								long affectedRows=StringUtils.BF(doneJob.qV("statistics_query_dmlStats_insertedRowCount"),0L);
								affectedRows+=StringUtils.BF(doneJob.qV("statistics_query_dmlStats_deletedRowCount"),0L);
								affectedRows+=StringUtils.BF(doneJob.qV("statistics_query_dmlStats_updatedRowCount"),0L);
								if (affectedRows == 0L){
									affectedRows+=StringUtils.BF(doneJob.qV("statistics_query_numDmlAffectedRows"),0L);
								}
								Connection.BZ("affectedrows",""+affectedRows);
								Connection.YF();
								jobIsFinished=true;
							}else{
								try{
									// A failure during the pause is wrapped in a
									// BigQueryException, so it takes the error-parsing path in the
									// outer catch.
									BigQueryCommand.Pause(this,waitTime);
								}catch(Exception ex){
									throw new BigQueryException("GoogleBigQuery","Polling interval interrupted: "+StringUtils.sA(ex),ex);
								}
							}
						}else{
							throw new BigQueryException("GoogleBigQuery","Unable to get Job '"+JobId+"' from Google BigQuery.");
						}
					}
				}
			}catch (Exception exc){
				// A BigQueryException, including one thrown by the polling loop, has the captured
				// response text parsed for /json/error/message and the first error's reason. The
				// original exception is then rethrown with its stack trace; any other exception is
				// wrapped instead.
				if (exc is BigQueryException){
					string rawResult=responseText.t();
					parser.y(this);
					ConnectionProperties errors=new ConnectionProperties();
					errors.h("/json/error/message","message");
					errors.h("/json/error/errors[0]/reason","reason");
					parser.t(errors);
					parser.f(rawResult,errors,"/json/error",true);
					throw;
				}else{
					throw new BigQueryException("GoogleBigQuery","Unable to get Job '"+JobId+"' from Google BigQuery:"+StringUtils.sA(exc),exc);
				}
			}finally{
				ncStream.Z();
			}
		}
		public void HandleFailure(ConnectionContext ti){
			ConfigRecord o=ti.Yu();
			string reason=o.qV("reason");
			string message=o.qV("message");
			// rateLimitExceeded and jobRateLimitExceeded become BigQueryRateLimitException, which
			// keeps throttling distinct. Every other reason becomes a plain BigQueryException
			// carrying the message.
			if (reason.Equals("rateLimitExceeded") || reason.Equals("jobRateLimitExceeded")){
				throw new BigQueryRateLimitException("BigQuery",message);
			}else{
				throw new BigQueryException("BigQuery",message);
			}
		}
		public void HandleResponse(ConditionBatch<ConfigRecord> ti){
		}
	}

}
