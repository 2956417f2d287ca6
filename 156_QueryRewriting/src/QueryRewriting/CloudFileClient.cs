/*
 * Drives fifteen numbered provider back ends, 0 through 14, through one client that runs one
 * action at a time. Callers set connection, path, encryption and transfer settings through the
 * accessors, then start an action. Each action goes through ExecuteAction, which marks the client
 * busy and has PrepareProvider create the provider for serviceProvider on first use and copy the
 * current settings into it. It then runs the matching Core method and clears the busy mark. The
 * Core methods resolve paths against remoteDirectory and check preconditions before calling the
 * provider, and providers report back through AddDirEntry and the On* callbacks, which forward to
 * the owner's INotifier.
 */
using System;
using System.Data.Common;
using System.IO;


namespace QueryRewriting
{
	internal sealed partial class CloudFileClient : ClientBase , INotifier , IStreamWriter2
	{
		// Initialization
		public CloudFileClient (object owner, object context) : base (context)
		{
			// Only an owner that implements INotifier is kept; otherwise notifier stays null and
			// every forwarding method at the end of the class does nothing.
			if (owner is INotifier)
			{
				notifier = (INotifier) owner;
			}

			// firewall and proxy are created here and not in InitializeState, so ResetState keeps
			// whatever objects were assigned through SetSettings and SetProxySettings.
			firewall = new ConnectionSettings3();
			proxy = new ProxyDetector();
			// Runs after firewall and proxy exist; it also nulls every provider field, so a new
			// client starts with no provider instance.
			InitializeState();
		}

		/// <summary>
		/// Restores option fields to their defaults and drops all provider instances; ResetState
		/// calls it too. It leaves firewall, proxy, notifier and the three Certificate fields
		/// untouched, so those survive a reset.
		/// </summary>
		private void InitializeState ()
		{
			createSubFolder = false;
			transferEventOnly = false;
			currentAction = 0;
			downloadSink = null;
			encryptionAlgorithm = 0;
			// Feeds the case flag of MatchesMask from AddDirEntry; the IgnoreFileMaskCasing option
			// can turn it off.
			ignoreFileMaskCasing = true;
			newVersionOnOverwrite = false;
			overwrite = false;
			recursiveDirList = false;
			pathSegments.t();
			// Provider 0 is the one in use after construction or reset.
			serviceProvider = 0;
			startByte = 0L;
			uploadSource = null;
			sslProvider = 0;
			// Setting each provider field to null makes the next GetSetting or PrepareProvider
			// build a fresh instance with a new handler, because both create only when the field
			// is null.
			amazonS3Provider = null;
			azureBlobProvider = null;
			genericProvider11 = null;
			genericProvider1 = null;
			backblazeProvider = null;
			e = null;
			genericProvider2 = null;
			googleDriveProvider = null;
			fsm = null;
			hdfsProvider = null;
			Q = null;
			fsn = null;
			oneDriveProvider = null;
			sharePointProvider = null;
			w = null;
			credentials.Reset();
			authorization.c();
			// Default output pattern for FormatDate; the DateFormat option can replace it.
			dateFormat.V("yyyy-MM-dd'T'HH:mm:ss");
			dirEntries.Clear();
			encryptionPassword.c();
			encryptionIV.c();
			encryptionKey.c();
			localFile.U();
			localHost.c();
			remoteFile.c();
			remoteDirectory.c();
		}

		/// <summary>
		/// The authorization text reaches providers 1, 2, 3, 4, 5 and 9 through dny and provider 10
		/// through AddExcludedHost, all in PrepareProvider.
		/// </summary>
		public string GetAuthorization ()
		{
			string value = authorization.b();
			return value;
		}

		public void SetAuthorization (string value)
		{
			authorization.V (value);
		}

		/// <summary>
		/// Reads encryptionAlgorithm, the value PrepareProvider hands to every provider's
		/// SetEncryptionAlgorithm.
		/// </summary>
		public int GetTransferMode ()
		{
			int value = encryptionAlgorithm;
			return value;
		}

		public void SetTransferMode (int value)
		{
			encryptionAlgorithm = value;
		}

		public string GetEncryptionIV ()
		{
			string value = encryptionIV.b();
			return value;
		}

		/// <summary>
		/// The IV, key and access-key texts are copied into the provider on each action, and
		/// DownloadCore lets a download with StartByte above zero proceed without an existing local
		/// file when any of the three reports a nonzero S().
		/// </summary>
		public void SetEncryptionIV (string value)
		{
			encryptionIV.V (value);
		}

		public string GetEncryptionKey ()
		{
			string value = encryptionKey.b();
			return value;
		}

		public void SetEncryptionKey (string value)
		{
			encryptionKey.V (value);
		}

		/// <summary>
		/// Reads encryptionPassword, which PrepareProvider passes to SetEncryptionPassword on the
		/// active provider.
		/// </summary>
		public string GetAccessKey ()
		{
			string value = encryptionPassword.b();
			return value;
		}

		public void SetAccessKey (string value)
		{
			encryptionPassword.V (value);
		}

		/// <summary>
		/// currentAction is 0 only between actions, because ExecuteAction sets the action code
		/// before any work and restores 0 in its finally block.
		/// </summary>
		public bool IsIdle ()
		{
			bool value = currentAction == 0;
			return value;
		}

		/// <summary>
		/// Delegates to GetLocalFilePathInfo, so both getters return the same localFile.m() value.
		/// </summary>
		public string GetLocalFileName ()
		{
			string value = GetLocalFilePathInfo();
			return value;
		}

		/// <summary>
		/// SetDownloadSink and SetUploadSource call this with "" whenever they receive a non-null
		/// stream.
		/// </summary>
		public void SetLocalFileName (string value)
		{
			localFile.E(value);
		}

		public string GetLocalFilePathInfo ()
		{
			string value = localFile.m();
			return value;
		}

		/// <summary>
		/// This is the same localFile object PrepareProvider passes to each provider through
		/// SetLocalLocation.
		/// </summary>
		public void SetLocalFileInfo (LocalFileInfo value)
		{
			localFile.q(value);
		}

		public string GetLocalHost ()
		{
			string value = localHost.b();
			return value;
		}

		/// <summary>
		/// ApplyLocalHost compares this text with the provider's LocalHostName before each action
		/// and touches the provider only when they differ.
		/// </summary>
		public void SetLocalHost (string value)
		{
			localHost.V (value);
		}

		public bool IsOverwrite ()
		{
			bool value = overwrite;
			return value;
		}

		/// <summary>
		/// When false, DownloadCore throws 608 for an existing local file at StartByte 0, and
		/// UploadCore throws 608 for providers 0, 1, 2, 3, 4, 5, 7, 8 and 10 when their existence
		/// probe succeeds.
		/// </summary>
		public void SetOverwrite (bool value)
		{
			overwrite = value;
		}

		public string GetRemoteFile ()
		{
			string value = remoteFile.b();
			return value;
		}

		/// <summary>
		/// Stores the text and then applies A("\\", "/"), the same call SetRemoteDirectory makes on
		/// its input. remoteFile is read by Download, Upload, Rename and MoveFile, and is the
		/// filter handed to MatchesMask while listing.
		/// </summary>
		public void SetRemoteFile (string value)
		{
			remoteFile.V (value);
			remoteFile.A("\\", "/");
		}

		public string GetRemoteDirectory ()
		{
			string value = remoteDirectory.b();
			return value;
		}

		/// <summary>
		/// Updates pathSegments and rebuilds remoteDirectory from it, and throws 143 while an
		/// action runs. Input with S() of 0 or for which yR("/") holds resets both. Otherwise the
		/// non-empty tokens either restart the segment list or are applied to the existing one, so
		/// relative calls build on the previous directory.
		/// </summary>
		public void SetRemoteDirectory (string path)
		{
			TextBuilder2 text = new TextBuilder2();
			EnsureIdle();
			text.V (path);
			text.A("\\", "/");
			if (text.S() > 0 && !text.yR("/"))
			{
				StringList3 parts = new StringList3();
				// This test picks between the restarting branch and the relative branch below.
				bool absolute = text.yJ("/");
				SplitInto(text.b(), "/", parts);
				// The list is restarted with t() and filled from the tokens in order, without the
				// "." and ".." handling of the relative branch.
				if (absolute)
				{
					pathSegments.t();
					for (int index = 0; index < parts.X(); index++)
					{
						pathSegments.F(parts.c(index));
					}
				}
				else
				{
					// Tokens are applied left to right to the segments already held; a ".." needs
					// X() above zero and passes X() - 1 to R, so with three segments held the
					// index given is 2.
					for (int index = 0; index < parts.X(); index++)
					{
						// Tokens for which D returns 0 against "." are skipped and add no segment.
						if (D(".", parts.c(index)) == 0)
						{
							continue;
						}
						if (D("..", parts.c(index)) == 0)
						{
							if (pathSegments.X() <= 0)
							{
								// Throwing here skips the rebuild of remoteDirectory below, which
								// only runs after the loop ends.
								throw new PgpException(604,"Cannot change to parent directory. The current directory is the root.");
							}
							pathSegments.R(pathSegments.X() - 1);
						}
						else
						{
							pathSegments.F(parts.c(index));
						}
					}
				}
				// remoteDirectory is derived only from pathSegments: after c(), each segment goes
				// to R preceded by "/", so three segments give three "/"-and-segment pairs in list
				// order.
				remoteDirectory.c();
				for (int index = 0; index < pathSegments.X(); index++)
				{
					remoteDirectory.R ("/");
					remoteDirectory.R(pathSegments.c(index));
				}
			}
			else
			{
				// Empty input, or input for which yR("/") holds, gives "" and restarts the segment
				// list.
				remoteDirectory.V ("");
				pathSegments.t();
			}
		}

		public int GetServiceProvider ()
		{
			int value = serviceProvider;
			return value;
		}

		/// <summary>
		/// Accepts 0 through 14; 15 or -1 throws 202 and keeps the current provider. Changing the
		/// number does not drop the instance built for the old one, which stays in its field and is
		/// reused if that number is chosen again.
		/// </summary>
		public void SetServiceProvider (int value)
		{
			if (!(value >= 0 && value < 15))
			{
				throw new PgpException(202,"Invalid service provider.");
			}

			serviceProvider = value;
		}

		public long GetStartByte ()
		{
			long value = startByte;
			return value;
		}

		/// <summary>
		/// PrepareProvider passes this to the provider before every action and DownloadCore checks
		/// it in its preconditions, but every UploadCore case passes 0 to the provider before
		/// uploading, overriding it.
		/// </summary>
		public void SetStartByte (long value)
		{
			startByte = value;
		}

		/// <summary>
		/// Which getters PrepareProvider reads depends on the provider: 0, 7, 8, 13 and 14 take
		/// GetUsername and GetProxyHost, 6 and 11 GetUsername and GetPassword, 12 GetReplicaSet and
		/// GetSource, 9 also GetAuthSource, and 10 GetAuthMechanism, GetDatabase,
		/// GetApplicationName and GetServerName.
		/// </summary>
		public ConnectionSettings4 GetCredentials ()
		{
			ConnectionSettings4 value = credentials;
			return value;
		}

		public void SetCredentials (ConnectionSettings4 value)
		{
			credentials = value;
		}

		/// <summary>
		/// Filled only during ListDirectory through AddDirEntry and cleared at the start of each
		/// listing; the NormalizedFileName option reads entries from it by index.
		/// </summary>
		public ObjectList2 GetDirEntries ()
		{
			ObjectList2 value = dirEntries;
			return value;
		}

