/*
 * Streams source rows to BigQuery as JSON insert requests, packing them into batches capped by
 * maxRequestSize characters and 10000 rows, with at most maxPending requests in flight. tl builds
 * the batches and passes each to Send, which records the request, payload, result list and row
 * count in parallel lists indexed by batch number minus one. Throttle and the final drain call
 * Poll to wait for one request. A failure hands control to Retry, which drains the rest and
 * resends failed batches with doubling delays. Flush reports finished batches strictly in batch
 * order.
 */
using System;
using System.Threading;

namespace dbo200c {
  internal sealed class TcZ : Tcc {
    private fIf connection;
    private fvP settings;
    private gu output;
    private AZ statusWriter;
    private string batchIdPrefix;
    private int maxPending;
    private int retryDelay;
    private int retryCount;
    private int maxRequestSize;

    /// <summary>
    /// These are parallel lists indexed by batch number minus one. A requests slot turns null once
    /// that request has finished, and a payloads slot once its batch succeeded, so only failed
    /// payloads remain for resending.
    /// </summary>
    private Nkw<fvS> requests;
    private Nkw<Nkw<fvP>> responses;
    private Nkw<int> batchRows;
    /// <summary>
    /// Counts requests sent and not yet accounted for; callers decrement it after each Poll
    /// returns, and Poll itself leaves it alone.
    /// </summary>
    private int pending;
    private int batchCount;
    private int reported;
    private int affectedRows;
    private Nkw<string> payloads;
    /// <summary>
    /// Starts at PO's count and drops by a batch's rows when that batch succeeds or is declared
    /// rejected.
    /// </summary>
    private int unsentRows;
    /// <summary>
    /// Stays set if retries are exhausted, which stops tl from sending more batches and skips its
    /// final Flush.
    /// </summary>
    private bool retrying;
    private bool[] failedBatches;

    public TcZ(fIf connection, fvP settings, gu output, AZ statusWriter, string batchIdPrefix, int maxPending, int retryDelay, int retryCount) {
      this.connection = connection;
      this.settings = settings;
      this.output = output;
      this.statusWriter = statusWriter;
      this.batchIdPrefix = batchIdPrefix;
      this.maxPending = maxPending;
      this.retryDelay = retryDelay;
      this.retryCount = retryCount;
      // The default cap is 1024 * 1024 * 5 / 2 = 2,621,440 characters per request body; L replaces
      // it.
      this.maxRequestSize = 1024 * 1024 * 5 / 2;
    }

    public void L(int size) {
      maxRequestSize = size;
    }

    /// <summary>
    /// Only first sends append to the parallel lists, so the batch lands at index batchCount - 1;
    /// during Retry the caller stores the request into the existing slot. pending rises in both
    /// cases, and Timeout defaults to 60.
    /// </summary>
    private fvS Send(string batchId, string payload, int rows) {
      fvP parameters = connection.iU();
      DZ.Fi(settings, parameters, true);
      parameters.OY("Request", payload);
      parameters.OY("LoggingBatchId", batchId);
      fvS request = connection.Oh(new TcB(), parameters); request.iU(10000); request.ij(1);
      int timeout = DZ.z(settings.Kf("Timeout"), 60);
      request.iR(timeout); request.il(0);
      if (!retrying) {
        requests.Add(request); payloads.Add(payload); responses.Add(new Nkw<fvP>()); batchRows.Add(rows);
      }
      pending++;
      return request;
    }

    /// <summary>
    /// Scans the requests repeatedly, draining available results into each batch's list, and
    /// returns after handling exactly one finished request. A DJ exception counts as failure, and a
    /// failure starts Retry; inside Retry, a failure only sets the batch's flag in failedBatches.
    /// </summary>
    private void Poll() {
      for (; ; ) {
        for (int index = 0; index < requests.UK(); index++) {
          fvS request = requests.th(index); Nkw<fvP> results = responses.th(index);
          if (request == null) continue;
          bool failed = false;
          try {
            while (request.il(10)) results.Add(request.iQ());
          }
          catch (DJ) {
            failed = true;
          }
          if (failed || request.iW()) {
            requests.F(index, null); //remove
            request.iV();
            if (!failed) {
              //success
              unsentRows -= batchRows.th(index); payloads.F(index, null);
            }
            else {
              //retry
              if (!retrying) Retry(index);
              else failedBatches[index] = true;
            }
            return;
          }
        }
      }
    }

