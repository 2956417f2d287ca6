/*
 * Submits a query job to the BigQuery jobs endpoint and records the returned job reference. It
 * reads the connection parameters and settles the destination and default project and dataset,
 * letting each fill the other. It then picks a job ID and writes the job JSON by hand. The reply
 * is POSTed and parsed, and its project, job ID and region are passed to the THk audit object
 * found under "bigqueryaudit".
 */
using dbo200c;

namespace dbo200c
{
  internal class THL : THB, Jq
  {
    public string PV()
    {
      string result = "";
      return result;
    }

    public void PP(fIf parameters)
    {
      eft = parameters;
      y();
      // The cast requires the "bigqueryaudit" entry to be a THk, or an InvalidCastException is
      // thrown before any work is done.
      THk audit = (THk)parameters.Ks("bigqueryaudit");
      string accessToken = DZ.tE(eft.Kj("OAuthAccessToken"), "");
      string query = eft.Kj("Query");
      string projectId = DZ.tE(eft.Kj("ProjectId"), "");
      string datasetId = DZ.tE(eft.Kj("DatasetId"), "");
      // Destination project and dataset start as copies of ProjectId and DatasetId. They differ
      // only when THB.g below splits a qualified DestinationTable.
      string destProjectId = DZ.tE(eft.Kj("ProjectId"), "");
      string destDatasetId = DZ.tE(eft.Kj("DatasetId"), "");
      string destTable = DZ.tE(eft.Kj("DestinationTable"), "");
      string region = DZ.tE(eft.Kj("Region"), "");
      bool isDml = DZ.th(eft.Kj("IsDML"), false);
      bool useLegacySql = DZ.th(eft.Kj("UseLegacySQL"), true);
      bool useQueryCache = DZ.th(eft.Kj("UseQueryCache"), true);
      bool dryRun = DZ.th(eft.Kj("DryRun"), false);
      string writeDisposition = eft.Kj("WriteDisposition");
      string[] tableParts;
      string fixedJobId;
      BA now;
      fJk body;
      TN request;
      string url;
      fw connection;
      fZ client;
      string response;
      Te parser;
      fwY mappings;
      string jobProjectId, jobIdValue, jobRegion;
      bool flag = !DZ.Kn(writeDisposition);
      if (!flag)
      {
        writeDisposition = "WRITE_TRUNCATE";
      }
      flag = !DZ.Kn(query);
      if (!flag)
      {
        throw new Bu("GoogleBigQuery", "Query required to insert job");
      }
      // DML jobs never get a destination table, so the table name is split into project, dataset
      // and table only for non-DML queries that name one.
      flag = isDml || DZ.Kn(destTable);
      if (!flag)
      {
        tableParts = THB.g(destProjectId, destDatasetId, destTable, useLegacySql);
        destProjectId = tableParts[0];
        destDatasetId = tableParts[1];
        destTable = tableParts[2];
      }
      // When DZ.Kn flags one side of the source/destination pair but not the other, the flagged
      // side takes the other's value. The same rule is applied to the datasets below, so a
      // destination qualified only through DestinationTable also supplies the default dataset.
      flag = !DZ.Kn(projectId) || DZ.Kn(destProjectId);
      if (!flag)
      {
        projectId = destProjectId;
      }
      else
      {
        flag = !DZ.Kn(destProjectId) || DZ.Kn(projectId);
        if (!flag)
        {
          destProjectId = projectId;
        }
      }
      flag = !DZ.Kn(datasetId) || DZ.Kn(destDatasetId);
      if (!flag)
      {
        datasetId = destDatasetId;
      }
      else
      {
        flag = !DZ.Kn(destDatasetId) || DZ.Kn(datasetId);
        if (!flag)
        {
          destDatasetId = datasetId;
        }
      }
      flag = !DZ.Kn(projectId);
      if (!flag)
      {
        throw THS.c("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
      }
      flag = !DZ.Kn(datasetId);
      if (!flag)
      {
        throw THS.c("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.", new object[0]);
      }
      flag = !DZ.Kn(destProjectId);
      if (!flag)
      {
        throw THS.c("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
      }
      flag = !DZ.Kn(destDatasetId);
      if (!flag)
      {
        throw THS.c("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.", new object[0]);
      }
      // When DZ.Kn(fixedJobId) holds, the ID is taken from JobId, falling back to a generated one.
      // Otherwise FixedJobId is used as given. The generated ID joins a fixed prefix, the yyyyMMdd
      // date, "T", now.Ae(""), "_" and the managed thread ID, so IDs built at the same moment on
      // different threads differ in their last part.
      fixedJobId = parameters.Kj("FixedJobId");
      flag = !DZ.Kn(fixedJobId);
      if (!flag)
      {
        now = BA.r();
        THL self = this;
        string configuredJobId = eft.Kj("JobId");
        object[] idParts = new object[6];
        idParts[0] = "EvdeFen";
        idParts[1] = now.Ae("yyyyMMdd");
        idParts[2] = "T";
        idParts[3] = now.Ae("");
        idParts[4] = "_";
        idParts[5] = System.Threading.Thread.CurrentThread.ManagedThreadId;
        self.h = DZ.tE(configuredJobId, string.Concat(idParts));
      }
      else
      {
        h = fixedJobId;
      }
      body = new fJk();
      body.ii("{\n");
      body.ii("\"kind\": \"bigquery#job\",\n");
      body.ii("\"jobReference\": {\n");
      body.ii("  \"projectId\": \"" + projectId + "\",\n");
      flag = DZ.Kn(region);
      if (!flag)
      {
        body.ii("  \"location\": \"" + region + "\",\n");
      }
      // jobId is the last member of jobReference and carries no trailing comma, so the optional
      // location line must stay above it.
      body.ii("  \"jobId\": \"" + h + "\"\n");
      body.ii("},\n");
      body.ii("\"configuration\": {\n");
      body.ii("  \"query\": {\n");
      // Only the query text goes through DZ.QR. The other values are placed between quotes as they
      // are.
      body.ii("    \"query\": " + DZ.QR(query) + ",\n");
      flag = isDml || DZ.Kn(destTable);
      if (!flag)
      {
        body.ii("    \"allowLargeResults\": true,\n");
        body.ii("    \"destinationTable\": {\n");
        body.ii("      \"projectId\": \"" + destProjectId + "\",\n");
        body.ii("      \"datasetId\": \"" + destDatasetId + "\",\n");
        body.ii("      \"tableId\": \"" + destTable + "\"\n");
        body.ii("    },\n");
      }
      // Create and write dispositions are sent only for non-DML jobs; writeDisposition defaults to
      // WRITE_TRUNCATE above.
      flag = isDml;
      if (!flag)
      {
        body.ii("    \"createDisposition\": \"CREATE_IF_NEEDED\",\n");
        body.ii("    \"writeDisposition\": \"" + writeDisposition + "\",\n");
      }
      body.ii("    \"defaultDataset\": {\n");
      body.ii("      \"datasetId\": \"" + datasetId + "\",\n");
      body.ii("      \"projectId\": \"" + projectId + "\"\n");
      body.ii("    },\n");
      body.ii("    \"priority\": \"INTERACTIVE\",\n");
      body.ii("    \"useLegacySql\": \"" + (useLegacySql ? "true" : "false") + "\",\n");
      flag = DZ.Kn(eft.Kj("maximumBillingTier"));
      if (!flag)
      {
        // The billing tier is written unquoted, as a JSON number.
        body.ii("    \"maximumBillingTier\": " + eft.Kj("maximumBillingTier") + ",\n");
      }
      flag = DZ.Kn(eft.Kj("MaximumBytesBilled"));
      if (!flag)
      {
        body.ii("    \"maximumBytesBilled\": " + eft.Kj("maximumBytesBilled") + ",\n");
      }
      // useQueryCache closes the query object without a comma, so any new optional member must go
      // above it.
      body.ii("    \"useQueryCache\": " + (useQueryCache ? "true" : "false") + "\n");
      body.ii("  },\n");
      body.ii("  \"dryRun\": " + (dryRun ? "true" : "false") + "\n");
      body.ii("}\n");
      body.ii("}");
      request = new TN(eft.il());
      url = "https://www.googleapis.com/bigquery/v2/projects/" + DZ.Kz(projectId) + "/jobs";
      request.Qu(url);
      request.LL("Bearer " + accessToken);
      request.LH("application/json");
      connection = new fw(request);
      client = new fZ();
      response = "";
      parser = new Te(eft);
      mappings = new fwY();
      mappings.v("/json/jobReference/jobId", "JobId");
      mappings.v("/json/jobReference/location", "Region");
      try
      {
        connection.T(body.ToString());
        response = client.d(connection, "POST");
        parser.c(response, mappings, "/", true);
        // Values are read from the first parsed row only, and all three are handed to the audit
        // object.
        jobProjectId = parser.S().th(0).Kf("jobReference_projectId");
        jobIdValue = parser.S().th(0).Kf("jobId");
        jobRegion = parser.S().th(0).Kf("region");
        audit.c(jobProjectId, jobIdValue, jobRegion);
      }
      finally
      {
        connection.k();
      }
    }
  }
}
