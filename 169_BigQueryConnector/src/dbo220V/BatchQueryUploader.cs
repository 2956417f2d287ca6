/*
 * Turns a query statement into SQL text, runs it as one query job that writes into the statement's
 * destination table, and reports the outcome. An esk built on a provider looked up by name is
 * given the result descriptor, the additionalValues map, and the DataProjectId and DatasetId
 * values before it produces SQL from statement. Job failures are caught rather than thrown at
 * once: with W set they become a rejected result row, and otherwise they are thrown as lj. The job
 * id and location are attached to the row either way.
 */
using System;
using Interop.QueryBuilder;

namespace dbo220V {
sealed class BatchQueryUploader : aZw {

private wtq statement;

private kCw<String, dd> additionalValues;

public BatchQueryUploader(kqR inS, kdZ inMd, Mo inSc, wtq stmtIn, kCw<String, dd> add) :
base(inS, inMd, inSc) {
    statement = stmtIn;
    additionalValues = add;
}

public override void Qi(Md inResult, int[] addrMap /*zu schreibende Spalten*/, wxa[] inst)
{
    w();
    String mSql;
    esk cpProvider;
    // An lj passes through unchanged, and any other exception is wrapped in lj, so callers see one
    // exception type.
    try {
        var dbProvider = wtx.D("MySQL");
        cpProvider = new esk(dbProvider);
    } catch (lj) {
        throw ;
    }catch (Exception e) {
        throw new lj ("BigQuery", Uv.Rx(e), e);
    }
    cpProvider.M(inResult);
    cpProvider.I(additionalValues);
    cpProvider.p(L.nB("DataProjectId"));
    cpProvider.U(L.nB("DatasetId"));

    try {
        cpProvider.k(statement);
        mSql = cpProvider.M();
    } catch (lj) {
        throw ;
    }catch (Exception e) {
        throw new lj ("BigQuery", Uv.Rx(e), e);
    }
    cpProvider.q();

    //Table/View to insert to
    String tdst = statement.hT().U();
    L.RV("DestinationTable", tdst);

    L.RV("Query", mSql);
    L.RV("useLegacySql", "false");
    L.RV("priority", "INTERACTIVE");
    
    //jobReference.jobId and jobReference.location
    String jobId = null;
    String jobLocation = null;

    /* specifies default affectedRows = 0. because actually dml query failed or query
    returned no result set. */
    String affectedRows = "0";

    String errorMessage = null;
    kdZ[] selectResultList;
    // The first result entry holds the job reference and the second holds the affected row count,
    // so a single entry leaves the count at "0".
    try {
        selectResultList = S.Wi (new aon() as dl, L);
        if (selectResultList.Length > 0) {
            jobId = selectResultList[0].nB ("jobReference_jobId");
            jobLocation = selectResultList[0].nB ("jobReference_location");
        }
        if (selectResultList.Length > 1) {
            affectedRows = selectResultList[1].nB ("affectedrows");
        }
    } catch (Exception e) {
        errorMessage = Uv.Rx(e);
    }

    bool success = (errorMessage == null);

    if (W != null) {
        kow result = success ? aZj.l ("CREATED", affectedRows) :
                            aZj.w ("Failed to insert rows using DML", errorMessage);
        result.Add (jobId);
        result.Add (jobLocation);
        try {
            W.r (Mo.u, result);
        } catch (Exception e) {
            throw new lj("BigQuery", Uv.Rx(e), e);
        }
    }
    else {
        if (!success) {
            throw new lj ("GoogleBigQuery", "Could not process bulk insert request: " + errorMessage);
        }
    }

    // @affectedrows gets the count from the second entry, or "0" if the job failed or returned
    // only one entry.
    if (c) {
        S.WR("@affectedrows", affectedRows);
        S.gQ();
    }
}
}
}
