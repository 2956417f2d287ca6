using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;


using System.Web;


namespace  SalesforceConnector {
internal class QueryBatchExecutor : SalesforceCommand, IOperation {
    
    private IOptionBag jobParameters;
	private readonly string contentType = "CSV";
	private readonly string jobAction= "query";
	
	private bool transactionended= false;
	private bool skipErrors= false;
	private string objectName= "";
   
	public void Run(IExecutionContext batch) {

		this.context = batch;
		// When skiperrors is set, ReportError does nothing and processing goes on after failed
		// batches or results.
		this.skipErrors = SafeStringUtil.yH( context.AX( "skiperrors"), false);
		this.jobParameters = context.Ih();
		SafeStringUtil.yz(context.IY(), this.jobParameters, false);
		
		string batchId=  context.AX( "batchid");
		string resultId=  context.AX( "resultid");
		string nextId=  context.AX( "rows@next");
		// A page token means an earlier call already created the job, so the run resumes from the
		// token and skips validation and creation.
		if(! SafeStringUtil.Pd( nextId)) {
			nextId= ContinueFromPage(resultId, nextId);
		} else {
			/* * Check data validity and create initial batch with query.
			 */
			ValidateInput();

			
			string jobId= GetOrCreateJob();
			ConnectorTypeMap<string, string> batchStates=  GetBatchStates(jobId, batchId);
			
			// The job is closed right after its batch is created or read, so no further batches
			// are added. Polling goes on after this.
			CloseJob( jobId);
			
			nextId= PollBatches(resultId, batchStates, jobId);
		}
		
		
		// The token for the next call is handed to the result writer along with the current result
		// id.
		jobParameters.Ts( "nextpage", nextId);
		batch.sC( 
				new BatchResultWriter(),  jobParameters);
	}

private void  ValidateInput() {
		/* * Validate input parameters.
		 */
		string  chunksize=  context.AX( "chunksize");
		string batchId=  context.AX( "batchid");
		string jobId=  context.AX( "jobid");
		string query=  context.AX( "query");

		// Validation runs only when a job id or a batch id is missing. An existing batch needs no
		// query.
		if( SafeStringUtil.Pd(batchId) || SafeStringUtil.Pd(jobId)) {
			if( ! SafeStringUtil.Pd(query)) {
				/* * Extract object type, or raise error
				 */
				ParseQuery();
				// ChunkSize must lie between 0 and 250000. An empty value parses as -1 and is
				// rejected.
				if( SafeStringUtil.yk( chunksize, -1) < 0 ||  SafeStringUtil.yk( chunksize, -1) > 250000) {
					throw new ConfigurationError( "Query batch invalid input", "ChunkSize should be an integer equal or greater than 0 and equal or lower than 250 000.");
				}
			} else {
				throw new ConfigurationError( "Query batch invalid input", "Query or BatchId and JobId should be specified : order to execute this stored procedure.");
			}
		}
	}
	
