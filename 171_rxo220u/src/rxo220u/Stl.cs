/*
 * Box storage backend over the Box 2.0 REST API, which addresses items by Box Id. Resolve turns a
 * path into an item with an Id by walking folder listings from the root (Id 0), and Fr, Fv and Fu
 * then download, list or delete by that Id. Copy, move and upload throw pS. Every HTTP call goes
 * through Send, which keeps the current request in a field that Bk and yI act on, and folder
 * listings page through next_marker while ItemLister collects the entries.
 */
using System;
namespace rxo220u
{
	internal sealed class Stl : SMQ, IX
	{

		private readonly Seh config;

		private readonly SeV output;

		private ct request;

		internal Stl(Seh config, SeV output)
		{
			this.config = config;
			this.output = output;
		}

		public void Fr(SeS item)
		{
			item = Resolve(item);
			// Only files are downloaded; folders and unresolved paths do nothing.
			if (item != null && item.j())
			{
				Request("https://api.box.com/2.0/files/" + item.C("Id") + "/content", this.output, "GET");
			}
		}

		public SIl Fv(SeS item)
		{
			item = Resolve(item);
			// Unresolved paths and files both yield an empty list.
			if (item == null)
			{
				return Sen.K(this.config);
			}
			if (!item.l())
			{
				return Sen.K(this.config);
			}
			// Resolve leaves item.S() ending in "/", so children get paths such as
			// "docs/report.txt".
			Stl.ItemLister lister = new Stl.ItemLister(item.S(), this.config);
			ListFolder(item.C("Id"), null, lister, true);
			return lister.b();
		}

		public void Bk()
		{
			if (this.output != null)
			{
				this.output.w();
			}
			if (this.request != null)
			{
				this.request.l();
			}
		}

		public bool Fu(SeS item)
		{
			bool flag;
			try
			{
				item = Resolve(item);
				if (item != null)
				{
					// Files and folders use different endpoints. The method returns true once the
					// DELETE request returns; an Af is logged and turned into false.
					Request(((item.j() ? "https://api.box.com/2.0/files" : "https://api.box.com/2.0/folders") + "/" + item.C("Id")), "DELETE");
					flag = true;
					return flag;
				}
			}
			catch (Af err)
			{
				Sen.E(this.config.R(), err);
			}
			flag = false;
			return flag;
		}

		public void NP(SeS source, SeS target)
		{
			throw new pS("The 'COPY' operation is not supported for this storage.");
		}

		public void NQ(SeS source, SeS target)
		{
			throw new pS("The 'MOVE' operation is not supported for this storage.");
		}

