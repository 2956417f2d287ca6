/*
 * Lists an Azure Data Lake Gen2 path. It sends filesystem GET requests carrying recursive,
 * directory and continuation parameters, and repeats them while the response has an
 * x-ms-continuation header. Wc parses each element under /json/paths/ and calls sL back on this
 * object, which adds one SeS per element. When the listed path turns out to be a single file, the
 * result is an empty list.
 */
using System;

namespace rxo220u
{
	internal sealed class StS : St
	{
		private string basePath;
		private readonly SMG requester;
		private readonly Seh connection;
		private bool matchedFile;
		private SIl results;
		private bool relativeNames;

		public StS(SMG httpRequester, Seh settings)
		{
			this.requester = httpRequester;
			this.connection = settings;
		}

		public SIl m(string path)
		{
			this.results = Sen.K(this.connection);
			this.matchedFile = false;
			this.relativeNames = false;
			if (!pO.YF(path))
			{
				// basePath always ends in "/" so that names can be appended directly, and it is ""
				// for an empty path.
				this.basePath = (path.EndsWith("/") ? path : (path + "/"));
			}
			else
			{
				this.basePath = "";
			}
			string continuation = null;
			string fileSystemPath = StW.n(this.connection.w("ADLGen2FileSystem"), "", false);
			string url;
			do
			{
				url = this.connection.w("ADLGen2Domain") + fileSystemPath;
				// Subdirectories are included only when IncludeSubDirectories is set, and the
				// default is false.
				url += this.BuildQuery(path, continuation, pO.QH(this.connection.K("IncludeSubDirectories"), false));
				string response = this.requester.R(this.connection.j(), url, this.connection.w("ADLGen2Account"), "GET", null);
				continuation = null;
				cut headers = this.requester.E();
				if (headers != null && headers.ContainsKey("x-ms-continuation"))
				{
					continuation = (string)headers.U("x-ms-continuation");
				}
				Wc parser = new Wc(this.connection.x());
				parser.i(this);
				parser.m(response, "/json/paths/");
			}
			while (continuation != null);
			// A file match together with exactly one result means the path named a file, so a new
			// empty list is returned instead of that entry.
			if (!this.matchedFile || this.results.oc() != 1)
			{
				return this.results;
			}
			return Sen.K(this.connection);
		}

		private string BuildQuery(string directory, string continuation, bool recursive)
		{
			// "/" is treated as the filesystem root, so no directory parameter is sent.
			if (directory.Equals("/"))
			{
				directory = "";
			}
			JQl<pR> parameters = new JQl<pR>();
			parameters.Add(new pR("recursive", pO.Wk(recursive).ToLower()));
			parameters.Add(new pR("resource", "filesystem"));
			parameters.Add(new pR("timeout", "901"));
			if (!pO.YF(directory) && !pO.YF(continuation))
			{
				// Once a directory is sent, relativeNames makes sL keep only the last segment of
				// each returned name.
				this.relativeNames = true;
				parameters.Add(new pR("continuation", continuation));
				parameters.Add(new pR("directory", StW.C(directory)));
			}
			else if (!pO.YF(directory))
			{
				this.relativeNames = true;
				parameters.Add(new pR("directory", StW.C(directory)));
			}
			else if (!pO.YF(continuation))
			{
				parameters.Add(new pR("continuation", continuation));
			}
			return IV.BB(parameters);
		}

		public void sL(cef element)
		{
			cOA properties = element.Jg();
			bool isDirectory = pO.QH(properties.MH("isDirectory"), false);
			string name = properties.MH("name");
			// For example, name "dir/a.txt" gives the display name "a.txt" when relativeNames is
			// set.
			string displayName = this.relativeNames ? cuZ.l(name, name.LastIndexOf('/') + 1) : name;
			// For example, basePath "dir/a.txt/" ends with "dir/a.txt/", so a non-directory named
			// "dir/a.txt" marks the path as a file.
			if (this.basePath.EndsWith(name + "/") && !isDirectory)
			{
				this.matchedFile = true;
			}
			string fullPath = this.basePath + displayName;
			if (isDirectory)
			{
				// Directories get a trailing "/" and are flagged as non-files.
				fullPath += "/";
			}
			long lastModified = (!pO.YF(properties.MH("lastmodified"))) ? AG.w(properties.MH("lastmodified")).nb() : -1L;
			this.results.Add(new SeS(Sec.AzureDataLakeGen2, fullPath, displayName, !isDirectory, lastModified));
		}
	}
}