		/// <summary>
		/// The settings ApplyFirewall pushes into the active provider before each action.
		/// </summary>
		public ConnectionSettings3 GetSettings ()
		{
			ConnectionSettings3 value = firewall;
			return value;
		}

		public void SetSettings (ConnectionSettings3 value)
		{
			firewall = value;
		}

		public ProxyDetector GetProxySettings ()
		{
			ProxyDetector value = proxy;
			return value;
		}

		public void SetProxySettings (ProxyDetector value)
		{
			proxy = value;
		}

		/// <summary>
		/// Reads sslCertificate, which PrepareProvider passes to SetSslCertificate; the B pair
		/// below does the same with sslClientCertificate and SetSslClientCertificate.
		/// </summary>
		public Certificate GetTransferOptionsA()
		{
			Certificate value = sslCertificate;
			return value;
		}

		public void SetTransferOptionsA (Certificate value)
		{
			sslCertificate = value;
		}

		public Certificate GetTransferOptionsB()
		{
			Certificate value = sslClientCertificate;
			return value;
		}

		public void SetTransferOptionsB (Certificate value)
		{
			sslClientCertificate = value;
		}

		/// <summary>
		/// Returns the certificate PrepareProvider last read from the active provider with
		/// GetServerCertificate; it stays null until the first PrepareProvider call.
		/// </summary>
		public Certificate GetProviderState()
		{
			Certificate value = serverCertificate;
			return value;
		}

		/// <summary>
		/// Reads sslProvider, the value PrepareProvider hands to each provider's SetSslProvider.
		/// </summary>
		public int GetRetryCount ()
		{
			int value = sslProvider;
			return value;
		}

		public void SetRetryCount (int value)
		{
			sslProvider = value;
		}

		/// <summary>
		/// Reset goes through InitializeState, so firewall, proxy, notifier and the certificate
		/// objects are kept.
		/// </summary>
		public void ResetState ()
		{
			InitializeState();
		}

		/// <summary>
		/// Handles client-level option names first. In each branch, when option.k() is true the
		/// current value is returned as text; otherwise option.X() or option.J() is stored and ""
		/// is returned. Any other name goes to the provider for the current serviceProvider,
		/// created on first use exactly as PrepareProvider would create it, so options set before
		/// the first action reach the instance that action later uses.
		/// </summary>
		protected internal override string GetSetting (ConfigReader option)
		{
			string result;
			if (option.U("AllowTransferEventOnly"))
			{
				if (option.k())
				{
					// string.Concat of a bool yields "True" or "False", the same strings written
					// out for NewVersionOnOverwrite.
					result = string.Concat(transferEventOnly);
				}
				else
				{
					transferEventOnly = option.X();
					result = "";
				}
			}
			else if (option.U("CreateSubFolder"))
			{
				if (option.k())
				{
					result = string.Concat(createSubFolder);
				}
				else
				{
					createSubFolder = option.X();
					result = "";
				}
			}
			else if (option.U("DateFormat"))
			{
				if (option.k())
				{
					result = dateFormat.b();
				}
				else
				{
					// A value for which S() is 0 makes FormatDate skip reformatting, since
					// FormatDate requires a format with S() above 0.
					dateFormat.V(option.J());
					result = "";
				}
			}
			else if (option.U("EncryptionIV"))
			{
				if (option.k())
				{
					result = GetEncryptionIV();
				}
				else
				{
					SetEncryptionIV(option.J());
					result = "";
				}
			}
			else if (option.U("EncryptionKey"))
			{
				if (option.k())
				{
					result = GetEncryptionKey();
				}
				else
				{
					SetEncryptionKey(option.J());
					result = "";
				}
			}
			else if (option.U("IgnoreFileMaskCasing"))
			{
				if (option.k())
				{
					result = string.Concat(ignoreFileMaskCasing);
				}
				else
				{
					ignoreFileMaskCasing = option.X();
					result = "";
				}
			}
			else if (option.U("NewVersionOnOverwrite"))
			{
				if (option.k())
				{
					result = newVersionOnOverwrite ? "True" : "False";
				}
				else
				{
					newVersionOnOverwrite = option.X();
					result = "";
				}
			}
			else if (option.U("NormalizedFileName") && option.k())
			{
				if (serviceProvider != 3)
				{
					// Provider 3 is the only one accepted for this option.
					throw new PgpException(601,"NormalizedFileName can only be used with the GoogleDrive provider.");
				}
				// option.S() selects a dirEntries index from the last listing; an index outside 0
				// to Count - 1, such as 5 with five entries, returns "" instead of throwing.
				int index = option.S();
				if (index >= 0 && index < dirEntries.Count)
				{
					result = ((DirEntry) dirEntries[index]).U();
				}
				else
				{
					result = "";
				}
			}
			else if (option.U("RecursiveDirList"))
			{
				if (option.k())
				{
					result = string.Concat(recursiveDirList);
				}
				else
				{
					recursiveDirList = option.X();
					result = "";
				}
			}
			else
			{
				// Every accepted serviceProvider value, 0 through 14, has a case here that returns
				// the provider's answer directly.
				switch (serviceProvider)
				{
					case 0 :
						if (amazonS3Provider == null)
						{
							// The handler is built first because the provider's constructor takes
							// it; the new provider is then handed back to the handler, the same
							// order PrepareProvider uses.
							LocalFileClient handler = new LocalFileClient(this);
							amazonS3Provider = new ExpressionEvaluator(handler, base.x);
							handler.I(amazonS3Provider);
						}
						// Ten providers take unknown options through ApplyOption; 7 and 8 use
						// GetConfigValue, 10 ResolveAuthParameter, and 4 and 5 ResolveParameter.
						return amazonS3Provider.ApplyOption(option);
					case 6 :
						if (azureBlobProvider == null)
						{
							KFX handler = new KFX(this);
							azureBlobProvider = new KKE(handler, base.x);
							handler.D(azureBlobProvider);
						}
						return azureBlobProvider.ApplyOption(option);
					case 11 :
						if (genericProvider11 == null)
						{
							KFv handler = new KFv(this);
							genericProvider11 = new KKn(handler, base.x);
							handler.b(genericProvider11);
						}
						return genericProvider11.ApplyOption(option);
					case 12 :
						if (backblazeProvider == null)
						{
							KFS handler = new KFS(this);
							backblazeProvider = new KKX(handler, base.x);
							handler.N(backblazeProvider);
						}
						return backblazeProvider.ApplyOption(option);
					case 1 :
						if (genericProvider1 == null)
						{
							KFi handler = new KFi(this);
							genericProvider1 = new KKv(handler, base.x);
							handler.X(genericProvider1);
						}
						return genericProvider1.ApplyOption(option);
					case 8 :
						if (e == null)
						{
							RemoteFileClient handler = new RemoteFileClient(this);
							e = new S3Storage(handler, base.x);
							handler.I(e);
						}
						return e.GetConfigValue(option);
					case 2 :
						if (genericProvider2 == null)
						{
							KFj handler = new KFj(this);
							genericProvider2 = new KKi(handler, base.x, this);
							handler.c(genericProvider2);
						}
						return genericProvider2.ApplyOption(option);
					case 3 :
						if (googleDriveProvider == null)
						{
							KFz handler = new KFz(this);
							googleDriveProvider = new PathTrackingFileSystem(handler, base.x, this);
							handler.l(googleDriveProvider);
						}
						return googleDriveProvider.ApplyOption(option);
					case 9 :
						if (fsm == null)
						{
							CloudBlobClient handler = new CloudBlobClient(this);
							fsm = new GoogleStorage(handler, base.x, this);
							handler.I(fsm);
						}
						return fsm.ApplyOption(option);
					case 10 :
						if (hdfsProvider == null)
						{
							KKF handler = new KKF(this);
							hdfsProvider = new LegacyWebHdfsFileSystem(handler, base.x, this);
							handler.I(hdfsProvider);
						}
						return hdfsProvider.ResolveAuthParameter(option);
					case 13 :
						if (Q == null)
						{
							CachedBlobClient handler = new CachedBlobClient(this);
							Q = new IbmStorage(handler, base.x, this);
							handler.I(Q);
						}
						return Q.ApplyOption(option);
					case 14 :
						if (fsn == null)
						{
							PooledBlobClient handler = new PooledBlobClient(this);
							fsn = new LinodeStorage(handler, base.x, this);
							handler.I(fsn);
						}
						return fsn.ApplyOption(option);
					case 4 :
						if (oneDriveProvider == null)
						{
							KKr handler = new KKr(this);
							oneDriveProvider = new OneDriveResourceProvider(handler, base.x, this);
							handler.Y(oneDriveProvider);
						}
						return oneDriveProvider.ResolveParameter(option);
					case 5 :
						if (sharePointProvider == null)
						{
							KKO handler = new KKO(this);
							sharePointProvider = new SharePointResourceProvider(handler, base.x, this);
							handler.U(sharePointProvider);
						}
						return sharePointProvider.ResolveParameter(option);
					case 7 :
						if (w == null)
						{
							StreamingBlobClient handler = new StreamingBlobClient(this);
							w = new WasabiStorage(handler, base.x);
							handler.I(w);
						}
						return w.GetConfigValue(option);
				}
				result = base.GetSetting(option);
			}
			return result;
		}

		/// <summary>
		/// Runs action 6, which ExecuteAction routes to DeleteFileCore with the path.
		/// </summary>
		public void CreateDirectory (string path)
		{
			ExecuteAction(6, path);
		}

		/// <summary>
		/// Runs action 4, DownloadCore, which reads remoteFile and localFile instead of an
		/// argument.
		/// </summary>
		public void Download ()
		{
			ExecuteAction(4, "");
		}

		/// <summary>
		/// Passes the request only to the provider for the current serviceProvider, and only if
		/// that instance exists; before the first option or action creates it, nothing happens.
		/// currentAction is left alone here and ExecuteAction clears it when the provider call
		/// returns or throws.
		/// </summary>
		public override void Interrupt ()
		{
			switch (serviceProvider)
			{
				case 0 :
					if (amazonS3Provider != null)
					{
						amazonS3Provider.RequestInterrupt();
					}
					break;
				case 6 :
					if (azureBlobProvider != null)
					{
						azureBlobProvider.RequestInterrupt();
					}
					break;
				case 11 :
					if (genericProvider11 != null)
					{
						genericProvider11.RequestInterrupt();
					}
					break;
				case 12 :
					if (backblazeProvider != null)
					{
						backblazeProvider.RequestInterrupt();
					}
					break;
				case 1 :
					if (genericProvider1 != null)
					{
						genericProvider1.RequestInterrupt();
					}
					break;
				case 8 :
					if (e != null)
					{
						e.RequestInterrupt();
					}
					break;
				case 2 :
					if (genericProvider2 != null)
					{
						genericProvider2.RequestInterrupt();
					}
					break;
				case 3 :
					if (googleDriveProvider != null)
					{
						googleDriveProvider.RequestInterrupt();
					}
					break;
				case 9 :
					if (fsm != null)
					{
						fsm.RequestInterrupt();
					}
					break;
				case 10 :
					if (hdfsProvider != null)
					{
						hdfsProvider.RequestInterrupt();
					}
					break;
				case 13 :
					if (Q != null)
					{
						Q.RequestInterrupt();
					}
					break;
				case 14 :
					if (fsn != null)
					{
						fsn.RequestInterrupt();
					}
					break;
				case 4 :
					if (oneDriveProvider != null)
					{
						oneDriveProvider.RequestInterrupt();
					}
					break;
				case 5 :
					if (sharePointProvider != null)
					{
						sharePointProvider.RequestInterrupt();
					}
					break;
				case 7 :
					if (w != null)
					{
						w.RequestInterrupt();
					}
					break;
			}
		}

