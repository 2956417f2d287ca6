/*
 * Finds the first entry in a file listing that passes a check and hands it to E.UG, then stops.
 * Before listing, it forces type detection off and turns off subdirectory scanning on E, and in
 * finally it sets both options back to empty strings and calls E.hj. A failure on one entry does
 * not stop the loop. Only when no entry succeeds is the first failure rethrown, wrapped in Snh.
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
    using System.IO.Compression;

    internal class PCK : PCS, ell
    {
        #region Public Methods

        public void Xc(CWh req)
        {
            try
            {
                this.l(req);

                string documentPath = Iou.o(this.E, this.U);
                IoK.u(documentPath);

                // These settings apply only for this call and are cleared in finally, so later
                // operations on E do not inherit them.
                this.E.fh("__TypeDetectionScheme", "None");
                this.E.fh("__IncludeSubdirectories", "false");

                Ceb[] files = this.E.UO(this.E.ht(), this.E.hk(), null);

                if (files.Length > 0)
                {
                    Exception exception = null;

                    foreach (Ceb fi in files)
                    {
                        try
                        {
                            // Entries for which l() is true are skipped. The first entry that
                            // succeeds clears any earlier failure and ends the loop.
                            if (!fi.l())
                            {
                                this.E.UG(fi.J(), fi.A(), fi.D());

                                exception = null;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the first failure is kept. If entries 1 and 2 throw and entry 3
                            // succeeds, nothing is thrown; if all three throw, entry 1's exception
                            // is thrown.
                            if (exception == null)
                            {
                                exception = ex;
                            }
                        }
                    }

                    if (exception != null)
                    {
                        throw exception;
                    }
                }
            }
            catch (Exception ex)
            {
                // Both the rethrown entry failure and any setup failure reach the caller wrapped
                // in Snh.
                throw new Snh(ex);
            }
			finally
			{
				// The options are reset to empty strings, not to the values they had before the
				// call.
				E.fh("__TypeDetectionScheme", "");
				E.fh("__IncludeSubdirectories", "");
				try
				{
					// Failures in hj are swallowed so that cleanup cannot replace the exception
					// already being thrown.
					E.hj();
				}
				catch (Exception)
				{

				}
			}
        }
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string XL() {

            string topText = "";
            return topText;
        }
        #endregion
    }
}
