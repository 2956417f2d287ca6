/*
 * A provider base that keeps separate lists of document libraries, resources and sites, together
 * with the query appended to "/sites" when sites are listed. ReloadSites requests that path
 * through Y and parses the JSON reply as either a "/json/value" array or a single site object.
 * Every parsed site is stored and reported through ReadPair. Overridden hooks from ProviderBase
 * fill the library and resource lists, and reporting calls are forwarded to the owner when it
 * implements IJournalReader, otherwise dropped. Reset and the constructor both restore the default
 * query and empty every list.
 */
using System;

namespace QueryRewriting
{
	internal class SiteListProvider : ProviderBase, IJournalReader, IBoxRequestHandler, IStreamWriter2
	{
		private ObjectList2 libraries = new ObjectList2();
		private ObjectList2 resources = new ObjectList2();
		private ObjectList2 sites = new ObjectList2();
		private TextBuilder2 siteListParams = new TextBuilder2();
		private IJournalReader journalReader = null;

		public SiteListProvider(object owner, object context)
			: base(owner, context)
		{
			// Only an owner implementing IJournalReader receives forwarded entries, pairs, records
			// and counters; otherwise they are silently ignored.
			if (owner is IJournalReader)
			{
				journalReader = (IJournalReader)owner;
			}
			InitializeState();
		}

		public void Emit(string value)
		{
			W(value);
		}

		public string GetCurrentPath()
		{
			string path = this.c();
			return path;
		}

		public override ObjectList2 GetLibraryEntries()
		{
			ObjectList2 list = libraries;
			return list;
		}

		public ObjectList2 GetLibraries()
		{
			ObjectList2 list = libraries;
			return list;
		}

		public override ObjectList2 GetResourceEntries()
		{
			ObjectList2 list = this.resources;
			return list;
		}

		public ObjectList2 GetSiteEntries()
		{
			ObjectList2 list = sites;
			return list;
		}

		public override void Reset()
		{
			base.Reset();
			InitializeState();
		}

		public void RefreshRoot()
		{
			RF();
		}

		public void ReloadSites()
		{
			// The query stored under ListSitesParams is appended to "/sites", so the default lists
			// "/sites?search=*" and "/{id}/sites" lists one site's subsites; the site list is
			// emptied only after the request returns.
			TextBuilder2 path = new TextBuilder2();
			this.BuildSitesPath(path);
			Y(path.b(), 1, "");
			sites.Clear();
			ParseSites();
		}

		/// <summary>
		/// Gets or sets the value of the specified property.
		/// </summary>
		/// <param name="parameter"> The property to read or write. </param>
		/// <returns> The property value, or an empty string after a write. </returns>
		protected internal override string ResolveParameter(ConfigReader parameter)
		{
			// Reading returns the stored query; writing replaces it and returns an empty string.
			if (parameter.U("ListSitesParams"))
			{
				if (parameter.k())
				{
					return siteListParams.b();
				}
				siteListParams.V(parameter.m());
			}
			else if (parameter.U("SitesDisplayName") && parameter.k())
			{
				// Only reading is handled; a write of SitesDisplayName matches no other branch and
				// goes to the base class.
				int index = parameter.S();
				if (index < 0 || index >= sites.Count)
				{
					throw new PgpException(605, "Invalid index.");
				}
				return ((SiteEntry)sites[index]).O();
			}
			else if (parameter.U("IncludeResourceColumns"))
			{
				if (parameter.k())
				{
					return (Q ? "True" : "False");
				}

				Q = parameter.X();
			}
			else if (parameter.U("ResourceColumnsCount"))
			{
				// Column names and values share one flat store in fre, two slots per column, so a
				// count of 3 is stored as 6 and read back as 6 / 2 = 3.
				if (parameter.k())
				{
					return Convert.ToString(fre.X() / 2);
				}

				fre.N(parameter.l() * 2);
			}
			else if (parameter.U("ResourceColumnsName"))
			{
				// Column i keeps its name in slot 2i and its value in slot 2i + 1; for example,
				// column 1 uses slots 2 and 3.
				int index = parameter.S();
				if (index < 0 || index * 2 > fre.X())
				{
					throw new PgpException(605, "Invalid index.");
				}
				if (parameter.k())
				{
					return fre.c(index * 2);
				}
				fre.D(index * 2, parameter.J());
			}
			else if (parameter.U("ResourceColumnsValue"))
			{
				int index = parameter.S();
				if (index < 0 || index * 2 > fre.X())
				{
					throw new PgpException(605, "Invalid index.");
				}
				if (parameter.k())
				{
					return fre.c(index * 2 + 1);
				}
				string columnName = fre.c(index * 2);
				fre.D(index * 2 + 1, parameter.J());
				// frf holds name/value pairs in sequence; an unknown column name appends both,
				// while a known one overwrites the value stored right after it.
				int position = frf.q(columnName);
				if (position < 0)
				{
					frf.F(columnName);
					frf.F(parameter.J());
				}
				else
				{
					frf.D(position + 1, parameter.J());
				}
			}
			else
			{
				return base.ResolveParameter(parameter);
			}
			return "";
		}