		/// <summary>
		/// Action 7; only while it runs does AddDirEntry keep entries.
		/// </summary>
		public void ListDirectory ()
		{
			ExecuteAction(7, "");
		}

		/// <summary>
		/// Runs action 1, which ExecuteAction routes to MakeDirectoryCore with the path.
		/// </summary>
		public void Delete (string path)
		{
			ExecuteAction(1, path);
		}

		/// <summary>
		/// Runs action 2, which ExecuteAction routes to RemoveDirectoryCore with the path.
		/// </summary>
		public void StartFileList (string path)
		{
			ExecuteAction(2, path);
		}

		/// <summary>
		/// Action 5 goes to RenameCore, which renames remoteFile and refuses a newName for which
		/// yt("/") holds.
		/// </summary>
		public void Rename (string newName)
		{
			ExecuteAction(5, newName);
		}

		/// <summary>
		/// Action 8 goes to MoveCore, which resolves both remoteFile and newPath against
		/// remoteDirectory.
		/// </summary>
		public void MoveFile (string newPath)
		{
			ExecuteAction(8, newPath);
		}

		/// <summary>
		/// A non-null sink passes "" to SetLocalFileName; DownloadCore accepts a non-null sink in
		/// place of a local file name. Passing null leaves the local file name as it was.
		/// </summary>
		public void SetDownloadSink (CmsContent value)
		{
			downloadSink = value;
			if (value != null)
			{
				SetLocalFileName("");
			}
		}

		/// <summary>
		/// A non-null source passes "" to SetLocalFileName; UploadCore accepts a non-null source in
		/// place of a local file name.
		/// </summary>
		public void SetUploadSource (CmsContent value)
		{
			uploadSource = value;
			if (value != null)
			{
				SetLocalFileName("");
			}
		}

		public void Upload ()
		{
			ExecuteAction(3, "");
		}
		
		// Private methods
		private void ExecuteAction (int action, string argument)
		{
			// Throws 143 if another action is running, including a call made from inside a
			// callback raised during an action, because currentAction is still set then.
			EnsureIdle();
			// The action code is set before PrepareProvider and held through the provider call;
			// AddDirEntry relies on it being 7 to keep listing entries.
			currentAction = action;
			try
			{
				// Creates the provider if needed and copies the current settings into it, so
				// setters called between actions take effect on the next one.
				PrepareProvider();
				// Action codes map to Core methods as 6 DeleteFileCore, 4 DownloadCore, 7
				// ListDirectoryCore, 1 MakeDirectoryCore, 2 RemoveDirectoryCore, 5 RenameCore, 3
				// UploadCore and 8 MoveCore.
				switch (currentAction)
				{
					case 6 :
						DeleteFileCore(argument);
						break;
					case 4 :
						DownloadCore();
						break;
					case 7 :
						ListDirectoryCore();
						break;
					case 1 :
						MakeDirectoryCore(argument);
						break;
					case 2 :
						RemoveDirectoryCore(argument);
						break;
					case 5 :
						RenameCore(argument);
						break;
					case 3 :
						UploadCore();
						break;
					case 8 :
						MoveCore(argument);
						break;
				}
			}
			finally
			{
				// Runs on success and on any exception, so a failed action still leaves the client
				// idle for the next call.
				currentAction = 0;
			}
		}

