/*
 * Keeps one transaction state in a connection cache under the key "CurrentBatchFile" and acts on
 * the transaction verb passed in the request. Xc reads the "Verb" input. BEGIN, or SETAUTOCOMMIT
 * with AutoCommit false, replaces the stored state with a fresh one. COMMIT flushes the state's
 * PCY writer and then resets the state. ROLLBACK either hands the batch identifier to PCo or cuts
 * back or deletes the batch file recorded in the state. T is the shared reader for the stored
 * state, and ResetTransactionState is the shared writer, so every verb after BEGIN sees the same
 * QU object until the next reset.
 */
namespace rvp220H {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// QU is the mutable transaction record kept in the cache: r counts commits, w identifies the
    /// batch, d and M drive the file rollback, E holds the insert mode, c holds the autocommit flag
    /// and H is the writer flushed on commit.
    /// </summary>
    internal class MeldaNix : PCS, ell {     public sealed class QU {

            public SFP Q;
            public int r;
            public string w;
            /// <summary>
            /// Rollback reads d as a three-way switch: -1 leaves the file alone, 0 deletes it and
            /// any positive value truncates it to that length.
            /// </summary>
            public long d;
            public string M;
            public string E;
            public bool c;

            /// <summary>
            /// Starts null here, but ResetTransactionState always assigns a new PCY, so commit can
            /// call H.I on any state that was created by a reset.
            /// </summary>
            public PCY H = null;
    }public static MeldaNix.QU T(Stu c) {

            // Returns null when nothing is cached, and every caller must handle that case; Xc does
            // so by skipping commit and rollback.
            MeldaNix.QU status = null;
            eag cache = c.At();

            if (cache.Mt("CurrentBatchFile") != null)
            {
                status = (MeldaNix.QU)SoS.OQ(cache, "CurrentBatchFile");
            }

            return status;
    }
    public void Xc(CWh req) {

            this.l(req);

            // The insert mode defaults to "SingleFile" when the connection properties do not set
            // InsertMode.
            PCo insertMethod = new PCo(this.s, ShP.yP(this.U.jE("InsertMode"), "SingleFile"), this.E);

            string verb = req.jp("Verb");
            // A missing AutoCommit input counts as true, so a plain SETAUTOCOMMIT without
            // AutoCommit=false falls to the else branch and does not reset the state.
            bool storedAutoCommit = ShP.yO(req.jp("AutoCommit"), true);
            MeldaNix.QU txStatus;

            // Report AUTOCOMMIT state
            if (ShP.yW(verb, "GETAUTOCOMMIT"))
            {
                // GETAUTOCOMMIT always reports "false" and does not return. It then reaches the
                // else branch, where no commit or rollback verb matches, so nothing else happens.
                req.NM("AutoCommit", "false");
                req.sk();
            }

            // Change AUTOCOMMIT state
            if (ShP.yW(verb, "BEGIN") || (ShP.yW(verb, "SETAUTOCOMMIT") && !storedAutoCommit))
            {
                // BEGIN throws away any existing state, including a writer whose output was never
                // flushed.
                ResetTransactionState(req, storedAutoCommit);
			}
			else
			{
                txStatus = MeldaNix.T(this.E);

                // Commit operation
                if (ShP.yW(verb, "COMMIT") || ShP.yW(verb, "INTERNAL_COMMIT"))
				{
                    // A commit with no stored state does nothing. INTERNAL_COMMIT only increments
                    // r; it neither flushes nor resets.
                    if (txStatus != null)
					{
                        txStatus.r++;

                        if (ShP.yW(verb, "COMMIT"))
						{
							try
							{
                                txStatus.H.I(req);
							}
							finally
							{
                                // The reset runs in finally, so a flush that throws still replaces
                                // the state instead of leaving the failed writer in place.
                                ResetTransactionState(req, storedAutoCommit);
							}
						}
					}
				}
                // Rollback operation
                else if (ShP.yW(verb, "ROLLBACK"))
                {
                    // A reset sets w to "", so a rollback right after BEGIN does nothing unless w
                    // was filled in between.
                    if (txStatus != null && !ShP.wL(txStatus.w))
                    {

                        try
                        {
                            // FilePerBatch keeps one file per batch, so rollback passes the batch
                            // identifier w to PCo instead of cutting back a shared file.
                            if (ShP.yW(txStatus.E, "FilePerBatch"))
                            {
                                insertMethod.o(txStatus.w);
                                insertMethod.J();
                            }
                            else
                            {
                                //We apply to the CurrentBatchFile the rollback of the transaction
                                RollbackBatchFile(req, txStatus);
                            }
                        }
                        catch (System.Exception exc)
                        {
                            // Any rollback failure, including from RollbackBatchFile, is rethrown
                            // as SFC with an empty code, and the state is still reset in finally.
                            throw new SFC("", "Couldn't rollback the transaction, error : " + ShP.YR(exc));
                        }
                        finally
                        {
                            ResetTransactionState(req, storedAutoCommit);
                        }
                    }
                }
				
			}
	}
	private static void ResetTransactionState(CWh req, bool autocommit)
        {
            // Writes to the cache returned by SoS.JN for the request. Each call builds a new QU
            // rather than clearing the old one.
            eag cs = SoS.JN(req);

            // Create the current transaction state
            MeldaNix.QU newSt = new MeldaNix.QU();
            newSt.Q = SFP.o();
            newSt.r = 0;
            newSt.w = "";
            newSt.H = new PCY();
            // d = -1 marks that the file was not changed, so RollbackBatchFile neither truncates
            // nor deletes it.
            newSt.d = -1;
            newSt.c = autocommit;
            
            SoS.T(cs, "CurrentBatchFile", newSt);
   }
    /// <summary>
    /// Method to apply the rollback of the transaction
    /// </summary>
    private void RollbackBatchFile(CWh req, MeldaNix.QU txStatus)
        {
            // The pending writer output is flushed first, and only then is the file cut back. For
            // example, d = 500 truncates M to 500, d = 0 deletes M and d = -1 leaves M as it is.
            txStatus.H.I(req);

            if (!ShP.wL(txStatus.M))
            {
                if (txStatus.d > 0) //its a modify request - we cut the file to the initial length
                {
                    IIC file = new IIC(txStatus.M, "rw");

                    file.sO(txStatus.d);

                    file.D();

                }
                else if (txStatus.d == 0) //its a insert request - we delete the file
                {
                    ShP.ht(txStatus.M);
                }
            }
    }
    /// <summary>
    /// Returns null.
    /// </summary>
    public string XL() {

            string topText = null;
            return topText;
        }
    }
}
