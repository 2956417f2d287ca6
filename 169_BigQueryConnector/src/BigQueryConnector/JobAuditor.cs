/*
 * Writes one audit row per started job, but only when the comma-separated mode string names
 * "start-jobs". The constructor parses the modes and, when auditing is on, passes a five-column
 * schema to service.h if service.k returns false for the shared static audit table. SetQuery must
 * come before RecordJob, since RecordJob writes whatever query was last stored, which stays null
 * until then. RecordJob first trims old rows against maxAuditRows and then appends the new row.
 */
using System;

namespace BigQueryConnector {
  internal class JobAuditor {
    public JobAuditor(BigQueryService conn, string jobMode, int maxRows) {
      service = conn;
      maxAuditRows = maxRows;
      ParseAuditModes(jobMode);
    }
    private void ParseAuditModes(string modes) {
      if (StringUtils.bJ (modes)) {
        return;
      }
 
      var parts = StringUtils.lv (modes, ",");

      // Every part must match "start-jobs" or the constructor throws, so "start-jobs,foo" fails on
      // its second part and any list that gets through the loop turns auditing on.
      auditStartJobs = false;

      // An empty part list, or a single part that StringUtils.BY matches to "none", leaves
      // auditing off and skips the table check.
      if (parts.Length != 0 && (parts.Length != 1 || ! StringUtils.BY (parts [0], "none"))) {
        foreach (var mode in parts) {
          if (StringUtils.BY (mode, "start-jobs")) {
            auditStartJobs = true;
          } else {
            throw new BigQueryException ("BigQuery", mode + " not a valid audit mode." );
          }
        }

        try {
          if (auditStartJobs) {
            if (! service.k (auditTable) ) {
              var columns = new ColumnRecord [] {
                new ColumnRecord ("Timestamp", 16, 2000),
                new ColumnRecord ("Query", 16, 2000),
                new ColumnRecord ("ProjectId", 16, 2000),
                new ColumnRecord ("Location", 16, 2000),
                new ColumnRecord ("JobID", 16, 2000)
              };

              service.h (auditTable, columns);
            }
          }
        } catch (Exception e) {
          throw new BigQueryException ("BigQuery", StringUtils.sA (e), e);
        }
      }
    }

    private void TrimAuditTable(DatasetReference table, int columnCount) {
      var reader = service.J (auditTable);

      // A maxAuditRows of -1 turns trimming off; for example, with a limit of 3 and Ta() returning
      // 3, the array holds 2 rows, which are written back through service.E after
      // service.D(table).
      if (maxAuditRows != -1 && reader.Ta() >= maxAuditRows) {
        var rows = new RowValues[reader.Ta () - 1];
        reader.Tj ();
        var index = 0;

        while (reader.Tj ()) {
          var row = new RowValues ();

          for (var k = 0; k < columnCount; ++k)
            row.Add (reader.Tw (k));

          rows [index++] = row;
        }

        service.D (table);

        for (index = 0; index < rows.Length; ++index)
          service.E (auditTable, rows [index]);
      }
    }

    public void SetQuery(string query) {
      currentQuery = query;
    }
    public void RecordJob (string projectId, string jobId, string location) {
      if (! auditStartJobs) {
        return;
      }

      try {
        TrimAuditTable(auditTable, 5);
      } catch (Exception e) {
        throw new BigQueryException ("BigQuery", "Could not truncate audit table: " + StringUtils.sA(e), e);
      }

      // Values follow the column order Timestamp, Query, ProjectId, Location, JobID, so location
      // goes in before jobId even though the parameters list them the other way round.
      var nv = new RowValues ();
      nv.Add(new CacheableResult ().Rq ("u"));
      nv.Add(currentQuery);
      nv.Add(projectId);
      nv.Add(location);
      nv.Add(jobId);

      try {
        service.E(auditTable, nv);
      } catch (Exception e) {
        throw new BigQueryException ("BigQuery", "Could not record job in audit table: " + StringUtils.sA(e), e);
      }
    }

    private BigQueryService service;
    private string currentQuery;
    int maxAuditRows;
    bool auditStartJobs;

    /// <summary>
    /// Static, so every JobAuditor instance reads and writes the same table reference.
    /// </summary>
    static private DatasetReference auditTable = DatasetReference.W ("AuditJobs#TEMP").U ();
  }
}
