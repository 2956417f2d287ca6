/*
 * Browses and edits a container-and-folder hierarchy on top of CloudStorageClient. The caller sets
 * a path with SetCurrentFolder, and each operation runs SplitPath to separate the leading
 * container name from the folder path, selects that container and then calls the base client.
 * Listing results are read back by index through Config queries. Certificate and error callbacks
 * go to an attached response sink when one is set, and are otherwise handled with this browser's
 * own SSL and log settings.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
namespace AmazonS3Metadata
{
	internal sealed class FolderBrowser : CloudStorageClient, BrowserSupport.IFolderNavigator, BrowserSupport.IDocumentList, BrowserSupport.IFolderCreator, BrowserSupport.IFileCreator, BrowserSupport.IStreamHandler
	{
		public FolderBrowser(ConnectionSettings settings)
		{
			this.settings = settings;
			this.logModes = BrowserSupport.GetLogModes(this.settings);
			// SSLServerCert wins over SSLCert when both are set.
			this.sslServerCert = ResponseDecoder.Coalesce(settings.GetProperty("SSLServerCert"), settings.GetProperty("SSLCert"));
			this.logFile = settings.GetProperty("Logfile");
		}
		public void SetResponseSink(object sink)
		{
			// The sink must implement IResponseSink, or the cast throws; it is also attached to
			// the base client.
			this.sink = (IResponseSink)sink;
			base.AttachSink(this.sink);
		}
		public void ChangeFolder()
		{
			// The container is kept here, so currentFolder holds the whole path, e.g. "bucket/a".
			// Subfolder is set only when that path has more than one segment, and it is cleared
			// again after the listing.
			FolderBrowser.SplitPath(this, false);
			bool flag = this.currentFolder.Length > 1 && this.currentFolder.Contains("/");
			if (flag)
			{
				this.Config("Subfolder=" + this.currentFolder);
			}
			this.SetContainer(this.containerName);
			this.ListDocuments();
			this.Config("Subfolder=");
		}
		public int GetDocumentCount()
		{
			// The count and each indexed field come back from Config as strings and are parsed, so
			// a non-numeric or non-boolean reply throws FormatException.
			int result = int.Parse(this.Config("DocumentCount"));
			return result;
		}
		public bool IsDocumentFolder(int index)
		{
			bool result = bool.Parse(this.Config("DocumentIsFolder[" + index + "]"));
			return result;
		}
		public string GetDocumentFileName(int index)
		{
			string result = this.Config("DocumentFileName[" + index + "]");
			return result;
		}
		public string GetDocumentModified(int index)
		{
			// " GMT" is appended to the service's timestamp text.
			string result = this.Config("DocumentModified[" + index + "]") + " GMT";
			return result;
		}
		public string GetDocumentCreated(int index)
		{
			string result = this.Config("DocumentCreated[" + index + "]") + " GMT";
			return result;
		}
		public void SetCurrentFolder(string folder)
		{
			this.currentFolder = folder;
		}
		public void SetPendingName(string name)
		{
			this.pendingName = name;
		}
		public void CreateFolder()
		{
			// SplitPath rewrites currentFolder in place, so a second call without a fresh
			// SetCurrentFolder treats the first remaining folder segment as the container.
			FolderBrowser.SplitPath(this, true);
			this.SetContainer(this.containerName);
			// At the container root the pending name is used as is; otherwise it is joined to the
			// folder with "/". SetCurrentFolder must be called first, since a null currentFolder
			// makes SplitPath throw.
			this.MakeDirectory(ResponseDecoder.IsNullOrEmpty(this.currentFolder) ? this.pendingName : (this.currentFolder + "/" + this.pendingName));
		}
		public void CreateFile()
		{
			FolderBrowser.SplitPath(this, true);
			this.SetContainer(this.containerName);
			this.CreateDocument(ResponseDecoder.IsNullOrEmpty(this.currentFolder) ? this.pendingName : (this.currentFolder + "/" + this.pendingName));
		}
		public void OpenPath(string path)
		{
			FolderBrowser.SplitPath(this, true);
			this.SetContainer(this.containerName);
			this.OpenDocument(ResponseDecoder.IsNullOrEmpty(this.currentFolder) ? path : (this.currentFolder + "/" + path));
		}
		public override void ReceiveData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			bool flag = this.sink != null;
			if (flag)
			{
				// With a sink attached, it decides acceptance. Otherwise validation runs only if
				// accept[0] is still false, and a FlattenException from the validator leaves it
				// false.
				this.sink.DecryptPayload(certificate, subject, issuer, status, accept);
			}
			else
			{
				flag = accept[0];
				if (!flag)
				{
					try
					{
						accept[0] = CertificateValidator.Validate(this.sslServerCert, this.logFile, certificate, false);
					}
					catch (FlattenException)
					{
					}
				}
			}
		}
		public override void ReceiveStatus(int code, string message, string detail)
		{
			bool flag = this.sink != null;
			if (flag)
			{
				this.sink.LogFailure(code, message, detail);
			}
			else
			{
				// Without a sink, failures are logged only when Logfile is set.
				flag = ResponseDecoder.IsNullOrEmpty(this.logFile);
				if (!flag)
				{
					BrowserSupport.LogFailure(this.settings, this.logModes, this.logFile, code, message, detail);
				}
			}
		}
		public void HandleInputStream(IContentStream stream)
		{
			// The stream must also derive from System.IO.Stream, or the cast throws.
			this.SetInputStream((Stream)stream);
		}
		public void HandleOutputStream(IContentStream stream)
		{
			this.SetOutputStream((Stream)stream);
		}
		/// <summary>
		/// Strips one leading "/", takes the text before the first "/" as the container and, when
		/// removeContainer is set, keeps only what follows as the folder. "/bucket/a/b" gives
		/// container "bucket" with folder "a/b" when removing or "bucket/a/b" when keeping;
		/// "/bucket" gives folder "" or "bucket".
		/// </summary>
		private static void SplitPath(FolderBrowser browser, bool removeContainer)
		{
			string text = browser.currentFolder;
			string container = browser.containerName;
			bool flag = text.StartsWith("/");
			if (flag)
			{
				text = PathMatch.SubstringFrom(text, 1);
			}
			container = text;
			flag = text.Contains("/");
			if (flag)
			{
				int num = text.IndexOf("/");
				flag = num != -1;
				if (flag)
				{
					container = PathMatch.SubstringRange(text, 0, num);
				}
				flag = removeContainer;
				if (flag)
				{
					text = PathMatch.SubstringFrom(text, num + 1);
				}
			}
			else
			{
				flag = removeContainer;
				if (flag)
				{
					text = "";
				}
			}
			browser.currentFolder = text;
			browser.containerName = container;
		}
		private readonly string sslServerCert;
		private readonly string logFile;
		private readonly ConnectionSettings settings;
		private readonly StringCollection<string> logModes;
		private string currentFolder;
		private string pendingName;
		private IResponseSink sink;
		private string containerName;
	}
}
