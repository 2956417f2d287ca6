/*
 * Maps named configuration properties and remote actions of an SSH session onto four persistent
 * channel objects, one each for shell, exec, SCP and SFTP, selected by channelType, and relays
 * channel callbacks to a listener. ApplyConfiguration either returns a property as a string,
 * stores a value on the matching channel, or calls an action method. Action methods check
 * channelType and then call RunMethod, which holds syncRoot while it drives the channel and stores
 * any returned operation id in pendingOperations. The Report methods remove finished ids from that
 * table before firing listener events, and CancelAllOperations depends on this to stop calling
 * FinalizeChannels.
 */
namespace ConnectionProperties
{
	using System;
	using System.Collections;

	internal sealed partial class SshSession2 : SecureShellClient, ISessionStatus
	{
		/// <summary>
		/// Channel type codes compared with channelType; GetChannelTypeName and OpenSessionChannel
		/// switch on the same four values.
		/// </summary>
		private const int ChannelShell = 0;
		private const int ChannelExec = 1;
		private const int ChannelScp = 2;
		private const int ChannelSftp = 3;

		/// <summary>
		/// Operation codes for RunMethod. The SFTP codes 9 through 31 must stay contiguous, because
		/// RunMethod tests that range with &gt;= and &lt;= to attach the SFTP channel. Each Start
		/// variant sits next to its plain code and makes the SFTP call receive true as its flag.
		/// </summary>
		private const int MethodShellExecute = 1;
		private const int MethodShellStart = 2;
		private const int MethodExecExecute = 3;
		private const int MethodExecStart = 4;
		private const int MethodScpDownload = 5;
		private const int MethodScpStartDownload = 6;
		private const int MethodScpUpload = 7;
		private const int MethodScpStartUpload = 8;
		private const int MethodSftpOpen = 9;
		private const int MethodSftpCreateFile = 10;
		private const int MethodSftpStartCreateFile = 11;
		private const int MethodSftpDeleteFile = 12;
		private const int MethodSftpStartDeleteFile = 13;
		private const int MethodSftpRenameFile = 14;
		private const int MethodSftpStartRenameFile = 15;
		private const int MethodSftpReadFileInfo = 16;
		private const int MethodSftpReadFileAttributes = 17;
		private const int MethodSftpUpdateFileAttributes = 18;
		private const int MethodSftpStartUpdateFileAttributes = 19;
		private const int MethodSftpMakeDirectory = 20;
		private const int MethodSftpStartMakeDirectory = 21;
		private const int MethodSftpRemoveDirectory = 22;
		private const int MethodSftpStartRemoveDirectory = 23;
		private const int MethodSftpListDirectory = 24;
		private const int MethodSftpStartListDirectory = 25;
		private const int MethodSftpDownload = 26;
		private const int MethodSftpStartDownload = 27;
		private const int MethodSftpUpload = 28;
		private const int MethodSftpStartUpload = 29;
		private const int MethodSftpAppend = 30;
		private const int MethodSftpStartAppend = 31;

		/// <summary>
		/// Codes carried by EdiException or OnStatusMessage for the failures raised in this class.
		/// </summary>
		private const int ErrorChannelUnavailable = 1020;
		private const int ErrorWrongChannelType = 1039;
		private const int ErrorCanceled = 1040;
		private const int ErrorAttributesRequired = 1100;
		private const int ErrorMissingTransferTarget = 1101;
		private const int ErrorRemotePathRequired = 1106;
		private const int ErrorRemoteFileRequired = 1107;

		/// <summary>
		/// Thresholds used by LogModes: a level above 1 enables packet logging, and a level above 2
		/// also sets the third FormatPacketLog argument.
		/// </summary>
		private const int LogLevelInfo = 1;
		private const int LogLevelVerbose = 2;

		/// <summary>
		/// Returns the closeRequested flag, which CloseSession sets under syncRoot for SCP
		/// sessions.
		/// </summary>
		public bool IsLogSftpFileDataEnabled()
		{
			bool ac = this.closeRequested;
			return ac;
		}

		/// <summary>
		/// The counter is incremented before the string is built, so the first id ends in ".1". For
		/// example, a hash code of 4711 and a counter going from 0 to 1 give "4711.1". The hash
		/// prefix separates ids from different session objects.
		/// </summary>
		public string NextIdentifier()
		{
			this.identifierCounter++;
			string ac = this.GetHashCode() + "." + this.identifierCounter;
			return ac;
		}

		/// <summary>
		/// The base reset runs first, then each persistent channel gets OnEstablished in the fixed
		/// order shell, exec, SCP, SFTP.
		/// </summary>
		public override void ResetConnection()
		{
			base.ResetConnection();
			this.shellChannel.OnEstablished();
			this.execChannel.OnEstablished();
			this.scpChannel.OnEstablished();
			this.sftpChannel.OnEstablished();
		}

