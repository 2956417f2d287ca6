/*
 * Fetches object and column labels for a list of table names and caches them on agn as
 * ObjectDescriptionsMap and ColumnDescriptionsMap, so a later HM that finds both maps returns at
 * once. Tables are split into groups of ten, each given to a WSL task on an XgS pool of MaxThreads
 * threads (default 5) that fills the shared maps. qa and ay count finished tasks while HM waits
 * for all of them, and K and Q look up labels by lowercased table name.
 */
namespace rfo200D {

  using tem030c;
  using tem001E;
  using tem026D;
  using tem0018;
  using tem0101;
  using tem0139;
  using System;

  class WSv : WtN, jM, pW {
    private readonly Xki<string> tableNames;
    private System.Exception error = null;
    // objectName to object label
    private ffW<string, string> objectDescriptions = new ffW<string, string>();
    // objectName to (columnName, columnLabel)
    private ffW<string, ffW<string, string>> columnDescriptions = 
        new ffW<string, ffW<string, string>>();
    private int finishedTasks = 0;
    public WSv(Xki<string> tableNames) {
      this.tableNames = tableNames;
    }

    public void HM(fRY FR) {
      agn = FR;
      objectDescriptions = (ffW<string, string>)Wki.J(agn, "ObjectDescriptionsMap");
      columnDescriptions = (ffW<string, ffW<string, string>>)Wki.J(agn, "ColumnDescriptionsMap");
      // Ensure that descriptions have been pre-fetched.
      if (objectDescriptions != null && columnDescriptions != null) {
        return;
      }
      objectDescriptions = new ffW<string, string>();
      columnDescriptions = new ffW<string, ffW<string, string>>();
      // The empty maps are stored before fetching, and the tasks fill these same instances.
      Wki.T(agn, "ObjectDescriptionsMap", objectDescriptions);
      Wki.T(agn, "ColumnDescriptionsMap", columnDescriptions);

      // Log in only when the session or the metadata URL is missing.
      if (Dz.CT(agn.eq("sessionid")) ||
        Dz.CT(agn.eq("metadataServerUrl"))) {
        m(agn);
      } else {
        h = agn.eq("sessionid");
        q = agn.eq("metadataServerUrl");
      }
      // Fetch the descriptions on a thread pool.
      XgS x4r = new XgS(this,
        Dz.z(agn.eq("MaxThreads"), 5));

      try {
        int gcounter = 0;
        // For example, 23 names give groups 0-9, 10-19 and 20-22, so gcounter ends at 3.
        for (int i = 0; i < tableNames.kd(); i = i + 10) {
          Xki<string> l = new Xki<string>();

          for (int j = i; j < i + 10 && j < tableNames.kd(); j++) {
            l.Add(tableNames.Vj(j));
          }
          x4r.D(new WSL(gcounter++, agn,
              q, h, l, objectDescriptions, columnDescriptions));
        }
        // Repeats Dz.J until finishedTasks reaches gcounter; with no tables, gcounter is 0 and the
        // loop ends after one call.
        do {
          Dz.J(new object(), 20);
        } while (finishedTasks < gcounter);
        
        // A task failure becomes a gS carrying its text; with several failures, the last one
        // stored wins.
        if (error != null) {
          throw new tem01EA.tem001B.gS("", Dz.GY(error));
        }
      } finally {
        x4r.s();
      }
    }

    public string K(string tableName) {
      tableName = tableName.ToLower();
      var vt = objectDescriptions.n(tableName);
      return vt;
    }

    /// <summary>
    /// Only the table name is lowercased, so colName must match the stored key as given.
    /// </summary>
    public string Q(string tableName, string colName) {
      tableName = tableName.ToLower();

      if (columnDescriptions.ContainsKey(tableName)) {
        var vt = columnDescriptions.n(tableName).n(colName);
        return vt;
      } else {
        return null;
      }
    }

    public string HP() {
                 string result = null;
                 return result;
    }

    public void ba(hq task) {
    }
    public void bq(hq task) {
    }
    public void bf(hq task) {
    }
    public void qN(hq task, pf result) {
    }

    /// <summary>
    /// Called on pool threads, so this method and ay increment the counter atomically.
    /// </summary>
    public void qa(hq task, pf result) {
      System.Threading.Interlocked.Increment(ref finishedTasks);
    }

    public void ay(hq task, pf result, System.Exception c) {
      System.Threading.Interlocked.Increment(ref finishedTasks);
      this.error = c;
    }
  }
}