    /// <summary>
    /// With a status writer, each result becomes a status row placed at its index, failed when its
    /// message is non-empty. An empty result list means every row was accepted: CREATED rows
    /// numbered 0 to rows - 1 are written, and rows is returned as affected. Any result at all
    /// makes the batch count 0.
    /// </summary>
    private int Report(Nkw<fvP> results, int rows) {
      Nkw<fwx> statusRows = new Nkw<fwx>();
      foreach (fvP result in results.d()) {
        if (statusWriter == null) {
          connection.iO().iA(result); output.lh(result);
        }
        else {
          string message = result.Kf("message");
          bool failed = !DZ.Kn(message);
          string index = result.Kf("index");
          int position = DZ.z(index, -1);
          fwx row = new fwx();
          row.Add(failed ? "False" : "True"); row.Add(failed ? "1" : "0");
          row.Add(message); row.Add(result.Kf("errors_debuginfo"));
          row.Add(failed ? "0" : "1"); row.Add(index);
          while (position >= statusRows.UK()) statusRows.Add(null); statusRows.F(position, row);
        }
      }
      if (statusWriter != null) {
        if (results.UK() == 0) for (int i = 0; i < rows; ++i) {
            fwx created = new fwx();
            created.Add("True"); created.Add("0"); created.Add("");
            created.Add("CREATED"); created.Add("1"); created.Add("" + i);
            statusWriter.d(AZ.axx, created);
          }
        else foreach (fwx status in statusRows.d()) statusWriter.d(AZ.axx, status);
      }
      return results.UK() == 0 ? rows : 0;
    }

    /// <summary>
    /// Without all, reporting stops at the first batch whose request is still in flight, so status
    /// rows keep batch order even when later batches finish first.
    /// </summary>
    private void Flush(bool all) {
      while (reported < batchCount && (all || requests.th(reported) != null)) {
        try {
          affectedRows += Report(responses.th(reported), batchRows.th(reported));
        }
        catch (Exception ex) {
          throw new Bu("BigQuery", DZ.dO(ex), ex);
        }
        responses.F(reported, null); reported++;
      }
    }

    /// <summary>
    /// Runs inside Poll after the first failure. It first polls out every other in-flight request,
    /// marking further failures. Up to retryCount rounds then sleep and resend marked batches one
    /// at a time, each polled to completion; a repeated failure ends the round. Each new round
    /// waits twice as long, so a retryDelay of 500 gives waits of 500, 1000 and 2000 ms.
    /// </summary>
    private void Retry(int index) {
      retrying = true;
      pending--;
      failedBatches = new bool[requests.UK()];
      failedBatches[index] = true;
      while (pending > 0) {
        Poll();
        pending--;
      }
      int failedCount = 0;
      for (int t = 0; t < failedBatches.Length; ++t) {
        if (failedBatches[t]) ++failedCount;
      }
      int delay = retryDelay;
      for (int attempt = 0; attempt < retryCount; ++attempt) {
        if (failedCount == 0) break;
        System.Threading.Thread.Sleep(delay); delay *= 2;
        for (int t = 0; t < failedBatches.Length; ++t) {
          if (!failedBatches[t]) continue;
          string batchId = this.batchIdPrefix + ":retry-batch-" + (t + 1);
          fvS request = Send(batchId, payloads.th(t), batchRows.th(t));
          requests.F(t, request); failedBatches[t] = false;
          Poll();
          if (failedBatches[t]) break; else failedCount--;
        }
      }
      // Poll's caller decrements pending once this nested call unwinds, which leaves it at 0.
      pending = 1;
      // When retries are exhausted, every row of a still-failed batch gets a rejection result and
      // all batches are reported. Rows that never reached Send then get rows of their own,
      // numbered from 0.
      if (failedCount > 0) {
        if (statusWriter == null) {
          throw new Bu
          ("BigQuery", "Batch insert failed because the project quota limit was exceeded");
        }
        for (int t = 0; t < failedBatches.Length; ++t) {
          if (!failedBatches[t]) continue;
          Nkw<fvP> results = responses.th(t);
          for (int y = 0; y < batchRows.th(t); ++y) {
            fvP result = connection.iU();
            result.OY("message", "This row was rejected because the project quota limit was exceeded.");
            result.OY("index", "" + y); results.Add(result);
          }
          unsentRows -= batchRows.th(t);
        }
        Flush(true);
        Nkw<fvP> unsent = new Nkw<fvP>();
        for (int t = 0; t < unsentRows; ++t) {
          fvP result = connection.iU();
          result.OY("message", "This row was never sent to BigQuery because the project quota limit was exceeded.");
          result.OY("index", t + ""); unsent.Add(result);
        }
        try {
          Report(unsent, unsentRows);
        }
        catch (Exception ex) {
          throw new Bu("BigQuery", "Could not report failed batch status: " + DZ.dO(ex), ex);
        }
      }
      else {
        retrying = false; failedBatches = null;
        Flush(false);
      }
    }

