/*
 * Base for readers that walk stored entries and open archives named inside an entry's path. d
 * splits the path on the session separator and stops at the first segment whose extension marks an
 * archive. It then passes the entry either to cP, or to k with the archive location, the segments
 * and the index just past the archive. For remote sessions, the archive is first read through E
 * into archivePath while Y's current stream is swapped out. m creates the eF handler for an
 * archive kind.
 */
using System;
using static rxo220u.pO;


namespace rxo220u
{
	internal abstract partial class Set
	{
		protected internal readonly SMQ E;
		protected internal readonly Seh L;
		protected internal readonly SeV Y;
		protected internal readonly string G;
		protected internal readonly bool l;

		public Set(SMQ reader, Seh session, SeV streams)
		{
			E = reader;
			L = session;
			this.Y = streams;
			// Every type except FILE_INSTANCE and NONE counts as remote and uses "/" as its
			// separator.
			this.l = L.Y() != Sec.FILE_INSTANCE && session.Y() != Sec.NONE;
			G = this.l ? "/" : cuB.Y();
		}

		protected internal abstract void cP(SeS p0);

		public void d(SeS entry)
		{
			string[] parts = fg(entry.S(), true, G);
			ckS path = new ckS();
			eR kind = eR.UNSUPPORTED;
			string archiveName = null;
			int i = 0;
			for (; i < parts.Length; i++)
			{
				if (i > 0)
				{
					path.Mg(G);
				}
				string part = parts[i];
				path.Mg(part);
				kind = h(part);
				if (kind != eR.UNSUPPORTED)
				{
					archiveName = part;
					i++;
					break;
				}
			}
			// A gzip segment that comes last is not an archive. So "dir/a.csv.gz" goes to cP,
			// while "dir/a.zip/x.csv" goes to k with i = 2.
			bool isArchive = kind != eR.UNSUPPORTED && (kind != eR.GZIP || !(i == parts.Length));
			if (isArchive)
			{
				string archivePath = path.ToString();
				try
				{
					if (this.l)
					{
						archivePath = pO.T(pO.T(), archiveName);
						// The previous stream is restored in finally even when reading fails, so
						// later reads do not go into tempStream.
						SMS previous = this.Y.Y();
						SeS request = new SeS(L.Y(), path.ToString(), archiveName, true);
						SMA tempStream = new SMA(archivePath, false);
						this.Y.Y(tempStream);
						try
						{
							E.Fr(request);
						}
						finally
						{
							tempStream.yI();
							this.Y.Y(previous);
						}
					}
					k(entry, kind, archivePath, parts, i, path.ToString());
				}
				catch (System.Exception ex)
				{
					throw new pS(ex);
				}
				finally
				{
					if (this.l && pO.h(archivePath))
					{
						WO(archivePath);
					}
				}
			}
			else
			{
				cP(entry);
			}
		} // d

		protected internal abstract void k(SeS p0, Set.eR p1, string p2, string[] p3, int p4, string p5);

		protected internal static Set.eR h(string name)
		{
			// ".tar.gz" is tested before ".gz", so "A.TAR.GZ" gives TARGZ, and ".tgz" gives
			// UNSUPPORTED.
			name = name.ToLower();
			Set.eR kind;
			if (name.EndsWith(".zip"))
			{
				kind = Set.eR.ZIP;
			}
			else if (name.EndsWith(".tar.gz"))
			{
				kind = Set.eR.TARGZ;
			}
			else if (name.EndsWith(".tar"))
			{
				kind = Set.eR.TAR;
			}
			else if (name.EndsWith(".gzip") || name.EndsWith(".gz"))
			{
				kind = Set.eR.GZIP;
			}
			else
			{
				kind = Set.eR.UNSUPPORTED;
			}
			return kind;
		} // h

		protected internal string n(string basePath, string relativePath)
		{
			string result;
			// Drops one leading G, then joins with G. For example, a remote "dir/a.zip" with
			// "/x.csv" gives "dir/a.zip/x.csv".
			if (relativePath.StartsWith(G))
			{
				relativePath = cuZ.l(relativePath, 1);
			}
			if (this.l)
			{
				relativePath = fM(relativePath, cuB.Y(), "/");
			}
			if (!basePath.EndsWith(G))
			{
				basePath += G;
			}
			result = basePath + relativePath;
			return result;
		} // n

		protected internal Set.eF m(string path, Set.eR kind)
		{
			if (kind == eR.UNSUPPORTED)
			{
				throw new pS("The '" + path + "' is not supported.");
			}
			Set.eF archive = null;
			if (kind == Set.eR.ZIP)
			{
				archive = new Set.ez();
			}
			else if (kind == Set.eR.TAR || kind == Set.eR.TARGZ)
			{
				Set.ek tar = new Set.ek();
				tar.Y(kind == Set.eR.TARGZ);
				archive = tar;
			}
			else if (kind == Set.eR.GZIP)
			{
				archive = new Set.Si();
			}
			if (archive != null)
			{
				archive.cQ(path);
			}
			Set.eF result = archive;
			return result;
		} // m

		internal sealed class ek : SeR, Set.eF
		{
			public ek() { }
		} // ek

		internal sealed class ez : SeO, Set.eF
		{
			public ez() { }
		} // ez

		internal sealed class Si : Seu, Set.eF
		{
			/// <summary>
			/// Reports exactly one entry; cg ignores its index and returns O().
			/// </summary>
			public int BQ()
			{
				int count = 1;
				return count;
			}

			public string cg(int index)
			{
				string name = O();
				return name;
			}

			public void cX(string name)
			{
				K();
			}

			public Si() { }
		} // Si

		internal interface eF
		{
			void cQ(string p0);
			void BP();
			int BQ();
			string cg(int p0);
			void cX(string p0);
			void cZ(string p0);
			void Dispose();
		} // eF
	} // Set
}