		/// <summary>
		/// Dispatches on the property name through one long else-if chain. A get returns the value
		/// as a string, and a set stores it and falls through to the final return of "". Some
		/// branches match only a get or only a set, so the other direction keeps testing later
		/// names and finally reaches the base class. For example, setting UpdateTerminalSize is
		/// handled by base.ApplyConfiguration.
		/// </summary>
		protected internal override string ApplyConfiguration(ChannelRequest ac)
		{
			ExecutableChannel ae;

			// The prompt is stored as bytes, so both directions convert through StringUtil.
			if (ac.IsProperty("ShellPrompt"))
			{
				if (ac.IsGet())
				{
					return StringUtil.BytesToString(this.shellChannel.GetOpen());
				}

				this.shellChannel.SetExpectedBytes(StringUtil.StringToBytes(ac.GetValue()));
			}
			else if (ac.IsProperty("ShellPromptExpression"))
			{
				if (ac.IsGet())
				{
					return this.shellChannel.GetRemainingBytes();
				}

				this.shellChannel.SetExpectString(ac.GetValue());
			}
			else if (ac.IsProperty("UseTerminal"))
			{
				// This is a pattern shared by several terminal and file-time properties. A get
				// returns only for the channel types it names. With any other channelType, control
				// drops into the setter section, where neither branch matches, so the get returns
				// "". For example, reading UseTerminal while channelType is ChannelSftp yields "".
				if (ac.IsGet())
				{
					if (this.channelType == ChannelShell)
					{
						return ((ExecutableChannel)this.shellChannel).GetWindowSize() + "";
					}
					else if (this.channelType == ChannelExec)
					{
						return this.execChannel.GetWindowSize() + "";
					}
				}

				if (this.channelType == ChannelShell)
				{
					this.shellChannel.SetUsePty(ac.GetBoolValue());
				}

				if (this.channelType == ChannelExec)
				{
					this.execChannel.SetUsePty(ac.GetBoolValue());
				}
			}
			else if (ac.IsProperty("TerminalType"))
			{
				if (ac.IsGet())
				{
					if (this.channelType == ChannelShell)
					{
						return this.shellChannel.GetTerminalType();
					}
					else if (this.channelType == ChannelExec)
					{
						return this.execChannel.GetTerminalType();
					}
				}

				if (this.channelType == ChannelShell)
				{
					this.shellChannel.SetTerminalType(ac.GetStringValue());
				}

				if (this.channelType == ChannelExec)
				{
					this.execChannel.SetTerminalType(ac.GetStringValue());
				}
			}
			else if (ac.IsProperty("ExtraUserPrompt"))
			{
				if (ac.IsGet())
				{
					return StringUtil.BytesToString(this.shellChannel.GetAuthPrompt());
				}

				this.shellChannel.SetAuthPrompt(StringUtil.StringToBytes(ac.GetValue()));
			}
			else if (ac.IsProperty("ExtraUser"))
			{
				if (ac.IsGet())
				{
					return StringUtil.BytesToString(this.shellChannel.GetUserPrompt());
				}

				this.shellChannel.SetUserPrompt(StringUtil.StringToBytes(ac.GetValue()));
			}
			else if (ac.IsProperty("ExtraPasswordPrompt"))
			{
				if (ac.IsGet())
				{
					return StringUtil.BytesToString(this.shellChannel.GetTerminalHeight());
				}

				this.shellChannel.SetPasswordPrompt(StringUtil.StringToBytes(ac.GetValue()));
			}
			else if (ac.IsProperty("ExtraPassword"))
			{
				if (ac.IsGet())
				{
					return StringUtil.BytesToString(this.shellChannel.IsDelimiterFound());
				}

				this.shellChannel.SetExtraBytes(StringUtil.StringToBytes(ac.GetValue()));
			}
			else if (ac.IsProperty("UpdateTerminalSize") && ac.IsGet())
			{
				// When GetRegistered reports false, the shell channel is attached before
				// ResizeTerminal gets its position, height and HasData values.
				if (((ExecutableChannel)this.shellChannel).GetWindowSize())
				{
					if (!this.shellChannel.GetRegistered())
					{
						this.shellChannel.AttachToSession(this);
					}

					this.ResizeTerminal(this.shellChannel, this.shellChannel.GetPosition(), ((ExecutableChannel)this.shellChannel).GetTerminalHeight(), this.shellChannel.HasData());
				}
			}
			else if (ac.IsProperty("StripANSI"))
			{
				if (ac.IsGet())
				{
					return (this.shellChannel.GetWindowSize() != null ? "True" : "False");
				}

				// True installs a new AnsiStripper as the shell channel's transform, and False
				// clears it with null.
				if (ac.GetBoolValue())
				{
					this.shellChannel.SetTransform(new AnsiStripper());
				}
				else
				{
					this.shellChannel.SetTransform(null);
				}
			}
			else if (ac.IsProperty("CommandEOL"))
			{
				// The shell channel is picked only when channelType is ChannelShell. Every other
				// type, including SCP and SFTP, reads or writes the exec channel's line ending.
				if (this.channelType == ChannelShell)
				{
					ae = this.shellChannel;
				}
				else
				{
					ae = this.execChannel;
				}

				if (ac.IsGet())
				{
					return ae.GetLineEnding();
				}

				ae.SetDelimiter(ac.GetValue());
			}
			else if (ac.IsProperty("TerminalModes"))
			{
				// Modes are a sequence of opcode bytes, each followed by an int value, ended by a
				// zero opcode. The get decodes them into "op=value" pairs joined by commas, and
				// the set encodes that same text. For example, "1=3,2=28" becomes byte 1, int 3,
				// byte 2, int 28, then byte 0.
				byte opcode;

				if (ac.IsGet())
				{
					ByteBuffer modes = new ByteBuffer(this.shellChannel.GetRequestedLength());
					opcode = modes.ReadByte();
					TextBuilder2 sb = new TextBuilder2();

					// Decoding stops at the first zero opcode, so it depends on the stored modes
					// carrying that terminator.
					while (opcode != 0)
					{
						if (sb.GetLength() > 0)
						{
							sb.Append(",");
						}

						sb.Append(opcode + "=" + modes.ReadInt());      // Normal value.

						opcode = modes.ReadByte();
					}

					return sb.GetText();
				}

				string[] sa = StringUtil.Split(ac.GetValue(), ",", true);
				ByteBuffer buf = new ByteBuffer();

				for (int i = 0; i < sa.Length; i++)
				{
					string[] attribute = StringUtil.Split(sa[i], "=", true);

					// Byte.Parse throws for text that is not a number from 0 to 255. If an entry
					// has no "=value" part, attribute[1] throws IndexOutOfRangeException.
					opcode = Byte.Parse(attribute[0]);

					// An explicit zero opcode ends parsing, and any later entries are dropped. For
					// example, "1=3,0=0,2=28" keeps only opcode 1.
					if (opcode == 0)
					{
						break;
					}

					buf.WriteByte(opcode);
					buf.WriteInt(Int32.Parse(attribute[1]));            // Normal value.
				}

				// The terminator is appended once, whether the loop ran out of entries or stopped
				// at an explicit zero.
				buf.PutByte(0);                                         // Add the end-of-modes opcode.

				this.shellChannel.SetModes(buf.ToByteArray());
			}
			else if (ac.IsProperty("EncodedTerminalModes"))
			{
				// This exposes the same raw mode bytes as TerminalModes, but for shell or exec.
				// Setting it on a shell session replaces whatever TerminalModes last stored, since
				// both call SetModes.
				if (ac.IsGet())
				{
					if (this.channelType == ChannelShell)
					{
						return StringUtil.BytesToString(this.shellChannel.GetRequestedLength());
					}
					else if (this.channelType == ChannelExec)
					{
						return StringUtil.BytesToString(this.execChannel.GetRequestedLength());
					}
				}

				if (this.channelType == ChannelShell)
				{
					this.shellChannel.SetModes(StringUtil.StringToBytes(ac.GetValue()));
				}

				if (this.channelType == ChannelExec)
				{
					this.execChannel.SetModes(StringUtil.StringToBytes(ac.GetValue()));
				}
			}
			else if (ac.IsProperty("TerminalWidth"))
			{
				if (ac.IsGet())
				{
					if (this.channelType == ChannelShell)
					{
						return this.shellChannel.GetPosition() + "";
					}
					else if (this.channelType == ChannelExec)
					{
						return this.execChannel.GetPosition() + "";
					}
				}

				if (this.channelType == ChannelShell)
				{
					this.shellChannel.SetTerminalWidth(ac.GetIntValue());
				}

				if (this.channelType == ChannelExec)
				{
					this.execChannel.SetTerminalWidth(ac.GetIntValue());
				}
			}
			else if (ac.IsProperty("TerminalHeight"))
			{
				if (ac.IsGet())
				{
					if (this.channelType == ChannelShell)
					{
						return ((ExecutableChannel)this.shellChannel).GetTerminalHeight() + "";
					}
					else if (this.channelType == ChannelExec)
					{
						return this.execChannel.GetTerminalHeight() + "";
					}
				}

				if (this.channelType == ChannelShell)
				{
					this.shellChannel.SetTerminalHeight(ac.GetIntValue());
				}

				if (this.channelType == ChannelExec)
				{
					this.execChannel.SetTerminalHeight(ac.GetIntValue());
				}
			}
			else if (ac.IsProperty("TerminalUsePixel"))
			{
				if (ac.IsGet())
				{
					if (this.channelType == ChannelShell)
					{
						return this.shellChannel.HasData() + "";
					}
					else if (this.channelType == ChannelExec)
					{
						return this.execChannel.HasData() + "";
					}
				}

				if (this.channelType == ChannelShell)
				{
					this.shellChannel.SetWantReply(ac.GetBoolValue());
				}

				if (this.channelType == ChannelExec)
				{
					this.execChannel.SetWantReply(ac.GetBoolValue());
				}
			}
			else if (ac.IsProperty("StdInFile") && !ac.IsGet())
			{
				// Like CommandEOL, any channelType other than shell sends the stdin file name to
				// the exec channel.
				if (this.channelType == ChannelShell)
				{
					ae = this.shellChannel;
				}
				else
				{
					ae = this.execChannel;
				}

				ae.SetStdInFile(ac.GetValue());
			}
			else if (ac.IsProperty("CommandHasExited") && ac.IsGet())
			{
				// A bool concatenated with "" gives "True" or "False".
				return this.execChannel.GetOpen() + "";
			}
			else if (ac.IsProperty("CloseStdIn"))
			{
				// This matches on both get and set. ProcessEvents sits in finally, so it still
				// runs when DrainStatus throws, and the exception then propagates to the caller.
				try
				{
					this.execChannel.DrainStatus();
				}
				finally
				{
					this.ProcessEvents();
				}
			}
			else if (ac.IsProperty("RecursiveMode"))
			{
				if (ac.IsGet())
				{
					return this.scpChannel.GetWindowSpace() + "";
				}

				this.scpChannel.SetRecursive(ac.GetBoolValue());
			}
			else if (ac.IsProperty("DirectoryPermissions"))
			{
				if (ac.IsGet())
				{
					return this.scpChannel.GetPacketLimit();
				}

				this.scpChannel.SetDirectoryMode(ac.GetValue());
			}
			else if (ac.IsProperty("IgnoreWarning"))
			{
				if (ac.IsGet())
				{
					return this.scpChannel.GetBufferedCount() + "";
				}

				this.scpChannel.SetContinueOnError(ac.GetBoolValue());
			}
			else if (ac.IsProperty("ServerResponseWindow"))
			{
				if (ac.IsGet())
				{
					return this.scpChannel.GetRegistered() + "";
				}

				// The integer value is handed to ConsumeRemoteWindow rather than stored as a
				// setting.
				this.scpChannel.ConsumeRemoteWindow(ac.GetIntValue());
			}
			else if (ac.IsProperty("LastModifiedTime") && ac.IsGet())
			{
				return this.scpChannel.GetBufferedBytes();
			}
			else if (ac.IsProperty("LastAccessedTime") && ac.IsGet())
			{
				return this.scpChannel.AccessTimeText();
			}
			else if (ac.IsProperty("PreserveFileTime"))
			{
				if (ac.IsGet())
				{
					if (this.channelType == ChannelScp)
					{
						return this.scpChannel.PreserveTimes() + "";
					}
					else if (this.channelType == ChannelSftp)
					{
						return this.sftpChannel.GetPreserveFileTime() + "";
					}
				}

				if (this.channelType == ChannelScp)
				{
					this.scpChannel.SetOpen(ac.GetBoolValue());
				}

				if (this.channelType == ChannelSftp)
				{
					this.sftpChannel.SetPreserveFileTime(ac.GetBoolValue());
				}
			}
			else if (ac.IsProperty("FileTimeFormat"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetFileTimeFormat();
				}

				this.sftpChannel.SetFileTimeFormat(ac.GetStringValue());
			}
			else if (ac.IsProperty("TransferMode"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetTransferMode() + "";
				}

				this.sftpChannel.SetTransferMode(ac.GetIntValue());
			}
			else if (ac.IsProperty("DisableRealPath"))
			{
				if (ac.IsGet())
				{
					// The setting is inverted. Setting DisableRealPath to True calls
					// SetRealPathEnabled(false), and a get negates IsRealPathEnabled back.
					return !this.sftpChannel.IsRealPathEnabled() + "";
				}

				this.sftpChannel.SetRealPathEnabled(!ac.GetBoolValue());
			}
			else if (ac.IsProperty("MaxFileData"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetMaxFileData() + "";
				}

				this.sftpChannel.SetMaxFileData(ac.GetIntValue());
			}
			else if (ac.IsProperty("ProtocolVersion"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetProtocolVersion() + "";
				}

				this.sftpChannel.SetProtocolVersion(ac.GetIntValue());
			}
			else if (ac.IsProperty("IgnoreFileMaskCasing"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetIgnoreFileMaskCasing() + "";
				}

				this.sftpChannel.SetIgnoreFileMaskCasing(ac.GetBoolValue());
			}
			else if (ac.IsProperty("TransferredDataLimit"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetTransferredDataLimit() + "";
				}

				this.sftpChannel.SetTransferredDataLimit(ac.GetLongValue());
			}
			else if (ac.IsProperty("ResetRemotePath"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetRemotePath();
				}

				this.sftpChannel.SetRemotePath(ac.GetValue());
			}
			else if (ac.IsProperty("LocalEOL"))
			{
				if (ac.IsGet())
				{
					// A null end-of-line value is reported as "" so callers never receive null.
					return this.sftpChannel.GetLocalEol() ?? "";
				}

				this.sftpChannel.SetLocalEol(ac.GetStringValue());
			}
			else if (ac.IsProperty("ServerEOL"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetServerEol() ?? "";
				}

				this.sftpChannel.SetServerEol(ac.GetStringValue());
			}
			else if (ac.IsProperty("RealTimeUpload"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetRealTimeUpload() + "";
				}

				this.sftpChannel.SetRealTimeUpload(ac.GetBoolValue());
			}
			else if (ac.IsProperty("RealTimeUploadAgeLimit"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetRealTimeUploadAgeLimit() + "";
				}

				this.sftpChannel.SetRealTimeUploadAgeLimit(ac.GetIntValue());
			}
			else if (ac.IsProperty("IgnoreEntries"))
			{
				if (ac.IsGet())
				{
					return StringUtil.Join(this.ignoreEntries, ",");
				}

				// The comma-separated value replaces the whole ignore list; ReportEntry consults
				// it for every directory entry.
				this.ignoreEntries = StringUtil.SplitEntries(ac.GetValue(), ",", true, false);
			}
			else if (ac.IsProperty("NegotiatedProtocolVersion") && ac.IsGet())
			{
				return this.sftpChannel.GetNegotiatedProtocolVersion() + "";
			}
			else if (ac.IsProperty("AllowBackslashInName"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetAllowBackslashInName() + "";
				}

				this.sftpChannel.SetAllowBackslashInName(ac.GetBoolValue());
			}
			else if (ac.IsProperty("ReadLink") && !ac.IsGet())
			{
				// This is set-only and returns the ReadLink result instead of the usual "".
				return this.sftpChannel.ReadLink(ac.GetValue(), false);
			}
			else if (ac.IsProperty("MaxOutstandingPackets"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetMaxOutstandingPackets() + "";
				}

				this.sftpChannel.SetMaxOutstandingPackets(ac.GetIntValue());
			}
			else if (ac.IsProperty("FileMaskDelimiter"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetFileMaskDelimiter();
				}

				this.sftpChannel.SetFileMaskDelimiter(ac.GetStringValue());
			}
			else if (ac.IsProperty("GetSymLinkAttrs"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetSymLinkAttrs() + "";
				}

				// Only a real change flips the flag and discards the cached symlink attributes.
				// Setting the current value again keeps them.
				if (this.sftpChannel.GetSymLinkAttrs() != ac.GetBoolValue())
				{
					this.sftpChannel.SetSymLinkAttrs(ac.GetBoolValue());
					this.sftpChannel.ClearSymLinkAttributes();   // Clear the current SymLink attributes.
				}
			}
			else if (ac.IsProperty("AttrAccessTime") && ac.IsGet())
			{
				// The Attr getters read the SFTP channel's current attributes. When none are held,
				// text fields return "" and numeric fields return "-1". Times are formatted with
				// the channel's FileTimeFormat, with "MM/dd/yyyy HH:mm:ss" as the extra format
				// argument.
				return (this.sftpChannel.GetCurrentAttributes() == null ? "" : DateFormatter.FormatDate(this.sftpChannel.GetCurrentAttributes().AccessTime, this.sftpChannel.GetFileTimeFormat(), "MM/dd/yyyy HH:mm:ss"));
			}
			else if (ac.IsProperty("AttrCreationTime") && ac.IsGet())
			{
				return (this.sftpChannel.GetCurrentAttributes() == null ? "" : DateFormatter.FormatDate(this.sftpChannel.GetCurrentAttributes().CreationTime, this.sftpChannel.GetFileTimeFormat(), "MM/dd/yyyy HH:mm:ss"));
			}
			else if (ac.IsProperty("AttrFileType") && ac.IsGet())
			{
				return (this.sftpChannel.GetCurrentAttributes() == null ? "-1" : this.sftpChannel.GetCurrentAttributes().FileType + "");
			}
			else if (ac.IsProperty("AttrGroupId") && ac.IsGet())
			{
				return (this.sftpChannel.GetCurrentAttributes() == null ? "" : this.sftpChannel.GetCurrentAttributes().GroupId);
			}
			else if (ac.IsProperty("AttrLinkCount") && ac.IsGet())
			{
				return (this.sftpChannel.GetCurrentAttributes() == null ? "-1" : this.sftpChannel.GetCurrentAttributes().LinkCount + "");
			}
			else if (ac.IsProperty("AttrOwnerId") && ac.IsGet())
			{
				return (this.sftpChannel.GetCurrentAttributes() == null ? "" : this.sftpChannel.GetCurrentAttributes().OwnerId);
			}
			else if (ac.IsProperty("AttrPermission") && ac.IsGet())
			{
				return (this.sftpChannel.GetCurrentAttributes() == null ? "-1" : this.sftpChannel.GetCurrentAttributes().Permissions + "");
			}
			else if (ac.IsProperty("SftpServerExec"))
			{
				if (ac.IsGet())
				{
					return this.sftpChannel.GetSftpServerExec();
				}

				this.sftpChannel.SetSftpServerExec(ac.GetStringValue());
			}
			else if (ac.IsProperty("Append") && ac.IsGet())
			{
				// The remaining names trigger actions instead of holding values. Append, Download,
				// ListDirectory, UpdateFileAttributes and Upload fire on a get. CreateFile,
				// DeleteFile, Execute, MakeDirectory, RemoveDirectory and RenameFile fire on a
				// set, with the value as their argument. Each of them returns "".
				this.FinishAppend();
			}
			else if (ac.IsProperty("CreateFile") && !ac.IsGet())
			{
				this.SetEncryptionAlgorithms(ac.GetValue());
			}
			else if (ac.IsProperty("DeleteFile") && !ac.IsGet())
			{
				this.DeleteRemoteFile(ac.GetValue());
			}
			else if (ac.IsProperty("Download") && ac.IsGet())
			{
				this.DownloadFile();
			}
			else if (ac.IsProperty("Execute") && !ac.IsGet())
			{
				this.AuthenticateUser(ac.GetValue());
			}
			else if (ac.IsProperty("ListDirectory") && ac.IsGet())
			{
				this.GetEncryptionAlgorithmList();
			}
			else if (ac.IsProperty("MakeDirectory") && !ac.IsGet())
			{
				this.MakeDirectory(ac.GetValue());
			}
			else if (ac.IsProperty("RemoveDirectory") && !ac.IsGet())
			{
				this.SetKeyExchangeAlgorithms(ac.GetValue());
			}
			else if (ac.IsProperty("RenameFile") && !ac.IsGet())
			{
				this.RenameRemoteFile(ac.GetValue());
			}
			else if (ac.IsProperty("UpdateFileAttributes") && ac.IsGet())
			{
				this.GetCompressionAlgorithms();
			}
			else if (ac.IsProperty("Upload") && ac.IsGet())
			{
				this.UploadFile();
			}
			else
			{
				// Unknown names, and names matched only in the other direction, are resolved by
				// the base session.
				return base.ApplyConfiguration(ac);
			}

			return "";
		}