		/// <summary>
		/// Brings the provider for serviceProvider up to date before each action. Every case
		/// creates the instance on first use, then applies the firewall, proxy through Nl, the
		/// three SSL settings, reads serverCertificate, passes provider-specific credentials, the
		/// four encryption values, overwrite, local host, local file, start byte and the timeout
		/// from ay(), in much the same order. Because this runs for each action, changes made
		/// between actions reach the reused instance.
		/// </summary>
		private void PrepareProvider ()
		{
			switch (serviceProvider)
			{
				case 0 :
					if (amazonS3Provider == null)
					{
						LocalFileClient handler = new LocalFileClient(this);
						amazonS3Provider = new ExpressionEvaluator(handler, base.x);
						handler.I(amazonS3Provider);
					}
					ApplyFirewall(amazonS3Provider);
					amazonS3Provider.Nl(proxy);
					amazonS3Provider.SetSslClientCertificate(sslClientCertificate);
					amazonS3Provider.SetSslCertificate(sslCertificate);
					amazonS3Provider.SetSslProvider(sslProvider);
					// Read after the SSL settings are applied and before the action itself runs.
					serverCertificate = amazonS3Provider.GetServerCertificate();
					amazonS3Provider.q(credentials.GetUsername());
					amazonS3Provider.qu(credentials.GetProxyHost());
					amazonS3Provider.SetEncryptionAlgorithm(encryptionAlgorithm);
					amazonS3Provider.SetEncryptionPassword(encryptionPassword.b());
					amazonS3Provider.SetEncryptionIV(encryptionIV.b());
					amazonS3Provider.SetEncryptionKey(encryptionKey.b());
					amazonS3Provider.SetOverwrite(overwrite);
					ApplyLocalHost(amazonS3Provider);
					amazonS3Provider.SetLocalLocation(localFile);
					amazonS3Provider.SetStartByte(startByte);
					amazonS3Provider.SetTimeout(ay());
					break;
				case 6 :
					if (azureBlobProvider == null)
					{
						KFX handler = new KFX(this);
						azureBlobProvider = new KKE(handler, base.x);
						handler.D(azureBlobProvider);
					}
					ApplyFirewall(azureBlobProvider);
					azureBlobProvider.Nl(proxy);
					azureBlobProvider.SetSslClientCertificate(sslClientCertificate);
					azureBlobProvider.SetSslCertificate(sslCertificate);
					azureBlobProvider.SetSslProvider(sslProvider);
					serverCertificate = azureBlobProvider.GetServerCertificate();
					azureBlobProvider.p(credentials.GetUsername());
					azureBlobProvider.U(credentials.GetPassword());
					azureBlobProvider.SetEncryptionAlgorithm(encryptionAlgorithm);
					azureBlobProvider.SetEncryptionPassword(encryptionPassword.b());
					azureBlobProvider.SetEncryptionIV(encryptionIV.b());
					azureBlobProvider.SetEncryptionKey(encryptionKey.b());
					azureBlobProvider.SetOverwrite(overwrite);
					ApplyLocalHost(azureBlobProvider);
					azureBlobProvider.SetLocalLocation(localFile);
					// Provider 6 alone receives Up("") on each preparation.
					azureBlobProvider.Up("");
					azureBlobProvider.SetStartByte(startByte);
					azureBlobProvider.SetTimeout(ay());
					break;
				case 11 :
					if (genericProvider11 == null)
					{
						KFv handler = new KFv(this);
						genericProvider11 = new KKn(handler, base.x);
						handler.b(genericProvider11);
					}
					ApplyFirewall(genericProvider11);
					genericProvider11.Nl(proxy);
					genericProvider11.SetSslClientCertificate(sslClientCertificate);
					genericProvider11.SetSslCertificate(sslCertificate);
					genericProvider11.SetSslProvider(sslProvider);
					serverCertificate = genericProvider11.GetServerCertificate();
					genericProvider11.c(credentials.GetUsername());
					genericProvider11.b(credentials.GetPassword());
					genericProvider11.SetEncryptionAlgorithm(encryptionAlgorithm);
					genericProvider11.SetEncryptionPassword(encryptionPassword.b());
					genericProvider11.SetEncryptionIV(encryptionIV.b());
					genericProvider11.SetEncryptionKey(encryptionKey.b());
					genericProvider11.SetOverwrite(overwrite);
					ApplyLocalHost(genericProvider11);
					genericProvider11.SetLocalLocation(localFile);
					genericProvider11.SetStartByte(startByte);
					genericProvider11.SetTimeout(ay());
					break;
				case 12 :
					if (backblazeProvider == null)
					{
						KFS handler = new KFS(this);
						backblazeProvider = new KKX(handler, base.x);
						handler.N(backblazeProvider);
					}
					ApplyFirewall(backblazeProvider);
					backblazeProvider.Nl(proxy);
					backblazeProvider.SetSslClientCertificate(sslClientCertificate);
					backblazeProvider.SetSslCertificate(sslCertificate);
					backblazeProvider.SetSslProvider(sslProvider);
					// Provider 12 receives GetReplicaSet and GetSource through a cast to KFw.
					serverCertificate = backblazeProvider.GetServerCertificate();
					((KFw) backblazeProvider).N(credentials.GetReplicaSet());
					((KFw) backblazeProvider).U(credentials.GetSource());
					backblazeProvider.SetEncryptionAlgorithm(encryptionAlgorithm);
					backblazeProvider.SetEncryptionPassword(encryptionPassword.b());
					backblazeProvider.SetEncryptionIV(encryptionIV.b());
					backblazeProvider.SetEncryptionKey(encryptionKey.b());
					backblazeProvider.SetOverwrite(overwrite);
					backblazeProvider.SetLocalLocation(localFile);
					ApplyLocalHost(backblazeProvider);
					backblazeProvider.SetStartByte(startByte);
					backblazeProvider.SetTimeout(ay());
					break;
				case 1 :
					if (genericProvider1 == null)
					{
						KFi handler = new KFi(this);
						genericProvider1 = new KKv(handler, base.x);
						handler.X(genericProvider1);
					}
					ApplyFirewall(genericProvider1);
					genericProvider1.Nl(proxy);
					genericProvider1.SetSslClientCertificate(sslClientCertificate);
					genericProvider1.SetSslCertificate(sslCertificate);
					genericProvider1.SetSslProvider(sslProvider);
					serverCertificate = genericProvider1.GetServerCertificate();
					genericProvider1.dny(authorization.b());
					genericProvider1.SetEncryptionAlgorithm(encryptionAlgorithm);
					genericProvider1.SetEncryptionPassword(encryptionPassword.b());
					genericProvider1.SetEncryptionIV(encryptionIV.b());
					genericProvider1.SetEncryptionKey(encryptionKey.b());
					genericProvider1.SetOverwrite(overwrite);
					genericProvider1.SetLocalLocation(localFile);
					ApplyLocalHost(genericProvider1);
					genericProvider1.SetStartByte(startByte);
					genericProvider1.SetTimeout(ay());
					break;
				case 8 :
					if (e == null)
					{
						RemoteFileClient handler = new RemoteFileClient(this);
						e = new S3Storage(handler, base.x);
						handler.I(e);
					}
					ApplyFirewall(e);
					e.Nl(proxy);
					e.SetSslClientCertificate(sslClientCertificate);
					e.SetSslCertificate(sslCertificate);
					e.SetSslProvider(sslProvider);
					serverCertificate = e.GetServerCertificate();
					e.q(credentials.GetUsername());
					e.qu(credentials.GetProxyHost());
					e.SetEncryptionAlgorithm(encryptionAlgorithm);
					e.SetEncryptionPassword(encryptionPassword.b());
					e.SetEncryptionIV(encryptionIV.b());
					e.SetEncryptionKey(encryptionKey.b());
					e.SetOverwrite(overwrite);
					ApplyLocalHost(e);
					e.SetLocalLocation(localFile);
					e.SetStartByte(startByte);
					e.SetTimeout(ay());
					break;
				case 2 :
					if (genericProvider2 == null)
					{
						KFj handler = new KFj(this);
						genericProvider2 = new KKi(handler, base.x, this);
						handler.c(genericProvider2);
					}
					ApplyFirewall(genericProvider2);
					genericProvider2.Nl(proxy);
					genericProvider2.SetSslClientCertificate(sslClientCertificate);
					genericProvider2.SetSslCertificate(sslCertificate);
					genericProvider2.SetSslProvider(sslProvider);
					serverCertificate = genericProvider2.GetServerCertificate();
					genericProvider2.dny(authorization.b());
					genericProvider2.SetEncryptionAlgorithm(encryptionAlgorithm);
					genericProvider2.SetEncryptionPassword(encryptionPassword.b());
					genericProvider2.SetEncryptionIV(encryptionIV.b());
					genericProvider2.SetEncryptionKey(encryptionKey.b());
					genericProvider2.SetLocalLocation(localFile);
					ApplyLocalHost(genericProvider2);
					genericProvider2.SetOverwrite(overwrite);
					genericProvider2.SetStartByte(startByte);
					genericProvider2.SetTimeout(ay());
					break;
				case 3 :
					if (googleDriveProvider == null)
					{
						KFz handler = new KFz(this);
						googleDriveProvider = new PathTrackingFileSystem(handler, base.x, this);
						handler.l(googleDriveProvider);
					}
					ApplyFirewall(googleDriveProvider);
					googleDriveProvider.Nl(proxy);
					googleDriveProvider.SetSslClientCertificate(sslClientCertificate);
					googleDriveProvider.SetSslCertificate(sslCertificate);
					googleDriveProvider.SetSslProvider(sslProvider);
					serverCertificate = googleDriveProvider.GetServerCertificate();
					googleDriveProvider.dny(authorization.b());
					googleDriveProvider.SetEncryptionAlgorithm(encryptionAlgorithm);
					googleDriveProvider.SetEncryptionPassword(encryptionPassword.b());
					googleDriveProvider.SetEncryptionIV(encryptionIV.b());
					googleDriveProvider.SetEncryptionKey(encryptionKey.b());
					googleDriveProvider.SetLocalLocation(localFile);
					ApplyLocalHost(googleDriveProvider);
					googleDriveProvider.SetOverwrite(overwrite);
					googleDriveProvider.SetStartByte(startByte);
					googleDriveProvider.SetTimeout(ay());
					break;
				case 9 :
					if (fsm == null)
					{
						CloudBlobClient handler = new CloudBlobClient(this);
						fsm = new GoogleStorage(handler, base.x, this);
						handler.I(fsm);
					}
					ApplyFirewall(fsm);
					fsm.Nl(proxy);
					fsm.SetSslClientCertificate(sslClientCertificate);
					fsm.SetSslCertificate(sslCertificate);
					fsm.SetSslProvider(sslProvider);
					serverCertificate = fsm.GetServerCertificate();
					fsm.q(credentials.GetUsername());
					fsm.dny(authorization.b());
					fsm.qu(credentials.GetProxyHost());
					fsm.SetEncryptionAlgorithm(encryptionAlgorithm);
					fsm.SetEncryptionPassword(encryptionPassword.b());
					fsm.SetEncryptionIV(encryptionIV.b());
					fsm.SetEncryptionKey(encryptionKey.b());
					fsm.SetOverwrite(overwrite);
					ApplyLocalHost(fsm);
					fsm.SetLocalLocation(localFile);
					fsm.qq(credentials.GetAuthSource());
					fsm.SetStartByte(startByte);
					fsm.SetTimeout(ay());
					break;
				case 10 :
					if (hdfsProvider == null)
					{
						KKF handler = new KKF(this);
						hdfsProvider = new LegacyWebHdfsFileSystem(handler, base.x, this);
						handler.I(hdfsProvider);
					}
					ApplyFirewall(hdfsProvider);
					hdfsProvider.Nl(proxy);
					hdfsProvider.SetSslClientCertificate(sslClientCertificate);
					hdfsProvider.SetSslCertificate(sslCertificate);
					hdfsProvider.SetSslProvider(sslProvider);
					serverCertificate = hdfsProvider.GetServerCertificate();
					hdfsProvider.SetAuthMechanism(credentials.GetAuthMechanism());
					// Provider 10 takes the authorization text through AddExcludedHost and
					// GetDatabase through AddAllowedHost; GetServerName goes through a cast to
					// WebHdfsFileSystem.
					hdfsProvider.AddExcludedHost(authorization.b());
					hdfsProvider.SetEncryptionAlgorithm(encryptionAlgorithm);
					hdfsProvider.SetEncryptionPassword(encryptionPassword.b());
					hdfsProvider.SetEncryptionIV(encryptionIV.b());
					hdfsProvider.SetEncryptionKey(encryptionKey.b());
					hdfsProvider.SetOverwrite(overwrite);
					ApplyLocalHost(hdfsProvider);
					hdfsProvider.SetLocalLocation(localFile);
					hdfsProvider.AddAllowedHost(credentials.GetDatabase());
					hdfsProvider.SetStartByte(startByte);
					hdfsProvider.NormalizeBasePath(credentials.GetApplicationName());
					((WebHdfsFileSystem) hdfsProvider).AddUserName(credentials.GetServerName());
					hdfsProvider.SetTimeout(ay());
					break;
				case 13 :
					if (Q == null)
					{
						CachedBlobClient handler = new CachedBlobClient(this);
						Q = new IbmStorage(handler, base.x, this);
						handler.I(Q);
					}
					ApplyFirewall(Q);
					Q.Nl(proxy);
					Q.SetSslClientCertificate(sslClientCertificate);
					Q.SetSslCertificate(sslCertificate);
					Q.SetSslProvider(sslProvider);
					serverCertificate = Q.GetServerCertificate();
					Q.q(credentials.GetUsername());
					Q.qu(credentials.GetProxyHost());
					Q.SetEncryptionAlgorithm(encryptionAlgorithm);
					Q.SetEncryptionPassword(encryptionPassword.b());
					Q.SetEncryptionIV(encryptionIV.b());
					Q.SetEncryptionKey(encryptionKey.b());
					Q.SetOverwrite(overwrite);
					ApplyLocalHost(Q);
					Q.SetLocalLocation(localFile);
					Q.SetStartByte(startByte);
					Q.SetTimeout(ay());
					break;
				case 14 :
					if (fsn == null)
					{
						PooledBlobClient handler = new PooledBlobClient(this);
						fsn = new LinodeStorage(handler, base.x, this);
						handler.I(fsn);
					}
					ApplyFirewall(fsn);
					fsn.Nl(proxy);
					fsn.SetSslClientCertificate(sslClientCertificate);
					fsn.SetSslCertificate(sslCertificate);
					fsn.SetSslProvider(sslProvider);
					serverCertificate = fsn.GetServerCertificate();
					fsn.q(credentials.GetUsername());
					fsn.qu(credentials.GetProxyHost());
					fsn.SetEncryptionAlgorithm(encryptionAlgorithm);
					fsn.SetEncryptionPassword(encryptionPassword.b());
					fsn.SetEncryptionIV(encryptionIV.b());
					fsn.SetEncryptionKey(encryptionKey.b());
					fsn.SetOverwrite(overwrite);
					ApplyLocalHost(fsn);
					fsn.SetLocalLocation(localFile);
					fsn.SetStartByte(startByte);
					fsn.SetTimeout(ay());
					break;
				case 4 :
					if (oneDriveProvider == null)
					{
						KKr handler = new KKr(this);
						oneDriveProvider = new OneDriveResourceProvider(handler, base.x, this);
						handler.Y(oneDriveProvider);
					}
					ApplyFirewall(oneDriveProvider);
					oneDriveProvider.Nl(proxy);
					oneDriveProvider.SetSslClientCertificate(sslClientCertificate);
					oneDriveProvider.SetSslCertificate(sslCertificate);
					oneDriveProvider.SetSslProvider(sslProvider);
					serverCertificate = oneDriveProvider.GetServerCertificate();
					oneDriveProvider.dny(authorization.b());
					oneDriveProvider.SetEncryptionAlgorithm(encryptionAlgorithm);
					oneDriveProvider.SetEncryptionPassword(encryptionPassword.b());
					oneDriveProvider.SetEncryptionIV(encryptionIV.b());
					oneDriveProvider.SetEncryptionKey(encryptionKey.b());
					oneDriveProvider.SetLocalLocation(localFile);
					ApplyLocalHost(oneDriveProvider);
					oneDriveProvider.SetOverwrite(overwrite);
					oneDriveProvider.SetStartByte(startByte);
					oneDriveProvider.SetTimeout(ay());
					break;
				case 5 :
					if (sharePointProvider == null)
					{
						KKO handler = new KKO(this);
						sharePointProvider = new SharePointResourceProvider(handler, base.x, this);
						handler.U(sharePointProvider);
					}
					ApplyFirewall(sharePointProvider);
					sharePointProvider.Nl(proxy);
					sharePointProvider.SetSslClientCertificate(sslClientCertificate);
					sharePointProvider.SetSslCertificate(sslCertificate);
					sharePointProvider.SetSslProvider(sslProvider);
					serverCertificate = sharePointProvider.GetServerCertificate();
					sharePointProvider.dny(authorization.b());
					sharePointProvider.SetEncryptionAlgorithm(encryptionAlgorithm);
					sharePointProvider.SetEncryptionPassword(encryptionPassword.b());
					sharePointProvider.SetEncryptionIV(encryptionIV.b());
					sharePointProvider.SetEncryptionKey(encryptionKey.b());
					sharePointProvider.SetLocalLocation(localFile);
					ApplyLocalHost(sharePointProvider);
					sharePointProvider.SetOverwrite(overwrite);
					sharePointProvider.SetStartByte(startByte);
					sharePointProvider.SetTimeout(ay());
					break;
				case 7 :
					if (w == null)
					{
						StreamingBlobClient handler = new StreamingBlobClient(this);
						w = new WasabiStorage(handler, base.x);
						handler.I(w);
					}
					ApplyFirewall(w);
					w.Nl(proxy);
					w.SetSslClientCertificate(sslClientCertificate);
					w.SetSslCertificate(sslCertificate);
					w.SetSslProvider(sslProvider);
					serverCertificate = w.GetServerCertificate();
					w.q(credentials.GetUsername());
					w.qu(credentials.GetProxyHost());
					w.SetEncryptionAlgorithm(encryptionAlgorithm);
					w.SetEncryptionPassword(encryptionPassword.b());
					w.SetEncryptionIV(encryptionIV.b());
					w.SetEncryptionKey(encryptionKey.b());
					w.SetOverwrite(overwrite);
					ApplyLocalHost(w);
					w.SetLocalLocation(localFile);
					w.SetStartByte(startByte);
					w.SetTimeout(ay());
					break;
				default :
					throw new PgpException(601,"The specified ServiceProvider is not supported.");
			}
		}

		/// <summary>
		/// The provider's own firewall object first receives U(firewall.Z()); if it then Equals the
		/// client's firewall, the provider is left as it is. Otherwise SetFirewall is tried, and a
		/// PgpException whose D() is 211 leads to an Info event with code 1, a Disconnect and a
		/// second SetFirewall, whose exceptions reach the caller.
		/// </summary>
		private void ApplyFirewall (IProviderConnection connection)
		{
			connection.GetFirewall().U(firewall.Z());
			if (connection.GetFirewall().Equals(firewall))
			{
				return;
			}
			
			try
			{
				connection.SetFirewall (firewall);
			}
			catch (PgpException ex)
			{
				if (ex.D() == 211)
				{
					EmitEvent(1,"Firewall changed, disconnect the current connection","Info");
					connection.Disconnect ();
					connection.SetFirewall (firewall);
				}
			}
		}