	/* * Extract object type name from given query string
	 */

private void  ParseQuery() {
		string statement=  context.AX( "Query");
		
		if ( !  SafeStringUtil.Pd( statement)) {
		
			try {
				
				ExecutionResult parser=  ExecutionResult.S( statement);

				if ( parser.W() == DmlAction.Select) {
					this.objectName = parser.i().b();
					if ( SafeStringUtil.Pd( this.objectName)) {
						throw new ConfigurationError( "Query Validation", "Invalid SELECT statement, table missing.");
					}

					EnumerableList<FieldDescriptor> columns= parser.i().PB();
					// A single star field is expanded into the object's full column list, since
					// Bulk queries need explicit columns.
					if ( columns.U() == 1 && columns.E( 0) is CountStarField) {
						ExpandSelectStar( this.objectName, statement);
					} else {
						ValidateColumns( columns);
					}
					
				} else {
					throw new ConfigurationError( "Query Validation", "Invalid SELECT statement");
				}
				
			} catch(  Exception e) {
				// Every parse or validation failure, including the ones thrown above, is wrapped
				// again as a Query Validation error.
				throw new ConfigurationError( "Query Validation",  SafeStringUtil.qP(e));
			}
		}
	}


private void  ExpandSelectStar( string  objectType,  string  statement) {

		connection = (IConnection)  context.Ar( "connection");

		string selectStatement= "";
		ColumnDescriptor[] columnInfo=  MetadataHelper.Xe( connection,  objectType).XY();

		foreach (ColumnDescriptor c in columnInfo) {
			string columnName =  c.Q();
			if ( selectStatement.Length > 0) {
				selectStatement += ", ";
			}
			selectStatement +=  columnName;
		}
		// Every star in the statement is replaced, not only the one in the select list.
		statement= statement.Replace( "*", selectStatement);

		jobParameters.Ts( "query",  statement);
	}


private void  ValidateColumns( EnumerableList<FieldDescriptor> columns) {

		/* * Validate column names
		 */
		ItemEnumerator<FieldDescriptor> cursor = columns.n();
		try {
			while ( cursor.MoveNext()) {
				FieldDescriptor column = cursor.Current;

				if ( !(column is SelectColumn)&& !(column is ColumnRef)&& !(column is CountStarField)) {
					throw new ConfigurationError( "Query Validation",
							"Only column names are allowed : SELECT statement. Do not add constants or formulas as columns. You must use * or column names, not both at the same time.");
				}
			}
		} finally {
			if ( cursor != null) {
				((IDisposable) cursor).Dispose();
			}
		}
	}


private string  GetOrCreateJob() {
		
		/* * The response to each operation is an option bag object.
		 */
		IOptionBag[] createBatches;
		/* * The request to create a job
		 */
		string objectBatchId=  jobParameters.Gk( "jobid");
		IOptionBag jobRequest= this.context.Ih();
		SafeStringUtil.yz( jobParameters, jobRequest, false);
		int failedBatches= 0;
		int failedRecords=  0;
		
		string result;
		
		/* * If no job id was specified, create one.
		 */
		if ( !
				SafeStringUtil.Pd( objectBatchId)) {
			/* * Get the existing job.
			 */
			jobRequest.Ts( "id",  objectBatchId);
			
			createBatches= this.context.sF(  new JobInfoQuery(),  jobRequest);
		} else {
			jobRequest.Ts( "action",  this.jobAction);
			/* * ContentType : By default we will use a comma separated value data format.
			 */
			jobRequest.Ts( "contenttype",  this.contentType);
			/* * Which object are we operating upon ?
			 */
			jobRequest.Ts( "objectname",  this.objectName);
			createBatches= this.context.sF(  new CreateJobOperation(),  jobRequest);
		}
		
		// Return job id.
		if ( createBatches!= null&&createBatches.Length > 0) {
			failedBatches=  SafeStringUtil.yk( createBatches[ 0].Gk( "numberbatchesfailed"), 0);
			failedRecords=  SafeStringUtil.yk( createBatches[ 0].Gk( "numberrecordsfailed"), 0);
			objectBatchId= createBatches[ 0].Gk( "id");
			// Any failed batch or failed record in the job is reported. With skiperrors set, the
			// job id is still returned.
			if ( failedBatches> 0||failedRecords> 0) {
				ReportError( "Query Batch", (SafeStringUtil.Pd(objectBatchId)?"Failed to create job.":"Specified job failed.")+" Number of batches failed:"+failedBatches+". Number of records failed:"+failedRecords);
			}
		} else {
			ReportError( "Query Batch",  SafeStringUtil.Pd(  objectBatchId)? "Failed to create job.": "Failed to get specified job");
		}

		result= objectBatchId;
		return result;
	}


private ConnectorTypeMap<string, string>  GetBatchStates( string  jobId,  string  batchId) {
		ConnectorTypeMap<string, string> states= CollectBatchStates(  jobId,  batchId, false);
		return states;
	}


private ConnectorTypeMap<string, string>  CollectBatchStates( string jobId,  string  batchId,  bool  allowNotProcessed) {
		
		//The batch Id to check status on.
		string  nextbatchId= "";
		string state= "";
		/* * The outcome of each primitive remote action : an array of row objects, or an error.
		 */
		
		IOptionBag[] results;
		ConnectorTypeMap<string, string> batchStates=new ConnectorTypeMap<string, string>();
		IOptionBag request= this.context.Ih();
		SafeStringUtil.yz( jobParameters, request, false);
		request.Ts( "jobid", jobId);
		/* * Create new batch
		 */
		IOptionBag[] batch;
		if ( SafeStringUtil.Pd(  batchId)) {
					
						// When no batch id is given, a new batch is created from the query, using
						// the job id as its id.
						request.Ts( "id",  jobId);
						request.Ts( "contenttype",  this.contentType);
						request.Ts( "action",  this.jobAction);
						request.Ts( "aggregate",  request.Gk( "query"));
						batch= this.context.sF(  new BatchCreateOperation(),  request);
						try {
							// Waits ten seconds so that the new batch shows up before its state is
							// read.
							Thread.Sleep( 10000);
						} catch(  Exception) {
						}

						/* * Should this query have been limited to a chunkSize, we must limit the results
						 * specifically.
						 */
						if ( SafeStringUtil.yk( jobParameters.Gk( "chunksize"), 0) > 0&& batch!= null&&batch.Length > 0) {
						/* * Storing the first batch Id makes it easy for us to cut
								 * it out of the list of next batches generated since the
								 * Bulk API will automatically generate new batches if the
								 * initial one ended up being larger than 10,000 records.
								 */
								nextbatchId= batch[ 0].Gk( "id");
								// With a chunk size set, this waits until the first batch reaches
								// NOTPROCESSED. Only the batches generated from it then hold
								// results.
								state= batch[ 0].Gk( "state");/* * Results should only be available once Notprocessed state is achieved.
											 * There's a bit of wrongness in the API here since in new jobs, the batch
											 * automatically starts out in Queued mode.
											 */
											while( ! SafeStringUtil.yA( state, "NOTPROCESSED")) {
												// The inner call passes true so that NOTPROCESSED is
												// not treated as a failure while waiting.
												state= CollectBatchStates(  jobId,  nextbatchId, true).U(  nextbatchId);
											}
								}
			} else {
				request.Ts( "batchid",  batchId);
			}
			/* * Get results from batch job
			 */
				results= this.context.sF(  new GetBatchOperation(),  request);

		if ( results!= null&&results.Length > 0) {
			int count= results.Length;
			for( int w = 0; w < count; ++ w) {


			IOptionBag item= results[ w];
			string stateMessage= item.Gk( "state");
			string batchId2= item.Gk( "id");
			/* * The state is registered for record retrieval purposes.
			 */
			
			if ( SafeStringUtil.yA( nextbatchId, batchId2)) {
				// The original batch is left out, because its records are delivered through the
				// batches generated from it.
				continue;
			}
	
		// A batch that is FAILED, has failed records, or is NOTPROCESSED when that state is not
		// allowed is reported as an error.
		if ( ! ( (  ! SafeStringUtil.yA( stateMessage, "FAILED"))&& (  ! SafeStringUtil.yA( stateMessage, "NOTPROCESSED")|| allowNotProcessed)&& ! ( SafeStringUtil.yk( item.Gk( "numberrecordsfailed"), 0) > 0))) {
		
			/* * The batch has failed, report error with state message
			 */
			ReportError( "Query Batch", "Batch failed with state: "+ stateMessage+". State message:"+ item.Gk( "StateMessage"));
		}
		
			/* * Store batch id along with its status.
			 */
			batchStates.hA( batchId2, stateMessage);
		}
		} else {
			
						/* * This should not happen, but given we supressed the initial
			 * exceptions, we should let an exception be thrown now.
			 */
						CloseJob( jobId);
						// The job is closed before throwing, so a failed call does not leave it
						// open.
						throw new ConfigurationError( "Query Batch", SafeStringUtil.Pd(  batchId)? "Failed to create batch.":"Failed to get specified batch.");
		}

		/* * List of batch Id's
		 */
		ConnectorTypeMap<string, string> result=  batchStates;
		return result;
	}


private ResultList<string>  GetResultIds( string jobId,  string  batchId,  string  resultId) {
		ResultList<string> resultIds= new ResultList<string>();
		IOptionBag parseRow= this.context.Ih();
		SafeStringUtil.yz( jobParameters, parseRow, false);
		if ( SafeStringUtil.Pd(  resultId)) {
		parseRow.Ts( "jobid", jobId);
		parseRow.Ts( "batchid",  batchId);
		IOptionBag[] batchResults=  this.context.sF(  new BatchResultsFetcher(),  parseRow);
		if ( batchResults!= null&&batchResults.Length > 0) {
			/* * A record outcome is targetted by a result id.
			 */
			int count= batchResults.Length;
			for( int w = 0; w < count; ++ w) {
				IOptionBag rl= batchResults[ w];

				// The result id is taken from id, or from result when id is empty. If both are
				// empty, the empty id is still added and an error is reported.
				string itemResultId=  SafeStringUtil.Pd(  rl.Gk( "id"))? rl.Gk( "result"): rl.Gk( "id");

				resultIds.Add( itemResultId);
				if ( SafeStringUtil.Pd( itemResultId)) {
					ReportError( "Batch Query", "Batch result failed. Error:"+  rl.Gk( "Errors_Message"));
				}
			}
		} else {
			ReportError( "Query Batch", "Failed to get results for batch:"+   batchId);
		}
		} else {
			resultIds.Add( resultId);
		}
		ResultList<string> result= resultIds;
		return result;
	}


private void  CloseJob( string jobId) {
		IOptionBag[] closejob;
		// Only jobs created by this call are closed, and each is closed at most once.
		if ( SafeStringUtil.Pd( context.AX( "jobid")) && ! this.transactionended) {
			try {
				jobParameters.Ts( "id", jobId);
				closejob = this.context.sF(  new CloseJobOperation(),  jobParameters);
				this.transactionended= true;
					
			} catch(  Exception) {
				
				/* * 
				 * We don't want to throw an exception here because processing succeeded, job will timeout on remote server
				 * at some point. An exception thown here would lose result data.
				 */
			}
		}
	}


private string  ContinueFromPage( string resultId,  string  nextPage) {
		string batchIdPrefix= "";
		string pendingResults= "";
		string consumed= "";
		ConnectorTypeMap<string, string> batchStates=  new ConnectorTypeMap<string, string>();
		// The token is either jobId|Batches followed by batch;state pairs, or it has a Results
		// section holding the batch and the result ids still to be read.
		string[] split=  SafeStringUtil.kf( nextPage, "|");
		
		// A Results token means result ids are still waiting to be read, so the first one is taken
		// and the rest are kept.
		if ( nextPage.Contains( "Results")) {
	
				string[] results= SafeStringUtil.kf(  split.Length == 3? split[ 2]: split[ 1], ";");
				batchIdPrefix= results[ 0];
				for( int i = 0; i < SafeStringUtil.kf( results[ 1], ",").Length; ++ i) {
						if ( i == 0) {
							resultId=  SafeStringUtil.kf( results[ 1], ",")[ 0];
							jobParameters.Ts( "resultid", resultId);
							jobParameters.Ts( "jobid", split[ 0]);
							jobParameters.Ts( "batchid",    SafeStringUtil.ym( batchIdPrefix,  "Results", ""));
						} else {
							pendingResults+=(pendingResults.Length == 0 ?   "Results"+batchIdPrefix+ "|"+
									SafeStringUtil.kf( results[ 1], ",")[ i]: ","+
									SafeStringUtil.kf( results[ 1], ",")[ i]);
									}
							}
								consumed= (pendingResults.Length > 0 ? resultId  +  "," :
										(split.Length == 3? "": split[ 0])+ "|"+ batchIdPrefix+ ";"+   resultId);
								// The consumed result id is removed from the token, so the next
								// call moves on to the following result.
								nextPage=   SafeStringUtil.ym( nextPage, consumed, "");

		} else {
			
			/* * Here we have not yet polled on the batch guids so we will only
			 * have gotten the state as the default response. The page token contains
			 * the state of this particular polling job.
			 */
			string[] batchIdStates= SafeStringUtil.kf(   SafeStringUtil.ym( split[ 1], "Batches", ""), ",");
			for( int i = 0; i < batchIdStates.Length; ++ i) {
				// Each entry is batchId;state, for example 751x;InProgress, and it seeds the state
				// map for polling.
				batchStates.hA(  SafeStringUtil.kf( batchIdStates[i], ";")[0],   SafeStringUtil.kf( batchIdStates[i], ";")[1]);
			}
			
			nextPage= PollBatches(resultId,  batchStates, split[0]);
			
		}
		string F= nextPage;
		return F;
	}