		/// <summary>
		/// Runs the synchronous append code; in RunMethod both Upload flags come out false for
		/// MethodSftpAppend.
		/// </summary>
		public void FinishAppend()
		{
			this.RequireChannelType(ChannelSftp);

			this.RunMethod(MethodSftpAppend, null);
		}

		/// <summary>
		/// Rejects an empty file name with ErrorRemoteFileRequired before any channel work, then
		/// runs MethodSftpCreateFile with that name. A null argument fails at the Length check.
		/// </summary>
		public void SetEncryptionAlgorithms(string ac)
		{
			this.RequireChannelType(ChannelSftp);

			if (ac.Length == 0)
			{
				string msg = "You must set RemoteFile before attempting a download or upload.";

				throw new EdiException(ErrorRemoteFileRequired, msg);
			}

			this.RunMethod(MethodSftpCreateFile, ac);
		}

		/// <summary>
		/// Unlike file creation, no empty-name check happens here; the name goes straight to
		/// MethodSftpDeleteFile.
		/// </summary>
		public void DeleteRemoteFile(string ac)
		{
			this.RequireChannelType(ChannelSftp);

			this.RunMethod(MethodSftpDeleteFile, ac);
		}

		/// <summary>
		/// For SCP, a missing target is reported through OnStatusMessage and the method returns
		/// without throwing. For SFTP, a missing RemoteFile throws EdiException. SCP checks the
		/// local target first, then the remote file or path.
		/// </summary>
		public void DownloadFile()
		{
			this.RequireChannelType(ChannelScp, ChannelSftp);

			if (this.channelType == ChannelScp)
			{
				if (this.scpChannel.GetDelimiter() == null && StringUtil.IsNullOrEmpty(this.scpChannel.GetRemainingBytes()))
				{
					this.OnStatusMessage(ErrorMissingTransferTarget, "You must set LocalFile or DownloadStream before attempting to download.");
				}
				else if (StringUtil.IsNullOrEmpty(this.scpChannel.FileName()) && StringUtil.IsNullOrEmpty(this.scpChannel.IsDelimiterFound()))
				{
					this.OnStatusMessage(ErrorMissingTransferTarget, "You must set RemoteFile or RemotePath before attempting a download or upload.");
				}
				else
				{
					this.RunMethod(MethodScpDownload, null);
				}
			}

			if (this.channelType == ChannelSftp)
			{
				if (StringUtil.IsNullOrEmpty(this.sftpChannel.GetRemoteFile()))
				{
					string msg = "You must set RemoteFile before attempting a download or upload.";

					throw new EdiException(ErrorRemoteFileRequired, msg);
				}
				else
				{
					this.RunMethod(MethodSftpDownload, null);
				}
			}
		}

