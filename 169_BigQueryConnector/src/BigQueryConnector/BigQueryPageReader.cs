/*
 * Reads BigQuery query results page by page, either through job result pages or through Storage
 * API streams, and can resume a read that was cut off part way through. LoadSettings fills the
 * shared fields first. TryResumeJob then either replays a saved stage, continues a stream, or
 * returns false so that a fresh job is prepared through PrepareJobRequest and ExecuteQueryJob,
 * which leads on to WaitForJobResults. Progress is saved as RetrySettings stages in the Context,
 * and continuation tokens go to pageProvider. Shared state across these calls is currentJobId, the
 * option flags, ResultReader and Operation.
 */
namespace BigQueryConnector 
{
	using System;
    using System.Runtime.Remoting;
    using System.Threading;
    using System.Data.Common;
    using System.Data.SqlClient;

                            internal class BigQueryPageReader:BigQueryCommand
                            {

 /* MARK: Instance Variables */
            protected internal ILogger logger;
            /// <summary>
            /// Receives the continuation tokens: "bqretry|" tokens for replaying a saved stage and
            /// "storage|" tokens for stream pages. LoadSettings must run before any method that
            /// passes a token to it.
            /// </summary>
            protected internal IPageProvider pageProvider;

            /// <summary>
            /// Set from arguments by LoadSettings, and replaced by the saved "RetryUseStorageAPI"
            /// value when a wait is resumed.
            /// </summary>
            protected internal bool useStorageApi;
            protected internal bool isQueryPassthrough;
            protected internal bool useLegacySql;
            /// <summary>
            /// Only set while resuming, from "RetryUnnestData". ShouldSwallowError writes it back
            /// into a stage-1 retry record.
            /// </summary>
            protected internal bool retryUnnestData;
						/// <summary>
						/// Builds a name map from the "GoogleBigQueryOptions" connection value,
						/// using "," between entries and "=" between key and value.
						/// </summary>
						protected internal static NameMap<string, string> ParseConnectionOptions( ConnectionCore d )
						{
							NameMap<string, string> options = new NameMap<string, string>();
							string[] pairs = StringUtils .lv( d.Sn( "GoogleBigQueryOptions" ), "," );
							if ( pairs != null && !StringUtils.bJ( pairs[ 0 ] ) )
							{
								foreach ( string pair in pairs )
								{
									string[] parts = StringUtils .lv( pair, "=" );
									// Each entry needs exactly two parts and a key starting with
									// "gbqo". For example "gbqoA=1" is kept, while "timeout=30" or
									// "gbqoA" throws and names the bad entry.
									if ( !( parts.Length == 2 && parts[ 0 ].StartsWith( "gbqo" ) ) ) throw new BigQueryException( "GoogleBigQueryConnection", "Invalid Option specified: " + pair );
									options .X( parts[ 0 ], parts[ 1 ] );
								}
							}
							return options;
						}
						/// <summary>
						/// Looks at every "status_error*_reason" value on a job record. A
						/// "responseTooLarge" reason is returned at once, even if other reasons
						/// come before it, so callers can take the destination-table path.
						/// </summary>
						protected internal string GetJobErrorReason( ConfigRecord d)
{
	string [ ] _ErrorReasons = d.qx ( "status_error*_reason" );
	string responseTooLargeReason = null;
	foreach( string s in _ErrorReasons ){
		string Error_Reason = d.qV ( s ) ;
		if( StringUtils.bJ ( responseTooLargeReason ) ){
			responseTooLargeReason = Error_Reason ;
		}if( "responseTooLarge".Equals ( Error_Reason ) ){
			return Error_Reason ;
		}
	}
	return responseTooLargeReason;
}

/// <summary>
/// Query passthrough, or a query with no dataset reference, applies defaults with a null project
/// and dataset. Otherwise the reference's two values are passed on.
/// </summary>
protected internal void SetDatasetContext( )
{
	bool useDefaults = isQueryPassthrough || Query.k().iu() == null ;
	if ( !useDefaults )
	{
		DatasetReference reference = Query.k().iu().O();
		BigQueryCommand.ApplyDefaults ( Arguments, reference.G(), reference.D() )	;
	}
	else
	{
		BigQueryCommand.ApplyDefaults ( Arguments, null, null );
	}
}

/// <summary>
/// Tables in regions whose names start with "aws-" or "azure-" cannot be used here. For example
/// "aws-us-east-1" leads to a cancel attempt and then an exception, while "US" returns without any
/// action.
/// </summary>
protected internal void CheckDestinationTable( string region, string jobId)
{
				bool SwitchDatacenter = region.StartsWith( "aws-" ) || region.StartsWith( "azure-" );
	if(SwitchDatacenter)
	{
		try
		{
		// currentJobId starts as "noJob", so the job id passed in is used until a job has been
		// tracked in this instance.
		if( !StringUtils.BY ( currentJobId, "noJob" ) ){
			Arguments.dV ( "JobId", currentJobId ) ;
		}else{
			Arguments.dV ( "JobId", jobId );
		}
		Arguments.dV ( "Region", region );
		// Any BigQueryException from the cancel is ignored, so that the more useful message below
		// is the one raised.
		Context .dP ( new JobCancelCommand ( ), Arguments ) ; 
		}catch ( BigQueryException ){ }
		
		
		if( useStorageApi )
		{
			throw new BigQueryException ( "GoogleBigQuery", "UseStorageAPI=true is not supported when reading tables stored in AWS or Azure." ) ;
		}
		throw new BigQueryException ( "GoogleBigQuery", "DestinationTable cannot write to a table in an AWS or Azure dataset." ) ;
	}
}

/// <summary>
/// Must run before TryResumeJob and the read methods, because they use logger, pageProvider and the
/// flags set here.
/// </summary>
protected internal void LoadSettings()
{
	logger = Connection .SS ( );
	isQueryPassthrough = DbTypeMapper.c( Context );
	Arguments.dV ( "QueryPassthrough", StringUtils.hl( isQueryPassthrough ) );
	// Both flags are parsed with a default of true when the argument is absent.
	useLegacySql = StringUtils.Bv ( Arguments.qV( "useLegacySQL" ), true ) ;
	useStorageApi = StringUtils.Bv ( Arguments.qV( "UseStorageAPI" ), true );
	pageProvider = ( IPageProvider )Context.qM( "PAGEPROVIDER" );
}

/// <summary>
/// Returns true when this call has already started or continued a read. Returns false when the
/// caller must prepare and run a job itself.
/// </summary>
protected internal bool TryResumeJob( )
{
	bool ret;
	string nextToken = Arguments.qV( "rows@next" ) ;
	// A "bqretry|" token, or the other branch of this test, replays whatever RetrySettings stage
	// was last saved to the Context. With no saved settings, the caller starts over.
	if( StringUtils.bJ( nextToken ) || nextToken.StartsWith( "bqretry|" ) )
	{
		RetrySettings retry = RetrySettings.FromContext( Context );
		if(retry == null)
		{
			ret = false;
		}
		else
		{
			retry.ApplyTo( Arguments );
			// The case values match the numbers this class gives to new RetrySettings: 1 while
			// waiting for the job, 2 before a Storage API session, 3 after the session is saved, 4
			// before reading job result pages, 5 after responseTooLarge, and 6 once a temporary
			// destination table is set.
			switch(retry.GetReadLimit( ) )
			{
				case 5:
					if(logger != null){logger .o( 2, LogCategory.Ym, "Resuming interrupted query: creating temporary dataset" ) ;}
					// PrepareTempDestinationTable saves stage 6 and issues "bqretry|2", so the
					// next call falls into case 6 and re-runs the query into the new table.
					PrepareTempDestinationTable();
					break;
				case 6:
					if(logger != null){logger .o( 2, LogCategory.Ym, "Resuming interrupted query: re-executing with DestinationTable" ) ;}
					// Returning false lets the normal job path run with the restored
					// DestinationTable and blank JobId.
					ret = false;
					return ret;
				case 1:
					// this means the previous run was not completed - we need to pick up waiting for the results
					useStorageApi = StringUtils.Bv( Arguments.qV( "RetryUseStorageAPI" ), true) ;
					retryUnnestData = StringUtils.Bv( Arguments.qV( "RetryUnnestData" ), false) ;
					currentJobId = Arguments.qV ( "JobId" );
					if(logger != null){logger .o( 2, LogCategory.Ym, "Resuming interrupted query: waiting for job to complete" ) ;}
					WaitForJobResults( useStorageApi, retryUnnestData);
					break;
				case 4:
					//this means the job is done but we haven't started reading the results yet
					if(logger != null){logger .o( 2, LogCategory.Ym, "Resuming interrupted query: reading first page of job results" ) ;}
					Operation = new BigQueryGetQueryResults(  );
					break;
				case 2:
					//this means the previous run was not completed but we need to get a Storage API Session
					retryUnnestData = StringUtils.Bv( Arguments.qV( "RetryUnnestData" ), false) ;
					if(logger != null){logger .o( 2, LogCategory.Ym, "Resuming interrupted query: creating new Storage API session" ) ;}
					TryDirectRead( true, retryUnnestData);
					break;
				case 3:
					//  this means the Storage API session has already been created, and we're waiting to read data
					string sessionInfo = Arguments.qV( "RetrySessionInfo" );
					if(logger != null){logger .o( 2, LogCategory.Ym, "Resuming interrupted query: reading first page of Storage API session" ) ;}
					BindResultRows( null, sessionInfo );
					break;
			}
			ret = true;
		}
	}
	else
	{
		// "storage|" tokens continue a stream. Any other token is job page state, split into job
		// id, page token, region and row position.
		if( nextToken.StartsWith( "storage|" ) )
		{
			//for Storage API, rows@next -> storage|jobid|pos
			//storage|project.job.id.1|101
			//storage|project.job.id.1
			if(ResultReader == null)
			{
				int pageSize = StringUtils.Bs( Arguments.qV( "StoragePageSize" ), 10000 ); 
				ResumeStorageRead( nextToken, pageSize );
				ret = true;
			} 
			else
			{
				string[] tokenParts = StringUtils.la ( nextToken, '|');
				if ( tokenParts.Length != 3 ) throw new BigQueryException ( "GoogleBigQuery", "Invalid Storage API page token: " + nextToken );
				long pageNumber = StringUtils.BF ( tokenParts[ 2 ], 0 );
				bool hasMore ;
				try{
				// If the reader fails, the stored iterator is disposed before rethrowing, so a
				// later page request cannot pick up the broken reader.
				hasMore = ResultReader .YZ ( );}catch( System.Exception ){
					DisposeIterator();
					throw;
				}
				if( hasMore )
				{
					ContinueStorageRead ( tokenParts[ 1 ], pageNumber );
				}
				else
				{
					// No more rows: the reader is finished and no new token is issued, which ends
					// the paging.
					FinishStorageRead( );
				}

				ret = true;
			}
		}
		else
		{
			string[] tokenParts = StringUtils.lv ( nextToken, "|" );
			currentJobId = tokenParts[ 0 ];
			Arguments.dV( "jobId", currentJobId );
			Arguments.dV( "PageToken", tokenParts[ 1 ] );
			Arguments.dV ( "Region", tokenParts[ 2 ] );
			Arguments.dV( "RowPosition", tokenParts[ 3 ] );
			// False makes the caller fetch the next job result page with the restored job id and
			// page token.
			ret = false;
		}
	}
	return ret;
}

/// <summary>
/// With storage, TryDirectRead binds the rows itself, so Operation is cleared. Otherwise a
/// table-data list operation reads the first page, with MaxResults taken from PageSize.
/// </summary>
protected internal void PrepareFirstPageRequest ( bool useStorage, bool unnestData  )
{
	bool within = ! StringUtils.bJ ( Query.k().iu().D() );
	if( within ){
		Arguments.dV ( "DatasetId", Query.k().iu().D() );
	}
	Arguments.dV ( "MaxResults", Arguments.qV( "PageSize" ) );
	bool storage = useStorage ;
	if ( storage )
	{
		TryDirectRead( false, unnestData );
		Operation = null;
	}else{
		within = !StringUtils.bJ( Query.k().iu().G() );
		if( within ){
			Arguments.dV ( "DataProjectId", Query.k().iu().G() );
		}
		Operation = new ListTableDataOperation(  );
	}
	
}

/// <summary>
/// In async mode, MaxResults comes from StorageThreshold and ApiTimeout is "1000". A JobId that is
/// already present switches from submitting a new query job to fetching that job's results.
/// </summary>
protected internal void PrepareJobRequest( bool preferAsync)
{
	if(StringUtils.bJ( Arguments.qV( "Table" ) ))
	{
		Arguments.dV ( "Table", ConnectionRegistry.Br ( Query ) .v( ) );
	}
	bool useAsync = preferAsync;
	if ( useAsync )
	{
		Arguments.dV ( "ApiTimeout", "1000" );
		Arguments.dV ( "PreferAsync", "true" );
		Arguments.dV( "MaxResults", Arguments.qV( "StorageThreshold" ) );
	}else{
		Arguments.dV( "MaxResults", Arguments.qV( "PageSize" ) );
	}
	if( StringUtils.bJ( Arguments.qV( "JobId" ) ) )
	{
		Operation = new BigQueryQueryJob();
	}else{
		Operation = new BigQueryGetQueryResults();
	}
}

/// <summary>
/// Only sets up the job when no PageToken value is present. It then always hands over to
/// WaitForJobResults, which itself skips waiting when a page token exists.
/// </summary>
protected internal void ExecuteQueryJob(bool storageApi, bool unnestData )
{
				bool needsJob = StringUtils.bJ( Arguments.qV( "PageToken" ) );
				if ( needsJob )
				{
					bool isPassthrough = StringUtils.Bv( Arguments.qV( "QueryPassthrough" ), false );
					string destinationTable = Arguments.qV( "DestinationTable" );
					bool hasDestination = !StringUtils.bJ( destinationTable );
					string region;

					// Without passthrough or a destination table, the job was already run by the
					// earlier operation, so its id and region are read back from the arguments.
					if ( !isPassthrough && !hasDestination )
					{ /* MARK: Without Destination Table */
						currentJobId = Arguments.qV( "JobId" );
						region = Arguments.qV( "Region" );
					}
					else
					{/* MARK: With Destination Table */
						// Passthrough statements are sent as DML and go through the insert-job
						// path, just as destination-table queries do.
						if ( isPassthrough ) Arguments.dV( "IsDML", "true" );

						Arguments.dV( "Table", Arguments.qV( "DestinationTable" ) );

						ConfigRecord[] einfo = Context.dP( new BigQueryInsertJob(), Arguments );
						// Only the first returned record is used. A missing JobId is fatal because
						// every later step polls or reads by that id.
						if ( !StringUtils.bJ( einfo[ 0 ].qV( "JobId" ) ) )
						{
							currentJobId = einfo[ 0 ].qV( "JobId" );
						}
						else
						{
							throw new BigQueryException ( "GoogleBigQuerySysData", "No jobId returned from inserting job. Please check logs for more details." );
						}

						region = einfo[ 0 ].qV( "Region" );

						string jobState = einfo[ 0 ].qV( "status_state" );
						if ( StringHelper.I( jobState, "DONE" ) )
						{
							string Error_Reason = GetJobErrorReason( einfo[ 0 ] );
							
							if ( "responseTooLarge".Equals( Error_Reason ) )
							{
								// ShouldSwallowError either throws or returns true, so in practice
								// this return ends the method after saving the stage-5 retry and
								// issuing the retry token.
								PendingAction				 = "TooLarge";
								RequestJobId				 = currentJobId;
								Region				 = region;
								if ( ShouldSwallowError ( ) ) return;
							}else if( !StringUtils.bJ( Error_Reason ) ) { throw new BigQueryException ( "GoogleBigQuerySysData", "Job failure: " + Error_Reason + ":" + einfo[ 0 ].qV( "status_errorResult_message" ) ) ; }
						}
					}

					// Runs after the job is known, so that a job writing into an AWS or Azure
					// dataset can be cancelled before the exception.
					if ( hasDestination ) CheckDestinationTable( region, currentJobId );

					Arguments.dV( "jobId", currentJobId );

					if ( !StringUtils.bJ( region ) )
					{
						Arguments.dV( "region", region );
					}
				}
				WaitForJobResults( storageApi, unnestData);
}

/// <summary>
/// Polls the job until DONE, then either reports DML row counts or starts reading the results.
/// statementType starts as "SELECT" so that a continued page, which skips the wait and leaves _qres
/// null, goes to the read branch.
/// </summary>
protected internal void WaitForJobResults( bool storageApi, bool unnestData )
{
				string datasetProject = null;
				string datasetId = null;
				string tableId = null;
				string statementType = "SELECT";
				string jobState = null;
				ConfigRecord[] _qres = null;

				bool needsWait = StringUtils.bJ( Arguments.qV( "PageToken" ) );
				if ( needsWait )
				{
	/* MARK: Wait For BQ To Finish */
					// waiting
					RetrySettings retry = new RetrySettings ( 1 );
					retry.CaptureJobSettings( Arguments );
					retry.SetSetting ( "RetryUseStorageAPI", "" + storageApi ) ;
					retry.SetSetting ( "RetryUnnestData", "" + unnestData ) ;
					retry.SaveTo( Context );
					bool isDone = false;

					string jobId = Arguments.qV( "JobId" );
					string region = Arguments.qV( "Region" );
					// PollingInterval is in seconds and defaults to 15, so the pause is 15000 ms.
					// For example "5" gives 5000 ms.
					int pollInterval = StringUtils.Bs( Arguments.qV( "PollingInterval" ), 15 ) * 1000;
					while ( !isDone )
					{
						Connection .SZ( );
						_qres = Context.dP( new BigQueryGetJob(), Arguments );
						if ( _qres.Length > 0 && _qres[ 0 ] != null )
						{
							jobState = _qres[ 0 ].qV( "status_state" );
							if ( StringHelper.I( jobState, "DONE" ) )
							{
								string Error_Reason = GetJobErrorReason( _qres[ 0 ] );
								if ( StringUtils.bJ( Error_Reason ) ){
									// A finished query writes to a destination table, and these
									// ids are what the Storage API read needs.
									datasetProject = _qres[ 0 ].qV( "configuration_query_destinationTable_projectId" );
									datasetId = _qres[ 0 ].qV( "configuration_query_destinationTable_datasetId" );
									tableId = _qres[ 0 ].qV( "configuration_query_destinationTable_tableId" );
									statementType = _qres[ 0 ].qV( "statistics_query_statementType" );
									isDone = true;
								}else{
									if( "responseTooLarge".Equals ( Error_Reason ) )
									{
										PendingAction				 = "TooLarge";
										RequestJobId				 = jobId;
										Region				 = region;
										// As in ExecuteQueryJob, this path ends in a return or an
										// exception. The throw below is reached for other error
										// reasons.
										if ( ShouldSwallowError ( ) ) return;
									}
									throw new BigQueryException ( "GoogleBigQuerySysData", "Job failure: " + Error_Reason + ":" + _qres[ 0 ].qV( "status_errorResult_message" ) ) ;
								}
							}
							else
							{
								try
								{
									BigQueryCommand.Pause ( this, pollInterval );
								}catch( System.Exception ex ){ 
								throw new BigQueryException( "GoogleBigQuerySysData", "Polling interval interrupted: " + StringUtils.sA( ex ), ex );}
							}
						}
						else
						{
							throw new BigQueryException ( "GoogleBigQuerySysData", "Unable to get Job '" + jobId + "' from Google BigQuery." ) ;
						}
					}
				}
				// Statements that fail both comparisons are reported as a single response with
				// affected rows instead of result rows.
				if( !( StringUtils.BY( statementType, "select" ) || StringUtils.BY ( statementType, "script" ) ) ){
					UsesJobInsert = true;
					ConfigRecord response = Context.YM( );
					// Sums the three DML counts, each defaulting to 0. For example 2 updated, 0
					// deleted and 5 inserted gives affectedrows 7.
					int affectedrows = StringUtils.Bs( _qres[ 0 ].qV( "statistics_query_dmlstats_updatedrowcount" ), 0 ) + StringUtils.Bs( _qres[ 0 ].qV( "statistics_query_dmlstats_deletedrowcount" ), 0 ) + StringUtils.Bs( _qres[ 0 ].qV( "statistics_query_dmlstats_insertedrowcount" ), 0 ) ;
					response.dV ( "affectedrows", StringUtils.hW ( affectedrows ) );
					ProcessResponse ( response );
				}else{
					/* MARK: With Destination Table */
					bool started = false;
					if( storageApi )
					{
						Arguments.dV( "DataProjectId", datasetProject );
						Arguments.dV( "DatasetId", datasetId );
						Arguments.dV( "TableId", tableId );
						ConfigRecord _q = Context.YM();
						StringUtils.Wk( Arguments, _q, true );
						_q.dV( "CatalogName", datasetProject );
						_q.dV( "SchemaName", datasetId );
						_q.dV( "TableName", tableId );
						// The destination table's schema is fetched and recorded with the
						// partition column names kept, before the Storage API read starts.
						ConfigRecord[] _qsch = Context.dP( new BigQuerySchemaWriter(), _q ); /* MARK: Get Table Schema */
						SetFieldSchemaMeta( null, _qsch, true );

						started = TryDirectRead ( true, unnestData );
					}
					// Reached when the Storage API is off, or when TryDirectRead found an
					// unsupported storage format. Stage 4 is saved so that a rerun goes straight
					// to reading result pages.
					if( !started )
					{
						Arguments.dV( "MaxResults", Arguments.qV( "PageSize" ) ) ;
						RetrySettings resultRetry = new RetrySettings ( 4 );
						resultRetry.CaptureJobSettings( Arguments );
						resultRetry.CaptureString ( Arguments, "MaxResults" );
						resultRetry.SaveTo( Context );
						Operation = new BigQueryGetQueryResults(  );
					}
				}
}

/// <summary>
/// Returns false only when the table's storage format is not supported, which lets callers fall
/// back to result pages. Other failures are rethrown.
/// </summary>
protected internal bool TryDirectRead( bool fromJobResults, bool unnestData )
{
				DatasetReference tableRef;
				bool isFromJob = fromJobResults;
				if ( !isFromJob )
				{
					tableRef = Query.G().iu();
					if( !StringUtils.bJ ( tableRef.G() ) ){
						Arguments.dV( "DataProjectId", tableRef.G() );
					}
				}

				if ( StringUtils.bJ( Arguments.qV( "DirectReadMode" ) ) )
				{
					// DirectReadMode is only derived when the caller did not give one. It is true
					// when unnesting, or when no job has been tracked.
					bool directRead = unnestData || StringUtils.bJ ( currentJobId ) || StringUtils.BY( currentJobId, "noJob" );
					Arguments.dV( "DirectReadMode", directRead ? "true" : "false" );
				}

				ConfigRecord[] _session_info = null;
				if ( fromJobResults )
				{
					// Stage 2 is saved before the session is requested, so a failure here resumes
					// at TryResumeJob case 2 and requests a new session.
					RetrySettings retry = new RetrySettings ( 2 );
					retry.CaptureJobSettings( Arguments );
					retry.CaptureString( Arguments, "DirectReadMode" );
					retry.CaptureString ( Arguments, "DatasetId" );
					retry.CaptureString ( Arguments, "TableId" );
					retry.SetSetting ( "RetryUnnestData", "" + unnestData ) ;
					retry.SaveTo( Context );
				}

				try{
				_session_info = Context.dP( new NoOpJob(), Arguments );
				}catch(BigQueryException ex){
					if( StringUtils.sA ( ex ).Contains ( "the table has a storage format that is not supported") )
					{
						return false;
					}else throw ;
				}
				BindResultRows( _session_info, null);
				
				return true;
}

/// <summary>
/// Takes either fresh session records, which it encodes, or a saved encoding, which it decodes.
/// Both forms end up as the same record list, and the encoding is saved as stage 3.
/// </summary>
protected internal void BindResultRows ( ConfigRecord[] sessions, string encoded  )
{
	//One case sends a Storage API response object (meaning that it is new and needs to be saved), the other case sends the information that was encoded
	bool isNew = sessions != null;
	if(!isNew){
	     string[] _rsess = StringUtils.Y( encoded, false, "\u0000", false );
		 sessions = new ConfigRecord[ _rsess.Length ];
		 for ( int i = 0; i < _rsess.Length; i++ )
		 {
			ConfigRecord record = Context.YM();
			string[] entries = StringUtils.Y( _rsess[i], false, "\u0001", false ) ;
			foreach(string r in entries ){
				string[] pair = StringUtils.Y( r, false, "\u0002", false );
				record.dV ( pair[ 0 ], pair[ 1 ] );
			}
			sessions[ i ] = record;		 
		 }
	}else{
		IndentBuilder builder = new IndentBuilder();
		for ( int i = 0; i < sessions.Length; i++ )
		{
			if( i > 0 ) builder.YH( "\u0000" );
			bool first = true;
			foreach(string r in sessions[i].Yl() ){
				if( !first ) builder.YH( "\u0001" );
				first=false;
				string Value = StringUtils.BP ( sessions[ i ].qV( r ), "" );
				builder .YH ( r ) .YH( "\u0002" ) .YH( Value ) ;
			}
		}
		encoded = builder.ToString( );
	}
	int index = 0;
	// Records before the first one whose "@isschema" value passes the bJ check are handed to the
	// Context one by one. The record where the loop stops supplies the stream to read.
	for( ; index < sessions.Length; index++ ){
		if(StringUtils.bJ( sessions[ index ].qV( "@isschema" )))
		{
			break;
		}
		Context .Yu() .Yw ( sessions[ index ] ) ;
		Context .YF ( );
	}
	
	RetrySettings retry= new RetrySettings ( 3 );
	retry.CaptureJobSettings( Arguments );
	retry.SetSetting ( "RetrySessionInfo", encoded ) ;
	retry.SaveTo( Context );
	if(index < sessions.Length ){
		string streamName = sessions[ index ].qV( "StorageStreamName" );
		Arguments.dV( "StorageStreamName", streamName );
		Arguments.dV( "StartingRow", "0" );
		retry.CaptureString ( Arguments, "StorageStreamName" );
		retry.CaptureString ( Arguments, "StorageStreamName" );
		// Only that single stream is read here, from row 0, and ContinueStorageRead issues the
		// token for the next page.
		StartStorageIterator( new BigQueryStreamReader() );

		ContinueStorageRead( streamName, 0 );
	}
	// Cleared because rows now come from the storage iterator and not from an operation.
	Operation = null;
}

private void PrepareTempDestinationTable(  )
{
	// Region defaults to "US". Legacy SQL joins project and dataset with ":", standard SQL with
	// ".". For example "p:ds.t" versus "p.ds.t".
	string region	 = StringUtils.BP ( Arguments.qV( "Region" ), "US" );
	string projectId	 = Arguments.qV ( "DataProjectId" ) ;
	string datasetId	 = BigQueryCommand.CreateTempTable( Context, Arguments, projectId, region, true );
	string tableName	 = BigQueryCommand.GetTempTableName( Arguments, null );
	
	string destination = projectId + ( useLegacySql ? ":" : "." ) + datasetId + "." + tableName;
	RetrySettings retry = new RetrySettings ( 6 ) ;
	retry.CaptureJobSettings( Arguments ) ;
	retry.SetSetting ( "DestinationTable", destination ) ;
	// JobId is blanked so that replaying stage 6 submits a new job writing to the temporary table
	// instead of re-reading the failed job.
	retry.SetSetting ( "JobId", "" ) ;
	retry.SaveTo( Context ) ;
	pageProvider .Rl ( "bqretry|2" );
}

/// <summary>
/// Turns a pending action into a saved retry stage plus a "bqretry|" token, and returns true. An
/// unknown action throws.
/// </summary>
protected internal override bool ShouldSwallowError( )
{
	string action;
	
	if( PendingAction.Equals( "WaitForJob" ) )
	{
		RetrySettings retry = new RetrySettings ( 1 );
		retry.CaptureJobSettings( Arguments );
		retry.SetSetting ( "RetryUseStorageAPI", "" + useStorageApi ) ;
		retry.SetSetting ( "RetryUnnestData", "" + retryUnnestData ) ;
		retry.SetSetting ( "JobId", RequestJobId ) ;
		retry.SetSetting ( "Region", Region ) ;

		action = "bqretry|3";
		// Runs before SaveTo, so a job in an AWS or Azure region throws without leaving a stage-1
		// record behind.
		CheckDestinationTable ( Region, RequestJobId );
		retry.SaveTo( Context );
	}
	else if( PendingAction.Equals( "TooLarge" ) )
	{
		// Recovery from responseTooLarge needs both a query type that allows a destination table
		// and AllowLargeResultSets, which defaults to false.
		if ( !AllowsDestinationTable( ) ) throw new BigQueryException( "GoogleBigQuery", "Query type does not support destination table. Cannot continue after responseTooLarge error." ) ;
		bool allowLargeResults = StringUtils.Bv ( Arguments.qV ( "AllowLargeResultSets" ), false ) ;
		if ( !allowLargeResults ) throw new BigQueryException( "GoogleBigQuery", "AllowLargeResultSets must be enabled to automatically create a destination table. Cannot continue after responseTooLarge error." ) ;
		RetrySettings retry = new RetrySettings ( 5 );
		retry.CaptureJobSettings( Arguments );
		retry.SetSetting ( "Region", Region ) ;
		retry.SaveTo( Context );
		action = "bqretry|1";
	}
	else
	{
		throw new BigQueryException( "GoogleBigQuery", "Invalid async action requested: " + PendingAction ) ;
	}

	pageProvider .Rl ( action );
				return true;
}

/// <summary>
/// Subclasses can override this to refuse responseTooLarge recovery for query types that cannot
/// write to a destination table.
/// </summary>
protected internal virtual bool AllowsDestinationTable( ){
	bool retVal = true;
	return retVal;
}

/// <summary>
/// Picks up the reader that StartStorageIterator stored under the same iterator id. Without stored
/// state, ResultReader is left as it was.
/// </summary>
protected internal void RestoreIterator()
{
	 StateStore store = (StateStore)Context .qM( "statestore" );
	 string iteratorId = DbTypeMapper.t( Context, Arguments ) ;
	 Arguments.dV( "iteratorid", iteratorId );
	 IteratorState state = (IteratorState)(object)store .BZ( iteratorId );
	 bool exists = state != null;
	 if( exists ) {
	 	ResultReader = state.Q;
	 }
}

/// <summary>
/// Opens and configures a reader, with Timeout defaulting to 60, and stores it under "iteratorid"
/// so that later page requests can restore it.
/// </summary>
protected internal void StartStorageIterator( IBigQueryActivity activity )
{
	ResultReader = Context.dS ( activity, Arguments );
	ResultReader.Yd( 1 );
	int timeout = StringUtils.Bs ( Arguments.qV( "Timeout" ), 60 );
	ResultReader.Yo( timeout );
	ResultReader.YB( 2 );

	StateStore store = (StateStore)Context .qM( "statestore" );
	IteratorState state = new IteratorState();
	state.Q = ResultReader;
	store .aq ( Arguments.qV( "iteratorid" ), state );

	ValueFormatter = ( PageBuffer )Context .qM ( "QueryPageBuffer" ) ;
	bool ready = ValueFormatter.X();
	if( !ready ) {
		// The page buffer is sized as page size times field count. For example 10000 rows and 5
		// fields give 50000.
		int StoragePageSize = StringUtils.Bs( Arguments.qV( "StoragePageSize" ), 10000) ;
		string[] fields = StringUtils.kT ( Arguments, "fieldschemameta" ) ;
		ValueFormatter.aM ( StoragePageSize * fields.Length, fields ) ;
	}
	Context .da ( "QueryPageBuffer", ValueFormatter );
}

/// <summary>
/// Reads one more page when there is one, and issues "storage|stream|n+1". Starting at page 0 gives
/// token "storage|s|1", and resuming from it sets StartingRow to 1 × pageSize.
/// </summary>
protected internal void ContinueStorageRead ( string streamName, long pageNumber  )
{
	bool hasMore;
	try{
	hasMore = ResultReader .YZ ( ) ;} catch( System.Exception ){
		DisposeIterator();
		throw;
	}
	if( hasMore )
	{
		try{
		ResultReader .gw ( );}catch( System.Exception ){
			DisposeIterator();
			throw;
		}
		pageNumber+=1;
		Context .YF();
		string rp = "storage|"+streamName+"|"+pageNumber;
		pageProvider .Rl( rp );
	}
}

protected internal void FinishStorageRead(  )
{
	ResultReader.gR ( );
}

/// <summary>
/// Recomputes the iterator id in the same way RestoreIterator does, ignores failures while
/// finishing the stored reader, and then passes the id to dw in every case.
/// </summary>
protected internal void DisposeIterator( )
{
			StateStore store = (StateStore)Context .qM( "statestore" );
			string iteratorId = DbTypeMapper.t( Context, Arguments ) ;
			Arguments.dV( "iteratorid", iteratorId );
			IteratorState state = (IteratorState)(object)store .BZ( iteratorId );
			bool exists = state != null;
			if( exists ) {
				try{
				state.Q.gR ( );} catch(System.Exception){}
			}
			store .dw ( iteratorId );
}

/// <summary>
/// StartingRow is pageSize × pageNumber. For example page 3 with a page size of 10000 starts at row
/// 30000, and that read then issues the token for page 4.
/// </summary>
protected internal void ResumeStorageRead( string nextToken, int pageSize  )
{ // storage|jobid|11
        //storage|projectid.dataset.tableid|456
            string[] tokenParts = StringUtils.la ( nextToken, '|' );
            if ( tokenParts.Length != 3 ) throw new BigQueryException ( "GoogleBigQuery", "Invalid Storage API page token: " + nextToken );
			
			long pageNumber = StringUtils.BF( tokenParts[ 2 ], 0);
			long page = pageSize*pageNumber;
			Arguments.dV( "StorageStreamName", tokenParts[ 1 ] );
			Arguments.dV ( "StartingRow", "" + page );

			StartStorageIterator( new BigQueryStreamReader() );
			ContinueStorageRead( tokenParts[ 1 ], pageNumber );
}

/// <summary>
/// Rebuilds the five schema lists from either columns or records. Columns win when they are
/// non-null, and records must then be non-null.
/// </summary>
protected internal void SetFieldSchemaMeta( ColumnRecord[] columns, ConfigRecord[] records, bool keepPartitionNames)
{
				this .Arguments.qZ( "FieldSchemaMeta" );
				this .Arguments.qZ( "TypeSchemaMeta" );
				this .Arguments.qZ( "ModeSchemaMeta" );
				this .Arguments.qZ( "NestedSchemaMeta" );
				this .Arguments.qZ( "ArraySchemaMeta" );
				bool hasColumns = columns != null;
				int count = 0;
				if ( hasColumns )
				{
					count = columns.Length;
				}
				else
				{
				    count = records.Length;
				}
			for ( int i = 0; i < count; i ++ )
			{
				ColumnRecord column = hasColumns ? columns[ i ] : null;
				ConfigRecord record = hasColumns ? null : records[ i ];
				string name = hasColumns ? column.Q() : record.qV( "ColumnName" ) ;

				// The job-results path passes true. Other callers get _PARTITIONTIME and
				// _PARTITIONDATE renamed.
				if ( !keepPartitionNames )
				{
					if ( name.Equals( "_PARTITIONTIME" ) )
					{
						name = "_evdefen_PartitionTime";
					}
					else if ( name.Equals( "_PARTITIONDATE" ) )
					{
						name = "_evdefen_PartitionDate";
					}
				}
				
				Arguments.de( "FieldSchemaMeta", name );
				
				string dataType = hasColumns ? column.iK( "other:dataType" ) : record.qV( "other:dataType" );
				Arguments.de ( "TypeSchemaMeta", dataType ) ;
				
				string mode = hasColumns ? column.iK( "other:mode" ) : record.qV( "other:mode" );
				Arguments.de ( "ModeSchemaMeta", StringUtils.BP( mode, "" ) ) ; 
				
				string nested = hasColumns ? column.iK( "other:nestedschema" ) : record.qV( "other:nestedschema" );
				// A null nested schema is stored as "" so that the entries in every list stay
				// aligned by field index.
				if (nested == null )
				{
					nested = "";
				}
				Arguments.de ( "NestedSchemaMeta", nested ) ;
				
				string ancestors = hasColumns ? column.iK( "other:arrayAncestors" ) : record.qV( "other:arrayAncestors" );
				if ( !StringUtils.bJ( ancestors ) )
				{ //a nested element may have multiple array ancestors.
					// An element can have several array ancestors separated by ";", and each one
					// becomes its own entry.
					string[] ancestorList = StringUtils.lv( ancestors, ";" );
					foreach ( string ancestor in ancestorList )
					{
						Arguments.dV ( "ArraySchemaMeta#", ancestor );
					}
				}
			}

}

        /// <summary>
        /// "noJob" marks that no job has been tracked. CheckDestinationTable and TryDirectRead test
        /// for this value.
        /// </summary>
        protected internal string currentJobId = "noJob" ;
    }
}
