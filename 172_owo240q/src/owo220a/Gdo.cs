/*
 * Base class for download jobs that fetch one stage file by index. Td builds the settings once
 * with uf, then calls the subclass's VY in a loop. Errors that are or wrap an IG are retried after
 * a sleep, other errors are rethrown at once, and after the retry limit the last IG is thrown.
 * Subclasses extend uf with storage details and fill g, which r returns.
 */
using System;

namespace owo220a
{
	internal abstract class Gdo : XkZ
	{
		protected internal int h;
		protected internal GTB L;
		protected internal string a;
		protected internal dG X;
		/// <summary>
		/// Result row filled by VY; it stays null until a try succeeds.
		/// </summary>
		protected internal string[] g;

		public abstract string nB();

		protected internal abstract void VY(VWX settings);

		protected internal Gdo(int index, string destination, GTB stage, dG connection)
		{
			a = destination;
			this.L = stage;
			this.h = index;
			X = connection;
		}

		public void Td(XXC context)
		{
			int attempt = 0;
			Exception failure = null;
			int maxRetries = XBV.e(X);
			int delay = XBV.M(X);
			VWX settings = uf();
			while (true)
			{
				try
				{
					attempt++;
					this.VY(settings);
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
						// throw; rethrows a non-retryable error with its original stack trace.
						throw;
					}
					// With maxRetries 2, the third failing try ends the loop with that error.
					if (attempt > maxRetries)
					{
						failure = retryable;
						break;
					}
					if (retryable.v() > 0)
					{
						delay = retryable.v();
					}
					// Retries are logged only when the connection has a log and its level is at
					// least 2.
					if (X.fc() != null && X.ap() >= 2)
					{
						WQ log = X.fc();
						string message = "Retrying the request attempt number [{0}] after finding error: {1}";
						object[] arguments = new object[2];
						arguments[0] = attempt;
						arguments[1] = IF.nW(retryable);
						log.YW(2, "Uploader ", Ws.j(message, arguments));
					}
				}
				// Only a retryable failure reaches this line, since both success and giving up
				// leave through break.
				System.Threading.Thread.Sleep(delay);
			}
			if (failure != null)
			{
				throw failure;
			}
		}

		protected internal virtual VWX uf()
		{
			VWX settings = XBF.F();
			FY.U(settings, (LU)X);
			// Query stage values come from the stage's dci entry for this job's index, when
			// present.
			if (this.L != null && this.L.dci != null)
			{
				if (this.L.dci[this.h].ContainsKey("smkId"))
				{
					settings.nT("_querystagesmkid", this.L.dci[this.h].C(""));
				}
				if (this.L.dci[this.h].ContainsKey("queryId"))
				{
					settings.nT("_querystagequeryid", this.L.dci[this.h].C("queryId"));
				}
				if (this.L.dci[this.h].ContainsKey("queryStageMasterKey"))
				{
					settings.nT("_querytagemasterkey", this.L.dci[this.h].C("queryStageMasterKey"));
				}
			}
			return settings;
		}

		public string[] r()
		{
			return g;
		}
	}
}
