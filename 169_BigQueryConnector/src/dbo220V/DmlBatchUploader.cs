/*
 * Serializes the rows through the base w into one upload string, runs it as a single job, and
 * finishes with o or D depending on N. When c is set, @affectedrows is the count that w returned,
 * or "0" if o returned false.
 */
using Interop.QueryBuilder;

namespace dbo220V {
sealed class DmlBatchUploader : aZw {

public DmlBatchUploader(kqR inS, kdZ inMd, Mo inSc) :
base(inS, inMd, inSc) {
}

public override void Qi(Md inResult, int[] addrMap /*zu schreibende Spalten*/, wxa[] inst)
{
    w();

    kop b = new kop();
    int intStart = w(inResult, addrMap, inst, b);

    L.RV("UploadData", b.ToString());
    kdZ[] jobResults = S.Wi(new anp() as dl, L);
    
    string jobId = jobResults[0].nB("JobId");
    string location = jobResults[0].nB("Region");

    bool cleanedDest;

    if (N) {
        cleanedDest = o(jobId, location, intStart);
    }
    else {
        D(jobId, location, intStart);
        cleanedDest = true;
    }

    if (c) {
        S.WR("@affectedrows", cleanedDest ? string.Concat(intStart) : "0");
        S.gQ();
    }
}
}
}
