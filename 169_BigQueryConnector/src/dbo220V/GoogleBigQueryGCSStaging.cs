/*
 * Stages rows in a Cloud Storage bucket and then loads them into a table with a load job. Qi
 * serializes the rows through the base w, uploads them as one file, and waits on a
 * GcsTransferListener. It then starts a job that reads the file as newline-delimited JSON and
 * appends it to the TableId table. The staged file is deleted afterwards whether or not the load
 * worked, and the storage client is released in the outer finally. Upload and load errors become
 * rejected result rows when W is set, and lj exceptions otherwise.
 */
using System;
using Interop.QueryBuilder;

namespace dbo220V {
sealed class GcsTransferListener : adg {

/// <summary>
/// Done and Error are volatile because transfer callbacks set them while WaitForCompletion polls
/// from the calling thread.
/// </summary>
public volatile bool Done = false;

public volatile String Error = null;

public GcsTransferListener() {
}

public void mi(ada args) {
}

public void mO(ada args) {
    Done = true;
}

/// <summary>
/// Error is set before Done, so a waiter that sees Done also sees the message.
/// </summary>
public void ms(object args) {
    Exception s = ((ayo) args).k();
    Error = Uv.Rx(s);
    Done = true;
}

public void me(adk args) {
}

public void mn(adk args) {
    Done = true;
}

/// <summary>
/// Loops until mO, mn or ms sets Done, calling aZj.t(sc, 250) between checks.
/// </summary>
public void WaitForCompletion() {
    object sc = new object();
    for (; !Done;) {
        aZj.t(sc, 250);
    }
}
}

sealed class GcsStagingUploader : aZw {

public GcsStagingUploader(kqR inS, kdZ inMd, Mo inSc) :
base(inS, inMd, inSc) {
}

public override void Qi(Md inResult, int[] addrMap /*zu schreibende Spalten*/, wxa[] inst)
{
    w();

    kop tr = new kop();
    int intStart = w(inResult, addrMap, inst, tr);

    kon content = new kon(Uv.RP(tr.ToString()));

    adi gcsSettings = new adi();
	gcsSettings.G = L.nB("OAuthAccessToken");

    String remoteFileName;
    
    gcsSettings.x = L.nB("GCSBucket");
    if (Uv.QK(gcsSettings.x))
    {
        throw new lj("GoogleBigQuery", "A GCSBucket must be provided in GCSStaging mode");
    }

    remoteFileName = Uv.Cs(L.nB("GCSBucketFolder"), "");
    // A folder of just "/" counts as no folder, so the file goes to the bucket root.
    if (remoteFileName.Equals("/"))
        remoteFileName = "";
    string remoteFileNameLocalBuild = L.nB("FixedGCSFileName");
    // Without FixedGCSFileName, the name is built from a fixed prefix, Uv.p() and the .json
    // extension.
    if (Uv.QK(remoteFileNameLocalBuild))
    {
        remoteFileNameLocalBuild = "evdefen_stage_" + Uv.p() + ".json";
    }

    ayZ gcsClient = ayZ.U(gcsSettings, (te) S.ea ("connection"));

    try
    {
        ada pCont = new ada(remoteFileNameLocalBuild);
        pCont.N(remoteFileName);
        pCont.p(content);

        GcsTransferListener cb = new GcsTransferListener();
        gcsClient.k(cb);

        try
        {
            gcsClient.mh(pCont);
        } catch (lj) {
            throw;
        } catch (Exception filetransferException) {
            throw new lj("GoogleBigQuery", Uv.Rx(filetransferException), filetransferException);
        }

        cb.WaitForCompletion();
        // An upload error ends the call here, before any load job starts; the return still runs
        // the outer finally.
        if (!Uv.QK(cb.Error))
        {
            if (W != null)
            {
                kow uploadReject = aZj.w("Unable to upload rows into GCS", cb.Error);
                uploadReject.Add("");
                uploadReject.Add("");
                try {
                    W.r(Mo.u, uploadReject);
                } catch (Exception resse) {
                    throw new lj("BigQuery", Uv.Rx(resse), resse);
                }
            }
            else
            {
                throw new lj("GoogleBigQuery", "Could not upload rows into GCS: " + cb.Error);
            }
            return;
        }

        // Builds bucket/folder/file with exactly one slash between the parts: bucket b with folder
        // stage or /stage/ gives b/stage/f.json, and no folder gives b/f.json.
        kop r = new kop();
        r.nC("")
        .nC(gcsSettings.x);
        if (false == Uv.QK(remoteFileName)) 
        {
            if (false == remoteFileName.StartsWith("/"))
            {
                r.nC("/");
            }
            r.nC(remoteFileName);
            if (false == remoteFileName.EndsWith("/"))
            {
                r.nC("/");
            }
        }else{
            r.nC("/");
        }
        r.nC(remoteFileNameLocalBuild);

        L.RV("SourceURIs", r.ToString());
        L.RV("DestinationTable", L.nB("TableId"));
        L.RV("SourceFormat", "NEWLINE_DELIMITED_JSON");
        // CREATE_NEVER requires the table to already exist, and WRITE_APPEND adds the rows to what
        // it holds.
        L.RV("CreateDisposition", "CREATE_NEVER");
        L.RV("WriteDisposition", "WRITE_APPEND");
        
        // Only an lj from the job is kept for reporting after cleanup; any other exception still
        // passes through the finally.
        lj loadException = null;
        String jobId = "";
        String location = "";
        bool cleanedDest;
        try {
            kdZ[] jobResults = S.Wi(new ank() as dl, L);
            jobId = jobResults[0].nB("JobId");
            location = jobResults[0].nB("Region");
            cleanedDest = o(jobId, location, intStart);
        } catch (lj e) {
            cleanedDest = false;
            loadException = e;
        }
        finally {
            // The staged file is deleted whatever the load result, using a fresh listener because
            // the first one already has Done set.
            adk deleteCp = new adk(remoteFileNameLocalBuild);
            deleteCp.o(remoteFileName);

            cb = new GcsTransferListener();
            gcsClient.k(cb);
            gcsClient.md(deleteCp);
            cb.WaitForCompletion();

            if (loadException != null) {
                if (W != null) {
                    kow loadReject = aZj.w("Unable to load rows from GCS to BigQuery", Uv.Rx(loadException));
                    loadReject.Add(jobId);
                    loadReject.Add(location);
                    try {
                        W.r(Mo.u, loadReject);
                    } catch (lj) {
                        throw ;
                    }catch (Exception result) {
                        throw new lj("GoogleBigQuery", Uv.Rx(result), result);
                    }
                } else {
                    throw loadException;
                }
            } else {
                // A delete error is raised only when the load worked, so it never replaces a load
                // failure.
                if (!Uv.QK(cb.Error)) {
                    throw new lj("GoogleBigQuery", "Could not delete staged rows from GCS: " + cb.Error);
                }
            }
        }

        // The affected count is the one w returned, used only if o reported success.
        if (c) {
            S.WR("@affectedrows", cleanedDest ? string.Concat(intStart) : "0");
            S.gQ();
        }
    }finally{
        gcsClient.A();
    }
}
}
}
