/*
 * Implements the storage operations over FTP on one FtpSession3 built from the settings. The
 * optional ConnectionHandler2 is aborted or closed alongside the session. Listings go through
 * ConnectionConfigurator.ListRemoteFiles. Upload first creates any missing parent directories,
 * found by listing each candidate parent, then names the remote file on the session before the
 * transfer. PathExists temporarily changes the session's working directory and remote file name
 * and restores them in its finally block. Copy and Move always throw.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Driver implementation of the DataProvider API.
	/// </summary>
	internal sealed class FtpStorageAdapter : IPool, IResettable
	{
		 private readonly FtpSession3 session;

		 private readonly ConnectionSettings4 settings;

		 private readonly ConnectionHandler2 handler;

		 internal FtpStorageAdapter(ConnectionSettings4 settings, ConnectionHandler2 handler) {
			 this.settings = settings;
			 this.handler = handler;
			 session = new FtpSession3(settings);
		 }

		 public void Download(RemoteItem item) {
			 ConnectionConfigurator.DeleteRemoteFile(session, handler, item);
		 }

		 public FilteredNodeList List(RemoteItem item) {
			 FilteredNodeList result = ListCore(item, false);
			 return result;
		 }

		 private FilteredNodeList ListCore(RemoteItem item, bool probing) {
			 FilteredNodeList result = StorageHelper.CreateList(settings);
			 try {
				 result = ConnectionConfigurator.ListRemoteFiles(session, settings, handler, item.GetFullPath());
			 } catch (Exception e) {
				 string message = StringUtil.GetMessage(e);
				 // When not probing, an error whose message contains "directory not found" is
				 // swallowed and the empty list from StorageHelper is returned. Every other error,
				 // and every error while probing, is rethrown as ParseException.
				 if (((message.Contains("directory not found") && !probing) == false)) {
					 throw new ParseException(e);
				 }
			 }
			 return result;
		 }

		 public void Flush() {
			 if ((handler != null)) {
				 handler.AbortSession();
			 }
			 session.ResetListing();
		 }

		 public bool Exists(RemoteItem item) {
			 string path = this.GetAbsolutePath(item);
			 bool removed = false;
			 try {
				 session.Remove(path);
				 removed = true;
			 } catch (Exception e) {
				 StorageHelper.LogError(settings.GetLogger(), e);
			 }
			 bool deleted = false;
			 try {
				 session.DeleteFile(path);
				 deleted = true;
			 } catch (Exception e) {
				 StorageHelper.LogError(settings.GetLogger(), e);
			 }
			 // True when either session.Remove or session.DeleteFile returned without throwing.
			 // Each failure is only logged.
			 bool result = (removed || deleted);
			 return result;
		 }

		 public void Copy(RemoteItem source, RemoteItem target) {
			 throw new ParseException("The \'COPY\' operation is not supported for this storage.");
		 }

		 public void Move(RemoteItem source, RemoteItem target) {
			 throw new ParseException("The \'MOVE\' operation is not supported for this storage.");
		 }

		 public void Upload(RemoteItem item, DataStream stream) {
			 try {
				 string fullPath = item.GetFullPath();
				 // The parent is the text before the last slash, so "a/b/c.txt" gives "a/b", which
				 // CreateDirectories resolves and creates as needed.
				 this.CreateDirectories(StringSlicer.Substring(fullPath, 0, fullPath.LastIndexOf("/")));
				 session.SetFileName(this.GetAbsolutePath(item));
				 session.BeginDownload(stream);
				 session.AbortTransfer();
			 } catch (Exception e) {
				 StorageHelper.LogError(settings.GetLogger(), e);
				 // Any failure, including one from directory creation, is logged and rethrown as a
				 // ParseException carrying only the message text.
				 throw new ParseException(StringUtil.GetMessage(e));
			 }
		 }

		 public void ClearValue() {
			 if ((handler != null)) {
				 handler.CloseSession();
			 }
			 session.Dispose();
		 }

		 public static EntryKind[] GetSupportedKinds() {
			 // A new array is built on each call, so callers may change it without affecting
			 // others.
			 EntryKind[] kinds = new EntryKind[] {EntryKind.Ftp, EntryKind.Ftps};
			 return kinds;
		 }

		 private string GetAbsolutePath(RemoteItem item) {
			 string path = item.GetFullPath();
			 // Only non-empty relative paths change: "a/b" becomes "/a/b", while "/a" and "" are
			 // returned as given.
			 if (((StringUtil.IsNullOrEmpty(path) == false) 
						 && (path.StartsWith("/") == false))) {
				 path = ("/" + path);
			 }
			 return path;
		 }

		 private string ResolvePath(string path) {
			 if ((path.StartsWith("/") == true)) {
				 return path;
			 }
			 string directory = session.GetCurrentName();
			 directory = ((StringUtil.IsNullOrEmpty(directory) == true) ? "/" : directory);
			 // The directory is given a leading and trailing slash. For example, working directory
			 // "home/x" and path "f" give "/home/x/f", and an empty directory gives "/f".
			 directory = (((directory.StartsWith("/") == true) ? "" : "/")
						 + (directory + ((directory.EndsWith("/") == true) ? "" : "/")));
			 return (directory + path);
		 }

		 private bool PathExists(string path) {
			 string currentDirectory = session.GetCurrentName();
			 string currentFile = session.GetDirectory();
			 bool found = false;
			 try {
				 path = this.ResolvePath(path);
				 int separator = path.LastIndexOf("/");
				 RemoteItem parent = new RemoteItem(EntryKind.Ftp, StringSlicer.Substring(path, 0, separator));
				 // The remote file name is cleared for the listing. The finally block puts back
				 // the saved name, or "" if it was empty.
				 session.SetFileName("");
				 FilteredNodeList entries = ListCore(parent, true);
				 string name = StringSlicer.SubstringFrom(path, (separator + 1));
				 // A path ending in a slash leaves an empty name, so it counts as found once the
				 // parent listing succeeds.
				 if ((StringUtil.IsNullOrEmpty(name) == true)) {
					 found = true;
				 } else {
					 ItemEnumerator<RemoteItem> enumerator = entries.CreateEnumerator();
					 try {
						 while (enumerator.MoveNext()) {
							 RemoteItem entry = enumerator.Current;
							 string entryName = entry.GetFileName();
							 if ((StringUtil.EqualsIgnoreCase(entryName, name) == true)) {
								 found = true;

								 break;
							 }
						 }
					 }
					 finally { if ((enumerator != null)) {
						 ((IDisposable)(enumerator)).Dispose();
					 }
					 }
				 }
			 } catch (DetailedException) {

				 //ignore
			 }
			 finally { this.session.SetDirectory(((StringUtil.IsNullOrEmpty(currentDirectory) == false) ? currentDirectory : "/"));this.session.SetFileName(((StringUtil.IsNullOrEmpty(currentFile) == false) ? currentFile : ""));
			 }
			 return found;
		 }

		 private void CreateDirectories(string path) {
			 path = this.ResolvePath(path);
			 string fullPath = ((((path.StartsWith("/") == true) ? "" : "/")
							+ (path
							+ ((path.EndsWith("/") == true) ? "" : "/"))));
			 string existing = this.FindExistingParent(fullPath);
			 if ((StringUtil.IsNullOrEmpty(existing) == false)) {
				 // Only the leading existing prefix is removed from the path.
				 fullPath = StringSlicer.SubstringFrom(fullPath, existing.Length);
				 if ((StringUtil.IsNullOrEmpty(fullPath) == true)) {

					 return;
				 }
			 }
			 // Example: for "/a/b/c/" with only "/a" present, the remainder is "/b/c/". The loop
			 // sends MakeDirectory for "/a/b" and then "/a/b/c", each built on the existing
			 // prefix.
			 string[] segments = StringUtil.Split(fullPath, true, "/");
			 SqlBuilder builder = new SqlBuilder(existing);
			 foreach (string segment in segments) {
				 string directory = builder.Append("/").Append(segment).ToString();

				 session.MakeDirectory(directory);
			 }
		 }

		 private string FindExistingParent(string path) {
			 int length = path.Length;
			 do {
				 path = StringSlicer.Substring(path, 0, length);
				 // Candidates shrink one segment at a time, so "/a/b/" is tried as "/a/b/", then
				 // "/a/b", then "/a", and finally "" checked as "/". A found "" still returns "",
				 // so the root never counts as a prefix to strip.
				 if ((this.PathExists(((StringUtil.IsNullOrEmpty(path) == true) ? "/" : path)) == true)) {
					 string existing = path;
					 return existing;
				 }
				 length = path.LastIndexOf("/");
			 } while ((length != -1));
			 return "";
		 }
	}

}
