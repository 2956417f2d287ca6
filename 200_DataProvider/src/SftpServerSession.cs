/*
 * Implements the SFTP side of an SSH server on top of SecureShellServer. It keeps session-wide
 * settings: protocol version, end-of-line text, root directory and a date-format flag. GetSetting
 * reads and writes these, plus per-connection values on the SftpRequestHandler found by connection
 * id. CreateConnection copies the server-wide settings into each new handler. The SSH event
 * overrides accept or reject service, channel and subsystem requests. The Forward and Apply
 * methods pass file events to the optional ISessionCallbacks owner, whose answers come back
 * through one-element arrays.
 */
using System.Net.Sockets;

namespace DataProvider
{
	internal sealed class SftpServerSession : SecureShellServer
	{
		/// <summary>
		/// Stays null when the owner does not implement ISessionCallbacks; every method that uses
		/// it checks for null first and then does nothing, leaving accept and status arrays as the
		/// caller filled them.
		/// </summary>
		private ISessionCallbacks callbacks;
		/// <summary>
		/// Held in the range 1 to 6 once it has passed through SetProtocolVersion; it starts at 3.
		/// </summary>
		private int protocolVersion = 3;
		private string rootDirectory = "";
		private string serverEol = "\r\n";
		/// <summary>
		/// Changed only through the UnixStyleDateFormat key in GetSetting and read back by GetMode.
		/// </summary>
		private bool unixStyleDateFormat = false;

		public SftpServerSession(object owner, object context) : base(owner, context)
		{
			// The callbacks are bound only when the owner implements the interface; otherwise the
			// session still runs but raises no events.
			if (owner is ISessionCallbacks)
			{
				callbacks = (ISessionCallbacks)owner;
			}
			ResetDefaults();
		}

		/// <summary>
		/// Shared by the constructor and Reinitialize so both start from the same values: version
		/// 3, an empty root directory and CRLF line endings.
		/// </summary>
		private void ResetDefaults()
		{
			protocolVersion = 3;
			rootDirectory = "";
			serverEol = "\r\n";
			fa(262144);
			fy(262144);
		}

		public override void ActivateListener(bool enable)
		{
			// Returns at once when the listener is already in the requested state, so a repeated
			// call neither revalidates nor restarts it.
			if (enable == IsEnabled())
			{
				return;
			}
			// The check runs only when enabling with a non-empty root. It throws before
			// base.ActivateListener, so a missing directory leaves the listener off. An empty root
			// skips the check.
			if (enable && (rootDirectory != null) && (rootDirectory.Length > 0) && (!FileOps.IsExistingDirectory(rootDirectory)))
			{
				throw new ArchiveException(2001, "The path specified by RootDirectory is not valid: (" + rootDirectory + ").");
			}
			base.ActivateListener(enable);
		}

		/// <summary>
		/// Rebinds the callbacks to a new owner. An owner that does not implement ISessionCallbacks
		/// leaves the previous binding in place rather than clearing it.
		/// </summary>
		public override void ci(object owner)
		{
			if (owner is ISessionCallbacks)
			{
				callbacks = (ISessionCallbacks)owner;
			}
		}

		public SftpRequestHandler FindHandle(string connectionId)
		{
			// Casting a null reference gives null, so a null from GetConnection reaches the caller
			// as null. GetSetting relies on that to skip unknown ids.
			return (SftpRequestHandler)GetConnection(connectionId);
		}

		public int GetCompressionList()
		{
			return protocolVersion;
		}

		public void SetProtocolVersion(int version)
		{
			// Clamps rather than rejects: 0 or -2 become 1, 9 becomes 6, and 4 is kept.
			if (version <= 0)
			{
				version = 1;
			}
			else if (version > 6)
			{
				version = 6;
			}
			protocolVersion = version;
		}

		public string GetCompressionAlgorithms()
		{
			return serverEol;
		}

		public void SetAllowedClients(string eol)
		{
			serverEol = eol;
		}

		public string GetConnections()
		{
			return rootDirectory;
		}

		public void SetAuthMethods(string directory)
		{
			// A null directory is stored as an empty string, which ActivateListener treats as
			// having no root to check.
			if (directory == null)
			{
				directory = "";
			}
			rootDirectory = directory;
		}

