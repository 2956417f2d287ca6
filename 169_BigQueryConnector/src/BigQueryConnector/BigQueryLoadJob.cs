/*
 * Submits a BigQuery load job that brings source URIs into a destination table, with a POST on
 * <billing project>/jobs, and records the job reference with the "bigqueryaudit" JobAuditor. Run
 * builds one JSON body by calling four private writers in a fixed order on a single
 * JsonRequestWriter. WriteJobHeader opens the load object and leaves it open, and the other
 * writers and the loadProperties loop add properties inside it before CloseOpenScopes closes
 * everything. Each writer reads its own settings from Connection, so Run sets Connection before
 * the first of them.
 */
using System;
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	internal class BigQueryLoadJob:QueryResponseHandler,IBigQueryActivity{
		public string GetActivityName(){
			string R="";
			return R;
		}
		/// <summary>
		/// Writes kind and a closed jobReference, then opens configuration, writes dryRun and opens
		/// load. Three scopes stay open (root, configuration and load) for the later writers. It
		/// throws before writing anything when the billing project is bJ, and sets JobId through
		/// ResolveJobId.
		/// </summary>
		private void WriteJobHeader(JsonRequestWriter json){
			string billingProjectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			if (StringUtils.bJ(billingProjectId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
			}
			string location=StringUtils.BP(Connection.qd("Region"),"");
			bool dryRun=StringUtils.Bv(Connection.qd("DryRun"),false);
			JobId=ResolveJobId();
			json.WriteStartObject().WriteProperty("kind").WriteString("bigquery#job").WriteProperty("jobReference");
			json.WriteStartObject().WriteProperty("projectId").WriteString(billingProjectId);
			if (!StringUtils.bJ(location)){
				json.WriteProperty("location").WriteString(location);
			}
			json.WriteProperty("jobId").WriteString(JobId).WriteEnd().WriteProperty("configuration");
			json.WriteStartObject().WriteProperty("dryRun").WriteBool(dryRun).WriteProperty("load").WriteStartObject();
		}
		private void WriteSourceUris(JsonRequestWriter json){
			// SourceURIs is handed to la with a space separator. An empty result or a bJ first
			// entry aborts the load; otherwise every entry is written into sourceUris in order.
			string[] sources=StringUtils.la(Connection.qd("SourceURIs"),' ');
			if (sources.Length == 0 || StringUtils.bJ(sources[0])){
				throw new BigQueryException("GoogleBigQuery","At least one entry for SourceURIs is required to perform a load.");
			}
			string sourceFormat=Connection.qd("SourceFormat");
			bool ignoreUnknownValues=StringUtils.Bv(Connection.qd("IgnoreUnknownValues"),false);
			json.WriteProperty("sourceUris").WriteStartArray();
			foreach (string source in sources){
				json.WriteString(source);
			}
			json.WriteEnd().WriteProperty("sourceFormat").WriteString(sourceFormat).WriteProperty("ignoreUnknownValues").WriteBool(ignoreUnknownValues);
		}
		private void WriteDestination(JsonRequestWriter json){
			bool useLegacySQL=StringUtils.Bv(Connection.qd("UseLegacySQL"),true);
			string projectId=StringUtils.BP(Connection.qd("DataProjectId"),"");
			string datasetId=StringUtils.BP(Connection.qd("DatasetId"),"");
			string tableId=StringUtils.BP(Connection.qd("DestinationTable"),"");
			// DestinationTable is required. The project and dataset are checked on
			// SplitTableName's output rather than on the raw settings.
			if (StringUtils.bJ(tableId)){
				throw new BigQueryException("GoogleBigQuery","A DestinationTable must be provided to perform a load.");
			}
			string[] fullTableId=SplitTableName(projectId,datasetId,tableId,useLegacySQL);
			projectId=fullTableId[0];
			datasetId=fullTableId[1];
			tableId=fullTableId[2];
			if (StringUtils.bJ(projectId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.",new object[0]);
			}
			if (StringUtils.bJ(datasetId)){
				throw BigQueryMessages.CreateException("GoogleBigQueryCore","Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.",new object[0]);
			}
			// Dispositions go through BP with CREATE_IF_NEEDED and WRITE_APPEND as the second
			// argument, and are written after the destination table.
			string createDisposition=StringUtils.BP(Connection.qd("CreateDisposition"),"CREATE_IF_NEEDED");
			string writeDisposition=StringUtils.BP(Connection.qd("WriteDisposition"),"WRITE_APPEND");
			WriteDestinationTable(projectId,datasetId,tableId,json);
			json.WriteProperty("createDisposition").WriteString(createDisposition).WriteProperty("writeDisposition").WriteString(writeDisposition);
		}
		private void WriteFormatOptions(JsonRequestWriter json){
			bool autodetect=StringUtils.Bv(Connection.qd("Autodetect"),false);
			int maxBadRecords=StringUtils.Bs(Connection.qd("MaximumBadRecords"),0);
			string csvEncoding=StringUtils.BP(Connection.qd("CSVEncoding"),"UTF-8");
			string csvNullMarker=StringUtils.BP(Connection.qd("CSVNullMarker"),"");
			string csvFieldDelimiter=StringUtils.BP(Connection.qd("CSVFieldDelimiter"),",");
			string csvQuote=StringUtils.BP(Connection.qd("CSVQuote"),"\"");
			string skipLeadingRows=Connection.qd("CSVSkipLeadingRows");
			bool csvAllowQuotedNewlines=StringUtils.Bv(Connection.qd("CSVAllowQuotedNewlines"),false);
			bool csvAllowJaggedRows=StringUtils.Bv(Connection.qd("CSVAllowJaggedRows"),false);
			bool avroUseLogicalTypes=StringUtils.Bv(Connection.qd("AvroUseLogicalTypes"),true);
			// The format is compared in upper case, so csv and CSV both take the CSV branch. A
			// format matching none of the three branches adds no options.
			string sourceFormat=Connection.qd("SourceFormat").ToUpper();
			if (sourceFormat.Equals("NEWLINE_DELIMITED_JSON")){
				json.WriteProperty("maxBadRecords").WriteRaw(maxBadRecords + "").WriteProperty("autodetect").WriteBool(autodetect);
			}else if (sourceFormat.Equals("CSV")){
				// maxBadRecords goes out as raw number text, so a Bs result of 5 writes 5. CSV
				// adds encoding, delimiter, quote and the quoted-newline and jagged-row flags. It
				// adds skipLeadingRows (raw) and nullMarker only when each is not bJ.
				json.WriteProperty("maxBadRecords").WriteRaw(maxBadRecords + "").WriteProperty("autodetect").WriteBool(autodetect).WriteProperty("encoding").WriteString(csvEncoding).WriteProperty("fieldDelimiter").WriteString(csvFieldDelimiter).WriteProperty("quote").WriteString(csvQuote).WriteProperty("allowQuotedNewlines").WriteBool(csvAllowQuotedNewlines).WriteProperty("allowJaggedRows").WriteBool(csvAllowJaggedRows);
				if (!StringUtils.bJ(skipLeadingRows)){
					json.WriteProperty("skipLeadingRows").WriteRaw((skipLeadingRows ?? ""));
				}
				if (!StringUtils.bJ(csvNullMarker)){
					json.WriteProperty("nullMarker").WriteString(csvNullMarker);
				}
			}else if (sourceFormat.Equals("AVRO")){
				json.WriteProperty("useAvroLogicalTypes").WriteBool(avroUseLogicalTypes);
			}
		}
		public void Run(ConnectionContext ti){
			Connection=ti;
			JobAuditor globalAudit=(JobAuditor)ti.qM("bigqueryaudit");
			string billingProjectId=StringUtils.BP(Connection.qd("BillingProjectId"),"");
			JsonRequestWriter json=new JsonRequestWriter();
			WriteJobHeader(json);
			WriteSourceUris(json);
			WriteDestination(json);
			WriteFormatOptions(json);
			// loadProperties holds pairs of setting name and JSON key, so i steps by 2 and the key
			// is read at i+1. Each value that is not bJ is written raw inside load: a
			// TimePartitioning value of {"type":"DAY"} becomes "timePartitioning":{"type":"DAY"}.
			int i=0;
			while (i < loadProperties.Length){
				string value=Connection.qd(loadProperties[i]);
				if (!StringUtils.bJ(value)){
					json.WriteProperty(loadProperties[i + 1]).WriteRaw(value);
				}
				i+=2;
			}
			// Closes load, configuration and the root object opened by WriteJobHeader.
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
				// Only the job reference is parsed: jobId and location map to JobId and Region,
				// and the first record's values go to RecordJob.
				parser.f(result,columnMetadata,"/",true);
				string projectId=parser.h().dC(0).qV("jobReference_projectId");
				string jobId=parser.h().dC(0).qV("jobId");
				string region=parser.h().dC(0).qV("region");
				globalAudit.RecordJob(projectId,jobId,region);
			}finally{
				ncStream.Z();
			}
		}
		/// <summary>
		/// Eleven pairs, each a setting name followed by its JSON key. The length must stay even
		/// because Run reads the key at i+1.
		/// </summary>
		private static string[] loadProperties=new string[] { "DestinationTableProperties","destinationTableProperties","DestinationTableSchema","schema","DestinationEncryptionConfiguration","destinationEncryptionConfiguration","TimePartitioning","timePartitioning","RangePartitioning","rangePartitioning","Clustering","clustering","SchemaUpdateOptions","schemaUpdateOptions","ParquetOptions","parquetOptions","DSBackupProjectionFields","projectionFields","HivePartitioningOptions","hivePartitioningOptions","DecimalTargetTypes","decimalTargetTypes" };
	}

}
