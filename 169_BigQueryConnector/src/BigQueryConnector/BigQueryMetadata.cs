/*
 * Holds a fixed catalogue of XML script definitions for a BigQuery schema, keyed by upper-case
 * file names such as DATASETS.RSD or CANCELJOB.RSB, plus a list of rows describing its four views.
 * The static constructor fills two static maps once, before any instance exists: first the tables
 * map through LoadTableLists, then the schemas map with one inner map of script texts. Callers get
 * an instance from CreateFor or GetGoogleBigQuery, which upper-case the schema name and, when it
 * is known, set the instance's tableMap and tableList from the static entries. Lookups then go
 * through GetScript or HasScript by file name, GetAllScripts for an array of the map's texts, and
 * GetViewRows for the view rows.
 */
using System;
using System.Collections.Generic;

namespace BigQueryConnector {
  /// <summary>
  /// An instance holds only two references, tableMap and tableList. The private constructor means
  /// outside code gets one only through CreateFor or GetGoogleBigQuery.
  /// </summary>
  internal class BigQueryMetadata {
    /// <summary>
    /// Static outer map keyed by upper-cased schema name. Each value is an inner map from
    /// upper-case script file name to the full XML script text. The static constructor fills it,
    /// and IsRegistered and CreateFor read it.
    /// </summary>
    private static NameMap<string, NameMap<string, string>> schemas = new NameMap<string, NameMap<string, string>>();
    /// <summary>
    /// Static map from upper-cased schema name to that schema's view rows. LoadTableLists fills it
    /// before any script entry is made, and CreateFor reads it under the same key as schemas, so
    /// both maps must use the same key for a schema to get scripts and rows.
    /// </summary>
    private static NameMap<string, List<string[]>> tables       = new NameMap<string, List<string[]>>();

    /// <summary>
    /// Per-instance default is an empty map. It is kept when CreateFor gets an unknown schema name,
    /// so GetScript then returns null for every file instead of failing.
    /// </summary>
    private NameMap<string, string> tableMap = new NameMap<string, string>();
    /// <summary>
    /// Per-instance default is an empty ConditionBatch, which is assignable to
    /// List&lt;string[]&gt;. It stays empty for unknown schemas, so GetViewRows returns an empty
    /// list rather than null.
    /// </summary>
    private List<string[]> tableList     = new ConditionBatch<string[]>();

    /// <summary>
    /// Private so that instances come only from CreateFor, which sets up tableMap and tableList.
    /// The instance field initializers give the empty defaults here.
    /// </summary>
    private BigQueryMetadata() {
    }