		/// <summary>
		/// Casts to SecureTcpClient to read LocalHostName; an equal value means no change. The 211
		/// handling mirrors ApplyFirewall: an Info event, Disconnect, then the value is set again
		/// from inside the catch.
		/// </summary>
		private void ApplyLocalHost (IProviderConnection connection)
		{
			if (((SecureTcpClient) connection).LocalHostName.Equals(localHost.b()))
			{
				return;
			}
			
			try
			{
				connection.SetLocalHost (localHost.b());
			}
			catch (PgpException ex)
			{
				if (ex.D() == 211)
				{
					EmitEvent(1,"LocalHost changed, disconnect the current connection","Info");
					connection.Disconnect ();
					connection.SetLocalHost (localHost.b());
				}
			}
		}

		/// <summary>
		/// Reached through action 6. The name is resolved against remoteDirectory; providers 0, 7
		/// and 8 split the result into bucket and key, require a bucket, select it with R and pass
		/// the key to qh, while the other providers take the whole resolved path.
		/// </summary>
		private void DeleteFileCore (string name)
		{
			TextBuilder2 path = new TextBuilder2();
			ResolvePath(name, remoteDirectory.b(), path);
			switch (serviceProvider)
			{
				case 0 :
					TextBuilder2 bucket = new TextBuilder2();
					TextBuilder2 key = new TextBuilder2();
					// The true flag is used for every bucket and key split; the parent and name
					// splits elsewhere pass false.
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					amazonS3Provider.R(bucket.b());
					amazonS3Provider.qh(key.b());
					break;
				case 6 :
					azureBlobProvider.c(path.b());
					break;
				case 11 :
					genericProvider11.t(path.b());
					break;
				case 12 :
					backblazeProvider.U(path.b());
					break;
				case 1 :
					genericProvider1.R(path.b());
					break;
				case 8 :
					TextBuilder2 doBucket = new TextBuilder2();
					TextBuilder2 doKey = new TextBuilder2();
					TransferCore.SplitPath (path.b(), doBucket, doKey, true);
					ValidateRemotePath(doBucket);
					e.R(doBucket.b());
					e.qh(doKey.b());
					break;
				case 2 :
					genericProvider2.U(path.b());
					break;
				case 3 :
					googleDriveProvider.Track(path.b());
					break;
				case 9 :
					fsm.DeleteFile(path.b());
					break;
				case 10 :
					hdfsProvider.AddUserName(path.b());
					break;
				case 13 :
					Q.DeleteFile(path.b());
					break;
				case 14 :
					fsn.DeleteFile(path.b());
					break;
				case 4 :
					oneDriveProvider.OpenPath(path.b());
					break;
				case 5 :
					sharePointProvider.DeleteResource(path.b());
					break;
				case 7 :
					TextBuilder2 wasabiBucket = new TextBuilder2();
					TextBuilder2 wasabiKey = new TextBuilder2();
					TransferCore.SplitPath (path.b(), wasabiBucket, wasabiKey, true);
					ValidateRemotePath(wasabiBucket);
					w.R(wasabiBucket.b());
					w.qh(wasabiKey.b());
					break;
			}
		}

		private void DownloadCore ()
		{
			TextBuilder2 path = new TextBuilder2();
			TextBuilder2 bucket;
			TextBuilder2 key;
			// A download needs remoteFile, otherwise 604.
			if (remoteFile.S() == 0)
			{
				throw new PgpException(604,"Please specify a remote file for download.");
			}
			
			// Throws 611 unless there is somewhere for data to go: transferEventOnly, a local file
			// with localFile.F() nonzero, or a download sink.
			if (!(transferEventOnly || localFile.F() != 0 || downloadSink != null))
			{
				throw new PgpException(611,"Please specify a local file for download");
			}
			
			// Throws 608 only when all four hold: StartByte is 0, localFile.F() is above 0, that
			// file exists and Overwrite is false. A nonzero StartByte skips this check, so
			// StartByte 100 with an existing file and Overwrite false proceeds.
			if (!(startByte != 0L || localFile.F() <= 0 || !LocalFileExists(localFile) || overwrite))
			{
				throw new PgpException(608,"LocalFile already exists and Overwrite is False.");
			}
			
			// Throws 611 only when StartByte is above 0, all three encryption texts report S() of
			// 0, and the local file is missing; with StartByte 100 and no file, setting any
			// encryption text lets the call proceed.
			if (!(startByte <= 0L || encryptionPassword.S() != 0 || encryptionKey.S() != 0 || encryptionIV.S() != 0 || LocalFileExists(localFile)))
			{
				throw new PgpException(611,"Local file does not exist and StartByte > 0.");
			}
			
			// Resolution comes after the checks, so a failed precondition throws before any
			// provider call.
			ResolvePath(remoteFile.b(), remoteDirectory.b(), path);
			switch (serviceProvider)
			{
				case 0 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					// The sink, possibly null, is handed to the provider on each download, so one
					// set earlier stays in effect until SetDownloadSink or ResetState changes it.
					amazonS3Provider.SetDownloadStream (downloadSink);
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					amazonS3Provider.R(bucket.b());
					amazonS3Provider.ql(key.b());
					break;
				case 6 :
					azureBlobProvider.SetDownloadStream (downloadSink);
					azureBlobProvider.S (path.b());
					break;
				case 11 :
					genericProvider11.SetDownloadStream (downloadSink);
					genericProvider11.S (path.b());
					break;
				case 12 :
					backblazeProvider.SetDownloadStream (downloadSink);
					backblazeProvider.Y(path.b());
					break;
				case 1 :
					genericProvider1.SetDownloadStream (downloadSink);
					genericProvider1.p(path.b());
					break;
				case 8 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					e.SetDownloadStream (downloadSink);
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					e.R(bucket.b());
					e.ql(key.b());
					break;
				case 2 :
					genericProvider2.SetDownloadStream (downloadSink);
					genericProvider2.c(path.b());
					break;
				case 3 :
					googleDriveProvider.SetDownloadStream (downloadSink);
					googleDriveProvider.RemoveEntry(path.b());
					break;
				case 9 :
					fsm.SetDownloadStream (downloadSink);
					fsm.DeleteFolder(path.b());
					break;
				case 10 :
					hdfsProvider.SetDownloadStream (downloadSink);
					hdfsProvider.CreateDirectory(path.b());
					break;
				case 13 :
					Q.SetDownloadStream (downloadSink);
					Q.DeleteFolder (path.b());
					break;
				case 14 :
					fsn.SetDownloadStream (downloadSink);
					fsn.DeleteFolder(path.b());
					break;
				case 4 :
					oneDriveProvider.SetDownloadStream (downloadSink);
					oneDriveProvider.ReloadPath(path.b());
					break;
				case 5 :
					sharePointProvider.SetDownloadStream (downloadSink);
					sharePointProvider.DownloadResource(path.b());
					break;
				case 7 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					w.SetDownloadStream (downloadSink);
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					w.R(bucket.b());
					w.ql(key.b());
					break;
			}
		}

