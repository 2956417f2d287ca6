/*
 * Carries out storage operations against the Google Drive v3 REST API. Listing and download go
 * through GoogleDriveResourceProvider; the DELETE, PATCH, folder-creation and copy requests are
 * built here. Items are resolved with EnsureResourceInfo first so that their GoogleDriveInternalId
 * attribute is available, because every endpoint used here addresses files by that id rather than
 * by path. A directory copy rebuilds the tree: it creates the target folder, copies the folder's
 * files in one multipart batch, then recurses into each subfolder.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
	internal class GoogleDriveStorage : IPool, IResettable
	{
		/// <summary>
		/// Returns a new single-element array on each call.
		/// </summary>
		public static EntryKind[] GetDriveEntryTypes()
		{
			return new EntryKind[] { EntryKind.GOOGLE_DRIVE };
		}

		private readonly ConnectionSettings4 settings;

		private readonly ConnectionHandler2 handler;

		private readonly GoogleDriveResourceProvider resourceProvider;

		public GoogleDriveStorage(ConnectionSettings4 settings, ConnectionHandler2 handler)
		{
			this.settings = settings;
			this.handler = handler;
			this.resourceProvider = new GoogleDriveResourceProvider(settings);
		}

		/// <summary>
		/// The item is resolved first because DownloadFile needs the Drive id as well as the path.
		/// The response goes to the handler given at construction.
		/// </summary>
		public void Download(RemoteItem item)
		{
			item = this.resourceProvider.EnsureResourceInfo(item, false);
			this.resourceProvider.DownloadFile(item.GetFullPath(), item.GetAttribute("GoogleDriveInternalId"), handler, this.settings.p());
		}

		/// <summary>
		/// Each request built here targets the v3 base URL plus the given path and sends the token
		/// attribute as a bearer token. It also names the JSON paths of the API's error message and
		/// code. BatchCopyFiles replaces the URL afterwards.
		/// </summary>
		protected internal static HttpRequest2 CreateRequest(IDatabase database, string path, AttributeCollection2 attributes)
		{
			HttpRequest2 request = new HttpRequest2(attributes, database.GetEventLog());
			request.SetUrl("https://www.googleapis.com/drive/v3" + path);
			request.SetAuthorization("Bearer " + attributes.Lf("token"));
			request.SetContentType("application/json");
			request.AddErrorMessagePath("/json/error/message");
			request.AddErrorCodePath("/json/error/code");
			return request;
		}

		public FilteredNodeList List(RemoteItem item)
		{
			// The depth is 0 when IncludeSubdirectories is off. Otherwise it comes from
			// DirectoryRetrievalDepth, with -1 given as the fallback argument.
			bool includeSubdirectories = this.settings.s("IncludeSubdirectories", false);
			int depth = includeSubdirectories ? this.settings.m("DirectoryRetrievalDepth", -1) : 0;
			FilteredNodeList entries = this.resourceProvider.ListResources(item.GetFullPath(), depth);
			return entries;
		}

		/// <summary>
		/// Sends a DELETE for the item's Drive id and returns StorageHelper.d applied to the status
		/// code. If StringUtil.vO holds for the id, it returns false without a request. Any
		/// exception is passed to StorageHelper.o together with settings.bU(), and the method
		/// returns false.
		/// </summary>
		public bool Exists(RemoteItem item)
		{
			try
			{
				string id = this.resourceProvider.EnsureResourceInfo(item, false).GetAttribute("GoogleDriveInternalId");
				if (StringUtil.vO(id))
				{
					return false;
				}
				HttpRequest request = new HttpRequest(CreateRequest(this.settings.p(), "/files/" + id + "?supportsAllDrives=true", this.settings.bC()));
				request.Delete();
				return StorageHelper.d(request.GetStatusCode());
			}
			catch (Exception ex)
			{
				StorageHelper.o(this.settings.bU(), ex);
				return false;
			}
		}

		/// <summary>
		/// Only a folder destination is accepted. The move is a single PATCH on the source id that
		/// adds the destination's id as a parent and removes the ids in the source's Parents
		/// attribute. Unlike the other calls in this class, the source is resolved here with true.
		/// </summary>
		public void Move(RemoteItem source, RemoteItem destination)
		{
			if (destination.IsFile())
			{
				throw new ParseException("[GDrive Storage][MOVE] The destination path, " + destination.GetFullPath() + " must point to a folder.");
			}
			source = this.resourceProvider.EnsureResourceInfo(source, true);
			string parentId = this.resourceProvider.EnsureResourceInfo(destination, false).GetAttribute("GoogleDriveInternalId");
			string path = "/files/" + source.GetAttribute("GoogleDriveInternalId");
			RecordList2<NameValuePair4> parameters = new RecordList2<NameValuePair4>();
			parameters.Add(new NameValuePair4("supportsAllDrives", "true"));
			parameters.Add(new NameValuePair4("addParents", parentId));
			parameters.Add(new NameValuePair4("removeParents", source.GetAttribute("Parents")));
			path += ConnectionHelper.BuildQueryString(parameters);
			HttpRequest request = new HttpRequest(CreateRequest(this.settings.p(), path, this.settings.bC()));
			request.Patch();
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			throw new ParseException("The 'UPLOAD' operation is not supported for this storage.");
		}

		/// <summary>
		/// A file goes straight to CopyFile. For a directory, the destination must be a folder. A
		/// new folder with the source's name is created under it, and the source's direct children
		/// (depth 0) are split into files and folders. The files are copied into the new folder in
		/// one batch, and each subfolder is copied by recursion with the new folder as its
		/// destination.
		/// </summary>
		public void Copy(RemoteItem source, RemoteItem destination)
		{
			if (source.IsDirectory())
			{
				if (destination.IsFile())
				{
					throw new ParseException("[GDrive Storage][COPY] The destination path, " + destination.GetFullPath() + " must point to a folder.");
				}
				source = this.resourceProvider.EnsureResourceInfo(source, false);
				string parentId = this.resourceProvider.EnsureResourceInfo(destination, false).GetAttribute("GoogleDriveInternalId");
				RemoteItem folder = CreateFolder(source.GetFileName(), parentId);
				try
				{
					RecordList2<RemoteItem> children = this.resourceProvider.ListResources(source.GetFullPath(), 0);
					RecordList2<RemoteItem> files = new RecordList2<RemoteItem>();
					RecordList2<RemoteItem> folders = new RecordList2<RemoteItem>();
					ItemEnumerator<RemoteItem> enumerator = children.CreateEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							RemoteItem child = enumerator.Current;
							if (child.IsFile())
							{
								files.Add(child);
							}
							else
							{
								folders.Add(child);
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					BatchCopyFiles(folder, files);
					enumerator = folders.CreateEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Copy(enumerator.Current, folder);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				catch (DetailedException ex)
				{
					// On a DetailedException from the batch or from a recursive copy, the partly
					// filled new folder is passed to Exists, which sends a DELETE for it. The
					// error is then rethrown as a ParseException that names both paths. Other
					// exception types propagate without this cleanup.
					Exists(folder);
					string message = "[GDrive Storage][COPY] Failed to copy from \"" + source.GetFullPath() + "\" to \"" + destination.GetFullPath() + "\".\r\n" + StringUtil.xB(ex);
					throw new ParseException(message);
				}
			}
			else
			{
				CopyFile(source, destination);
			}
		}

		/// <summary>
		/// POSTs a JSON body holding the name, the folder MIME type and a single parent, then takes
		/// the new id from the /json/id path of the response. The returned item has no path: it
		/// carries only the name and the GoogleDriveInternalId attribute, which is what Copy and
		/// BatchCopyFiles read from it.
		/// </summary>
		private RemoteItem CreateFolder(string name, string parentId)
		{
			HttpRequest request = new HttpRequest(CreateRequest(this.settings.p(), "/files?supportsAllDrives=true", this.settings.bC()));
			JsonBody body = new JsonBody();
			body.U("json/name", name, JsonFieldNames<JsonNode>.ags);
			body.U("json/mimeType", "application/vnd.google-apps.folder", JsonFieldNames<JsonNode>.ags);
			body.U("json/parents[0]", parentId, JsonFieldNames<JsonNode>.ags);
			request.SetBody(body.ToString());
			string response = new ReplayListener().ba(request);
			JsonDocument document = new JsonDocument();
			document.p(true);
			document.m(response);
			document.H();
			document.l("/json/id");
			string id = StringUtil.UE(document.o(), true);
			RemoteItem folder = new RemoteItem(EntryKind.GOOGLE_DRIVE, (string)null, name, false);
			folder.AddAttribute("GoogleDriveInternalId", id);
			return folder;
		}

		/// <summary>
		/// Uses the files copy endpoint with a body naming the destination's id as the only parent.
		/// Unlike Move, it does not check that the destination is a folder.
		/// </summary>
		private void CopyFile(RemoteItem source, RemoteItem destination)
		{
			string sourceId = this.resourceProvider.EnsureResourceInfo(source, false).GetAttribute("GoogleDriveInternalId");
			string parentId = this.resourceProvider.EnsureResourceInfo(destination, false).GetAttribute("GoogleDriveInternalId");
			string path = "/files/" + sourceId + "/copy?supportsAllDrives=true";
			HttpRequest request = new HttpRequest(CreateRequest(this.settings.p(), path, this.settings.bC()));
			request.SetBody("{\"parents\":[\"" + parentId + "\"]}");
			request.Post();
		}

		/// <summary>
		/// Sends one multipart/mixed request to the batch endpoint, with one embedded copy POST per
		/// file and content-id values counting up from 1. Every part shares the same body and
		/// Content-Length because each copy targets the same parent folder. An empty file list
		/// still sends the batch with no parts.
		/// </summary>
		private void BatchCopyFiles(RemoteItem folder, RecordList2<RemoteItem> files)
		{
			// When either test setting yields a value, the boundary is the fixed "batch_guid", so
			// the generated request text is the same on every run. Otherwise the boundary ends
			// with StringUtil.H().
			bool testMode = !StringUtil.vO(StringUtil.tQ(this.settings.x("HTTPTestFile"), this.settings.x("GenerateHTTPTestFile")));
			HttpRequest2 batchRequest = CreateRequest(this.settings.p(), new SnI(new byte[] { 176 }).g(745778799), this.settings.bC());
			batchRequest.SetUrl("https://www.googleapis.com/batch/drive/v3");
			string folderId = folder.GetAttribute("GoogleDriveInternalId");
			string body = "{\"parents\":[\"" + folderId + "\"]}";
			int contentLength = StringUtil.xI(body).Length;
			int contentId = 1;
			string token = this.settings.bC().Lf("token");
			MultiPartMimeRequest multipart = new MultiPartMimeRequest();
			multipart.SetContentType("multipart/mixed");
			multipart.SetBoundary("batch_" + (testMode ? "guid" : StringUtil.H()));
			ItemEnumerator<RemoteItem> enumerator = files.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteItem file = enumerator.Current;
					string part = string.Concat(new object[]
					{
						"POST https://www.googleapis.com/drive/v3/files/",
						file.GetAttribute("GoogleDriveInternalId"),
						"/copy?supportsAllDrives=true\r\nAuthorization: Bearer ",
						token,
						"\r\nContent-Length: ",
						contentLength,
						"\r\nContent-Type: application/json; charset=UTF-8\r\n\r\n",
						body
					});
					multipart.AddFileBytes(part).ba("Content-Type: application/http").ba("Content-Transfer-Encoding: binary").ba("content-id: " + contentId);
					contentId++;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			multipart.WriteTo(batchRequest);
			HttpRequest request = new HttpRequest(batchRequest);
			string response = new ReplayListener().ba(request);
			FolderForwarder parts = new FolderForwarder();
			parts.Commit("Content-Type: " + request.GetContentType());
			parts.WriteEncoded(response);
			parts.Flush();
			// Each response part is parsed from its first "{" onward. The first part that carries
			// both an error code and an error message aborts with a DetailedException, which the
			// directory Copy catches to delete the new folder. Parts without an error are ignored.
			for (int index = 0; index < parts.Count(); index++)
			{
				string partText = parts.Describe(index);
				string json = StringSlicer.j(partText, partText.IndexOf("{"));
				JsonDocument document = new JsonDocument();
				document.p(true);
				document.m(json);
				document.H();
				if (document.r("/json/error/code") && document.r("/json/error/message"))
				{
					document.l("/json/error/code");
					string code = StringUtil.UE(document.o(), true);
					document.l("/json/error/message");
					string message = StringUtil.UE(document.o(), true);
					throw new DetailedException(code, message);
				}
			}
		}

		/// <summary>
		/// Aborts the handler session when one exists and cancels the provider's request.
		/// ClearValue below closes the session instead and stops the provider's request.
		/// </summary>
		public void Flush()
		{
			if (handler != null)
			{
				handler.AbortSession();
			}
			this.resourceProvider.CancelRequest();
		}

		public void ClearValue()
		{
			if (handler != null)
			{
				handler.CloseSession();
			}
			this.resourceProvider.StopRequest();
		}
	}
}
