/*
 * Sends file operations and settings to one of several storage clients, picked by the integer
 * serviceProvider, and passes the clients' events on to an optional listener. Settings arrive
 * through ID. A few are kept here, and most others go to the active client, which is built the
 * first time it is needed. An action goes through RunAction, which refuses to start while another
 * action runs. It then calls PrepareClient to push every shared setting into the active client,
 * and finally calls the operation method for that action code. The current remote directory is
 * kept both as a segment list and as the remotePath string built from it, and each operation
 * resolves its path against remotePath before calling the client.
 */
using System;

namespace NetSuiteConnector
{
	/// <summary>
	/// The class receives events from the clients and also implements qJm itself. Its qJm methods
	/// forward each event unchanged, and only when a listener was given to the constructor.
	/// </summary>
	internal sealed class SyncContext : qtB, qJm, IClientCallbacks
	{
		/// <summary>
		/// When true, Download needs neither a local file nor a download stream. Each transfer-data
		/// callback C also calls NF on the active client before forwarding.
		/// </summary>
		private bool allowTransferEventOnly;

		/// <summary>
		/// Passed to the active client through V(timeout) on every PrepareClient run. Reset sets it
		/// to 0.
		/// </summary>
		private int timeout;

		/// <summary>
		/// True after Reset. Passed to MatchesMask when listing entries are filtered against
		/// remoteFile.
		/// </summary>
		private bool ignoreFileMaskCasing;

		/// <summary>
		/// Read only by the provider 1 branch of Upload. There, an existing item is replaced by the
		/// new-version call s instead of being deleted and uploaded again.
		/// </summary>
		private bool newVersionOnOverwrite;

		/// <summary>
		/// Checked by the existence tests in Download and Upload, and also handed to every client
		/// by PrepareClient.
		/// </summary>
		private bool overwrite;

		/// <summary>
		/// Providers 0, 7 and 8 pass "/" to K when this is false. Providers 6, 12, 9, 13 and 14 get
		/// it as an argument of their listing call.
		/// </summary>
		protected internal bool recursiveDirList;

		/// <summary>
		/// Selects the client that every switch in the class uses. Codes 0 to 4 and 6 to 14 have
		/// cases. Any other code makes PrepareClient throw 601, and ID hands such requests to the
		/// base class.
		/// </summary>
		private int serviceProvider;

		/// <summary>
		/// Offset handed to the client by PrepareClient. Download uses it to decide whether a local
		/// file must already exist, while Upload sets the client's offset back to 0.
		/// </summary>
		private long startByte;

		/// <summary>
		/// Each client field is built lazily, by ID or by PrepareClient, only for the provider code
		/// that uses it. Reset sets every one back to null.
		/// </summary>
		private qJJ azureBlobClient;

		private qJR azureFileClient;

		private qJP backblazeClient;

		private qJF providerClient1;

		private qJL providerClient2;

		private qJH googleDriveClient;

		private qJA providerClient10;

		/// <summary>
		/// Client for provider code 4. It is built with this context as its third argument, like
		/// the clients for codes 2, 3, 9, 10, 13 and 14.
		/// </summary>
		private ResourceIndexSession resourceSession;

		/// <summary>
		/// Holds the action code while RunAction runs, and 0 when idle. The value 7 (listing) is
		/// what makes J collect entries.
		/// </summary>
		private int currentAction;

		/// <summary>
		/// Source of the account values read by PrepareClient. Which reader feeds which client call
		/// differs from provider to provider.
		/// </summary>
		private StateBundle accountState = new StateBundle();

		/// <summary>
		/// Cleared at the start of each listing and filled by J with one entry per name that passes
		/// the mask. The NormalizedFileName read indexes into this list.
		/// </summary>
		private ObjectList directoryEntries = new ObjectList();

		private Slot authorization = new Slot();

		private Slot dateFormat = new Slot();

		private Slot encryptionPassword = new Slot();

		private Slot encryptionIV = new Slot();

		private Slot encryptionKey = new Slot();

		private JoX localFile = new JoX();

		private Slot localHost = new Slot();

		private Slot remoteFile = new Slot();

		private Slot remotePath = new Slot();

		/// <summary>
		/// Segments of the current remote directory. kJ rebuilds remotePath from them, so the two
		/// always describe the same directory.
		/// </summary>
		private QueryParameters pathSegments = new QueryParameters();

		/// <summary>
		/// The firewall and transport settings objects are created once in the constructor. Reset
		/// does not replace them, so their values survive a Reset.
		/// </summary>
		private qEo firewall;

		private WYL transportSettings;

		private EncryptionConfig serverCertificate;

		private EncryptionConfig clientCertificate;

		/// <summary>
		/// Overwritten with EN() from the active client on every PrepareClient run, after the
		/// certificates and security mode have been pushed.
		/// </summary>
		private EncryptionConfig negotiatedCertificate;

		private int securityMode;

		/// <summary>
		/// When set, this stream stands in for a local file. Download passes it to the client
		/// through M before the request.
		/// </summary>
		private ByteSink downloadStream = null;

		/// <summary>
		/// Upload's counterpart to downloadStream. It is handed to the client through YU before the
		/// request.
		/// </summary>
		private ByteSink uploadStream = null;

		/// <summary>
		/// Receiver of all forwarded events. It stays null when the constructor's first argument is
		/// not a qJm, and then every event is dropped.
		/// </summary>
		private qJm listener;

		/// <summary>
		/// z goes to the base class. c is kept as the listener only if it implements qJm. The
		/// firewall and transport objects are built before Reset, which leaves them alone.
		/// </summary>
		public SyncContext(object c, object z) : base(z)
		{
			bool flag = !(c is qJm);
			if (!flag)
			{
				listener = (qJm)c;
			}
			firewall = new qEo();
			transportSettings = new WYL();
			this.Reset();
		}

		/// <summary>
		/// Puts every setting back to its default and drops all clients, so the next property call
		/// or action builds a fresh client. The remote directory returns to the root, both as
		/// segments and as the remotePath string.
		/// </summary>
		private void Reset()
		{
			this.allowTransferEventOnly = false;
			this.currentAction = 0;
			downloadStream = null;
			timeout = 0;
			// Mask matching starts with the casing flag on. Only the IgnoreFileMaskCasing property
			// changes it.
			ignoreFileMaskCasing = true;
			newVersionOnOverwrite = false;
			overwrite = false;
			recursiveDirList = false;
			pathSegments.A();
			serviceProvider = 0;
			startByte = 0L;
			this.uploadStream = null;
			securityMode = 0;
			ews = null;
			azureBlobClient = null;
			this.azureFileClient = null;
			providerClient1 = null;
			backblazeClient = null;
			eww = null;
			providerClient2 = null;
			googleDriveClient = null;
			ewy = null;
			providerClient10 = null;
			ewz = null;
			exa = null;
			resourceSession = null;
			exb = null;
			accountState.Reset();
			authorization.i();
			// Default output pattern that FormatDate applies to listing dates. Setting DateFormat
			// to empty turns the reformatting off.
			this.dateFormat.e("yyyy-MM-dd'T'HH:mm:ss");
			directoryEntries.Clear();
			encryptionPassword.i();
			encryptionIV.i();
			encryptionKey.i();
			localFile.C();
			localHost.i();
			remoteFile.i();
			remotePath.i();
		}

		/// <summary>
		/// Stores the authorization value. PrepareClient passes it through XP for providers 1, 2,
		/// 3, 9 and 4, and through O for provider 10.
		/// </summary>
		public void J(string c)
		{
			authorization.e(c);
		}

		/// <summary>
		/// Stores the timeout used by the next PrepareClient run. It has no effect on a client
		/// until an action starts.
		/// </summary>
		public void C(int c)
		{
			timeout = c;
		}

		public string y()
		{
			string result = encryptionIV.r();
			return result;
		}

		public void d(string c)
		{
			encryptionIV.e(c);
		}

		public string f()
		{
			string result = encryptionKey.r();
			return result;
		}

		public void H(string c)
		{
			encryptionKey.e(c);
		}

		public void N(string c)
		{
			localFile.u(c);
		}

		public void u(JoX c)
		{
			localFile.C(c);
		}

		public void s(bool c)
		{
			overwrite = c;
		}

		/// <summary>
		/// Backslashes become forward slashes, so ResolvePath and mask matching only ever meet "/"
		/// as a separator.
		/// </summary>
		public void r(string c)
		{
			remoteFile.e(c);
			// After this replacement, "dir\file.txt" is stored as "dir/file.txt".
			remoteFile.M("\\", "/");
		}

