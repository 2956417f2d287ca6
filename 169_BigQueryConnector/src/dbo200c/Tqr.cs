/*
 * Loads all rows in one upload: each source row becomes one JSON object line, and the text is sent
 * as UploadData with TcI. The JobId and Region returned identify the job. With waiting enabled,
 * WaitForJob polls the job with THY until it is DONE and records success or the last error;
 * otherwise ReportJob records success at once. affectedrows is the row count on success and 0
 * otherwise.
 */
using System;

namespace dbo200c {
  internal sealed class Tqr : Tcc {
    private fIf connection;
    private fvP parameters;
    private AZ statusWriter;
    private bool waitForJob;
    private int pollInterval;
    private int timeout;

    public Tqr(fIf connection, fvP parameters, AZ statusWriter) {
      this.connection = connection;
      this.parameters = parameters;
      this.statusWriter = statusWriter;
      this.waitForJob = false;
      this.pollInterval = 1;
      this.timeout = 60;
    }

    public void r(bool wait) {
      waitForJob = wait;
    }

    /// <summary>
    /// The setters take seconds and store milliseconds; the constructor defaults of 1 and 60 are
    /// stored as given.
    /// </summary>
    public void T(int seconds) {
      pollInterval = seconds * 1000;
    }

    public void k(int seconds) {
      timeout = seconds * 1000;
    }

    /// <summary>
    /// A timeout of 0 or less polls without limit. Otherwise each poll subtracts pollInterval, so a
    /// 5000 timeout with a 1000 interval allows at most five polls before Bu is thrown. Success
    /// means no error reason was found.
    /// </summary>
    private bool WaitForJob(string jobId, string region, int rows) {
      int remaining = timeout;
      bool limited = timeout > 0;
      string reason = null, message = null;
      while (!limited || remaining > 0) {
        Tce.E(this, pollInterval); remaining -= pollInterval;
        parameters.OY("JobId", jobId); parameters.OY("Region", region);
        fvP[] results = connection.lW(new THY(), parameters);
        string state = results[0].Kf("status_state");
        if (DZ.tn(state, "DONE")) {
          int last = -1;
          // Finds the highest-numbered error key: status_errors_reason has no number and counts as
          // 0, while status_errors_2_reason gives 2, whose reason and message are then read.
          foreach (string key in results[0].KZ("*")) {
            if (key.StartsWith("status_errors_")) {
              int start = "status_errors_".Length;
              int end = key.IndexOf('_', start);
              if (end == -1) last = Math.Max(last, 0);
              else {
                string number = fJr.k(key, start, end);
                last = Math.Max(last, DZ.z(number, -1));
              }
            }
          }
          if (last == 0) {
            reason = results[0].Kf("status_errors_reason");
            message = results[0].Kf("status_errors_message");
          }
          else if (last > 0) {
            reason = results[0].Kf("status_errors_" + last + "_reason");
            message = results[0].Kf("status_errors_" + last + "_message");
          }
          break;
        }
      }
      if (limited && remaining <= 0) {
        throw new Bu("BigQuery", "Timeout. Could not fetch information for job " + jobId + " within the allowed time");
      }
      bool success = DZ.Kn(reason);
      if (statusWriter != null) {
        fwx status = new fwx();
        status.Add(success ? "true" : "false"); status.Add(success ? "0" : "1");
        status.Add(success ? null : reason); status.Add(success ? null : message);
        status.Add(success ? "" + rows : "0"); status.Add(jobId); status.Add(region);
        try {
          statusWriter.d(AZ.axx, status);
        }
        catch (Exception ex) {
          throw new Bu("BigQuery", DZ.dO(ex), ex);
        }
      }
      return success;
    }

    /// <summary>
    /// Used when not waiting; its status row reports success with the row count.
    /// </summary>
    private void ReportJob(string jobId, string region, int rows) {
      if (statusWriter == null) return;
      fwx status = new fwx();
      status.Add("true"); status.Add("0");
      status.Add(null); status.Add(null);
      status.Add("" + rows); status.Add(jobId); status.Add(region);
      try {
        statusWriter.d(AZ.axx, status);
      }
      catch (Exception ex) {
        throw new Bu("BigQuery", DZ.dO(ex), ex);
      }
    }

    public void tl(Ac source, AH table) {
      fJk data = new fJk(), value = new fJk(); int rows = 0;
      try {
        // Status rows are kept only when the writer accepts LastResultInfo.
        if (statusWriter != null && !statusWriter.p("LastResultInfo")) statusWriter = null;
      }
      catch (Exception ex) {
        throw new Bu("BigQuery", DZ.dO(ex), ex);
      }
      Tcm nested = new Tcm();
      Tcq[] columns = new Tcq[table.K.Length];
      for (int index = 0; index < table.K.Length; ++index) {
        Nwq field = table.K[index];
        bool timestamp = Av.c(field.UQ("other:timestamp"));
        bool repeated = DZ.tn(field.UQ("other:mode"), "repeated");
        columns[index] = new Tcq(field.o(), field.w(), timestamp, repeated);
      }
      while (source.PP()) {
        // Values are converted and nested exactly as in TcZ.tl, but each row is a bare object
        // ended by a newline, and all rows are held in one buffer.
        data.ii("{"); bool first = true;
        for (int index = 0; index < table.M.Length; ++index) {
          value.J(0); Tcq column = columns[index];
          string text;
          try { text = source.GQ(table.M[index]); }
          catch (Exception ex) {
            throw new Bu("BigQuery", DZ.dO(ex), ex);
          }
          column.c(text, value);
          if (nested.S(column.r)) {
            nested.b(column.r, value.ToString());
          }
          else {
            if (!first) data.ii(",");
            first = false; data.ii("\"").ii(column.r).ii("\":");
            data.ii(value.ToString());
          }
        }
        nested.E(data, first);
        nested.S(); data.ii("}\n"); ++rows;
      }
      parameters.OY("UploadData", data.ToString());
      fvP[] results = connection.lW(new TcI(), parameters);
      string jobId = results[0].Kf("JobId"), region = results[0].Kf("Region"); bool success;
      if (waitForJob) {
        success = WaitForJob(jobId, region, rows);
      }
      else {
        ReportJob(jobId, region, rows); success = true;
      }
      connection.lQ("@isnonquery", "true");
      connection.lQ("affectedrows", success ? "" + rows : "0");
      connection.ij();
    }
  }
}
