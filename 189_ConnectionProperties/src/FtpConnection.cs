/*
 * Runs one FTP client session. It sends commands on the control connection, reads their numbered
 * replies, and drives a separate DataChannel for downloads, uploads and directory listings. Public
 * setters, ResetSession and DisconnectSession all lead into PerformAction. PerformAction takes an
 * integer action code under the dxr lock, marks the session busy through currentAction, and first
 * runs the connect action (2) when cq() is false. It then sends the matching command sequence
 * through SendCommand, ReadResponse and HandleReplyCode. Transfers and listings call
 * OpenDataConnection to configure the data channel before RETR, STOR, LIST or similar is sent, and
 * listing lines come back through ParseListingLine into RecordDirEntry. Named options are read and
 * written through GetSetting, and events go either to the IFtpListener or through the
 * EventDispatcher.
 */
using System;
using System.Globalization;
using System.Threading;
namespace ConnectionProperties
{
	/// <summary>
	/// Keeps the session state as private fields. The values set in ResetProperties and
	/// InitializeState repeat the field initializers at the bottom of the class, so a reset returns
	/// every option to the same defaults a new instance starts with.
	/// </summary>
	internal sealed class FtpConnection : FtpClientBase
	{
		
		/// <summary>
		/// AttachListener runs before InitializeState, so ftpListener is already set when the reset
		/// and the SetUrl("") call inside InitializeState run.
		/// </summary>
		public FtpConnection(object listener, object context) : base(listener, context)
		{
			AttachListener(listener);
			this.InitializeState();
		}

		/// <summary>
		/// Keeps a typed reference only when the listener implements IFtpListener. Otherwise
		/// ftpListener stays null and every Raise method below becomes a no-op, while the base
		/// class still receives the object.
		/// </summary>
		public override void AttachListener(object listener)
		{
			if(listener is IFtpListener)
			{
				ftpListener = (IFtpListener)listener;
			}
			base.AttachListener(listener);
		}
		
		/// <summary>
		/// Rebuilds the per-session objects and flags. It is used by the constructor and by
		/// PerformAction for action 24, and PerformAction refuses that action while cq() is true,
		/// so the data channel is never replaced under a live connection.
		/// </summary>
		private void InitializeState()
		{
			dispatcher = new EventDispatcher(this, dxr);
			// Releases any previous DataChannel before creating a new one, so repeated resets do
			// not leave the old channel's resources held.
			if(dataChannel != null)
			{
				dataChannel.ReleaseResources(true);
				dataChannel = null;
			}
			dataChannel = new DataChannel(this, dxr);
			Uo(21);
			Um(EmptyBytes.dxh);
			Qf(true);
			currentAction = 0;
			TransferType = 0;
			passiveMode = false;
			overwriteLocalFile = true;
			authWithSsl = false;
			useProtWhenImplicit = true;
			useEpsv = useEprt = false;
			blockConnectOnPasv = false;
			autoSelectDataIp = true;
			useRemoteHostForPassive = false;
			loggedIn = false;
			singleLineResponse = false;
			// ResetProperties runs after the connection flags above, so its defaults for
			// credentials, paths, listing parsers and proxy values apply on top of them.
			ResetProperties();
			SetUrl("");
		}
		
		/// <summary>
		/// Disposes the data channel before the base releases the control connection. The
		/// DataChannel object itself is kept; InitializeState replaces it on the next reset.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			if(dataChannel != null)
			{
				dataChannel.Dispose();
			}
			base.ReleaseResources(disposing);
		}
		
		/// <summary>
		/// Returns "" when StringUtil.Gp(text) holds. Otherwise it returns the text after it has
		/// passed through a TextBuilder's B, S and w calls, and ParseUrl applies this to every URL
		/// part before storing it.
		/// </summary>
		private string DecodeUrlComponent(string text)
		{
			if(StringUtil.Gp(text))
			{
				return "";
			}
			TextBuilder builder = new TextBuilder();
			builder.B(text);
			builder.S();
			return builder.w();
		}
		