		/// <summary>
		/// Changes the current remote directory. This throws 143 while an action runs. Example with
		/// segments [a, b]: "../c/./d" splits into "..", "c", ".", "d". ".." drops b, "c" is added,
		/// "." is skipped and "d" is added, so remotePath becomes "/a/c/d".
		/// </summary>
		public void kJ(string c)
		{
			Slot path = new Slot();
			this.EnsureIdle();
			path.e(c);
			path.M("\\", "/");
			// An empty argument, or "/" as tested by i, takes the path back to the root: no
			// segments and an empty remotePath.
			bool flag = path.M() <= 0 || path.i("/");
			if (!flag)
			{
				QueryParameters segments = new QueryParameters();
				// A path starting with "/" replaces the segment list outright, with no "." or ".."
				// handling.
				bool absolute = path.uu("/");
				this.SplitPath(path.r(), "/", segments);
				if (absolute)
				{
					pathSegments.A();
					for (int num = 0; num < segments.e(); num++)
					{
						pathSegments.b(segments.w(num));
					}
				}
				else
				{
					// A relative path is applied segment by segment onto the current list. ".." at
					// the root throws 604 and leaves the earlier segments as they were.
					for (int num2 = 0; num2 < segments.e(); num2++)
					{
						if (u(".", segments.w(num2)) == 0)
						{
							continue;
						}
						// ".." removes only the last segment, so "x/.." adds x and then drops it
						// again.
						if (u("..", segments.w(num2)) == 0)
						{
							if (pathSegments.e() <= 0)
							{
								throw new EdiException(604, "Cannot change to parent directory. The current directory is the root.");
							}
							pathSegments.l(pathSegments.e() - 1);
						}
						else
						{
							pathSegments.b(segments.w(num2));
						}
					}
				}
				// Each segment gets a "/" in front, so [a, c] becomes "/a/c". There is no trailing
				// slash.
				remotePath.i();
				for (int num3 = 0; num3 < pathSegments.e(); num3++)
				{
					remotePath.u("/");
					remotePath.u(pathSegments.w(num3));
				}
			}
			else
			{
				remotePath.e("");
				pathSegments.A();
			}
		}

		public void kC(EncryptionConfig c)
		{
			serverCertificate = c;
		}

		public void kd(int c)
		{
			securityMode = c;
		}

