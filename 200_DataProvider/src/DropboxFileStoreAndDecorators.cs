/*
 * Performs file operations against Dropbox over its HTTP API and layers IPool decorators over that
 * store, each forwarding to an inner IPool and changing one aspect of its behaviour.
 * DropboxFileStore sends the requests, gets authorized clients from DropboxClientFactory, pages
 * folder listings through FolderLister and hands chunked uploads to ChunkedUploader, which runs
 * one UploadAppendJob per chunk and counts their outcomes in JobResultTracker. The decorators
 * stage copies through a local file, delete folders recursively, block calls after close and map
 * errors, add parent-folder entries, and filter listings by depth. The Exists members here send a
 * delete request, and the decorators that override Exists build their deletes on it. State flows
 * through the shared ConnectionSettings4, which RecursiveDecorator rewrites for the length of one
 * listing, and through ConnectionHandler2, whose response stream and lastError several types read
 * or swap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DataProvider
{
	/// <summary>
	/// Runs a certificate check against a named certificate, then passes the outcome on to the
	/// serializer, which gets the last word.
	/// </summary>
	internal sealed class CertificateVerifier
	{
		/// <summary>
		/// Takes the logger and serializer from settings once, so every Verify call uses the same
		/// collaborators.
		/// </summary>
		public CertificateVerifier(ConnectionConfigurator.ISettingsSink settingsSink, ConnectionSettings4 settings)
		{
			this.settingsSink = settingsSink;
			this.logger = settings.bU();
			this.serializer = settings.bW();
			// The certificate name comes from the SSLServerCert and SSLCert settings, combined
			// through StringUtil.tQ.
			this.certificateName = StringUtil.tQ(settings.I("SSLServerCert"), settings.I("SSLCert"));
		}

		/// <summary>
		/// accepted is a one-element array used as an in/out flag. A true value on entry is kept,
		/// and the serializer can read or change it afterwards.
		/// </summary>
		public void Verify(byte[] certificate, string host, string subject, string issuer, bool[] accepted)
		{
			// The named check runs only when the serializer does not ask for validation itself and
			// nothing has accepted the certificate yet.
			bool skip = this.serializer.RequiresValidation() || accepted[0];
			if (!skip)
			{
				try
				{
					// We only get here with accepted[0] false. If a DetailedException is thrown,
					// the flag stays false.
					accepted[0] = CertificateValidator.ValidateNamedCertificate(this.certificateName, this.logger, certificate, false);
				}
				catch (DetailedException)
				{
				}
			}
			// Called on every path, after the named check, so the serializer sees the updated
			// flag.
			this.serializer.SkipValidation(this.logger, certificate, this.settingsSink, accepted);
		}

		private readonly ConnectionConfigurator.ISettingsSink settingsSink;

		private readonly ISerializer serializer;

		private readonly Logger logger;

		private readonly string certificateName;
	}

	/// <summary>
	/// Forwards everything to the inner pool except Copy, which downloads the source to a local
	/// staging file and then uploads that file to the target.
	/// </summary>
	internal class TempFileStagingDecorator : IPool, IResettable
	{
		public TempFileStagingDecorator(IPool inner, ConnectionHandler2 handler, ConnectionSettings4 settings)
		{
			this.inner = inner;
			this.handler = handler;
			this.settings = settings;
		}

		public void Download(RemoteItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList List(RemoteItem item)
		{
			FilteredNodeList result = this.inner.List(item);
			return result;
		}

		public void Flush()
		{
			this.inner.Flush();
		}

		public bool Exists(RemoteItem item)
		{
			bool result = this.inner.Exists(item);
			return result;
		}

		/// <summary>
		/// The copy needs the handler passed to the constructor to be the one the inner pool's
		/// Download writes into, because the download is captured by swapping the handler's
		/// response stream.
		/// </summary>
		public void Copy(RemoteItem source, RemoteItem target)
		{
			// The staging path is built from StringUtil.U and StringUtil.H plus the source file
			// name, so two copies of files with the same name differ only in the StringUtil.H
			// part.
			string text = StringUtil.U() + "\\" + StringUtil.H() + "_" + source.GetFileName();
			IStreamSink previousSink = this.handler.GetResponseStream();
			DataStream uploadStream = null;
			FileSink2 fileSink = null;
			try
			{
				fileSink = new FileSink2(text);
				// Redirects the download body into the staging file instead of the handler's usual
				// sink.
				this.handler.SetResponseStream(fileSink);
				this.Download(source);
			}
			catch (global::System.Exception ex)
			{
				StorageHelper.o(this.settings.bU(), ex);
				throw new ParseException(StringUtil.xB(ex));
			}
			finally
			{
				// Restored in finally, so later downloads do not keep writing into the staging
				// file even if this one failed.
				this.handler.SetResponseStream(previousSink);
				try
				{
					bool flag = fileSink != null;
					if (flag)
					{
						// The file sink is closed before the file is reopened for upload. An
						// IOException at this point is only logged.
						fileSink.ClearValue();
					}
				}
				catch (global::System.IO.IOException ex2)
				{
					StorageHelper.o(this.settings.bU(), ex2);
				}
			}
			try
			{
				// The target item is changed in place. For example, target "/backup" and source
				// "a.txt" become "/backup/a.txt", and reusing the same target object appends
				// again.
				target.SetFullPath(target.GetFullPath() + "/" + source.GetFileName());
				uploadStream = new FileBody(text);
				// Goes through this.Upload, which forwards to the inner pool unchanged.
				this.Upload(target, uploadStream);
			}
			catch (global::System.Exception ex3)
			{
				StorageHelper.o(this.settings.bU(), ex3);
				throw new ParseException(StringUtil.xB(ex3));
			}
			finally
			{
				try
				{
					bool flag2 = uploadStream != null;
					if (flag2)
					{
						uploadStream.Oe();
					}
				}
				catch (global::System.IO.IOException ex4)
				{
					StorageHelper.o(this.settings.bU(), ex4);
				}
				// Called in finally with the staging path, whether the upload succeeded or threw.
				StringUtil.SH(text);
			}
		}

		public void Move(RemoteItem source, RemoteItem target)
		{
			this.inner.Move(source, target);
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			this.inner.Upload(item, stream);
		}

		public void ClearValue()
		{
			this.inner.ClearValue();
		}

		private readonly IPool inner;

		private readonly ConnectionHandler2 handler;

		private readonly ConnectionSettings4 settings;
	}

	/// <summary>
	/// Makes Exists (a delete in the inner store) work on directories, either by removing the whole
	/// tree or by removing only the files inside it. Other calls are forwarded.
	/// </summary>
	internal sealed class RecursiveDecorator : IPool, IResettable
	{
		/// <summary>
		/// Defaults to deleting the full tree.
		/// </summary>
		public RecursiveDecorator(IPool inner, ConnectionSettings4 settings) : this(inner, settings, true)
		{
		}

		public RecursiveDecorator(IPool inner, ConnectionSettings4 settings, bool deleteRecursively)
		{
			this.inner = inner;
			this.settings = settings;
			this.deleteRecursively = deleteRecursively;
		}

		public void Download(RemoteItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList List(RemoteItem item)
		{
			FilteredNodeList result = this.inner.List(item);
			return result;
		}

		public void Flush()
		{
			this.inner.Flush();
		}

		/// <summary>
		/// Only directories are handled here. A file goes straight to the inner delete.
		/// </summary>
		public bool Exists(RemoteItem item)
		{
			bool result;
			if (item.IsDirectory())
			{
				if (this.deleteRecursively)
				{
					result = this.DeleteRecursively(item);
				}
				else
				{
					result = this.DeleteContents(item);
				}
			}
			else
			{
				result = this.inner.Exists(item);
			}
			return result;
		}

		/// <summary>
		/// Lists one level of the folder, deletes its files, recurses into its subfolders, and then
		/// deletes the folder itself. Returns false if any subfolder failed or if anything threw.
		/// </summary>
		private bool DeleteRecursively(RemoteItem folder)
		{
			bool result;
			try
			{
				bool flag = true;
				// The four listing settings are saved first, because the listing below has to
				// ignore the caller's filters and depth.
				bool includeSubdirectories = StringUtil.tX(this.settings.I("IncludeSubdirectories"), false);
				int depth = StringUtil.tk(this.settings.I("DirectoryRetrievalDepth"), -1);
				string includeFiles = this.settings.I("IncludeFiles");
				string excludeFiles = this.settings.I("ExcludeFiles");
				RecordList2<RemoteItem> items;
				try
				{
					// For this one call the listing is forced to a single level with every file
					// included, so recursion is driven from here rather than by the inner List.
					this.settings.g("DirectoryRetrievalDepth", "0");
					this.settings.g("IncludeSubdirectories", "false");
					this.settings.g("IncludeFiles", "*");
					this.settings.g("ExcludeFiles", "");
					items = this.inner.List(folder);
				}
				finally
				{
					// Restored in finally, so the caller's listing settings come back even when
					// List throws.
					this.settings.g("IncludeSubdirectories", includeSubdirectories.ToString());
					this.settings.g("DirectoryRetrievalDepth", depth.ToString());
					this.settings.g("IncludeFiles", includeFiles);
					this.settings.g("ExcludeFiles", excludeFiles);
				}
				bool flag2 = items != null;
				if (flag2)
				{
					ItemEnumerator<RemoteItem> enumerator = items.CreateEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							RemoteItem current = enumerator.Current;
							bool flag3 = current.IsFile();
							if (flag3)
							{
								// The result of each file delete is not checked. A failed file
								// shows up only if the final folder delete fails.
								this.inner.Exists(current);
							}
							else
							{
								// Short-circuits: once one subfolder has failed, the remaining
								// subfolders are not visited.
								flag = (flag && this.DeleteRecursively(current));
							}
						}
					}
					finally
					{
						bool flag4 = enumerator != null;
						if (flag4)
						{
							((global::System.IDisposable)enumerator).Dispose();
						}
					}
				}
				// The folder itself is deleted only when every subfolder succeeded.
				result = (flag && this.inner.Exists(folder));
			}
			catch (global::System.Exception ex)
			{
				StorageHelper.o(this.settings.bU(), ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Lists the whole tree with subdirectories and deletes only the files in it, leaving the
		/// folder structure in place. The folder itself is deleted only when the listing is empty.
		/// </summary>
		private bool DeleteContents(RemoteItem folder)
		{
			bool result;
			try
			{
				bool includeSubdirectories = StringUtil.tX(this.settings.I("IncludeSubdirectories"), false);
				int depth = StringUtil.tk(this.settings.I("DirectoryRetrievalDepth"), -1);
				string includeFiles = this.settings.I("IncludeFiles");
				string excludeFiles = this.settings.I("ExcludeFiles");
				bool flag;
				RecordList2<RemoteItem> items;
				try
				{
					// Depth and subdirectory flags are set through settings.bC().XP here, unlike
					// DeleteRecursively, which uses settings.g. The file filters still go through
					// g.
					this.settings.bC().XP("DirectoryRetrievalDepth", "-1");
					this.settings.bC().XP("IncludeSubdirectories", "true");
					this.settings.g("IncludeFiles", "*");
					this.settings.g("ExcludeFiles", "");
					items = this.inner.List(folder);
				}
				finally
				{
					this.settings.bC().XP("IncludeSubdirectories", includeSubdirectories.ToString());
					this.settings.bC().XP("DirectoryRetrievalDepth", depth.ToString());
					this.settings.g("IncludeFiles", includeFiles);
					this.settings.g("ExcludeFiles", excludeFiles);
				}
				bool flag2 = items != null;
				if (flag2)
				{
					// An empty listing means nothing is inside, so the folder itself is deleted
					// and that result is returned.
					flag = (items.Length() == 0);
					if (flag)
					{
						result = this.inner.Exists(folder);
					}
					else
					{
						ItemEnumerator<RemoteItem> enumerator = items.CreateEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								RemoteItem current = enumerator.Current;
								// Directory entries are skipped. The first file that fails to
								// delete stops the loop with false, and any later files are left
								// in place.
								bool flag3 = current.IsFile() && !this.inner.Exists(current);
								if (flag3)
								{
									return false;
								}
							}
						}
						finally
						{
							bool flag4 = enumerator != null;
							if (flag4)
							{
								((global::System.IDisposable)enumerator).Dispose();
							}
						}
						result = true;
					}
				}
				else
				{
					// A null listing counts as success without deleting anything.
					result = true;
				}
			}
			catch (global::System.Exception ex)
			{
				StorageHelper.o(this.settings.bU(), ex);
				result = false;
			}
			return result;
		}

		public void Copy(RemoteItem source, RemoteItem target)
		{
			this.inner.Copy(source, target);
		}

		public void Move(RemoteItem source, RemoteItem target)
		{
			this.inner.Move(source, target);
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			this.inner.Upload(item, stream);
		}

		public void ClearValue()
		{
			this.inner.ClearValue();
		}

		private readonly IPool inner;

		private readonly ConnectionSettings4 settings;

		private readonly bool deleteRecursively;
	}

	/// <summary>
	/// Uploads a stream through an upload session in concurrent mode: it reads fixed-size chunks,
	/// posts them in parallel at known offsets, waits for all of them, then commits.
	/// </summary>
	internal sealed class ChunkedUploader
	{
		public ChunkedUploader(ConnectionSettings4 settings)
		{
			this.settings = settings;
		}

		public void UploadConcurrently(string path, DataStream stream)
		{
			object locker = null;
			// The chunk size is in mebibytes and is read through StringUtil.tk from the ChunkSize
			// setting, with another ChunkSize value as the fallback.
			int chunkSize = StringUtil.tk(this.settings.I("ChunkSize"), StringUtil.tk(this.settings.x("ChunkSize"), 4));
			// Zero, or any size that is not a multiple of 4, is rejected before a session is
			// started. For example, 6 throws, while 8 passes.
			bool flag = chunkSize == 0 || chunkSize % 4 != 0;
			if (flag)
			{
				throw new DetailedException("DropboxConcurrentUploadManager", "The specified chunk size is not a multiple of 4. The data uploaded with concurrent sessions must be multiple of 4194304bytes.");
			}
			// Example: 4 gives 4 * 1024 * 1024 = 4,194,304 bytes per chunk.
			int chunkBytes = chunkSize * 1024 * 1024;
			HttpRequest2 request = DropboxClientFactory.CreateClient(this.settings, false);
			// The session id must exist before any job is queued, because every append carries it.
			string sessionId = ChunkedUploader.StartSession(request);
			// Example with 4 MiB chunks and a 10 MiB stream: jobs at offsets 0 and 4 MiB are full,
			// and the job at 8 MiB carries 2 MiB with close set. The final offset is then 10 MiB.
			long offset = 0L;
			int jobCount = 0;
			JobResultTracker tracker = new JobResultTracker();
			WorkerPool pool = new WorkerPool(tracker, StringUtil.tk(this.settings.x("MaxThreads"), 5));
			try
			{
				for (;;)
				{
					// A new buffer on each pass, because the queued jobs keep their arrays while
					// other threads send them.
					byte[] array = new byte[chunkBytes];
					int read = StringUtil.E(stream, array);
					bool flag2 = read > 0;
					if (flag2)
					{
						// A short read means the end of the stream. The buffer is trimmed to the
						// bytes actually read, and this job is sent with close set.
						bool flag3 = read != chunkBytes;
						if (flag3)
						{
							ByteBuilder builder = new ByteBuilder();
							builder.AppendBytes(array, 0, read);
							array = builder.ToArray();
						}
						pool.Enqueue(new UploadAppendJob(++jobCount, sessionId, array, offset, read != chunkBytes, this.settings));
						// The offset is a long, so streams over 2 GiB still produce correct
						// positions.
						offset += (long)read;
					}
					else
					{
						// When the stream ended on a chunk boundary, no job has set close yet, so
						// an empty final append closes the session.
						bool flag7 = offset % (long)chunkBytes == 0L;
						if (flag7)
						{
							// Example: an 8 MiB stream with 4 MiB chunks leaves offset 8 MiB,
							// which is 0 mod 4 MiB, so job 3 sends zero bytes with close. An empty
							// stream also takes this path, at offset 0.
							pool.Enqueue(new UploadAppendJob(++jobCount, sessionId, new byte[0], offset, true,
								this.settings));
						}
						bool lockTaken;
						// Polls under the static SyncRoot lock, calling StringUtil.rX each round,
						// until completed jobs, failed ones included, reach the number queued.
						do
						{
							lockTaken = false;
							try
							{
								Monitor.Enter(locker = ChunkedUploader.SyncRoot, ref lockTaken);
								StringUtil.rX(ChunkedUploader.SyncRoot, 20);
							}
							finally
							{
								bool flag5 = lockTaken;
								if (flag5)
								{
									Monitor.Exit(locker);
								}
							}
						}
						while (tracker.GetCompletedCount() < jobCount);
						// Only one error is kept, and it fails the whole upload before finish, so
						// no file is committed.
						bool flag6 = tracker.GetError() != null;
						if (flag6)
						{
							throw new DetailedException("DropboxConcurrentUploadManager", StringUtil.xB(tracker.GetError()));
						}
						// The final offset equals the total byte count, which finish needs to
						// commit the session.
						ChunkedUploader.FinishSession(path, request, sessionId, offset);
						break;
					}
				}
			}
			finally
			{
				// The pool is shut down even when a chunk read or the error check throws.
				pool.Shutdown();
			}
		}

		/// <summary>
		/// Reuses the request built for the start call: setting the URL again and replacing the
		/// Dropbox-API-Arg header turns it into the commit call, which writes path in overwrite
		/// mode.
		/// </summary>
		private static void FinishSession(string path, HttpRequest2 request, string sessionId, long offset)
		{
			request.SetUrl("https://content.dropboxapi.com/2/files/upload_session/finish");
			JsonBody body = new JsonBody();
			body.U(false);
			body.U("/json/cursor/session_id", sessionId, JsonFieldNames<JsonNode>.ags);
			body.U("/json/cursor/offset", StringUtil.vk(offset), JsonFieldNames<JsonNode>.L);
			body.U("/json/commit/path", path, JsonFieldNames<JsonNode>.ags);
			body.U("/json/commit/mode", "overwrite", JsonFieldNames<JsonNode>.ags);
			request.SetHeader("Dropbox-API-Arg", body.ToString());
			new RecordingListener().ba(new HttpRequest(request));
		}

		/// <summary>
		/// Opens the session as concurrent, which is what lets the appends run in parallel at
		/// explicit offsets. Returns the session_id read from the JSON response.
		/// </summary>
		private static string StartSession(HttpRequest2 request)
		{
			request.SetUrl("https://content.dropboxapi.com/2/files/upload_session/start");
			request.SetContentType("application/octet-stream");
			request.SetHeader("Dropbox-API-Arg", "{\"session_type\":\"concurrent\"}");
			string text = new RecordingListener().ba(new HttpRequest(request));
			JsonDocument document = new JsonDocument();
			document.p(true);
			document.m(text);
			document.H();
			document.l("/json/session_id");
			return StringUtil.UE(document.o(), true);
		}

		/// <summary>
		/// Static, so all uploaders in the process poll on the same lock object.
		/// </summary>
		private static object SyncRoot = new object();

		private readonly ConnectionSettings4 settings;
	}

	/// <summary>
	/// One queued append of a single chunk, carrying its own sequence number, offset and close
	/// flag.
	/// </summary>
	internal sealed class UploadAppendJob : IErrorSink
	{
		public UploadAppendJob(int index, string sessionId, byte[] data, long offset, bool close, ConnectionSettings4 settings)
		{
			this.index = index;
			this.sessionId = sessionId;
			this.offset = offset;
			this.data = data;
			this.close = close;
			this.settings = settings;
		}

		/// <summary>
		/// Sends one chunk to append_v2 at its own offset. The close field is only added for the
		/// final chunk.
		/// </summary>
		public void Run(IValueHolder state)
		{
			// Each job builds its own client, because jobs run at the same time on pool threads
			// and cannot share one request.
			HttpRequest2 request = DropboxClientFactory.CreateClient(this.settings, false);
			request.SetUrl("https://content.dropboxapi.com/2/files/upload_session/append_v2");
			request.SetContentType("application/octet-stream");
			JsonBody body = new JsonBody();
			body.U(false);
			body.U("/json/cursor/session_id", this.sessionId, JsonFieldNames<JsonNode>.ags);
			body.U("/json/cursor/offset", StringUtil.vk(this.offset), JsonFieldNames<JsonNode>.L);
			bool flag = this.close;
			if (flag)
			{
				body.U("/json/close", StringUtil.vI(this.close).ToLower(), JsonFieldNames<JsonNode>.u);
			}
			request.SetHeader("Dropbox-API-Arg", body.ToString());
			HttpRequest httpRequest = new HttpRequest(request);
			try
			{
				httpRequest.SetBodyBytes(this.data);
				httpRequest.Post();
			}
			finally
			{
				// Reset in finally, so the request is released whether the post succeeded or
				// threw.
				httpRequest.Reset();
			}
		}

		/// <summary>
		/// Example: job 3 is named DropboxAppendSessionJob-3.
		/// </summary>
		public string GetJobName()
		{
			string str = "DropboxAppendSessionJob-";
			int num = this.index;
			string result = str + num.ToString();
			return result;
		}

		private readonly int index;

		private readonly string sessionId;

		private readonly long offset;

		private readonly byte[] data;

		private readonly bool close;

		private readonly ConnectionSettings4 settings;
	}

	/// <summary>
	/// Counts finished jobs for the wait loop in ChunkedUploader and keeps the last failure. Only
	/// the two-argument finish and the failure callback do any work.
	/// </summary>
	internal sealed class JobResultTracker : ISessionLog
	{
		public void OnQueued(IValueHolder job)
		{
		}

		public void OnStarted(IValueHolder job)
		{
		}

		public void OnFinished(IValueHolder job)
		{
		}

		public void OnStarted(IValueHolder job, IErrorSink worker)
		{
		}

		/// <summary>
		/// Incremented atomically because pool threads report at the same time.
		/// </summary>
		public void OnFinished(IValueHolder job, IErrorSink worker)
		{
			global::System.Threading.Interlocked.Increment(ref this.completedCount);
		}

		/// <summary>
		/// A failure also counts as completed, so the waiting loop still ends. A later failure
		/// replaces an earlier one.
		/// </summary>
		public void OnFailed(IValueHolder job, IErrorSink worker, global::System.Exception e)
		{
			global::System.Threading.Interlocked.Increment(ref this.completedCount);
			this.error = e;
		}

		public global::System.Exception GetError()
		{
			global::System.Exception result = this.error;
			return result;
		}

		/// <summary>
		/// Read without a lock or barrier, and polled repeatedly by the uploader.
		/// </summary>
		public int GetCompletedCount()
		{
			int count = this.completedCount;
			return count;
		}

		private global::System.Exception error;

		private int completedCount = 0;
	}

	/// <summary>
	/// Collects one folder listing, following continuation cursors. The cursor and hasMore fields
	/// carry page state between requests, so each listing needs a new instance.
	/// </summary>
	internal sealed class FolderLister : IOutputSink
	{
		public FilteredNodeList ListFolder(ConnectionSettings4 settings, string path)
		{
			this.items = StorageHelper.U(settings);
			bool recursive = StringUtil.tX(settings.I("IncludeSubdirectories"), false);
			// A DirectoryRetrievalDepth of 0 turns recursion off even when IncludeSubdirectories
			// is true.
			bool flag2 = StringUtil.tk(settings.I("DirectoryRetrievalDepth"), -1) != 0;
			if (!flag2)
			{
				recursive = false;
			}
			// Example: "docs" becomes "/docs".
			path = FolderLister.NormalizePath(path);
			HttpRequest2 request = DropboxClientFactory.CreateClient(settings, false);
			do
			{
				string text = "https://api.dropboxapi.com/2/files/list_folder";
				JsonBody body = new JsonBody();
				// The first page posts the path and the recursive flag. Later pages post only the
				// cursor to the continue endpoint.
				bool flag3 = this.cursor != null;
				if (flag3)
				{
					text += "/continue";
					body.U("/json/cursor", this.cursor, JsonFieldNames<JsonNode>.ags);
				}
				else
				{
					body.U("/json/path", path, JsonFieldNames<JsonNode>.ags);
					body.U("/json/recursive", StringUtil.vI(recursive).ToLower(), JsonFieldNames<JsonNode>.u);
				}
				request.SetUrl(text);
				JsonStream stream = new JsonStream(settings.bq());
				stream.SetSink(this);
				// The stream calls ParseEntry for the root object, which carries cursor and
				// has_more, and for each object in entries.
				RecordList2<string> paths = new RecordList2<string>();
				paths.Add("/json/");
				paths.Add("/json/entries/");
				stream.SetPaths(paths);
				HttpRequestHandler handler = new HttpRequestHandler(request, stream);
				handler.SetBody(body.ToString());
				try
				{
					try
					{
						handler.SendPost();
					}
					catch (DetailedException ex)
					{
						string message = StringUtil.xB(ex);
						// A not_folder error ends the listing quietly with whatever has been
						// collected. Any other DetailedException is rethrown.
						bool flag4 = !message.Contains("not_folder");
						if (!flag4)
						{
							this.hasMore = false;
						}
						else
						{
							throw;
						}
					}
				}
				finally
				{
					handler.EndSend();
				}
			}
			while (this.hasMore && this.cursor != null);
			return this.items;
		}

		/// <summary>
		/// Updates cursor and hasMore from every record it is given, and turns records carrying a
		/// .tag into items.
		/// </summary>
		public void ParseEntry(RequestContext context)
		{
			AttributeCollection2 record = context.OV();
			this.cursor = record.Lf("cursor");
			this.hasMore = StringUtil.tX(record.Lf("has_more"), false);
			bool isFolder;
			long modified;
			bool flag2 = record.Lf(".tag") != null;
			if (flag2)
			{
				isFolder = record.Lf(".tag").Equals("folder");
				// The modified time is -1 when StringUtil.vO holds for server_modified.
				modified = (StringUtil.vO(record.Lf("server_modified")) ? -1L : DateTimeParser.q(record.Lf("server_modified")).Er());
				// Any tag other than folder is stored as a file. The path comes from path_lower
				// with one leading slash removed, for example "/docs/a.txt" becomes "docs/a.txt".
				this.items.Add(new RemoteItem(EntryKind.Dropbox, FolderLister.TrimLeadingSlash(record.Lf("path_lower")), record.Lf("name"), !isFolder, modified));
			}
		}

		private static string NormalizePath(string path)
		{
			bool flag = !StringUtil.vO(path);
			if (flag)
			{
				bool flag2 = path[0] != '/';
				if (flag2)
				{
					path = "/" + path;
				}
				bool flag3 = path[path.Length - 1] == '/';
				if (flag3)
				{
					path = StringSlicer.g(path, 0, path.Length - 1);
				}
			}
			string text = StringUtil.tQ(path, "");
			return text;
		}

		/// <summary>
		/// Removes only a single leading slash.
		/// </summary>
		private static string TrimLeadingSlash(string path)
		{
			bool flag = path.StartsWith("/");
			if (flag)
			{
				path = StringSlicer.j(path, 1);
			}
			return path;
		}

		private FilteredNodeList items;

		private string cursor = null;

		private bool hasMore = false;
	}

	/// <summary>
	/// Implements IPool directly against the Dropbox HTTP API. The request field keeps the last
	/// request sent, so Flush and ClearValue can act on it.
	/// </summary>
	internal sealed class DropboxFileStore : IPool, IResettable
	{
		/// <summary>
		/// Dropbox is the only kind it reports.
		/// </summary>
		public static EntryKind[] GetCapabilities()
		{
			EntryKind[] array = new EntryKind[1];
			array[0] = EntryKind.Dropbox;
			return array;
		}

		/// <summary>
		/// Runs the path through StringUtil.tX, adds a leading slash when one is missing, and drops
		/// a trailing slash.
		/// </summary>
		private string NormalizePath(string path)
		{
			bool flag = !StringUtil.vO(path);
			if (flag)
			{
				path = StringUtil.tX(path, "\\/+", "/");
				bool flag2 = !path.StartsWith("/");
				if (flag2)
				{
					path = "/" + path;
				}
				bool flag3 = path.EndsWith("/");
				if (flag3)
				{
					path = StringSlicer.g(path, 0, path.Length - 1);
				}
			}
			return path;
		}

		internal DropboxFileStore(ConnectionSettings4 settings, ConnectionHandler2 handler)
		{
			this.settings = settings;
			this.handler = handler;
		}

		/// <summary>
		/// The client is created in download mode, which sets the download URL and transfer limit.
		/// The path travels in the Dropbox-API-Arg header, escaped for JSON.
		/// </summary>
		public void Download(RemoteItem item)
		{
			HttpRequest2 client = DropboxClientFactory.CreateClient(this.settings, true);
			string path = JsonEscaper.EscapeJson(this.NormalizePath(item.GetFullPath()));
			client.SetHeader("Dropbox-API-Arg", "{\"path\": \"" + path + "\"}");
			this.request = new HttpRequest(client);
			// The body goes to the shared handler's current response stream. This is the stream
			// TempFileStagingDecorator swaps.
			this.request.SetHandler(this.handler);
			this.request.Get();
		}

		public FilteredNodeList List(RemoteItem item)
		{
			FilteredNodeList result = new FolderLister().ListFolder(this.settings, item.GetFullPath());
			return result;
		}

		/// <summary>
		/// Aborts the handler session and releases the last request, if either exists.
		/// </summary>
		public void Flush()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.AbortSession();
			}
			bool flag2 = this.request != null;
			if (flag2)
			{
				this.request.Release();
			}
		}

		/// <summary>
		/// Sends a delete_v2 request for the item. Returns true only when StorageHelper.d accepts
		/// the status code and the response contains metadata/id. An empty response, or any
		/// exception (which is logged), gives false.
		/// </summary>
		public bool Exists(RemoteItem item)
		{
			bool result;
			try
			{
				HttpRequest2 client = DropboxClientFactory.CreateClient(this.settings, false);
				client.SetUrl("https://api.dropboxapi.com/2/files/delete_v2");
				this.request = new HttpRequest(client);
				this.request.SetBody("{\"path\": \"" + this.NormalizePath(item.GetFullPath()) + "\"}");
				string text = new RecordingListener().ba(this.request);
				bool flag = !StringUtil.vO(text);
				if (flag)
				{
					JsonDocument document = new JsonDocument();
					document.p(true);
					document.m(text);
					document.H();
					result = (StorageHelper.d(this.request.GetStatusCode()) && document.r("/json/metadata/id"));
				}
				else
				{
					result = false;
				}
			}
			catch (global::System.Exception ex)
			{
				StorageHelper.o(this.settings.bU(), ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The destination is the target folder plus the source file name, for example "/backup"
		/// and "a.txt" give "/backup/a.txt".
		/// </summary>
		public void Copy(RemoteItem source, RemoteItem target)
		{
			HttpRequest2 client = DropboxClientFactory.CreateClient(this.settings, false);
			client.SetUrl("https://api.dropboxapi.com/2/files/copy_v2");
			this.request = new HttpRequest(client);
			this.request.SetBody("{\"from_path\": \"" + this.NormalizePath(source.GetFullPath()) + "\",\"to_path\": \"" + this.NormalizePath(target.GetFullPath() + "/" + source.GetFileName()) + "\"}");
			this.request.Post();
		}

		public void Move(RemoteItem source, RemoteItem target)
		{
			HttpRequest2 client = DropboxClientFactory.CreateClient(this.settings, false);
			client.SetUrl("https://api.dropboxapi.com/2/files/move_v2");
			this.request = new HttpRequest(client);
			this.request.SetBody("{\"from_path\": \"" + this.NormalizePath(source.GetFullPath()) + "\",\"to_path\": \"" + this.NormalizePath(target.GetFullPath() + "/" + source.GetFileName()) + "\"}");
			this.request.Post();
		}

		/// <summary>
		/// A chunk size of -1 selects a single upload request. Any other value goes to the
		/// concurrent session uploader, which validates it.
		/// </summary>
		public void Upload(RemoteItem item, DataStream stream)
		{
			int chunkSize = StringUtil.tk(this.settings.I("ChunkSize"), StringUtil.tk(this.settings.x("ChunkSize"), 5));
			bool flag = chunkSize == -1;
			if (flag)
			{
				HttpRequest2 client = DropboxClientFactory.CreateClient(this.settings, false);
				client.SetUrl("https://content.dropboxapi.com/2/files/upload");
				client.SetContentType("application/octet-stream");
				JsonBody body = new JsonBody();
				body.U(false);
				body.U("/json/path", this.NormalizePath(item.GetFullPath()), JsonFieldNames<JsonNode>.ags);
				body.U("/json/mode", "overwrite", JsonFieldNames<JsonNode>.ags);
				client.SetHeader("Dropbox-API-Arg", body.ToString());
				this.request = new HttpRequest(client);
				// The whole body is taken from StringUtil.H(stream) and posted in one request.
				this.request.SetBodyBytes(StringUtil.H(stream));
				this.request.Post();
			}
			else
			{
				new ChunkedUploader(this.settings).UploadConcurrently(this.NormalizePath(item.GetFullPath()), stream);
			}
		}

		/// <summary>
		/// Closes the handler session and resets the last request, if either exists.
		/// </summary>
		public void ClearValue()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.CloseSession();
			}
			bool flag2 = this.request != null;
			if (flag2)
			{
				this.request.Reset();
			}
		}

		private readonly ConnectionSettings4 settings;

		private readonly ConnectionHandler2 handler;

		private HttpRequest request;
	}

	/// <summary>
	/// Static helper that builds authorized request objects. It cannot be constructed.
	/// </summary>
	internal sealed class DropboxClientFactory
	{
		private DropboxClientFactory()
		{
		}

		/// <summary>
		/// Every call returns a new request with bearer authorization and error-path settings.
		/// Download mode also fixes the URL and a 10,000,000 transfer limit, while other callers
		/// set their own URL.
		/// </summary>
		public static HttpRequest2 CreateClient(ConnectionSettings4 settings, bool download)
		{
			HttpRequest2 request = new HttpRequest2(settings.bC(), settings.bU());
			string text = settings.I("token");
			// Only a missing token throws here, and an empty one passes.
			bool flag = text == null;
			if (flag)
			{
				throw new DetailedException("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			request.SetAuthorization("Bearer " + text);
			bool flag2 = download;
			if (flag2)
			{
				request.SetTransferDataLimit(10000000);
				request.SetUrl("https://content.dropboxapi.com/2/files/download");
			}
			else
			{
				request.SetContentType("application/json");
			}
			// Tells the request where Dropbox JSON error responses keep their error tag and
			// summary.
			ConnectionProperties<string, string[]> retrySettings = new ConnectionProperties<string, string[]>();
			retrySettings.I("errorcodepath", new string[]
			{
				"/json/error/.tag",
				"/json/error/path/.tag"
			});
			retrySettings.I("errormessagepath", new string[]
			{
				"/json/error_summary"
			});
			request.ApplyRetrySettingsFromMap(retrySettings);
			// With IncludeTeamResources on, every request is rooted at the team namespace, which
			// may cost an extra account lookup the first time.
			bool flag3 = StringUtil.tX(settings.I("IncludeTeamResources"), false);
			if (flag3)
			{
				request.SetHeader("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + DropboxClientFactory.GetTeamNamespaceId(settings) + "\"}");
			}
			return request;
		}

		/// <summary>
		/// Returns the namespace cached on the connection under TeamNamespaceID, and fetches it
		/// from the current-account call when the cache holds nothing.
		/// </summary>
		public static string GetTeamNamespaceId(ConnectionSettings4 settings)
		{
			RequestContext context = settings.bq();
			ConnectionContext connection = (ConnectionContext)context.Lk("connection");
			string text = (string)ConnectionHelper.GetStoredValue(connection.GetRowCache2(), "TeamNamespaceID");
			// The lookup runs only when the cached value is missing and a token is present.
			// Otherwise the cached value is returned as it is.
			bool flag = StringUtil.vO(text) && !StringUtil.vO(settings.I("token"));
			if (flag)
			{
				HttpRequest2 request = new HttpRequest2(settings.bC(), settings.bU());
				request.SetUrl("https://api.dropboxapi.com/2/users/get_current_account");
				request.SetAuthorization("Bearer " + settings.I("token"));
				request.SetContentType("");
				RecordingListener listener = new RecordingListener();
				string response = listener.A(new HttpRequest(request), "POST");
				JsonDocument document = new JsonDocument();
				document.p(true);
				document.m(response);
				document.H();
				document.l("/json/root_info/root_namespace_id");
				text = StringUtil.UE(document.o(), true);
				bool flag2 = StringUtil.vO(text);
				if (flag2)
				{
					throw new DetailedException("500", "Unable to obtain team namespace id!");
				}
				// Cached on the connection, so later clients skip the account request.
				ConnectionHelper.SetStoredValue(connection.GetRowCache2(), "TeamNamespaceID", text);
			}
			return text;
		}
	}

	/// <summary>
	/// Guards an inner pool: it rejects calls after ClearValue, routes exceptions through
	/// ErrorMapper, and raises errors the handler recorded in lastError.
	/// </summary>
	internal class CloseGuardDecorator : IPool, IResettable
	{
		public CloseGuardDecorator(IPool inner, ConnectionSettings4 settings, ConnectionHandler2 handler)
		{
			this.inner = inner;
			this.settings = settings;
			this.handler = handler;
		}

		/// <summary>
		/// Download, List, Exists, Copy and Move call this check, while Upload does not.
		/// </summary>
		private void EnsureOpen()
		{
			bool flag = this.closed;
			if (flag)
			{
				throw new global::System.Exception("Source is closed.");
			}
		}

		/// <summary>
		/// Clears the stored error before throwing, so each recorded error is raised only once.
		/// </summary>
		private void ThrowPendingError()
		{
			bool flag = this.handler.lastError != null;
			if (flag)
			{
				global::System.Exception e = this.handler.lastError;
				this.ClearPendingError();
				throw ErrorMapper.ToWebException(e);
			}
		}

		private void HandleError(global::System.Exception error)
		{
			// An abort error after Flush or ClearValue is swallowed. Every other error is cleared
			// and passed to ErrorMapper.ThrowIfFailed.
			bool flag = !(this.closed || this.aborted) || !ErrorMapper.IsAbortError(error);
			if (flag)
			{
				this.ClearPendingError();
				ErrorMapper.ThrowIfFailed(error, this.settings, this.handler);
			}
		}

		private void ClearPendingError()
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.lastError = null;
			}
		}

		public void Download(RemoteItem item)
		{
			this.EnsureOpen();
			try
			{
				this.inner.Download(item);
			}
			catch (global::System.Exception ex)
			{
				this.HandleError(ex);
			}
			// Even after a successful call, an error the handler recorded during it is raised
			// here.
			this.ThrowPendingError();
		}

		public FilteredNodeList List(RemoteItem item)
		{
			this.EnsureOpen();
			try
			{
				return this.inner.List(item);
			}
			catch (global::System.Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
			// Reached only when an error was swallowed and none is pending, so the caller gets an
			// empty list from StorageHelper.I.
			return StorageHelper.I();
		}

		public void Flush()
		{
			// Marked aborted before the inner flush, so abort errors in calls still running are
			// swallowed.
			this.aborted = true;
			this.inner.Flush();
		}

		public bool Exists(RemoteItem item)
		{
			this.EnsureOpen();
			try
			{
				return this.inner.Exists(item);
			}
			catch (global::System.Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
			// Same swallowed-error case as List, reported as false.
			return false;
		}

		public void Copy(RemoteItem source, RemoteItem target)
		{
			this.EnsureOpen();
			try
			{
				this.inner.Copy(source, target);
			}
			catch (global::System.Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public void Move(RemoteItem source, RemoteItem target)
		{
			this.EnsureOpen();
			try
			{
				this.inner.Move(source, target);
			}
			catch (global::System.Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			try
			{
				this.inner.Upload(item, stream);
			}
			catch (global::System.Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public void ClearValue()
		{
			// Marked closed before the inner close, so later calls fail in EnsureOpen.
			this.closed = true;
			this.inner.ClearValue();
		}

		private readonly IPool inner;

		private readonly ConnectionSettings4 settings;

		private readonly ConnectionHandler2 handler;

		private bool closed = false;

		private bool aborted = false;
	}

	/// <summary>
	/// Adds synthetic directory entries for the ancestors of every listed item, so callers see the
	/// full folder chain. Other calls are forwarded.
	/// </summary>
	internal class ParentFolderDecorator : IPool, IResettable
	{
		public ParentFolderDecorator(IPool inner)
		{
			this.inner = inner;
		}

		public void Download(RemoteItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList List(RemoteItem item)
		{
			HashSet<string> hashSet = new HashSet<string>();
			FilteredNodeList list = StorageHelper.I();
			// StringUtil.ti below compares case-insensitively unless ConnectorFactory.s holds for
			// the item's server type.
			bool ignoreCase = !ConnectorFactory.s(item.GetServerType());
			ItemEnumerator<RemoteItem> enumerator = this.inner.List(item).CreateEnumerator();
			bool flag2;
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteItem current = enumerator.Current;
					list.Add(current);
					// Real items are recorded by full path too, so a synthetic folder with the
					// same path is not added again.
					hashSet.Add(current.GetFullPath());
					string[] array = StringUtil.ti(current.GetFullPath(), ignoreCase, "/");
					// When StringUtil.ti gives null, the item is kept but no parent entries are
					// added.
					bool flag3 = array == null;
					if (flag3)
					{
						continue;
					}
					string text = "";
					// The last element is the item itself. Example: parts "a", "b" and "f.txt" add
					// folders with paths "a/" and "a/b/" unless they are already present.
					for (int i = 0; i < array.Length - 1; i++)
					{
						string text2 = array[i];
						text = text + text2 + "/";
						RemoteItem folder = new RemoteItem(current.GetServerType(), text, text2, RemoteItem.EntryType.Directory, -1L, -1L, null);
						bool flag4 = !hashSet.Contains(folder.GetFullPath());
						if (flag4)
						{
							hashSet.Add(folder.GetFullPath());
							list.Add(folder);
						}
					}
				}
			}
			finally
			{
				flag2 = (enumerator != null);
				if (flag2)
				{
					((global::System.IDisposable)enumerator).Dispose();
				}
			}
			return list;
		}

		public void Flush()
		{
			this.inner.Flush();
		}

		public bool Exists(RemoteItem item)
		{
			bool result = this.inner.Exists(item);
			return result;
		}

		public void Copy(RemoteItem source, RemoteItem target)
		{
			this.inner.Copy(source, target);
		}

		public void Move(RemoteItem source, RemoteItem target)
		{
			this.inner.Move(source, target);
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			this.inner.Upload(item, stream);
		}

		public void ClearValue()
		{
			this.inner.ClearValue();
		}

		private readonly IPool inner;
	}

	/// <summary>
	/// Filters a listing by depth from the IncludeSubdirectories and DirectoryRetrievalDepth
	/// settings. Other calls are forwarded.
	/// </summary>
	internal sealed class DepthFilterDecorator : IPool, IResettable
	{
		public DepthFilterDecorator(IPool inner, ConnectionSettings4 settings)
		{
			this.inner = inner;
			this.settings = settings;
		}

		public void Download(RemoteItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList List(RemoteItem item)
		{
			FilteredNodeList list = StorageHelper.I();
			bool includeSubdirectories = StringUtil.tX(this.settings.I("IncludeSubdirectories"), false);
			int depth = StringUtil.tk(this.settings.I("DirectoryRetrievalDepth"), -1);
			// With subdirectories off, the depth is forced to 0, so a configured -1 no longer
			// means unlimited.
			if (!includeSubdirectories)
			{
				depth = 0;
			}
			string text = item.GetFullPath();
			FilteredNodeList items = this.inner.List(item);
			ItemEnumerator<RemoteItem> enumerator = items.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteItem current = enumerator.Current;
					int itemDepth = StorageHelper.A(text, current);
					// Keeps an item when StorageHelper.A for the listed path and the item is at
					// most depth, or when depth is -1. Example: with depth 1, values 0 and 1 are
					// kept and 2 is dropped.
					bool flag2 = itemDepth <= depth || depth == -1;
					if (flag2)
					{
						list.Add(current);
					}
				}
			}
			finally
			{
				bool flag3 = enumerator != null;
				if (flag3)
				{
					((global::System.IDisposable)enumerator).Dispose();
				}
			}
			return list;
		}

		public void Flush()
		{
			this.inner.Flush();
		}

		public bool Exists(RemoteItem item)
		{
			bool result = this.inner.Exists(item);
			return result;
		}

		public void Copy(RemoteItem source, RemoteItem target)
		{
			this.inner.Copy(source, target);
		}

		public void Move(RemoteItem source, RemoteItem target)
		{
			this.inner.Move(source, target);
		}

		public void Upload(RemoteItem item, DataStream stream)
		{
			this.inner.Upload(item, stream);
		}

		public void ClearValue()
		{
			this.inner.ClearValue();
		}

		private readonly IPool inner;

		private readonly ConnectionSettings4 settings;
	}
}