		/// <summary>
		/// The empty-path check applies only when the SFTP channel is already registered. An
		/// unregistered channel goes on to MethodSftpListDirectory without it.
		/// </summary>
		public void GetEncryptionAlgorithmList()
		{
			this.RequireChannelType(ChannelSftp);

			if (this.sftpChannel.GetRegistered() && this.sftpChannel.GetRemotePath().Length == 0)
			{
				throw new EdiException(ErrorRemotePathRequired, "You must set RemotePath before attempting to list the directory.");
			}

			this.RunMethod(MethodSftpListDirectory, null);
		}

		public void MakeDirectory(string ac)
		{
			this.RequireChannelType(ChannelSftp);

			this.RunMethod(MethodSftpMakeDirectory, ac);
		}

		public void SetKeyExchangeAlgorithms(string ac)
		{
			this.RequireChannelType(ChannelSftp);

			this.RunMethod(MethodSftpRemoveDirectory, ac);
		}

		public void RenameRemoteFile(string ac)
		{
			this.RequireChannelType(ChannelSftp);

			this.RunMethod(MethodSftpRenameFile, ac);
		}

		/// <summary>
		/// fileAttributes is filled by the MethodSftpReadFileAttributes case of RunMethod. Without
		/// it, the update throws ErrorAttributesRequired before reaching the channel.
		/// </summary>
		public void GetCompressionAlgorithms()
		{
			this.RequireChannelType(ChannelSftp);

			if (this.fileAttributes == null)
			{
				string msg = "FileAttributes must be set to a valid value before attempting to update remote file properties.";

				throw new EdiException(ErrorAttributesRequired, msg);
			}

			this.RunMethod(MethodSftpUpdateFileAttributes, null);
		}

