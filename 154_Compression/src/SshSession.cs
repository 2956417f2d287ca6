/*
 * Maps named configuration properties onto four managed SSH session channels (shell, exec, SCP and
 * SFTP), chosen by the integer channelType from 0 to 3 as GetChannelTypeName spells out, and runs
 * remote commands and file operations on them. Public actions first check the channel type with
 * RequireChannelType and then call RunOperation. RunOperation connects and opens channels under
 * syncRoot, and it records any operation that yields an id in pendingOperations together with its
 * channel. The Report*, CompleteChannel and related callbacks forward events to the listener, and
 * those that take an operation id remove it from pendingOperations first. CloseAllChannels cancels
 * the recorded operations and repeats CleanupChannels until that table is empty, so it depends on
 * those callbacks to finish.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Compression
{
    internal sealed partial class SshSession : SshChannel, ISessionHost
    {
        /// <summary>
        /// Returns whether or not the session has been disconnected.
        /// </summary>
        public bool IsClosed()
        {
            // Disconnect sets this flag only in its SCP branch; its SFTP branch uses isClosing
            // instead, and the shell and exec branch changes neither.
            return isDisconnected;
        }

        /// <summary>
        /// Creates a unique identifier for this object.
        /// </summary>
        public string NextUniqueId()
        {
            // The counter goes up before it is read, so the first id ends in ".1". For example,
            // with a hash code of 42 and a counter of 0, the result is "42.1".
            channelCounter++;

            return GetHashCode() + "." + channelCounter;
        }

        public override void ResetChannels()
        {
            // The base class resets first, then each of the four managed channels is reset in
            // turn. The channel fields themselves are not reassigned, so later code still sees the
            // same objects.
            base.ResetChannels();

            shellChannel.Reset();
            execChannel.Reset();
            scpChannel.Reset();
            sftpChannel.Reset();
        }

        /// <summary>
        /// Each branch matches one property name. A get returns the current value as a string,
        /// while a set applies reader's value and drops to the final empty-string return. Branches
        /// guarded by IsGet or !IsGet accept only that direction; the other direction skips the
        /// branch, matches no later name and ends in base.ProcessCommand. Property names not listed
        /// here also go to the base class.
        /// </summary>
        protected internal override string ProcessCommand(ConfigReader reader)
        {
            // Channel options.
            if (reader.IsProperty("ShellPrompt"))
            {
                if (reader.IsGet())
                {
                    return ArrayUtilities.BytesToString(shellChannel.GetStdInFileName());
                }
                shellChannel.SetCurrentPromptBytes(ArrayUtilities.StringToBytes(reader.GetString()));
            }
            else if (reader.IsProperty("ShellPromptExpression"))
            {
                if (reader.IsGet())
                {
                    return shellChannel.GetWantReply();
                }
                shellChannel.SetPromptExpression(reader.GetString());
            }
            else if (reader.IsProperty("UseTerminal"))
            {
                if (reader.IsGet())
                {
                    // Only shell (0) and exec (1) have this value. For SCP or SFTP the get drops
                    // through to the setter checks below, neither matches, and the method returns
                    // an empty string.
                    if (channelType == 0)
                    {
                        return ((SessionChannelBase)shellChannel).GetWantReply().ToString();
                    }

                    if (channelType == 1)
                    {
                        return execChannel.GetWantReply().ToString();
                    }
                }

                // A set while the type is 2 or 3 is ignored, because only these two checks can
                // apply the value.
                if (channelType == 0)
                {
                    shellChannel.SetWantReply(reader.GetBool());
                }

                if (channelType == 1)
                {
                    execChannel.SetWantReply(reader.GetBool());
                }
            }
            else if (reader.IsProperty("TerminalType"))
            {
                if (reader.IsGet())
                {
                    if (channelType == 0)
                    {
                        return ((SessionChannelBase)shellChannel).GetTerminalType();
                    }

                    if (channelType == 1)
                    {
                        return execChannel.GetTerminalType();
                    }
                }

                if (channelType == 0)
                {
                    shellChannel.SetTerminalType(reader.GetText());
                }

                if (channelType == 1)
                {
                    execChannel.SetTerminalType(reader.GetText());
                }
            }
            else if (reader.IsProperty("ExtraUserPrompt"))
            {
                if (reader.IsGet())
                {
                    return ArrayUtilities.BytesToString(shellChannel.IsActive());
                }
                shellChannel.SetPromptBytes(ArrayUtilities.StringToBytes(reader.GetString()));
            }
            else if (reader.IsProperty("ExtraUser"))
            {
                if (reader.IsGet())
                {
                    return ArrayUtilities.BytesToString(shellChannel.GetExitCode());
                }
                shellChannel.SetExtraPromptBytes(ArrayUtilities.StringToBytes(reader.GetString()));
            }
            else if (reader.IsProperty("ExtraPasswordPrompt"))
            {
                if (reader.IsGet())
                {
                    return ArrayUtilities.BytesToString(shellChannel.GetCommand());
                }
                shellChannel.SetExtraPasswordPromptBytes(ArrayUtilities.StringToBytes(reader.GetString()));
            }
            else if (reader.IsProperty("ExtraPassword"))
            {
                if (reader.IsGet())
                {
                    return ArrayUtilities.BytesToString(shellChannel.GetNewline());
                }
                shellChannel.SetExtraPasswordBytes(ArrayUtilities.StringToBytes(reader.GetString()));
            }
            else if (reader.IsProperty("UpdateTerminalSize") && reader.IsGet())
            {
                // Runs only on a get, and only when the shell channel's GetWantReply is true. The
                // shell channel is started first if it is not open yet, then ChangeWindowSize gets
                // the stored width, height and GetRequestPty value.
                if (((SessionChannelBase)shellChannel).GetWantReply())
                {
                    if (!shellChannel.IsOpened())
                    {
                        shellChannel.LogAndExecute(this);
                    }

                    ChangeWindowSize((IChannel)shellChannel, ((SessionChannelBase)shellChannel).GetTerminalWidth(), ((SessionChannelBase)shellChannel).GetTerminalHeight(), shellChannel.GetRequestPty());
                }
            }
            else if (reader.IsProperty("StripANSI"))
            {
                if (reader.IsGet())
                {
                    return shellChannel.GetTerminalWidth() != null ? "True" : "False";
                }

                // True installs a new OutputFilter instance on the shell channel, replacing any
                // earlier one; False clears it by passing null.
                if (reader.GetBool())
                {
                    shellChannel.SetOutputFilter(new OutputFilter());
                }
                else
                {
                    shellChannel.SetOutputFilter(null);
                }
            }
            else if (reader.IsProperty("CommandEOL"))
            {
                SessionChannelBase channel;
                // Unlike the neighbouring properties, any type other than 0 selects the exec
                // channel, so under SCP or SFTP this reads and writes the exec channel's newline
                // setting.
                if (channelType != 0)
                {
                    channel = execChannel;
                }
                else
                {
                    channel = shellChannel;
                }

                if (reader.IsGet())
                {
                    return channel.GetNewline();
                }
                channel.SetNewline(reader.GetString());
            }
            else if (reader.IsProperty("TerminalModes"))
            {
                if (reader.IsGet())
                {
                    // The stored modes are a run of one opcode byte followed by a UInt32 value,
                    // ended by a zero opcode. Reading stops at that zero; for example, stored
                    // bytes 1, value 3, 2, value 28, 0 come out as "1=3,2=28".
                    ByteBuffer modes = new ByteBuffer(shellChannel.GetTerminalModes());
                    byte opcode = 0;
                    ModeListBuilder builder = new ModeListBuilder();
                    while ((opcode = modes.ReadByte()) != 0)
                    {
                        // A comma goes before every pair except the first, judged by whether the
                        // builder already holds text.
                        if (builder.GetLength() > 0)
                        {
                            builder.Append(",");
                        }

                        builder.Append(opcode + "=" + modes.ReadUInt32());
                    }

                    return builder.GetText();
                }

                // The text is split into comma-separated pairs, and each pair is split at "=". The
                // mode is parsed as a byte and the value as an int; byte.Parse and int.Parse throw
                // for text that is not a number in their range. For example, "3=127,128=0" writes
                // 3, a four-byte 127, 128, a four-byte 0, then the closing zero.
                string[] pairs = ArrayUtilities.Split(reader.GetString(), ",", true);
                ByteBuffer buffer = new ByteBuffer();
                for (int index = 0; index < pairs.Length; index++)
                {
                    string[] pair = ArrayUtilities.Split(pairs[index], "=", true);
                    byte mode = byte.Parse(pair[0]);
                    // Mode 0 is the terminator, so it ends the list early and any pairs after it
                    // are dropped.
                    if (mode == 0)
                    {
                        break;
                    }

                    buffer.WriteByte(mode);
                    buffer.WriteUInt32(int.Parse(pair[1]));
                }

                // The closing zero is appended even when the input gave no pairs or the loop
                // stopped at mode 0, so the stored list is always terminated.
                buffer.Append(0);

                shellChannel.SetTerminalModes(buffer.ToArray());
            }
            else if (reader.IsProperty("EncodedTerminalModes"))
            {
                if (reader.IsGet())
                {
                    // Raw form of the same mode bytes, converted with BytesToString and
                    // StringToBytes and not parsed. Shell is used for type 0, exec for type 1, and
                    // other types read back an empty string and ignore a set.
                    if (channelType == 0)
                    {
                        return ArrayUtilities.BytesToString(shellChannel.GetTerminalModes());
                    }

                    if (channelType == 1)
                    {
                        return ArrayUtilities.BytesToString(execChannel.GetTerminalModes());
                    }
                }

                if (channelType == 0)
                {
                    shellChannel.SetTerminalModes(ArrayUtilities.StringToBytes(reader.GetString()));
                }

                if (channelType == 1)
                {
                    execChannel.SetTerminalModes(ArrayUtilities.StringToBytes(reader.GetString()));
                }
            }
            else if (reader.IsProperty("TerminalWidth"))
            {
                if (reader.IsGet())
                {
                    if (channelType == 0)
                    {
                        // Same split as the other terminal settings: the cast to
                        // SessionChannelBase reads the shell's width for type 0, exec supplies it
                        // for type 1, and other types fall through to an empty string.
                        return ((SessionChannelBase)shellChannel).GetTerminalWidth().ToString();
                    }

                    if (channelType == 1)
                    {
                        return execChannel.GetTerminalWidth().ToString();
                    }
                }

                if (channelType == 0)
                {
                    // reader.GetInt is only consumed when the type is 0 or 1; other channel types
                    // leave both channels unchanged.
                    shellChannel.SetTerminalWidth(reader.GetInt());
                }

                if (channelType == 1)
                {
                    execChannel.SetTerminalWidth(reader.GetInt());
                }
            }
            else if (reader.IsProperty("TerminalHeight"))
            {
                if (reader.IsGet())
                {
                    if (channelType == 0)
                    {
                        return ((SessionChannelBase)shellChannel).GetTerminalHeight().ToString();
                    }

                    if (channelType == 1)
                    {
                        return execChannel.GetTerminalHeight().ToString();
                    }
                }

                if (channelType == 0)
                {
                    shellChannel.SetTerminalHeight(reader.GetInt());
                }

                if (channelType == 1)
                {
                    execChannel.SetTerminalHeight(reader.GetInt());
                }
            }
            else if (reader.IsProperty("TerminalUsePixel"))
            {
                if (reader.IsGet())
                {
                    if (channelType == 0)
                    {
                        return shellChannel.GetRequestPty().ToString();
                    }

                    if (channelType == 1)
                    {
                        return execChannel.GetRequestPty().ToString();
                    }
                }

                if (channelType == 0)
                {
                    shellChannel.SetRequestPty(reader.GetBool());
                }

                if (channelType == 1)
                {
                    execChannel.SetRequestPty(reader.GetBool());
                }
            }
            else if (reader.IsProperty("StdInFile") && !reader.IsGet())
            {
                SessionChannelBase channel;
                // Set-only, with the same channel choice as CommandEOL: exec for any non-zero type
                // and shell only for type 0.
                if (channelType != 0)
                {
                    channel = execChannel;
                }
                else
                {
                    channel = shellChannel;
                }

                channel.SetStdInFileName(reader.GetString());
            }
            else if (reader.IsProperty("CommandHasExited") && reader.IsGet())
            {
                // Get-only; always asks the exec channel, whatever the current channel type.
                return execChannel.IsActive().ToString();
            }
            else if (reader.IsProperty("CloseStdIn"))
            {
                // This branch runs for get and set alike. The finally block makes DoEvents run
                // even when FinishCommand throws, and the exception still reaches the caller.
                try
                {
                    execChannel.FinishCommand();
                }
                finally
                {
                    DoEvents();
                }
            }
            else if (reader.IsProperty("RecursiveMode"))
            {
                if (reader.IsGet())
                {
                    // The SCP options below act on the managed SCP channel regardless of
                    // channelType, so they can be set before switching to SCP.
                    return scpChannel.IsRecursive().ToString();
                }
                scpChannel.SetRecursive(reader.GetBool());
            }
            else if (reader.IsProperty("DirectoryPermissions"))
            {
                if (reader.IsGet())
                {
                    return scpChannel.GetDirectoryMode();
                }
                scpChannel.SetDirectoryMode(reader.GetString());
            }
            else if (reader.IsProperty("IgnoreWarning"))
            {
                if (reader.IsGet())
                {
                    return scpChannel.IsContinueOnError().ToString();
                }
                scpChannel.SetContinueOnError(reader.GetBool());
            }
            else if (reader.IsProperty("ServerResponseWindow"))
            {
                if (reader.IsGet())
                {
                    return scpChannel.GetPollInterval().ToString();
                }
                scpChannel.SetPollInterval(reader.GetInt());
            }
            else if (reader.IsProperty("LastModifiedTime") && reader.IsGet())
            {
                return scpChannel.GetModifiedTimeText();
            }
            else if (reader.IsProperty("LastAccessedTime") && reader.IsGet())
            {
                return scpChannel.GetAccessTimeText();
            }
            else if (reader.IsProperty("PreserveFileTime"))
            {
                if (reader.IsGet())
                {
                    // Here the choice is between SCP (2) and SFTP (3). Under shell or exec a get
                    // returns an empty string and a set does nothing.
                    if (channelType == 2)
                    {
                        return scpChannel.IsPreserveTimes().ToString();
                    }

                    if (channelType == 3)
                    {
                        return sftpChannel.IsPreserveFileTime().ToString();
                    }
                }

                if (channelType == 2)
                {
                    scpChannel.SetPreserveTimes(reader.GetBool());
                }

                if (channelType == 3)
                {
                    sftpChannel.SetPreserveFileTime(reader.GetBool());
                }
            }
            else if (reader.IsProperty("FileTimeFormat"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetFileTimeFormat();
                }
                // GetText is used here rather than GetString; the value then drives the formatting
                // of AttrAccessTime and AttrCreationTime below.
                sftpChannel.SetFileTimeFormat(reader.GetText());
            }
            else if (reader.IsProperty("TransferMode"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetTransferMode().ToString();
                }
                sftpChannel.SetTransferMode(reader.GetInt());
            }
            else if (reader.IsProperty("DisableRealPath"))
            {
                if (reader.IsGet())
                {
                    // The stored flag has the opposite sense. Setting True stores false through
                    // SetResolveRealPath, and the get negates it back, so a set of True reads back
                    // as "True".
                    return (!sftpChannel.GetResolveRealPath()).ToString();
                }
                sftpChannel.SetResolveRealPath(!reader.GetBool());
            }
            else if (reader.IsProperty("MaxFileData"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetMaxFileData().ToString();
                }
                sftpChannel.SetMaxFileData(reader.GetInt());
            }
            else if (reader.IsProperty("ProtocolVersion"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetProtocolVersion().ToString();
                }
                sftpChannel.SetProtocolVersion(reader.GetInt());
            }
            else if (reader.IsProperty("IgnoreFileMaskCasing"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.IsIgnoreFileMaskCasing().ToString();
                }
                sftpChannel.SetIgnoreFileMaskCasing(reader.GetBool());
            }
            else if (reader.IsProperty("TransferredDataLimit"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetTransferredDataLimit().ToString();
                }
                sftpChannel.SetTransferredDataLimit(reader.GetLong());
            }
            else if (reader.IsProperty("ResetRemotePath"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetRemotePath();
                }
                sftpChannel.SetRemotePath(reader.GetString());
            }
            else if (reader.IsProperty("LocalEOL"))
            {
                if (reader.IsGet())
                {
                    // A null end-of-line value reads back as an empty string rather than null;
                    // ServerEOL below does the same.
                    return sftpChannel.GetLocalEol() ?? "";
                }
                sftpChannel.SetLocalEol(reader.GetText());
            }
            else if (reader.IsProperty("ServerEOL"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetServerEol() ?? "";
                }
                sftpChannel.SetServerEol(reader.GetText());
            }
            else if (reader.IsProperty("RealTimeUpload"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.IsRealTimeUpload().ToString();
                }
                sftpChannel.SetRealTimeUpload(reader.GetBool());
            }
            else if (reader.IsProperty("RealTimeUploadAgeLimit"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetRealTimeUploadAgeLimit().ToString();
                }
                sftpChannel.SetRealTimeUploadAgeLimit(reader.GetInt());
            }
            else if (reader.IsProperty("IgnoreEntries"))
            {
                if (reader.IsGet())
                {
                    // Kept on the session rather than a channel, and consulted by AddFileEntry. A
                    // get joins the entries with commas. A set replaces the whole array, so
                    // setting "a,b" and then "c" leaves only "c".
                    return ArrayUtilities.Join(ignoreEntries, ",");
                }
                ignoreEntries = ArrayUtilities.SplitEntries(reader.GetString(), ",", true, false);
            }
            else if (reader.IsProperty("NegotiatedProtocolVersion") && reader.IsGet())
            {
                return sftpChannel.GetNegotiatedVersion().ToString();
            }
            else if (reader.IsProperty("AllowBackslashInName"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.IsAllowBackslashInName().ToString();
                }
                sftpChannel.SetAllowBackslashInName(reader.GetBool());
            }
            else if (reader.IsProperty("ReadLink") && !reader.IsGet())
            {
                // Set-only, yet it returns the link text from the SFTP channel instead of the
                // usual empty string.
                return sftpChannel.ReadLink(reader.GetString(), false);
            }
            else if (reader.IsProperty("MaxOutstandingPackets"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetMaxOutstandingPackets().ToString();
                }
                sftpChannel.SetMaxOutstandingPackets(reader.GetInt());
            }
            else if (reader.IsProperty("FileMaskDelimiter"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetFileMaskDelimiter();
                }
                sftpChannel.SetFileMaskDelimiter(reader.GetText());
            }
            else if (reader.IsProperty("GetSymLinkAttrs"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.IsGetSymLinkAttrs().ToString();
                }

                // Only a change of value is applied, and it is followed by RefreshAttributes.
                // Setting the current value again does nothing and skips the refresh.
                if (sftpChannel.IsGetSymLinkAttrs() != reader.GetBool())
                {
                    sftpChannel.SetGetSymLinkAttrs(reader.GetBool());
                    sftpChannel.RefreshAttributes();
                }
            }
            else if (reader.IsProperty("AttrAccessTime") && reader.IsGet())
            {
                // Every Attr* read uses GetCurrentAttributes. When none are loaded, text fields
                // return "" and numeric fields return "-1". Times are passed to DateFormatter2
                // with the channel's FileTimeFormat and "MM/dd/yyyy HH:mm:ss" as its other format
                // argument.
                return sftpChannel.GetCurrentAttributes() == null ? "" : DateFormatter2.Format(sftpChannel.GetCurrentAttributes().AccessTime, sftpChannel.GetFileTimeFormat(), "MM/dd/yyyy HH:mm:ss");
            }
            else if (reader.IsProperty("AttrCreationTime") && reader.IsGet())
            {
                return sftpChannel.GetCurrentAttributes() == null ? "" : DateFormatter2.Format(sftpChannel.GetCurrentAttributes().CreationTime, sftpChannel.GetFileTimeFormat(), "MM/dd/yyyy HH:mm:ss");
            }
            else if (reader.IsProperty("AttrFileType") && reader.IsGet())
            {
                // Numeric attributes are turned into text by concatenation with an empty string.
                return sftpChannel.GetCurrentAttributes() == null ? "-1" : "" + sftpChannel.GetCurrentAttributes().FileType;
            }
            else if (reader.IsProperty("AttrGroupId") && reader.IsGet())
            {
                return sftpChannel.GetCurrentAttributes() == null ? "" : sftpChannel.GetCurrentAttributes().GroupId;
            }
            else if (reader.IsProperty("AttrLinkCount") && reader.IsGet())
            {
                return sftpChannel.GetCurrentAttributes() == null ? "-1" : "" + sftpChannel.GetCurrentAttributes().LinkCount;
            }
            else if (reader.IsProperty("AttrOwnerId") && reader.IsGet())
            {
                return sftpChannel.GetCurrentAttributes() == null ? "" : sftpChannel.GetCurrentAttributes().OwnerId;
            }
            else if (reader.IsProperty("AttrPermission") && reader.IsGet())
            {
                return sftpChannel.GetCurrentAttributes() == null ? "-1" : "" + sftpChannel.GetCurrentAttributes().Permissions;
            }
            else if (reader.IsProperty("SftpServerExec"))
            {
                if (reader.IsGet())
                {
                    return sftpChannel.GetServerExec();
                }
                sftpChannel.SetServerExec(reader.GetText());
            }
            else if (reader.IsProperty("Append") && reader.IsGet())
            {
                // Action properties: Append, Download, ListDirectory, UpdateFileAttributes and
                // Upload run on a get with no argument. CreateFile, DeleteFile, Execute,
                // MakeDirectory, RemoveDirectory and RenameFile run on a set and take the set
                // value as their argument. All of them return an empty string here, because the
                // public action methods return nothing.
                AppendToFile();
            }
            else if (reader.IsProperty("CreateFile") && !reader.IsGet())
            {
                CreateRemoteFile(reader.GetString());
            }
            else if (reader.IsProperty("DeleteFile") && !reader.IsGet())
            {
                DeleteRemoteFile(reader.GetString());
            }
            else if (reader.IsProperty("Download") && reader.IsGet())
            {
                DownloadFile();
            }
            else if (reader.IsProperty("Execute") && !reader.IsGet())
            {
                ExecuteCommand(reader.GetString());
            }
            else if (reader.IsProperty("ListDirectory") && reader.IsGet())
            {
                ListDirectory();
            }
            else if (reader.IsProperty("MakeDirectory") && !reader.IsGet())
            {
                MakeDirectory(reader.GetString());
            }
            else if (reader.IsProperty("RemoveDirectory") && !reader.IsGet())
            {
                RemoveDirectory(reader.GetString());
            }
            else if (reader.IsProperty("RenameFile") && !reader.IsGet())
            {
                RenameFile(reader.GetString());
            }
            else if (reader.IsProperty("UpdateFileAttributes") && reader.IsGet())
            {
                UpdateFileAttributes();
            }
            else if (reader.IsProperty("Upload") && reader.IsGet())
            {
                UploadFile();
            }
            else
            {
                return base.ProcessCommand(reader);
            }
            // Reached by sets, by action properties, and by gets whose channel type matched none
            // of a branch's checks.
            return "";
        }

        /// <summary>
        /// Appends the set LocalFile to RemoteFile.
        /// </summary>
        public void AppendToFile()
        {
            // Operation 30 gives Upload false for both flags, whereas UploadFile's 28 passes true
            // as the first. No parameter is passed to RunOperation.
            RequireChannelType(3);
            RunOperation(30, null);
        }

        /// <summary>
        /// Creates the specified remote file.
        /// </summary>
        public void CreateRemoteFile(string fileName)
        {
            RequireChannelType(3);
            // An empty name throws 1107 before any connection is attempted. Operation 10 then sets
            // the name as the SFTP remote file before creating it.
            if (fileName.Length == 0)
            {
                throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
            }

            RunOperation(10, fileName);
        }

        /// <summary>
        /// Deletes the specified remote file.
        /// </summary>
        public void DeleteRemoteFile(string remoteFile)
        {
            RequireChannelType(3);
            // Operation 12 stores the name as the SFTP remote file and then deletes it. This
            // method does no empty-name check of its own.
            RunOperation(12, remoteFile);
        }

        /// <summary>
        /// Downloads the file specified by RemoteFile.
        /// </summary>
        public void DownloadFile()
        {
            // SCP problems are reported to the listener through ReportError and the method returns
            // normally, while the SFTP problem throws PgpException 1107. For SCP, a local target
            // is needed (a file stream or a local file name) as well as a remote file or remote
            // directory, and the local check comes first.
            RequireChannelType(2, 3);
            if (channelType == 2)
            {
                if (scpChannel.GetFileStream() == null && ArrayUtilities.IsNullOrEmpty(scpChannel.GetLocalFileName()))
                {
                    ReportError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                }
                else if (ArrayUtilities.IsNullOrEmpty(scpChannel.GetRemoteFileName()) && ArrayUtilities.IsNullOrEmpty(scpChannel.GetRemoteDirectory()))
                {
                    ReportError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                }
                else
                {
                    RunOperation(5, null);
                }
            }
            else if (channelType == 3)
            {
                // The SFTP path needs only the remote file name; operation 26 then calls Download
                // with false.
                if (ArrayUtilities.IsNullOrEmpty(sftpChannel.GetRemoteFile()))
                {
                    throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
                }

                RunOperation(26, null);
            }
        }

        /// <summary>
        /// Lists the directory specified by RemotePath.
        /// </summary>
        public void ListDirectory()
        {
            RequireChannelType(3);
            // The empty-path check applies only when the SFTP channel is already open. Otherwise
            // RunOperation opens the channel and lists with whatever remote path it then holds.
            if (sftpChannel.IsOpened() && sftpChannel.GetRemotePath().Length == 0)
            {
                throw new PgpException(1106, "You must set RemotePath before attempting to list the directory.");
            }

            RunOperation(24, null);
        }

        /// <summary>
        /// Creates the specified remote directory.
        /// </summary>
        public void MakeDirectory(string name)
        {
            RequireChannelType(3);
            // Operation 20 passes the name straight through to the SFTP MakeDirectory call with
            // false as its flag.
            RunOperation(20, name);
        }

        /// <summary>
        /// Deletes the specified remote directory.
        /// </summary>
        public void RemoveDirectory(string remotePath)
        {
            RequireChannelType(3);
            // Operation 22 passes the path straight through to the SFTP RemoveDirectory call with
            // false as its flag.
            RunOperation(22, remotePath);
        }

        /// <summary>
        /// Renames the file specified by RemoteFile.
        /// </summary>
        public void RenameFile(string name)
        {
            RequireChannelType(3);
            // Operation 14 passes the name as RenameFile's first argument.
            RunOperation(14, name);
        }

        /// <summary>
        /// Updates properties of the remote file specified by RemoteFile.
        /// </summary>
        public void UpdateFileAttributes()
        {
            RequireChannelType(3);
            // fileAttributes is the session field that operation 17 fills from GetFileAttributes
            // and operation 18 sends back, so it must be non-null before operation 18 runs.
            if (fileAttributes == null)
            {
                throw new PgpException(1100, "FileAttributes must be set to a valid value before attempting to update remote file properties.");
            }
            RunOperation(18, null);
        }

        /// <summary>
        /// Uploads the file specified by the LocalFile properties.
        /// </summary>
        public void UploadFile()
        {
            // Same two-way split as DownloadFile, but the SCP checks test the remote side first
            // and use GetRootStream rather than GetFileStream. Both SCP failures go to the
            // listener instead of throwing.
            RequireChannelType(2, 3);
            if (channelType == 2)
            {
                if (ArrayUtilities.IsNullOrEmpty(scpChannel.GetRemoteFileName()) && ArrayUtilities.IsNullOrEmpty(scpChannel.GetRemoteDirectory()))
                {
                    ReportError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                }
                else if (scpChannel.GetRootStream() == null && ArrayUtilities.IsNullOrEmpty(scpChannel.GetLocalFileName()))
                {
                    ReportError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                }
                else
                {
                    RunOperation(7, null);
                }
            }
            else if (channelType == 3)
            {
                if (ArrayUtilities.IsNullOrEmpty(sftpChannel.GetRemoteFile()))
                {
                    throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
                }

                RunOperation(28, null);
            }
        }

        /// <summary>
        /// Sends the command to the shell or exec channel.
        /// </summary>
        public void ExecuteCommand(string command)
        {
            // The type check comes first, so a wrong type throws even for an empty command. A null
            // or empty command then returns without connecting. Type 0 maps to operation 1 and
            // type 1 to operation 3, both on the managed channels.
            RequireChannelType(0, 1);
            if (ArrayUtilities.IsNullOrEmpty(command))
            {
                return;
            }

            if (channelType == 0)
            {
                RunOperation(1, command);
            }

            if (channelType == 1)
            {
                RunOperation(3, command);
            }
        }

        /// <summary>
        /// Helper method for handling interaction with the managed channels.
        /// </summary>
        private string RunOperation(int operation, object parameter)
        {
            // Codes 1 to 8 cover shell, exec, SCP download and SCP upload in pairs; the even code
            // of each pair opens a new temporary channel seeded from the managed one and can
            // return an id. Codes 9 to 31 act on the managed SFTP channel, and in pairs such as 10
            // and 11 the odd code passes true as the last flag. Everything runs under syncRoot, so
            // RunOperation calls on one session run one at a time.
            ShellChannel shell = null;
            ExecChannel exec = null;
            ScpTransferSession scp = null;
            SftpChannel sftp = null;
            string result = "";
            ScpSessionBase operationChannel = null;
            ScpQueueItem fileOperation;

            lock (syncRoot)
            {
                // Every operation except 9 connects first when the session is not connected.
                // Operation 9 never connects by itself.
                if (operation != 9 && !IsConnected())
                {
                    OpenConnection(true);
                }

                // For the SFTP codes 9 to 31 the managed SFTP channel is started on demand, which
                // needs a live connection. For code 9 without a connection it stays unopened.
                if (operation >= 9 && operation <= 31 && !sftpChannel.IsOpened() && IsConnected())
                {
                    sftpChannel.LogAndExecute(this);
                }

                // Start the specified operation.
                switch (operation)
                {
                    case 1:
                        shell = shellChannel;
                        shell.SetCommand((string)parameter);
                        // The managed shell is started only once; later commands reuse the open
                        // channel.
                        if (!shell.IsOpened())
                        {
                            shell.LogAndExecute(this);
                        }

                        // Case 1 calls GetTerminalHeight and discards the value. operationChannel
                        // stays null, so nothing is queued.
                        shell.GetTerminalHeight();
                        break;
                    case 2:
                        // The temporary shell gets a fresh id from OpenChannel, is seeded through
                        // CopyFrom with the managed shell and marked temporary. The string its
                        // GetTerminalHeight returns becomes the id under which it is queued.
                        shell = (ShellChannel)OpenChannel(0);
                        shell.CopyFrom(shellChannel);
                        shell.SetCommand((string)parameter);
                        shell.SetTemporary(true);
                        if (!shell.IsOpened())
                        {
                            shell.LogAndExecute(this);
                        }

                        result = shell.GetTerminalHeight();
                        operationChannel = shell;
                        break;
                    case 3:
                        exec = execChannel;
                        exec.SetCommand((string)parameter);
                        if (!exec.IsOpened())
                        {
                            exec.LogAndExecute(this);
                        }

                        // As with case 1, RunCommandLoop's result is ignored for the managed exec
                        // channel and nothing is queued; case 4 keeps that result as the queue id.
                        exec.RunCommandLoop();
                        break;
                    case 4:
                        exec = (ExecChannel)OpenChannel(1);
                        exec.CopyFrom(execChannel);
                        exec.SetCommand((string)parameter);
                        exec.SetTemporary(true);
                        if (!exec.IsOpened())
                        {
                            exec.LogAndExecute(this);
                        }

                        result = exec.RunCommandLoop();
                        operationChannel = exec;
                        break;
                    case 5:
                        scp = scpChannel;
                        // BuildScpCommand gets true for the downloads (5, 6) and false for the
                        // uploads (7, 8), before the channel is started.
                        scp.BuildScpCommand(true);
                        if (!scp.IsOpened())
                        {
                            scp.LogAndExecute(this);
                        }

                        scp.ProcessDownload();
                        break;
                    case 6:
                        scp = (ScpTransferSession)OpenChannel(2);
                        scp.CopyFrom(scpChannel);
                        scp.BuildScpCommand(true);
                        scp.SetTemporary(true);
                        if (!scp.IsOpened())
                        {
                            scp.LogAndExecute(this);
                        }

                        result = scp.ProcessDownload();
                        operationChannel = scp;
                        break;
                    case 7:
                        scp = scpChannel;
                        scp.BuildScpCommand(false);
                        if (!scp.IsOpened())
                        {
                            scp.LogAndExecute(this);
                        }

                        scp.ProcessUpload();
                        break;
                    case 8:
                        scp = (ScpTransferSession)OpenChannel(2);
                        scp.CopyFrom(scpChannel);
                        scp.BuildScpCommand(false);
                        scp.SetTemporary(true);
                        if (!scp.IsOpened())
                        {
                            scp.LogAndExecute(this);
                        }

                        result = scp.ProcessUpload();
                        operationChannel = scp;
                        break;
                    case 9:
                        sftp = sftpChannel;
                        sftp.ChangeRemotePath((string)parameter);
                        // Code 9 changes the path and clears fileEntries. Like 16 and 17, it
                        // leaves operationChannel null, so nothing is queued.
                        fileEntries.Clear();
                        break;
                    case 10:
                    case 11:
                        sftp = sftpChannel;
                        sftp.SetRemoteFile((string)parameter);
                        // Codes 10 and 11 differ only in the flag: 11 passes true, 10 passes
                        // false. The same holds for each pair below.
                        result = sftp.CreateFile(operation == 11);
                        operationChannel = sftp;
                        break;
                    case 12:
                    case 13:
                        sftp = sftpChannel;
                        sftp.SetRemoteFile((string)parameter);
                        result = sftp.DeleteFile(operation == 13);
                        operationChannel = sftp;
                        break;
                    case 14:
                    case 15:
                        sftp = sftpChannel;
                        result = sftp.RenameFile((string)parameter, operation == 15);
                        operationChannel = sftp;
                        break;
                    case 16:
                        sftp = sftpChannel;
                        // Codes 16 and 17 store into session fields (operationResult and
                        // fileAttributes) instead of result, so they return an empty string and
                        // are never queued.
                        operationResult = sftp.ReadResult(false);
                        break;
                    case 17:
                        sftp = sftpChannel;
                        fileAttributes = sftp.GetFileAttributes(false);
                        break;
                    case 18:
                    case 19:
                        sftp = sftpChannel;
                        result = sftp.SetFileAttributes(fileAttributes, operation == 19);
                        operationChannel = sftp;
                        break;
                    case 20:
                    case 21:
                        sftp = sftpChannel;
                        result = sftp.MakeDirectory((string)parameter, operation == 21);
                        operationChannel = sftp;
                        break;
                    case 22:
                    case 23:
                        sftp = sftpChannel;
                        result = sftp.RemoveDirectory((string)parameter, operation == 23);
                        operationChannel = sftp;
                        break;
                    case 24:
                    case 25:
                        sftp = sftpChannel;
                        // fileEntries is emptied before listing, so entries added afterwards start
                        // from an empty list.
                        fileEntries.Clear();
                        result = sftp.ListDirectory(operation == 25);
                        operationChannel = sftp;
                        break;
                    case 26:
                    case 27:
                        sftp = sftpChannel;
                        result = sftp.Download(operation == 27);
                        operationChannel = sftp;
                        break;
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                        sftp = sftpChannel;
                        // The first flag is true for 28 and 29, the second for 29 and 31: 28 gives
                        // (true, false), 29 gives (true, true), 30 gives (false, false), and 31
                        // gives (false, true).
                        result = sftp.Upload(operation == 28 || operation == 29, operation == 31 || operation == 29);
                        operationChannel = sftp;
                        break;
                }

                // Save the pending operation.
                if (operationChannel != null && !ArrayUtilities.IsNullOrEmpty(result))
                {
                    // Only operations that set operationChannel and produced a non-empty id are
                    // recorded, keyed by that id. CancelOperation finds them by this key, and the
                    // completion callbacks below remove them.
                    fileOperation = new ScpQueueItem(result, operationChannel);
                    EdiHashLookup.Put(pendingOperations, result, fileOperation);
                }
            }

            return result;
        }

        /// <summary>
        /// Manually cancels a pending operation, e.g. upload.
        /// </summary>
        public void CancelOperation(string operationId)
        {
            // Unknown ids are ignored. SFTP entries are cancelled by id through the managed
            // sftpChannel, and other channels are failed with code 1040. In both cases the entry
            // stays in pendingOperations until a completion callback removes it.
            ScpQueueItem fileOperation = (ScpQueueItem)EdiHashLookup.Get(pendingOperations, operationId);
            if (fileOperation != null)
            {
                if (fileOperation.session is SftpChannel)
                {
                    sftpChannel.CancelOperation(operationId);
                }
                else
                {
                    fileOperation.session.Fail(1040, "Operation has been canceled.");
                }
            }
        }

        private string GetChannelTypeName(int type)
        {
            // Supplies the names in RequireChannelType's error text; any value outside 0 to 3
            // reads "Unknown".
            switch (type)
            {
                case 1:
                    return "SExec";
                case 0:
                    return "SShell";
                case 2:
                    return "SCP";
                case 3:
                    return "Sftp";
                default:
                    return "Unknown";
            }
        }

        private void RequireChannelType(int expectedType)
        {
            // -1 matches no channel type, so it stands for "no second allowed type" and keeps it
            // out of the message.
            RequireChannelType(expectedType, -1);
        }

        private void RequireChannelType(int expectedType1, int expectedType2)
        {
            // For example, RequireChannelType(2, 3) with channelType 0 throws 1039 with "...A
            // channel of type 'SCP' or 'Sftp' is required but does not exist. Set ChannelType and
            // try again."
            if (expectedType1 == channelType || expectedType2 == channelType)
            {
                return;
            }

            string message = "This operation cannot be completed with the selected ChannelType. A channel of type '";
            message += GetChannelTypeName(expectedType1);

            if (expectedType2 != -1)
            {
                message += "' or '";
                message += GetChannelTypeName(expectedType2);
            }

            message += "' is required but does not exist. Set ChannelType and try again.";
            throw new PgpException(1039, message);
        }

        public void LogTerminalModes(ByteBuffer text, bool newLine)
        {
            // Nothing is logged at levels 0 and 1. Level 2 logs the packet description, and level
            // 3 or above also passes true as DescribePacket's third argument.
            if (GetLogLevel() > 1)
            {
                WriteLog(GetLogLevel(), SftpClient.DescribePacket(text, newLine, GetLogLevel() > 2, IsLogDetailed()), "Info");
            }
        }

        protected internal override void SaveChannelState()
        {
            // After the base state is saved, the four managed channels are stored in channels
            // under their own ids. Id lookups then find them alongside the channels that
            // OpenChannel adds.
            base.SaveChannelState();

            EdiHashLookup.Put(channels, ((IChannel)shellChannel).GetId(), shellChannel);
            EdiHashLookup.Put(channels, ((IChannel)execChannel).GetId(), execChannel);
            EdiHashLookup.Put(channels, ((IChannel)scpChannel).GetId(), scpChannel);
            EdiHashLookup.Put(channels, sftpChannel.GetId(), sftpChannel);
        }

        public override void Disconnect()
        {
            // The behaviour depends on the channel type. SCP marks the session disconnected once
            // and calls Shutdown. SFTP guards with isClosing and closes through the base class.
            // Shell and exec call CloseConnection directly.
            if (channelType == 2)
            {
                lock (syncRoot)
                {
                    // The test and the set happen under the same lock, so of several concurrent
                    // calls only one goes on to Shutdown. Shutdown itself runs after the lock is
                    // released.
                    if (isDisconnected)
                    {
                        return;
                    }
                    isDisconnected = true;
                    EdiHashLookup.PulseAll(syncRoot);
                }
                Shutdown();
            }
            else if (channelType == 3)
            {
                // An already disconnected session returns at once. Past that point, isClosing lets
                // only one call reach base.CloseConnection, which bypasses any CloseConnection
                // override in this class.
                if (!IsConnected())
                {
                    // It's possible that we've already closed the channel.
                    return;
                }

                lock (syncRoot)
                {
                    if (isClosing)
                    {
                        return;
                    }
                    isClosing = true;
                    EdiHashLookup.PulseAll(syncRoot);
                }
                base.CloseConnection();
            }
            else
            {
                CloseConnection();
            }
        }

        public override void CleanupChannels()
        {
            // A pending error is caught and kept as a value rather than rethrown. Its code and
            // message are passed to Fail on every channel before that channel is processed.
            PgpException pendingError = null;

            try
            {
                ThrowPendingError(0);
            }
            catch (PgpException ex)
            {
                pendingError = ex;
            }

            Hashtable channelTable = GetChannelTable();
            HeaderCollection removedChannels = new HeaderCollection();

            IEnumerator enumerator = EdiHashLookup.GetKeyEnumerator((IDictionary)channels);
            while (enumerator.MoveNext())
            {
                string key = (string)enumerator.Current;
                // Keys come from channels, but each channel is looked up in GetChannelTable();
                // HandleChannelClose puts closed SCP channels into that table.
                ScpSessionBase channel = (ScpSessionBase)EdiHashLookup.Get(channelTable, key);

                if (pendingError != null)
                {
                    channel.Fail(pendingError.GetCode(), pendingError.GetMessageText());
                }

                // Close our channels.
                if (channel is ExecChannel)
                {
                    // Exec channels advance only when running and in a non-zero state. Shell and
                    // SCP channels advance whenever they are running. SFTP channels advance
                    // whenever they are not temporary.
                    if (channel != null && channel.IsRunning() && channel.GetState() != 0)
                    {
                        channel.ProcessNext();
                    }
                }
                else if (channel is ShellChannel)
                {
                    if (channel != null && channel.IsRunning())
                    {
                        channel.ProcessNext();
                    }
                }
                else if (channel is ScpTransferSession)
                {
                    if (channel != null && channel.IsRunning())
                    {
                        channel.ProcessNext();

                        // A temporary SCP channel that is no longer open after ProcessNext is
                        // marked for removal.
                        if (channel.IsTemporary() && !channel.IsOpened())
                        {
                            removedChannels.Add(channel.GetId());
                        }
                    }
                }
                else if (channel is SftpChannel)
                {
                    if (channel != null && !channel.IsTemporary())
                    {
                        channel.ProcessNext();
                    }
                }
            }

            // Clean our dictionary.
            for (int index = removedChannels.Count - 1; index >= 0; index--)
            {
                // Removal waits until the key enumeration is over, because changing the dictionary
                // while its enumerator is still in use would invalidate that enumerator.
                channels.Remove(removedChannels[index]);
            }
        }

        public override void CloseAllChannels(bool force)
        {
            // Every pending id is cancelled, then CleanupChannels repeats until the completion
            // callbacks have emptied pendingOperations. The loop has no other exit, so each
            // cancelled operation must eventually report completion before the base class closes
            // the channels.
            if (EdiHashLookup.GetCount(pendingOperations) > 0)
            {
                IEnumerator enumerator = EdiHashLookup.GetKeyEnumerator((IDictionary)pendingOperations);
                while (enumerator.MoveNext())
                {
                    CancelOperation((string)enumerator.Current);
                }

                while (EdiHashLookup.GetCount(pendingOperations) > 0)
                {
                    CleanupChannels();
                }
            }

            base.CloseAllChannels(force);
        }

        protected internal override void HandleChannelClose(IChannel channel)
        {
            if (channel is ScpTransferSession)
            {
                // SCP channels are put back into GetChannelTable under their id before OnClosed,
                // so CleanupChannels, which resolves keys through that table, can still find them.
                EdiHashLookup.Put(GetChannelTable(), channel.GetId(), channel);
            }

            ((ScpSessionBase)channel).OnClosed();
        }

        protected internal override void HandleChannelData(IChannel channel, ByteBuffer data)
        {
            ((ScpSessionBase)channel).WriteData(data);
        }

        protected internal override void HandleChannelExtendedData(IChannel channel, ByteBuffer data)
        {
            ((ScpSessionBase)channel).WriteExtendedData(data);
        }

        protected internal override void HandleChannelRequest(IChannel channel, string request, ByteBuffer data, bool[] wantReply)
        {
            ((ScpSessionBase)channel).HandleRequest(request, data, wantReply);
        }

        private ScpSessionBase OpenChannel(int type)
        {
            // The search starts at lastChannelId itself and wraps modulo GetMaxChannels. For
            // example, with lastChannelId 3, a maximum of 4, and ids 3 and 0 taken, it tries 3,
            // then 0, then takes 1. Coming back to the starting id means every id is taken, and
            // 1020 is thrown.
            int id = lastChannelId;

            // Start with the next available managed channel identifier.
            while (EdiHashLookup.Get(channels, id.ToString()) != null)
            {
                id = (id + 1) % GetMaxChannels();

                if (id == lastChannelId)
                {
                    throw new PgpException(1020, "No channels available.");
                }
            }

            // lastChannelId keeps the id just used, so the next search begins there and checks it
            // first.
            lastChannelId = id;
            LogDebug("Attempting to open \"session\" channel [" + id + "].");

            ScpSessionBase channel = null;

            // Only types 0 to 3 create a channel; the new channel is opened with the session's
            // window and packet sizes and registered in channels under its id.
            switch (type)
            {
                case 0:
                    channel = new ShellChannel(id.ToString());
                    break;
                case 1:
                    channel = new ExecChannel(id.ToString());
                    break;
                case 2:
                    channel = new ScpTransferSession(id.ToString());
                    break;
                case 3:
                    channel = new SftpChannel(id.ToString());
                    break;
            }

            // Open our managed channel.
            channel.Open(id, GetWindowSize(), GetMaxPacketSize());

            // Add the new channel.
            EdiHashLookup.Put(channels, id.ToString(), channel);

            return channel;
        }

        public override void ReportStatus(int number, string message)
        {
            // Each listener callback in this class is skipped quietly when no listener is set.
            if (listener != null)
            {
                listener.OnStatus(number, message);
            }
        }

        public override void ReportProgress(string address, int port, string serviceName, string keyType)
        {
            // keyType is accepted but not forwarded to the listener.
            if (listener != null)
            {
                listener.OnProgress(address, port, serviceName);
            }
        }

        public override void HandleExit(int number, string message)
        {
            // For SFTP the channel is aborted and marked closed before the listener learns of the
            // exit.
            if (channelType == 3)
            {
                sftpChannel.Abort();
                sftpChannel.MarkClosed();
            }

            if (listener != null)
            {
                listener.OnExit(number, message);
            }
        }

        public override void ReportError(int number, string message)
        {
            if (listener != null)
            {
                // The path and both alternate fields are sent as empty strings. ReportLog and
                // ReportLogEntry use the same OnError callback with more fields filled.
                listener.OnError("", number, message, "", "");
            }
        }

        public void ReportLog(string path, int number, string message)
        {
            if (listener != null)
            {
                listener.OnError(path, number, message, "", "");
            }
        }

        public void ReportLogEntry(string path, int number, string message, string altPath, string altFileName)
        {
            if (listener != null)
            {
                listener.OnError(path, number, message, altPath, altFileName);
            }
        }

        public void ReportDataReceived(string additionalInfo, IChannel channel, byte[] bytes)
        {
            if (listener != null)
            {
                // The channel argument is not forwarded; the listener sees only the info text and
                // the bytes. ReportDataSent behaves the same way.
                listener.OnDataReceived(additionalInfo, bytes);
            }
        }

        public void ReportDataSent(string additionalInfo, IChannel channel, byte[] bytes)
        {
            if (listener != null)
            {
                listener.OnDataSent(additionalInfo, bytes);
            }
        }

        public void AddFileEntry(string path, DirEntry entry)
        {
            // Each ignore entry is lowercased with the invariant culture and compared by ordinal
            // Equals against the file name as given, so ignore entry "Logs" skips a file named
            // "logs". A match returns before the entry is stored or reported.
            for (int index = 0; index < ignoreEntries.Length; index++)
            {
                if (entry.GetFileName().Equals(ignoreEntries[index].ToLower(CultureInfo.InvariantCulture)))
                {
                    return;
                }
            }

            // The entry is kept in fileEntries before the listener sees it.
            fileEntries.Add(entry);

            if (listener != null)
            {
                listener.OnFileEntry(path, entry.GetLongName(), entry.GetFileName(), entry.GetSize(), entry.GetModifiedTime(), entry.IsDirectory(), entry.GetAttributes());
            }
        }

        public void ReportStatusMessage(string additionalInfo, int action, string message, string altPath, string altFileName)
        {
            if (listener != null)
            {
                listener.OnStatusMessage(additionalInfo, action, message, altPath, altFileName);
            }
        }

        public void ReportFileList(string additionalInfo, int action, string message, string altPath, string fileName, string[] files)
        {
            if (listener != null)
            {
                listener.OnFileList(additionalInfo, action, message, altPath, fileName, files);
            }
        }

        public void ReportFileTransfer(string additionalInfo, int action, string message, string altPath, string fileName, long length, int percent, byte[] data)
        {
            if (listener != null)
            {
                // A fresh one-element cancel array is made for each call, and its value is not
                // read afterwards, so the caller never learns whether the listener set it.
                // ReportFileProgress instead passes the caller's own array.
                bool[] cancel = new bool[1];
                listener.OnTransfer(additionalInfo, action, message, altPath, fileName, length, percent, data, cancel);
            }
        }

        public void ReportFileProgress(string additionalInfo, int action, string message, string altPath, string fileName, long length, int percent, byte[] data, bool[] cancel)
        {
            if (listener != null)
            {
                listener.OnTransfer(additionalInfo, action, message, altPath, fileName, length, percent, data, cancel);
            }
        }

        public void CompleteChannel(string operationId, int action, string message, int value)
        {
            // Removing the id first is what lets CloseAllChannels' wait loop end. Each Report*
            // method below that takes an operationId does the same before its own listener
            // callback.
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnComplete(operationId, action, message, value);
            }
        }

        public void ReportRename(string operationId, int action, string message, string path, string newPath, string fileName)
        {
            // Because the id is gone before OnRename is raised, a CancelOperation call from inside
            // the listener finds nothing and does nothing.
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnRename(operationId, action, message, path, newPath, fileName);
            }
        }

        public void ReportFileSize(string operationId, int action, string message, string path, string fileName, string size)
        {
            // OnFileSize receives the size as a string, passed on unchanged.
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnFileSize(operationId, action, message, path, fileName, size);
            }
        }

        public void ReportLinkInfo(string operationId, int action, string message, string path, string fileName, string target)
        {
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnLinkInfo(operationId, action, message, path, fileName, target);
            }
        }

        public void ReportPermissions(string operationId, int action, string message, string path, string fileName)
        {
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnPermissions(operationId, action, message, path, fileName);
            }
        }

        public void ReportSymlink(string operationId, int action, string message, string path, string fileName)
        {
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnSymlink(operationId, action, message, path, fileName);
            }
        }

        public void ReportTimeStamp(string operationId, int action, string message, string path)
        {
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnTimeStamp(operationId, action, message, path);
            }
        }

        public void ReportOwner(string operationId, int action, string message, string path)
        {
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnOwner(operationId, action, message, path);
            }
        }

        public void ReportChecksum(string operationId, int action, string message, string path, string fileName)
        {
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnChecksum(operationId, action, message, path, fileName);
            }
        }

        public void ReportHashResult(string operationId, int action, string message, string path, string fileName, string hash)
        {
            // The hash arrives as text and is passed through unchanged after the id is cleared.
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnHashResult(operationId, action, message, path, fileName, hash);
            }
        }

        public void ReportResponse(string operationId, int action, string message, string path, string fileName)
        {
            // Last of the completion callbacks; like the others, it removes the id even when no
            // listener is attached.
            pendingOperations.Remove(operationId);

            if (listener != null)
            {
                listener.OnResponse(operationId, action, message, path, fileName);
            }
        }
    }
}
