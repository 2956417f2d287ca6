/*
 * Wraps another storage object and forwards every operation to it unchanged, except copy. Copy is
 * turned into per-file copies placed under a target folder named after the source.
 */
using System;

namespace rxo220u
{
	internal class SMf : SMQ, IX
	{
		private readonly SMQ inner;
		private readonly Seh connection;

		public SMf(SMQ innerStorage, Seh settings)
		{
			this.inner = innerStorage;
			this.connection = settings;
		}

		public void Fr(SeS entry)
		{
			this.inner.Fr(entry);
		}

		public SIl Fv(SeS entry)
		{
			SIl entries = this.inner.Fv(entry);
			return entries;
		}

		public void Bk()
		{
			this.inner.Bk();
		}

		public bool Fu(SeS entry)
		{
			bool result = this.inner.Fu(entry);
			return result;
		}

		public void NP(SeS source, SeS target)
		{
			// When source.l() holds, the source is listed to unlimited depth with subdirectories,
			// and each entry whose j() holds is copied on its own.
			if (source.l())
			{
				bool includeSubdirectories = pO.QH(this.connection.K("IncludeSubdirectories"), false);
				int retrievalDepth = pO.Qw(this.connection.K("DirectoryRetrievalDepth"), -1);
				JQl<SeS> entries;
				try
				{
					// The listing settings are forced only for this call. The finally block
					// restores the caller's values even if the listing throws.
					this.connection.j().NI("DirectoryRetrievalDepth", "-1");
					this.connection.j().NI("IncludeSubdirectories", "true");
					entries = this.inner.Fv(source);
				}
				finally
				{
					this.connection.j().NI("IncludeSubdirectories", string.Concat(includeSubdirectories));
					this.connection.j().NI("DirectoryRetrievalDepth", string.Concat(retrievalDepth));
				}
				if (entries != null)
				{
					// Cutting the source path off keeps each entry's relative part. For example,
					// with source "c/dir" named "dir", target "c2/out" and entry "c/dir/x/a.txt",
					// the path is "c2/out/dir//x/a.txt", which the collapse below turns into
					// "c2/out/dir/x/a.txt".
					int prefixLength = source.S().Length;
					cue<SeS> enumerator = entries.U();
					try
					{
						while (enumerator.MoveNext())
						{
							SeS entry = enumerator.Current;
							if (entry.j())
							{
								string path = target.S() + "/" + source.G() + "/" + entry.S().Substring(prefixLength);
								// Runs of "/" are collapsed to one "/", and a trailing "/" is
								// dropped next.
								path = pO.fw(path, "\\/+", "/");
								if (path.EndsWith("/"))
								{
									path = cuZ.m(path, 0, path.Length - 1);
								}
								this.inner.NP(entry, new SeS(Sec.AzureBlob, path, entry.G(), entry.j()));
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((System.IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			else
			{
				// For a single item, the target becomes the target path plus "/" plus the source
				// name. For example, "c2/out" and "a.txt" give "c2/out/a.txt".
				string path = target.S();
				if (!path.EndsWith("/"))
				{
					path += "/";
				}
				path += source.G();
				this.inner.NP(source, new SeS(Sec.AzureBlob, path, source.G(), source.j()));
			}
		}

		public void NQ(SeS source, SeS target)
		{
			this.inner.NQ(source, target);
		}

		public void Ng(SeS target, cIZ input)
		{
			this.inner.Ng(target, input);
		}

		public void yI()
		{
			this.inner.yI();
		}
	}
}