		/// <summary>
		/// This mirrors DownloadFile, but for SCP the remote file or path is checked before the
		/// local source. A null StreamSource with no local name is reported, not thrown.
		/// </summary>
		public void UploadFile()
		{
			this.RequireChannelType(ChannelScp, ChannelSftp);

			if (this.channelType == ChannelScp)
			{
				if (StringUtil.IsNullOrEmpty(this.scpChannel.FileName()) && StringUtil.IsNullOrEmpty(this.scpChannel.IsDelimiterFound()))
				{
					this.OnStatusMessage(ErrorMissingTransferTarget, "You must set RemoteFile or RemotePath before attempting a download or upload.");
				}
				else if (this.scpChannel.StreamSource() == null && StringUtil.IsNullOrEmpty(this.scpChannel.GetRemainingBytes()))
				{
					this.OnStatusMessage(ErrorMissingTransferTarget, "You must set LocalFile or DownloadStream before attempting to download.");
				}
				else
				{
					this.RunMethod(MethodScpUpload, null);
				}
			}
			else if (this.channelType == ChannelSftp)
			{
				if (StringUtil.IsNullOrEmpty(this.sftpChannel.GetRemoteFile()))
				{
					string msg = "You must set RemoteFile before attempting a download or upload.";

					throw new EdiException(ErrorRemoteFileRequired, msg);
				}
				else
				{
					this.RunMethod(MethodSftpUpload, null);
				}
			}
		}

		/// <summary>
		/// The channel type check runs before the empty test, so a wrong ChannelType throws even
		/// for an empty command. A null or empty command then returns without running anything.
		/// </summary>
		public void AuthenticateUser(string ac)
		{
			this.RequireChannelType(ChannelShell, ChannelExec);

			if (StringUtil.IsNullOrEmpty(ac))
			{
				return;
			}

			if (this.channelType == ChannelShell)
			{
				this.RunMethod(MethodShellExecute, ac);
			}

			if (this.channelType == ChannelExec)
			{
				this.RunMethod(MethodExecExecute, ac);
			}
		}