		/// <summary>
		/// Lists remoteDirectory itself rather than a resolved remoteFile; entries arrive through
		/// AddDirEntry while currentAction is 7, where remoteFile is the filter. Clearing
		/// dirEntries first means GetDirEntries shows only this listing's results, also after a
		/// failure partway through.
		/// </summary>
		private void ListDirectoryCore ()
		{
			TextBuilder2 path = new TextBuilder2();
			dirEntries.Clear();
			path.R(remoteDirectory.b());
			TextBuilder2 bucket;
			TextBuilder2 prefix;
			switch (serviceProvider)
			{
				case 0 :
					bucket = new TextBuilder2();
					prefix = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, prefix, true);
					// With a bucket that reports S() of 0, cS() is called instead of a keyed
					// listing.
					if (bucket.S() == 0)
					{
						amazonS3Provider.cS();
					}
					else
					{
						amazonS3Provider.R(bucket.b());
						// Without RecursiveDirList, "/" is passed to l.
						if (!recursiveDirList)
						{
							amazonS3Provider.l("/");
						}
						if (prefix.S() > 0)
						{
							// A prefix for which yc("/") is false gets "/" through R before
							// reaching b, the same treatment MakeDirectoryCore,
							// RemoveDirectoryCore and DirectoryExists give their keys.
							if (!prefix.yc("/"))
							{
								prefix.R("/");
							}
							amazonS3Provider.b(prefix.b());
							amazonS3Provider.qg(true);
						}
						try
						{
							// ck() repeats while W(Si()) is above 0, so one listing can take
							// several provider calls.
							do
							{
								amazonS3Provider.ck();
							}
							while (W(amazonS3Provider.Si()) > 0);
						}
						finally
						{
							// The provider instance is reused by later actions, so the b, qg and l
							// calls made above are followed here by "" and false, even when ck()
							// throws.
							amazonS3Provider.b("");
							amazonS3Provider.qg(false);
							amazonS3Provider.l("");
						}
					}
					break;
				case 6 :
					// Among the providers listed by a single call, 6, 9, 12, 13 and 14 also
					// receive RecursiveDirList; the others get only the path.
					azureBlobProvider.X(path.b(), recursiveDirList);
					break;
				case 11 :
					genericProvider11.O(path.b());
					break;
				case 12 :
					backblazeProvider.b(path.b(), recursiveDirList);
					break;
				case 1 :
					genericProvider1.F(path.b());
					break;
				case 8 :
					bucket = new TextBuilder2();
					prefix = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, prefix, true);
					if (bucket.S() == 0)
					{
						e.cS();
					}
					else
					{
						e.R(bucket.b());
						if (!recursiveDirList)
						{
							e.l("/");
						}
						if (prefix.S() > 0)
						{
							if (!prefix.yc("/"))
							{
								prefix.R("/");
							}
							e.b(prefix.b());
							e.qg(true);
						}
						try
						{
							do
							{
								e.ck();
							}
							while (W(e.Si()) > 0);
						}
						finally
						{
							e.b("");
							e.qg(false);
							e.l("");
						}
					}
					break;
				case 2 :
					genericProvider2.F(path.b());
					break;
				case 3 :
					googleDriveProvider.SearchFolder(path.b());
					break;
				case 9 :
					fsm.EnumerateFolder(path.b(), recursiveDirList);
					break;
				case 10 :
					hdfsProvider.ListPath(path.b());
					break;
				case 13 :
					Q.EnumerateFolder(path.b(), recursiveDirList);
					break;
				case 14 :
					fsn.EnumerateFolder(path.b(), recursiveDirList);
					break;
				case 4 :
					oneDriveProvider.DrainPending(path.b());
					break;
				case 5 :
					sharePointProvider.Browse(path.b());
					break;
				case 7 :
					bucket = new TextBuilder2();
					prefix = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, prefix, true);
					if (bucket.S() == 0)
					{
						w.cS();
					}
					else
					{
						w.R(bucket.b());
						if (!recursiveDirList)
						{
							w.l("/");
						}
						if (prefix.S() > 0)
						{
							if (!prefix.yc("/"))
							{
								prefix.R("/");
							}
							w.b(prefix.b());
							w.qg(true);
						}
						try
						{
							do
							{
								w.ck();
							}
							while (W(w.Si()) > 0);
						}
						finally
						{
							w.b("");
							w.qg(false);
							w.l("");
						}
					}
					break;
			}
		}

		/// <summary>
		/// Reached through action 1 and directly from EnsureParentDirectories, which cannot use
		/// ExecuteAction because EnsureIdle would throw 143 while MoveCore's action is running.
		/// </summary>
		private void MakeDirectoryCore (string name)
		{
			TextBuilder2 path = new TextBuilder2();
			ResolvePath(name, remoteDirectory.b(), path);
			TextBuilder2 bucket;
			TextBuilder2 key;
			TextBuilder2 parent;
			TextBuilder2 folder;
			switch (serviceProvider)
			{
				case 0 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					amazonS3Provider.R(bucket.b());
					// An empty key calls SO() with the bucket selected; otherwise the key gets "/"
					// through R unless yc("/") holds, and goes to qa.
					if (key.S() == 0)
					{
						amazonS3Provider.SO();
					}
					else
					{
						if (!key.yc("/"))
						{
							key.R("/");
						}
						amazonS3Provider.qa(key.b());
					}
					break;
				case 6 :
					azureBlobProvider.m(path.b());
					break;
				case 11 :
					genericProvider11.q(path.b());
					break;
				case 12 :
					backblazeProvider.N(path.b());
					break;
				case 1 :
					parent = new TextBuilder2();
					folder = new TextBuilder2();
					// Providers 1, 3, 4 and 5 take the path as a parent and a last part, split
					// with false.
					TransferCore.SplitPath (path.b(), parent, folder, false);
					genericProvider1.O(parent.b(), folder.b());
					break;
				case 8 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					e.R(bucket.b());
					if (key.S() == 0)
					{
						e.SO();
					}
					else
					{
						if (!key.yc("/"))
						{
							key.R("/");
						}
						e.qa(key.b());
					}
					break;
				case 2 :
					genericProvider2.J(path.b());
					break;
				case 3 :
					parent = new TextBuilder2();
					folder = new TextBuilder2();
					TransferCore.SplitPath (path.b(), parent, folder, false);
					googleDriveProvider.CreateFolder(parent.b(), folder.b());
					break;
				case 9 :
					fsm.CreateFolder(path.b());
					break;
				case 10 :
					hdfsProvider.ExecuteDelete(path.b());
					break;
				case 13 :
					Q.CreateFolder(path.b());
					break;
				case 14 :
					fsn.CreateFolder(path.b());
					break;
				case 4 :
					parent = new TextBuilder2();
					folder = new TextBuilder2();
					TransferCore.SplitPath (path.b(), parent, folder, false);
					oneDriveProvider.WriteValue(parent.b(), folder.b());
					break;
				case 5 :
					parent = new TextBuilder2();
					folder = new TextBuilder2();
					TransferCore.SplitPath (path.b(), parent, folder, false);
					sharePointProvider.CreateResource(parent.b(), folder.b());
					break;
				case 7 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					w.R(bucket.b());
					if (key.S() == 0)
					{
						w.SO();
					}
					else
					{
						if (!key.yc("/"))
						{
							key.R("/");
						}
						w.qa(key.b());
					}
					break;
			}
			// After the provider call, remoteFile receives the resolved path through V; remoteFile
			// is what later Download, Upload, Rename, MoveFile and listing filters read.
			remoteFile.V (path.b());
		}

		/// <summary>
		/// Reached through action 2. For providers 0, 7 and 8 an empty key leads to one ck(), a qh
		/// call with GetRegion() of each entry in G(), then SZ(); a non-empty key gets the "/"
		/// treatment and a single qh call. The rest take the resolved path.
		/// </summary>
		private void RemoveDirectoryCore (string name)
		{
			TextBuilder2 path = new TextBuilder2();
			ResolvePath(name, remoteDirectory.b(), path);
			TextBuilder2 bucket;
			TextBuilder2 key;
			switch (serviceProvider)
			{
				case 0 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					amazonS3Provider.R(bucket.b());
					if (key.S() == 0)
					{
						// A single ck() call here, unlike the loop on W(Si()) in
						// ListDirectoryCore.
						amazonS3Provider.ck();
						for (int index = 0; index < amazonS3Provider.G().Count; index++)
						{
							amazonS3Provider.qh(((RequestSettings2) amazonS3Provider.G()[index]).GetRegion());
						}
						amazonS3Provider.SZ();
					}
					else
					{
						if (!key.yc("/"))
						{
							key.R("/");
						}
						amazonS3Provider.qh(key.b());
					}
					break;
				case 6 :
					azureBlobProvider.E(path.b());
					break;
				case 11 :
					genericProvider11.k(path.b());
					break;
				case 12 :
					backblazeProvider.J(path.b());
					break;
				case 1 :
					genericProvider1.U(path.b());
					break;
				case 8 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					e.R(bucket.b());
					if (key.S() == 0)
					{
						e.ck();
						for (int index = 0; index < e.G().Count; index++)
						{
							e.qh(((RequestSettings2) e.G()[index]).GetRegion());
						}
						e.SZ();
					}
					else
					{
						if (!key.yc("/"))
						{
							key.R("/");
						}
						e.qh(key.b());
					}
					break;
				case 2 :
					genericProvider2.p(path.b());
					break;
				case 3 :
					googleDriveProvider.AddRecursive(path.b());
					break;
				case 9 :
					fsm.ClearFolder(path.b());
					break;
				case 10 :
					hdfsProvider.LoadPath(path.b());
					break;
				case 13 :
					Q.ClearFolder(path.b());
					break;
				case 14 :
					fsn.ClearFolder(path.b());
					break;
				case 4 :
					oneDriveProvider.Open2(path.b());
					break;
				case 5 :
					sharePointProvider.Delete(path.b());
					break;
				case 7 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					w.R(bucket.b());
					if (key.S() == 0)
					{
						w.ck();
						for (int index = 0; index < w.G().Count; index++)
						{
							w.qh(((RequestSettings2) w.G()[index]).GetRegion());
						}
						w.SZ();
					}
					else
					{
						if (!key.yc("/"))
						{
							key.R("/");
						}
						w.qh(key.b());
					}
					break;
			}
		}

		/// <summary>
		/// Renames remoteFile; newName goes to the provider as given, while the source is
		/// remoteFile resolved against remoteDirectory.
		/// </summary>
		private void RenameCore (string newName)
		{
			TextBuilder2 path = new TextBuilder2();
			path.V (newName);
			if (remoteFile.S() == 0)
			{
				throw new PgpException(604,"Please specify a remote file for rename.");
			}
			
			// A newName for which yt("/") holds is refused with 601.
			if (path.yt("/"))
			{
				throw new PgpException(601,"Renaming a file to a different path is not supported.");
			}
			
			// The builder is reused for the source; ResolvePath itself starts with V(name).
			path.c();
			ResolvePath(remoteFile.b(), remoteDirectory.b(), path);
			switch (serviceProvider)
			{
				// Providers 0, 6, 8 and 12 refuse with 601; provider 7 splits into bucket and key
				// and calls CopyFile with the key and newName.
				case 0 :
					throw new PgpException(601,"RenameFile is not supported for AmazonS3.");
				case 6 :
					throw new PgpException(601,"RenameFile is not supported for AzureBlob.");
				case 11 :
					genericProvider11.I(path.b(), newName);
					break;
				case 12 :
					throw new PgpException(601,"RenameFile is not supported for BackblazeB2.");
				case 1 :
					// Providers 1, 2, 3, 4, 5 and 10 get GetLocalLocation().U() before the call,
					// here and in MoveCore.
					genericProvider1.GetLocalLocation().U();
					genericProvider1.V(path.b(), newName);
					break;
				case 8 :
					throw new PgpException(601,"RenameFile is not supported for DigitalOcean.");
				case 2 :
					genericProvider2.GetLocalLocation().U();
					genericProvider2.R(path.b(), newName);
					break;
				case 3 :
					googleDriveProvider.GetLocalLocation().U();
					googleDriveProvider.SetPathTarget(path.b(), newName);
					break;
				case 9 :
					fsm.RenameFile(path.b(), newName);
					break;
				case 10 :
					hdfsProvider.GetLocalLocation().U();
					hdfsProvider.RenameInParent(path.b(), newName);
					break;
				case 13 :
					Q.RenameFile(path.b(), newName);
					break;
				case 14 :
					fsn.RenameFile(path.b(), newName);
					break;
				case 4 :
					oneDriveProvider.GetLocalLocation().U();
					oneDriveProvider.AddItem(path.b(), newName);
					break;
				case 5 :
					sharePointProvider.GetLocalLocation().U();
					sharePointProvider.RenameResource(path.b(), newName);
					break;
				case 7 :
					TextBuilder2 bucket = new TextBuilder2();
					TextBuilder2 key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					w.R(bucket.b());
					w.CopyFile(key.b(), newName);
					break;
			}
		}

		/// <summary>
		/// Needs remoteFile and either a local file or an upload source. Every provider case passes
		/// 0 to SetStartByte, overriding what PrepareProvider set. How Overwrite is honoured
		/// differs by provider, as the cases show.
		/// </summary>
		private void UploadCore ()
		{
			TextBuilder2 path = new TextBuilder2();
			TextBuilder2 bucket;
			TextBuilder2 key;
			TextBuilder2 parent;
			TextBuilder2 name;
			bool exists;
			bool newVersion;
			if (remoteFile.S() == 0)
			{
				throw new PgpException(604,"Please specify a remote file for upload.");
			}
			
			if (localFile.F() == 0 && uploadSource == null)
			{
				throw new PgpException(611,"Please specify a local file for upload.");
			}
			
			ResolvePath(remoteFile.b(), remoteDirectory.b(), path);
			switch (serviceProvider)
			{
				case 0 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					amazonS3Provider.SetStartByte(0L);
					amazonS3Provider.R(bucket.b());
					// Existence is probed with qc(key): a normal return means the item is there
					// and 608 is thrown, while a PgpException is taken as absent and caught; other
					// exception types propagate.
					if (!overwrite)
					{
						exists = false;
						try
						{
							amazonS3Provider.qc(key.b());
							exists = true;
						}
						catch (PgpException)
						{
						}
						if (exists)
						{
							throw new PgpException(608,"Item with the same name already exists.");
						}
					}
					
					amazonS3Provider.SetUploadStream(uploadSource);
					amazonS3Provider.qa(key.b());
					break;
				case 6 :
					azureBlobProvider.SetUploadStream(uploadSource);
					azureBlobProvider.SetStartByte(0L);
					azureBlobProvider.O(path.b());
					break;
				case 11 :
					genericProvider11.SetUploadStream(uploadSource);
					genericProvider11.SetStartByte(0L);
					genericProvider11.J(path.b());
					break;
				case 12 :
					backblazeProvider.SetUploadStream(uploadSource);
					backblazeProvider.SetStartByte(0L);
					backblazeProvider.U(path.b(), overwrite);
					break;
				case 1 :
					parent = new TextBuilder2();
					name = new TextBuilder2();
					newVersion = false;
					// Provider 1: an existing item with Overwrite false gives 608. With Overwrite
					// true, NewVersionOnOverwrite selects J(path) below; otherwise R(path), the
					// call DeleteFileCore uses for provider 1, runs first and the upload goes
					// through p(parent, name).
					if (genericProvider1.W(path.b()))
					{
						if (!overwrite)
						{
							throw new PgpException(608,"Item with the same name already exists.");
						}
						if (newVersionOnOverwrite)
						{
							newVersion = true;
						}
						else
						{
							genericProvider1.R(path.b());
						}
					}
					
					genericProvider1.SetUploadStream(uploadSource);
					genericProvider1.SetStartByte(0L);
					if (newVersion)
					{
						genericProvider1.J(path.b());
					}
					else
					{
						TransferCore.SplitPath (path.b(), parent, name, false);
						genericProvider1.p(parent.b(), name.b());
					}
					break;
				case 8 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					e.SetStartByte(0L);
					e.R(bucket.b());
					if (!overwrite)
					{
						exists = false;
						try
						{
							e.qc(key.b());
							exists = true;
						}
						catch (PgpException)
						{
						}
						if (exists)
						{
							throw new PgpException(608,"Item with the same name already exists.");
						}
					}
					
					e.SetUploadStream(uploadSource);
					e.qa(key.b());
					break;
				case 2 :
					// Providers 2, 4, 5 and 10 probe only when Overwrite is false; with Overwrite
					// true they upload without a prior call.
					if (!overwrite && genericProvider2.N(path.b()))
					{
						throw new PgpException(608,"Item with the same name already exists.");
					}
					
					genericProvider2.SetUploadStream(uploadSource);
					genericProvider2.SetStartByte(0L);
					genericProvider2.q(path.b());
					break;
				case 3 :
					parent = new TextBuilder2();
					name = new TextBuilder2();
					// Provider 3 probes regardless of Overwrite; with Overwrite true an existing
					// item first gets Track(path), the call DeleteFileCore uses for provider 3.
					if (googleDriveProvider.Exists(path.b()))
					{
						if (!overwrite)
						{
							throw new PgpException(608,"Item with the same name already exists.");
						}
						googleDriveProvider.Track(path.b());
					}
					
					googleDriveProvider.SetUploadStream(uploadSource);
					googleDriveProvider.SetStartByte(0L);
					TransferCore.SplitPath (path.b(), parent, name, false);
					googleDriveProvider.Upload(parent.b(), name.b());
					break;
				case 9 :
					fsm.SetUploadStream(uploadSource);
					fsm.SetStartByte(0L);
					// Providers 9, 12, 13 and 14 receive Overwrite as an argument and make no
					// probe here; 6 and 11 get it only through SetOverwrite in PrepareProvider.
					fsm.CopyFile(path.b(), overwrite);
					break;
				case 10 :
					if (!overwrite && hdfsProvider.TryOpen(path.b()))
					{
						throw new PgpException(608,"Item with the same name already exists.");
					}
					
					hdfsProvider.SetUploadStream(uploadSource);
					hdfsProvider.SetStartByte(0L);
					hdfsProvider.RemovePathFromTree(path.b());
					break;
				case 13 :
					Q.SetUploadStream(uploadSource);
					Q.SetStartByte(0L);
					Q.CopyFile(path.b(), overwrite);
					break;
				case 14 :
					fsn.SetUploadStream(uploadSource);
					fsn.SetStartByte(0L);
					fsn.CopyFile(path.b(), overwrite);
					break;
				case 4 :
					parent = new TextBuilder2();
					name = new TextBuilder2();
					if (!overwrite && oneDriveProvider.TryOpen(path.b()))
					{
						throw new PgpException(608,"Item with the same name already exists.");
					}
					
					oneDriveProvider.SetUploadStream(uploadSource);
					oneDriveProvider.SetStartByte(0L);
					TransferCore.SplitPath (path.b(), parent, name, false);
					oneDriveProvider.PrepareUpload(parent.b(), name.b());
					break;
				case 5 :
					parent = new TextBuilder2();
					name = new TextBuilder2();
					if (!overwrite && sharePointProvider.TryRemove(path.b()))
					{
						throw new PgpException(608,"Item with the same name already exists.");
					}
					
					sharePointProvider.SetUploadStream(uploadSource);
					sharePointProvider.SetStartByte(0L);
					TransferCore.SplitPath (path.b(), parent, name, false);
					sharePointProvider.UploadFile(parent.b(), name.b());
					break;
				case 7 :
					bucket = new TextBuilder2();
					key = new TextBuilder2();
					TransferCore.SplitPath (path.b(), bucket, key, true);
					ValidateRemotePath(bucket);
					w.SetStartByte(0L);
					w.R(bucket.b());
					if (!overwrite)
					{
						exists = false;
						try
						{
							w.qc(key.b());
							exists = true;
						}
						catch (PgpException)
						{
						}
						if (exists)
						{
							throw new PgpException(608,"Item with the same name already exists.");
						}
					}
					
					w.SetUploadStream(uploadSource);
					w.qa(key.b());
					break;
			}
		}

		/// <summary>
		/// Both paths are resolved before anything else, so the source is fixed before
		/// EnsureParentDirectories can change remoteFile through MakeDirectoryCore. newPath is then
		/// replaced by the full target text, so the provider receives the whole destination even
		/// though target is cut below.
		/// </summary>
		private void MoveCore (string newPath)
		{
			TextBuilder2 source = new TextBuilder2();
			TextBuilder2 target = new TextBuilder2();
			TextBuilder2 sourceBucket;
			TextBuilder2 sourceKey;
			TextBuilder2 targetBucket;
			TextBuilder2 targetKey;
			if (remoteFile.S() == 0)
			{
				// Same code and message as RenameCore's check.
				throw new PgpException(604,"Please specify a remote file for rename.");
			}
			
			ResolvePath(remoteFile.b(), remoteDirectory.b(), source);
			ResolvePath(newPath, remoteDirectory.b(), target);
			newPath = target.b();
			// When yA("/") returns a position above -1, target is cut with X(0, slash) and the
			// result goes to EnsureParentDirectories, which does nothing unless CreateSubFolder is
			// on.
			int slash = target.yA("/");
			if (slash > -1)
			{
				target.X(0, slash);
				EnsureParentDirectories(target.b());
			}
			
			switch (serviceProvider)
			{
				case 0 :
					sourceBucket = new TextBuilder2();
					sourceKey = new TextBuilder2();
					targetBucket = new TextBuilder2();
					targetKey = new TextBuilder2();
					TransferCore.SplitPath (source.b(), sourceBucket, sourceKey, true);
					TransferCore.SplitPath (newPath, targetBucket, targetKey, true);
					// Both buckets must be non-empty; the provider selects the source bucket and
					// receives the source key, target bucket and target key.
					ValidateRemotePath(targetBucket);
					ValidateRemotePath(sourceBucket);
					amazonS3Provider.R(sourceBucket.b());
					amazonS3Provider.D(sourceKey.b(), targetBucket.b(), targetKey.b());
					break;
				case 6 :
					azureBlobProvider.A(source.b(), newPath);
					break;
				case 11 :
					genericProvider11.D(source.b(), newPath);
					break;
				case 12 :
					backblazeProvider.Y(source.b(), newPath);
					break;
				case 1 :
					genericProvider1.GetLocalLocation().U();
					genericProvider1.U(source.b(), newPath);
					break;
				case 8 :
					sourceBucket = new TextBuilder2();
					sourceKey = new TextBuilder2();
					targetBucket = new TextBuilder2();
					targetKey = new TextBuilder2();
					TransferCore.SplitPath (source.b(), sourceBucket, sourceKey, true);
					TransferCore.SplitPath (newPath, targetBucket, targetKey, true);
					ValidateRemotePath(targetBucket);
					ValidateRemotePath(sourceBucket);
					e.R(sourceBucket.b());
					e.D(sourceKey.b(), targetBucket.b(), targetKey.b());
					break;
				case 2 :
					genericProvider2.GetLocalLocation().U();
					genericProvider2.p(source.b(), newPath);
					break;
				case 3 :
					googleDriveProvider.GetLocalLocation().U();
					googleDriveProvider.CreateSymlink(source.b(), newPath);
					break;
				case 9 :
					fsm.MoveFile(source.b(), newPath);
					break;
				case 10 :
					hdfsProvider.GetLocalLocation().U();
					hdfsProvider.CopyUnsupported(source.b(), newPath);
					break;
				case 13 :
					Q.MoveFile(source.b(), newPath);
					break;
				case 14 :
					fsn.MoveFile(source.b(), newPath);
					break;
				case 4 :
					oneDriveProvider.GetLocalLocation().U();
					oneDriveProvider.MoveItem(source.b(), newPath);
					break;
				case 5 :
					sharePointProvider.GetLocalLocation().U();
					sharePointProvider.CopyResource(source.b(), newPath);
					break;
				case 7 :
					sourceBucket = new TextBuilder2();
					sourceKey = new TextBuilder2();
					targetBucket = new TextBuilder2();
					targetKey = new TextBuilder2();
					TransferCore.SplitPath (source.b(), sourceBucket, sourceKey, true);
					TransferCore.SplitPath (newPath, targetBucket, targetKey, true);
					ValidateRemotePath(sourceBucket);
					ValidateRemotePath(targetBucket);
					w.R(sourceBucket.b());
					w.D(sourceKey.b(), targetBucket.b(), targetKey.b());
					break;
			}
		}

		/// <summary>
		/// Used only by EnsureParentDirectories. Providers 0, 6, 7, 8, 9, 12, 13 and 14 get the
		/// path with "/" added through R when yc("/") is false; the others receive it unchanged.
		/// </summary>
		private bool DirectoryExists (string path)
		{
			TextBuilder2 folder = new TextBuilder2();
			bool exists;
			switch (serviceProvider)
			{
				case 0 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = amazonS3Provider.TryEvaluate(folder.b());
					break;
				case 6 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = azureBlobProvider.Y(folder.b());
					break;
				case 11 :
					exists = genericProvider11.A(path);
					break;
				case 12 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = backblazeProvider.b(folder.b());
					break;
				case 1 :
					exists = genericProvider1.W(path);
					break;
				case 8 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = e.TryDownload(folder.b());
					break;
				case 2 :
					exists = genericProvider2.N(path);
					break;
				case 3 :
					exists = googleDriveProvider.Exists(path);
					break;
				case 9 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = fsm.TryDownload(folder.b());
					break;
				case 10 :
					exists = hdfsProvider.TryOpen(path);
					break;
				case 13 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = Q.TryDownload(folder.b());
					break;
				case 14 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = fsn.TryDownload(folder.b());
					break;
				case 4 :
					exists = oneDriveProvider.TryOpen(path);
					break;
				case 5 :
					exists = sharePointProvider.TryRemove(path);
					break;
				case 7 :
					folder.V (path);
					if (!folder.yc("/"))
					{
						folder.R("/");
					}
					exists = w.TryDownload(folder.b());
					break;
				default :
					exists = true;
					break;
			}
			return exists;
		}

		/// <summary>
		/// Does nothing unless CreateSubFolder is set. Otherwise it walks up through SplitPath
		/// parents until DirectoryExists reports one, then creates each missing level on the way
		/// back, outermost first, because the recursive call comes before MakeDirectoryCore. With a
		/// missing parent under an existing grandparent, the grandparent check stops the recursion,
		/// then the parent and then the path are made.
		/// </summary>
		private void EnsureParentDirectories (string path)
		{
			if (!createSubFolder)
			{
				return;
			}
			
			if (!DirectoryExists(path))
			{
				TextBuilder2 parent = new TextBuilder2();
				TextBuilder2 name = new TextBuilder2();
				TransferCore.SplitPath (path, parent, name, false);
				EnsureParentDirectories(parent.b());
				MakeDirectoryCore(path);
			}
		}
		
		// Private helper methods
		private void EnsureIdle ()
		{
			// A nonzero currentAction means ExecuteAction has not yet reached its finally block.
			if (currentAction != 0)
			{
				throw new PgpException(143,"Busy performing current action");
			}
		}

		private void ValidateRemotePath (TextBuilder2 path)
		{
			// The bucket-based cases call this on the bucket; S() of 0 throws 604.
			if (path.S() == 0)
			{
				throw new PgpException(604,"RemotePath must be specified.");
			}
		}

		/// <summary>
		/// Combines a name with a directory into result. A name with S() of 0 or for which yJ("/")
		/// holds is left as set by V(name). Otherwise result is built from the directory, "/" and
		/// the name, with V("/") ahead of a directory that also fails yJ("/"). For name "a.txt" and
		/// directory "dir" the calls are V("/"), R("dir"), R("/"), R("a.txt"); with directory ""
		/// they are V(""), R("/"), R("a.txt").
		/// </summary>
		private void ResolvePath (string name, string directory, TextBuilder2 result)
		{
			result.V (name);
			if (result.S() > 0 && !result.yJ("/"))
			{
				result.V(directory);
				if (result.S() > 0 && !result.yJ("/"))
				{
					result.V ("/");
					result.R(directory);
				}
				result.R("/");
				result.R(name);
			}
		}

		/// <summary>
		/// Returns c() of a FileHandle built from the file's m() text, the same text
		/// GetLocalFilePathInfo returns.
		/// </summary>
		private bool LocalFileExists (LocalFileInfo file)
		{
			bool exists = false;
			if (new FileHandle(file.m()).c())
			{
				exists = true;
			}
			return exists;
		}

		/// <summary>
		/// Rewrites a listing date in place into dateFormat. When either the value or the format
		/// reports S() of 0, the provider's text is left unchanged. Parsing tries the dateFormats
		/// patterns.
		/// </summary>
		private void FormatDate (TextBuilder2 value)
		{
			TextBuilder2 format = new TextBuilder2();
			format.V (dateFormat.b());
			if (value.S() > 0 && format.S() > 0)
			{
				DateTimeValue date = new DateTimeValue(DateTimeValue.ParseWithAbbreviations(value.b(), dateFormats, true));
				// For every provider except 1, a value for which yc("Z") holds is shifted by
				// GetLocalOffsetHours() whole hours, so an offset of 2 adds 2 hours, before
				// FormatLocalTime formats it.
				if (serviceProvider != 1 && value.yc("Z"))
				{
					int offset = date.GetLocalOffsetHours();
					date.AddHours(offset);
				}
				value.V(date.FormatLocalTime(dateFormat.b()));
			}
		}

		private bool MatchesMask (TextBuilder2 name, TextBuilder2 mask, bool ignoreCase)
		{
			// Returns CaseInsensitiveHelper.D's result; AddDirEntry passes ignoreFileMaskCasing as
			// the flag.
			bool matches = CaseInsensitiveHelper.D(name.b(), mask.b(), ignoreCase);
			return matches;
		}
		
		// String utility methods
		private void SplitInto (string text, string separator, StringList3 parts)
		{
			// Tokens from StringHelper2.GD with Length 0 are dropped, so SetRemoteDirectory never
			// receives an empty segment from here.
			parts.t ();
			string[] tokens = StringHelper2.GD (text, separator);
			for (int index = 0; index < tokens.Length; index++)
			{
				if (tokens[index].Length > 0)
				{
					parts.F(tokens[index]);
				}
			}
		}
		
		/// <summary>
		/// Provider callback for each listed item. Entries are kept only while currentAction is 7;
		/// during other actions they are discarded. With remoteFile reporting S() of 0 every item
		/// is kept, otherwise only those MatchesMask accepts. The stored entry and the Notify call
		/// both carry the reformatted date.
		/// </summary>
		public void AddDirEntry (
			string name,
			bool isDirectory,
			long size,
			string modified,
			string extra
		)
		{
			TextBuilder2 fileName = new TextBuilder2();
			// A null name leaves the builder empty for matching, while DirEntry and Notify still
			// receive the original null.
			if (name != null)
			{
				fileName.V (name);
			}
			
			if (currentAction == 7)
			{
				if (remoteFile.S() == 0 || MatchesMask(fileName, remoteFile, ignoreFileMaskCasing))
				{
					TextBuilder2 date = new TextBuilder2();
					date.V(modified);
					FormatDate(date);
					modified = date.b();
					DirEntry entry = new DirEntry(name, modified, isDirectory, size, extra);
					dirEntries.Add(entry);
					Notify(name, isDirectory, size, modified);
				}
			}
		}

		/// <summary>
		/// The On* methods pass provider callbacks on to the owner through the notifier-checked
		/// methods below.
		/// </summary>
		public void OnProgressChanged (int value)
		{
			SetLevel (value);
		}

		public void OnLog (int level, string message)
		{
			SendMessage (level, message);
		}

		public void OnStatus (int code, string message, string category)
		{
			EmitEvent (code, message, category);
		}

		public void OnTransferProgress (int direction, long current, long total, int percent)
		{
			TrackMetric (direction, current, total, percent);
		}

		public void OnData (byte[] data, string first, string second, string third, bool[] flags)
		{
			WriteBlock(data, first, second, third, flags);
		}

		public void OnRemoteMessage (string message)
		{
			// Forwards the message to Open.
			Open (message);
		}

		public void OnNotify (int value)
		{
			ResetNotifier (value);
		}

		/// <summary>
		/// When AllowTransferEventOnly is set, IJ is first called on the active provider for the
		/// cases listed, then PushData forwards the block.
		/// </summary>
		public void SendBlock (int direction, long offset, int length, byte[] data)
		{
			if (transferEventOnly)
			{
				switch (serviceProvider)
				{
					case 0 :
						amazonS3Provider.IJ();
						break;
					case 6 :
						azureBlobProvider.IJ();
						break;
					case 11 :
						genericProvider11.IJ();
						break;
					case 12 :
						backblazeProvider.IJ();
						break;
					case 1 :
						genericProvider1.IJ();
						break;
					case 8 :
						e.IJ();
						break;
					case 2 :
						genericProvider2.IJ();
						break;
					case 3 :
						googleDriveProvider.IJ();
						break;
					case 9 :
						fsm.IJ();
						break;
					case 10 :
						hdfsProvider.IJ();
						break;
					case 13 :
						Q.IJ();
						break;
					case 14 :
						fsn.IJ();
						break;
					case 4 :
						oneDriveProvider.IJ();
						break;
					case 7 :
						w.IJ();
						break;
				}
			}
			
			PushData(direction, offset, length, data);
		}

		/// <summary>
		/// Each forwarding method below does nothing when the owner was not an INotifier.
		/// </summary>
		public void Notify (string name, bool isDirectory, long size, string modified)
		{
			if (notifier != null)
			{
				notifier.Notify(name, isDirectory, size, modified);
			}
		}

		public void SetLevel (int value)
		{
			if (notifier != null)
			{
				notifier.SetLevel(value);
			}
		}

		public override void SendMessage (int level, string message)
		{
			if (notifier != null)
			{
				notifier.SendMessage(level, message);
			}
		}

		public void EmitEvent (int code, string message, string category)
		{
			if (notifier != null)
			{
				notifier.EmitEvent(code, message, category);
			}
		}

		public void TrackMetric (int direction, long current, long total, int percent)
		{
			if (notifier != null)
			{
				notifier.TrackMetric(direction, current, total, percent);
			}
		}

		public void WriteBlock (byte[] data, string first, string second, string third, bool[] flags)
		{
			if (notifier != null)
			{
				notifier.WriteBlock(data, first, second, third, flags);
			}
		}

		public void Open (string message)
		{
			if (notifier != null)
			{
				notifier.Open(message);
			}
		}

		public void ResetNotifier (int value)
		{
			if (notifier != null)
			{
				notifier.ResetNotifier(value);
			}
		}

		public void PushData (int direction, long offset, int length, byte[] data)
		{
			if (notifier != null)
			{
				notifier.PushData(direction, offset, length, data);
			}
		}

		// Fields
		private bool createSubFolder;
		/// <summary>
		/// Set through the AllowTransferEventOnly option; lets DownloadCore run without a local
		/// file or sink and makes SendBlock call IJ on the provider.
		/// </summary>
		private bool transferEventOnly;
		/// <summary>
		/// Created here and passed to Reset in InitializeState.
		/// </summary>
		private ConnectionSettings4 credentials = new ConnectionSettings4();
		private ObjectList2 dirEntries = new ObjectList2();
		/// <summary>
		/// Backs GetTransferMode and SetTransferMode.
		/// </summary>
		private int encryptionAlgorithm;
		private TextBuilder2 authorization = new TextBuilder2();
		private TextBuilder2 dateFormat = new TextBuilder2();
		private bool ignoreFileMaskCasing;
		/// <summary>
		/// Backs GetAccessKey and SetAccessKey.
		/// </summary>
		private TextBuilder2 encryptionPassword = new TextBuilder2();
		private TextBuilder2 encryptionIV = new TextBuilder2();
		private TextBuilder2 encryptionKey = new TextBuilder2();
		private LocalFileInfo localFile = new LocalFileInfo();
		private TextBuilder2 localHost = new TextBuilder2();
		private bool newVersionOnOverwrite;
		private bool overwrite;
		/// <summary>
		/// Read by file actions and used as the MatchesMask filter while listing.
		/// </summary>
		private TextBuilder2 remoteFile = new TextBuilder2();
		/// <summary>
		/// SetRemoteDirectory rebuilds it from pathSegments.
		/// </summary>
		private TextBuilder2 remoteDirectory = new TextBuilder2();
		/// <summary>
		/// Set through the RecursiveDirList option and read by ListDirectoryCore.
		/// </summary>
		protected internal bool recursiveDirList;
		/// <summary>
		/// Kept within 0 to 14 by SetServiceProvider; selects the case in every provider switch.
		/// </summary>
		private int serviceProvider;
		private long startByte;
		private KKE azureBlobProvider;
		private KKn genericProvider11;
		private KKX backblazeProvider;
		private KKv genericProvider1;
		private KKi genericProvider2;
		private PathTrackingFileSystem googleDriveProvider;
		private LegacyWebHdfsFileSystem hdfsProvider;
		private OneDriveResourceProvider oneDriveProvider;
		private SharePointResourceProvider sharePointProvider;
		/// <summary>
		/// Segments behind remoteDirectory, kept so relative SetRemoteDirectory calls apply to the
		/// previous directory.
		/// </summary>
		private StringList3 pathSegments = new StringList3();
		/// <summary>
		/// 0 when idle, otherwise the running action code 1 to 8.
		/// </summary>
		private int currentAction;
		private ConnectionSettings3 firewall;
		private ProxyDetector proxy;
		private Certificate sslCertificate;
		private Certificate sslClientCertificate;
		/// <summary>
		/// Assigned only in PrepareProvider.
		/// </summary>
		private Certificate serverCertificate;
		/// <summary>
		/// Backs GetRetryCount and SetRetryCount; passed to each provider's SetSslProvider.
		/// </summary>
		private int sslProvider;
		private INotifier notifier;
		/// <summary>
		/// Input patterns that ParseWithAbbreviations tries on listing dates in FormatDate; the
		/// output pattern comes from dateFormat instead.
		/// </summary>
		public static string[] dateFormats = new string[]{
				"yyyy-MM-dd'T'HH:mm:ss.SSS'Z'", "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss.SS'Z'", "yyyy-MM-dd'T'HH:mm:ss.ff'Z'", "yyyy-MM-dd'T'HH:mm:ss.S'Z'", "yyyy-MM-dd'T'HH:mm:ss.f'Z'", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:sszzzz", "yyyy-MM-dd HH:mm:ss", "yyyyMMdd HH:mm:ss", "E, dd MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'"
		};
		/// <summary>
		/// Optional stream targets; when null, downloads and uploads need the local file name
		/// instead.
		/// </summary>
		private CmsContent downloadSink = null;
		private CmsContent uploadSource = null;
	}
}
