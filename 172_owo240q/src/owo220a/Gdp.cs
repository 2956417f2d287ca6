/*
 * Base class for upload jobs that send one data buffer to a stage. Setters called before Td supply
 * the overwrite flag, sizes, compressions and a target suffix, and C() creates the report row. Td
 * builds the settings once with uX and retries the subclass's Vm: IG errors are retried with
 * sleeps, others are rethrown, and the last IG is thrown past the limit. Afterwards, but only if
 * C() was called, it fills the row with source, target, sizes, compressions and an Uploaded or
 * Skipped status.
 */
using System;

namespace owo220a
{
	internal abstract class Gdp : XkZ
	{
		protected internal Um W;
		protected internal GTB e;
		protected internal dG O;
		protected internal string X;
		/// <summary>
		/// Overwrite flag; when it is false, subclasses skip targets whose existence check passes.
		/// </summary>
		protected internal bool dal;
		protected internal string[] G;
		/// <summary>
		/// Set by subclasses when the upload was skipped.
		/// </summary>
		protected internal bool dam;
		protected internal long n;
		protected internal long dan;
		/// <summary>
		/// Suffix appended to X to form the real target name.
		/// </summary>
		protected internal string H;
		protected internal string c;
		protected internal string T;

		public abstract string nB();

		protected internal abstract void Vm(VWX settings);

		public Gdp(bool overwrite, string target, Um data, GTB stage, dG connection)
		{
			W = data;
			dal = overwrite;
			e = stage;
			X = target;
			O = connection;
		}

		public void Td(XXC context)
		{
			int attempt = 0;
			Exception failure = null;
			int maxRetries = XBV.e(O);
			int delay = XBV.M(O);
			VWX settings = uX();
			while (true)
			{
				try
				{
					attempt++;
					this.Vm(settings);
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
						throw;
					}
					if (attempt > maxRetries)
					{
						failure = retryable;
						break;
					}
					if (retryable.v() > 0)
					{
						delay = retryable.v();
					}
					if (O.fc() != null && O.ap() >= 2)
					{
						WQ log = O.fc();
						string message = "Retrying the request attempt number [{0}] after finding error: {1}";
						object[] arguments = new object[2];
						arguments[0] = attempt;
						arguments[1] = IF.nW(retryable);
						log.YW(2, "Uploader ", Ws.j(message, arguments));
					}
				}
				System.Threading.Thread.Sleep(delay);
			}
			if (failure != null)
			{
				// Only a retryable error reaches this throw, and the report row is left unfilled.
				throw failure;
			}
			// G stays null unless C() was called, so no report is built without it.
			if (G != null)
			{
				string target = X;
				if (!IF.Uq(H))
				{
					target += H;
				}
				a("Source", X, GTN.X, G);
				a("SourceSize", IF.Ur(n), GTN.X, G);
				a("Target", target, GTN.X, G);
				a("SourceCompression", c, GTN.X, G);
				a("TargetCompression", this.T, GTN.X, G);
				// A skipped file reports a target size of 0 and a message naming the target.
				if (dam)
				{
					a("Status", "Skipped", GTN.X, G);
					a("TargetSize", "0", GTN.X, G);
					string[] values = new string[1];
					values[0] = target;
					a("Message", IF.sf("File with same destination name and checksum already exists: {0}", values), GTN.X, G);
				}
				else
				{
					a("Status", "Uploaded", GTN.X, G);
					a("TargetSize", IF.Ur(dan), GTN.X, G);
				}
				// Encryption is filled only for stages with dcg set; otherwise that column stays
				// null.
				if (e.dcg)
				{
					a("Encryption", "Encrypted", GTN.X, G);
				}
			}
		}

		protected internal virtual VWX uX()
		{
			VWX settings = XBF.F();
			FY.U(settings, (LU)O);
			// Uploads always take query stage values from the first dci entry.
			if (e != null && e.dci != null && e.dci[0] != null)
			{
				if (e.dci[0].ContainsKey("smkId"))
				{
					settings.nT("_querystagesmkid", e.dci[0].C(""));
				}
				if (e.dci[0].ContainsKey("queryId"))
				{
					settings.nT("_querystagequeryid", e.dci[0].C("queryId"));
				}
				if (e.dci[0].ContainsKey("queryStageMasterKey"))
				{
					settings.nT("_querytagemasterkey", e.dci[0].C("queryStageMasterKey"));
				}
			}
			return settings;
		}

		public void C()
		{
			G = new string[GTN.X.Length];
		}

		public void F(bool overwrite)
		{
			dal = overwrite;
		}

		public void x(long sourceSize)
		{
			n = sourceSize;
		}

		public void C(string sourceCompression)
		{
			c = sourceCompression;
		}

		public void M(long targetSize)
		{
			dan = targetSize;
		}

		public void U(string targetCompression)
		{
			this.T = targetCompression;
		}

		public void b(string suffix)
		{
			H = suffix;
		}

		public string[] t()
		{
			return G;
		}

		/// <summary>
		/// Writes value into the row at column's position in columns; a column not found there is
		/// ignored.
		/// </summary>
		protected internal static void a(string column, string value, string[] columns, string[] row)
		{
			int index = IF.Ue(columns, column);
			if (index >= 0)
			{
				row[index] = value;
			}
		}
	}
}