		/// <summary>
		/// Performs one operation code while holding syncRoot and returns the operation id from the
		/// channel, or "". Plain shell, exec and SCP codes drive the persistent channels and return
		/// "". Their Start variants open a new channel, tie it to the persistent one and return its
		/// id. SFTP codes return what the SFTP channel method gives. A non-empty id with a channel
		/// is stored in pendingOperations until a Report method removes it.
		/// </summary>
		private string RunMethod(int ac, object ae)
		{
			SessionChannel y = null;

			string ag = "";

			lock (this.syncRoot)
			{
				// Every code except MethodSftpOpen first calls SetConnectionState(true) when the
				// session is not connected.
				if (ac != MethodSftpOpen && !this.IsConnected())
				{
					this.SetConnectionState(true);
				}

				// The SFTP channel is attached only for codes 9 to 31, and only once the session
				// is connected. If the connection attempt left it disconnected, the attach is
				// skipped.
				if (ac >= MethodSftpOpen && ac <= MethodSftpStartAppend && !this.sftpChannel.GetRegistered() && this.IsConnected())
				{
					this.sftpChannel.AttachToSession(this);
				}

				switch (ac)
				{
				// Uses the persistent shell channel. The GetChannelType result is discarded, so ag
				// stays "" and nothing is recorded as pending.
				case MethodShellExecute:
				{
					InteractiveChannel x;

					x = this.shellChannel;
					x.SetCommand((string)ae);

					if (!x.GetRegistered())
					{
						x.AttachToSession(this);
					}

					x.GetChannelType();

					break;
				}

				// Opens a fresh shell channel under a new id, passes the persistent shell channel
				// to OnSubChannel and marks it open before attaching. Its GetChannelType value
				// becomes the returned id.
				case MethodShellStart:
				{
					InteractiveChannel x;

					x = (InteractiveChannel)this.OpenSessionChannel(ChannelShell);
					x.OnSubChannel(this.shellChannel);
					x.SetCommand((string)ae);
					x.SetOpen(true);

					if (!x.GetRegistered())
					{
						x.AttachToSession(this);
					}

					ag = x.GetChannelType();
					y = x;

					break;
				}

				case MethodExecExecute:
				{
					ExecChannel n;

					n = this.execChannel;
					n.SetCommand((string)ae);

					if (!n.GetRegistered())
					{
						n.AttachToSession(this);
					}

					n.GetPacketLimit();

					break;
				}

				// This is the exec counterpart of MethodShellStart; GetPacketLimit supplies the
				// returned id.
				case MethodExecStart:
				{
					ExecChannel n;

					n = (ExecChannel)this.OpenSessionChannel(ChannelExec);
					n.OnSubChannel(this.execChannel);
					n.SetCommand((string)ae);
					n.SetOpen(true);

					if (!n.GetRegistered())
					{
						n.AttachToSession(this);
					}

					ag = n.GetPacketLimit();
					y = n;

					break;
				}

				// BuildCommand(true) prepares a download. The upload cases below pass false.
				case MethodScpDownload:
				{
					ScpTransfer yx;

					yx = this.scpChannel;
					yx.BuildCommand(true);

					if (!((SessionChannel)yx).GetRegistered())
					{
						yx.AttachToSession(this);
					}

					yx.GetMaxPacketSize();

					break;
				}

				case MethodScpStartDownload:
				{
					ScpTransfer yx;

					yx = (ScpTransfer)this.OpenSessionChannel(ChannelScp);
					yx.OnSubChannel(this.scpChannel);
					yx.BuildCommand(true);
					((SessionChannel)yx).SetOpen(true);

					if (!((SessionChannel)yx).GetRegistered())
					{
						yx.AttachToSession(this);
					}

					ag = yx.GetMaxPacketSize();
					y = yx;

					break;
				}

				case MethodScpUpload:
				{
					ScpTransfer yx;

					yx = this.scpChannel;
					yx.BuildCommand(false);

					if (!((SessionChannel)yx).GetRegistered())
					{
						yx.AttachToSession(this);
					}

					yx.HasData();

					break;
				}

				case MethodScpStartUpload:
				{
					ScpTransfer yx;

					yx = (ScpTransfer)this.OpenSessionChannel(ChannelScp);
					yx.OnSubChannel(this.scpChannel);
					yx.BuildCommand(false);
					((SessionChannel)yx).SetOpen(true);

					if (!((SessionChannel)yx).GetRegistered())
					{
						yx.AttachToSession(this);
					}

					ag = yx.HasData();
					y = yx;

					break;
				}

				// Opening the SFTP channel also empties directoryEntries.
				case MethodSftpOpen:
				{
					SftpChannel s;

					s = this.sftpChannel;
					s.Open((string)ae);
					this.directoryEntries.Clear();

					break;
				}

				// The plain and Start codes share a case. The bool passed on is true only for the
				// Start code, and that is the only difference between them.
				case MethodSftpCreateFile:
				case MethodSftpStartCreateFile:
				{
					SftpChannel s;

					s = this.sftpChannel;
					s.SetRemoteFile((string)ae);
					ag = s.CreateFile(ac == MethodSftpStartCreateFile);
					y = s;

					break;
				}

				case MethodSftpDeleteFile:
				case MethodSftpStartDeleteFile:
				{
					SftpChannel s;

					s = this.sftpChannel;
					s.SetRemoteFile((string)ae);
					ag = s.DeleteFile(ac == MethodSftpStartDeleteFile);
					y = s;

					break;
				}

				case MethodSftpRenameFile:
				case MethodSftpStartRenameFile:
				{
					SftpChannel s;

					s = this.sftpChannel;
					ag = s.RenameFile((string)ae, ac == MethodSftpStartRenameFile);
					y = s;

					break;
				}

				// Both read cases store their result in a field and leave y null, so they never
				// create a pending entry.
				case MethodSftpReadFileInfo:
				{
					SftpChannel s;

					s = this.sftpChannel;
					this.fileInfo = s.ReadFileInfo(false);

					break;
				}

				case MethodSftpReadFileAttributes:
				{
					SftpChannel s;

					s = this.sftpChannel;
					this.fileAttributes = s.ReadFileAttributes(false);

					break;
				}

				case MethodSftpUpdateFileAttributes:
				case MethodSftpStartUpdateFileAttributes:
				{
					SftpChannel s;

					s = this.sftpChannel;
					ag = s.UpdateFileAttributes(this.fileAttributes, ac == MethodSftpStartUpdateFileAttributes);
					y = s;

					break;
				}

				case MethodSftpMakeDirectory:
				case MethodSftpStartMakeDirectory:
				{
					SftpChannel s;

					s = this.sftpChannel;
					ag = s.MakeDirectory((string)ae, ac == MethodSftpStartMakeDirectory);
					y = s;

					break;
				}

				case MethodSftpRemoveDirectory:
				case MethodSftpStartRemoveDirectory:
				{
					SftpChannel s;

					s = this.sftpChannel;
					ag = s.RemoveDirectory((string)ae, ac == MethodSftpStartRemoveDirectory);
					y = s;

					break;
				}

				case MethodSftpListDirectory:
				case MethodSftpStartListDirectory:
				{
					SftpChannel s;

					s = this.sftpChannel;
					// The list is cleared before ListDirectory, so ReportEntry fills it with this
					// listing only.
					this.directoryEntries.Clear();
					ag = s.ListDirectory(ac == MethodSftpStartListDirectory);
					y = s;

					break;
				}

				case MethodSftpDownload:
				case MethodSftpStartDownload:
				{
					SftpChannel s;
					s = this.sftpChannel;
					ag = s.Download(ac == MethodSftpStartDownload);
					y = s;

					break;
				}

				case MethodSftpUpload:
				case MethodSftpStartUpload:
				case MethodSftpAppend:
				case MethodSftpStartAppend:
				{
					SftpChannel s;

					s = this.sftpChannel;
					// For example, MethodSftpUpload (28) passes true, false; MethodSftpStartUpload
					// (29) passes true, true; MethodSftpAppend (30) passes false, false;
					// MethodSftpStartAppend (31) passes false, true.
					ag = s.Upload(ac == MethodSftpUpload || ac == MethodSftpStartUpload, ac == MethodSftpStartAppend || ac == MethodSftpStartUpload);
					y = s;

					break;
				}
				}

				// Only operations that returned a non-empty id are tracked, keyed by that id. A
				// TransferSnapshot pairs the id with its channel.
				if (y != null && !StringUtil.IsNullOrEmpty(ag))
				{
					TransferSnapshot da = new TransferSnapshot(ag, y);

					CollectionUtil.Put(this.pendingOperations, ag, da);
				}
			}

			return ag;
		}

		/// <summary>
		/// Cancels the pending operation with the given id. Unknown ids are ignored. SFTP
		/// operations are cancelled through the persistent sftpChannel by id, while any other
		/// channel gets an ErrorCanceled error. The entry stays in pendingOperations until a Report
		/// method removes it.
		/// </summary>
		public void SetHostName(string ac)
		{
			TransferSnapshot ae = (TransferSnapshot)CollectionUtil.Get(this.pendingOperations, ac);

			if (ae != null)
			{
				if (ae.Session is SftpChannel)
				{
					this.sftpChannel.CancelOperation(ac);
				}
				else
				{
					ae.Session.SetError(ErrorCanceled, "Operation has been canceled.");
				}
			}
		}

		/// <summary>
		/// Supplies the display names used in RequireChannelType's error message.
		/// </summary>
		private string GetChannelTypeName(int ac)
		{
			switch (ac)
			{
			case ChannelExec: return "SExec";
			case ChannelShell: return "SShell";
			case ChannelScp: return "SCP";
			case ChannelSftp: return "Sftp";
			}

			return "Unknown";
		}

		/// <summary>
		/// The second argument -1 means there is no alternative type, so the message leaves out the
		/// "or" part.
		/// </summary>
		private void RequireChannelType(int ac)
		{
			this.RequireChannelType(ac, -1);
		}

		/// <summary>
		/// Throws unless channelType equals one of the two codes. For example,
		/// RequireChannelType(ChannelScp, ChannelSftp) on a shell session produces "... A channel
		/// of type 'SCP' or 'Sftp' is required but does not exist. Set ChannelType and try again."
		/// </summary>
		private void RequireChannelType(int ac, int ae)
		{
			if (ac != this.channelType && ae != this.channelType)
			{
				string msg = "This operation cannot be completed with the selected ChannelType. A channel of type '";

				msg += this.GetChannelTypeName(ac);

				if (ae != -1)
				{
					msg += "' or '";
					msg += this.GetChannelTypeName(ae);
				}

				msg += "' is required but does not exist. Set ChannelType and try again.";

				throw new EdiException(ErrorWrongChannelType, msg);
			}
		}

