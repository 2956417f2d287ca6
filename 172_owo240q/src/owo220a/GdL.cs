/*
 * Runs one upload step inside an execution context. cS reads the connection and the saved storage
 * type from the context's state N, then sends the source buffer either to Azure through a GoT
 * client or to S3 through Gjj. Both upload paths retry errors that are or wrap an IG, sleeping
 * between tries, and catch every other exception. Instead of throwing, they write the storage
 * type, iterator id and any error text back into N and then call Ef. Call a before cS so the
 * source buffer is set.
 */
using System;

namespace owo220a
{
	internal class GdL : Gom, mI
	{
		private Um source;
		private dG connection;

		public void a(Um data)
		{
			source = data;
		}

		public string PB()
		{
			return null;
		}

		public void cS(VTd context)
		{
			this.p(context);
			connection = (dG)this.N.Hn("connection");
			string iteratorId = this.N.HY("_uploaditeratorid");
			string storageType = this.N.HY("_storagetype");
			// An empty saved type falls back to o(). Any value other than "azure" or "aws" throws.
			if (IF.Uq(storageType))
			{
				storageType = o();
			}
			string tableName;
			if (IF.Uj(storageType, "azure"))
			{
				tableName = this.N.HY("_uploadtablename");
				UploadToAzure(iteratorId, tableName);
			}
			else if (IF.Uj(storageType, "aws"))
			{
				UploadToS3(iteratorId);
			}
			else
			{
				throw new Ad("Upload", "Unknown region type " + storageType + ".");
			}
		}

		private void UploadToS3(string iteratorId)
		{
			int attempt = 0;
			Exception pendingError = null;
			int maxRetries = XBV.e(connection);
			int delay = XBV.M(connection);
			// The iterator id is read through IF.z with 0 as fallback and stored as _s3uploadindex
			// in czg, the same settings object passed to Gjj.a.
			int uploadIndex = IF.z(iteratorId, 0);
			czg.nT("_s3uploadindex", IF.UK(uploadIndex));
			while (true)
			{
				try
				{
					attempt++;
					Gjj.a(czg.HH("_uploadobjectidentifier"), czg, source);
					break;
				}
				catch (Ad ex)
				{
					// An Ad that is not itself an IG is searched down its inner-exception chain
					// when IF.nl reports an IG. If none is found, the error is final.
					IG retryable = ex as IG;
					if (retryable == null && IF.nl(ex, typeof(IG)))
					{
						for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
						{
							retryable = inner as IG;
							if (retryable != null)
							{
								break;
							}
						}
					}
					if (retryable == null)
					{
						pendingError = ex;
						break;
					}
					// attempt counts tries. With maxRetries 3, the fourth failing try stops the
					// loop: one first try plus three retries.
					if (attempt > maxRetries)
					{
						pendingError = retryable;
						break;
					}
					// A positive hint from the error replaces the delay and stays in force for all
					// later retries.
					if (retryable.v() > 0)
					{
						delay = retryable.v();
					}
					if (!IF.Uq(cze))
					{
						AE log = AE.F(cze);
						string message = "Retrying the request attempt number [{0}] after finding error: {1}";
						object[] arguments = new object[2];
						arguments[0] = attempt;
						arguments[1] = IF.nW(retryable);
						log.I(1, Ws.j(message, arguments));
					}
					System.Threading.Thread.Sleep(delay);
				}
				catch (Exception ex)
				{
					// Errors that are not Ad are never retried.
					pendingError = ex;
					break;
				}
			}
			// Failures are recorded rather than thrown, so callers learn of them from
			// _uploadpendingerror after Ef.
			this.N.TW("_storagetype", "aws");
			this.N.TW("_uploaditeratorid", iteratorId);
			if (pendingError != null)
			{
				this.N.TW("_uploadpendingerror", IF.nW(pendingError));
			}
			this.N.Ef();
		}

		private void UploadToAzure(string iteratorId, string tableName)
		{
			int attempt = 0;
			Exception pendingError = null;
			int delay = XBV.M(connection);
			int maxRetries = XBV.e(connection);
			while (true)
			{
				try
				{
					attempt++;
					// A new client is built from czg on every try.
					GoT client = new GoT(czg);
					// Here iteratorId, not a name taken from the settings, is the upload target.
					client.j(iteratorId, source);
					break;
				}
				catch (Ad ex)
				{
					IG retryable = ex as IG;
					if (retryable == null && IF.nl(ex, typeof(IG)))
					{
						for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
						{
							retryable = inner as IG;
							if (retryable != null)
							{
								break;
							}
						}
					}
					if (retryable == null)
					{
						pendingError = ex;
						break;
					}
					if (attempt > maxRetries)
					{
						pendingError = retryable;
						break;
					}
					if (retryable.v() > 0)
					{
						delay = retryable.v();
					}
					if (!IF.Uq(cze))
					{
						AE log = AE.F(cze);
						string message = "Retrying the request attempt number [{0}] after finding error: {1}";
						object[] arguments = new object[2];
						arguments[0] = attempt;
						arguments[1] = IF.nW(retryable);
						log.I(1, Ws.j(message, arguments));
					}
					System.Threading.Thread.Sleep(delay);
				}
				catch (Exception ex)
				{
					pendingError = ex;
					break;
				}
			}
			this.N.TW("_uploaditeratorid", iteratorId);
			this.N.TW("_storagetype", "azure");
			if (pendingError != null)
			{
				this.N.TW("_uploadpendingerror", IF.nW(pendingError));
			}
			this.N.Ef();
		}
	}
}