		/// <summary>
		/// Splits the URL into scheme, credentials, host, port, path, file and type code inside the
		/// try block, using local variables only. Any early return or exception (for example
		/// int.Parse on a non-numeric port) returns false before any field is touched, so a
		/// rejected URL leaves the session settings unchanged.
		/// </summary>
		private bool ParseUrl(string url)
		{
			bool implicitSsl = false;
			bool ipv6Host = false;
			string user = "";
			string pass = "";
			string host = "";
			int port = 21;
			string directory = "";
			string typeCode = "";
			string fileName = "";
			int index = 0;
			int bracketIndex = 0;
			try
			{
				url = url.Trim();
				if(url.StartsWith("ftp://", System.StringComparison.Ordinal))
				{
					url = StringUtil.AF(url, "ftp://".Length);
					port = 21;
				}
				else if(url.StartsWith("ftps://", System.StringComparison.Ordinal))
				{
					url = StringUtil.AF(url, "ftps://".Length);
					implicitSsl = true;
					port = 990;
				}
				else
				{
					// Only the two schemes are accepted. Any other text, including the empty
					// string, is rejected here.
					return false;
				}
				// Only the first '@' separates credentials from the host. The credential text may
				// contain at most one ':', because three or more parts fail the length check
				// below.
				if(url.Contains("@"))
				{
					index = url.IndexOf("@", System.StringComparison.Ordinal);
					string credentials = StringUtil.k(url, 0, index);
					url = StringUtil.AF(url, index+1).Trim();
					string[] credentialParts = StringUtil.su(credentials, ":");
					if(credentialParts.Length != 2 && credentialParts.Length != 1)
					{
						return false;
					}
					user = credentialParts[0];
					pass = credentialParts.Length>1?credentialParts[1]:"";
				}
				// Cuts the host part at the first '/'. When there is no path the whole remainder
				// is the host, and url becomes "" so directory and file stay empty.
				index = url.IndexOf("/", System.StringComparison.Ordinal);
				if(index<0)
				{
					index = url.Length;
				}
				string hostPart = StringUtil.k(url, 0, index);
				url = StringUtil.AF(url, index);
				// A port is taken only from a ':' that comes after any ']'. For a bracketed host
				// such as [x:y::z]:2121 the last ':' follows ']', giving port 2121. For a bare
				// [x:y::z] the last ':' lies inside the brackets, so the scheme default (21 or
				// 990) stays.
				index = hostPart.LastIndexOf(":", System.StringComparison.Ordinal);
				bracketIndex = hostPart.LastIndexOf("]", System.StringComparison.Ordinal);
				if(index>0&&index>bracketIndex)
				{
					string portText = StringUtil.AF(hostPart, index+1);
					hostPart = StringUtil.k(hostPart, 0, index);
					port = int.Parse(portText);
				}
				hostPart = hostPart.Trim();
				// Brackets are stripped from the host and remembered through Qo(true), so the
				// stored host name never carries them.
				if(hostPart.StartsWith("[", System.StringComparison.Ordinal)&&hostPart.EndsWith("]", System.StringComparison.Ordinal))
				{
					host = StringUtil.k(hostPart, 1, hostPart.Length-1);
					ipv6Host = true;
				}
				else
				{
					host = hostPart;
				}
				// A trailing ";type=X" must start with "type" and then "=", or the whole URL is
				// rejected. Anything after a '+' is dropped and the code is lower-cased, so
				// "type=I+x" yields "i".
				if(url.Contains(";"))
				{
					index = url.LastIndexOf(";", System.StringComparison.Ordinal);
					typeCode = StringUtil.AF(url, index+1).Trim();
					url = StringUtil.k(url, 0, index).Trim();
					if(typeCode.StartsWith("type", System.StringComparison.Ordinal))
					{
						typeCode = StringUtil.AF(typeCode, 4).Trim();
					}
					else
					{
						return false;
					}
					if(typeCode.StartsWith("=", System.StringComparison.Ordinal))
					{
						typeCode = StringUtil.AF(typeCode, 1).Trim();
					}
					else
					{
						return false;
					}
					index = typeCode.IndexOf("+", System.StringComparison.Ordinal);
					if(index>=0)
					{
						typeCode = StringUtil.k(typeCode, 0, index);
					}
					typeCode = typeCode.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				// Splits the remaining path at its last '/'. For example "/pub/docs/a.txt" gives
				// directory "/pub/docs" and file "a.txt", while "/a.txt" gives directory "/" and
				// file "a.txt".
				index = url.LastIndexOf("/", System.StringComparison.Ordinal);
				if(index==0)
				{
					directory = "/";
					fileName = StringUtil.AF(url, 1);
				}
				else if(index>0)
				{
					directory = StringUtil.k(url, 0, index);
					fileName = StringUtil.AF(url, index+1);
				}
			}
			catch(System.Exception)
			{
				return false;
			}
			// State changes start only here, after parsing has succeeded. Empty user and password
			// values leave any earlier credentials in place, while host, port, directory and file
			// are always overwritten.
			Qo(ipv6Host);
			Qn(implicitSsl);
			if(StringUtil.Gp(DecodeUrlComponent(user))==false)
			{
				SetUserName(DecodeUrlComponent(user));
			}
			if(StringUtil.Gp(DecodeUrlComponent(pass))==false)
			{
				SetPassword(DecodeUrlComponent(pass));
			}
			// Replaces the full URL that SetUrl passed to base.SetUrl with the bare host. After a
			// successful parse the base therefore holds only the host; after a failed parse it
			// keeps the raw text.
			base.SetUrl(DecodeUrlComponent(host));
			Uo(port);
			SetRemoteDirectory(DecodeUrlComponent(directory));
			SetRemoteFile(DecodeUrlComponent(fileName));
			// Only "i" changes the transfer type (to 2). Any other type code is parsed and then
			// ignored.
			if(typeCode.Equals("i"))
			{
				SetTransferType(2);
			}
			return true;
		}
		
		/// <summary>
		/// Stores the raw text first and then lets ParseUrl overwrite the base value with the host
		/// when the text is a valid ftp or ftps URL.
		/// </summary>
		public override void SetUrl(string url)
		{
			base.SetUrl(url);
			ParseUrl(url);
		}
		
		/// <summary>
		/// clearCommandChannel is the flag that makes the connect action send CCC. A true value is
		/// also forwarded through TE as a setting string; a false value is only stored.
		/// </summary>
		public void SetGracefulSslShutdown(bool value)
		{
			clearCommandChannel = value;
			if(value)
			{
				TE("GracefullyShutDownSSL=true");
			}
		}
		
		public bool IsGracefulSslShutdown()
		{
			return clearCommandChannel;
		}
		
		public void SetClearDataChannel(bool value)
		{
			clearDataChannel = value;
		}
		
		public bool IsClearDataChannel()
		{
			return clearDataChannel;
		}
		
		public void SetAuthWithSsl(bool value)
		{
			authWithSsl = value;
		}
		
		public bool IsAuthWithSsl()
		{
			return authWithSsl;
		}
		
		public bool IsDisconnectDiOnSslComplete()
		{
			return disconnectDiOnSslComplete;
		}
		
		public void SetDisconnectDiOnSslComplete(bool value)
		{
			disconnectDiOnSslComplete = value;
		}
		
		public bool IsReuseSslSessionInDi()
		{
			return reuseSslSessionInDi;
		}
		
		public void SetReuseSslSessionInDi(bool value)
		{
			reuseSslSessionInDi = value;
		}
		
		public bool IsReusePiSslSession()
		{
			return reusePiSslSession;
		}
		
		public void SetReusePiSslSession(bool value)
		{
			reusePiSslSession = value;
		}
		
		/// <summary>
		/// Runs action 24, which calls InitializeState under the dxr lock and throws error 143
		/// while cq() is true or another action is running.
		/// </summary>
		public override void ResetSession()
		{
			PerformAction(24);
		}
		
		public override void DisconnectSession()
		{
			CloseConnection();
		}
		
		/// <summary>
		/// Does the same work as SetConnected(true): when cq() is false it logs the target host and
		/// port, calls nd(true) and runs ConnectAndNegotiate. It does not log in by itself unless
		/// the negotiation path calls Login.
		/// </summary>
		public override void BeginConnect()
		{
			if(!cq())
			{
				RaiseLogMessage(2, "Connecting to FTP server at " + cx() + ":" + hP() + ".");
				nd(true);
				ConnectAndNegotiate();
			}
		}
		
		/// <summary>
		/// Handles named options as one chain. For each name, the branch with request.l() true
		/// returns the current value as text, and the other branch stores request's value and falls
		/// through to return "". Boolean fields read through "" + value produce "True" or "False",
		/// matching the branches that spell these out. Names not listed here go to base.GetSetting.
		/// </summary>
		protected internal override string GetSetting(ChannelRequest request)
		{
			// "BlockConnectOnPASV" and "ConnectDIFirst" are two names for the same flag.
			// OpenDataConnection reads it to decide whether to wait for the passive data
			// connection.
			if(((request.u("BlockConnectOnPASV")||request.u("ConnectDIFirst")))&&request.l())
			{
				return "" + IsBlockConnectOnPasv();
			}
			else
			if((request.u("BlockConnectOnPASV")||request.u("ConnectDIFirst")))
			{
				SetBlockConnectOnPasv(request.G());
			}
			else
			if(request.u("MultilineBanner")&&request.l())
			{
				return "" + multilineBanner;
			}
			else
			if(request.u("MultilineBanner"))
			{
				multilineBanner = request.G();
			}
			else
			if(request.u("FTPProxyType")&&request.l())
			{
				return "" + proxyType;
			}
			else
			if(request.u("FTPProxyType"))
			{
				proxyType = request.a();
			}
			else
			if(request.u("FTPProxyUser")&&request.l())
			{
				return proxyUser;
			}
			else
			if(request.u("FTPProxyUser"))
			{
				proxyUser = request.t();
			}
			else
			if(request.u("FTPProxyPassword")&&request.l())
			{
				return proxyPassword;
			}
			else
			if(request.u("FTPProxyPassword"))
			{
				proxyPassword = request.t();
			}
			else
			if(request.u("PortRange")&&request.l())
			{
				return dataChannel.D() + "";
			}
			else
			if(request.u("PortRange"))
			{
				dataChannel.i(request.t());
			}
			else
			if(request.u("PortRangeLastPort")&&request.l())
			{
				return "" + dataChannel.F();
			}
			else
			if(request.u("PortRangeLastPort"))
			{
				dataChannel.m(request.a());
			}
			else
			if(request.u("UseRemoteHostAddressForPassive")&&request.l())
			{
				return "" + useRemoteHostForPassive;
			}
			else
			if(request.u("UseRemoteHostAddressForPassive"))
			{
				useRemoteHostForPassive = request.G();
			}
			else
			if(request.u("ActiveModePORTAddress")&&request.l())
			{
				return activeModePortAddress + "";
			}
			else
			if(request.u("ActiveModePORTAddress"))
			{
				activeModePortAddress = request.i();
			}
			else
			if(request.u("MaxDirEntries")&&request.l())
			{
				return "" + maxDirEntries;
			}
			else
			if(request.u("MaxDirEntries"))
			{
				maxDirEntries = request.a();
			}
			else
			if((request.u("UseClearChannel")||request.u("UseClearCommandChannel")))
			{
				// "UseClearChannel" and "UseClearCommandChannel" both map to clearCommandChannel
				// through SetGracefulSslShutdown, so writing either one also triggers the TE call
				// when the value is true.
				if(request.l())
				{
					return "" + IsGracefulSslShutdown();
				}
				this.SetGracefulSslShutdown(request.G());
			}
			else
			if(request.u("UseClearDataChannel")&&request.l())
			{
				return "" + IsClearDataChannel();
			}
			else
			if(request.u("UseClearDataChannel"))
			{
				SetClearDataChannel(request.G());
			}
			else
			if(request.u("IgnorableErrors")&&request.l())
			{
				return StringUtil.ms(ignorableErrors, ",");
			}
			else
			if(request.u("IgnorableErrors"))
			{
				// The list is split on commas and is checked only against the first three
				// characters of a 4xx or 5xx reply. PerformAction empties it at the end of every
				// action, so a value applies only to the next action.
				ignorableErrors = StringUtil.su(request.i(), ",");
			}
			else
			if(request.u("IgnoreDISSLHandshakeErrors")&&request.l())
			{
				return "" + false;
			}
			else
			if(request.u("IgnoreDISSLHandshakeErrors"))
			{
			}
			else
			if(request.u("StopSSLBeforeDisconnecting")&&request.l())
			{
				return "" + this.stopSslBeforeDisconnect;
			}
			else
			if(request.u("StopSSLBeforeDisconnecting"))
			{
				this.stopSslBeforeDisconnect = request.G();
			}
			else
			if(request.u("")&&request.l())
			{
				return "" + IsAuthWithSsl();
			}
			else
			if(request.u(""))
			{
				SetAuthWithSsl(request.G());
			}
			else
			if(request.u("DisconnectDIWhenSSLComplete")&&request.l())
			{
				return "" + IsDisconnectDiOnSslComplete();
			}
			else
			if(request.u("DisconnectDIWhenSSLComplete"))
			{
				SetDisconnectDiOnSslComplete(request.G());
			}
			else
			if(request.u("ReuseSSLSessionInDI")&&request.l())
			{
				return "" + IsReuseSslSessionInDi();
			}
			else
			if(request.u("ReuseSSLSessionInDI"))
			{
				SetReuseSslSessionInDi(request.G());
			}
			else
			if(request.u("ReusePISSLSessionInDI")&&request.l())
			{
				return "" + IsReusePiSslSession();
			}
			else
			if(request.u("ReusePISSLSessionInDI"))
			{
				SetReusePiSslSession(request.G());
			}
			else
			if(request.u("UseProtWhenImplicit")&&request.l())
			{
				return "" + useProtWhenImplicit;
			}
			else
			if(request.u("UseProtWhenImplicit"))
			{
				useProtWhenImplicit = request.G();
			}
			else
			if(request.u("UseEPSV")&&request.l())
			{
				return "" + useEpsv;
			}
			else
			if(request.u("UseEPSV"))
			{
				useEpsv = request.G();
			}
			else
			if(request.u("UseEPRT")&&request.l())
			{
				return "" + useEprt;
			}
			else
			if(request.u("UseEPRT"))
			{
				useEprt = request.G();
			}
			else
			if(request.u("SingleLineCommandResponse")&&request.l())
			{
				return "" + singleLineResponse;
			}
			else
			if(request.u("SingleLineCommandResponse"))
			{
				singleLineResponse = request.G();
			}
			else
			if(request.u("DirEntryFormat")&&request.l())
			{
				return dirEntryFormat != null?dirEntryFormat.w():"";
			}
			else
			if(request.u("DirEntryFormat"))
			{
				dirEntryFormat = new DirEntryFormat(request.i());
			}
			else
			if(request.u("DirEntryPattern")&&request.l())
			{
				return GetDirEntryPatternText();
			}
			else
			if(request.u("DirEntryPattern"))
			{
				SetDirEntryPattern(request.i());
			}
			else
			if(request.u("IgnoreEntries")&&request.l())
			{
				return StringUtil.ms(ignoreEntries, ",");
			}
			else
			if(request.u("IgnoreEntries"))
			{
				// Entries are compared case-insensitively as prefixes of each listing line in
				// ParseListingLine, and matching lines are skipped entirely.
				ignoreEntries = StringUtil.y(request.i(), ",", true, false);
			}
			else
			if(request.u("CheckTotalEntry")&&request.l())
			{
				return checkTotalEntry?"True":"False";
			}
			else
			if(request.u("CheckTotalEntry"))
			{
				checkTotalEntry = request.G();
			}
			else
			if(request.u("SynchronizeDIEvents")&&request.l())
			{
				return "" + synchronizeEvents;
			}
			else
			if(request.u("SynchronizeDIEvents"))
			{
				synchronizeEvents = request.G();
			}
			else
			if(request.u("CalculatePercentDone")&&request.l())
			{
				return "" + IsCalculatePercentDone();
			}
			else
			if(request.u("CalculatePercentDone"))
			{
				SetCalculatePercentDone(request.G());
			}
			else
			if(request.u("PreserveFileTime")&&request.l())
			{
				return "" + this.IsPreserveFileTime();
			}
			else
			if(request.u("PreserveFileTime"))
			{
				SetPreserveFileTime(request.G());
			}
			else
			if(request.u("FileTimeFormat")&&request.l())
			{
				return fileTimeFormat;
			}
			else
			if(request.u("FileTimeFormat"))
			{
				fileTimeFormat = request.i();
			}
			else
			if(request.u("UseModeZ")&&request.l())
			{
				return "" + this.IsModeZ();
			}
			else
			if(request.u("UseModeZ"))
			{
				SetModeZ(request.G());
			}
			else
			if(request.u("ModeZCompressionLevel")&&request.l())
			{
				return "" + this.GetModeZCompressionLevel();
			}
			else
			if(request.u("ModeZCompressionLevel"))
			{
				SetModeZCompressionLevel(request.a());
			}
			else
			if(request.u("DILinger")&&request.l())
			{
				return "" + dataChannel.Sh();
			}
			else
			if(request.u("DILinger"))
			{
				dataChannel.ap(request.G());
			}
			else
			if(request.u("DILingerTime")&&request.l())
			{
				return "" + dataChannel.SS();
			}
			else
			if(request.u("DILingerTime"))
			{
				dataChannel.aQ(request.a());
			}
			else
			if(request.u("DIMaxLineLength")&&request.l())
			{
				return "" + dataChannel.SE();
			}
			else
			if(request.u("DIMaxLineLength"))
			{
				dataChannel.Uj(request.a());
			}
			else
			if(request.u("RealTimeUpload")&&request.l())
			{
				return "" + dataChannel.e();
			}
			else
			if(request.u("RealTimeUpload"))
			{
				dataChannel.G(request.G());
			}
			else
			if(request.u("RealTimeUploadAgeLimit")&&request.l())
			{
				return "" + dataChannel.B();
			}
			else
			if(request.u("RealTimeUploadAgeLimit"))
			{
				dataChannel.k(request.a());
			}
			else
			if(request.u("MaxTransferRate")&&request.l())
			{
				return "" + dataChannel.SA();
			}
			else
			if(request.u("MaxTransferRate"))
			{
				dataChannel.ao(request.F());
			}
			else
			if(request.u("AppendToLocalFile")&&request.l())
			{
				return appendToLocalFile?"True":"False";
			}
			else
			if(request.u("AppendToLocalFile"))
			{
				appendToLocalFile = request.G();
			}
			else
			if(request.u("UseMLSD")&&request.l())
			{
				return useMlsd?"True":"False";
			}
			else
			if(request.u("UseMLSD"))
			{
				useMlsd = request.G();
			}
			else
			if(request.u("UseMLST")&&request.l())
			{
				return useMlst?"True":"False";
			}
			else
			if(request.u("UseMLST"))
			{
				useMlst = request.G();
			}
			else
			if(request.u("ActiveModeIP")&&request.l())
			{
				return activeModeIp + "";
			}
			else
			if(request.u("ActiveModeIP"))
			{
				activeModeIp = request.i();
			}
			else
			if(request.u("DILocalPort")&&request.l())
			{
				return "" + dataLocalPort;
			}
			else
			if(request.u("DILocalPort"))
			{
				dataLocalPort = request.a();
			}
			else
			if(request.u("VirtualHostName")&&request.l())
			{
				return virtualHostName;
			}
			else
			if(request.u("VirtualHostName"))
			{
				virtualHostName = request.i();
			}
			else
			if(request.u("AutoSelectDataIP")&&request.l())
			{
				return autoSelectDataIp?"True":"False";
			}
			else
			if(request.u("AutoSelectDataIP"))
			{
				autoSelectDataIp = request.G();
			}
			else
			if(request.u("RawDirListData")&&request.l())
			{
				// Only a read is handled for this name. A write is not caught by any branch here
				// and ends up at base.GetSetting.
				return StringUtil.kQ(this.RawDirListBytes);
			}
			else
			if(request.u("ApplyFileMaskLocally")&&request.l())
			{
				return applyFileMaskLocally?"True":"False";
			}
			else
			if(request.u("ApplyFileMaskLocally"))
			{
				applyFileMaskLocally = request.G();
			}
			else
			{
				// Names not matched above are delegated to the base. Only in this case is the
				// base's return value used instead of "".
				return base.GetSetting(request);
			}
			return "";
		}
		
		/// <summary>
		/// When a non-empty local path is set, base.o is cleared. PerformAction takes an upload
		/// source from base.o when it is set, so this makes the file named by the path take effect
		/// instead of a previously supplied stream.
		/// </summary>
		public override void SetLocalPath(string path)
		{
			base.SetLocalPath(path);
			if(u.Length!=0)
			{
				base.o = null;
			}
		}
		
		public bool IsCalculatePercentDone()
		{
			return this.calculatePercentDone;
		}
		
		public void SetCalculatePercentDone(bool value)
		{
			this.calculatePercentDone = value;
		}
		
		public bool IsPreserveFileTime()
		{
			return this.preserveFileTime;
		}
		
		public void SetPreserveFileTime(bool value)
		{
			this.preserveFileTime = value;
		}

		private bool IsBlockConnectOnPasv()
		{
			return this.blockConnectOnPasv;
		}
		
		private void SetBlockConnectOnPasv(bool value)
		{
			this.blockConnectOnPasv = value;
		}
		
		/// <summary>
		/// Holds the dxr lock so the timeout change cannot interleave with PerformAction, which
		/// takes the same lock. The data channel and the control connection always receive the same
		/// value.
		/// </summary>
		public override void SetDataTimeout(int timeout)
		{
			bool lockTaken = false;
			object syncRoot = default(object);
			try
			{
				System.Threading.Monitor.Enter(syncRoot = dxr, ref lockTaken);
				if(dataChannel!=null)
				{
					dataChannel.SetDataTimeout(timeout);
				}
				base.SetDataTimeout(timeout);
			}finally
			{
				if(lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Unlike SetDataTimeout there is no null check here. This relies on InitializeState always
		/// having created a DataChannel before any caller reaches this method.
		/// </summary>
		public override void SetReceiveBuffer(int size)
		{
			bool lockTaken = false;
			object syncRoot = default(object);
			try
			{
				System.Threading.Monitor.Enter(syncRoot = dxr, ref lockTaken);
				base.SetReceiveBuffer(size);
				dataChannel.SetReceiveBuffer(size);
			}finally
			{
				if(lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		
		public override void SetSendBuffer(int size)
		{
			bool lockTaken = false;
			object syncRoot = default(object);
			try
			{
				System.Threading.Monitor.Enter(syncRoot = dxr, ref lockTaken);
				base.SetSendBuffer(size);
				dataChannel.SetSendBuffer(size);
			}finally
			{
				if(lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		
		/// <summary>
		/// Restores every user-visible option and every listing parser to its default, and also
		/// empties the directory entry list. startByte returns to "0", maxDirEntries to -1 (no
		/// limit), and the custom listing pattern groups to -1, so ParseListingLine falls back to
		/// the built-in formats.
		/// </summary>
		private void ResetProperties()
		{
			userName = password = account = u = remoteDirectory = remoteFile = "";
			calculatePercentDone = true;
			preserveFileTime = false;
			clearCommandChannel = false;
			clearDataChannel = false;
			stopSslBeforeDisconnect = false;
			disconnectDiOnSslComplete = false;
			reuseSslSessionInDi = true;
			reusePiSslSession = true;
			customCommand = "";
			startByte = "0";
			ignoreEntries = new string[0];
			ignorableErrors = new string[0];
			multilineBanner = false;
			proxyUser = "";
			proxyPassword = "";
			proxyType = 0;
			renameTarget = "";
			responseRead = false;
			appendToLocalFile = false;
			activeModePortAddress = "";
			maxDirEntries = -1;
			fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
			activeModeIp = "";
			dirEntryFormat = null;
			dirEntryRegex = null;
			dirEntryPattern = "";
			patternSizeGroup = -1;
			patternTimeGroup = -1;
			patternNameGroup = -1;
			this.patternDirGroup = -1;
			patternDirValue = "";
			// These three matchers are recreated on every reset. ParseListingLine reads Unix
			// groups 1 to 4 as type flag, size, time and name, Windows groups 1 to 3 as time,
			// "<DIR>" or size, and name, and the third pattern's groups 1 to 3 as size, time and
			// name.
			unixListingRegex = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
			windowsListingRegex = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
			altListingRegex = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
			synchronizeEvents = true;
			dirEntries = new NodeList();
			this.modeZ = false;
			modeZLevel = 7;
			useMlsd = false;
			useMlst = false;
			checkTotalEntry = true;
			multilineReply = "";
			virtualHostName = "";
			dataLocalPort = 0;
			applyFileMaskLocally = false;
		}
		
		public void SetOverwriteLocalFile(bool value)
		{
			overwriteLocalFile = value;
		}
		
		public string GetDirEntryPatternText()
		{
			return dirEntryPattern;
		}
		
		/// <summary>
		/// Expects "name,size,time,dir=value|regex". For example "4,2,3,1=d|..." makes group 4 the
		/// name, 2 the size and 3 the time, and marks an entry as a directory when group 1 equals
		/// "d". A group number of -1 turns that field off in ParseListingLine. The dir part may
		/// omit "=value", in which case patternDirValue is "".
		/// </summary>
		public void SetDirEntryPattern(string pattern)
		{
			// An empty or null pattern only removes the custom matcher. ParseListingLine checks
			// dirEntryRegex first, so the old group numbers are then never used.
			if(pattern==null||pattern.Length==0)
			{
				dirEntryRegex = null;
			}
			else
			{
				int separatorIndex = pattern.IndexOf("|", System.StringComparison.Ordinal);
				string[] groups = StringUtil.m(StringUtil.k(pattern, 0, separatorIndex), ",", true);
				patternNameGroup = int.Parse(groups[0]);
				patternSizeGroup = int.Parse(groups[1]);
				patternTimeGroup = int.Parse(groups[2]);
				string[] dirGroup = StringUtil.m(groups[3], "=", true);
				this.patternDirGroup = int.Parse(dirGroup[0]);
				patternDirValue = "";
				if(dirGroup.Length>1)
				{
					patternDirValue = dirGroup[1];
				}
				dirEntryRegex = new PatternMatcher(StringUtil.AF(pattern, separatorIndex+1), 5);
			}
			
			// The raw text is kept so that GetSetting("DirEntryPattern") returns exactly what was
			// set, including "" after clearing.
			dirEntryPattern = pattern;
		}
		
		private void SendCommand(string command)
		{
			SendCommand(command, (string)null, false, true);
		}

		private void SendCommand(string command, string argument)
		{
			SendCommand(command, argument, false, true);
		}
		
		private void SendCommand(string command, string argument, bool stopOnPreliminary)
		{
			SendCommand(command, argument, stopOnPreliminary, true);
		}

		/// <summary>
		/// Every control command goes through this overload. It logs the line, sends it with CRLF,
		/// and by default reads the full reply, which throws on a 4xx or 5xx reply through
		/// HandleReplyCode.
		/// </summary>
		private void SendCommand(string command, string argument, bool stopOnPreliminary, bool readResponse)
		{
			string line = command;
			if(argument!=null&&argument.Length>0)
			{
				line = line + " " + argument;
			}
			string loggedLine = line;
			// When ET() holds, the PASS argument is logged as one '*' per character, so "PASS
			// secret" appears as "PASS ******". The full line is still what gets sent.
			if(ET()&&command.Equals("PASS"))
			{
				loggedLine = command + " ";
				for(int i=0;i<argument.Length;i++)
				{
					loggedLine = loggedLine + "*";
				}
			}
			RaiseLogMessage(0, loggedLine);
			// Cleared before each send so that PerformAction can tell afterward whether a reply is
			// still pending and read it before the action ends.
			responseRead = false;
			l(line + "\r\n");
			if(readResponse)
			{
				ReadResponse(stopOnPreliminary);
			}
		}
		
		protected internal override string DecodeResponse(byte[] buffer, int offset, int count)
		{
			return ((EmptyBytes)this).s.D(buffer, offset, count);
		}
		
		private void ReadResponse(bool stopOnPreliminary)
		{
			ReadResponse(stopOnPreliminary, true);
		}
		
		/// <summary>
		/// Reads reply lines until a final line arrives, folding multi-line replies. A first line
		/// like "211-..." stores its three-digit code plus a space as the end marker and starts an
		/// empty multilineReply. Following lines that do not begin with that marker are appended
		/// with CRLF, and the matching end line clears the marker and is handed to HandleReplyCode.
		/// Errors are kept until the loop ends so that responseRead is set before the throw.
		/// </summary>
		private void ReadResponse(bool stopOnPreliminary, bool throwOnError)
		{
			char[] multilineCode = new char[5];
			bool done = false;
			EdiException error = null;
			while(!done)
			{
				cd();
				RaiseLogMessage(1, base.s);
				// Blank lines are logged and skipped and never count as a reply.
				if(base.s.Length==0)
				{
					continue;
				}
				if(multilineCode[0]=='\0')
				{
					if(base.s.Length>3&&base.s[3]=='-')
					{
						multilineCode[0] = base.s[0];
						multilineCode[1] = base.s[1];
						multilineCode[2] = base.s[2];
						multilineCode[3] = ' ';
						multilineCode[4] = '\0';
						multilineReply = "";
						continue;
					}
				}
				else
				{
					// Inside a multi-line reply, a line is added to multilineReply unless its
					// first three characters match the stored code and its fourth character is the
					// stored space. The MLST actions later read the entry line from this collected
					// text.
					if(multilineCode[0]!=base.s[0]||multilineCode[1]!=base.s[1]||multilineCode[2]!=base.s[2]||(base.s[3] != '\0'&&multilineCode[3] != base.s[3]))
					{
						multilineReply = multilineReply + base.s + "\r\n";
						continue;
					}
					multilineCode[0] = '\0';
				}
				try
				{
					done = HandleReplyCode(stopOnPreliminary, throwOnError);
				}catch(EdiException ex)
				{
					error = ex;
					done = true;
				}
			}
			
			responseRead = true;
			if(throwOnError&&error != null)
			{
				throw error;
			}
		}
		
		/// <summary>
		/// Decides from the first digit of the current reply line s whether reading is done. It
		/// returns false only for a preliminary '1' reply when stopOnPreliminary is false, so
		/// ReadResponse keeps waiting for the final reply.
		/// </summary>
		public bool HandleReplyCode(bool stopOnPreliminary, bool throwOnError)
		{
			switch(base.s[0])
			{
				// A preliminary reply calls dataChannel.t() before the code either stops or keeps
				// reading. Callers that pass stopOnPreliminary true, such as Login and the custom
				// command path, return after this line.
				case '\x0031':
					dataChannel.t();
					if(stopOnPreliminary)
					{
						return true;
					}
					break;
		
				case '\x0032':
				case '\x0033':
					return true;
		
				// On a 4xx or 5xx reply the data channel is drained while hk() holds, then
				// G(false, false) is called, and its mode is reset to 0 when it reports cq()
				// false. After that the reply is matched against ignorableErrors: for example with
				// IgnorableErrors set to "550", a "550 No such file" reply returns true without
				// throwing.
				case '\x0034':
				case '\x0035':
					while(dataChannel.hk())
					{
						dataChannel.EP();
					}

					dataChannel.G(false, false);
					if(!dataChannel.cq())
					{
						dataChannel.l(0);
					}
					string replyCode = StringUtil.k(base.s, 0, 3);
					if(StringUtil.st(ignorableErrors, replyCode))
					{
						throwOnError = false;
					}
					if(throwOnError)
					{
						throw new EdiException(141, "FTP protocol error: " + base.s);
					}
					return true;
		
				// Any other first character is treated as a protocol error unless throwOnError is
				// false.
				default:
					if(throwOnError)
					{
						throw new EdiException(141, "Unexpected server response: " + base.s);
					}
					return true;
			}
			return false;
		}

		public void SetUserName(string value)
		{
			this.userName = value == null?"":value;
		}

		public void SetPassword(string value)
		{
			this.password = value == null?"":value;
		}

		public void SetAccount(string value)
		{
			this.account = value == null?"":value;
		}
		
		/// <summary>
		/// Refuses changes while an action is running. When cq() is true the change is applied at
		/// once through action 16 (CWD, or CDUP for ".."); otherwise it is stored and sent during
		/// the connect action.
		/// </summary>
		public void SetRemoteDirectory(string directory)
		{
			if(this.currentAction != 0)
			{
				throw new EdiException(143, "Busy performing current action.");
			}
			if(directory == null)
			{
				directory = "";
			}
			this.remoteDirectory = directory;
			if(cq())
			{
				PerformAction(16);
			}
		}

		public void SetRemoteFile(string value)
		{
			this.remoteFile = value == null?"":value;
		}
		
		public void SetActiveMode(bool value)
		{
			passiveMode = value;
		}
		
		public void SetTransferType(int type)
		{
			if(cq())
			{
				if(type == 1)
				{
					PerformAction(14);
				}
				else if(type == 2)
				{
					PerformAction(15);
				}
			}
			this.TransferType = type;
		}
		
		/// <summary>
		/// Sends MODE Z or MODE S at once when cq() is true, and stores the flag so the next
		/// connect sends MODE Z and the level again.
		/// </summary>
		public void SetModeZ(bool enabled)
		{
			if(cq())
			{
				PerformAction(enabled?20:21);
			}
			this.modeZ = enabled;
		}
		
		public bool IsModeZ()
		{
			return this.modeZ;
		}
		
		/// <summary>
		/// The level is stored before action 22 runs, because that action reads modeZLevel to build
		/// the OPTS command.
		/// </summary>
		public void SetModeZCompressionLevel(int level)
		{
			this.modeZLevel = level;
			if(cq())
			{
				PerformAction(22);
			}
		}
		
		public int GetModeZCompressionLevel()
		{
			return this.modeZLevel;
		}
		
		/// <summary>
		/// Builds a per-connection data log file name from the base's N() value and the data port,
		/// and hands it to the data channel through m. For a name "log.txt" and port 5001 the
		/// result is "log_5001_" + ArrayUtil.a() + ".txt"; a name without a dot gets the suffix at
		/// the end. A reply that cannot be parsed returns without setting any name.
		/// </summary>
		private void SetDataLogFile(int port, string reply, bool extended)
		{
			if(((FtpSocketBase)this).N().Length > 0)
			{
				if(StringUtil.Gp(reply)==false)
				{
					if(extended)
					{
						string[] parts = StringUtil.y(reply, "|", true, true);
						if(parts.Length<4)
						{
							return;
						}
						try
						{
							port = int.Parse(parts[3]);
						}catch(System.FormatException)
						{
							return;
						}
					}
					else
					{
						// The PORT form has six comma-separated numbers, and the port is built
						// from the last two. For example fields 19 and 137 give 0*256+19 = 19,
						// then 19*256+137 = 5001.
						string[] parts = StringUtil.m(reply, ",", true);
						if(parts.Length<6)
						{
							return;
						}
						try
						{
							for(int i=0;i<2;i++)
							{
								port*=256;
								port+=int.Parse(parts[4+i]);
							}
							
						}catch(System.FormatException)
						{
							return;
						}
					}
				}
				int dotIndex = ((FtpSocketBase)this).N().LastIndexOf(".", System.StringComparison.Ordinal);
				if(dotIndex>0)
				{
					((FtpSocketBase)dataChannel).m(StringUtil.k(((FtpSocketBase)this).N(), 0, dotIndex)+"_"+port+"_"+ArrayUtil.a()+StringUtil.AF(((FtpSocketBase)this).N(), dotIndex));
				}
				else
				{
					((FtpSocketBase)dataChannel).m(((FtpSocketBase)this).N()+"_"+port+"_"+ArrayUtil.a());
				}
				
			}
		}
		
		/// <summary>
		/// Prepares the data channel for the next transfer or listing, then opens it with PASV/EPSV
		/// or announces it with PORT/EPRT. It must run before RETR, STOR, LIST and the other data
		/// commands, because those replies arrive only once the data path exists.
		/// </summary>
		private void OpenDataConnection()
		{
			dataChannel.Ua("");
			dataChannel.G(false, false);
			// Waits for the data channel to report hR() before reconfiguring it. Each pass pumps
			// the control events with EP() and the data channel events for 20.
			while(!dataChannel.hR())
			{
				EP();
				dataChannel.ProcessEvents(20);
			}
			
			dataChannel.Ef();
			// With tU() equal to 3 or a clear data channel, the data channel gets mode 3.
			// Otherwise it gets mode 2 and copies the control connection's settings, including the
			// SSLSecurityFlags and SSLAlgorithmList strings, so both channels are configured
			// alike.
			if(tU() == 3||clearDataChannel)
			{
				dataChannel.Qc(3);
			}
			else
			{
				dataChannel.Qc(2);
				dataChannel.dp(hE());
				dataChannel.@do(hN());
				dataChannel.dm(hX());
				dataChannel.nx(hS());
				dataChannel.da(hh());
				dataChannel.QZ(tF());
				dataChannel.QE(this);
				dataChannel.TE("SSLSecurityFlags="+TE("SSLSecurityFlags"));
				dataChannel.TE("SSLAlgorithmList="+TE("SSLAlgorithmList"));
				dataChannel.V(base.y());
				dataChannel.y(this.k());
				dataChannel.QQ(((FtpStateBase)this).F());
				dataChannel.Qd(tE());
				dataChannel.QU(tt());
				dataChannel.a(this.N());
				dataChannel.Qk(tX());
				dataChannel.Qs(tL());
			}
			dataChannel.QL(true);
			((FtpStateBase)dataChannel).k(base.C());
			int extendedPassive = useEpsv?1:0;
			int extendedActive = useEprt?1:0;
			// When tS() holds, the extended EPSV/EPRT forms are forced regardless of UseEPSV and
			// UseEPRT, because the PORT/PASV forms below work only with dotted four-part
			// addresses.
			if(tS())
			{
				extendedPassive = extendedActive = 1;
				dataChannel.Qo(true);
			}
			if(StringUtil.Gp(dyl)==false)
			{
				dataChannel.nL(cY());
			}
			dataChannel.H(this.modeZ, modeZLevel);
			dataChannel.nK(dataLocalPort);
			dataChannel.SetDataTimeout(EK());
			try
			{
				// passiveMode true means the client opens the data connection to the address the
				// server announces. SetActiveMode(true) is what sets this flag.
				if(passiveMode)
				{
					if(extendedPassive==1)
					{
						SendCommand("EPSV");
					}
					else
					{
						SendCommand("PASV");
					}
					// Only a reply starting with "22" is parsed. Any other reply raises error 141
					// through RaiseErrorMessage without opening a data connection.
					if(s[0]=='2'&&s[1]=='2')
					{
						if(dys == null)
						{
							dataChannel.Up(null);
						}
						else
						{
							try
							{
								dataChannel.Up((ProxySettings)dys.Clone());
							}catch(System.Exception){}
						}
						
						// The address text is taken from between the first '(' and the following
						// ')'. For PASV, a reply without parentheses starts at index 4, and
						// non-digits are trimmed from both ends, so "227 Entering Passive Mode
						// 10,1,2,3,19,137." still yields "10,1,2,3,19,137".
						int start = s.IndexOf("(", System.StringComparison.Ordinal)+1;
						int end = s.IndexOf(")", start, System.StringComparison.Ordinal);
						if(extendedPassive==0)
						{
							if(start==0)
							{
								start = 4;
							}
							if(end==-1)
							{
								end = s.Length;
							}
							while(start<s.Length&&!char.IsDigit(s[start]))
							{
								start++;
							}
							while(end>start&&!char.IsDigit(s[end-1]))
							{
								end--;
							}
						}
						string reply = StringUtil.k(s, start, end);
						int port = 0;
						string address = "";
						// For EPSV the text is split on '|', and parts[3] is the port. A non-empty
						// parts[1] makes parts[2] the address; otherwise the control host from
						// cx() is used.
						if(extendedPassive!=0)
						{
							string[] parts = StringUtil.y(reply, "|", true, true);
							if(parts.Length<4)
							{
								string message="FTP protocol error: invalid server response to EPSV command.";
								throw new EdiException(141, message);
							}
							if(parts[1].Length>0)
							{
								address = parts[2];
							}
							else
							{
								address=cx();
							}
							try
							{
								port = int.Parse(parts[3]);
							}catch(System.FormatException ex)
							{
								string message = "FTP protocol error: cannot parse port ("+(EdiException.G(ex))+").";
								throw new EdiException(141, message);
							}
						}
						else
						{
							// For PASV the first four numbers form the address and the last two
							// the port. For example fields 19 and 137 give port 19*256+137 = 5001.
							string[] parts = StringUtil.m(reply, ",", true);
							if(parts.Length<6)
							{
								string message="FTP protocol error: invalid server response to PASV command.";
								throw new EdiException(141, message);
							}
							try
							{
								for(int i=0;i<2;i++)
								{
									port*=256;
									port+=int.Parse(parts[4+i]);
								}
								
							}catch(System.FormatException ex)
							{
								string message="FTP protocol error: cannot parse port ("+(EdiException.G(ex))+").";
								throw new EdiException(141, message);
							}
							// autoSelectDataIp is checked first, so UseRemoteHostAddressForPassive
							// has an effect only when AutoSelectDataIP is false.
							if(autoSelectDataIp)
							{
								address = SelectPassiveAddress(this.cx(), StringUtil.V(".", parts, 0, 4));
							}
							else if(useRemoteHostForPassive)
							{
								address = cx();
							}
							else
							address = StringUtil.V(".", parts, 0, 4);
						}
						// When the data channel reports tI() and PI session reuse is on, Ua is
						// given the control host if the announced address equals hy() but the
						// control host does not.
						if(dataChannel.tI()&&IsReusePiSslSession())
						{
							if(address.Equals(hy())&&!this.cx().Equals(hy()))
							{
								dataChannel.Ua(this.cx());
							}
						}
						dataChannel.SetUrl(address);
						dataChannel.Uo(port);
						SetDataLogFile(port, (string)null, false);
						// A failed connect is retried once after nL("") clears the address set
						// earlier from cY(). A second failure propagates to the catch at the end
						// of the method.
						try
						{
							dataChannel.p();
						}
						catch(EdiException ex)
						{
							RaiseErrorMessage(ex.G(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
							dataChannel.nL("");
							dataChannel.p();
						}
						// With BlockConnectOnPASV set, this waits until the data channel reports
						// cq() before the transfer command is sent.
						if(blockConnectOnPasv)
						{
							while(!dataChannel.cq())
							{
								EP();
							}
							
						}
					}
					else
					{
						RaiseErrorMessage(141, "Unexpected server reply.");
					}
				}
				else
				{
					// In active mode the client announces its own address. A non-empty
					// ActiveModePORTAddress is sent verbatim and replaces the whole computed
					// argument.
					dataChannel.hf(true);
					string reply = activeModePortAddress;
					if(reply == null||reply.Length==0)
					{
						int port = dataChannel.cJ();
						string address = StringUtil.Gp(activeModeIp)?dataChannel.cY():activeModeIp;
						// The extended form is "|protocol|address|port|", with protocol 1, or 2
						// when tS() holds. Any text from a '%' onward is removed from the address
						// first.
						if(extendedActive!=0)
						{
							int protocol = 1;
							if(tS())
							{
								protocol = 2;
								int scopeIndex = address.IndexOf("%", System.StringComparison.Ordinal);
								if(scopeIndex>-1)
								{
									address = StringUtil.k(address, 0, scopeIndex);
								}
							}
							reply = "|"+protocol+"|"+address+"|"+port+"|";
						}
						else
						{
							// The PORT form joins the address octets with commas and appends the
							// port split into a high and a low byte. For example port 5001 gives
							// ",19,137", since 5001/256 is 19 and 5001%256 is 137.
							string[] octets = StringUtil.m(address, ".", true);
							reply = (StringUtil.so(",", octets))+","+(port/256)+","+(port%256);
						}
						
					}
					SetDataLogFile(0, reply, extendedActive!=0);
					if(extendedActive!=0)
					{
						SendCommand("EPRT", reply);
					}
					else
					{
						SendCommand("PORT", reply);
					}
				}
			}catch(System.Exception ex){
				// Any failure while setting up the data connection puts the data channel back to
				// mode 0 and rethrows as an EdiException, so the action's cleanup sees a
				// consistent mode.
				dataChannel.l(0);
                throw new EdiException(ex);
            }
		}

		/// <summary>
		/// Events queued through the dispatcher are delivered here. On the side where
		/// CollectionUtil.u() equals dxu, dispatcher.N() runs after every event pass while
		/// dispatcher.Q() is false, even when the base call throws.
		/// </summary>
		internal override void ProcessEvents(int timeout)
		{
			try
			{
				base.ProcessEvents(timeout);
			}finally
			{
				if(CollectionUtil.u() == dxu&&!dispatcher.Q())
				{
					dispatcher.N();
				}
			}
		}
		
		/// <summary>
		/// Blocks the caller of a Raise method under the dxr lock until dispatcher.Q() returns
		/// true, calling CollectionUtil.V(dxr, 20) between checks. It is paired with ProcessEvents,
		/// which runs dispatcher.N() on the dxu side.
		/// </summary>
		private void WaitForDispatch()
		{
			bool lockTaken = false;
			object syncRoot = default(object);
			try
			{
				System.Threading.Monitor.Enter(syncRoot = dxr, ref lockTaken);
				CollectionUtil.V(dxr);
				while(!dispatcher.Q())
				{
					CollectionUtil.V(dxr, 20);
				}
				
				CollectionUtil.V(dxr);
			}finally
			{
				if(lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		
		/// <summary>
		/// Uses the control host instead of the PASV address when that address falls in the private
		/// ranges 10.x, 172.16 to 172.31, or 192.168. For example, a reply whose first two octets
		/// are 172 and 20 is replaced by the control host, while 172 and 40 is kept.
		/// </summary>
		private string SelectPassiveAddress(string controlHost, string replyAddress)
		{
			if(controlHost.Equals(replyAddress))
			{
				return controlHost;
			}
			string[] octets = StringUtil.m(replyAddress, ".", true);
			int first = StringUtil.kG(octets[0]);
			int second = StringUtil.kG(octets[1]);
			if((first == 10||(first == 172&&(second >= 16&&second < 32))||(first == 192&&second == 168)))
			{
				return controlHost;
			}
			return replyAddress;
		}

		internal override void SetConnectionState()
		{
			eak = 3;
		}
		
		/// <summary>
		/// Opens the control connection through cP() and then follows tU(). Values 0 and 2 (except
		/// value 0 on a port other than 21) read the greeting, send AUTH, call tm(), and for TLS
		/// send HOST, log in and protect the data channel. Value 1 calls tm() before reading the
		/// greeting, and value 3 reads it directly.
		/// </summary>
		private void ConnectAndNegotiate()
		{
			cP();
			bool greetingRead = false;
			bool hostSent = false;
			switch(tU())
			{
				case 0:
				case 2:
				{
					// With value 0 on a port other than 21, tm() is called right away and no AUTH
					// is sent. The greeting is then read after the switch.
					if(tU()==0&&hP()!=21)
					{
						tm();
						break;
					}
					ReadResponse(false);
					greetingRead = true;
					SendCommand("AUTH", authWithSsl?"SSL":"TLS");
					tm();
					// With AUTH SSL nothing more happens here. loggedIn stays false, so the
					// connect action in PerformAction calls Login itself.
					if(!authWithSsl)
					{
						if(StringUtil.Gp(virtualHostName)==false)
						{
							SendCommand("HOST", virtualHostName);
							hostSent = true;
						}
						Login();
						if(!clearDataChannel)
						{
							SendCommand("PBSZ 0");
							SendCommand("PROT P");
						}
					}

					break;
				}
				case 1:
				{
					tm();
		
					break;
				}
				case 3:
				{
					break;
				}
			}
			// Every path except the AUTH one reaches this read, which consumes the server greeting
			// before any later command.
			if(!greetingRead)
			{
				ReadResponse(false);
			}
			// HOST is sent at most once, either before login in the AUTH TLS path or here after
			// the greeting.
			if(hostSent==false&&StringUtil.Gp(virtualHostName)==false)
			{
				SendCommand("HOST", virtualHostName);
			}
		}
		
		/// <summary>
		/// Sends USER and reads its reply by hand, without ReadResponse, so that it can react to a
		/// "220-" banner. In that case it sends USER again with FTPProxyUser, or with the part of
		/// the user name before '@' (for example "name@site" becomes "name"). It then sends PASS,
		/// the optional proxy USER/PASS pair and ACCT. loggedIn is set once all of these have been
		/// sent.
		/// </summary>
		private void Login()
		{
			if(userName.Length>0)
			{
				SendCommand("USER", userName, false, false);
				// Skips empty lines and, when MultilineBanner is on, lines that do not start with
				// a digit.
				do
				{
					cd();
					nW(false);
					RaiseLogMessage(1, s);
				}while(s.Length==0||(multilineBanner&&!char.IsDigit(s[0])));
				
				if(s.StartsWith("220-", System.StringComparison.Ordinal))
				{
					string proxyLogin = proxyUser;
					if(proxyLogin.Length == 0)
					{
						int atIndex = userName.IndexOf("@", System.StringComparison.Ordinal);
						if(atIndex > -1)
						{
							proxyLogin = StringUtil.k(userName, 0, atIndex);
						}
						else
						{
							proxyLogin = userName;
						}
					}
					SendCommand("USER", proxyLogin, false, true);
				}
				else if(s[3] == '-')
					ReadResponse(false);
				else
				{
					responseRead = true;
					HandleReplyCode(true, true);
				}
			}
			// PASS is also sent with an empty password when the USER reply starts with "331".
			if(password.Length>0||s.StartsWith("331", System.StringComparison.Ordinal))
			{
				SendCommand("PASS", password);
			}
			if(proxyType==1&&proxyUser.Length>0)
			{
				SendCommand("USER", proxyUser, false, true);
				if(proxyPassword.Length>0)
				{
					SendCommand("PASS", proxyPassword);
				}
			}
			if(account.Length>0)
			{
				SendCommand("ACCT", account);
			}
			loggedIn = true;
		}

		public override void SetConnected(bool connected)
		{
			// Connecting runs the same sequence as BeginConnect when cq() is false. Disconnecting
			// closes the base connection and calls G(false, false) on the data channel.
			if(connected)
			{
				if(!cq())
				{
					RaiseLogMessage(2, "Connecting to FTP server at " + cx() + ":" + hP() + ".");
					nd(true);
					ConnectAndNegotiate();
				}
			}
			else
			{
				base.SetConnected(connected);
				dataChannel.G(false, false);
			}
		}
		
		internal override void CloseConnection()
		{
			PerformAction(0);
		}
		
		/// <summary>
		/// Runs one numbered action while holding the dxr lock for its checks and its main work.
		/// Only actions 0 and 1 may interrupt a running action: action 1 sends the abort bytes and
		/// ABOR and waits until the running action clears currentAction, and action 0 closes the
		/// connection. Other actions first connect through action 2 when cq() is false, then send
		/// their commands, then drain the data channel, close owned streams and read any pending
		/// reply, and finally set currentAction back to 0 and report the error through Tn.
		/// </summary>
		private void PerformAction(int action)
		{
			object syncRoot = default(object);
			bool stateLocked = false;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = dxr, ref stateLocked);
				if(this.currentAction != 0)
				{
					// A second action that is neither close (0) nor abort (1) while one is running
					// fails with error 143.
					if(action != 1&&action != 0)
					{
						throw new EdiException(143, "Busy performing current action.");
					}
					bool waitForIdle = action == 1;
					bool abortSent = false;
					if(action == 1)
					{
						// Writes the abort byte sequence through Uy and then sends ABOR without
						// reading the reply, because the running action still owns the reply
						// stream. If sending fails, the abort falls back to a full close.
						try
						{
							byte[] abortSequence = new byte[]{255, 244, 255, 242};
							ad(true);
							this.Uy(abortSequence);
							SendCommand("ABOR", (string)null, false, false);
							abortSent = true;
						}catch(EdiException ex)
						{
							RaiseErrorMessage(141, "Failed to send ABOR command: " + EdiException.G(ex));
							action = 0;
						}
					}
					if(action == 0)
					{
						base.CloseConnection();
						dataChannel.G(false, false);
					}
					// Waits for the running action to finish and reset currentAction. The limit is
					// E times the base's d when E is positive, otherwise 10000, and error 201
					// "Timeout." is thrown when it passes.
					if(waitForIdle)
					{
						CollectionUtil.V(dxr);
						MessageOriginator deadline = new MessageOriginator().N(E > 0?E*((FtpSocketBase)this).d:10000);
						while(currentAction != 0)
						{
							if(deadline.C(MessageOriginator.i()) < 0)
							{
								throw new EdiException(201, "Timeout.");
							}
							CollectionUtil.V(dxr, 20);
						}
						
					}
					// After the interrupted action has finished, the reply to ABOR is read here so
					// it does not appear as the reply to the next command.
					if(abortSent)
					{
						ReadResponse(false);
					}
					return;
				}
				// With no action running, close and abort have nothing to do.
				if(action == 0||action == 1)
				{
					return;
				}
				else if(action == 24)
				{
					// Reset is refused while cq() is true.
					if(cq())
					{
						throw new EdiException(143, "Busy performing current action.");
					}
					InitializeState();
					return;
				}
				Ef();
			}
			finally
			{
				if(stateLocked)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			// Every action except connect (2) and quit (3) first runs the connect action when cq()
			// is false. That recursive call takes and releases the lock itself and leaves
			// currentAction at 0 before this call claims it.
			if(!cq())
			{
				switch(action)
				{
					case 2:
					case 3:
						break;
					default:
						PerformAction(2);
						break;
				}
			}
			currentAction = action;
			ByteStream uploadStream = null;
			ByteStream downloadStream = null;
			FileLocator localFile = null;
			if(u.Length>0)
			{
				localFile = new FileLocator(u);
			}
			// ownsStream starts from dzd and becomes true when this method opens a local file
			// stream. Only owned streams are closed in the cleanup below.
			bool ownsStream = dzd;
			long startOffset = 0;
			try
			{
				// A StartByte that is not a number fails with error 202 before any command is
				// sent. The parsed offset drives the append mode for downloads and the seek for
				// uploads, while the text is sent as the REST argument.
				if(startByte != null&&startByte.Length>0)
				{
					startOffset = long.Parse(startByte);
				}
			}catch(System.FormatException ex)
			{
				string message = "Invalid StartByte: " + EdiException.G(ex);
				throw new EdiException(202, message);
			}
			dataChannel.C(startOffset);
			EdiException error = null;
			try
			{
				bool actionLocked = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot = dxr, ref actionLocked);
					switch(action)
					{
						case 2:
						{
							// loggedIn is cleared so it can be detected whether
							// ConnectAndNegotiate already logged in; if it did not, Login runs
							// here. The PROT, CCC, TYPE, MODE and CWD commands then follow in this
							// order.
							loggedIn = false;
							SetConnected(true);
							if(!loggedIn)
							{
								Login();
							}
							if(clearDataChannel)
							{
								SendCommand("PBSZ 0");
								SendCommand("PROT C");
							}
							else
							{
								// PROT P is sent after login only for implicit connections: tU()
								// equal to 1, or tU() equal to 0 on a port other than 21, and only
								// when UseProtWhenImplicit is on.
								if(useProtWhenImplicit&&(tU() == 1||(tU() == 0&&hP() != 21)))
								{
									SendCommand("PBSZ 0");
									SendCommand("PROT P");
								}
							}
							if(clearCommandChannel)
							{
								SendCommand("CCC");
								tD();
							}
							if(TransferType == 1)
							{
								SendCommand("TYPE", "A");
							}
							else if(TransferType == 2)
							{
								SendCommand("TYPE", "I");
							}
							if(modeZ)
							{
								SendCommand("MODE", "Z");
								SendCommand("OPTS MODE Z LEVEL", "" + modeZLevel);
							}
							// A stored remote directory is entered as part of connecting, and ".."
							// is sent as CDUP. The cached directory entries are cleared because
							// they belonged to the previous directory.
							if(remoteDirectory.Length > 0)
							{
								if(!remoteDirectory.Equals(".."))
								{
									SendCommand("CWD", remoteDirectory);
								}
								else
								{
									SendCommand("CDUP");
								}
								dirEntries.Clear();
							}
							break;
						}
		
						case 16:
						{
							if(!remoteDirectory.Equals(".."))
							{
								SendCommand("CWD", remoteDirectory);
							}
							else
							{
								SendCommand("CDUP");
							}
							dirEntries.Clear();
							break;
						}
		
						case 3:
						{
							// QUIT is sent only when cq() holds. Whatever the outcome, the finally
							// block calls SetConnected(false), calling tD() first when
							// StopSSLBeforeDisconnecting is set and eai is 3. A failure with code
							// 301 is logged as a forced disconnect.
							if(cq())
							{
								try
								{
									SendCommand("QUIT");
								}catch(EdiException ex)
								{
									if(ex.G() == 301)
									{
										RaiseLogMessage(2, "Forcing disconnection from FTP server.");
									}
									Tn(ex);
								}finally{
									if(stopSslBeforeDisconnect&&eai==3)
									{
										tD();
									}
									SetConnected(false);
								}
							}

		
							break;
						}
		
						case 4:
						{
							// The checks run before any file is opened. An existing local file
							// with Overwrite off is an error unless appending, and a missing local
							// file is an error when StartByte is above 0 or AppendToLocalFile is
							// set.
							if(!overwriteLocalFile&&localFile!=null&&localFile.o()&&!appendToLocalFile)
							{
								throw new EdiException(148, "LocalFile already exists and Overwrite is False.");
							}
							if(remoteFile==null||remoteFile.Length==0)
							{
								throw new EdiException(146, "Please specify a remote file for download.");
							}
							if(localFile != null)
							{
								if(startOffset>0&&!localFile.o())
								{
									throw new EdiException(145, "Local file does not exist and StartByte > 0");
								}
								if(appendToLocalFile&&!localFile.o()) {
									throw new EdiException(145, "Local file does not exist and AppendToLocalFile=True");
								}

								// The output file is opened in append mode when resuming at an
								// offset or appending, so existing content is kept.
								downloadStream = new FileOutputSink(new FileOutputStream(localFile, startOffset>0||appendToLocalFile));
								ownsStream = true;
							}
							else
							downloadStream = ebg;
							// ebi is indexed by direction: index 1 holds the download total and
							// index 0 the upload total. RaiseDataChunk reads the entry for the
							// direction it reports to work out percent done.
							ebi[1].a = 0;
							if(calculatePercentDone)
							{
								try
								{
									// A SIZE reply such as "213 1048576" gives a total of 1048576
									// after the first four characters are removed. A SIZE failure
									// is swallowed, so the total stays 0 and the download still
									// proceeds.
									SendCommand("SIZE", remoteFile);
									ebi[1].a = long.Parse(StringUtil.AF(s, 4));
								}catch(EdiException){}
							}
							// Mode 1 is used when there is no output stream (ebg is null) and mode
							// 3 when there is one. The mode is set before OpenDataConnection so
							// the channel is ready when RETR's data arrives.
							dataChannel.l(downloadStream == null?1:3);
							OpenDataConnection();
							dataChannel.H(downloadStream);
							if(startByte.Length>0&&!startByte.Equals("0"))
							{
								SendCommand("REST", startByte);
							}
							SendCommand("RETR", remoteFile);
							// Blocks until the data channel's V() returns to 0, pumping control
							// events with EP() meanwhile.
							while(dataChannel.V()!=0)
							{
								EP();
							}
							break;
						}
		
						case 5:
						case 12:
						case 13:
						{
							// STOU (action 13) may run without a remote file name, but STOR and
							// APPE need one. Every upload needs either a local file or a stream in
							// base.o.
							if(action != 13&&(remoteFile==null||remoteFile.Length==0))
							{
								throw new EdiException(146, "Please specify a remote file for upload.");
							}
							if(localFile == null&&base.o==null)
							{
								throw new EdiException(145, "Please specify a local file for upload.");
							}
							// A stream already in base.o is used as it is and is closed afterward
							// only when dzd made ownsStream true. Otherwise a buffered file source
							// is opened and marked as owned.
							uploadStream = base.o;
							ebi[1].a = 0;
							if(uploadStream == null)
							{
								uploadStream = new BufferedOutputStream(new FileInputSource(localFile));
								ownsStream = true;
								if(calculatePercentDone)
								{
									ebi[0].a = localFile.N();
								}
							}
							else
							{
								if(calculatePercentDone)
								{
									try
									{
										ebi[0].a = base.o.Zs();
									}catch(System.IO.IOException){}
								}
							}
							// A non-zero StartByte skips the source ahead through cZ before
							// sending, and REST below tells the server the same offset.
							if(startOffset!=0)
							{
								uploadStream.cZ(startOffset);
							}
							dataChannel.l(2);
							OpenDataConnection();
							dataChannel.y(uploadStream);
							if(startByte.Length>0&&!startByte.Equals("0"))
							{
								SendCommand("REST", startByte);
							}
							switch(action)
							{
								case 5:
									SendCommand("STOR", remoteFile);
									break;
				
								case 12:
									SendCommand("APPE", remoteFile);
									break;
				
								case 13:
									SendCommand("STOU", remoteFile);
									break;
							}
							while(dataChannel.V()!=0)
							{
								EP();
							}
							break;
						}
		
						case 6:
						{
							SendCommand("DELE", remoteFile);
							break;
						}
		
						case 7:
						{
							SendCommand("RNFR", remoteFile);
							SendCommand("RNTO", renameTarget);
							break;
						}
		
						case 8:
						{
							dirEntries.Clear();
							// MLST is used only when UseMLST is on and UseMLSD is off. Its entry
							// line comes back in the control reply, so no data connection is
							// opened; the leading space and trailing CRLF are removed and the line
							// is parsed as format 6.
							if(useMlst&&!useMlsd)
							{
								SendCommand("MLST", applyFileMaskLocally?"":remoteFile);
								if(multilineReply.Length>3&&multilineReply[0]==' ')
								{
									ParseListingLine(StringUtil.k(multilineReply, 1, multilineReply.Length-"\r\n".Length), 6);
								}
							}
							else
							{
								dataChannel.l(useMlsd?6:4);
								OpenDataConnection();
								// With ApplyFileMaskLocally on, the listing command is sent
								// without the mask, and ParseListingLine filters names against
								// remoteFile instead.
								SendCommand(useMlsd?"MLSD":"NLST", applyFileMaskLocally?"":remoteFile);
								while(dataChannel.V()!=0)
								{
									EP();
								}
							}
							break;
						}
		
						case 9:
						{
							dirEntries.Clear();
							if(useMlst&&!useMlsd)
							{
								SendCommand("MLST", applyFileMaskLocally?"":remoteFile);
								if(multilineReply.Length>3&&multilineReply[0]==' ')
								{
									ParseListingLine(StringUtil.k(multilineReply, 1, multilineReply.Length-"\r\n".Length), 6);
								}
							}
							else
							{
								dataChannel.l(useMlsd?6:5);
								OpenDataConnection();
								SendCommand(useMlsd?"MLSD":"LIST", applyFileMaskLocally?"":remoteFile);
								while(dataChannel.V()!=0)
								{
									EP();
								}
							}
							break;
						}
		
						case 10:
						{
							SendCommand("MKD", remoteFile);
							break;
						}
		
						case 11:
						{
							SendCommand("RMD", remoteFile);
							break;
						}
		
						case 14:
						{
							SendCommand("TYPE", "A");
							TransferType = 1;
							break;
						}
		
						case 15:
						{
							SendCommand("TYPE", "I");
							TransferType = 2;
							break;
						}
		
						case 18:
						{
							SendCommand("SIZE", remoteFile);
							break;
						}
		
						case 19:
						{
							SendCommand("MDTM", remoteFile);
							break;
						}
		
						case 20:
						{
							SendCommand("MODE", "Z");
							break;
						}
		
						case 21:
						{
							SendCommand("MODE", "S");
							break;
						}
		
						case 22:
						{
							SendCommand("OPTS MODE Z LEVEL", "" + modeZLevel);
							break;
						}
		
						case 17:
						{
							// Without a custom command this only reads a reply. singleLineResponse
							// decides whether a preliminary reply ends the read.
							if(customCommand != null&&customCommand.Length>0)
							{
								SendCommand(customCommand, (string)null, singleLineResponse);
							}
							else
							{
								ReadResponse(singleLineResponse);
							}
							break;
						}
					}
				}
				finally
				{
					if(actionLocked)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			catch(System.IO.IOException ex)
			{
				// Errors from the action are kept rather than thrown, so the drain, stream closing
				// and state reset below always run.
				string message = "Could not open LocalFile: " + EdiException.G(ex);
				error = new EdiException(303, message);
			}
			catch(EdiException ex)
			{
				error = new EdiException(ex);
			}
			catch(System.Exception ex)
			{
				string message = "Unknown error: " + EdiException.G(ex);
				error = new EdiException(ex, 0, message);
			}
			
			// When the action itself raised nothing, any error the base recorded through V() is
			// taken instead.
			if(error == null)
			{
				error = ((EmptyBytes)this).V();
			}
			Tn(null);
			try
			{
				bool drainLocked = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot = dxr, ref drainLocked);
					// Drains the data channel, then calls G(false, false) and e(), then waits for
					// V() to reach 0, so no transfer is left running when the action ends.
					while(dataChannel.hk())
					{
						EP();
					}
					dataChannel.G(false, false);
					((IDataChannel)dataChannel).e();
					while(dataChannel.V()!=0)
					{
						EP();
					}
				}
				finally
				{
					if(drainLocked)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			catch(System.Exception ex)
			{
				if(error == null)
				{
					error = new EdiException(ex);
				}
			}
			finally{
				// Streams are closed only when this call owns them. A failure to close is ignored
				// so that the time preservation and reply reading still run.
				if(downloadStream != null&&ownsStream)
				{
					try
					{
						downloadStream.ZL();
					}catch(System.IO.IOException){}
					downloadStream = null;
				}
				try
				{
					if(uploadStream != null&&ownsStream)
					{
						uploadStream.ZL();
					}
					uploadStream = null;
				}
				catch(System.Exception)
				{
				}
				try
				{
					// After a download the modification time comes from MDTM in "yyyyMMddHHmmss"
					// form. Digits after a '.' are parsed as an integer and added as milliseconds,
					// and the result is set on the local file as milliseconds since the Unix
					// epoch. Failures are only reported through error 142.
					if(action == 4&&localFile != null&&preserveFileTime)
					{
						SendCommand("MDTM", remoteFile);
						string timeText = StringUtil.AF(base.s, 4);
						int dotIndex = timeText.IndexOf(".", System.StringComparison.Ordinal);
						int milliseconds = 0;
						if(dotIndex > 0)
						{
							milliseconds = int.Parse(StringUtil.AF(timeText, dotIndex+1));
							timeText = StringUtil.k(timeText, 0, dotIndex);
						}
						if(timeText.Length == 14)
						{
							System.DateTime modified = System.DateTime.ParseExact(timeText, "yyyyMMddHHmmss", null);
							localFile.o((long)(modified.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds+milliseconds));
						}
					}
					// After an upload the local file's modification time is sent with MFMT,
					// formatted by MessageOriginator.o(""), and the reply read stops at a
					// preliminary reply.
					if(action == 5&&localFile != null&&preserveFileTime)
					{
						long modifiedTime = localFile.C();
						MessageOriginator timestamp = new MessageOriginator(modifiedTime);
						string formattedTime = timestamp.o("");
						SendCommand("MFMT", formattedTime+" "+remoteFile, true, true);
					}
				}catch(System.Exception ex)
				{
					RaiseErrorMessage(142, "Failed to preserve file time. Error: " + EdiException.G(ex));
				}
			}
			if(error!=null)
			{
				// A failed download that left a zero-length local file calls localFile.u() on it.
				if(action == 4&&localFile != null&&localFile.N() == 0)
				{
					localFile.u();
				}
				// Error code 301 is given the message "Interrupted." when cq() is still true and
				// "Timeout." otherwise.
				if(error.G() == 301)
				{
					string message = cq()?"Interrupted.":"Timeout.";
					error = new EdiException(error, error.G(), message);
				}
			}
			
			if(error == null)
			{
				error = ((EmptyBytes)this).V();
			}
			Tn(null);
			try
			{
				// A command whose reply was never read (for example ABOR sent without reading, or
				// a transfer that ended early) has that reply consumed here. It throws only when
				// no error has been recorded yet.
				if(!responseRead&&cq())
				{
					ReadResponse(false, error == null);
				}
			}catch(System.Exception ex)
			{
				if(error == null)
				{
					error = new EdiException(ex);
				}
			}
			finally{
				EL();
				// The finally block clears IgnorableErrors, the data channel mode and the busy
				// flag even when the reply read fails, so the next action can start.
				ignorableErrors = new string[0];
				dataChannel.l(0);
				currentAction = 0;
			}
			// A failed connect action that still left cq() true is disconnected, so no
			// half-negotiated session remains.
			if(error != null&&action == 2&&cq())
			{
				SetConnected(false);
			}
			Tn(error);
			bk();
		}
		
		/// <summary>
		/// Parses one listing line into a name, size, time and directory flag and passes it to
		/// RecordDirEntry. Format 4 (NLST) takes the whole line as the name, and format 6
		/// (MLSD/MLST) reads facts. Other lines are tried in order against the custom pattern, the
		/// DirEntryFormat, and the Unix, Windows and third built-in patterns. Any exception records
		/// the raw line as the name with size 0.
		/// </summary>
		public void ParseListingLine(string line, int format)
		{
			int index = 0;
			// Lines starting with any IgnoreEntries prefix, compared case-insensitively, are
			// dropped before any parsing.
			while(index<ignoreEntries.Length)
			{
				if(line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(ignoreEntries[index].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal))
				{
					return;
				}
				index++;
			}
			
			try
			{
				// "total" summary lines are skipped only while CheckTotalEntry is on; otherwise
				// they go through the parsers like any other line.
				if(line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal)&&checkTotalEntry)
				{
					return;
				}
				string name = "";
				string modified = "";
				long size = 0;
				bool isDirectory = false;
				RegexMatchResult match = null;
				if(format == 4)
				{
					name = line;
				} else if(format == 6)
				{
					// Reads "key=value;" facts until a part starts with a space or no ';' is left,
					// then takes the rest after its first character as the name. For example
					// "type=dir;size=0; docs" gives a directory named "docs", and
					// "type=file;size=42; a.txt" gives size 42. Keys and values are lower-cased,
					// but the name is not.
					string rest = line;
					int separatorIndex = -1;
					do
					{
						separatorIndex = rest.IndexOf(";", System.StringComparison.Ordinal);
						if(separatorIndex < 0||rest[0] == ' ')
						{
							name = StringUtil.AF(rest, 1);
							break;
						}
						string fact = StringUtil.k(rest, 0, separatorIndex);
						rest = StringUtil.AF(rest, separatorIndex+1);
						int equalsIndex = fact.IndexOf("=", System.StringComparison.Ordinal);
						if(equalsIndex > 0)
						{
							string key = StringUtil.k(fact, 0, equalsIndex);
							string value = StringUtil.AF(fact, equalsIndex+1);
							key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							if(key.Equals("type"))
							{
								isDirectory = value.Equals("dir");
							}
							else if(key.Equals("modify")) {
								modified = value;
							}
							else if(key.Equals("size"))
							{
								size = long.Parse(value);
							}
						}
					}while(separatorIndex >= 0);
				}else if(dirEntryRegex != null&&(match = dirEntryRegex.u(line)).a())
				{
					// Each group set to -1 in the pattern is skipped, so that field keeps its
					// default of "", 0 or false.
					if(this.patternDirGroup != -1)
					{
						isDirectory = match.F(this.patternDirGroup).Equals(patternDirValue);
					}
					if(patternSizeGroup != -1)
					{
						string sizeText = match.F(patternSizeGroup);
						if(sizeText != null&&sizeText.Length>0)
						{
							size = long.Parse(PatternMatcher.D(sizeText, ",", ""));
						}
					}
					if(patternTimeGroup != -1)
					{
						modified = match.F(patternTimeGroup);
					}
					if(patternNameGroup != -1)
					{
						name = match.F(patternNameGroup);
					}
				}
				else if(dirEntryFormat != null)
				{
					dirEntryFormat.o(line);
					isDirectory = dirEntryFormat.G();
					size = dirEntryFormat.F();
					modified = dirEntryFormat.Q();
					name = dirEntryFormat.e();
				}
				else if((match = unixListingRegex.u(line)).a())
				{
					// Size texts in this and the later branches are parsed with long.Parse. In the
					// Windows form a "<DIR>" column marks a directory and leaves the size at 0.
					isDirectory = StringUtil.Ai(match.F(1), "d");
					size = long.Parse(match.F(2));
					modified = match.F(3);
					name = match.F(4);
				}
				else if((match = windowsListingRegex.u(line)).a())
				{
					modified = match.F(1);
					isDirectory = StringUtil.Ai(match.F(2), "<DIR>");
					if(!isDirectory)
					{
						size = long.Parse(PatternMatcher.D(match.F(2), ",", ""));
					}
					name = match.F(3);
				}
				else if((match = altListingRegex.u(line)).a())
				{
					name = match.F(3);
					string sizeText = match.F(1);
					if(sizeText != null&&sizeText.Length>0)
					{
						size = long.Parse(PatternMatcher.D(sizeText, ",", ""));
					}
					modified = match.F(2);
					isDirectory = false;
				}
				// With ApplyFileMaskLocally on, entries whose name fails FileMaskMatcher.G against
				// remoteFile are dropped. A line that matched no parser has name "" and still
				// reaches this check.
				if(applyFileMaskLocally&&!FileMaskMatcher.G(name, remoteFile, true))
				{
					return;
				}
				RecordDirEntry(line, name, isDirectory, size, modified);
			}
			catch(System.Exception)
			{
				RecordDirEntry(line, line, false, 0, "");
			}
		}
		
		public override void RaiseRawMessage(string command, int responseCode, string responseString, string replyString)
		{
			if(ftpListener!=null)
			{
				ftpListener.Y(command, responseCode, responseString);
			}
		}
		
		public override void RaiseProgressStep(int step)
		{
			// When synchronizeEvents is on and CollectionUtil.u() differs from dxu, the event is
			// queued on the dispatcher, and the caller waits in WaitForDispatch until the dxu side
			// has delivered it. Otherwise the listener is called directly.
			if(synchronizeEvents&&dxu != null&&CollectionUtil.u() != dxu)
			{
				dispatcher.a(step);
				WaitForDispatch();
			}
			else if(ftpListener != null)
			{
				ftpListener.b(step);
			}
		}

		public override void RaiseDataChunk(int direction, long bytesTransferred, byte[] data)
		{
			if(synchronizeEvents&&dxu != null&&CollectionUtil.u() != dxu)
			{
				dispatcher.Mc(direction, bytesTransferred, data);
				WaitForDispatch();
			}
			else if(ftpListener != null)
			{
				// Percent done comes from ebi for the reported direction when CalculatePercentDone
				// is on; otherwise 0 is passed.
				ftpListener.Y(direction, bytesTransferred, calculatePercentDone?ebi[direction].e(bytesTransferred) : 0, data);
			}
		}
		
		public override void RaiseDataStep(int step)
		{
			if(synchronizeEvents&&dxu != null&&CollectionUtil.u() != dxu)
			{
				dispatcher.r(step);
				WaitForDispatch();
			}
			else if(ftpListener != null)
			{
				ftpListener.f(step);
			}
		}
		
		public override void RaiseErrorMessage(int code, string message)
		{
			if(ftpListener != null)
			{
				ftpListener.L(code, message);
			}
		}

		public override void RaiseLogMessage(int level, string message)
		{
			if(ftpListener != null)
			{
				ftpListener.fU(level, message);
			}
		}

		/// <summary>
		/// Either hands the entry to the dispatcher when another thread must deliver it, or stores
		/// it and notifies the listener. On the dispatcher path nothing is stored here.
		/// </summary>
		public void RecordDirEntry(string command, string remoteFile, bool isDirectory, long size, string modified)
		{
			if(synchronizeEvents && dxu != null && CollectionUtil.u() != dxu)
			{
				dispatcher.t(command, remoteFile, isDirectory, size, modified);
				WaitForDispatch();
			}
			else 
			{
				// maxDirEntries -1 stores every entry, 0 stores none, and a positive value stops
				// storing at that count. The listener is notified for every entry in all three
				// cases.
				if(maxDirEntries == -1||(maxDirEntries > 0&&dirEntries.Count < maxDirEntries))
				{
					DirEntryRecord entry = new DirEntryRecord(command, remoteFile, isDirectory, false, size, modified);
					dirEntries.Add(entry);
				}
				if(ftpListener != null)
				{
					ftpListener.Yh(command, remoteFile, isDirectory, size, modified);
				}
			}
		}
		
		private EventDispatcher dispatcher = null;
		private bool synchronizeEvents = true;
		private NodeList dirEntries = new NodeList();
		private bool calculatePercentDone = true;
		private bool preserveFileTime = false;
		private bool modeZ = false;
		private int modeZLevel = 7;
		private bool useMlsd = false;
		private bool useMlst = false;
		private bool checkTotalEntry = true;
		private string multilineReply = "";
		private string virtualHostName = "";
		private bool applyFileMaskLocally = false;
		private int dataLocalPort = 0;
        public byte[] RawDirListBytes = EmptyBytes.f;
		private bool clearCommandChannel = false;
		private bool clearDataChannel = false;
		private bool authWithSsl = false;
		private bool useProtWhenImplicit = true;
		private bool stopSslBeforeDisconnect = false;
		private bool disconnectDiOnSslComplete = false;
		private bool reuseSslSessionInDi = true;
		private bool reusePiSslSession = true;
		private string customCommand = "";
		private DataChannel dataChannel = null;
		/// <summary>
		/// Non-zero while PerformAction is running an action. Setters that need the connection idle
		/// throw error 143 when it is set, and an abort waits for it to return to 0.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// 1 means ASCII (TYPE A) and 2 means binary (TYPE I). Other values make the connect action
		/// send no TYPE command.
		/// </summary>
		internal int TransferType = 0;
		/// <summary>
		/// Kept as text because it is sent verbatim as the REST argument. It is also parsed to a
		/// long for the local file offset.
		/// </summary>
		private string startByte = "0";
		private string[] ignoreEntries = new string[0];
		/// <summary>
		/// Three-digit reply codes that HandleReplyCode accepts without throwing. PerformAction
		/// resets the list after every action.
		/// </summary>
		private string[] ignorableErrors = new string[0];
		private bool multilineBanner = false;
		private bool passiveMode = false;
		private string userName = "";
		private string proxyUser = "";
		private string proxyPassword = "";
		private int proxyType = 0;
		private string password = "";
		private string account = "";
		private bool loggedIn = false;
		private string remoteDirectory = "";
		private string remoteFile = "";
		private string renameTarget = "";
		private bool singleLineResponse = false;
		/// <summary>
		/// False from the moment SendCommand sends a command until its reply has been read.
		/// PerformAction checks it to read any reply still pending.
		/// </summary>
		private bool responseRead = false;
		private bool overwriteLocalFile = true;
		private bool appendToLocalFile = false;
		private bool useEpsv = false;
		private bool useEprt = false;
		private bool blockConnectOnPasv = false;
		private bool useRemoteHostForPassive = false;
		private bool autoSelectDataIp = true;
		private string activeModePortAddress = "";
		private int maxDirEntries = -1;
		private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
		private string activeModeIp = "";
		private DirEntryFormat dirEntryFormat = null;
		private PatternMatcher dirEntryRegex = null;
		private string dirEntryPattern = "";
		/// <summary>
		/// Group numbers taken from the custom listing pattern. -1 means the field is not taken
		/// from the match.
		/// </summary>
		private int patternSizeGroup = -1;
		private int patternTimeGroup = -1;
		private int patternNameGroup = -1;
		private int patternDirGroup = -1;
		private string patternDirValue = "";
		private PatternMatcher unixListingRegex = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
		private PatternMatcher windowsListingRegex = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
		private PatternMatcher altListingRegex = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
		private IFtpListener ftpListener = null;
	}
}