		/// <summary>
		/// Formats and reports a packet only when the log level exceeds LogLevelInfo. The formatted
		/// text goes to NotifyStatus at the current level, tagged "Info".
		/// </summary>
		public void LogModes(ByteBuffer ac, bool ae)
		{
			if (this.GetLogLevel() > LogLevelInfo)
			{
				string ag = SftpSession.FormatPacketLog(ac, ae, (this.GetLogLevel() > LogLevelVerbose), ((SshSession)this).IsLogSftpFileDataEnabled());

				this.NotifyStatus(this.GetLogLevel(), ag, "Info");
			}
		}

		/// <summary>
		/// After the base reset, the four persistent channels are put back into the channels table
		/// under their own channel ids.
		/// </summary>
		protected internal override void ResetCipherState()
		{
			base.ResetCipherState();

			CollectionUtil.Put(this.channels, ((DataChannel2)this.shellChannel).GetChannelArgs(), this.shellChannel);
			CollectionUtil.Put(this.channels, this.execChannel.GetChannelArgs(), this.execChannel);
			CollectionUtil.Put(this.channels, this.scpChannel.GetChannelArgs(), this.scpChannel);
			CollectionUtil.Put(this.channels, ((DataChannel2)this.sftpChannel).GetChannelArgs(), this.sftpChannel);
		}

		/// <summary>
		/// For SCP, the first call sets closeRequested under syncRoot and wakes waiters, then runs
		/// CompleteClose outside the lock. A repeated call returns at once. For SFTP, a connected
		/// session sets sftpCloseRequested once and waits through the base class's WaitUntilIdle,
		/// while a disconnected SFTP session does nothing. Other types just call WaitUntilIdle.
		/// </summary>
		public override void CloseSession()
		{
			if (this.channelType == ChannelScp)
			{
				lock (this.syncRoot)
				{
					if (this.closeRequested)
					{
						return;
					}

					this.closeRequested = true;

					CollectionUtil.NotifyAll(this.syncRoot);
				}

				this.CompleteClose();
			}
			else if (this.channelType == ChannelSftp)
			{
				if (this.IsConnected())
				{
					lock (this.syncRoot)
					{
						if (this.sftpCloseRequested)
						{
							return;
						}

						this.sftpCloseRequested = true;

						CollectionUtil.NotifyAll(this.syncRoot);
					}

					base.WaitUntilIdle();
				}
			}
			else
			{
				this.WaitUntilIdle();
			}
		}

		/// <summary>
		/// Runs one OnTimerTick(0) pass and holds back any EdiException it throws. That error's
		/// code and description are copied onto each channel before close requests are sent.
		/// </summary>
		public override void FinalizeChannels()
		{
			EdiException a = null;

			try
			{
				this.OnTimerTick(0);
			}
			catch (EdiException ex)
			{
				a = ex;
			}

			Hashtable c = this.GetChannels();
			NodeList ga = new NodeList();

			IEnumerator ea = CollectionUtil.GetKeys(this.channels);

			while (ea.MoveNext())
			{
				string ca = (string)ea.Current;
				SessionChannel ex1 = (SessionChannel)CollectionUtil.Get(c, ca);

				if (a != null)
				{
					ex1.SetError(a.GetCode(), a.GetDescription());
				}

				// Close rules differ by type. Exec channels are closed only when open with a
				// nonzero exit status, and shell channels whenever they are open. SCP channels are
				// closed when open and later dropped from the table once closed and unregistered.
				// SFTP channels are closed unless a close was already sent.
				if (ex1 is ExecChannel)
				{
					if (ex1 != null && ex1.GetOpen() && ex1.GetExitStatus() != 0)
					{
						ex1.OnCloseRequested();
					}
				}
				else if (ex1 is InteractiveChannel)
				{
					if (ex1 != null && ex1.GetOpen())
					{
						ex1.OnCloseRequested();
					}
				}
				else if (ex1 is ScpTransfer)
				{
					if (ex1 != null && ex1.GetOpen())
					{
						ex1.OnCloseRequested();

						if (ex1.IsCloseSent() && !ex1.GetRegistered())
						{
							ga.Add(ex1.GetChannelArgs());
						}
					}
				}
				else if (ex1 is SftpChannel)
				{
					if (ex1 != null && !ex1.IsCloseSent())
					{
						ex1.OnCloseRequested();
					}
				}
			}

			// The collected ids are removed after the enumeration finishes, because removing keys
			// from a Hashtable while enumerating it throws InvalidOperationException.
			for (int i = ga.Count - 1; i >= 0; i--)
			{
				this.channels.Remove(ga[i]);
			}
		}

		/// <summary>
		/// Cancels each pending id, then keeps calling FinalizeChannels until the Report methods
		/// have removed every entry from pendingOperations. Only after that does the base
		/// cancellation run.
		/// </summary>
		public override void CancelAllOperations(bool ac)
		{
			if (CollectionUtil.GetCount(this.pendingOperations) > 0)
			{
				IEnumerator ae = CollectionUtil.GetKeys(this.pendingOperations);

				while (ae.MoveNext())
				{
					string ag = (string)ae.Current;

					this.SetHostName(ag);
				}

				while (CollectionUtil.GetCount(this.pendingOperations) > 0)
				{
					this.FinalizeChannels();
				}
			}

			base.CancelAllOperations(ac);
		}

		/// <summary>
		/// A closing SCP channel is put back into the GetChannels table under its id before it
		/// receives OnEofReceived.
		/// </summary>
		protected internal override void OnChannelClosed(DataChannel2 ac)
		{
			if (ac is ScpTransfer)
			{
				CollectionUtil.Put(this.GetChannels(), ac.GetChannelArgs(), ac);
			}

			((SessionChannel)ac).OnEofReceived();
		}

		/// <summary>
		/// This and the next two overrides cast the channel to SessionChannel and hand it the
		/// packet. A DataChannel2 that is not a SessionChannel throws InvalidCastException.
		/// </summary>
		protected internal override void OnChannelRequest(DataChannel2 ac, ByteBuffer ae)
		{
			((SessionChannel)ac).OnMessage(ae);
		}

		protected internal override void OnExtendedData(DataChannel2 ac, ByteBuffer ae)
		{
			((SessionChannel)ac).OnRequestReply(ae);
		}

		protected internal override void HandleChannelRequest(DataChannel2 ac, string ae, ByteBuffer ag, bool[] ai)
		{
			((SessionChannel)ac).OnRequest(ae, ag, ai);
		}

