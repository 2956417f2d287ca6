/*
 * Two providers that turn a slash-separated path into calls on a cloud file service. The
 * SharePoint provider resolves every path first through ResolvePath. That sets pathLevel from the
 * segments it consumes: a site (including subsites when enabled), then a document library, then a
 * folder or file inside it. Each operation then rejects levels it cannot act on with error 601.
 * Site and library names, ids and the matched site path are cached between calls so repeated paths
 * skip lookups. The OneDrive provider has no such hierarchy and passes the path straight to b()
 * before each operation.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SharePointResourceProvider : SiteListProvider
	{
		private CloudFileClient client;
		/// <summary>
		/// Set to true for the duration of ResolvePath and of the top-level site listing in Browse,
		/// then back to false.
		/// </summary>
		public bool IsBusy;
		private int resourceIndex;
		private bool includeSubsites;
		/// <summary>
		/// -1 while unresolved, 0 when the path has no site segment, 1 for a site, 2 for a document
		/// library, 3 for anything below a library.
		/// </summary>
		private int pathLevel;
		/// <summary>
		/// These five caches persist across calls; FindSite refills the site pair and empties the
		/// library pair, so a cached library id never outlives the site it was found in.
		/// </summary>
		private TextBuilder2 cachedSiteName;
		private TextBuilder2 cachedSiteId;
		private TextBuilder2 cachedLibraryName;
		private TextBuilder2 cachedLibraryId;
		private TextBuilder2 cachedSitePath;

		public SharePointResourceProvider(object owner, object context, CloudFileClient fileClient)
			: base(owner, context)
		{
			client = fileClient;
			IsBusy = false;
			this.resourceIndex = -1;
			pathLevel = -1;
			this.includeSubsites = false;
			cachedSiteName = new TextBuilder2();
			cachedSiteId = new TextBuilder2();
			cachedLibraryName = new TextBuilder2();
			cachedLibraryId = new TextBuilder2();
			cachedSitePath = new TextBuilder2();
		}

		/// <summary>
		/// Gets or sets the value of the specified property.
		/// </summary>
		/// <param name="parameter"> The property to read or write. </param>
		/// <returns> The property value, or an empty string after a write. </returns>
		protected internal override string ResolveParameter(ConfigReader parameter)
		{
			string value;
			// In each branch, k() selects the read path that returns the current value; otherwise
			// the value is stored and an empty string returned.
			if (parameter.U("SharePointResourceIndex"))
			{
				if (parameter.k())
				{
					value = Convert.ToString(this.resourceIndex);
				}
				else
				{
					this.resourceIndex = parameter.l();
					value = "";
				}
			}
			else if (parameter.U("IncludeSharePointSubsites"))
			{
				if (parameter.k())
				{
					value = (this.includeSubsites ? "True" : "False");
				}
				else
				{
					this.includeSubsites = parameter.X();
					value = "";
				}
			}
			else
			{
				value = base.ResolveParameter(parameter);
			}
			return value;
		}

		public void DeleteResource(string path)
		{
			ResolvePath(path);
			if (pathLevel < 3)
			{
				throw new PgpException(601, "Deleting Sites or Document Libraries is not supported. Target must be a resource within a Document Library.");
			}
			RR();
		}

		public new void DownloadResource(string path)
		{
			ResolvePath(path);
			if (pathLevel < 3)
			{
				throw new PgpException(601, "The specified resource is a folder or container and cannot be downloaded.");
			}
			RQ();
		}

		public bool TryRemove(string path)
		{
			try
			{
				ResolvePath(path);
				// Paths that resolve only to a site or library still return true without calling
				// Rs(); false is returned only when a PgpException escapes.
				if (pathLevel >= 3)
				{
					Rs();
				}
				return true;
			}
			catch (PgpException)
			{ }
			return false;
		}

		public void Browse(string path)
		{
			ResolvePath(path);
			// Negative levels fall through every case and list nothing.
			switch (pathLevel)
			{
				case 0:
					IsBusy = true;
					ResolveParameter("ListSitesParams=?search=*");
					ReloadSites();
					IsBusy = false;
					for (int i = 0; i < GetSiteEntries().Count; i++)
					{
						SiteEntry site = (SiteEntry)GetSiteEntries()[i];
						string id = site.U();
						string name = site.F();
						string url = site.G();
						// pathLevel is 0 here, so only sites whose URL passes IsSubsiteUrl as
						// false are reported.
						if (pathLevel <= 0 && IsSubsiteUrl(url))
						{
							continue;
						}
						ReadPair(id, name, url);
					}
					break;
				case 1:
					// With subsites enabled, the site list is first reloaded with the subsites of
					// BY() before the libraries are refreshed.
					if (includeSubsites)
					{
						TextBuilder2 parameter = new TextBuilder2();
						parameter.V("ListSitesParams=/");
						parameter.R(BY());
						parameter.R("/sites");
						ResolveParameter(parameter.b());
						ReloadSites();
					}
					do
					{
						RefreshRoot();
					} while (((CryptoSettings)this).W(GetCurrentPath()) > 0);
					break;
				case 2:
				// A library and a folder inside it are listed the same way, repeating RU() while W
				// on Bk() is positive.
				case 3:
					do
					{
						RU();
					} while (((CryptoSettings)this).W(Bk()) > 0);
					break;
			}
		}

		public void CreateResource(string path, string name)
		{
			ResolvePath(path);
			if (pathLevel < 2)
			{
				throw new PgpException(601, "Creating Sites or Document Libraries is not supported. Target must be within an existing Document Library.");
			}
			kN(name);
		}

		public void Delete(string path)
		{
			DeleteResource(path);
		}

		public void RenameResource(string path, string newName)
		{
			ResolvePath(path);
			if (pathLevel < 3)
			{
				throw new PgpException(601, "Renaming Sites or Document Libraries is not supported. Target must be a resource within a Document Library.");
			}
			Rs();
			ResourceEntry resource = (ResourceEntry)GetResourceEntries()[0];
			resource.O(newName);
			Rk();
		}

		public void UploadFile(string path, string localFile)
		{
			ResolvePath(path);
			if (pathLevel < 2)
			{
				throw new PgpException(601, "Uploading directly to Sites or Root is not supported. Target must be a Document Library or a folder within it.");
			}
			q(true);
			kc(localFile);
		}

		public void CopyResource(string source, string destination)
		{
			TextBuilder2 folder = new TextBuilder2();
			TextBuilder2 name = new TextBuilder2();
			// The destination is split into its parent folder and final name; the folder must be
			// resolved at library level or deeper.
			TransferCore.SplitPath(destination, folder, name, false);
			ResolvePath(folder.b());
			if (pathLevel < 2)
			{
				throw new PgpException(601, "Copying to Sites or Root is not supported. Destination must be within a Document Library.");
			}
			Rs();
			// The target id is taken from the first resource entry before the source is resolved,
			// because the second ResolvePath call overwrites pathLevel and issues new ki/Emit/b
			// calls.
			string targetId = ((ResourceEntry)GetResourceEntries()[0]).S();
			ResolvePath(source);
			if (pathLevel < 3)
			{
				throw new PgpException(601, "Copying Sites or Document Libraries is not supported. Source must be a resource within a Document Library.");
			}
			k(targetId, name.b());
		}

		private void ResolvePath(string path)
		{
			IsBusy = true;
			// Reset first so a level left from an earlier path can never leak into this one.
			pathLevel = -1;
			TextBuilder2 remaining = new TextBuilder2();
			remaining.V(path);
			MatchCachedSite(remaining);
			// A cached site-path match already consumed the site segments, so site lookup runs
			// only when that shortcut failed.
			if (pathLevel != 1)
			{
				ResolveSite(remaining);
			}
			// Library lookup needs leftover segments and a real site; at level 0 nothing further
			// is resolved.
			if (remaining.S() > 0 && pathLevel != 0)
			{
				ResolveLibrary(remaining);
			}
			IsBusy = false;
		}

		private void MatchCachedSite(TextBuilder2 path)
		{
			// Without both a cached site path and id there is nothing to compare against.
			if (cachedSitePath.S() == 0 || cachedSiteId.S() == 0)
			{
				return;
			}
			TextBuilder2 rest = new TextBuilder2();
			TextBuilder2 sitePath = new TextBuilder2();
			rest.V(path.b());
			sitePath.V(cachedSitePath.b());
			while (sitePath.S() > 0)
			{
				TextBuilder2 pathSegment = new TextBuilder2();
				TextBuilder2 siteSegment = new TextBuilder2();
				TakeSegment(rest, pathSegment);
				TakeSegment(sitePath, siteSegment);
				if (I(pathSegment.b(), siteSegment.b()) != 0)
				{
					return;
				}
			}
			// Only after every cached segment matched is the path shortened to the remainder and
			// the cached site id passed to ki.
			pathLevel = 1;
			path.V(rest.b());
			ki(cachedSiteId.b());
		}

		private void ResolveSite(TextBuilder2 path)
		{
			TextBuilder2 siteName = new TextBuilder2();
			TakeSegment(path, siteName);
			if (siteName.S() == 0)
			{
				pathLevel = 0;
				return;
			}
			// The site list query is reset to the global search because TrySubsite may have left
			// it pointing at one site's subsites.
			ResolveParameter("ListSitesParams=?search=*");
			// pathLevel is still -1 here, so FindSite skips subsite URLs and only a top-level site
			// can match the first segment; FindSite throws 604 when nothing matches.
			FindSite(siteName);
			pathLevel = 1;
			TextBuilder2 sitePath = new TextBuilder2();
			sitePath.V(siteName.b());
			while (path.S() > 0)
			{
				TextBuilder2 nextSegment = new TextBuilder2();
				PeekSegment(path, nextSegment);
				if (nextSegment.S() == 0)
				{
					break;
				}
				// Subsite descent stops at the end of the path or when subsites are disabled,
				// leaving the remaining segments for the library lookup.
				if (!includeSubsites)
				{
					break;
				}
				TextBuilder2 previousSiteId = new TextBuilder2();
				previousSiteId.V(cachedSiteId.b());
				TrySubsite(nextSegment);
				// A changed cached site id means the peeked segment named a subsite, so it is
				// consumed and appended to the site path; an unchanged id ends the descent.
				if (D(cachedSiteId.b(), previousSiteId.b()) != 0)
				{
					TextBuilder2 subsiteName = new TextBuilder2();
					TakeSegment(path, subsiteName);
					sitePath.R("/");
					sitePath.R(subsiteName.b());
					continue;
				}
				break;
			}
			// The full site path, with any subsites, is stored for MatchCachedSite on later calls.
			cachedSitePath.V(sitePath.b());
		}

		private void ResolveLibrary(TextBuilder2 path)
		{
			TextBuilder2 libraryName = new TextBuilder2();
			TakeSegment(path, libraryName);
			if (libraryName.S() <= 0)
			{
				return;
			}
			FindLibrary(libraryName);
			// A library with nothing after it is level 2; any leftover segments make it level 3
			// and become the folder path.
			pathLevel = path.S() > 0 ? 3 : 2;
			SetFolderPath(path);
		}

		private void FindSite(TextBuilder2 siteName)
		{
			// A name that yU accepts against the cached name reuses the cached id without
			// reloading the site list.
			if (cachedSiteName.S() > 0 && cachedSiteName.yU(siteName.b()))
			{
				ki(cachedSiteId.b());
				return;
			}
			bool found = false;
			ReloadSites();
			for (int i = 0; i < GetSiteEntries().Count; i++)
			{
				SiteEntry site = (SiteEntry)GetSiteEntries()[i];
				string url = site.G();
				string name = site.F();
				// Subsite URLs are skipped only while pathLevel is 0 or below, that is, for the
				// first site segment; during subsite descent pathLevel is 1 and they are eligible.
				if (pathLevel <= 0 && IsSubsiteUrl(url))
				{
					continue;
				}
				if (I(siteName.b(), name) == 0)
				{
					ki(site.U());
					cachedSiteName.V(siteName.b());
					cachedSiteId.V(site.U());
					cachedLibraryName.c();
					cachedLibraryId.c();
					found = true;
					break;
				}
			}
			// 604 signals a missing site here and a missing library in FindLibrary, as opposed to
			// 601 for unsupported levels.
			if (found != true)
			{
				throw new PgpException(604, "SharePoint site not found.");
			}
		}

		private bool IsSubsiteUrl(string url)
		{
			TextBuilder2 text = new TextBuilder2();
			text.V(url);
			if (text.S() == 0)
			{
				return false;
			}
			// Slashes are counted from the first "/" after the scheme, ignoring one trailing
			// slash. For example, a path part of /sites/a/b counts three and is a subsite, while
			// /sites/a/ counts two and is not. Empty or scheme-less URLs are never subsites.
			int schemeEnd = text.yO("://");
			if (schemeEnd == -1)
			{
				return false;
			}
			int pathStart = text.k("/", schemeEnd + 3);
			if (pathStart == -1)
			{
				return false;
			}
			int slashCount = 0;
			int end = text.S();
			if (text.RB(end - 1) == '/')
			{
				end--;
			}
			for (int i = pathStart; i < end; i++)
			{
				if (text.RB(i) == '/')
				{
					slashCount++;
				}
			}
			return slashCount >= 3;
		}

		private void TrySubsite(TextBuilder2 subsiteName)
		{
			// The current site id and name are saved so a failed lookup restores them, which lets
			// ResolveSite detect success by comparing ids.
			TextBuilder2 previousSiteId = new TextBuilder2();
			TextBuilder2 previousSiteName = new TextBuilder2();
			previousSiteId.V(cachedSiteId.b());
			previousSiteName.V(cachedSiteName.b());
			TextBuilder2 parameter = new TextBuilder2();
			parameter.V("ListSitesParams=/");
			parameter.R(previousSiteId.b());
			parameter.R("/sites");
			ResolveParameter(parameter.b());
			try
			{
				// FindSite lists the subsites of the saved id because of the ListSitesParams value
				// set just above.
				FindSite(subsiteName);
			}
			catch (PgpException)
			{
				cachedSiteId.V(previousSiteId.b());
				cachedSiteName.V(previousSiteName.b());
			}
		}

		private void FindLibrary(TextBuilder2 libraryName)
		{
			if (cachedLibraryName.S() > 0 && cachedLibraryName.yU(libraryName.b()))
			{
				Emit(cachedLibraryId.b());
				return;
			}
			bool found = false;
			RefreshRoot();
			for (int i = 0; i < GetLibraries().Count; i++)
			{
				LibraryEntry library = (LibraryEntry)GetLibraries()[i];
				if (I(libraryName.b(), library.N()) == 0)
				{
					Emit(library.l());
					cachedLibraryName.V(libraryName.b());
					cachedLibraryId.V(library.l());
					found = true;
					break;
				}
			}
			if (found != true)
			{
				throw new PgpException(604, "SharePoint document library not found.");
			}
		}

		private void SetFolderPath(TextBuilder2 path)
		{
			// A folder path is passed to b() with a leading slash; at library level both b and the
			// base D value are cleared.
			if (path.S() > 0)
			{
				TextBuilder2 folder = new TextBuilder2();
				folder.V("/");
				folder.R(path.b());
				this.b(folder.b());
			}
			else
			{
				this.b("");
				base.D("");
			}
		}

		private void TakeSegment(TextBuilder2 path, TextBuilder2 segment)
		{
			// TakeSegment removes the first segment from path, while PeekSegment reads it and
			// leaves path unchanged.
			TextBuilder2 rest = new TextBuilder2();
			TransferCore.SplitPath(path.b(), segment, rest, true);
			path.V(rest.b());
		}

		private void PeekSegment(TextBuilder2 path, TextBuilder2 segment)
		{
			TextBuilder2 rest = new TextBuilder2();
			TransferCore.SplitPath(path.b(), segment, rest, true);
		}
	}

	internal sealed class OneDriveResourceProvider : ProviderBase
	{
		private CloudFileClient client;
		private int resourceIndex;

		public OneDriveResourceProvider(object owner, object context, CloudFileClient fileClient)
			: base(owner, context)
		{
			client = fileClient;
			// -1 means no entry is selected by the OneDriveResourceIndex parameter.
			resourceIndex = -1;
		}

		/// <summary>
		/// Gets or sets the value of the specified property.
		/// </summary>
		/// <param name="parameter"> The property to read or write. </param>
		/// <returns> The property value, or an empty string after a write. </returns>
		protected internal override string ResolveParameter(ConfigReader parameter)
		{
			string value;
			if (parameter.U("OneDriveResourceIndex"))
			{
				if (parameter.k())
				{
					value = Convert.ToString(resourceIndex);
				}
				else
				{
					resourceIndex = parameter.l();
					value = "";
				}
			}
			else
			{
				value = base.ResolveParameter(parameter);
			}
			return value;
		}

		public void OpenPath(string path)
		{
			this.b(path);
			RR();
		}

		public void ReloadPath(string path)
		{
			ResourceDescriptor resource = new ResourceDescriptor();
			// When BZ() is true and the index selects an existing resource, that resource's W and
			// S values are used; otherwise a descriptor built from the path becomes the only
			// resource entry.
			if (BZ() && resourceIndex >= 0 && resourceIndex < GetResourceCount())
			{
				ResourceDescriptor selected = GetResource(resourceIndex);
				W(selected.W());
				D(selected.S());
			}
			else
			{
				p("", path, "", resource);
				GetResourceEntries().Clear();
				GetResourceEntries().Add(resource);
			}
			try
			{
				this.b(path);
				RQ();
			}
			finally
			{
				// W and D are cleared in the finally block so the values set for this reload
				// remain even if RQ throws.
				W("");
				D("");
			}
		}

		public bool TryOpen(string path)
		{
			ResourceDescriptor resource = new ResourceDescriptor();
			try
			{
				// Succeeds when p can build a descriptor for the path; only a PgpException turns
				// into false.
				p("", path, "", resource);
				return true;
			}
			catch (PgpException)
			{ }
			return false;
		}

		public void DrainPending(string path)
		{
			this.b(path);
			do
			{
				// Repeats RU() while CryptoSettings.W on Bk() is positive, as Browse does for
				// libraries.
				RU();
			} while (((CryptoSettings)this).W(Bk()) > 0);
		}

		public void WriteValue(string path, string name)
		{
			this.b(path);
			kN(name);
		}

		public void Open2(string path)
		{
			OpenPath(path);
		}

		public void AddItem(string path, string newName)
		{
			ResourceDescriptor resource = new ResourceDescriptor();
			// The descriptor for the path gets the new name through O and becomes the only
			// resource entry before Rk() runs, mirroring the SharePoint rename.
			p("", path, "", resource);
			resource.O(newName);
			GetResourceEntries().Clear();
			GetResourceEntries().Add(resource);
			this.b(path);
			Rk();
		}

		public void PrepareUpload(string path, string localFile)
		{
			this.b(path);
			q(true);
			kc(localFile);
		}

		public void MoveItem(string source, string destination)
		{
			ResourceDescriptor sourceResource = new ResourceDescriptor();
			ResourceDescriptor targetFolder = new ResourceDescriptor();
			TextBuilder2 folder = new TextBuilder2();
			TextBuilder2 name = new TextBuilder2();
			// The destination is split into parent folder and final name; the folder's descriptor
			// supplies the target id and the name is passed on unchanged.
			TransferCore.SplitPath(destination, folder, name, false);
			p("", source, "", sourceResource);
			p("", folder.b(), "", targetFolder);
			this.b(source);
			D(sourceResource.S());
			k(targetFolder.S(), name.b());
			// D is cleared again once k has run.
			D("");
		}
	}
}
