/*
 * Wraps another storage source and filters its directory listings by depth; every other operation
 * is passed through unchanged. The depth limit comes from the IncludeSubdirectories and
 * DirectoryRetrievalDepth settings.
 */
namespace rxo220u
{
	internal sealed class StR : SMQ, IX
	{
		private readonly SMQ source;
		private readonly Seh connection;

		public StR(SMQ source, Seh conn)
		{
			this.source = source;
			connection = conn;
		}

		public void Fr(SeS file)
		{
			source.Fr(file);
		}

		public SIl Fv(SeS pFile)
		{
			SIl subFiles = Sen.h();
			// Depth -1, the default, keeps every entry. With IncludeSubdirectories off, depth is
			// forced to 0 regardless of DirectoryRetrievalDepth.
			bool bIncludeSubdirectories = pO.QH(connection.K("IncludeSubdirectories"), false);
			int depth = pO.Qw(connection.K("DirectoryRetrievalDepth"), -1);
			if (!bIncludeSubdirectories)
				depth = 0;

			string prefix = pFile.S();
			SIl folderContents = source.Fv(pFile);

			foreach (SeS tmpFile in folderContents)
			{
				string tmpName = tmpFile.S();
				// The relative name is the entry path with the folder prefix removed. If the
				// prefix is longer than the path, or nothing remains, G() is used instead.
				string relativeName = (prefix.Length <= tmpName.Length) ? cuZ.l(tmpName, prefix.Length) : "";
				if (relativeName.Length == 0)
					relativeName = tmpFile.G();

				// rd is the number of pieces pO.fg returns minus one, so a one-piece name has rd 0
				// and is kept even at depth 0.
				int rd = pO.fg(relativeName, true, "/").Length - 1;
				if (rd <= depth || depth == -1)
					subFiles.Add(tmpFile);
			}

			return subFiles;
		}

		public void Bk()
		{
			source.Bk();
		}

		public bool Fu(SeS file)
		{
			return source.Fu(file);
		}

		public void NP(SeS fromFile, SeS toFile)
		{
			source.NP(fromFile, toFile);
		}

		public void NQ(SeS fromFile, SeS toFile)
		{
			source.NQ(fromFile, toFile);
		}

		public void Ng(SeS file, cIZ reader)
		{
			source.Ng(file, reader);
		}

		public void yI()
		{
			source.yI();
		}
	}
}