		public void Ng(SeS target, cIZ content)
		{
			throw new pS("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void yI()
		{
			if (this.output != null)
			{
				this.output.O();
			}
			if (this.request != null)
			{
				this.request.j();
			}
		}

		public static Sec [] j()
		{
			return new Sec[]
			{
				Sec.Box
			};
		}

		private string Send(string url, string marker, St handler, SeV target, string method)
		{
			SB builder = new SB(this.config.j());
			builder.lx(url);
			// The bearer token comes from the token setting, and errors are read from the code and
			// message fields of the JSON response.
			builder.dI("Bearer " + this.config.K("token"));
			builder.x("application/json");
			clp<string, string[]> errorPaths = new clp<string, string[]>();
			errorPaths.HJ("errorcodepath", new string[] { "/json/code" });
			errorPaths.HJ("errormessagepath", new string[] { "/json/message" });
			builder.dR(errorPaths);
			this.request = new ct(builder);
			string result;
			try
			{
				if (target != null)
				{
					this.request.d(target);
				}
				// With a handler, the response is fetched with GET whatever method says. Nodes
				// under the path given as marker (ListFolder passes "/json/entries") go to the
				// handler, and next_marker is returned for the next page. Without a handler, the
				// request is sent with method and the result is null.
				if (handler != null)
				{
					string body = new SW().E(this.request, "GET");
					Wc parser = new Wc(this.config.x());
					parser.C("/json/next_marker");
					parser.b(false);
					parser.h(marker);
					parser.i(handler);
					parser.d(body);
					result = parser.w();
				}
				else
				{
					this.request.G(method);
					result = null;
				}
			}
			finally
			{
				// The request is closed through j whether or not the call succeeded.
				this.request.j();
			}
			return result;
		}

		private string Request(string url, string method)
		{
			string result = this.Request(url, null, method);
			return result;
		}

		private string Request(string url, SeV target, string method)
		{
			string result = this.Send(url, null, null, target, method);
			return result;
		}

		private string ListFolder(string folderId, string marker, St handler, bool allPages)
		{
			string url;
			// Each pass fetches one page and adds the marker returned by the previous pass. With
			// allPages false only one page is fetched, so Resolve can stop as soon as it finds a
			// match.
			do
			{
				JQl<pR> query = new JQl<pR>();
				query.Add(new pR("usemarker", "true"));
				query.Add(new pR("fields", "id,name,type,created_at,modified_at"));
				if (!pO.YF(marker))
				{
					query.Add(new pR("marker", marker));
				}
				url = "https://api.box.com/2.0/folders/" + folderId + "/items" + IV.BB(query);
				marker = this.Send(url, "/json/entries", handler, null, "GET");
			}
			while (allPages && !pO.YF(marker));
			return marker;
		}

		private SeS Resolve(SeS item)
		{
			// An empty path stands for the Box root folder, Id 0.
			if (pO.YF(item.S()))
			{
				item = new SeS(Sec.Box, "", "", false);
				item.A("Id", "0");
				return item;
			}
			// Without an Id, the path is walked from the root. For each segment, the current
			// folder is listed page by page until an entry of that name turns up, and that entry's
			// Id becomes the next folder. For example, "a/b" finds a in folder 0, then b in a's
			// folder; if any segment is not found, the result is null.
			if (pO.YF(item.C("Id")))
			{
				int index = 0;
				string[] parts = pO.fg(item.S(), true, "/");
				string folderId = "0";
				SeS match;
				do
				{
					string marker = null;
					match = null;
					do
					{
						Stl.ItemLister lister = new Stl.ItemLister(null, this.config);
						marker = this.ListFolder(folderId, marker, lister, false);
						cue<SeS> enumerator = lister.b().U();
						try
						{
							while (enumerator.MoveNext())
							{
								SeS entry = enumerator.Current;
								if (pO.QN(entry.G(), parts[index]))
								{
									folderId = entry.C("Id");
									match = entry;
									break;
								}
							}
						}
						finally
						{
							IDisposable disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
					while (!pO.YF(marker) && match == null);
					index++;
				}
				while (index < parts.Length && match != null);
				if (match != null)
				{
					// The matched entry takes the caller's full path in place of its own.
					match.U(item.S());
					item = match;
				}
				else
				{
					item = null;
				}
			}
			if (item != null)
			{
				string path = item.S();
				// Every resolved path ends with "/".
				path = ((!path.EndsWith("/")) ? (path + "/") : path);
				item.U(path);
			}
			return item;
		}

		/// <summary>
		/// Turns file and folder entries from a listing into SeS items with their Box Id; entries
		/// of other types are ignored. Missing timestamps become -1.
		/// </summary>
		private sealed class ItemLister : St
		{

			public ItemLister(string prefix, Seh config)
			{
				this.prefix = pO.Qf(prefix, "");
				this.items = Sen.K(config);
			}

			public SIl b()
			{
				SIl result = this.items;
				return result;
			}

			public void sL(cef node)
			{
				cOA entry = node.Jg();
				if (pO.QN(entry.MH("type"), "file") || pO.QN(entry.MH("type"), "folder"))
				{
					string name = entry.MH("name");
					string path = this.prefix + name;
					long dateLastModified = (!pO.YF(entry.MH("modified_at"))) ? AG.w(entry.MH("modified_at")).nb() : -1L;
					long dateCreated = (!pO.YF(entry.MH("created_at"))) ? AG.w(entry.MH("created_at")).nb() : -1L;
					SeS item = new SeS(Sec.Box, path, name, pO.QN(entry.MH("type"), "file"), dateLastModified, dateCreated);
					item.A("Id", entry.MH("id"));
					this.items.Add(item);
				}
			}

			private readonly string prefix;

			private readonly SIl items;
		}
	}
}
