/*
 * Streams rows to a table as JSON insert requests of bounded size, keeping several requests in
 * flight and reporting each row's outcome in send order. Qi turns each row into a JSON object and
 * packs objects into a batch until the size cap or 10,000 rows, then sends the batch through
 * SendBatch. WaitIfQueueFull and the final drain call WaitForResponse, which collects the error
 * rows of one finished request. A failed receive switches to RetryFailedBatches, which resends the
 * failed bodies with doubling waits and rejects whatever still fails.
 */
using System;
using System.Threading;
using Interop.QueryBuilder;

namespace dbo220V {
sealed class StreamingInsertUploader : aZw {
private String batchParameterName;

private int maxPendingRequests;

private int retryWaitTime;

private int retryCount;

private int maxRequestSize;

/// <summary>
/// The four per-batch lists share one index, which is the batch number minus one; a slot in
/// requests becomes null once its request finishes.
/// </summary>
private wia<kxw> requests;

private wia<wia<kdZ>> requestErrors;

private wia<int> requestRowCounts;

private int pendingRequests;

private int batchCount = 0;

private int reportedBatches = 0;

private int affectedRows = 0;

/// <summary>
/// Bodies are kept so that a failed batch can be resent, and are dropped after the batch finishes
/// successfully.
/// </summary>
private wia<String> requestBodies;

/// <summary>
/// Counts rows not yet settled: it starts at the input count and drops when a batch finishes or is
/// given up, and whatever remains after a failed retry is rejected as never sent.
/// </summary>
private int unsentRows;

private bool retrying = false;

private bool[] failedBatches;

public StreamingInsertUploader(kqR inS, kdZ inMd, Mo inSc, String batchParameterName, int maxPendingRequests, int retryWaitTime, int retryCount) :
base(inS, inMd, inSc) {
    this.batchParameterName = batchParameterName;
    this.maxPendingRequests = maxPendingRequests;
    this.retryWaitTime = retryWaitTime;
    this.retryCount = retryCount;
    maxRequestSize = 2621440;
}

public void SetMaxRequestSize(int inMaxRequestSize) {
    maxRequestSize = inMaxRequestSize;
}

private kxw SendBatch(String batchId, String uploadMd, int rowCount) {
    kdZ mdSendLog = S.gY();
    Uv.sZ(L, mdSendLog, true);
    mdSendLog.RV("Request", uploadMd);
    mdSendLog.RV("LoggingBatchId", batchId);

    kxw schf = S.Ws(new anv() as dl, mdSendLog);
    schf.ns(10000);
    schf.ne(1);
    int sct = Uv.Ct(L.nB("Timeout"), 60);
    schf.nn(sct);
    schf.nd(0);

    // A resend reuses its batch's slot, so the lists grow only on a first send, while
    // pendingRequests counts every send.
    if (retrying == false) {
        requests.Add(schf);
        requestBodies.Add(uploadMd);

        requestErrors.Add(new wia<kdZ>());
        requestRowCounts.Add(rowCount);
    }
    pendingRequests++;
    return schf;
}

/// <summary>
/// Spins over the slots until one request has finished, handles that one and returns; callers
/// decrement pendingRequests afterwards.
/// </summary>
private void WaitForResponse() {
    for (; ; ) {
        for (int i = 0; i < requests.hm(); i++) {
            kxw sc = requests.Re(i);
            wia<kdZ> curErrors = requestErrors.Re(i);

            if (sc == null) {
                continue;
            }
            bool receiveFailed = false;
            // A Uk exception marks the receive as failed and leads to a retry; any other exception
            // adds one error row per row of the batch, indexed 0 to count-1.
            try {
                while (sc.nd(10)) {
                    curErrors.Add(sc.gs());
                }
            } catch (Uk) {
                receiveFailed = true;
            } catch (Exception e) {
                for (int j = 0; j < requestRowCounts.Re(i); j ++) {
                    kdZ failed = S.gY();
                    failed.RV("message", Uv.Rx(e));
                    failed.RV("index", string.Concat(j));
                    curErrors.Add(failed);
                }
            }
            if (receiveFailed || sc.gm()) {
                requests.H(i, null);
                sc.gn();

                // After a failed receive the body is kept for resending: outside a retry this
                // starts RetryFailedBatches, and inside one it only flags the batch.
                if (receiveFailed) {
                    if (!retrying) {
                        RetryFailedBatches(i);
                    } else {
                        failedBatches[i] = true;
                    }
                    return;
                }
                unsentRows = unsentRows - requestRowCounts.Re(i);
                requestBodies.H(i, null);
                return;
            }
        }
    }
}

/// <summary>
/// Returns the batch's full row count when the batch got no error rows and 0 otherwise, and this
/// return is what feeds affectedRows, so a clean 500-row batch adds 500. Results are placed by
/// their index field, and without W any error message throws.
/// </summary>
private int ReportResults(wia<kdZ> cf, int fallBackRejectRowCount) {
    wia<kow> results = new wia<kow>();
    foreach (kdZ row in cf) {
        String message = row.nB("message");
        bool hasError = !Uv.QK(message);
        String sccIndex = row.nB("index");
        int index = Uv.Ct(sccIndex, -1);

        if (hasError && (W == null)) {
            throw new lj("BigQuery", "Could not process bulk insert request: " + message);
        }
        kow result = hasError ? aZj.w(message, row.nB("errors_debuginfo")) :
aZj.l("CREATED", "1");

        result.Add(sccIndex);

        for (; index >= results.hm();) {
            results.Add(null);
        }
        results.H(index, result);
    }

    int rejectsFallBack = cf.hm() == 0 ? fallBackRejectRowCount : 0;
    if (W == null) {
        return rejectsFallBack;
    }
    if (cf.hm() == 0) {
        for (int i = 0; i < fallBackRejectRowCount; i++) {
            kow created = aZj.l("CREATED", "1");
            created.Add(string.Concat(i));
            W.r(Mo.u, created);
        }
        return rejectsFallBack;
    }
    foreach (kow result in results) {
        W.r(Mo.u, result);
    }
    return rejectsFallBack;
}

/// <summary>
/// Reports batches in send order and stops at the first one still pending unless reportAll is set,
/// so results never come out of order.
/// </summary>
private void ReportCompletedBatches(bool reportAll) {

    for (; reportedBatches < batchCount && (reportAll || requests.Re(reportedBatches) != null); reportedBatches++) {
        try {
            affectedRows += ReportResults(requestErrors.Re(reportedBatches), requestRowCounts.Re(reportedBatches));
        } catch (Exception e) {
            throw new lj("BigQuery", Uv.Rx(e), e);
        }
        requestErrors.H(reportedBatches, null);
    }
}

/// <summary>
/// Called from WaitForResponse for the failing batch, which it removes from pendingRequests itself
/// before draining the other requests.
/// </summary>
private void RetryFailedBatches(int failedIndex) {
    retrying = true;
    pendingRequests--;
    failedBatches = new bool[requests.hm()];
    failedBatches[failedIndex] = true;

    while (pendingRequests > 0) {
        WaitForResponse();
        pendingRequests--;
    }

    int errorCount = 0;
    for (int i = 0; i < failedBatches.Length; i++) {
        if (failedBatches[i]) {
            errorCount += 1;
        }
    }

    // The wait doubles each round: with retryWaitTime 1000 and retryCount 3 the sleeps are 1000,
    // 2000 and 4000 ms, ending early once errorCount reaches 0.
    int sleepTimeError = retryWaitTime;
    for (int loopCount = 0; loopCount < retryCount; loopCount ++) {
        if (0 == errorCount) {
            break;
        }
        Thread.Sleep(sleepTimeError);
        sleepTimeError *= 2;

        for (int i = 0; i < failedBatches.Length; i++) {
            if (failedBatches[i]) {
                string curQueryId = batchParameterName + ":retry-batch-" + (i + 1);
                kxw curRetry = SendBatch(curQueryId, requestBodies.Re(i), requestRowCounts.Re(i));
                requests.H(i, curRetry);
                failedBatches[i] = false;
                WaitForResponse();
                // WaitForResponse sets the flag again if this resend also failed, and the round
                // then ends so the rest wait for the next sleep.
                if (failedBatches[i]) {
                    break;
                }
                errorCount--;
            }
        }
    }

    // Set to 1 regardless of the resends that SendBatch counted, so the caller's decrement after
    // WaitForResponse leaves 0.
    pendingRequests = 1;
    if (errorCount > 0) {
        if (W == null) {
            throw new lj("BigQuery", "Batch insert failed because the project quota limit was exceeded");
        }
        // Each row of a batch that still fails gets a rejection and leaves unsentRows, so it is
        // not reported again as never sent.
        for (int i = 0; i < failedBatches.Length; i++) {
            if (failedBatches[i]) {
                wia<kdZ> curMd = requestErrors.Re(i);
                for (int j = 0; j < requestRowCounts.Re(i); j++) {
                    kdZ tempMd = S.gY();
                    tempMd.RV("message", "This row was rejected because the project quota limit was exceeded.");
                    tempMd.RV("index", string.Concat(j));
                    curMd.Add(tempMd);
                }
                unsentRows -= requestRowCounts.Re(i);
            }
        }
        ReportCompletedBatches(true);

        // Rows never sent, including rows Qi has not read yet because it stops after a failed
        // retry, are rejected with indices starting at 0.
        wia<kdZ> cf = new wia<kdZ>();
        for (int i = 0; i < unsentRows; i++) {
            kdZ cfe = S.gY();
            cfe.RV("message", "This row was never sent to BigQuery because the project quota limit was exceeded.");
            cfe.RV("index", string.Concat(i));
            cf.Add(cfe);
        }
        try {
            ReportResults(cf, unsentRows);
        } catch (Exception e) {
            throw new lj("BigQuery", "Could not report failed batch status: " + Uv.Rx(e), e);
        }
    }
    else {
        retrying = false;
        failedBatches = null;
        ReportCompletedBatches(false);
    }
}

/// <summary>
/// When maxPendingRequests requests are in flight, waits for one of them to finish before another
/// is sent.
/// </summary>
private void WaitIfQueueFull() {
    if (pendingRequests == maxPendingRequests) {
        WaitForResponse();
        pendingRequests--;
        ReportCompletedBatches(false);
    }
}

public override void Qi(Md inResult, int[] addrMap /*zu schreibende Spalten*/, wxa[] inst)
{
    w();
    
    string header = "{\"kind\":\"bigquery#tableDataInsertAllRequest\",\"rows\":[";
    string trailer = "]}";

    kop resultBuilder = new kop();
    kop rowSb = new kop();
    kop rowJson = new kop();
    requests = new wia<kxw>();
    requestRowCounts = new wia<int>();
    requestErrors = new wia<wia<kdZ>>();
    requestBodies = new wia<string>();

    reportedBatches = 0;
    pendingRequests = 0;
    affectedRows = 0;
    // unsentRows and rowsLeft both start from inResult.uW(), and rowsLeft reaching 0 marks the row
    // that must close the last batch.
    unsentRows = inResult.uW();
    retrying = false;
    string batchParameterPrefix = batchParameterName + ":batch-";

    batchCount = 0;
    int currentSize = 0;
    int rowsLeft = inResult.uW();

    NestedColumnBuilder nestedColumns = new NestedColumnBuilder();
    BigQueryColumn[] columns = H(inst);

    while (inResult.uV()) {
        rowsLeft--;
        currentSize++;
        rowJson.S(0);
        if (currentSize == 1) {
            resultBuilder.nC(header);
        }

        rowJson.nC("{\"json\":{");
        bool firstCol = true;
        for (int l = 0; l < addrMap.Length; l++) {
            rowSb.S(0);

            BigQueryColumn col = columns[l];
            String cell;
            try {
                if (col.Type == 1) {
                    cell = aZw.w(inResult, addrMap[l]);
                }
                else {
                    cell = inResult.VO(addrMap[l]);
                }
            } catch (Exception ex) {
                throw new lj("BigQuery", Uv.Rx(ex), ex);
            }
            col.WriteValue(cell, rowSb);

            // Dotted names are held back and written after the plain fields as nested objects
            // under their root name.
            if (nestedColumns.IsNested(col.Name)) {
                nestedColumns.Add(col.Name, rowSb.ToString());
            }
            else {
                if (!firstCol) {
                    rowJson.nC(",");
                }
                firstCol = false;
                rowJson.nC("\"").nC(col.Name).nC("\":");
                rowJson.nC(rowSb.ToString());
            }
        }

        nestedColumns.AppendTo(rowJson, firstCol);
        nestedColumns.Reset();

        rowJson.nC("}}");

        // A row that would push the batch past maxRequestSize closes the batch without that row,
        // unless it is the batch's only row, in which case it is sent alone; the 10,000th row is
        // added and then the batch is sent.
        bool sendBufferFull = false;
        bool sendWithCurrentRow = false;
        if ((rowJson.v() + resultBuilder.v() +
            trailer.Length) > maxRequestSize) {
            sendBufferFull = true;
            sendWithCurrentRow = (currentSize == 1);
        }
        else
        if (currentSize == 10000) {
            sendBufferFull = true;
            sendWithCurrentRow = true;
        }

        if (sendWithCurrentRow || !sendBufferFull) {

            if (currentSize > 1) {
                resultBuilder.nC(",");
            }

            resultBuilder.nC(rowJson.ToString());
            rowJson.S(0);
        }
        
        if (sendBufferFull) {
            WaitIfQueueFull();

            // A retry that still failed leaves retrying set, and the loop stops reading rows.
            if (retrying) {
                break;
            }

            // The overflow row was not added to the batch, so it is not counted and instead starts
            // the next batch as its only row.
            if (!sendWithCurrentRow) {
                currentSize--;
            }
            resultBuilder.nC(trailer);
            batchCount++;
            SendBatch(batchParameterPrefix + batchCount, resultBuilder.ToString(), currentSize);
            resultBuilder.S(0);
            if (!sendWithCurrentRow) {
                resultBuilder.nC(header).nC(rowJson.ToString());
                rowJson.S(0);
                currentSize = 1;
            }
            else {
                currentSize = 0;
            }
        }

        // After the last row, whatever is pending is sent: with 3 rows and no overflow, this sends
        // one batch of 3.
        if ((resultBuilder.v() > 0
        || rowJson.v() > 0) && rowsLeft == 0) {
            WaitIfQueueFull();

            if (retrying) {
                break;
            }
            if (resultBuilder.v() == 0) {
                resultBuilder.nC(header);
            }
            if (rowJson.v() > 0) {
                resultBuilder.nC(rowJson.ToString());
                currentSize += 1;
            }
            resultBuilder.nC(trailer);
            batchCount++;
            SendBatch(batchParameterPrefix + batchCount, resultBuilder.ToString(), currentSize);
        }
    }

    while (pendingRequests > 0) {
        WaitForResponse();
        pendingRequests--;
    }

    // After a failed retry, the results were already reported inside RetryFailedBatches.
    if (!retrying) {
        ReportCompletedBatches(true);
    }

    if (c) {
        S.WR("@affectedrows", string.Concat(affectedRows));
        S.gQ();
    }
}
}
}