    /// <summary>
    /// Below the in-flight limit this does nothing; at the limit it waits for one request and
    /// reports any leading finished batches.
    /// </summary>
    private void Throttle() {
      if (pending == maxPending) {
        Poll(); pending--;
        Flush(false);
      }
    }

    /// <summary>
    /// Each row is built as a json object from the column values; dotted column names go through
    /// nested. The batch is sent when the next row would exceed the cap, at 10000 rows, or at the
    /// last row. Afterwards all pending requests are drained and affectedrows is set.
    /// </summary>
    public void tl(Ac source, AH table) {
      string prefix = "{\"kind\":\"bigquery#tableDataInsertAllRequest\",\"rows\":[";
      string suffix = "]}";
      fJk buffer = new fJk();
      fJk value = new fJk();
      fJk row = new fJk();

      requests = new Nkw<fvS>();
      batchRows = new Nkw<int>();
      responses = new Nkw<Nkw<fvP>>();
      payloads = new Nkw<string>();
      reported = 0;
      pending = 0;
      affectedRows = 0;
      unsentRows = source.PO();
      retrying = false;
      string batchIdBase = this.batchIdPrefix + ":batch-";
      batchCount = 0;

      try {
        if (statusWriter != null && !statusWriter.p("LastResultInfo")) statusWriter = null;
      }
      catch (Exception ex) {
        throw new Bu("BigQuery", DZ.dO(ex), ex);
      }
      int rowsInBatch = 0;
      bool separate = false;
      int remaining = source.PO();
      Tcm nested = new Tcm();
      Tcq[] columns = new Tcq[table.K.Length];
      for (int index = 0; index < table.K.Length; ++index) {
        Nwq field = table.K[index];
        bool timestamp = Av.c(field.UQ("other:timestamp"));
        bool repeated = DZ.tn(field.UQ("other:mode"), "repeated");
        columns[index] = new Tcq(field.o(), field.w(), timestamp, repeated);
      }
      while (source.PP()) {
        remaining--;
        row.J(0);
        if (rowsInBatch == 0) buffer.ii(prefix);
        else separate = true;
        ++rowsInBatch;
        row.ii("{\"json\":{");
        bool first = true;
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
            if (!first) row.ii(",");
            first = false; row.ii("\"").ii(column.r).ii("\":");
            row.ii(value.ToString());
          }
        }
        nested.E(row, first);
        nested.S(); row.ii("}}");
        // The size check includes the suffix. With the default cap, a 2,621,000-character buffer
        // plus a 500-character row plus 2 exceeds 2,621,440. The buffer is then sent without this
        // row, and the row starts the next batch.
        if (row.r() + buffer.r() + suffix.Length > maxRequestSize) {
          Throttle();
          if (retrying) break;
          // rowsInBatch already counts the new row, hence the - 1 for the batch being sent.
          buffer.ii(suffix); ++batchCount; Send(batchIdBase + batchCount, buffer.ToString(), rowsInBatch - 1); buffer.J(0); buffer.ii(prefix); buffer.ii(row.ToString());
          rowsInBatch = 1; separate = true;
          if (remaining == 0) {
            Throttle();
            if (retrying) break;
            buffer.ii(suffix); ++batchCount; Send(batchIdBase + batchCount, buffer.ToString(), rowsInBatch);
            buffer.J(0); rowsInBatch = 0; separate = false;
          }
        }
        else {
          if (separate) buffer.ii(",");
          buffer.ii(row.ToString());
          if (rowsInBatch == 10000 || remaining == 0) {
            Throttle();
            if (retrying) break;
            buffer.ii(suffix); ++batchCount; Send(batchIdBase + batchCount, buffer.ToString(), rowsInBatch);
            buffer.J(0); rowsInBatch = 0; separate = false;
          }
        }
      }
      while (pending > 0) {
        Poll(); pending--;
      }
      if (!retrying) Flush(true);
      connection.lQ("@isnonquery", "true");
      connection.lQ("affectedrows", "" + affectedRows);
    }
  }
}