	/// <summary>
	/// Loops until one batch has completed, or until no batch is still pending because the rest
	/// failed or none is left. It returns a token made of the remaining batch states and the
	/// unread result ids.
	/// </summary>
	private string PollBatches(string resultId, ConnectorTypeMap<string, string> batchStates, string jobId) {
		string batchId="";
		string state="";
		string pendingResults="";
		bool once=false;
		bool pending=false;
		
		do {
		
		pending=false;
		DictionaryCursor cursor = batchStates.v();
		while( cursor.oJ()) {
		
		batchId=(string)cursor.ow();
		state= batchStates.U( batchId);
		
		if ( !
				SafeStringUtil.yA(state, "COMPLETED")&& once) {
			state= GetBatchStates( jobId, batchId).U( batchId);
		}
		
		if ( SafeStringUtil.yA( state, "COMPLETED")) {
		
			/* * Update key/value pair once it has been complete. This helps us
			 * keep track of who we still need to poll on.
			 */
			batchStates.K(  batchId);
			ResultList<string> resultIds= GetResultIds( jobId, batchId, resultId);

			
			
			
			for( int i = 0; i <  resultIds.p(); ++ i) {
			if ( i == 0) {
				jobParameters.Ts( "resultid",  resultIds.f( 0));
				jobParameters.Ts( "batchid",  batchId);
				jobParameters.Ts( "jobid",  jobId);
			} else {
				pendingResults+=(pendingResults.Length == 0?   "|Results"+batchId+ ";"+  resultIds.f( i): ","+
						resultIds.f( i));
						}
			}
			// Only one completed batch is handled per call. The rest are carried in the token.
			break;
		}
		if ( ! SafeStringUtil.yA( state, "FAILED")&& ! SafeStringUtil.yA( state, "NOTPROCESSED")) {
			pending=true;
		}
		}
		 once=true;
		}
		while( ! SafeStringUtil.yA( state, "COMPLETED")&& pending);
	
		QueryTextBuilder builder=new QueryTextBuilder();
		DictionaryCursor remaining = batchStates.v();
		while( remaining.oJ()) {
				batchId=(string)remaining.ow();
				string entry= batchId+ ";"+   batchStates.U(batchId);
				// The token starts with jobId|Batches, followed by comma-separated batchId;state
				// entries.
				builder.GD( builder.p() == 0?   jobId+ "|Batches"+entry: ","+entry);
		}
		/* * Append what's left
			 */
		builder.GD(builder.p() == 0&& pendingResults.Length > 0? jobId+ pendingResults: pendingResults);
	
		string result=builder.ToString();
		return result;
	}


private void  ReportError( string title,  string  message) {
		// When skipErrors is set, errors are dropped without notice and the caller continues with
		// partial data.
		if ( ! this.skipErrors) {
			throw new ConfigurationError(title,message);
		}
	}
	
	
			public string  GetName() {
		return null;
	}
}
}
