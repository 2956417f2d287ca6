/*
 * Routes the settings and operations of an SSH session to one of four standing channels (shell,
 * exec, SCP and SFTP), chosen by channelType 0 to 3, and passes channel callbacks on to eventSink.
 * ApplyConfigOption reads or writes channel settings and turns action keys into calls on the
 * public operation methods. Those methods check channelType through RequireChannelTypes and then
 * hand a numbered command to RunOperation. Under the SyncRoot lock, RunOperation connects if
 * needed, drives the standing channel or a newly allocated one from OpenSessionChannel, and
 * records any returned request key in pendingRequests. The OnRequest* callbacks remove those keys,
 * and CompletePendingOperations cancels what is left and sweeps channels through ShutdownChannels
 * until the table is empty.
 */
using System;
using System.Collections;
using System.Globalization;

namespace DataProvider
{
    internal sealed partial class SshSession
        :
        SshClient,
        ISessionHandler
    {
        /// <summary>
        /// Returns the closing flag that Disconnect raises for channelType 2. The read here is not
        /// taken under SyncRoot, unlike the write in Disconnect.
        /// </summary>
        public bool GetSocketTimeout()
        {
            bool retVal = closing;
            return retVal;
        }

        /// <summary>
        /// Builds a key from this instance's hash code and a per-instance counter that is bumped
        /// before use. When GetHashCode returns 5821 and requestCounter was 0, the first call
        /// yields "5821.1" and the next "5821.2".
        /// </summary>
        public string NextChannelKey()
        {
            requestCounter++;
            string retVal = GetHashCode() + "." + requestCounter;
            return retVal;
        }

        /// <summary>
        /// The base reset runs first. Then all four standing channels get OnOpened whatever
        /// channelType is, so each one is told about the reset, not only the one in use.
        /// </summary>
        public override void OnConnectionReset()
        {
            base.OnConnectionReset();
            shellChannel.OnOpened();
            execChannel.OnOpened();
            scpChannel.OnOpened();
            sftpChannel.OnOpened();
        }

        /// <summary>
        /// Handles one configuration entry through a single if/else chain. For keys that accept
        /// both forms, a bare key is a read that returns the current value as text, and a key with
        /// a value writes it and falls through to the final return "". Keys tested together with
        /// IsBareKey or !IsBareKey accept only that form; the other form fails the test and ends in
        /// base.ApplyConfigOption, as does any unknown key. The keys near the end start remote
        /// operations instead of storing settings.
        /// </summary>
        protected internal override string ApplyConfigOption(ConfigEntry cp)
        {
            if (cp.KeyIs("ShellPrompt"))
            {
                // Byte-valued settings cross the string boundary through StringHelper:
                // BytesToString on reads and StringToBytes on writes. The two directions rely on
                // that matching pair.
                if (cp.IsBareKey())
                {
                    return StringHelper.BytesToString(shellChannel.GetPasswordPattern());
                }
                shellChannel.SetPasswordPattern(StringHelper.StringToBytes(cp.GetValue()));
            }
            else if (cp.KeyIs("ShellPromptExpression"))
            {
                if (cp.IsBareKey())
                {
                    return shellChannel.GetPasswordText();
                }
                shellChannel.SetPasswordText(cp.GetValue());
            }
            else if (cp.KeyIs("UseTerminal"))
            {
                if (cp.IsBareKey())
                {
                    // Only channel types 0 and 1 carry terminal settings. For types 2 or 3, a bare
                    // read skips both returns and both setters and returns "".
                    if (channelType == 0)
                    {
                        // Concatenating a bool with "" yields "True" or "False", which is the text
                        // form every boolean read in this method returns.
                        return "" + shellChannel.IsPtyRequested();
                    }
                    if (channelType == 1)
                    {
                        return "" + execChannel.IsPtyRequested();
                    }
                }

                // For type 0 the setter is reached through a SessionChannel2 cast of shellChannel;
                // type 1 calls execChannel directly.
                if (channelType == 0)
                {
                    ((SessionChannel2)shellChannel).SetPtyRequested(cp.GetBoolean());
                }
                if (channelType == 1)
                {
                    execChannel.SetPtyRequested(cp.GetBoolean());
                }
            }
            else if (cp.KeyIs("TerminalType"))
            {
                if (cp.IsBareKey())
                {
                    if (channelType == 0)
                    {
                        return shellChannel.GetTerminalType();
                    }
                    if (channelType == 1)
                    {
                        return execChannel.GetTerminalType();
                    }
                }

                if (channelType == 0)
                {
                    // TerminalType is stored from GetRawValue, whereas most keys here use
                    // GetValue.
                    shellChannel.SetTerminalType(cp.GetRawValue());
                }
                if (channelType == 1)
                {
                    execChannel.SetTerminalType(cp.GetRawValue());
                }
            }
            else if (cp.KeyIs("ExtraUserPrompt"))
            {
                if (cp.IsBareKey())
                {
                    return StringHelper.BytesToString(shellChannel.GetCommand());
                }
                shellChannel.SetPromptPattern(StringHelper.StringToBytes(cp.GetValue()));
            }
            else if (cp.KeyIs("ExtraUser"))
            {
                if (cp.IsBareKey())
                {
                    return StringHelper.BytesToString(shellChannel.GetPromptReply());
                }
                shellChannel.SetPromptReply(StringHelper.StringToBytes(cp.GetValue()));
            }
            else if (cp.KeyIs("ExtraPasswordPrompt"))
            {
                if (cp.IsBareKey())
                {
                    return StringHelper.BytesToString(shellChannel.GetIsDirectory());
                }
                shellChannel.SetExtraPromptPattern(StringHelper.StringToBytes(cp.GetValue()));
            }
            else if (cp.KeyIs("ExtraPassword"))
            {
                if (cp.IsBareKey())
                {
                    return StringHelper.BytesToString(shellChannel.GetPendingBytes());
                }
                shellChannel.SetExtraPromptReply(StringHelper.StringToBytes(cp.GetValue()));
            }
            else if (cp.KeyIs("UpdateTerminalSize") && cp.IsBareKey())
            {
                // Acts only as a bare key; with a value the entry goes to the base class. Nothing
                // happens unless a PTY was requested on the shell channel. If so, the channel is
                // attached first when needed, so the size update that follows is issued on an
                // attached channel. The update carries the shell's stored width, height and pixel
                // flag.
                if (shellChannel.IsPtyRequested())
                {
                    if (!((SessionChannel)shellChannel).IsAttached())
                    {
                        shellChannel.Attach(this);
                    }
                    UpdateTerminalSize((SshChannel)shellChannel, shellChannel.GetTerminalWidth(), shellChannel.GetTerminalHeight(), shellChannel.UsesPixelSize());
                }
            }
            else if (cp.KeyIs("StripANSI"))
            {
                if (cp.IsBareKey())
                {
                    // The read reports "True" whenever shellChannel.HasBufferedData() returns a
                    // non-null value, and "False" otherwise.
                    return shellChannel.HasBufferedData() != null ? "True" : "False";
                }
                // True installs a fresh EscapeSequenceFilter on the shell channel on every write;
                // false removes any filter by passing null.
                if (cp.GetBoolean())
                {
                    shellChannel.SetDataFilter(new EscapeSequenceFilter());
                }
                else
                {
                    shellChannel.SetDataFilter(null);
                }
            }
            else if (cp.KeyIs("CommandEOL"))
            {
                SessionChannel2 tempChannel;
                // Any channelType other than 0 selects the exec channel, including 2 and 3, so the
                // setting lands on execChannel in those modes.
                if (channelType != 0)
                {
                    tempChannel = execChannel;
                }
                else
                {
                    tempChannel = shellChannel;
                }
                if (cp.IsBareKey())
                {
                    // The bare read returns whatever tempChannel.Detach() yields.
                    return tempChannel.Detach();
                }
                tempChannel.SetLineEnding(cp.GetValue());
            }
            else if (cp.KeyIs("TerminalModes"))
            {
                // Decodes the shell's stored modes as a run of one opcode byte, each followed by a
                // 32-bit value, stopping at opcode 0, and renders them as "opcode=value" joined by
                // commas. Opcode 3 with value 127, then opcode 128 with value 38400, then 0, reads
                // back as "3=127,128=38400".
                if (cp.IsBareKey())
                {
                    PacketBuffer modes = new PacketBuffer(shellChannel.GetTerminalModes());
                    byte termMode;
                    TextBuilder2 result = new TextBuilder2();

                    while ((termMode = modes.ReadByte()) != 0)
                    {
                        // The comma goes before every pair except the first, detected by the
                        // builder still being empty.
                        if (result.GetLength() > 0)
                        {
                            result.Append(",");
                        }

                        result.Append(termMode + "=" + modes.ReadInt32());
                    }

                    return result.GetText();
                }

                // A write parses the same "opcode=value" list and always targets the shell
                // channel, whatever channelType is. Each opcode must parse as a byte, so a number
                // above 255 or non-numeric text makes byte.Parse throw. Each value must parse as
                // an int.
                string[] tmodes = StringHelper.Split(cp.GetValue(), ",", true);
                PacketBuffer encoded = new PacketBuffer();

                for (int ii = 0; ii < tmodes.Length; ii++)
                {
                    string[] s2 = StringHelper.Split(tmodes[ii], "=", true);
                    byte b0 = byte.Parse(s2[0]);

                    // An explicit opcode 0 ends the list early and later entries are ignored:
                    // "3=127,0=0,5=1" encodes only opcode 3 and its value.
                    if (b0 == 0)
                    {
                        break;
                    }

                    encoded.WriteByte(b0);
                    encoded.WriteInt32(int.Parse(s2[1]));
                }

                // The 0 terminator is written in every case, so the stored buffer always ends in
                // the opcode the read loop above stops at.
                encoded.WriteByteValue(0);
                shellChannel.SetTerminalModes(encoded.ToArray());
            }
            else if (cp.KeyIs("EncodedTerminalModes"))
            {
                // Raw counterpart of TerminalModes: the encoded bytes are exchanged as text
                // without parsing. Unlike TerminalModes, this key follows channelType 0 or 1 and
                // does nothing for other types.
                if (cp.IsBareKey())
                {
                    if (channelType == 0)
                    {
                        return StringHelper.BytesToString(shellChannel.GetTerminalModes());
                    }
                    if (channelType == 1)
                    {
                        return StringHelper.BytesToString(execChannel.GetTerminalModes());
                    }
                }
                if (channelType == 0)
                {
                    shellChannel.SetTerminalModes(StringHelper.StringToBytes(cp.GetValue()));
                }
                if (channelType == 1)
                {
                    execChannel.SetTerminalModes(StringHelper.StringToBytes(cp.GetValue()));
                }
            }
            else if (cp.KeyIs("TerminalWidth"))
            {
                // Width, height and the pixel flag follow the same pattern as UseTerminal: shell
                // for type 0, exec for type 1, and "" with no change for any other type. Numeric
                // values come from GetInt.
                if (cp.IsBareKey())
                {
                    if (channelType == 0)
                    {
                        return "" + shellChannel.GetTerminalWidth();
                    }
                    if (channelType == 1)
                    {
                        return "" + execChannel.GetTerminalWidth();
                    }
                }
                if (channelType == 0)
                {
                    shellChannel.SetTerminalWidth(cp.GetInt());
                }
                if (channelType == 1)
                {
                    execChannel.SetTerminalWidth(cp.GetInt());
                }
            }
            else if (cp.KeyIs("TerminalHeight"))
            {
                if (cp.IsBareKey())
                {
                    if (channelType == 0)
                    {
                        return "" + shellChannel.GetTerminalHeight();
                    }
                    if (channelType == 1)
                    {
                        return "" + execChannel.GetTerminalHeight();
                    }
                }
                if (channelType == 0)
                {
                    shellChannel.SetTerminalHeight(cp.GetInt());
                }
                if (channelType == 1)
                {
                    execChannel.SetTerminalHeight(cp.GetInt());
                }
            }
            else if (cp.KeyIs("TerminalUsePixel"))
            {
                if (cp.IsBareKey())
                {
                    if (channelType == 0)
                    {
                        return "" + shellChannel.UsesPixelSize();
                    }
                    if (channelType == 1)
                    {
                        return "" + execChannel.UsesPixelSize();
                    }
                }
                if (channelType == 0)
                {
                    shellChannel.SetUsesPixelSize(cp.GetBoolean());
                }
                if (channelType == 1)
                {
                    execChannel.SetUsesPixelSize(cp.GetBoolean());
                }
            }
            else if (cp.KeyIs("StdInFile") && !cp.IsBareKey())
            {
                // StdInFile accepts only a value; a bare key goes to the base class. The target is
                // the exec channel for every channelType except 0.
                SessionChannel2 outShell;
                if (channelType != 0)
                {
                    outShell = execChannel;
                }
                else
                {
                    outShell = shellChannel;
                }
                outShell.SetStdinFilePath(cp.GetValue());
            }
            else if (cp.KeyIs("CommandHasExited") && cp.IsBareKey())
            {
                // Reports execChannel.IsConnected() as text whatever channelType is selected; only
                // the bare form is accepted.
                return "" + execChannel.IsConnected();
            }
            else if (cp.KeyIs("CloseStdIn"))
            {
                // CloseStdIn runs for both bare and valued forms, and any value is ignored.
                // ProcessPendingEvents sits in finally so queued events are still processed when
                // WaitForExit throws; the exception then continues to the caller.
                try
                {
                    execChannel.WaitForExit();
                }
                finally
                {
                    ProcessPendingEvents();
                }
            }
            else if (cp.KeyIs("RecursiveMode"))
            {
                // The SCP settings read and write scpChannel directly, with no channelType check,
                // so they can be set while another channel type is selected.
                if (cp.IsBareKey())
                {
                    return "" + scpChannel.GetCommand();
                }
                scpChannel.SetRecursive(cp.GetBoolean());
            }
            else if (cp.KeyIs("DirectoryPermissions"))
            {
                if (cp.IsBareKey())
                {
                    return scpChannel.HasDelimiter();
                }
                scpChannel.SetUploadPermissions(cp.GetValue());
            }
            else if (cp.KeyIs("IgnoreWarning"))
            {
                if (cp.IsBareKey())
                {
                    return "" + scpChannel.GetReportErrors();
                }
                scpChannel.SetReportErrors(cp.GetBoolean());
            }
            else if (cp.KeyIs("ServerResponseWindow"))
            {
                if (cp.IsBareKey())
                {
                    return "" + scpChannel.GetPendingBytes();
                }
                scpChannel.SetWaitCycles(cp.GetInt());
            }
            else if (cp.KeyIs("LastModifiedTime") && cp.IsBareKey())
            {
                // Read-only: a LastModifiedTime or LastAccessedTime entry carrying a value goes to
                // the base class.
                return scpChannel.ModifiedTimeText();
            }
            else if (cp.KeyIs("LastAccessedTime") && cp.IsBareKey())
            {
                return scpChannel.AccessTimeText();
            }
            else if (cp.KeyIs("PreserveFileTime"))
            {
                if (cp.IsBareKey())
                {
                    // PreserveFileTime is the one key split between the two transfer channels: SCP
                    // for type 2 and SFTP for type 3. For types 0 and 1 it has no effect and
                    // returns "".
                    if (channelType == 2)
                    {
                        return "" + scpChannel.GetIsDirectory();
                    }
                    if (channelType == 3)
                    {
                        return "" + sftpChannel.ShouldPreserveAttributes();
                    }
                }
                if (channelType == 2)
                {
                    scpChannel.SetPreserveTimes(cp.GetBoolean());
                }
                if (channelType == 3)
                {
                    sftpChannel.SetPreserveAttributes(cp.GetBoolean());
                }
            }
            else if (cp.KeyIs("FileTimeFormat"))
            {
                if (cp.IsBareKey())
                {
                    // The SFTP settings below likewise reach sftpChannel without a channelType
                    // check. The raw value stored here is the time zone that the Attr*Time reads
                    // later pass to FileOps.FormatTimestamp.
                    return sftpChannel.GetTimeZone();
                }
                sftpChannel.SetTimeZone(cp.GetRawValue());
            }
            else if (cp.KeyIs("TransferMode"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetTransferMode();
                }
                sftpChannel.SetTransferMode(cp.GetInt());
            }
            else if (cp.KeyIs("DisableRealPath"))
            {
                if (cp.IsBareKey())
                {
                    // DisableRealPath is stored inverted: writing true calls
                    // SetAutoResolvePath(false), and a read negates IsAutoResolvePath back, so
                    // reading after a write returns the value written.
                    return "" + !sftpChannel.IsAutoResolvePath();
                }
                sftpChannel.SetAutoResolvePath(!cp.GetBoolean());
            }
            else if (cp.KeyIs("MaxFileData"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetBufferSize();
                }
                sftpChannel.SetBufferSize(cp.GetInt());
            }
            else if (cp.KeyIs("ProtocolVersion"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetMaxProtocolVersion();
                }
                sftpChannel.SetMaxProtocolVersion(cp.GetInt());
            }
            else if (cp.KeyIs("IgnoreFileMaskCasing"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.HasBufferedData();
                }
                sftpChannel.SetCaseInsensitiveMatch(cp.GetBoolean());
            }
            else if (cp.KeyIs("TransferredDataLimit"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetTransferLimit();
                }
                // GetLong lets this limit exceed the int range that the other numeric keys are
                // read with.
                sftpChannel.SetTransferLimit(cp.GetLong());
            }
            else if (cp.KeyIs("ResetRemotePath"))
            {
                if (cp.IsBareKey())
                {
                    return sftpChannel.GetWorkingDirectory();
                }
                sftpChannel.SetWorkingDirectory(cp.GetValue());
            }
            else if (cp.KeyIs("LocalEOL"))
            {
                if (cp.IsBareKey())
                {
                    // A null line-ending string reads back as "" rather than null; ServerEOL below
                    // does the same.
                    return sftpChannel.GetPrimaryString() ?? "";
                }
                sftpChannel.SetPrimaryFromString(cp.GetRawValue());
            }
            else if (cp.KeyIs("ServerEOL"))
            {
                if (cp.IsBareKey())
                {
                    return sftpChannel.GetSecondaryString() ?? "";
                }
                sftpChannel.SetSecondaryFromString(cp.GetRawValue());
            }
            else if (cp.KeyIs("RealTimeUpload"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetPendingBytes();
                }
                sftpChannel.SetBufferedWrites(cp.GetBoolean());
            }
            else if (cp.KeyIs("RealTimeUploadAgeLimit"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetReadAheadCount();
                }
                sftpChannel.SetReadAheadCount(cp.GetInt());
            }
            else if (cp.KeyIs("IgnoreEntries"))
            {
                if (cp.IsBareKey())
                {
                    // The list lives in this session's ignoredEntries field, not on a channel, and
                    // ReportFileEntry checks it for every listed entry. A write replaces the whole
                    // list with the comma-separated tokens.
                    return StringHelper.Join(ignoredEntries, ",");
                }
                ignoredEntries = StringHelper.Tokenize(cp.GetValue(), ",", true, false);
            }
            else if (cp.KeyIs("NegotiatedProtocolVersion") && cp.IsBareKey())
            {
                return "" + sftpChannel.GetProtocolVersion();
            }
            else if (cp.KeyIs("AllowBackslashInName"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetCommand();
                }
                sftpChannel.SetAccepting(cp.GetBoolean());
            }
            else if (cp.KeyIs("ReadLink") && !cp.IsBareKey())
            {
                // ReadLink returns the resolved target directly instead of "". The entry's value
                // is the path to resolve, and false is passed as the second argument.
                return sftpChannel.ResolveLinkTarget(cp.GetValue(), false);
            }
            else if (cp.KeyIs("MaxOutstandingPackets"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.GetQueueDepth();
                }
                sftpChannel.SetQueueDepth(cp.GetInt());
            }
            else if (cp.KeyIs("FileMaskDelimiter"))
            {
                if (cp.IsBareKey())
                {
                    return sftpChannel.HasDelimiter();
                }
                sftpChannel.SetFileFilter(cp.GetRawValue());
            }
            else if (cp.KeyIs("GetSymLinkAttrs"))
            {
                if (cp.IsBareKey())
                {
                    return "" + sftpChannel.IsUsingLinkStat();
                }
                // The flag and ClearCachedFileInfo are applied only when the requested value
                // differs from the current one. Writing the same value again leaves any cached
                // file info in place.
                if (sftpChannel.IsUsingLinkStat() != cp.GetBoolean())
                {
                    sftpChannel.SetUseLinkStat(cp.GetBoolean());
                    sftpChannel.ClearCachedFileInfo();
                }
            }
            else if (cp.KeyIs("AttrAccessTime") && cp.IsBareKey())
            {
                // All Attr* reads come from sftpChannel.GetCurrentEntry(). Times are rendered in
                // the SFTP time zone with the fixed pattern "MM/dd/yyyy HH:mm:ss". With no current
                // entry, the text fields return "".
                return sftpChannel.GetCurrentEntry() == null ? "" : FileOps.FormatTimestamp(sftpChannel.GetCurrentEntry().AccessTime, sftpChannel.GetTimeZone(), "MM/dd/yyyy HH:mm:ss");
            }
            else if (cp.KeyIs("AttrCreationTime") && cp.IsBareKey())
            {
                return sftpChannel.GetCurrentEntry() == null ? "" : FileOps.FormatTimestamp(sftpChannel.GetCurrentEntry().CreationTime, sftpChannel.GetTimeZone(), "MM/dd/yyyy HH:mm:ss");
            }
            else if (cp.KeyIs("AttrFileType") && cp.IsBareKey())
            {
                // With no current entry, the numeric attributes FileType, LinkCount and
                // Permissions return "-1"; otherwise they return their number as text.
                return sftpChannel.GetCurrentEntry() == null ? "-1" : "" + sftpChannel.GetCurrentEntry().FileType;
            }
            else if (cp.KeyIs("AttrGroupId") && cp.IsBareKey())
            {
                return sftpChannel.GetCurrentEntry() == null ? "" : sftpChannel.GetCurrentEntry().GroupId;
            }
            else if (cp.KeyIs("AttrLinkCount") && cp.IsBareKey())
            {
                return sftpChannel.GetCurrentEntry() == null ? "-1" : "" + sftpChannel.GetCurrentEntry().LinkCount;
            }
            else if (cp.KeyIs("AttrOwnerId") && cp.IsBareKey())
            {
                return sftpChannel.GetCurrentEntry() == null ? "" : sftpChannel.GetCurrentEntry().OwnerId;
            }
            else if (cp.KeyIs("AttrPermission") && cp.IsBareKey())
            {
                return sftpChannel.GetCurrentEntry() == null ? "-1" : "" + sftpChannel.GetCurrentEntry().Permissions;
            }
            else if (cp.KeyIs("SftpServerExec"))
            {
                if (cp.IsBareKey())
                {
                    return sftpChannel.GetExecCommand();
                }
                // The exec command for the SFTP server is stored from GetRawValue.
                sftpChannel.SetExecCommand(cp.GetRawValue());
            }
            else if (cp.KeyIs("Append") && cp.IsBareKey())
            {
                // From here on each key starts an operation through a public method, and the chain
                // then returns "". Append, Download, ListDirectory, UpdateFileAttributes and
                // Upload take a bare key. CreateFile, DeleteFile, Execute, MakeDirectory,
                // RemoveDirectory and RenameFile need a value, which becomes the operation's
                // argument. Any request key produced by RunOperation is discarded on this path.
                GetSignatureList();
            }
            else if (cp.KeyIs("CreateFile") && !cp.IsBareKey())
            {
                CreateFile(cp.GetValue());
            }
            else if (cp.KeyIs("DeleteFile") && !cp.IsBareKey())
            {
                // DeleteFile is served by SetCompressionList, which runs command 12 with the value
                // as the target.
                SetCompressionList(cp.GetValue());
            }
            else if (cp.KeyIs("Download") && cp.IsBareKey())
            {
                // Download is served by GetPassword.
                GetPassword();
            }
            else if (cp.KeyIs("Execute") && !cp.IsBareKey())
            {
                // Execute is served by SetPassword, with the value as the command line.
                SetPassword(cp.GetValue());
            }
            else if (cp.KeyIs("ListDirectory") && cp.IsBareKey())
            {
                GetCompressionList();
            }
            else if (cp.KeyIs("MakeDirectory") && !cp.IsBareKey())
            {
                MakeDirectory(cp.GetValue());
            }
            else if (cp.KeyIs("RemoveDirectory") && !cp.IsBareKey())
            {
                RemoveDirectory(cp.GetValue());
            }
            else if (cp.KeyIs("RenameFile") && !cp.IsBareKey())
            {
                // RenameFile is served by SetUsername, with the value as the new name.
                SetUsername(cp.GetValue());
            }
            else if (cp.KeyIs("UpdateFileAttributes") && cp.IsBareKey())
            {
                UpdateFileAttributes();
            }
            else if (cp.KeyIs("Upload") && cp.IsBareKey())
            {
                // Upload is served by IsLogSftpFileData.
                IsLogSftpFileData();
            }
            else
            {
                // Any other key, and any listed key in the form it does not accept, is handled by
                // the base class, whose result is returned unchanged.
                return base.ApplyConfigOption(cp);
            }
            return "";
        }

        /// <summary>
        /// Needs channel type 3. Command 30 reaches OpenRemoteFile with both flags false in
        /// RunOperation, and no value is passed.
        /// </summary>
        public void GetSignatureList()
        {
            RequireChannelType(3);
            RunOperation(30, null);
        }

        public void CreateFile(string file)
        {
            RequireChannelType(3);
            // An empty name throws 1107 before any connection attempt; a null name throws
            // NullReferenceException at Length.
            if (file.Length == 0)
            {
                const string msg = "You must set RemoteFile before attempting a download or upload.";
                throw new ArchiveException(1107, msg);
            }
            // Command 10 sets the remote target to file and calls ReadRealPath(false).
            RunOperation(10, file);
        }

        public void SetCompressionList(string file)
        {
            RequireChannelType(3);
            // Command 12 sets the target and calls DeleteFile(false). Unlike CreateFile, this
            // method does not check for an empty name.
            RunOperation(12, file);
        }

        /// <summary>
        /// Serves channel types 2 and 3 only; for any other type RequireChannelTypes throws 1039.
        /// </summary>
        public void GetPassword()
        {
            RequireChannelTypes(2, 3);
            if (channelType == 2)
            {
                // For SCP, missing input is reported through OnError as an event, and the method
                // returns normally without running anything; the SFTP branch throws instead. A
                // download needs either a download stream or a local path, and either a remote
                // file name or a non-empty HasBufferedData value.
                if (scpChannel.GetDownloadStream() == null && StringHelper.IsNullOrEmpty(scpChannel.GetLocalPath()))
                {
                    OnError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                }
                else if (StringHelper.IsNullOrEmpty(scpChannel.GetRemoteFileName()) && StringHelper.IsNullOrEmpty(scpChannel.HasBufferedData()))
                {
                    OnError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                }
                else
                {
                    // Command 5 builds the SCP command with true, attaches scpChannel if needed
                    // and calls Download on it.
                    RunOperation(5, null);
                }
            }
            else if (channelType == 3)
            {
                if (StringHelper.IsNullOrEmpty(sftpChannel.GetIsDirectory()))
                {
                    const string msg = "You must set RemoteFile before attempting a download or upload.";
                    throw new ArchiveException(1107, msg);
                }
                // Command 26 calls ReadOpenHandle(false) on the SFTP channel.
                RunOperation(26, null);
            }
        }

        public void GetCompressionList()
        {
            RequireChannelType(3);
            // The empty-path check applies only once sftpChannel is attached; before that, an
            // empty working directory passes through to command 24.
            if (sftpChannel.IsAttached() && sftpChannel.GetWorkingDirectory().Length == 0)
            {
                throw new ArchiveException(1106, "You must set RemotePath before attempting to list the directory.");
            }
            // Command 24 empties fileEntries and then calls ReadDirectoryListing(false).
            RunOperation(24, null);
        }

        public void MakeDirectory(string directory)
        {
            RequireChannelType(3);
            // Command 20 calls CreateDirectory(directory, false); no empty-name check is made
            // here.
            RunOperation(20, directory);
        }

        public void RemoveDirectory(string directory)
        {
            RequireChannelType(3);
            // Command 22 calls RemoveDirectory(directory, false).
            RunOperation(22, directory);
        }

        public void SetUsername(string newFileName)
        {
            RequireChannelType(3);
            // Command 14 calls RenameFile(newFileName, false); the new name is the only string
            // passed.
            RunOperation(14, newFileName);
        }

        public void UpdateFileAttributes()
        {
            RequireChannelType(3);
            // fileAttributes is a session field, filled by command 17 in RunOperation. When it is
            // null, error 1100 is thrown before the session is touched.
            if (fileAttributes == null)
            {
                const string msg = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                throw new ArchiveException(1100, msg);
            }
            // Command 18 sends the stored fileAttributes through SetFileAttributes with false as
            // the flag.
            RunOperation(18, null);
        }

        /// <summary>
        /// Mirrors GetPassword for the upload direction but checks the remote name before the local
        /// source. For SCP, the local source is an upload stream or a local path.
        /// </summary>
        public void IsLogSftpFileData()
        {
            RequireChannelTypes(2, 3);
            if (channelType == 2)
            {
                if (StringHelper.IsNullOrEmpty(scpChannel.GetRemoteFileName()) && StringHelper.IsNullOrEmpty(scpChannel.HasBufferedData()))
                {
                    OnError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                }
                else if (scpChannel.GetUploadStream() == null && StringHelper.IsNullOrEmpty(scpChannel.GetLocalPath()))
                {
                    OnError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                }
                else
                {
                    // Command 7 builds the SCP command with false, attaches scpChannel if needed
                    // and calls Upload.
                    RunOperation(7, null);
                }
            }
            else if (channelType == 3)
            {
                if (StringHelper.IsNullOrEmpty(sftpChannel.GetIsDirectory()))
                {
                    const string msg = "You must set RemoteFile before attempting a download or upload.";
                    throw new ArchiveException(1107, msg);
                }
                // Command 28 calls OpenRemoteFile(true, false) on the SFTP channel.
                RunOperation(28, null);
            }
        }

        /// <summary>
        /// Serves channel types 0 and 1 only. The type check runs before the empty test, so a wrong
        /// type throws even for an empty command.
        /// </summary>
        public void SetPassword(string commandString)
        {
            RequireChannelTypes(0, 1);

            // A null or empty command returns without connecting or running anything.
            if (StringHelper.IsNullOrEmpty(commandString))
            {
                return;
            }

            // Type 0 runs the line through the shell channel as command 1, and type 1 runs it
            // through the exec channel as command 3. Since the type check passed, exactly one
            // branch applies.
            if (channelType == 0)
            {
                RunOperation(1, commandString);
            }
            if (channelType == 1)
            {
                RunOperation(3, commandString);
            }
        }

        /// <summary>
        /// Runs one numbered operation under the SyncRoot lock and returns its request key, or ""
        /// when the operation yields none. In the pairs from 10/11 through 26/27, the odd number
        /// passes true as the trailing flag. Commands 2, 4, 6 and 8 open a new channel instead of
        /// using the standing one. A number with no case leaves every local unset and returns "".
        /// </summary>
        private string RunOperation(int command, object value)
        {
            ShellChannel outShell = null;
            ExecChannel outExec = null;
            ScpFileTransfer outFileTransfer = null;
            SftpChannel outSftp = null;
            string lookupKey = "";
            SessionChannel owner = null;
            TransferState2 state;

            // Connecting, opening channels and recording the key all happen inside the lock, so
            // two RunOperation calls cannot interleave their channel allocation or registration.
            lock (((ByteConstants)this).SyncRoot)
            {
                // Every command except 9 first connects through SetConnected(true) when the
                // session is not open; command 9 never connects.
                if (command != 9 && !IsSessionOpen())
                {
                    SetConnected(true);
                }
                // Commands 9 through 31 attach the SFTP channel when the session is open and the
                // channel is not yet attached. This test follows the connect step, so when that
                // step leaves the session open, the SFTP channel is attached in the same call.
                if (command >= 9 && command <= 31 && !sftpChannel.IsAttached() && IsSessionOpen())
                {
                    sftpChannel.Attach(this);
                }
                switch (command)
                {
                    // Case 1 reuses shellChannel. RunStateMachine's return value is dropped and
                    // owner stays null, so nothing is recorded in pendingRequests.
                    case 1:
                        outShell = shellChannel;
                        outShell.SetCommandLine((string)value);
                        if (!((SessionChannel)outShell).IsAttached())
                        {
                            outShell.Attach(this);
                        }
                        outShell.RunStateMachine();
                        break;

                    // Cases 2, 4, 6 and 8 share one shape. Each allocates a fresh channel of the
                    // matching type through OpenSessionChannel, links it to the standing channel
                    // with OnPeerChannel, sets its command, marks it connected and attaches it. It
                    // then keeps the returned key with the new channel as owner, so
                    // CancelOperation can find the request later.
                    case 2:
                        outShell = (ShellChannel)OpenSessionChannel(0);
                        outShell.OnPeerChannel(shellChannel);
                        outShell.SetCommandLine((string)value);
                        outShell.SetConnected(true);
                        if (!((SessionChannel)outShell).IsAttached())
                        {
                            outShell.Attach(this);
                        }
                        lookupKey = outShell.RunStateMachine();
                        owner = outShell;
                        break;

                    case 3:
                        outExec = execChannel;
                        outExec.SetCommandLine((string)value);
                        if (!((SessionChannel)outExec).IsAttached())
                        {
                            outExec.Attach(this);
                        }
                        // Case 3 calls GetCommand on the standing exec channel and discards the
                        // result, so this case registers nothing either.
                        outExec.GetCommand();
                        break;

                    case 4:
                        outExec = (ExecChannel)OpenSessionChannel(1);
                        outExec.OnPeerChannel(execChannel);
                        outExec.SetCommandLine((string)value);
                        outExec.SetConnected(true);
                        if (!((SessionChannel)outExec).IsAttached())
                        {
                            outExec.Attach(this);
                        }
                        lookupKey = outExec.GetCommand();
                        owner = outExec;
                        break;

                    case 5:
                        // Cases 5 and 7 reuse scpChannel: BuildCommand(true) precedes Download,
                        // and BuildCommand(false) precedes Upload. Neither records a request key.
                        outFileTransfer = scpChannel;
                        outFileTransfer.BuildCommand(true);
                        if (!outFileTransfer.IsAttached())
                        {
                            outFileTransfer.Attach(this);
                        }
                        outFileTransfer.Download();
                        break;

                    case 6:
                        outFileTransfer = (ScpFileTransfer)OpenSessionChannel(2);
                        outFileTransfer.OnPeerChannel(scpChannel);
                        outFileTransfer.BuildCommand(true);
                        outFileTransfer.SetConnected(true);
                        if (!outFileTransfer.IsAttached())
                        {
                            outFileTransfer.Attach(this);
                        }
                        lookupKey = outFileTransfer.Download();
                        owner = outFileTransfer;
                        break;

                    case 7:
                        outFileTransfer = scpChannel;
                        outFileTransfer.BuildCommand(false);
                        if (!outFileTransfer.IsAttached())
                        {
                            outFileTransfer.Attach(this);
                        }
                        outFileTransfer.Upload();
                        break;

                    case 8:
                        outFileTransfer = (ScpFileTransfer)OpenSessionChannel(2);
                        outFileTransfer.OnPeerChannel(scpChannel);
                        outFileTransfer.BuildCommand(false);
                        outFileTransfer.SetConnected(true);
                        if (!outFileTransfer.IsAttached())
                        {
                            outFileTransfer.Attach(this);
                        }
                        lookupKey = outFileTransfer.Upload();
                        owner = outFileTransfer;
                        break;

                    case 9:
                        outSftp = sftpChannel;
                        // Case 9 changes the SFTP working directory and empties fileEntries; it
                        // returns no key.
                        outSftp.ChangeDirectory((string)value);
                        fileEntries.Clear();
                        break;

                    case 10:
                    case 11:
                        outSftp = sftpChannel;
                        outSftp.SetRemoteTarget((string)value);
                        // In paired cases the odd number sets the trailing flag: 10 calls
                        // ReadRealPath(false) and 11 calls ReadRealPath(true).
                        lookupKey = outSftp.ReadRealPath(command == 11);
                        owner = outSftp;
                        break;

                    case 12:
                    case 13:
                        outSftp = sftpChannel;
                        outSftp.SetRemoteTarget((string)value);
                        lookupKey = outSftp.DeleteFile(command == 13);
                        owner = outSftp;
                        break;

                    case 14:
                    case 15:
                        outSftp = sftpChannel;
                        lookupKey = outSftp.RenameFile((string)value, command == 15);
                        owner = outSftp;
                        break;

                    case 16:
                        outSftp = sftpChannel;
                        // Cases 16 and 17 store their results in the fileExistsResult and
                        // fileAttributes fields instead of returning a key. Case 17 fills the
                        // attributes that UpdateFileAttributes later sends.
                        fileExistsResult = outSftp.CheckFileExists(false);
                        break;

                    case 17:
                        outSftp = sftpChannel;
                        fileAttributes = outSftp.GetFileAttributes(false);
                        break;

                    case 18:
                    case 19:
                        outSftp = sftpChannel;
                        lookupKey = outSftp.SetFileAttributes(fileAttributes, command == 19);
                        owner = outSftp;
                        break;

                    case 20:
                    case 21:
                        outSftp = sftpChannel;
                        lookupKey = outSftp.CreateDirectory((string)value, command == 21);
                        owner = outSftp;
                        break;

                    case 22:
                    case 23:
                        outSftp = sftpChannel;
                        lookupKey = outSftp.RemoveDirectory((string)value, command == 23);
                        owner = outSftp;
                        break;

                    case 24:
                    case 25:
                        outSftp = sftpChannel;
                        // The list is emptied before the request so that ReportFileEntry fills it
                        // from this listing only.
                        fileEntries.Clear();
                        lookupKey = outSftp.ReadDirectoryListing(command == 25);
                        owner = outSftp;
                        break;

                    case 26:
                    case 27:
                        outSftp = sftpChannel;
                        lookupKey = outSftp.ReadOpenHandle(command == 27);
                        owner = outSftp;
                        break;

                    case 28:
                    case 29:
                    case 30:
                    case 31:
                        outSftp = sftpChannel;
                        // The two flags decode as follows: 28 gives (true, false), 29 gives (true,
                        // true), 30 gives (false, false) and 31 gives (false, true).
                        lookupKey = outSftp.OpenRemoteFile(command == 28 || command == 29, command == 31 || command == 29);
                        owner = outSftp;
                        break;
                }

                // A request is tracked only when an owner was set and a non-empty key came back.
                // The standing shell, exec and SCP cases 1, 3, 5 and 7 never qualify.
                if (owner != null && !StringHelper.IsNullOrEmpty(lookupKey))
                {
                    state = new TransferState2(lookupKey, owner);
                    // Entries are removed by the OnRequest* callbacks below, and
                    // CompletePendingOperations waits until this table is empty.
                    SystemUtils.SyncSet(pendingRequests, lookupKey, state);
                }
            }

            return lookupKey;
        }

        /// <summary>
        /// An id not found in pendingRequests is ignored. The entry is not removed here; only the
        /// OnRequest* callbacks remove it.
        /// </summary>
        public void CancelOperation(string requestId)
        {
            TransferState2 op = (TransferState2)SystemUtils.SyncGet(pendingRequests, requestId);
            if (op != null)
            {
                if (op.Owner is SftpChannel)
                {
                    // For SFTP requests, cancellation goes to the session's sftpChannel with the
                    // same id rather than through op.Owner. Other owners get error 1040 set
                    // directly.
                    sftpChannel.CancelOperation(requestId);
                }
                else
                {
                    op.Owner.SetError(1040, "Operation has been canceled.");
                }
            }
        }

        /// <summary>
        /// These names are used only in the RequireChannelTypes message; values outside 0 to 3
        /// become "Unknown".
        /// </summary>
        private string GetChannelTypeName(int type)
        {
            string retVal;
            switch (type)
            {
                case 1:
                    retVal = "SExec";
                    break;
                case 0:
                    retVal = "SShell";
                    break;
                case 2:
                    retVal = "SCP";
                    break;
                case 3:
                    retVal = "Sftp";
                    break;
                default:
                    retVal = "Unknown";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Passes -1 as the second type, which drops the "or" part of the error message.
        /// </summary>
        private void RequireChannelType(int ct)
        {
            RequireChannelTypes(ct, -1);
        }

        private void RequireChannelTypes(int ct1, int ct2)
        {
            string msg;
            // Passes when channelType equals either argument; otherwise throws 1039. With
            // channelType 0, RequireChannelTypes(2, 3) builds "...A channel of type 'SCP' or
            // 'Sftp' is required but does not exist. Set ChannelType and try again."
            if (ct1 != channelType && !(ct2 == channelType))
            {
                msg = "This operation cannot be completed with the selected ChannelType. A channel of type '";
                msg += GetChannelTypeName(ct1);
                if (ct2 != -1)
                {
                    msg += "' or '";
                    msg += GetChannelTypeName(ct2);
                }
                msg += "' is required but does not exist. Set ChannelType and try again.";
                throw new ArchiveException(1039, msg);
            }
        }

        public void ReportChannelInfo(PacketBuffer packet, bool outgoing)
        {
            // Logs only at levels above 1. At levels above 2, FormatPacket receives true as its
            // third argument.
            if (GetLogLevel() > 1)
            {
                // The cast to SshTransportBase is needed: without it the call binds to this
                // class's public void IsLogSftpFileData, which starts an upload instead of
                // returning a value.
                LogMessage(GetLogLevel(), SftpTransferSession.FormatPacket(packet, outgoing, GetLogLevel() > 2, ((SshTransportBase)this).IsLogSftpFileData()), "Info");
            }
        }

        /// <summary>
        /// Base first, then the four standing channels go back into ChannelTable under their
        /// GetChannelData() keys. Because they are added after the base step, they are in the table
        /// afterwards whatever that step did to it.
        /// </summary>
        protected internal override void ResetTransportState()
        {
            base.ResetTransportState();
            SystemUtils.SyncSet(ChannelTable, shellChannel.GetChannelData(), shellChannel);
            SystemUtils.SyncSet(ChannelTable, execChannel.GetChannelData(), execChannel);
            SystemUtils.SyncSet(ChannelTable, scpChannel.GetChannelData(), scpChannel);
            SystemUtils.SyncSet(ChannelTable, sftpChannel.GetChannelData(), sftpChannel);
        }

        public override void Disconnect()
        {
            // For SCP, closing is checked and set under SyncRoot so only the first caller
            // proceeds. Waiters on SyncRoot are then signalled through SystemUtils.PulseAll, and
            // CompleteDisconnect runs after the lock is released.
            if (channelType == 2)
            {
                lock (((ByteConstants)this).SyncRoot)
                {
                    if (closing)
                    {
                        return;
                    }
                    closing = true;
                    SystemUtils.PulseAll(((ByteConstants)this).SyncRoot);
                }
                CompleteDisconnect();
            }
            else if (channelType == 3)
            {
                // For SFTP, a session that is not open returns at once. Otherwise sftpClosing
                // guards against a second close in the same way, and CloseConnection is called
                // through base explicitly rather than through virtual dispatch.
                if (!IsSessionOpen())
                {
                    return;
                }
                lock (((ByteConstants)this).SyncRoot)
                {
                    if (sftpClosing)
                    {
                        return;
                    }
                    sftpClosing = true;
                    SystemUtils.PulseAll(((ByteConstants)this).SyncRoot);
                }
                base.CloseConnection();
            }
            else
            {
                // Shell and exec types close through the ordinary CloseConnection call, and
                // neither flag is touched on this path.
                CloseConnection();
            }
        }

        /// <summary>
        /// Sweeps every channel in ChannelTable after an idle tick. An ArchiveException from
        /// OnIdleTimer(0) is not rethrown; its code and text are copied onto each channel instead.
        /// Exceptions of any other type propagate.
        /// </summary>
        public override void ShutdownChannels()
        {
            ArchiveException error = null;
            try
            {
                OnIdleTimer(0);
            }
            catch (ArchiveException ex)
            {
                error = ex;
            }

            Hashtable tempChannels = GetChannelTable();
            ItemList removedChannels = new ItemList();
            // Keys come from a safe enumerator over ChannelTable, while the channels themselves
            // are read from the table that GetChannelTable returns.
            IEnumerator iter = SystemUtils.GetSafeKeyEnumerator(ChannelTable);

            while (iter.MoveNext())
            {
                string key = (string)iter.Current;
                SessionChannel ch = (SessionChannel)SystemUtils.SyncGet(tempChannels, key);
                if (error != null)
                {
                    ch.SetError(error.GetErrorCode(), error.GetErrorText());
                }
                // The close rules differ by type: exec only when connected with a nonzero error
                // count, shell and SCP when connected, and SFTP whenever EOF has not been sent.
                if (ch is ExecChannel)
                {
                    if (ch != null && ch.IsConnected() && ch.GetErrorCount() != 0)
                    {
                        ch.OnClosed();
                    }
                }
                else if (ch is ShellChannel)
                {
                    if (ch != null && ch.IsConnected())
                    {
                        ch.OnClosed();
                    }
                }
                else if (ch is ScpFileTransfer)
                {
                    if (ch != null && ch.IsConnected())
                    {
                        ch.OnClosed();
                        // An SCP channel that has sent EOF and is not attached after OnClosed is
                        // queued for removal from the table.
                        if (ch.IsEofSent() && !ch.IsAttached())
                        {
                            removedChannels.Add(ch.GetChannelData());
                        }
                    }
                }
                else if (ch is SftpChannel)
                {
                    if (ch != null && !ch.IsEofSent())
                    {
                        ch.OnClosed();
                    }
                }
            }

            // Removals wait until the enumeration ends so the table does not change under the
            // enumerator. Entries go in the reverse order of collection.
            for (int removeIndex = removedChannels.Count - 1; removeIndex >= 0; removeIndex--)
            {
                ChannelTable.Remove(removedChannels[removeIndex]);
            }
        }

        /// <summary>
        /// When requests are outstanding, each is canceled first, then ShutdownChannels repeats
        /// until the callbacks have emptied pendingRequests. The base step always runs last, with
        /// alive passed through.
        /// </summary>
        public override void CompletePendingOperations(bool alive)
        {
            if (SystemUtils.GetCount(pendingRequests) > 0)
            {
                IEnumerator iter = SystemUtils.GetSafeKeyEnumerator(pendingRequests);
                while (iter.MoveNext())
                {
                    string reqId = (string)iter.Current;
                    // CancelOperation does not remove entries itself, so the loop that follows is
                    // what waits for each request's callback.
                    CancelOperation(reqId);
                }
                while (SystemUtils.GetCount(pendingRequests) > 0)
                {
                    ShutdownChannels();
                }
            }
            base.CompletePendingOperations(alive);
        }

        protected internal override void OnChannelClosed(SshChannel ch)
        {
            // A closing SCP channel is written back into the channel table under its
            // GetChannelData key before OnReset; other types are only reset. ShutdownChannels is
            // where SCP entries are taken out of ChannelTable.
            if (ch is ScpFileTransfer)
            {
                SystemUtils.SyncSet(GetChannelTable(), ch.GetChannelData(), ch);
            }

            ((SessionChannel)ch).OnReset();
        }

        /// <summary>
        /// This forwarder and the two below cast to SessionChannel, so a channel routed here that
        /// does not derive from it makes the cast throw InvalidCastException.
        /// </summary>
        protected internal override void OnChannelDataReceived(SshChannel ch, PacketBuffer cb)
        {
            ((SessionChannel)ch).OnData(cb);
        }

        protected internal override void OnChannelExtendedData(SshChannel ch, PacketBuffer cb)
        {
            ((SessionChannel)ch).OnExtended(cb);
        }

        protected internal override void OnChannelRequest(SshChannel ch, string command, PacketBuffer cb, bool[] continueData)
        {
            ((SessionChannel)ch).OnRequest(command, cb, continueData);
        }

        /// <summary>
        /// Finds a free channel number by probing ChannelTable with string keys from LastChannelId
        /// upward, wrapping modulo GetMaxChannelCount, and throws 1020 when the probe comes back to
        /// its start. With LastChannelId 3, a maximum of 4, and "3" and "0" taken, it tries 3, then
        /// 0, then settles on 1. A free LastChannelId is reused at once.
        /// </summary>
        private SessionChannel OpenSessionChannel(int type)
        {
            int offset = LastChannelId;
            while (SystemUtils.SyncGet(ChannelTable, "" + offset) != null)
            {
                offset = (offset + 1) % GetMaxChannelCount();
                if (offset == LastChannelId)
                {
                    throw new ArchiveException(1020, "No channels available.");
                }
            }
            // Storing the chosen id makes the next search start from it.
            LastChannelId = offset;
            LogInfo("Attempting to open \"session\" channel [" + offset + "].");
            SessionChannel newChannel = null;
            // Only types 0 to 3 create a channel. Any other type leaves newChannel null, and
            // SetChannelInfo then throws NullReferenceException.
            switch (type)
            {
                case 0:
                    newChannel = new ShellChannel("" + offset);
                    break;
                case 1:
                    newChannel = new ExecChannel("" + offset);
                    break;
                case 2:
                    newChannel = new ScpFileTransfer("" + offset);
                    break;
                case 3:
                    newChannel = new SftpChannel("" + offset);
                    break;
            }
            newChannel.SetChannelInfo(offset, GetMaxWindowSize(), GetMaxPacketSize());
            // The channel is registered under the same string key the probe tested, so the next
            // search treats that slot as taken.
            SystemUtils.SyncSet(ChannelTable, "" + offset, newChannel);
            SessionChannel retVal = newChannel;
            return retVal;
        }

        /// <summary>
        /// This callback and the ones after it forward to eventSink and skip the event when it is
        /// null.
        /// </summary>
        public override void OnSessionError(int id, string text)
        {
            if (eventSink != null)
            {
                eventSink.FireSessionError(id, text);
            }
        }

        public override void OnHostEvent(string tag, int value, string data, string extra)
        {
            if (eventSink != null)
            {
                // The extra argument is dropped; only tag, value and data reach the sink.
                eventSink.FireHostEvent(tag, value, data);
            }
        }

        public override void OnSessionClosed(int id, string text)
        {
            // For SFTP, the receive state is reset and the channel detached before the event
            // fires, whether or not a sink exists.
            if (channelType == 3)
            {
                sftpChannel.ResetReceiveState();
                sftpChannel.Detach();
            }

            if (eventSink != null)
            {
                eventSink.FireSessionClosed(id, text);
            }
        }

        public override void OnError(int errorId, string faultString)
        {
            if (eventSink != null)
            {
                // An error with no tag is fired with "" for the tag and both extra fields.
                // ReportStatus and ReportStatusDetail use the same FireError with more of those
                // fields filled.
                eventSink.FireError("", errorId, faultString, "", "");
            }
        }

        public void ReportStatus(string tag, int code, string message)
        {
            if (eventSink != null)
            {
                eventSink.FireError(tag, code, message, "", "");
            }
        }

        public void ReportStatusDetail(string tag, int code, string message, string m2, string m3)
        {
            if (eventSink != null)
            {
                eventSink.FireError(tag, code, message, m2, m3);
            }
        }

        /// <summary>
        /// The channel argument is not used; only the tag and bytes reach the sink, as FireStdout
        /// here and FireStderr below.
        /// </summary>
        public void OnDataReceived(string tag, SshChannel ch, byte[] data)
        {
            if (eventSink != null)
            {
                eventSink.FireStdout(tag, data);
            }
        }

        public void OnExtendedDataReceived(string tag, SshChannel ch, byte[] data)
        {
            if (eventSink != null)
            {
                eventSink.FireStderr(tag, data);
            }
        }

        public void ReportFileEntry(string tag, FileEntry entry)
        {
            // Each IgnoreEntries token is lowercased with the invariant culture and compared
            // case-sensitively to the display name. With the token "Temp", an entry named "temp"
            // is skipped but one named "Temp" is not.
            for (int i = 0; i < ignoredEntries.Length; i++)
            {
                if (entry.GetDisplayName().Equals(ignoredEntries[i].ToLower(CultureInfo.InvariantCulture)))
                {
                    return;
                }
            }
            // Kept entries are added to fileEntries even without a sink. RunOperation clears this
            // list before each directory listing.
            fileEntries.Add(entry);
            if (eventSink != null)
            {
                eventSink.FireDirectoryEntry(tag, entry.GetPath2(), entry.GetDisplayName(), entry.GetIsDirectory(), entry.GetSize(), entry.GetModifiedDate(), entry.GetIsHidden());
            }
        }

        public void OnNameEntry(string tag, int ct, string name, string nf, string path)
        {
            if (eventSink != null)
            {
                eventSink.FireNameEntry(tag, ct, name, nf, path);
            }
        }

        public void OnFileNames(string tag, int ct, string name, string nf, string path, string[] names)
        {
            if (eventSink != null)
            {
                eventSink.FireFileNames(tag, ct, name, nf, path, names);
            }
        }

        public void OnFileData(string tag, int type, string m1, string m2, string m3, long fileSize, int packetSize, byte[] output)
        {
            bool[] valid;
            // The valid array is created anew on each call, so any flag the handler sets in it is
            // discarded when the method returns. OnFileDataChunk passes the caller's array through
            // so the caller can read it back.
            if (eventSink != null)
            {
                bool[] temp = new bool[1];
                valid = temp;
                eventSink.FireFileData(tag, type, m1, m2, m3, fileSize, packetSize, output, valid);
            }
        }

        public void OnFileDataChunk(string tag, int type, string m1, string m2, string m3, long fileSize, int packetSize, byte[] output, bool[] valid)
        {
            if (eventSink != null)
            {
                eventSink.FireFileData(tag, type, m1, m2, m3, fileSize, packetSize, output, valid);
            }
        }

        public void OnRequestComplete(string tag, int type, string m1, int code)
        {
            // Every request callback removes its tag from pendingRequests before firing, even when
            // no sink exists. This removal is what ends the wait loop in
            // CompletePendingOperations, so a new request callback added here needs the same step.
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestComplete(tag, type, m1, code);
            }
        }

        public void OnRequestFailed(string tag, int type, string m1, string m2, string m3, string m4)
        {
            // A failure also ends tracking: the tag leaves pendingRequests before the four message
            // strings reach the sink.
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestFailed(tag, type, m1, m2, m3, m4);
            }
        }

        public void OnRequestStatus(string tag, int type, string m1, string m2, string m3, string m4)
        {
            // A status report is treated as the end of the request too. After it,
            // CompletePendingOperations no longer counts the tag, and CancelOperation no longer
            // finds it.
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestStatus(tag, type, m1, m2, m3, m4);
            }
        }