		/// <summary>
		/// Handles settings requests. c.d picks the property by name. When c.J() is true the
		/// request is a read and the value is returned. Otherwise it is a write: the value from
		/// c.s() or c.x() is stored and "" is returned.
		/// </summary>
		protected internal override string ID(SyncSource c)
		{
			string result;
			if (c.d("AllowTransferEventOnly"))
			{
				// Boolean reads use bool.ToString(), giving "True" or "False", the same text the
				// NewVersionOnOverwrite branch builds by hand.
				if (c.J())
				{
					result = allowTransferEventOnly.ToString();
				}
				else
				{
					allowTransferEventOnly = c.s();
					result = "";
				}
			}
			else if (c.d("DateFormat"))
			{
				if (c.J())
				{
					result = this.dateFormat.r();
				}
				else
				{
					this.dateFormat.e(c.x());
					result = "";
				}
			}
			else if (c.d("EncryptionIV"))
			{
				if (c.J())
				{
					result = this.y();
				}
				else
				{
					this.d(c.x());
					result = "";
				}
			}
			else if (c.d("EncryptionKey"))
			{
				if (c.J())
				{
					result = this.f();
				}
				else
				{
					this.H(c.x());
					result = "";
				}
			}
			else if (c.d("IgnoreFileMaskCasing"))
			{
				if (c.J())
				{
					result = ignoreFileMaskCasing.ToString();
				}
				else
				{
					ignoreFileMaskCasing = c.s();
					result = "";
				}
			}
			else if (c.d("NewVersionOnOverwrite"))
			{
				if (c.J())
				{
					result = (newVersionOnOverwrite ? "True" : "False");
				}
				else
				{
					newVersionOnOverwrite = c.s();
					result = "";
				}
			}
			else if (c.d("NormalizedFileName") && c.J())
			{
				if (serviceProvider != 3)
				{
					throw new EdiException(601, "NormalizedFileName can only be used with the GoogleDrive provider.");
				}
				int index = c.V();
				// The index is checked against the list from the most recent listing, so the value
				// changes once another listing runs.
				if (index >= 0 && index < directoryEntries.Count)
				{
					result = ((qWk)directoryEntries[index]).u();
				}
				else
				{
					result = "";
				}
			}
			else if (c.d("RecursiveDirList"))
			{
				if (c.J())
				{
					result = recursiveDirList.ToString();
				}
				else
				{
					recursiveDirList = c.s();
					result = "";
				}
			}
			else if (c.d("CopyFile") && !c.J())
			{
				this.kH(c.x());
				result = "";
			}
			else
			{
				// Any other property goes to the active client. A missing client is created here
				// exactly as PrepareClient does, so a client built by a property call is reused by
				// the next action.
				switch (serviceProvider)
				{
				case 0:
				{
					if (ews == null)
					{
						// The callback adapter is built first and linked back to the client
						// afterwards, because the client needs the adapter in its constructor.
						qWF callbacks = new qWF(this);
						ews = new qqt(callbacks, q);
						callbacks.s(ews);
					}
					result = ews.ID(c);
					break;
				}
				case 6:
				{
					if (azureBlobClient == null)
					{
						qWo callbacks = new qWo(this);
						azureBlobClient = new qJJ(callbacks, q);
						callbacks.J(azureBlobClient);
					}
					result = azureBlobClient.ID(c);
					break;
				}
				case 11:
				{
					if (azureFileClient == null)
					{
						qWL callbacks = new qWL(this);
						azureFileClient = new qJR(callbacks, q);
						callbacks.i(azureFileClient);
					}
					result = azureFileClient.ID(c);
					break;
				}
				case 12:
				{
					if (backblazeClient == null)
					{
						qWg callbacks = new qWg(this);
						backblazeClient = new qJP(callbacks, q);
						callbacks.r(backblazeClient);
					}
					result = backblazeClient.ID(c);
					break;
				}
				case 1:
				{
					if (providerClient1 == null)
					{
						qWH callbacks = new qWH(this);
						providerClient1 = new qJF(callbacks, q);
						callbacks.y(providerClient1);
					}
					result = providerClient1.ID(c);
					break;
				}
				case 8:
				{
					if (eww == null)
					{
						qWN callbacks = new qWN(this);
						eww = new qRt(callbacks, q);
						callbacks.s(eww);
					}
					result = eww.ID(c);
					break;
				}
				case 2:
				{
					if (providerClient2 == null)
					{
						qWA callbacks = new qWA(this);
						providerClient2 = new qJL(callbacks, q, this);
						callbacks.G(providerClient2);
					}
					result = providerClient2.ID(c);
					break;
				}
				case 3:
				{
					if (googleDriveClient == null)
					{
						qWB callbacks = new qWB(this);
						googleDriveClient = new qJH(callbacks, q, this);
						callbacks.d(googleDriveClient);
					}
					result = googleDriveClient.ID(c);
					break;
				}
				case 9:
				{
					if (ewy == null)
					{
						qWu callbacks = new qWu(this);
						ewy = new qJN(callbacks, q, this);
						callbacks.s(ewy);
					}
					result = ewy.ID(c);
					break;
				}
				case 10:
				{
					if (providerClient10 == null)
					{
						qWV callbacks = new qWV(this);
						providerClient10 = new qJA(callbacks, q, this);
						callbacks.G(providerClient10);
					}
					result = providerClient10.ID(c);
					break;
				}
				case 13:
				{
					if (ewz == null)
					{
						qWZ callbacks = new qWZ(this);
						ewz = new qJB(callbacks, q, this);
						callbacks.s(ewz);
					}
					result = ewz.ID(c);
					break;
				}
				case 14:
				{
					if (exa == null)
					{
						qJd callbacks = new qJd(this);
						exa = new qJu(callbacks, q, this);
						callbacks.s(exa);
					}
					result = exa.ID(c);
					break;
				}
				case 4:
				{
					if (resourceSession == null)
					{
						qJt callbacks = new qJt(this);
						resourceSession = new ResourceIndexSession(callbacks, q, this);
						callbacks.i(resourceSession);
					}
					result = resourceSession.ID(c);
					break;
				}
				case 7:
				{
					if (exb == null)
					{
						qJW callbacks = new qJW(this);
						exb = new qRA(callbacks, q);
						callbacks.s(exb);
					}
					result = exb.ID(c);
					break;
				}
				// Codes without a case here, such as 5, go to the base class.
				default:
					result = base.ID(c);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Forwards XP to the active client, but only if that client already exists. Nothing is
		/// created here, and unknown codes do nothing.
		/// </summary>
		public override void XP()
		{
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				bool flag = ews != null;
				if (flag)
				{
					ews.XP();
				}
				break;
			}
			case 6:
			{
				bool flag = azureBlobClient != null;
				if (flag)
				{
					azureBlobClient.XP();
				}
				break;
			}
			case 11:
			{
				bool flag = azureFileClient != null;
				if (flag)
				{
					azureFileClient.XP();
				}
				break;
			}
			case 12:
			{
				bool flag = backblazeClient != null;
				if (flag)
				{
					backblazeClient.XP();
				}
				break;
			}
			case 1:
			{
				bool flag = providerClient1 != null;
				if (flag)
				{
					providerClient1.XP();
				}
				break;
			}
			case 8:
			{
				bool flag = eww != null;
				if (flag)
				{
					eww.XP();
				}
				break;
			}
			case 2:
			{
				bool flag = providerClient2 != null;
				if (flag)
				{
					providerClient2.XP();
				}
				break;
			}
			case 3:
			{
				bool flag = googleDriveClient != null;
				if (flag)
				{
					googleDriveClient.XP();
				}
				break;
			}
			case 9:
			{
				bool flag = ewy != null;
				if (flag)
				{
					ewy.XP();
				}
				break;
			}
			case 10:
			{
				bool flag = providerClient10 != null;
				if (flag)
				{
					providerClient10.XP();
				}
				break;
			}
			case 13:
			{
				bool flag = ewz != null;
				if (flag)
				{
					ewz.XP();
				}
				break;
			}
			case 14:
			{
				bool flag = exa != null;
				if (flag)
				{
					exa.XP();
				}
				break;
			}
			case 4:
			{
				bool flag = resourceSession != null;
				if (flag)
				{
					resourceSession.XP();
				}
				break;
			}
			case 7:
			{
				bool flag = exb != null;
				if (flag)
				{
					exb.XP();
				}
				break;
			}
			}
		}

		/// <summary>
		/// Runs the copy action with c as the target. It does the same as writing the CopyFile
		/// property.
		/// </summary>
		public void kH(string c)
		{
			this.RunAction(8, c);
		}

		/// <summary>
		/// Action codes: 1 make directory, 2 remove directory, 3 upload, 4 download, 5 rename, 6
		/// delete, 7 list, 8 copy. The busy check comes before currentAction is set, so a second
		/// call during an action throws 143 and leaves the first action intact.
		/// </summary>
		private void RunAction(int c, string z)
		{
			this.EnsureIdle();
			this.currentAction = c;
			try
			{
				// PrepareClient sits inside the try, so an unsupported provider (601) still resets
				// currentAction to 0.
				this.PrepareClient();
				switch (this.currentAction)
				{
				case 6:
					this.DeleteFile(z);
					break;
				case 4:
					this.Download();
					break;
				case 7:
					this.ListDirectory();
					break;
				case 1:
					this.MakeDirectory(z);
					break;
				case 2:
					this.RemoveDirectory(z);
					break;
				case 5:
					this.RenameFile(z);
					break;
				case 3:
					this.Upload();
					break;
				case 8:
					this.CopyFile(z);
					break;
				}
			}
			finally
			{
				// Because of finally, a failure in any operation leaves the context idle rather
				// than stuck in a busy state.
				this.currentAction = 0;
			}
		}

		/// <summary>
		/// Builds the active client if needed and pushes every setting into it. Because this runs
		/// at the start of each action, changes made between actions take effect on the next one.
		/// All cases use the same order: firewall and transport, certificates and security mode,
		/// account values, timeout, encryption values, overwrite, local host and file, offset, and
		/// finally IR(Xn()).
		/// </summary>
		private void PrepareClient()
		{
			switch (serviceProvider)
			{
			case 0:
			{
				bool flag = ews == null;
				if (flag)
				{
					qWF callbacks = new qWF(this);
					ews = new qqt(callbacks, q);
					callbacks.s(ews);
				}
				// The firewall goes in first. ApplyFirewall may disconnect an existing connection
				// when the firewall changed.
				this.ApplyFirewall(ews);
				ews.NC(transportSettings);
				ews.uv(clientCertificate);
				ews.Iv(serverCertificate);
				ews.uK(securityMode);
				// EN() is read only after both certificates and the security mode are set on the
				// client.
				negotiatedCertificate = ews.EN();
				ews.u(accountState.ReadPrimary());
				ews.us(accountState.ReadEighth());
				ews.V(timeout);
				ews.f(encryptionPassword.r());
				ews.G(encryptionIV.r());
				((SyncHelper)ews).J(encryptionKey.r());
				ews.b(overwrite);
				this.ApplyLocalHost(ews);
				ews.s(localFile);
				ews.O(startByte);
				ews.IR(Xn());
				break;
			}
			case 6:
			{
				bool flag = azureBlobClient == null;
				if (flag)
				{
					qWo callbacks = new qWo(this);
					azureBlobClient = new qJJ(callbacks, q);
					callbacks.J(azureBlobClient);
				}
				this.ApplyFirewall(azureBlobClient);
				azureBlobClient.NC(transportSettings);
				azureBlobClient.uv(clientCertificate);
				azureBlobClient.Iv(serverCertificate);
				azureBlobClient.uK(securityMode);
				negotiatedCertificate = azureBlobClient.EN();
				((qqW)azureBlobClient).J(accountState.ReadPrimary());
				// Provider 6 gets a second account value through V, and then V(timeout) right
				// after it.
				azureBlobClient.V(accountState.ReadSecondary());
				azureBlobClient.V(timeout);
				azureBlobClient.f(encryptionPassword.r());
				((SyncHelper)azureBlobClient).G(encryptionIV.r());
				((SyncHelper)azureBlobClient).J(encryptionKey.r());
				((SyncHelper)azureBlobClient).b(overwrite);
				this.ApplyLocalHost(azureBlobClient);
				azureBlobClient.s(localFile);
				azureBlobClient.x("");
				azureBlobClient.O(startByte);
				azureBlobClient.IR(Xn());
				break;
			}
			case 11:
			{
				bool flag = azureFileClient == null;
				if (flag)
				{
					qWL callbacks = new qWL(this);
					azureFileClient = new qJR(callbacks, q);
					callbacks.i(azureFileClient);
				}
				this.ApplyFirewall(azureFileClient);
				azureFileClient.NC(transportSettings);
				azureFileClient.uv(clientCertificate);
				azureFileClient.Iv(serverCertificate);
				azureFileClient.uK(securityMode);
				negotiatedCertificate = azureFileClient.EN();
				azureFileClient.J(accountState.ReadPrimary());
				((qqo)azureFileClient).C(accountState.ReadSecondary());
				azureFileClient.V(timeout);
				azureFileClient.f(encryptionPassword.r());
				((SyncHelper)azureFileClient).G(encryptionIV.r());
				((SyncHelper)azureFileClient).J(encryptionKey.r());
				azureFileClient.b(overwrite);
				this.ApplyLocalHost(azureFileClient);
				azureFileClient.s(localFile);
				azureFileClient.O(startByte);
				azureFileClient.IR(Xn());
				break;
			}
			case 12:
			{
				bool flag = backblazeClient == null;
				if (flag)
				{
					qWg callbacks = new qWg(this);
					backblazeClient = new qJP(callbacks, q);
					callbacks.r(backblazeClient);
				}
				this.ApplyFirewall(backblazeClient);
				backblazeClient.NC(transportSettings);
				backblazeClient.uv(clientCertificate);
				backblazeClient.Iv(serverCertificate);
				backblazeClient.uK(securityMode);
				negotiatedCertificate = backblazeClient.EN();
				// Provider 12 reads the tertiary and quaternary values, not the primary one used
				// by most other providers.
				backblazeClient.s(accountState.ReadQuaternary());
				backblazeClient.A(accountState.ReadTertiary());
				backblazeClient.V(timeout);
				((SyncHelper)backblazeClient).f(encryptionPassword.r());
				backblazeClient.G(encryptionIV.r());
				backblazeClient.J(encryptionKey.r());
				backblazeClient.b(overwrite);
				backblazeClient.s(localFile);
				this.ApplyLocalHost(backblazeClient);
				backblazeClient.O(startByte);
				backblazeClient.IR(Xn());
				break;
			}
			case 1:
			{
				bool flag = providerClient1 == null;
				if (flag)
				{
					qWH callbacks = new qWH(this);
					providerClient1 = new qJF(callbacks, q);
					callbacks.y(providerClient1);
				}
				this.ApplyFirewall(providerClient1);
				providerClient1.NC(transportSettings);
				providerClient1.uv(clientCertificate);
				providerClient1.Iv(serverCertificate);
				providerClient1.uK(securityMode);
				negotiatedCertificate = providerClient1.EN();
				providerClient1.XP(authorization.r());
				providerClient1.V(timeout);
				((SyncHelper)providerClient1).f(encryptionPassword.r());
				((SyncHelper)providerClient1).G(encryptionIV.r());
				((SyncHelper)providerClient1).J(encryptionKey.r());
				providerClient1.b(overwrite);
				providerClient1.s(localFile);
				this.ApplyLocalHost(providerClient1);
				providerClient1.O(startByte);
				providerClient1.IR(Xn());
				break;
			}
			case 8:
			{
				bool flag = eww == null;
				if (flag)
				{
					qWN callbacks = new qWN(this);
					eww = new qRt(callbacks, q);
					callbacks.s(eww);
				}
				this.ApplyFirewall(eww);
				eww.NC(transportSettings);
				eww.uv(clientCertificate);
				eww.Iv(serverCertificate);
				eww.uK(securityMode);
				negotiatedCertificate = eww.EN();
				eww.u(accountState.ReadPrimary());
				eww.us(accountState.ReadEighth());
				eww.V(timeout);
				eww.f(encryptionPassword.r());
				eww.G(encryptionIV.r());
				((SyncHelper)eww).J(encryptionKey.r());
				eww.b(overwrite);
				this.ApplyLocalHost(eww);
				eww.s(localFile);
				eww.O(startByte);
				eww.IR(Xn());
				break;
			}
			case 2:
			{
				bool flag = providerClient2 == null;
				if (flag)
				{
					qWA callbacks = new qWA(this);
					providerClient2 = new qJL(callbacks, q, this);
					callbacks.G(providerClient2);
				}
				this.ApplyFirewall(providerClient2);
				providerClient2.NC(transportSettings);
				providerClient2.uv(clientCertificate);
				providerClient2.Iv(serverCertificate);
				providerClient2.uK(securityMode);
				negotiatedCertificate = providerClient2.EN();
				providerClient2.XP(authorization.r());
				providerClient2.V(timeout);
				((SyncHelper)providerClient2).f(encryptionPassword.r());
				providerClient2.G(encryptionIV.r());
				providerClient2.J(encryptionKey.r());
				providerClient2.s(localFile);
				this.ApplyLocalHost(providerClient2);
				providerClient2.b(overwrite);
				((SyncHelper)providerClient2).O(startByte);
				providerClient2.IR(Xn());
				break;
			}
			case 3:
			{
				bool flag = googleDriveClient == null;
				if (flag)
				{
					qWB callbacks = new qWB(this);
					googleDriveClient = new qJH(callbacks, q, this);
					callbacks.d(googleDriveClient);
				}
				this.ApplyFirewall(googleDriveClient);
				googleDriveClient.NC(transportSettings);
				googleDriveClient.uv(clientCertificate);
				googleDriveClient.Iv(serverCertificate);
				googleDriveClient.uK(securityMode);
				negotiatedCertificate = googleDriveClient.EN();
				googleDriveClient.XP(authorization.r());
				googleDriveClient.V(timeout);
				((SyncHelper)googleDriveClient).f(encryptionPassword.r());
				googleDriveClient.G(encryptionIV.r());
				((SyncHelper)googleDriveClient).J(encryptionKey.r());
				googleDriveClient.s(localFile);
				this.ApplyLocalHost(googleDriveClient);
				googleDriveClient.b(overwrite);
				googleDriveClient.O(startByte);
				googleDriveClient.IR(Xn());
				break;
			}
			case 9:
			{
				bool flag = ewy == null;
				if (flag)
				{
					qWu callbacks = new qWu(this);
					ewy = new qJN(callbacks, q, this);
					callbacks.s(ewy);
				}
				this.ApplyFirewall(ewy);
				ewy.NC(transportSettings);
				ewy.uv(clientCertificate);
				ewy.Iv(serverCertificate);
				ewy.uK(securityMode);
				negotiatedCertificate = ewy.EN();
				ewy.u(accountState.ReadPrimary());
				ewy.XP(authorization.r());
				ewy.us(accountState.ReadEighth());
				ewy.V(timeout);
				ewy.f(encryptionPassword.r());
				ewy.G(encryptionIV.r());
				((SyncHelper)ewy).J(encryptionKey.r());
				ewy.b(overwrite);
				this.ApplyLocalHost(ewy);
				ewy.s(localFile);
				// Provider 9 also receives the seventh account value, through uh.
				ewy.uh(accountState.ReadSeventh());
				ewy.O(startByte);
				ewy.IR(Xn());
				break;
			}
			case 10:
			{
				bool flag = providerClient10 == null;
				if (flag)
				{
					qWV callbacks = new qWV(this);
					providerClient10 = new qJA(callbacks, q, this);
					callbacks.G(providerClient10);
				}
				this.ApplyFirewall(providerClient10);
				providerClient10.NC(transportSettings);
				providerClient10.uv(clientCertificate);
				providerClient10.Iv(serverCertificate);
				providerClient10.uK(securityMode);
				negotiatedCertificate = providerClient10.EN();
				// Provider 10 takes the counter plus the sixth, extra and ninth values, along with
				// authorization passed through O.
				providerClient10.y(accountState.GetCounter());
				providerClient10.O(authorization.r());
				providerClient10.V(timeout);
				((SyncHelper)providerClient10).f(encryptionPassword.r());
				((SyncHelper)providerClient10).G(encryptionIV.r());
				providerClient10.J(encryptionKey.r());
				providerClient10.b(overwrite);
				this.ApplyLocalHost(providerClient10);
				providerClient10.s(localFile);
				((qJi)providerClient10).r(accountState.ReadSixth());
				providerClient10.O(startByte);
				((qJi)providerClient10).l(accountState.ReadExtra());
				providerClient10.f(accountState.ReadNinth());
				providerClient10.IR(Xn());
				break;
			}
			case 13:
			{
				bool flag = ewz == null;
				if (flag)
				{
					qWZ callbacks = new qWZ(this);
					ewz = new qJB(callbacks, q, this);
					callbacks.s(ewz);
				}
				this.ApplyFirewall(ewz);
				ewz.NC(transportSettings);
				ewz.uv(clientCertificate);
				ewz.Iv(serverCertificate);
				ewz.uK(securityMode);
				negotiatedCertificate = ewz.EN();
				ewz.u(accountState.ReadPrimary());
				ewz.us(accountState.ReadEighth());
				ewz.V(timeout);
				ewz.f(encryptionPassword.r());
				((SyncHelper)ewz).G(encryptionIV.r());
				((SyncHelper)ewz).J(encryptionKey.r());
				ewz.b(overwrite);
				this.ApplyLocalHost(ewz);
				ewz.s(localFile);
				ewz.O(startByte);
				ewz.IR(Xn());
				break;
			}
			case 14:
			{
				bool flag = exa == null;
				if (flag)
				{
					qJd callbacks = new qJd(this);
					exa = new qJu(callbacks, q, this);
					callbacks.s(exa);
				}
				this.ApplyFirewall(exa);
				exa.NC(transportSettings);
				exa.uv(clientCertificate);
				exa.Iv(serverCertificate);
				exa.uK(securityMode);
				negotiatedCertificate = exa.EN();
				((qtZ<WtW, WtR, WtP>)exa).u(accountState.ReadPrimary());
				exa.us(accountState.ReadEighth());
				exa.V(timeout);
				exa.f(encryptionPassword.r());
				exa.G(encryptionIV.r());
				((SyncHelper)exa).J(encryptionKey.r());
				exa.b(overwrite);
				this.ApplyLocalHost(exa);
				exa.s(localFile);
				exa.O(startByte);
				exa.IR(Xn());
				break;
			}
			case 4:
			{
				bool flag = resourceSession == null;
				if (flag)
				{
					qJt callbacks = new qJt(this);
					resourceSession = new ResourceIndexSession(callbacks, q, this);
					callbacks.i(resourceSession);
				}
				this.ApplyFirewall(resourceSession);
				resourceSession.NC(transportSettings);
				resourceSession.uv(clientCertificate);
				resourceSession.Iv(serverCertificate);
				resourceSession.uK(securityMode);
				negotiatedCertificate = resourceSession.EN();
				resourceSession.XP(authorization.r());
				resourceSession.V(timeout);
				((SyncHelper)resourceSession).f(encryptionPassword.r());
				((SyncHelper)resourceSession).G(encryptionIV.r());
				((SyncHelper)resourceSession).J(encryptionKey.r());
				resourceSession.s(localFile);
				this.ApplyLocalHost(resourceSession);
				((SyncHelper)resourceSession).b(overwrite);
				resourceSession.O(startByte);
				resourceSession.IR(Xn());
				break;
			}
			case 7:
			{
				bool flag = exb == null;
				if (flag)
				{
					qJW callbacks = new qJW(this);
					exb = new qRA(callbacks, q);
					callbacks.s(exb);
				}
				this.ApplyFirewall(exb);
				exb.NC(transportSettings);
				exb.uv(clientCertificate);
				exb.Iv(serverCertificate);
				exb.uK(securityMode);
				negotiatedCertificate = exb.EN();
				exb.u(accountState.ReadPrimary());
				exb.us(accountState.ReadEighth());
				exb.V(timeout);
				exb.f(encryptionPassword.r());
				exb.G(encryptionIV.r());
				((SyncHelper)exb).J(encryptionKey.r());
				exb.b(overwrite);
				this.ApplyLocalHost(exb);
				exb.s(localFile);
				exb.O(startByte);
				exb.IR(Xn());
				break;
			}
			// Codes 5 and any number outside the cases stop the action here, before any operation
			// method runs.
			default:
				throw new EdiException(601, "The specified ServiceProvider is not supported.");
			}
		}

		/// <summary>
		/// Calls l on the client's current firewall value with firewall.b(), then applies firewall
		/// through CL only when the two still differ. Error 211 from CL leads to a log event
		/// through DP, BR and one more CL. The second attempt is outside the try, so its error
		/// propagates.
		/// </summary>
		private void ApplyFirewall(SenderBase c)
		{
			c.jO().l(firewall.b());
			bool flag = c.jO().Equals(firewall);
			if (!flag)
			{
				try
				{
					c.CL(firewall);
				}
				catch (EdiException ex)
				{
					// 211 is the only code that triggers the BR-and-retry sequence.
					flag = (ex.J() == 211);
					if (flag)
					{
						this.DP(1, "Firewall changed, disconnect the current connection", "Info");
						c.BR();
						c.CL(firewall);
					}
				}
			}
		}

		/// <summary>
		/// Works like ApplyFirewall, but for the local host: the client's n value is compared with
		/// localHost, and only a mismatch calls IF, with the same 211 handling.
		/// </summary>
		private void ApplyLocalHost(SenderBase c)
		{
			bool flag = ((qtS)c).n.Equals(localHost.r());
			if (!flag)
			{
				try
				{
					c.IF(localHost.r());
				}
				catch (EdiException ex)
				{
					flag = (ex.J() == 211);
					if (flag)
					{
						this.DP(1, "LocalHost changed, disconnect the current connection", "Info");
						c.BR();
						c.IF(localHost.r());
					}
				}
			}
		}

		/// <summary>
		/// The argument is resolved against remotePath. Providers 0, 7 and 8 then split the result
		/// into bucket and key, require a bucket (604 otherwise), select the bucket and delete the
		/// key.
		/// </summary>
		private void DeleteFile(string c)
		{
			Slot path = new Slot();
			this.ResolvePath(c, remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				// With the flag true, the split separates the first path part (bucket) from the
				// rest (key).
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				ews.A(bucket.r());
				ews.ue(key.r());
				break;
			}
			case 6:
				azureBlobClient.i(path.r());
				break;
			case 11:
				azureFileClient.H(path.r());
				break;
			case 12:
				backblazeClient.i(path.r());
				break;
			case 1:
				providerClient1.J(path.r());
				break;
			case 8:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				eww.A(bucket.r());
				eww.ue(key.r());
				break;
			}
			case 2:
				providerClient2.O(path.r());
				break;
			case 3:
				googleDriveClient.d(path.r());
				break;
			case 9:
				ewy.O(path.r());
				break;
			case 10:
				providerClient10.K(path.r());
				break;
			case 13:
				ewz.i(path.r());
				break;
			case 14:
				exa.J(path.r());
				break;
			case 4:
				resourceSession.Disconnect(path.r());
				break;
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				exb.A(bucket.r());
				exb.ue(key.r());
				break;
			}
			}
		}

		/// <summary>
		/// Downloads remoteFile, resolved against remotePath. Checks in order: remote file given
		/// (604), some destination present (611), no clobbering of an existing file (608), and, for
		/// a resumed transfer, a file to resume (611).
		/// </summary>
		private void Download()
		{
			Slot path = new Slot();
			bool flag = remoteFile.M() == 0;
			if (flag)
			{
				throw new EdiException(604, "Please specify a remote file for download.");
			}
			// Any one of three destinations is enough: transfer events only, a local file name, or
			// downloadStream.
			flag = (this.allowTransferEventOnly || localFile.u() != 0 || downloadStream != null);
			if (!flag)
			{
				throw new EdiException(611, "Please specify a local file for download");
			}
			// Example: startByte 0, localFile set to a file that exists, overwrite false, gives
			// 608. With any startByte other than 0 the existing file is accepted.
			flag = (startByte != 0L || localFile.u() <= 0 || !this.LocalFileExists(localFile) || overwrite);
			if (!flag)
			{
				throw new EdiException(608, "LocalFile already exists and Overwrite is False.");
			}
			// Example: startByte 100 with the local file missing gives 611, unless any encryption
			// password, key or IV is set, in which case this check is skipped.
			flag = (startByte <= 0L || encryptionPassword.M() != 0 || encryptionKey.M() != 0 || encryptionIV.M() != 0 || this.LocalFileExists(localFile));
			if (!flag)
			{
				throw new EdiException(611, "Local file does not exist and StartByte > 0.");
			}
			// remoteFile "a.txt" under remotePath "/docs" resolves to "/docs/a.txt".
			this.ResolvePath(remoteFile.r(), remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				// The download stream is set before the request in every provider branch. A null
				// stream is passed through as null.
				ews.M(downloadStream);
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				ews.A(bucket.r());
				ews.ub(key.r());
				break;
			}
			case 6:
				azureBlobClient.M(downloadStream);
				azureBlobClient.M(path.r());
				break;
			case 11:
				azureFileClient.M(downloadStream);
				azureFileClient.C(path.r());
				break;
			case 12:
				backblazeClient.M(downloadStream);
				backblazeClient.C(path.r());
				break;
			case 1:
				providerClient1.M(downloadStream);
				providerClient1.V(path.r());
				break;
			case 8:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				eww.M(downloadStream);
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				eww.A(bucket.r());
				eww.ub(key.r());
				break;
			}
			case 2:
				providerClient2.M(downloadStream);
				providerClient2.T(path.r());
				break;
			case 3:
				googleDriveClient.M(downloadStream);
				googleDriveClient.l(path.r());
				break;
			case 9:
				ewy.M(downloadStream);
				ewy.b(path.r());
				break;
			case 10:
				providerClient10.M(downloadStream);
				providerClient10.N(path.r());
				break;
			case 13:
				ewz.M(downloadStream);
				ewz.M(path.r());
				break;
			case 14:
				exa.M(downloadStream);
				exa.s(path.r());
				break;
			case 4:
				resourceSession.M(downloadStream);
				resourceSession.CommitPending(path.r());
				break;
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				exb.M(downloadStream);
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				exb.A(bucket.r());
				exb.ub(key.r());
				break;
			}
			}
		}

		/// <summary>
		/// Lists remotePath itself and takes no argument. The entries arrive through the callback
		/// J, which uses remoteFile as the name mask.
		/// </summary>
		private void ListDirectory()
		{
			Slot path = new Slot();
			// Cleared first, so entries from an earlier listing never mix with the new ones.
			directoryEntries.Clear();
			path.u(remotePath.r());
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot prefix = new Slot();
				SyncHelper.i(path.r(), bucket, prefix, true);
				// When the path has no bucket part (root), the ue() overload with no argument is
				// called, and no prefix or recursion settings are applied.
				bool flag = bucket.M() == 0;
				if (flag)
				{
					ews.ue();
					break;
				}
				ews.A(bucket.r());
				// A non-recursive listing passes "/" to K. A recursive listing leaves K as the
				// finally block last set it.
				flag = !recursiveDirList;
				if (flag)
				{
					ews.K("/");
				}
				// A non-empty prefix gets a trailing "/" if it has none, so "docs" is sent as
				// "docs/", and uA(true) is set with it.
				flag = (prefix.M() > 0);
				if (flag)
				{
					flag = !prefix.uh("/");
					if (flag)
					{
						prefix.u("/");
					}
					ews.i(prefix.r());
					ews.uA(true);
				}
				try
				{
					// ub is called at least once and then repeated while T of K() is positive.
					do
					{
						ews.ub();
					}
					while (T(ews.K()) > 0);
				}
				finally
				{
					// The finally block clears the prefix, the uA flag and K, so a later operation
					// on the same client does not inherit them, even after a failure.
					ews.i("");
					ews.uA(false);
					ews.K("");
				}
				break;
			}
			case 6:
				azureBlobClient.V(path.r(), recursiveDirList);
				break;
			case 11:
				azureFileClient.w(path.r());
				break;
			case 12:
				backblazeClient.s(path.r(), recursiveDirList);
				break;
			case 1:
				providerClient1.C(path.r());
				break;
			case 8:
			{
				Slot bucket = new Slot();
				Slot prefix = new Slot();
				SyncHelper.i(path.r(), bucket, prefix, true);
				bool flag = bucket.M() == 0;
				if (flag)
				{
					eww.ue();
					break;
				}
				eww.A(bucket.r());
				flag = !recursiveDirList;
				if (flag)
				{
					eww.K("/");
				}
				flag = (prefix.M() > 0);
				if (flag)
				{
					flag = !prefix.uh("/");
					if (flag)
					{
						prefix.u("/");
					}
					eww.i(prefix.r());
					eww.uA(true);
				}
				try
				{
					do
					{
						eww.ub();
					}
					while (T(eww.K()) > 0);
				}
				finally
				{
					eww.i("");
					eww.uA(false);
					eww.K("");
				}
				break;
			}
			case 2:
				providerClient2.w(path.r());
				break;
			case 3:
				googleDriveClient.J(path.r());
				break;
			case 9:
				ewy.x(path.r(), recursiveDirList);
				break;
			case 10:
				providerClient10.l(path.r());
				break;
			case 13:
				ewz.O(path.r(), recursiveDirList);
				break;
			case 14:
				exa.u(path.r(), recursiveDirList);
				break;
			case 4:
				resourceSession.DrainAll(path.r());
				break;
			case 7:
			{
				Slot bucket = new Slot();
				Slot prefix = new Slot();
				SyncHelper.i(path.r(), bucket, prefix, true);
				bool flag = bucket.M() == 0;
				if (flag)
				{
					exb.ue();
					break;
				}
				exb.A(bucket.r());
				flag = !recursiveDirList;
				if (flag)
				{
					exb.K("/");
				}
				flag = (prefix.M() > 0);
				if (flag)
				{
					flag = !prefix.uh("/");
					if (flag)
					{
						prefix.u("/");
					}
					exb.i(prefix.r());
					exb.uA(true);
				}
				try
				{
					do
					{
						exb.ub();
					}
					while (T(exb.K()) > 0);
				}
				finally
				{
					exb.i("");
					exb.uA(false);
					exb.K("");
				}
				break;
			}
			}
		}

		/// <summary>
		/// Creates the directory named by the argument, resolved against remotePath. Providers 1, 3
		/// and 4 split the path into parent and name, with the flag false, and pass both to the
		/// client.
		/// </summary>
		private void MakeDirectory(string c)
		{
			Slot path = new Slot();
			this.ResolvePath(c, remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				ews.A(bucket.r());
				// For providers 0, 7 and 8, an empty key calls uy on the selected bucket.
				// Otherwise the key gets a trailing "/" and goes through up, the same call Upload
				// uses.
				bool flag = key.M() == 0;
				if (flag)
				{
					ews.uy();
				}
				else
				{
					flag = !key.uh("/");
					if (flag)
					{
						key.u("/");
					}
					ews.up(key.r());
				}
				break;
			}
			case 6:
				azureBlobClient.O(path.r());
				break;
			case 11:
				azureFileClient.b(path.r());
				break;
			case 12:
				backblazeClient.N(path.r());
				break;
			case 1:
			{
				Slot parent = new Slot();
				Slot name = new Slot();
				// With the flag false, the split yields a parent path and a final name instead of
				// a bucket and key.
				SyncHelper.i(path.r(), parent, name, false);
				providerClient1.e(parent.r(), name.r());
				break;
			}
			case 8:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				eww.A(bucket.r());
				bool flag = key.M() == 0;
				if (flag)
				{
					eww.uy();
				}
				else
				{
					flag = !key.uh("/");
					if (flag)
					{
						key.u("/");
					}
					eww.up(key.r());
				}
				break;
			}
			case 2:
				providerClient2.Q(path.r());
				break;
			case 3:
			{
				Slot parent = new Slot();
				Slot name = new Slot();
				SyncHelper.i(path.r(), parent, name, false);
				googleDriveClient.b(parent.r(), name.r());
				break;
			}
			case 9:
				ewy.V(path.r());
				break;
			case 10:
				providerClient10.i(path.r());
				break;
			case 13:
				ewz.O(path.r());
				break;
			case 14:
				exa.A(path.r());
				break;
			case 4:
			{
				Slot parent = new Slot();
				Slot name = new Slot();
				SyncHelper.i(path.r(), parent, name, false);
				resourceSession.DisconnectWith(parent.r(), name.r());
				break;
			}
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				exb.A(bucket.r());
				bool flag = key.M() == 0;
				if (flag)
				{
					exb.uy();
				}
				else
				{
					flag = !key.uh("/");
					if (flag)
					{
						key.u("/");
					}
					exb.up(key.r());
				}
				break;
			}
			}
			// remoteFile is left holding the resolved path of the new directory. A following
			// Download, Upload, Rename or Copy that does not set remoteFile again will use this
			// path.
			remoteFile.e(path.r());
		}

		/// <summary>
		/// Removes the directory named by the argument, resolved against remotePath. Each client
		/// except those for providers 0, 7 and 8 gets the resolved path in a single call.
		/// </summary>
		private void RemoveDirectory(string c)
		{
			Slot path = new Slot();
			this.ResolvePath(c, remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				ews.A(bucket.r());
				// An empty key removes the whole bucket. For providers 0, 7 and 8 each object in the
				// list is deleted first.
				bool flag = key.M() == 0;
				if (flag)
				{
					ews.ub();
					for (int num2 = 0; num2 < ews.Q().Count; num2++)
					{
						ews.ue(((WtR)ews.Q()[num2]).J());
					}
					ews.uF();
				}
				else
				{
					// A non-empty key gets a trailing "/", so "docs" is deleted as "docs/".
					flag = !key.uh("/");
					if (flag)
					{
						key.u("/");
					}
					ews.ue(key.r());
				}
				break;
			}
			case 6:
				azureBlobClient.G(path.r());
				break;
			case 11:
				azureFileClient.G(path.r());
				break;
			case 12:
				backblazeClient.p(path.r());
				break;
			case 1:
				providerClient1.l(path.r());
				break;
			case 8:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				eww.A(bucket.r());
				bool flag = key.M() == 0;
				if (flag)
				{
					eww.ub();
					for (int num3 = 0; num3 < eww.Q().Count; num3++)
					{
						eww.ue(((WtR)eww.Q()[num3]).J());
					}
					eww.uF();
				}
				else
				{
					flag = !key.uh("/");
					if (flag)
					{
						key.u("/");
					}
					eww.ue(key.r());
				}
				break;
			}
			case 2:
				providerClient2.M(path.r());
				break;
			case 3:
				googleDriveClient.s(path.r());
				break;
			case 9:
				ewy.i(path.r());
				break;
			case 10:
				providerClient10.Q(path.r());
				break;
			case 13:
				ewz.G(path.r());
				break;
			case 14:
				exa.y(path.r());
				break;
			case 4:
				resourceSession.Close(path.r());
				break;
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				exb.A(bucket.r());
				bool flag = key.M() == 0;
				if (flag)
				{
					exb.ub();
					for (int num4 = 0; num4 < exb.Q().Count; num4++)
					{
						exb.ue(((WtR)exb.Q()[num4]).J());
					}
					exb.uF();
				}
				else
				{
					flag = !key.uh("/");
					if (flag)
					{
						key.u("/");
					}
					exb.ue(key.r());
				}
				break;
			}
			}
		}

		/// <summary>
		/// Renames remoteFile, resolved against remotePath, to the name c. c must pass the uF("/")
		/// check, so a value such as "sub/x.txt" is refused with 601, and c is passed to the client
		/// exactly as given.
		/// </summary>
		private void RenameFile(string c)
		{
			Slot path = new Slot();
			path.e(c);
			bool flag = remoteFile.M() == 0;
			if (flag)
			{
				throw new EdiException(604, "Please specify a remote file for rename.");
			}
			// The test runs on c before the path slot is cleared and reused for the source.
			flag = path.uF("/");
			if (flag)
			{
				throw new EdiException(601, "Renaming a file to a different path is not supported.");
			}
			// The same slot now holds the resolved source path, while c still holds the new name.
			path.i();
			this.ResolvePath(remoteFile.r(), remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			// Providers 0, 6, 11, 12 and 8 refuse renaming with 601, after the path checks above
			// have run.
			case 0:
				throw new EdiException(601, "RenameFile is not supported for AmazonS3.");
			case 6:
				throw new EdiException(601, "RenameFile is not supported for AzureBlob.");
			case 11:
				throw new EdiException(601, "RenameFile is not supported for AzureFile.");
			case 12:
				throw new EdiException(601, "RenameFile is not supported for BackblazeB2.");
			case 1:
				((SyncHelper)providerClient1).e().C();
				providerClient1.J(path.r(), c);
				break;
			case 8:
				throw new EdiException(601, "RenameFile is not supported for DigitalOcean.");
			case 2:
				((SyncHelper)providerClient2).e().C();
				providerClient2.J(path.r(), c);
				break;
			case 3:
				((SyncHelper)googleDriveClient).e().C();
				googleDriveClient.V(path.r(), c);
				break;
			case 9:
				ewy.y(path.r(), c);
				break;
			case 10:
				((SyncHelper)providerClient10).e().C();
				providerClient10.i(path.r(), c);
				break;
			case 13:
				ewz.y(path.r(), c);
				break;
			case 14:
				exa.C(path.r(), c);
				break;
			case 4:
				((SyncHelper)resourceSession).e().C();
				resourceSession.CommitWith(path.r(), c);
				break;
			// Provider 7 is the only bucket-style code with a rename: it selects the bucket and
			// calls Q with the key and the new name.
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				exb.A(bucket.r());
				exb.Q(key.r(), c);
				break;
			}
			}
		}

		/// <summary>
		/// Uploads the local file or uploadStream to remoteFile, resolved against remotePath. How
		/// an existing target is handled depends on the provider.
		/// </summary>
		private void Upload()
		{
			Slot path = new Slot();
			bool flag = remoteFile.M() == 0;
			if (flag)
			{
				throw new EdiException(604, "Please specify a remote file for upload.");
			}
			// A local file name or an upload stream is required, otherwise 611.
			flag = (localFile.u() != 0 || uploadStream != null);
			if (!flag)
			{
				throw new EdiException(611, "Please specify a local file for upload.");
			}
			this.ResolvePath(remoteFile.r(), remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				// Every branch sets the client offset to 0 before sending, so startByte, pushed by
				// PrepareClient, never shifts an upload.
				ews.O(0L);
				ews.A(bucket.r());
				// With overwrite false, providers 0, 7 and 8 probe the key with ug. An
				// EdiException is taken to mean the key is absent. A probe that succeeds means it
				// is present, which gives 608.
				flag = !overwrite;
				if (flag)
				{
					bool exists = false;
					try
					{
						// Only EdiException counts as absence. Any other exception type ends the
						// upload.
						ews.ug(key.r());
						exists = true;
					}
					catch (EdiException)
					{
					}
					if (exists)
					{
						throw new EdiException(608, "Item with the same name already exists.");
					}
				}
				ews.YU(uploadStream);
				ews.up(key.r());
				break;
			}
			case 6:
				azureBlobClient.YU(uploadStream);
				azureBlobClient.O(0L);
				azureBlobClient.J(path.r());
				break;
			case 11:
				azureFileClient.YU(uploadStream);
				azureFileClient.O(0L);
				azureFileClient.u(path.r());
				break;
			case 12:
				backblazeClient.YU(uploadStream);
				backblazeClient.O(0L);
				backblazeClient.A(path.r(), overwrite);
				break;
			case 1:
			{
				// Provider 1: an existing item with overwrite false gives 608. With overwrite
				// true, newVersionOnOverwrite chooses between a new version through s and deleting
				// the item before a fresh upload through i(parent, name).
				Slot parent = new Slot();
				Slot name = new Slot();
				bool newVersion = false;
				flag = providerClient1.y(path.r());
				if (flag)
				{
					if (!overwrite)
					{
						throw new EdiException(608, "Item with the same name already exists.");
					}
					// newVersion stays false whenever the item does not exist, so a first upload
					// always goes through the parent-and-name call.
					if (newVersionOnOverwrite)
					{
						newVersion = true;
					}
					else
					{
						providerClient1.J(path.r());
					}
				}
				providerClient1.YU(uploadStream);
				providerClient1.O(0L);
				if (newVersion)
				{
					providerClient1.s(path.r());
				}
				else
				{
					SyncHelper.i(path.r(), parent, name, false);
					providerClient1.i(parent.r(), name.r());
				}
				break;
			}
			case 8:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				eww.O(0L);
				eww.A(bucket.r());
				flag = !overwrite;
				if (flag)
				{
					bool exists = false;
					try
					{
						eww.ug(key.r());
						exists = true;
					}
					catch (EdiException)
					{
					}
					if (exists)
					{
						throw new EdiException(608, "Item with the same name already exists.");
					}
				}
				eww.YU(uploadStream);
				eww.up(key.r());
				break;
			}
			case 2:
				// Providers 2 and 10 check for the item through their own existence call and
				// refuse with 608 when it exists and overwrite is false.
				flag = (overwrite || !providerClient2.u(path.r()));
				if (!flag)
				{
					throw new EdiException(608, "Item with the same name already exists.");
				}
				providerClient2.YU(uploadStream);
				((SyncHelper)providerClient2).O(0L);
				providerClient2.l(path.r());
				break;
			case 3:
			{
				Slot parent = new Slot();
				Slot name = new Slot();
				// Provider 3 deletes an existing item before uploading when overwrite is true, and
				// refuses with 608 otherwise.
				flag = googleDriveClient.y(path.r());
				if (flag)
				{
					if (overwrite)
					{
						googleDriveClient.d(path.r());
					}
					else
					{
						throw new EdiException(608, "Item with the same name already exists.");
					}
				}
				googleDriveClient.YU(uploadStream);
				googleDriveClient.O(0L);
				SyncHelper.i(path.r(), parent, name, false);
				googleDriveClient.i(parent.r(), name.r());
				break;
			}
			case 9:
				// Providers 9, 12, 13 and 14 leave the existing-item decision to the client by
				// passing overwrite with the path.
				ewy.YU(uploadStream);
				ewy.O(0L);
				ewy.r(path.r(), overwrite);
				break;
			case 10:
				flag = (overwrite || !providerClient10.r(path.r()));
				if (!flag)
				{
					throw new EdiException(608, "Item with the same name already exists.");
				}
				providerClient10.YU(uploadStream);
				providerClient10.O(0L);
				providerClient10.M(path.r());
				break;
			case 13:
				ewz.YU(uploadStream);
				ewz.O(0L);
				ewz.r(path.r(), overwrite);
				break;
			case 14:
				exa.YU(uploadStream);
				exa.O(0L);
				exa.J(path.r(), overwrite);
				break;
			case 4:
			{
				Slot parent = new Slot();
				Slot name = new Slot();
				flag = (overwrite || !resourceSession.TryValidate(path.r()));
				if (!flag)
				{
					throw new EdiException(608, "Item with the same name already exists.");
				}
				resourceSession.YU(uploadStream);
				resourceSession.O(0L);
				SyncHelper.i(path.r(), parent, name, false);
				resourceSession.OpenWith(parent.r(), name.r());
				break;
			}
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				this.RequireRemotePath(bucket);
				exb.O(0L);
				exb.A(bucket.r());
				flag = !overwrite;
				if (flag)
				{
					bool exists = false;
					try
					{
						exb.ug(key.r());
						exists = true;
					}
					catch (EdiException)
					{
					}
					if (exists)
					{
						throw new EdiException(608, "Item with the same name already exists.");
					}
				}
				exb.YU(uploadStream);
				exb.up(key.r());
				break;
			}
			}
		}

		/// <summary>
		/// Copies remoteFile, resolved against remotePath, to the target c. c is not resolved
		/// against remotePath, so it must be a full path.
		/// </summary>
		private void CopyFile(string c)
		{
			Slot path = new Slot();
			path.e(c);
			bool flag = remoteFile.M() == 0;
			if (flag)
			{
				throw new EdiException(604, "Please specify a remote file for rename.");
			}
			path.i();
			this.ResolvePath(remoteFile.r(), remotePath.r(), path);
			int num = serviceProvider;
			switch (num)
			{
			case 0:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				Slot targetBucket = new Slot();
				Slot targetKey = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				// For providers 0, 7 and 8 both paths are split. Each must have a bucket part (604
				// otherwise), and the copy runs from the source bucket with the target bucket and
				// key.
				SyncHelper.i(c, targetBucket, targetKey, true);
				this.RequireRemotePath(targetBucket);
				this.RequireRemotePath(bucket);
				ews.A(bucket.r());
				ews.y(key.r(), targetBucket.r(), targetKey.r());
				break;
			}
			case 6:
				azureBlobClient.G(path.r(), c);
				break;
			case 11:
				azureFileClient.Q(path.r(), c);
				break;
			case 12:
				backblazeClient.y(path.r(), c);
				break;
			case 1:
				((SyncHelper)providerClient1).e().C();
				providerClient1.d(path.r(), c);
				break;
			case 8:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				Slot targetBucket = new Slot();
				Slot targetKey = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				SyncHelper.i(c, targetBucket, targetKey, true);
				this.RequireRemotePath(targetBucket);
				this.RequireRemotePath(bucket);
				eww.A(bucket.r());
				eww.y(key.r(), targetBucket.r(), targetKey.r());
				break;
			}
			case 2:
				((SyncHelper)providerClient2).e().C();
				providerClient2.y(path.r(), c);
				break;
			case 3:
				((SyncHelper)googleDriveClient).e().C();
				googleDriveClient.N(path.r(), c);
				break;
			case 9:
				ewy.A(path.r(), c);
				break;
			case 10:
				((SyncHelper)providerClient10).e().C();
				providerClient10.A(path.r(), c);
				break;
			case 13:
				ewz.l(path.r(), c);
				break;
			case 14:
				exa.s(path.r(), c);
				break;
			case 4:
				((SyncHelper)resourceSession).e().C();
				resourceSession.SplitAndSync(path.r(), c);
				break;
			case 7:
			{
				Slot bucket = new Slot();
				Slot key = new Slot();
				Slot targetBucket = new Slot();
				Slot targetKey = new Slot();
				SyncHelper.i(path.r(), bucket, key, true);
				SyncHelper.i(c, targetBucket, targetKey, true);
				this.RequireRemotePath(bucket);
				this.RequireRemotePath(targetBucket);
				exb.A(bucket.r());
				exb.y(key.r(), targetBucket.r(), targetKey.r());
				break;
			}
			}
		}

		/// <summary>
		/// Throws 143 while currentAction is non-zero. kJ calls it too, so the directory cannot
		/// change during an action, not even from a listener callback.
		/// </summary>
		private void EnsureIdle()
		{
			bool flag = currentAction != 0;
			if (flag)
			{
				throw new EdiException(143, "Busy performing current action");
			}
		}

		/// <summary>
		/// Throws 604 when the bucket part is empty, as it is for a path at the root.
		/// </summary>
		private void RequireRemotePath(Slot c)
		{
			bool flag = c.M() == 0;
			if (flag)
			{
				throw new EdiException(604, "RemotePath must be specified.");
			}
		}

		/// <summary>
		/// Puts c into aa unchanged when it is empty or starts with "/". Otherwise aa becomes z,
		/// with a leading "/" added if z lacks one, then "/" and then c. Examples: "a.txt" with
		/// "/docs" gives "/docs/a.txt". "a.txt" with "" gives "/a.txt". "a.txt" with "docs" gives
		/// "/docs/a.txt".
		/// </summary>
		private void ResolvePath(string c, string z, Slot aa)
		{
			aa.e(c);
			bool flag = aa.M() <= 0;
			if (!flag)
			{
				// An absolute c returns right away, so remotePath is ignored for it.
				flag = !aa.uu("/");
				if (!flag)
				{
					return;
				}
				// aa is overwritten here, so the copy of c made above only served the two checks.
				aa.e(z);
				flag = (aa.M() > 0 && !aa.uu("/"));
				if (flag)
				{
					aa.e("/");
					aa.u(z);
				}
				aa.u("/");
				aa.u(c);
			}
		}

		/// <summary>
		/// Returns true only when the FileLocation built from c.J() reports that the file exists.
		/// </summary>
		private bool LocalFileExists(JoX c)
		{
			bool result = false;
			bool flag = new FileLocation(c.J()).e();
			if (flag)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Reformats a listing date into DateFormat. It does nothing when the value or the format
		/// is empty. The value is parsed by trying the ewj patterns.
		/// </summary>
		private void FormatDate(Slot c)
		{
			Slot format = new Slot();
			format.e(dateFormat.r());
			bool flag = c.M() > 0 && format.M() > 0;
			if (flag)
			{
				TimeFormatter time = new TimeFormatter(TimeFormatter.w(c.r(), ewj, true));
				flag = (serviceProvider != 1);
				if (flag)
				{
					// For every provider except 1, a value ending in "Z" also gets the offset from
					// time.u() applied through Q before formatting.
					flag = c.uh("Z");
					if (flag)
					{
						int offset = time.u();
						time.Q(offset);
					}
				}
				// The output always uses dateFormat as set, whichever ewj pattern matched the
				// input.
				c.e(time.V(dateFormat.r()));
			}
		}

		/// <summary>
		/// Passes the name, the mask from remoteFile and the casing flag to JoB.O, and returns its
		/// answer unchanged.
		/// </summary>
		private bool MatchesMask(Slot c, Slot z, bool aa)
		{
			bool result = JoB.O(c.r(), z.r(), aa);
			return result;
		}

		/// <summary>
		/// Splits c on z and keeps only non-empty pieces, so "/a//b/" yields [a, b]. aa is cleared
		/// first, so earlier contents never remain.
		/// </summary>
		private void SplitPath(string c, string z, QueryParameters aa)
		{
			aa.A();
			string[] array = EdiText.uJ(c, z);
			for (int num = 0; num < array.Length; num++)
			{
				// Empty pieces come from leading, trailing or doubled separators. Dropping them
				// keeps the segment list free of blank names.
				bool flag = array[num].Length > 0;
				if (flag)
				{
					aa.b(array[num]);
				}
			}
		}

		/// <summary>
		/// Listing-entry callback. It is ignored unless the current action is 7. A null name is
		/// matched as empty text, but the stored entry keeps the null.
		/// </summary>
		public void J(string c, bool z, long aa, string ab, string ac)
		{
			Slot name = new Slot();
			bool flag = c != null;
			if (flag)
			{
				name.e(c);
			}
			flag = (currentAction == 7);
			if (flag)
			{
				// An empty remoteFile accepts every entry. Otherwise the name must match it as a
				// mask, for example "*.csv" style, using ignoreFileMaskCasing.
				flag = (remoteFile.M() != 0 && !this.MatchesMask(name, remoteFile, ignoreFileMaskCasing));
				if (!flag)
				{
					Slot modified = new Slot();
					modified.e(ab);
					// The date is reformatted before it is stored, so directoryEntries and the
					// listener both get the DateFormat text.
					this.FormatDate(modified);
					ab = modified.r();
					qWk entry = new qWk(c, ab, z, aa, ac);
					directoryEntries.Add(entry);
					this.Wz(c, z, aa, ab);
				}
			}
		}

		/// <summary>
		/// These relay methods hand each client event to the matching method of this class: Jv to
		/// BY, p to R, V to DP, O to LY, H to Y, Jm to j, Jd to Bk, and C to Lk.
		/// </summary>
		public void Jv(int c)
		{
			this.BY(c);
		}

		public void p(int c, string z)
		{
			this.R(c, z);
		}

		public void V(int c, string z, string aa)
		{
			this.DP(c, z, aa);
		}

		public void O(int c, long z, long aa, int ab)
		{
			this.LY(c, z, aa, ab);
		}

		public void H(byte[] c, string z, string aa, string ab, bool[] ac)
		{
			this.Y(c, z, aa, ab, ac);
		}

		public void Jm(string c)
		{
			this.j(c);
		}

		public void Jd(int c)
		{
			this.Bk(c);
		}

		/// <summary>
		/// Transfer-data callback. When allowTransferEventOnly is true it first calls NF on the
		/// active client for the current provider, then forwards the event whatever the flag's
		/// value.
		/// </summary>
		public void C(int c, long z, int aa, byte[] ab)
		{
			bool flag = allowTransferEventOnly;
			if (flag)
			{
				int num = serviceProvider;
				switch (num)
				{
				case 0:
					ews.NF();
					break;
				case 6:
					azureBlobClient.NF();
					break;
				case 11:
					azureFileClient.NF();
					break;
				case 12:
					backblazeClient.NF();
					break;
				case 1:
					providerClient1.NF();
					break;
				case 8:
					eww.NF();
					break;
				case 2:
					providerClient2.NF();
					break;
				case 3:
					googleDriveClient.NF();
					break;
				case 9:
					ewy.NF();
					break;
				case 10:
					providerClient10.NF();
					break;
				case 13:
					ewz.NF();
					break;
				case 14:
					exa.NF();
					break;
				case 4:
					resourceSession.NF();
					break;
				case 7:
					exb.NF();
					break;
				}
			}
			// This forward runs for every provider code, including codes with no case above.
			this.Lk(c, z, aa, ab);
		}

		/// <summary>
		/// Each listener method from here on forwards only when a listener exists, and otherwise
		/// drops the event.
		/// </summary>
		public void Wz(string c, bool z, long aa, string ab)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.Wz(c, z, aa, ab);
			}
		}

		public void BY(int c)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.BY(c);
			}
		}

		public override void R(int c, string z)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.R(c, z);
			}
		}

		public void DP(int c, string z, string aa)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.DP(c, z, aa);
			}
		}

		public void LY(int c, long z, long aa, int ab)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.LY(c, z, aa, ab);
			}
		}

		public void Y(byte[] c, string z, string aa, string ab, bool[] ac)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.Y(c, z, aa, ab, ac);
			}
		}

		public void j(string c)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.j(c);
			}
		}

		public void Bk(int c)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.Bk(c);
			}
		}

		public void Lk(int c, long z, int aa, byte[] ab)
		{
			bool flag = listener != null;
			if (flag)
			{
				listener.Lk(c, z, aa, ab);
			}
		}

		/// <summary>
		/// Input patterns FormatDate tries when parsing listing dates. They include both "SSS" and
		/// "fff" spellings for fractions of a second, plus zone-suffixed and RFC-style weekday
		/// forms.
		/// </summary>
		public static string[] ewj = new string[]
		{
			"yyyy-MM-dd'T'HH:mm:ss.SSS'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.fff'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.SS'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.ff'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.S'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.f'Z'",
			"yyyy-MM-dd'T'HH:mm:ss'Z'",
			"yyyy-MM-dd'T'HH:mm:sszzzz",
			"yyyy-MM-dd HH:mm:ss",
			"yyyyMMdd HH:mm:ss",
			"E, dd MMM yyyy HH:mm:ss z",
			"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'"
		};
	}
}