    /// <summary>
    /// Runs once before the type's first use. C# runs the static field initializers before this
    /// body, so schemas and tables already exist when LoadTableLists is called.
    /// </summary>
    static BigQueryMetadata() {
      // Table lists are set up first, and both maps are complete before the constructor returns,
      // so any later CreateFor call sees the whole schema.
      BigQueryMetadata.LoadTableLists();

      // GoogleBigQuery
      NameMap<string, string> GoogleBigQuery = new NameMap<string, string>();
      // The key is upper-cased with ToUpper, as in IsRegistered and CreateFor. For example,
      // CreateFor("googlebigquery") and CreateFor("GoogleBigQuery") both look up GOOGLEBIGQUERY.
      // The inner map object is handed over before any script entry is given to it, and every
      // entry below goes to that same object.
      BigQueryMetadata.schemas.X("GoogleBigQuery".ToUpper(), GoogleBigQuery);

      #region Datasets
      // Each script entry pairs an upper-case file name with XML text. Names ending in .RSD
      // describe tables and views. This one declares a read-only view whose api:info lists its
      // columns, with Id as the key. Its GET block sets Operation to googlebigqueryDatasetsList
      // and then pushes to the shared core op. The title and desc match the Datasets row in the
      // view list.
      GoogleBigQuery.X("DATASETS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Datasets\" desc=\"Lists all the accessible datasets for a given project.\" other:isview=\"true\" other:schema=\"Google BigQuery\"><attr name=\"Id\" key=\"true\" readonly=\"true\" xs:type=\"string\" desc=\"The fully qualified, unique, opaque Id of the dataset.\" /><attr name=\"Kind\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"The resource type.\" /><attr name=\"FriendlyName\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"A descriptive name for the dataset\" /><attr name=\"DatasetReference_ProjectId\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"A unique reference to the container project.\" /><attr name=\"DatasetReference_DatasetId\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"A unique reference to the dataset, without the project name.\" /></api:info><api:script method=\"GET\"><api:set attr=\"Operation\" value=\"googlebigqueryDatasetsList\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script></api:script>");
      #endregion

      #region PartitionsList
      // Follows the Datasets pattern with its own columns and Operation value. Kind is documented
      // as DATE, RANGE or INGESTION, and RequireFilter is the only boolean column.
      GoogleBigQuery.X("PARTITIONSLIST.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"PartitionsList\" desc=\"Lists the partitioning definitions for tables\" other:isview=\"true\" other:schema=\"Google BigQuery\"><attr name=\"Id\" key=\"true\" readonly=\"true\" xs:type=\"string\" desc=\"A unique identifier for the partition.\" /><attr name=\"ProjectId\" readonly=\"true\" xs:type=\"string\" desc=\"The project that the table belongs to.\" /><attr name=\"DatasetId\" readonly=\"true\" xs:type=\"string\" desc=\"The dataset that the table belongs to.\" /><attr name=\"TableName\" readonly=\"true\" xs:type=\"string\" desc=\"The name of the table.\" /><attr name=\"ColumnName\" readonly=\"true\" xs:type=\"string\" desc=\"The name of the column used for partitioning.\" /><attr name=\"ColumnType\" readonly=\"true\" xs:type=\"string\" desc=\"The type of the partitioning column.\" /><attr name=\"Kind\" readonly=\"true\" xs:type=\"string\" desc=\"The type of partitioning used by the table. One of DATE, RANGE or INGESTION.\" /><attr name=\"RequireFilter\" readonly=\"true\" xs:type=\"boolean\" desc=\"Whether a filter on the partition column is required to query the table.\" /></api:info><api:script method=\"GET\"><api:set attr=\"Operation\" value=\"googlebigqueryPartitionsList\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script></api:script>");
      #endregion

      #region PartitionsValues
      // No column here carries key="true". RangeLow and RangeHigh are typed as strings because,
      // per their descriptions, they hold an integer for RANGE partitions and a date otherwise.
      GoogleBigQuery.X("PARTITIONSVALUES.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"PartitionsValues\" desc=\"Lists the partitioning ranges for tables\" other:isview=\"true\" other:schema=\"Google BigQuery\"><attr name=\"Id\" readonly=\"true\" xs:type=\"string\" desc=\"A unique identifier for the partition.\" /><attr name=\"RangeLow\" readonly=\"true\" xs:type=\"string\" desc=\"The lowest value of the partition column. Either an integer when Kind is RANGE, or a date otherwise.\" /><attr name=\"RangeHigh\" readonly=\"true\" xs:type=\"string\" desc=\"The highest value of the partition column. Either an integer when Kind is RANGE, or a date otherwise.\" /><attr name=\"RangeInterval\" readonly=\"true\" xs:type=\"string\" desc=\"The range of values which are included in each partition. Only valid when Kind is RANGE\" /><attr name=\"DateResolution\" readonly=\"true\" xs:type=\"string\" desc=\"How much of the date is significant to a TIME or INGESTION partition column. One of DAY, HOUR, MONTH or YEAR.\" /></api:info><api:script method=\"GET\"><api:set attr=\"Operation\" value=\"googlebigqueryPartitionsValues\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script></api:script>");
      #endregion

      #region Projects
      // The Operation value googlebigqueryProjectsList does not echo the file name. GetScript
      // finds this entry only by the PROJECTS.RSD key.
      GoogleBigQuery.X("PROJECTS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Projects\" desc=\"Lists all the projects for the authorized user.\" other:isview=\"true\" other:schema=\"Google BigQuery\"><attr name=\"Id\" key=\"true\" readonly=\"true\" xs:type=\"string\" desc=\"The unique identifier of the Project\" /><attr name=\"Kind\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"The resource type.\" /><attr name=\"FriendlyName\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"A descriptive name for the project.\" /><attr name=\"NumericId\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"The numeric Id of the project.\" /><attr name=\"ProjectReference_ProjectId\" required=\"false\" readonly=\"true\" xs:type=\"string\" desc=\"A unique reference to the project.\" /></api:info><api:script method=\"GET\"><api:set attr=\"Operation\" value=\"googlebigqueryProjectsList\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script></api:script>");
      #endregion

      #region sys_call
      // These system entries mostly declare wildcard ("*") inputs and outputs instead of fixed
      // columns. They push straight to their own op without setting Operation.
      GoogleBigQuery.X("SYS_CALL.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_call\" desc=\"This is a system table which allows you call a stored procedure. Normally you do not use this table directly.\"><input name=\"*\" desc=\"The query we want to execute.\" /><output name=\"*\" desc=\"The query result.\" /></api:info><api:push op=\"googlebigqueryadoSysCall\" /></api:script>");
      #endregion

      #region sys_catalogs
      // In the naming used by these entries, projects are listed as catalogs, while sys_schemas
      // below lists datasets as schemas.
      GoogleBigQuery.X("SYS_CATALOGS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_catalogs\" desc=\"Lists the projects in the account.\"><input name=\"*\" /><output name=\"*\" /></api:info><api:push op=\"googlebigqueryadoSysCatalogs\" /></api:script>");
      #endregion

      #region Sys_Connect
      // Sys_Connect declares no inputs or outputs. Its only step is the push to the
      // connection-test op.
      GoogleBigQuery.X("SYS_CONNECT.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Sys_Connect\" desc=\"This is a system table that allows you to test a connection.\"></api:info><api:push op=\"googlebigqueryadoTestConnection\" /></api:script>");
      #endregion

      #region sys_data
      // Has one block per method: GET, MERGE, POST and DELETE set the action attribute to Get,
      // Merge, Post or Delete, then push to the same googlebigqueryadoSysData op. The action value
      // is the only thing that tells the four requests apart.
      GoogleBigQuery.X("SYS_DATA.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_data\" desc=\"This is a system table that provides data from the specified BigQuery table. Normally you do not use this table directly. It is used when you access data from custom lists.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /></api:info><api:script method=\"GET\"><api:set attr=\"action\" value=\"Get\" /><api:push op=\"googlebigqueryadoSysData\" /></api:script><api:script method=\"MERGE\"><api:set attr=\"action\" value=\"Merge\" /><api:push op=\"googlebigqueryadoSysData\" /></api:script><api:script method=\"POST\"><api:set attr=\"action\" value=\"Post\" /><api:push op=\"googlebigqueryadoSysData\" /></api:script><api:script method=\"DELETE\"><api:set attr=\"action\" value=\"Delete\" /><api:push op=\"googlebigqueryadoSysData\" /></api:script></api:script>");
      #endregion

      #region Sys_Indexes
      // Uses the rsb prefix in place of api and the description attribute in place of desc. Its
      // push goes to coreListIndexes, with TableName as the input that picks the table.
      GoogleBigQuery.X("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
      #endregion

      #region sys_schemas
      // Datasets act as schemas here, pairing with sys_catalogs, which lists projects.
      GoogleBigQuery.X("SYS_SCHEMAS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_schemas\" desc=\"Lists the datasets for the specified project.\"><input name=\"*\" /><output name=\"*\" /></api:info><api:push op=\"googlebigqueryadoSysSchemas\" /></api:script>");
      #endregion

      #region sys_procedureparameters
      // The key SYS_SPPARAMS.RSD differs from the title sys_procedureparameters. Callers must pass
      // the key to GetScript, because lookup never uses the title.
      GoogleBigQuery.X("SYS_SPPARAMS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_procedureparameters\" desc=\"Lists the procedures parameters in the account.\"><input name=\"*\" /><output name=\"*\" /></api:info><api:push op=\"googlebigqueryadoSysProcedureParameters\" /></api:script>");
      #endregion

      #region sys_procedures
      // Keyed as SYS_SPS.RSD but titled sys_procedures, so only the key finds it.
      GoogleBigQuery.X("SYS_SPS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_procedures\" desc=\"Lists the procedures in the account.\"><input name=\"*\" /><output name=\"*\" /></api:info><api:push op=\"googlebigqueryadoSysProcedures\" /></api:script>");
      #endregion

      #region sys_tablecolumns
      // Declares fixed output columns ColumnName, IsKey, DataTypeName, IsReadOnly and Description,
      // with IsKey and IsReadOnly typed boolean. A wildcard input takes the filter arguments.
      GoogleBigQuery.X("SYS_TABLECOLUMNS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_tablecolumns\" desc=\"This is a system table that lists the metadata of the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" xs:type=\"boolean\" desc=\"Whether or not the column is a key.\" /><attr name=\"DataTypeName\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" xs:type=\"boolean\" desc=\"Whether or not the column is read-only.\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"*\" desc=\"\" /></api:info><api:push op=\"googlebigqueryadoSysTableColumns\" /></api:script>");
      #endregion

      #region sys_tables
      // Splits by method into four ops: GET lists tables, POST creates, MERGE alters and DELETE
      // drops. Table definition changes all go through this one entry.
      GoogleBigQuery.X("SYS_TABLES.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_tables\" desc=\"Lists the tables for the specified project and dataset.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><input name=\"*\" desc=\"\" /></api:info><api:script method=\"GET\"><api:push op=\"googlebigqueryadoSysTables\" /></api:script><api:script method=\"POST\"><api:push op=\"googlebigqueryadoCreateTable\" /></api:script><api:script method=\"MERGE\"><api:push op=\"googlebigqueryadoAlterTable\" /></api:script><api:script method=\"DELETE\"><api:push op=\"googlebigqueryadoDropTable\" /></api:script></api:script>");
      #endregion

      #region CancelJob
      // Names ending in .RSB describe stored procedures and carry other:storedproceduretype. This
      // one requires JobId and takes an optional Region. It sets Operation to
      // googlebigqueryJobsCancel and pushes to the same core op as the views. Its output columns
      // are the same job fields GetJob returns.
      GoogleBigQuery.X("CANCELJOB.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CancelJob\" desc=\"Cancels a running BigQuery job.\" other:storedproceduretype=\"Action\"><input name=\"JobId\" required=\"true\" desc=\"The Id of the job you wish to cancel.\" /><input name=\"Region\" desc=\"The region where the job is executing. Not required if the job is a US or EU region.\" /><output name=\"JobId\" desc=\"The JobId of the cancelled Job.\" /><output name=\"Region\" desc=\"The region where the job was executing.\" /><output name=\"Configuration_query_query\" desc=\"The query of the cancelled job.\" /><output name=\"Configuration_query_destinationTable_tableId\" desc=\"The destination table tableId of the cancelled job.\" /><output name=\"Configuration_query_destinationTable_projectId\" desc=\"The destination table projectId of the newly inserted job.\" /><output name=\"Configuration_query_destinationTable_datasetId\" desc=\"The destination table datasetId of the newly inserted job.\" /><output name=\"Status_State\" desc=\"Running state of the job.\" /><output name=\"Status_errorResult_reason\" desc=\"A short error code that summarizes the error.\" /><output name=\"Status_errorResult_message\" desc=\"A human-readable description of the error.\" /></api:info><api:set attr=\"Operation\" value=\"googlebigqueryJobsCancel\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script>");
      #endregion

      #region CreateSchema
      // This is the one entry that nests api:push inside api:call, here to coreCreateSchema. Its
      // inputs give three outlets in order: FileName first, FileStream when no FileName is given,
      // and base64 FileData in the output when neither is given.
      GoogleBigQuery.X("CREATESCHEMA.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\" other:storedproceduretype=\"CreateSchema\"><input name=\"TableName\" required=\"True\" desc=\"The name of the table or view.\" /><input name=\"FileName\" desc=\"The full file path and name of the schema to generate. Ex: 'C:\\\\Users\\\\User\\\\Desktop\\\\GoogleBigQuery\\\\table.rsd'\" /><input name=\"FileStream\" streamoutput=\"true\" desc=\"Stream to write the schema to. Only used if FileName is not provided.\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /><output name=\"FileData\" desc=\"The content of the schema encoded as base64. Only returned if FileName and FileStream are not provided.\" /></api:info><api:call op=\"coreCreateSchema\"><api:push /></api:call></api:script>");
      #endregion

      #region DeleteTable
      // TableId may be a bare name, with project and dataset taken from the connection properties.
      // It may also take the form projectId:datasetId.TableId to override both. Success reports
      // the outcome; the description says failure raises an exception.
      GoogleBigQuery.X("DELETETABLE.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"DeleteTable\" desc=\"Deletes the specified table from Google BigQuery.\" other:storedproceduretype=\"Action\"><input name=\"TableId\" desc=\"TableId of the table you wish to delete. ProjectId and DatasetId can come from connection properties, or to override them, the format projectId:datasetId.TableId.\" /><output name=\"Success\" desc=\"Returns true if operation is successful, else an exception is returned.\" /></api:info><api:set attr=\"Operation\" value=\"googlebigqueryTablesDelete\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script>");
      #endregion

      #region GetJob
      // Shares CancelJob's inputs and output columns and differs only in the Operation value
      // googlebigqueryJobsGet.
      GoogleBigQuery.X("GETJOB.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"GetJob\" desc=\"Retrieves the configuration information and execution state for an existing job\" other:storedproceduretype=\"Action\"><input name=\"JobId\" required=\"true\" desc=\"The Id of the job you wish to return.\" /><input name=\"Region\" desc=\"The region where the job is executing. Not required if the job is a US or EU region.\" /><output name=\"JobId\" desc=\"The JobId of the newly insert Job.\" /><output name=\"Region\" desc=\"The region where the job is executing.\" /><output name=\"Configuration_query_query\" desc=\"The query of the newly inserted Job.\" /><output name=\"Configuration_query_destinationTable_tableId\" desc=\"The destination table tableId of the newly inserted Job.\" /><output name=\"Configuration_query_destinationTable_projectId\" desc=\"The destination table projectId of the newly inserted Job.\" /><output name=\"Configuration_query_destinationTable_datasetId\" desc=\"The destination table datasetId of the newly inserted Job.\" /><output name=\"Status_State\" desc=\"Running state of the job.\" /><output name=\"Status_errorResult_reason\" desc=\"A short error code that summarizes the error.\" /><output name=\"Status_errorResult_message\" desc=\"A human-readable description of the error.\" /></api:info><api:set attr=\"Operation\" value=\"googlebigqueryJobsGet\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script>");
      #endregion

      #region GetOAuthAccessToken
      // Token request: sets grant_type to CODE and Operation to googleauthGetOAuthAccessToken,
      // then pushes to the OAuth op. RefreshOAuthAccessToken reuses the same Operation and op with
      // grant_type REFRESH, so that one attribute picks code exchange or refresh. AuthMode
      // defaults to WEB, and Verifier applies to WEB mode only.
      GoogleBigQuery.X("GETOAUTHACCESSTOKEN.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Get OAuth Access Token\" desc=\"Obtains the OAuth access token to be used for authentication with various Google services.\" other:storedproceduretype=\"OAuth\"><input name=\"AuthMode\" required=\"true\" values=\"APP, WEB\" default=\"WEB\" desc=\"The type of authentication mode to use.\" /><input name=\"Verifier\" desc=\"The verifier code returned by Google after permissions have been granted for the app to connect.  WEB Authmode only.\" /><input name=\"Scope\" desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" /><input name=\"CallbackURL\" desc=\"Determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console (including the http or https schemes, case, and trailing '/').\" /><input name=\"Prompt\" required=\"true\" default=\"SELECT_ACCOUNT\" desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\" /><input name=\"AccessType\" required=\"true\" values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to offline. If your application needs to refresh access tokens when the user is not present at the browser, then use offline. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" /><input name=\"State\" desc=\"Indicates any state which may be useful to your application upon receipt of the response. The Google Authorization Server roundtrips this parameter, so your application receives the same value it sent. Possible uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.\" /><output name=\"OAuthRefreshToken\" desc=\"A token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime on the access token.\" /></api:info><api:set attr=\"grant_type\" value=\"CODE\" /><api:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" /><api:push op=\"googlebigqueryadoOAuth\" /></api:script>");
      #endregion

      #region GetOAuthAuthorizationURL
      // Sets response_type to CODE rather than grant_type and returns a single URL output. Prompt
      // defaults to SELECT_ACCOUNT and AccessType to OFFLINE, the same defaults as the token
      // request.
      GoogleBigQuery.X("GETOAUTHAUTHORIZATIONURL.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Get OAuth Authorization URL\" desc=\"Obtains the OAuth authorization URL for authentication with various Google services.\" other:storedproceduretype=\"OAuth\"><input name=\"Scope\" desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" /><input name=\"CallbackURL\" desc=\"Determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console (including the http or https schemes, case, and trailing '/').\" /><input name=\"Prompt\" default=\"SELECT_ACCOUNT\" required=\"true\" desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\" /><input name=\"AccessType\" required=\"true\" values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to offline. If your application needs to refresh access tokens when the user is not present at the browser, then use offline. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" /><input name=\"State\" desc=\"Indicates any state which may be useful to your application upon receipt of the response. The Google Authorization Server roundtrips this parameter, so your application receives the same value it sent. Possible uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><output name=\"URL\" desc=\"The URL to complete user authentication.\" /></api:info><api:set attr=\"response_type\" value=\"CODE\" /><api:set attr=\"Operation\" value=\"googleauthGetUserAuthorizationURL\" /><api:push op=\"googlebigqueryadoOAuth\" /></api:script>");
      #endregion

      #region InsertJob
      // Only Query is required. WriteDisposition defaults to WRITE_TRUNCATE here but to
      // WRITE_APPEND in InsertLoadJob. DestinationTable uses the colon form
      // DestProjectId:DestDatasetId.DestTable.
      GoogleBigQuery.X("INSERTJOB.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"InsertJob\" desc=\"Inserts a Google BigQuery job, which can then be selected later to retrieve the query results.\" other:storedproceduretype=\"Action\"><input name=\"Query\" required=\"true\" desc=\"The query to submit to Google BigQuery.\" /><input name=\"IsDML\" default=\"false\" desc=\"Should be true if the query is a DML statement and false otherwise.\" /><input name=\"DestinationTable\" desc=\"The destination table for the query, in the format DestProjectId:DestDatasetId.DestTable\" /><input name=\"WriteDisposition\" values=\"WRITE_TRUNCATE,WRITE_APPEND,WRITE_EMPTY\" default=\"WRITE_TRUNCATE\" desc=\"How to write data to the destination table, such as truncate existing results, appending existing results, or writing only when the table is empty.\" /><input name=\"DryRun\" desc=\"Whether or not this is a dry run of the job.\" /><input name=\"MaximumBytesBilled\" desc=\"If provided, BigQuery will cancel the job if it attempts to process more than this many bytes.\" /><input name=\"Region\" desc=\"The region to start executing the job in.\" /><output name=\"JobId\" desc=\"The JobId of the newly insert Job.\" /><output name=\"Region\" desc=\"The region where the job is executing.\" /><output name=\"Configuration_query_query\" desc=\"The query of the newly inserted Job.\" /><output name=\"Configuration_query_destinationTable_tableId\" desc=\"The destination table tableId of the newly inserted Job.\" /><output name=\"Configuration_query_destinationTable_projectId\" desc=\"The destination table projectId of the newly inserted Job.\" /><output name=\"Configuration_query_destinationTable_datasetId\" desc=\"The destination table datasetId of the newly inserted Job.\" /><output name=\"Status_State\" desc=\"Running state of the job.\" /><output name=\"Status_errorResult_reason\" desc=\"A short error code that summarizes the error.\" /><output name=\"Status_errorResult_message\" desc=\"A human-readable description of the error.\" /></api:info><api:set attr=\"Operation\" value=\"googlebigqueryJobsInsert\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script>");
      #endregion

      #region InsertLoadJob
      // Requires SourceURIs (space-separated), SourceFormat and DestinationTable. DestinationTable
      // is written with dots, DestProjectId.DestDatasetId.DestTable, unlike InsertJob's colon
      // form. Many inputs carry JSON as text. MaximumBadRecords defaults to 0, so by its
      // description every record must be valid. The CSV-prefixed inputs are described as applying
      // to CSV files.
      GoogleBigQuery.X("INSERTLOADJOB.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"InsertLoadJob\" desc=\"Inserts a Google BigQuery load job, which adds data from Google Cloud Storage into an existing table.\" other:storedproceduretype=\"Action\"><input name=\"SourceURIs\" required=\"true\" desc=\"A space-separated list of Google Cloud Storage URIs\" /><input name=\"SourceFormat\" required=\"true\" values=\"AVRO,NEWLINE_DELIMITED_JSON,DATASTORE_BACKUP,PARQUET,ORC,CSV\" desc=\"The source format that the files are formatted in.\" /><input name=\"DestinationTable\" required=\"true\" desc=\"The destination table for the query, in the format DestProjectId.DestDatasetId.DestTable\" /><input name=\"DestinationTableProperties\" required=\"false\" desc=\"A JSON object containing the table friendlyName, description and list of labels.\" /><input name=\"DestinationTableSchema\" required=\"false\" desc=\"A JSON list contianing the fields used to create the table.\" /><input name=\"DestinationEncryptionConfiguration\" required=\"false\" desc=\"A JSON object giving the KMS encryption settings for the table.\" /><input name=\"SchemaUpdateOptions\" required=\"false\" desc=\"A JSON list giving the options to apply when updating the destination table schema.\" /><input name=\"TimePartitioning\" required=\"false\" desc=\"A JSON object giving the time partitioning type and field.\" /><input name=\"RangePartitioning\" required=\"false\" desc=\"A JSON object giving the range partitioning field and buckets.\" /><input name=\"Clustering\" required=\"false\" desc=\"A JSON object giving the fields to be used for clustering.\" /><input name=\"Autodetect\" required=\"false\" desc=\"Whether options and schema should be automatically determined for JSON and CSV files.\" /><input name=\"CreateDisposition\" values=\"CREATE_IF_NEEDED,CREATE_NEVER\" default=\"CREATE_IF_NEEDED\" desc=\"Whether to create the destination table if it does not exist.\" /><input name=\"WriteDisposition\" values=\"WRITE_TRUNCATE,WRITE_APPEND,WRITE_EMPTY\" default=\"WRITE_APPEND\" desc=\"How to write data to the destination table, such as truncate existing results, appending existing results, or writing only when the table is empty.\" /><input name=\"Region\" desc=\"The region to start executing the job in. Both the GCS resources and the BigQuery dataset must be in the same region.\" /><input name=\"DryRun\" default=\"false\" desc=\"Whether or not this is a dry run of the job.\" /><input name=\"MaximumBadRecords\" default=\"0\" desc=\"If provided, the number of records that can be invalid before the entire job is canceled. By default all records must be valid.\" /><input name=\"IgnoreUnknownValues\" default=\"false\" desc=\"Whether to ignore unknown fields in the input file or treat them as errors. By default they are treated as errors.\" /><input name=\"AvroUseLogicalTypes\" default=\"true\" desc=\"Whether to use Avro logical types when converting Avro data into BigQuery types.\" /><input name=\"CSVSkipLeadingRows\" desc=\"How many rows to skip at the start of CSV files. Usually used for skipping header rows.\" /><input name=\"CSVEncoding\" values=\"ISO-8859-1,UTF-8\" default=\"UTF-8\" desc=\"The name of the encoding used for CSV files.\" /><input name=\"CSVNullMarker\" required=\"false\" desc=\"If provided, this string is used for NULL values within CSV files. By default CSV files cannot use NULL.\" /><input name=\"CSVFieldDelimiter\" default=\",\" desc=\"The character used to separate columns within CSV files.\" /><input name=\"CSVQuote\" default='\"' desc=\"The character used for quoted fields in CSV files. May be set to empty to disable quoting.\" /><input name=\"CSVAllowQuotedNewlines\" default=\"false\" desc=\"Whether CSV files can contain newlines within quoted fields.\" /><input name=\"CSVAllowJaggedRows\" default=\"false\" desc=\"Whether lines in CSV files may contain missing fields. False by default\" /><input name=\"DSBackupProjectionFields\" required=\"false\" desc=\"A JSON list of fields to load from a Cloud datastore backup.\" /><input name=\"ParquetOptions\" required=\"false\" desc=\"A JSON object giving the Parquet-specific import options.\" /><input name=\"DecimalTargetTypes\" required=\"false\" desc=\"A JSON list giving the preference order applied to numeric types.\" /><input name=\"HivePartitioningOptions\" required=\"false\" desc=\"A JSON object giving the source-side partitioning options.\" /><output name=\"JobId\" desc=\"The JobId of the newly insert Job.\" /><output name=\"Region\" desc=\"The region where the job is executing.\" /><output name=\"Configuration_load_destinationTable_tableId\" desc=\"The destination table tableId of the newly inserted Job.\" /><output name=\"Configuration_load_destinationTable_projectId\" desc=\"The destination table projectId of the newly inserted Job.\" /><output name=\"Configuration_load_destinationTable_datasetId\" desc=\"The destination table datasetId of the newly inserted Job.\" /><output name=\"Status_State\" desc=\"Running state of the job.\" /><output name=\"Status_errorResult_reason\" desc=\"A short error code that summarizes the error.\" /><output name=\"Status_errorResult_message\" desc=\"A human-readable description of the error.\" /></api:info><api:set attr=\"Operation\" value=\"googlebigqueryJobsInsertLoad\" /><api:push op=\"googlebigqueryadoGoogleBigQueryAdoCore\" /></api:script>");
      #endregion

      #region RefreshOAuthAccessToken
      // Requires the refresh token from an earlier code exchange. The grant_type value REFRESH is
      // what separates this request from GetOAuthAccessToken.
      GoogleBigQuery.X("REFRESHOAUTHACCESSTOKEN.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Refresh OAuth Access Token\" desc=\"Obtains the OAuth access token to be used for authentication with various Google services.\" other:storedproceduretype=\"OAuth\"><input name=\"OAuthRefreshToken\" required=\"true\" desc=\"The refresh token returned from the original authorization code exchange.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.\" /><output name=\"OAuthRefreshToken\" desc=\"A token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime on the access token.\" /></api:info><api:set attr=\"grant_type\" value=\"REFRESH\" /><api:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" /><api:push op=\"googlebigqueryadoOAuth\" /></api:script>");
      #endregion

      #region SYS_ACTIVATELICENSE
      // This hidden rsb-style entry and SYS_INSTALLTRIALLICENSE both push to coreInstallLicense
      // and differ only in their inputs: ProductKey here, Name and Email there. Both require
      // FileLocation.
      GoogleBigQuery.X("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      #endregion

      #region SYS_CLEARMETADATACACHE
      // CacheType accepts All, Tables, Views, TableColumns, Procedures or ProcedureParameters.
      // Name narrows the clearing to one table or procedure.
      GoogleBigQuery.X("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
      #endregion

      #region SYS_INSTALLTRIALLICENSE
      // Trial counterpart of SYS_ACTIVATELICENSE, sharing its op and its required FileLocation
      // input.
      GoogleBigQuery.X("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      #endregion

      #region SYS_EXTENSIONCOLUMNS
      // Marked other:isinternal and has no push step. It only declares the NextPageToken column
      // (string, size 255), tagged other:extension="api_call".
      GoogleBigQuery.X("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
      #endregion
    }

    /// <summary>
    /// Looks up a script by file name. Null or empty input returns null without touching the map.
    /// </summary>
    public string GetScript(string tableFile) {
      string result = null;
      if (!String.IsNullOrEmpty(tableFile)) {
        // Every stored key is an upper-case literal, so the name is upper-cased with the invariant
        // culture to line up. For example, "projects.rsd" becomes PROJECTS.RSD and matches.
        var tFile = tableFile.ToUpperInvariant();
        // Only a present key reaches X. An unknown name leaves result null, so
        // GetScript("other.rsd") returns null.
        if (this.tableMap.ContainsKey(tFile)) {
          result = this.tableMap.X(tFile);
        }
      }
      // Null is the not-found signal that HasScript depends on.
      return result;
    }

    /// <summary>
    /// Returns the field itself, not a copy, so any change a caller makes to the returned list
    /// changes this instance's rows. For GoogleBigQuery each row is a string array of "VIEW"
    /// followed by name/value pairs. For an unknown schema the list is empty.
    /// </summary>
    public List<string[]> GetViewRows() {
      return this.tableList;
    }

    /// <summary>
    /// True exactly when GetScript returns non-null. Null, empty and unknown names all give false.
    /// </summary>
    public bool HasScript(string tableFile) {
      return GetScript(tableFile) != null;
    }

    /// <summary>
    /// Builds an array of the map's values. Its length comes from tableMap.f(), and each slot gets
    /// the cursor's gd() value cast to string.
    /// </summary>
    public string[] GetAllScripts() {
      // The cursor comes from tableMap.J() before the array is sized, and each go() step writes
      // the next slot.
      DictionaryCursor enumerator = this.tableMap.J();
      // The number of go() steps must not exceed this length, or the index runs past the array.
      // Fewer steps would leave null slots at the end.
      var l = new string[this.tableMap.f()];
      var i = 0;

      while (enumerator.go()) {
        // The cast throws InvalidCastException if gd() returns something other than a string,
        // while a null value casts through unchanged.
        l[i++] = (string)enumerator.gd();
      }

      return l;
    }

    /// <summary>
    /// Shortcut for the one schema this type fills. CreateFor upper-cases the name, so the
    /// mixed-case literal matches GOOGLEBIGQUERY.
    /// </summary>
    public static BigQueryMetadata GetGoogleBigQuery() {
      return CreateFor("GoogleBigQuery");
    }

    /// <summary>
    /// Tells whether the static constructor created a schema under this name, comparing after
    /// ToUpper. A null argument throws NullReferenceException at the ToUpper call.
    /// </summary>
    public static bool IsRegistered(string schemaFile) {
      var file = schemaFile.ToUpper();
      return BigQueryMetadata.schemas.ContainsKey(file);
    }

    /// <summary>
    /// Builds a new instance for a schema name. If the name is unknown, the instance keeps its
    /// empty defaults and is still returned, so no error is raised. Callers who need to tell the
    /// difference call IsRegistered first. A null name throws NullReferenceException at ToUpper.
    /// </summary>
    public static BigQueryMetadata CreateFor(string schemaFile) {
      var file = schemaFile.ToUpper();
      var schema = new BigQueryMetadata();

      // When the upper-cased name is a key of schemas, both instance fields are replaced with the
      // values X gives for that key.
      if (BigQueryMetadata.schemas.ContainsKey(file)) {
        schema.tableMap = BigQueryMetadata.schemas.X(file);
        // tables is read with a key that was checked only against schemas, so a schema must be
        // entered into both maps together. The static constructor does this for GOOGLEBIGQUERY.
        schema.tableList = BigQueryMetadata.tables.X(file);
      }

      return schema;
    }

    #region Table Lists
    /// <summary>
    /// Creates the view-row list for the one schema and hands it to tables.X under the same
    /// upper-cased key that schemas uses. The list is filled only afterwards, so the object handed
    /// over must be the one that is later populated.
    /// </summary>
    private static void LoadTableLists() {
      // ConditionBatch is the concrete list type here, as it is for the instance default of
      // tableList.
      List<string[]> googlebigqueryadoGoogleBigQuery = new ConditionBatch<string[]>();
      BigQueryMetadata.tables.X("GoogleBigQuery".ToUpper(), googlebigqueryadoGoogleBigQuery);
      googlebigqueryadoGoogleBigQueryTableList(googlebigqueryadoGoogleBigQuery);
    }

    /// <summary>
    /// Appends one row per view. Each row starts with the kind "VIEW", followed by four name/value
    /// pairs copied from that view's api:info attributes (title, desc, other:isview, other:schema),
    /// nine elements in all. Only the four .RSD views get rows; the sys_ entries and the .RSB
    /// procedures have none.
    /// </summary>
    private static void googlebigqueryadoGoogleBigQueryTableList(List<string[]> tableList) {

      #region Datasets
      // Example: index 1 holds "title" and index 2 holds "Datasets", and index 3 holds "desc" and
      // index 4 holds the description. Reading pairs from index 1 gives title=Datasets, desc=...,
      // other:isview=true and other:schema=Google BigQuery, the same values as in DATASETS.RSD.
      tableList.Add(new[] { "VIEW", "title", "Datasets", "desc", "Lists all the accessible datasets for a given project.", "other:isview", "true", "other:schema", "Google BigQuery" });
      #endregion

      #region PartitionsList
      // Its title and desc must match PARTITIONSLIST.RSD; if only one is changed, the view list
      // and the script disagree.
      tableList.Add(new[] { "VIEW", "title", "PartitionsList", "desc", "Lists the partitioning definitions for tables", "other:isview", "true", "other:schema", "Google BigQuery" });
      #endregion

      #region PartitionsValues
      // Mirrors the api:info of PARTITIONSVALUES.RSD and must be kept in step with it.
      tableList.Add(new[] { "VIEW", "title", "PartitionsValues", "desc", "Lists the partitioning ranges for tables", "other:isview", "true", "other:schema", "Google BigQuery" });
      #endregion

      #region Projects
      // The last row, for Projects, copies the attributes of PROJECTS.RSD. A new view script needs
      // a matching row here to appear in GetViewRows.
      tableList.Add(new[] { "VIEW", "title", "Projects", "desc", "Lists all the projects for the authorized user.", "other:isview", "true", "other:schema", "Google BigQuery" });
      #endregion

    }
    #endregion
  }
}