		public bool GetMode()
		{
			return unixStyleDateFormat;
		}

		public override void Reinitialize()
		{
			base.Reinitialize();
			ResetDefaults();
		}

		protected internal override string GetSetting(ConfigEntry entry)
		{
			string index;
			SftpRequestHandler handler;

			// Each key works in two ways. When IsBareKey is true, the current value is returned as
			// text. Otherwise the entry's value is applied and the method ends by returning an
			// empty string. For example, a bare ProtocolVersion returns "3" by default, and
			// ProtocolVersion with value 10 stores 6.
			if (entry.KeyIs("ProtocolVersion"))
			{
				if (entry.IsBareKey())
				{
					return "" + GetCompressionList();
				}
				SetProtocolVersion(entry.GetInt());
			}
			else if (entry.KeyIs("ServerEOL"))
			{
				if (entry.IsBareKey())
				{
					return GetCompressionAlgorithms() + "";
				}
				SetAllowedClients(entry.GetValue());
			}
			else if (entry.KeyIs("LongName"))
			{
				// Per-connection keys use the entry's index text as the connection id. If no
				// handler matches, nothing is read or written and the empty string is returned.
				index = entry.GetIndexText();
				handler = FindHandle(index);
				if (handler != null)
				{
					if (entry.IsBareKey())
					{
						return handler.GetCurrentDirectory();
					}
					handler.SetMacList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("DirListBufferSize"))
			{
				index = entry.GetIndexText();
				handler = FindHandle(index);
				if (handler != null)
				{
					if (entry.IsBareKey())
					{
						return "" + handler.GetAllowedMethods();
					}
					handler.SetMaxOpenEntries(entry.GetInt());
				}
			}
			else if (entry.KeyIs("SFTPErrorMessage") || entry.KeyIs("StatusDescription"))
			{
				index = entry.GetIndexText();
				handler = FindHandle(index);
				if (handler != null)
				{
					if (entry.IsBareKey())
					{
						return handler.GetEncryptionAlgorithms();
					}
					handler.SetSignatureList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("RestrictUserToHomeDir"))
			{
				index = entry.GetIndexText();
				handler = FindHandle(index);
				if (handler != null)
				{
					if (entry.IsBareKey())
					{
						return "" + handler.IsRestrictedToHome();
					}
					handler.SetRestrictToHome(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("RootDirectory") || entry.KeyIs("UserRootDirectory"))
			{
				index = entry.GetIndexText();
				handler = FindHandle(index);
				if (handler != null)
				{
					if (entry.IsBareKey())
					{
						return handler.GetCompressionList();
					}
					handler.SetWorkingDirectory(entry.GetValue());
				}
			}
			else if (entry.KeyIs("ResolveOwnerAndGroup"))
			{
				index = entry.GetIndexText();
				handler = FindHandle(index);
				if (handler != null)
				{
					if (entry.IsBareKey())
					{
						return "" + handler.GetUserName();
					}
					handler.SetFollowSymlinks(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("UnixStyleDateFormat"))
			{
				if (entry.IsBareKey())
				{
					return "" + unixStyleDateFormat;
				}
				unixStyleDateFormat = entry.GetBoolean();
			}
			else
			{
				// Keys not named above go to the base class, so SSH-level settings stay reachable
				// through the same entry point.
				return base.GetSetting(entry);
			}
			return "";
		}

		protected internal override ChannelInfo CreateConnection(Socket socket, string connectionId)
		{
			// Each new connection gets a snapshot of the current server settings. Changing a
			// setting later does not reach connections that already exist unless it is set per
			// connection through GetSetting.
			SftpRequestHandler handler = new SftpRequestHandler(this, socket, connectionId);
			handler.SetServerKey(base.GetMode());
			handler.SetSignatureKeys(base.GetAltCertificates());
			handler.SetCompressionAlgorithms(base.GetCompressionAlgorithms());
			handler.SetEncryptionAlgorithms(GetKeyData());
			handler.SetKeyExchangeAlgorithms(GetBlockedClients());
			handler.SetMacAlgorithms(GetMacAlgorithms());
			// base.GetConnections is the base member returning an array, not this class's
			// parameterless GetConnections; the base prefix picks it.
			string[] hostKeyAlgorithms = base.GetConnections();
			if (hostKeyAlgorithms.Length == 0)
			{
				// An empty list makes connection setup fail with error 1005 before the handler is
				// returned, so no connection object is handed back.
				throw new ArchiveException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
			}
			handler.SetHostKeyAlgorithms(hostKeyAlgorithms);
			((SshTransportBase)handler).SetSignatureList(GetSignatureList());
			handler.SetExtInfoEnabled(GetSendExtInfoReply());
			handler.SetSshVersion(GetRemoteSshVersion());
			// GetCompressionList and GetConnections here are this class's methods, returning the
			// clamped protocol version and the root directory.
			handler.SetMaxPacketSize(GetCompressionList());
			handler.SetWorkingDirectory(GetConnections());
			handler.cJ("LogDebug=" + GetLogDebug());
			handler.SetLogLevel(GetLogLevel());
			handler.SetAllowedMethods(GetAuthMethods());
			handler.SetKeyRenegotiationThreshold(GetKeyRenegotiationThreshold());
			handler.SetMaxAuthAttempts(GetMaxAuthAttempts());
			handler.SetKeepAliveInterval(GetKeepAliveInterval());
			handler.SetKeepAliveCountMax(GetKeepAliveCountMax());
			((SshTransportBase)handler).SetMaxPacketSize(GetMaxPacketSize());
			handler.SetPendingChannelAck(GetFireAuthRequestAfterSig());
			handler.SetUseStrictKeyExchange(GetUseStrictKeyExchange());
			handler.SetMaskPublicKeys(GetMaskPublicKeys());
			ChannelInfo result = handler;
			return result;
		}

		protected internal override void OnAccepting(string address, int port, bool[] accept)
		{
			if (callbacks != null)
			{
				callbacks.ak(address, port, accept);
			}
		}

		protected internal override void OnLog(string connectionId, int level, string message)
		{
			if (callbacks != null)
			{
				callbacks.aN(connectionId, level, message);
			}
		}

		public override void OnUserAuthorize(string connectionId, string user)
		{
			base.OnUserAuthorize(connectionId, user);
			ResetChannel(user);
		}

		public override void OnKeyboardPrompt(string connectionId, string user, string service, string method, string password, bool[] accept, bool[] partial, string[] methods, string keyAlgorithm)
		{
			// The cast to ServerHost picks that type's GetConnections, which is indexed by
			// connection id, instead of this class's method that returns the root directory.
			SftpRequestHandler handler = (SftpRequestHandler)((ServerHost)this).GetConnections()[connectionId];
			// A one-element array lets the callback hand back a per-user root; it starts empty so
			// nothing is stored if the callback leaves it alone.
			string[] userRoot = {""};
			ForwardExtendedRequest(connectionId, user, service, method, password, accept, partial, methods, userRoot, keyAlgorithm);
			// The user root and user name reach the handler only when the callback accepted; a
			// rejected or unhandled attempt leaves the handler unchanged.
			if (accept[0])
			{
				handler.SetUserRoot(userRoot[0]);
				handler.SetLastRequestedPath(user);
			}
		}

		public void ForwardExtendedRequest(string connectionId, string user, string service, string method, string password, bool[] accept, bool[] partial, string[] methods, string[] userRoot, string keyAlgorithm)
		{
			if (callbacks != null)
			{
				callbacks.M(connectionId, user, service, method, password, accept, partial, methods, userRoot, keyAlgorithm);
			}
		}

		public override void OnPublicKeyRequest(string connectionId, string channelId, string service, byte[] data, bool[] accept)
		{
			LogInfo(connectionId, "Received open channel request for " + service + " service.");
			// Only the session service passes this check; any other channel type is refused
			// through accept[0].
			if (StringHelper.sj(service, "session"))
			{
				accept[0] = true;
			}
			else
			{
				accept[0] = false;
			}
		}

		public override void OnChannelData(string connectionId, string channelId, byte[] data)
		{
			base.OnChannelData(connectionId, channelId, data);
		}

		public override void OnSubsystemData(string connectionId, string channelId, string requestType, byte[] data, bool[] accept)
		{
			if (StringHelper.sj(requestType, "subsystem"))
			{
				// The reads skip the leading fields in SSH channel-request order: message code,
				// recipient channel, request type and want-reply. The next string read is the
				// subsystem name.
				var packet = new PacketBuffer(data);
				packet.ReadByte();
				packet.ReadInt32();
				packet.ReadString();
				packet.ReadBool();
				string subsystem = packet.ReadString();
				SftpRequestHandler handler = FindHandle(connectionId);
				LogInfo(connectionId, "Received channel request for subsystem " + subsystem + ".");
				if (StringHelper.sj(subsystem, "sftp"))
				{
					// The channel id is recorded only while the handler has none, so a later sftp
					// request on the same connection does not replace the first one.
					if (handler.GetMacList().Length == 0)
					{
						handler.SetCompressionList(channelId);
					}
					accept[0] = true;
					return;
				}
			}
			// Requests of other types and subsystems other than sftp both end here and are
			// refused.
			LogInfo(connectionId, "Received channel request for " + requestType + " .");
			accept[0] = false;
		}

		public override void OnSignature(string connectionId, string user, string algorithm, byte[] signature)
		{
			base.OnSignature(connectionId, user, algorithm, signature);
		}

		public override void OnEnvironment(string connectionId, string service, bool[] accept)
		{
			LogInfo(connectionId, "Received request for service " + service + ".");
			// Only ssh-userauth passes this check; every other service request is refused through
			// accept[0].
			if (StringHelper.sj(service, "ssh-userauth"))
			{
				accept[0] = true;
			}
			else
			{
				accept[0] = false;
			}
		}

		public void LogInfo(string connectionId, string message)
		{
			// One message goes to two callbacks: first as a plain message, then as a level 1 entry
			// tagged "Info".
			OnChannelEof(connectionId, message);
			OnChannelExtended(connectionId, 1, message, "Info");
		}

		public override void OnChannelEof(string connectionId, string message)
		{
			if (callbacks != null)
			{
				callbacks.NZ(connectionId, message);
			}
		}

		public override void OnChannelExtended(string connectionId, int level, string message, string logType)
		{
			if (callbacks != null)
			{
				callbacks.QR(connectionId, level, message, logType);
			}
		}

		public override void OnChannelAdded(string connectionId, SshChannel channel)
		{
			base.OnChannelAdded(connectionId, channel);
			yZ(false, false);
		}

		public override void OnExecRequest(string connectionId, int code, string description, int[] status, string[] names, string[] values, string[] extra)
		{
			base.OnExecRequest(connectionId, code, description, status, names, values, extra);
			// The base handling runs first, then the callback sees the same arrays, so the
			// callback can read or change what the base left in status, names, values and extra.
			if (callbacks != null)
			{
				callbacks.bb(connectionId, code, description, status, names, values, extra);
			}
		}

		protected internal override void OnDisconnected(string connectionId, int code, string description)
		{
			base.OnDisconnected(connectionId, code, description);
			// The base class finishes its cleanup before the owner is told about the disconnect.
			if (callbacks != null)
			{
				callbacks.aL(connectionId, code, description);
			}
		}

		public void ForwardDirectoryHandle(string connectionId, string user, string path, int handle, string[] entries, int[] status)
		{
			if (callbacks != null)
			{
				callbacks.bZ(connectionId, user, path, handle, entries, status);
			}
		}

		public void ForwardFileOperation(string connectionId, string user, string path, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				callbacks.DJ(connectionId, user, path, beforeExec, status);
			}
		}

		public void ForwardLinkOperation(string connectionId, string user, string path, string target, int[] status)
		{
			if (callbacks != null)
			{
				callbacks.DL(connectionId, user, path, target, status);
			}
		}

		public void ApplyFileAttributes(string connectionId, string user, string path, int flags, EntryHeader attributes, int[] status)
		{
			if (callbacks != null)
			{
				// Each attribute is copied into its own one-element array so the callback can
				// change it in place; the metadata goes as serialized text.
				int[] version = {attributes.GetVersion()};
				long[] size = {attributes.GetSize()};
				string[] userName = {attributes.GetUserName()};
				string[] groupName = {attributes.GetGroupName()};
				int[] mode = {attributes.GetMode()};
				long[] accessTime = {attributes.GetAccessTime()};
				long[] changeTime = {attributes.GetChangeTime()};
				long[] writeTime = {attributes.GetWriteTime()};
				int[] deviceMajor = {attributes.GetDeviceMajor()};
				int[] deviceMinor = {attributes.GetDeviceMinor()};
				string[] metadata = {FileOps.SerializeMetadata(attributes)};
				callbacks.u(connectionId, user, path, flags, version, size, userName, groupName, mode, accessTime, changeTime, writeTime, deviceMajor, deviceMinor, metadata, status);
				// The changed values are written back only when the callback leaves status[0] at
				// 0. Any other status leaves attributes as they were, and the metadata text is
				// parsed back into the same object.
				if (status[0] == 0)
				{
					attributes.SetVersion(version[0]);
					attributes.SetSize(size[0]);
					attributes.SetUserName(userName[0]);
					attributes.SetGroupName(groupName[0]);
					attributes.SetMode(mode[0]);
					attributes.SetAccessTime(accessTime[0]);
					attributes.SetChangeTime(changeTime[0]);
					attributes.SetWriteTime(writeTime[0]);
					attributes.SetDeviceMajor(deviceMajor[0]);
					attributes.SetDeviceMinor(deviceMinor[0]);
					FileOps.ParseMetadata(attributes, metadata[0]);
				}
			}
		}

		public void ForwardFileAttributes(string connectionId, string user, string path, EntryHeader attributes, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				// Unlike ApplyFileAttributes, the attributes are passed by value here, so the
				// callback can report through status but cannot change the EntryHeader.
				callbacks.e(connectionId, user, path, attributes.GetVersion(), attributes.GetSize(), attributes.GetUserName(), attributes.GetGroupName(), attributes.GetMode(), attributes.GetAccessTime(), attributes.GetChangeTime(), attributes.GetWriteTime(), attributes.GetDeviceMajor(), attributes.GetDeviceMinor(),FileOps.SerializeMetadata(attributes), beforeExec, status);
			}
		}

		public void ForwardStatusQuery(string connectionId, string user, string path, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				callbacks.DM(connectionId, user, path, beforeExec, status);
			}
		}

		public void ForwardEntryAttributes(string connectionId, string user, string path, EntryHeader attributes, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				callbacks.b(connectionId, user, path, attributes.GetVersion(), attributes.GetSize(), attributes.GetUserName(), attributes.GetGroupName(), attributes.GetMode(), attributes.GetAccessTime(), attributes.GetChangeTime(),attributes.GetWriteTime(), attributes.GetDeviceMajor(), attributes.GetDeviceMinor(),FileOps.SerializeMetadata(attributes), beforeExec, status);
			}
		}

		public void ForwardStatAttributes(string connectionId, string user, string path, int flags, int handle, EntryHeader attributes, string[] names, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				// Passes the attribute values together with flags, the handle and the names array.
				// Only status and names, being arrays, can carry changes back to the caller.
				callbacks.u(connectionId, user, path, flags, handle, attributes.GetVersion(), attributes.GetSize(), attributes.GetUserName(), attributes.GetGroupName(), attributes.GetMode(), attributes.GetAccessTime(), attributes.GetChangeTime(), attributes.GetWriteTime(), attributes.GetDeviceMajor(), attributes.GetDeviceMinor(), FileOps.SerializeMetadata(attributes), names, beforeExec, status);
			}
		}

		public void ForwardWriteRequest(string connectionId, string user, string path, long offset, int length, int[] status)
		{
			if (callbacks != null)
			{
				// The offset and length go by value; the callback reports its result in status[0].
				callbacks.eu(connectionId, user, path, offset, length, status);
			}
		}

		public void ForwardOffsetRequest(string connectionId, string user, string path, long offset, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				callbacks.eb(connectionId, user, path, offset, beforeExec, status);
			}
		}

		public void ForwardWriteData(string connectionId, string user, string path, string handle, int flags, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				// The handle goes to the callback as text along with the open flags. The
				// beforeExec flag tells the callback whether it runs before or after the
				// operation.
				callbacks.be(connectionId, user, path, handle, flags, beforeExec, status);
			}
		}

		public void ForwardStatusResponse(string connectionId, string user, string path, bool beforeExec, int[] status)
		{
			if (callbacks != null)
			{
				// Like the other forwarding methods, this one does nothing without callbacks, so
				// status keeps whatever value the caller set.
				callbacks.Dk(connectionId, user, path, beforeExec, status);
			}
		}
	}
}
