/*
 * Lists a Dropbox folder by posting to files/list_folder, then to list_folder/continue while more
 * pages remain. The JSON parser calls sL for each top-level and entry node. sL stores the cursor
 * and has_more values that drive K's loop, and it appends each tagged entry to the list that K
 * returns.
 */
using System;
namespace rxo220u
{
	internal sealed class StM : St
	{

		private SIl entries;

		public SIl K(Seh config, string str)
		{
			// Each call starts a fresh result list, and sL appends to it while the responses below
			// are parsed.
			this.entries = Sen.K(config);
			bool flag = pO.QH(config.K("IncludeSubdirectories"), false);
			// A retrieval depth of 0 forces a non-recursive listing even when
			// IncludeSubdirectories is true.
			if (pO.Qw(config.K("DirectoryRetrievalDepth"), -1) == 0)
			{
				flag = false;
			}
			str = StM.NormalizePath(str);
			SB request = StI.G(config, false);
			do
			{
				string url = "https://api.dropboxapi.com/2/files/list_folder";
				Wd body = new Wd();
				// Once sL has stored a cursor, later passes call the continue endpoint with only
				// that cursor instead of the path and recursive flag.
				if (this.cursor != null)
				{
					url += "/continue";
					body.f("/json/cursor", this.cursor, Sk<WY>.B);
				}
				else
				{
					body.f("/json/path", str, Sk<WY>.B);
					body.f("/json/recursive", pO.Wk(flag).ToLower(), Sk<WY>.u);
				}
				request.lx(url);
				Wc parser = new Wc(config.x());
				parser.i(this);
				JQl<string> paths = new JQl<string>();
				paths.Add("/json/");
				paths.Add("/json/entries/");
				parser.R(paths);
				SQu call = new SQu(request, parser);
				call.U(body.ToString());
				try
				{
					call.R();
				}
				catch (Af ex)
				{
					string message = pO.Fh(ex);
					// A not_folder error ends paging without an exception and returns the entries
					// gathered so far; any other Af is rethrown.
					if (message.Contains("not_folder"))
					{
						this.hasMore = false;
					}
					else
					{
						throw ex;
					}
				}
				finally
				{
					call.S();
				}
			}
			while (this.hasMore && this.cursor != null);
			SIl result = this.entries;
			return result;
		}

		public void sL(cef node)
		{
			cOA entry = node.Jg();
			// Both fields are overwritten on every node sL receives, so the values left after
			// parsing come from the last node handed in.
			this.cursor = entry.MH("cursor");
			this.hasMore = pO.QH(entry.MH("has_more"), false);
			// Only nodes with a .tag field become entries; the tag folder gives a non-file entry,
			// and any other tag gives a file; a missing server_modified gives -1.
			if (entry.MH(".tag") != null)
			{
				bool flag = entry.MH(".tag").Equals("folder");
				long dateLastModified = (!pO.YF(entry.MH("server_modified"))) ? AG.w(entry.MH("server_modified")).nb() : -1L;
				this.entries.Add(new SeS(Sec.Dropbox, StM.TrimLeadingSlash(entry.MH("path_lower")), entry.MH("name"), !flag, dateLastModified));
			}
		}

		/// <summary>
		/// Adds a leading slash and drops one trailing slash, so "docs/" becomes "/docs"; the
		/// result then goes through pO.Qf with "" as the second argument.
		/// </summary>
		private static string NormalizePath(string str)
		{
			string t;
			if (!pO.YF(str))
			{
				if (str[0] != '/')
				{
					str = "/" + str;
				}
				if (str[str.Length - 1] == '/')
				{
					str = str.Substring(0, str.Length - 1);
				}
			}
			t = pO.Qf(str, "");
			return t;
		}

		/// <summary>
		/// Strips one leading slash, so "/docs/a.txt" is stored as "docs/a.txt".
		/// </summary>
		private static string TrimLeadingSlash(string str)
		{
			string t;
			if (str.StartsWith("/"))
			{
				t = str.Substring(1);
			}
			else
			{
				t = str;
			}
			return t;
		}

		private string cursor = null;

		private bool hasMore = false;
	}
}