		/// <summary>
		/// Searches for a free channel id from lastChannelId, wrapping modulo GetMaxChannelCount,
		/// and throws ErrorChannelUnavailable after a full cycle. For example, with a maximum of 8,
		/// lastChannelId 7 and ids 7 and 0 taken, the new channel gets id "1". If lastChannelId
		/// itself is free, it is reused.
		/// </summary>
		private SessionChannel OpenSessionChannel(int ac)
		{
			int ae = this.lastChannelId;

			while (CollectionUtil.Get(this.channels, ae + "") != null)
			{
				ae = (ae + 1) % this.GetMaxChannelCount();

				if (ae == this.lastChannelId)
				{
					throw new EdiException(ErrorChannelUnavailable, "No channels available.");
				}
			}

			this.lastChannelId = ae;

			this.LogInfo("Attempting to open \"session\" channel [" + ae + "].");

			SessionChannel sa = null;

			switch (ac)
			{
			case ChannelShell:
				sa = new InteractiveChannel(ae + "");
				break;

			case ChannelExec:
				sa = new ExecChannel(ae + "");
				break;

			case ChannelScp:
				sa = new ScpTransfer(ae + "");
				break;

			case ChannelSftp:
				sa = new SftpChannel(ae + "");
				break;
			}

			// The new channel gets the session's window and packet limits and is registered under
			// its id before it is returned.
			sa.SetWindowParams(ae, this.GetMaxWindowSize(), this.GetMaxPacketSize());

			CollectionUtil.Put(this.channels, ae + "", sa);

			return sa;
		}

		public override void OnConnected(int ac, string ae)
		{
			if (this.listener != null)
			{
				this.listener.FireConnected(ac, ae);
			}
		}

		/// <summary>
		/// Only the first three arguments reach the listener; ai is not forwarded.
		/// </summary>
		public override void OnAuthPrompt(string ac, int ae, string ag, string ai)
		{
			if (this.listener != null)
			{
				this.listener.FireAuthPrompt(ac, ae, ag);
			}
		}

		/// <summary>
		/// For SFTP sessions, the channel state is reset before the disconnect event fires.
		/// </summary>
		public override void OnClosed(int ac, string ae)
		{
			if (this.channelType == ChannelSftp)
			{
				this.sftpChannel.ResetState();
				((SessionChannel)this.sftpChannel).GetRequestedLength();
			}

			if (this.listener != null)
			{
				this.listener.FireDisconnected(ac, ae);
			}
		}

		/// <summary>
		/// Raised for SCP validation failures in DownloadFile and UploadFile. The listener gets
		/// empty strings for the id and the two trailing fields.
		/// </summary>
		public override void OnStatusMessage(int ac, string ae)
		{
			if (this.listener != null)
			{
				this.listener.FireError("", ac, ae, "", "");
			}
		}

		public void ReportWarning(string ac, int ae, string ag)
		{
			if (this.listener != null)
			{
				this.listener.FireError(ac, ae, ag, "", "");
			}
		}

		public void ReportFullMessage(string ac, int ae, string ag, string ai, string aj)
		{
			if (this.listener != null)
			{
				this.listener.FireError(ac, ae, ag, ai, aj);
			}
		}

		public void ReportChannelData(string ac, DataChannel2 ae, byte[] ag)
		{
			if (this.listener != null)
			{
				this.listener.FireStdout(ac, ag);
			}
		}

		public void ReportExtendedData(string ac, DataChannel2 ae, byte[] ag)
		{
			if (this.listener != null)
			{
				this.listener.FireStderr(ac, ag);
			}
		}

		/// <summary>
		/// An entry whose file name equals any ignore item after that item is lowercased is
		/// dropped, both from directoryEntries and from the listener. The file name itself is not
		/// lowercased, so an item "Temp" matches a file named "temp" but not one named "Temp".
		/// </summary>
		public void ReportEntry(string ac, DirEntryRecord ae)
		{
			for (int i = 0; i < this.ignoreEntries.Length; i++)
			{
				if (ae.GetFileName().Equals(this.ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture)))
				{
					return;
				}
			}

			this.directoryEntries.Add(ae);

			if (this.listener != null)
			{
				this.listener.FireDirList(ac, ae.GetDirEntry(), ae.GetFileName(), ae.GetFileSize(), ae.GetFileTime(), ae.IsDir(), ae.GetFileAttributes());
			}
		}

		public void ReportFileStart(string ac, int ae, string ag, string ai, string aj)
		{
			if (this.listener != null)
			{
				this.listener.FireStartTransfer(ac, ae, ag, ai, aj);
			}
		}

		public void ReportDirectoryListing(string ac, int ae, string ag, string ai, string aj, string[] al)
		{
			if (this.listener != null)
			{
				this.listener.FireDirectoryListing(ac, ae, ag, ai, aj, al);
			}
		}

		/// <summary>
		/// A fresh one-element array is passed, so whatever the listener writes into it is
		/// discarded. ReportFileTransfer below passes the caller's array instead, so the caller can
		/// read it back.
		/// </summary>
		public void ReportFileChunk(string ac, int ae, string ag, string ai, string aj, long al, int an, byte[] aq)
		{
			if (this.listener != null)
			{
				bool[] ar = new bool[1];

				this.listener.FireTransfer(ac, ae, ag, ai, aj, al, an, aq, ar);
			}
		}

		public void ReportFileTransfer(string ac, int ae, string ag, string ai, string aj, long al, int an, byte[] aq, bool[] ar)
		{
			if (this.listener != null)
			{
				this.listener.FireTransfer(ac, ae, ag, ai, aj, al, an, aq, ar);
			}
		}

		/// <summary>
		/// This and each Report method below remove the finished id from pendingOperations before
		/// firing the event. That removal lets the loop in CancelAllOperations end, and it happens
		/// even when no listener is set.
		/// </summary>
		public void ReportOperationDone(string ac, int ae, string ag, int ai)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireOperationDone(ac, ae, ag, ai);
			}
		}

		public void ReportFileCreated(string ac, int ae, string ag, string ai, string aj, string al)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireFileCreated(ac, ae, ag, ai, aj, al);
			}
		}

		public void ReportFileRenamed(string ac, int ae, string ag, string ai, string aj, string al)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireFileRenamed(ac, ae, ag, ai, aj, al);
			}
		}

		public void ReportDirectoryChanged(string ac, int ae, string ag, string ai, string aj, string al)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireDirectoryChanged(ac, ae, ag, ai, aj, al);
			}
		}

		public void ReportAttributesChanged(string ac, int ae, string ag, string ai, string aj)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireAttributesChanged(ac, ae, ag, ai, aj);
			}
		}

		public void ReportOperationFailed(string ac, int ae, string ag, string ai, string aj)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireOperationFailed(ac, ae, ag, ai, aj);
			}
		}

		public void ReportFileAttributes(string ac, int ae, string ag, string ai)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireFileAttributes(ac, ae, ag, ai);
			}
		}

		public void ReportFileOwner(string ac, int ae, string ag, string ai)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireFileOwner(ac, ae, ag, ai);
			}
		}

		public void ReportFileMode(string ac, int ae, string ag, string ai, string aj)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireFileMode(ac, ae, ag, ai, aj);
			}
		}

		public void ReportFileTimes(string ac, int ae, string ag, string ai, string aj, string al)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireFileTimes(ac, ae, ag, ai, aj, al);
			}
		}

		public void ReportRemoteFailure(string ac, int ae, string ag, string ai, string aj)
		{
			this.pendingOperations.Remove(ac);

			if (this.listener != null)
			{
				this.listener.FireRemoteFailure(ac, ae, ag, ai, aj);
			}
		}
	}
}