		protected internal override void AddLibrary(SourceRecord record)
		{
			LibraryEntry library = new LibraryEntry();
			library.H(record);
			libraries.Add(library);
		}

		protected internal override void ClearLibraries()
		{
			libraries.Clear();
		}

		protected internal override void AddResource(ResourceDescriptor descriptor)
		{
			ResourceEntry resource = new ResourceEntry();
			resource.Sf(descriptor);
			resources.Add(resource);
		}

		protected internal override void ClearResources()
		{
			resources.Clear();
		}

		protected internal override int GetResourceCount()
		{
			int count = resources.Count;
			return count;
		}

		protected internal override ResourceDescriptor GetResource(int index)
		{
			ResourceDescriptor resource = (ResourceDescriptor)resources[index];
			return resource;
		}

		protected internal override void Report(string id, string name, string url, int level, string type, string info)
		{
			// The level argument is not passed on.
			ReadEntry(id, name, url, type, info);
		}

		private void InitializeState()
		{
			libraries.Clear();
			resources.Clear();
			sites.Clear();
			// The default query lists every site.
			F(2);
			siteListParams.V("?search=*");
		}

		private void BuildSitesPath(TextBuilder2 path)
		{
			path.V("/sites");
			path.R(siteListParams.b());
		}

		private void ParseSites()
		{
			TextBuilder2 path = new TextBuilder2();
			// A "/json/value" array is read element by element with one-based indexes; any other
			// reply is treated as a single site at "/json".
			if (((BoxClientBase)this).p("/json/value"))
			{
				((BoxClientBase)this).D("/json/value");
				int count = ((BoxClientBase)this).E();
				for (int i = 1; i <= count; i++)
				{
					SiteEntry site = new SiteEntry();
					path.Y("/json/value/[%d]", i);
					ReadSite(path.b(), site);
					sites.Add(site);
					ReadPair(site.U(), site.F(), site.G());
				}
			}
			else
			{
				SiteEntry site = new SiteEntry();
				ReadSite("/json", site);
				sites.Add(site);
				ReadPair(site.U(), site.F(), site.G());
			}
		}

		private void ReadSite(string path, SiteEntry site)
		{
			// Each property is copied only when J reports it present, so missing fields keep the
			// SiteEntry's defaults.
			if (J(path, "/id"))
			{
				site.p(D());
			}
			if (J(path, "/name"))
			{
				site.U(D());
			}
			if (J(path, "/webUrl"))
			{
				site.V(D());
			}
			if (J(path, "/displayName"))
			{
				site.N(D());
			}
		}

		public void ReadEntry(string id, string name, string url, string type, string info)
		{
			if (journalReader != null)
			{
				journalReader.ReadEntry(id, name, url, type, info);
			}
		}

		public void ReadPair(string id, string name, string url)
		{
			if (journalReader != null)
			{
				journalReader.ReadPair(id, name, url);
			}
		}


		public override void WriteCounters(int current, int total, bool[] cancel)
		{
			if (journalReader != null)
			{
				journalReader.WriteCounters(current, total, cancel);
			}
		}

		public override void WriteRecord(string id, string name, string path, string parent, int kind, string created, string modified, long size, string tag, bool isFolder)
		{
			// The parent argument is dropped when the record is forwarded.
			ReadRecord(id, name, path, kind, created, modified, size, tag, isFolder);
		}

		public void ReadRecord(string id, string name, string path, int kind, string created, string modified, long size, string tag, bool isFolder)
		{
			if (journalReader != null)
			{
				journalReader.ReadRecord(id, name, path, kind, created, modified, size, tag, isFolder);
			}
		}
	}
}