        public void OnRequestData(string tag, int type, string m1, string m2, string m3, string m4)
        {
            // Data for a request ends its tracking in the same way, so only the first such
            // callback for a tag finds it in pendingRequests.
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestData(tag, type, m1, m2, m3, m4);
            }
        }

        public void OnRequestHandled(string tag, int type, string m1, string m2, string m3)
        {
            // Handled, rejected, warning and notice callbacks each drop the tag first and then
            // forward their own message fields to the matching Fire method.
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestHandled(tag, type, m1, m2, m3);
            }
        }

        public void OnRequestRejected(string tag, int type, string m1, string m2, string m3)
        {
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestRejected(tag, type, m1, m2, m3);
            }
        }

        public void OnRequestWarning(string tag, int type, string m1, string m2)
        {
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestWarning(tag, type, m1, m2);
            }
        }

        public void OnRequestNotice(string tag, int type, string m1, string m2)
        {
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestNotice(tag, type, m1, m2);
            }
        }

        public void OnRequestResponse(string tag, int type, string m1, string m2, string m3)
        {
            // Response, progress and detail callbacks follow the same rule: removal first, then
            // forwarding with the message strings unchanged.
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestResponse(tag, type, m1, m2, m3);
            }
        }

        public void OnRequestProgress(string tag, int type, string m1, string m2, string m3, string m4)
        {
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestProgress(tag, type, m1, m2, m3, m4);
            }
        }

        public void OnRequestDetail(string tag, int type, string m1, string m2, string m3)
        {
            pendingRequests.Remove(tag);
            if (eventSink != null)
            {
                eventSink.FireRequestDetail(tag, type, m1, m2, m3);
            }
        }
    }
}
