/*
 * Runs a command over an SSH "session" channel and relays its input and output.
 * TerminalSessionBase holds the per-command settings (line ending, terminal type, size and encoded
 * modes), reads and writes them through ApplyConfigOption, and routes data, extended data and
 * requests that arrive on its own Channel into optional copy streams, an optional escape-sequence
 * filter and the abstract OnStdOutData/OnStdErrData hooks. CommandSession implements
 * ExecuteCommand under a monitor: it connects if needed, opens the channel, optionally requests a
 * terminal, starts "exec", pumps stdin, sends close and may wait until OnChannelClosed marks the
 * command finished. Events go to an ICommandObserver taken from the owner or from an attached
 * handler.
 */
namespace DataProvider
{
    using System;
    using System.IO;
    using System.Threading;

    internal abstract class TerminalSessionBase : SshClient
    {
        protected internal bool UseTerminal = true;
        protected internal string TerminalType = "vt100";
        protected internal string CommandEol = "\n";
        protected internal string Command = "";
        protected internal string StdInFile = "";
        protected internal SshChannel Channel = null;
        /// <summary>
        /// A single zero byte is an empty mode list: GetServerCaKey reads opcode 0 at once and
        /// stops with no entries.
        /// </summary>
        protected internal byte[] EncodedTerminalModes = new byte[1];
        protected internal int ExitStatus = 0;
        protected internal string ExitSignal = "";
        /// <summary>
        /// Set only by OnChannelClosed for the current Channel; WaitForCommandExit loops until it
        /// turns true.
        /// </summary>
        protected internal bool CommandFinished = false;
        protected internal StreamWrapper StdInStream = null;
        protected internal StreamWrapper StdOutStream = null;
        protected internal StreamWrapper StdErrStream = null;
        protected internal int TerminalWidth = 80;
        protected internal int TerminalHeight = 24;
        protected internal bool TerminalUsePixel = false;
        protected internal bool DisconnectOnChannelClose = true;
        protected internal EscapeSequenceFilter OutputFilter = null;
        protected internal static string NullChar = "\0";
        protected internal static byte[] NullBytes = StringHelper.rZ(NullChar);

        public TerminalSessionBase(object owner, object context) : base(owner, context)
        {
            this.ResetState();
        }

        /// <summary>
        /// Restores the defaults and closes the three copy streams. UseTerminal, TerminalType and
        /// StdInFile are not touched, so they survive OnConnectionReset.
        /// </summary>
        private void ResetState()
        {
            this.CommandEol = "\n";
            this.Command = "";
            this.Channel = null;
            this.EncodedTerminalModes = new byte[1];
            this.ExitStatus = 0;
            this.ExitSignal = "";
            this.CommandFinished = false;
            this.TerminalWidth = 80;
            this.TerminalHeight = 24;
            this.TerminalUsePixel = false;
            this.DisconnectOnChannelClose = true;
            this.OutputFilter = null;
            // Each stream is closed in its own try so that a failing close cannot leave the others
            // open; the field is cleared either way.
            if (null != this.StdInStream)
            {
                try
                {
                    this.StdInStream.CloseStream();
                }
                catch (IOException)
                {
                }
                this.StdInStream = null;
            }
            if (null != this.StdOutStream)
            {
                try
                {
                    this.StdOutStream.CloseStream();
                }
                catch (IOException)
                {
                }
                this.StdOutStream = null;
            }
            if (null != this.StdErrStream)
            {
                try
                {
                    this.StdErrStream.CloseStream();
                }
                catch (IOException)
                {
                }
                this.StdErrStream = null;
            }
        }

        /// <summary>
        /// True exactly when an output filter is installed through SetFilterEnabled.
        /// </summary>
        public bool GetCompressionList() => 
            (null != this.OutputFilter);

        public void SetFilterEnabled(bool enabled)
        {
            if (enabled)
            {
                // A new filter is created on every enable, so no filter state carries over from an
                // earlier run.
                this.OutputFilter = new EscapeSequenceFilter();
            }
            else
            {
                this.OutputFilter = null;
            }
        }

        /// <summary>
        /// Returns the line ending that ExecuteCommand appends to each command.
        /// </summary>
        public string GetHostKeyList() => 
            this.CommandEol;

        public void SetEncryptionList(string value)
        {
            // Null is stored as an empty string; with an empty ending, EndsWith("") is true, so
            // ExecuteCommand appends nothing.
            this.CommandEol = (null != value) ? value : "";
        }

        public string GetKeyExchangeList() => 
            this.TerminalType;

        public void SetHostKeyList(string value)
        {
            this.TerminalType = value;
        }

        /// <summary>
        /// Decodes EncodedTerminalModes as repeated pairs of an opcode byte and an int32, ended by
        /// opcode 0, into text such as "1=3,53=0", with a comma placed before every entry except
        /// the first.
        /// </summary>
        public string GetServerCaKey()
        {
            PacketBuffer packet = new PacketBuffer(this.EncodedTerminalModes);
            byte opcode = 0;
            TextBuilder2 builder = new TextBuilder2();
            while ((opcode = packet.ReadByte()) != 0)
            {
                if (builder.I() > 0)
                {
                    builder.byu(",");
                }
                builder.byu((opcode + "=") + packet.ReadInt32());
            }
            return builder.d();
        }

        /// <summary>
        /// Inverse of GetServerCaKey: "1=3,53=0" becomes opcode 1 with value 3, opcode 53 with
        /// value 0, then the closing zero byte.
        /// </summary>
        public void SetKeyExchangeList(string modes)
        {
            string[] entries = StringHelper.yJ(modes, ",", true);
            PacketBuffer packet = new PacketBuffer();
            int index = 0;
            while (index < entries.Length)
            {
                string[] parts = StringHelper.yJ(entries[index], "=", true);
                // byte.Parse throws for text that is not a number or lies outside 0 to 255.
                byte opcode = byte.Parse(parts[0]);
                // An entry with opcode 0 ends the list, so any entries after it are ignored; the
                // terminator is still written below.
                if (opcode == 0)
                {
                    break;
                }
                packet.WriteByte(opcode);
                packet.WriteInt32(int.Parse(parts[1]));
                index++;
            }
            packet.WriteByteValue(0);
            this.EncodedTerminalModes = packet.ToArray();
        }

        /// <summary>
        /// Copies the whole of StdInStream to the channel in 16 KiB chunks until a read returns
        /// nothing. It needs a Channel that is already open, which ExecuteCommand provides by
        /// calling it after starting "exec".
        /// </summary>
        protected internal void GetPassword()
        {
            try
            {
                if (null != this.StdInStream)
                {
                    int count = 0;
                    byte[] buffer = new byte[0x4000];
                    while ((count = this.StdInStream.ReadInto(buffer, 0, buffer.Length)) > 0)
                    {
                        this.Channel.SendRange(buffer, 0, count);
                    }
                }
            }
            catch (IOException exception)
            {
                string message = "Could not send std in to executing command: " + ArchiveException.A(exception);
                // I/O failures are rethrown as an ArchiveException with code 0x131, keeping the
                // original exception as its cause.
                throw new ArchiveException(exception, 0x131, message);
            }
        }

        /// <summary>
        /// Sends the file at once when the channel is open and has not sent EOF. Otherwise it only
        /// stores the path in StdInFile, and ExecuteCommand sends it once the command has started.
        /// </summary>
        protected internal void SendStdInFile(string path)
        {
            if ((this.Channel != null) && !this.Channel.IsEofSent())
            {
                FileReadStream reader = null;
                bool interrupted = false;
                try
                {
                    try
                    {
                        reader = new FileReadStream(path);
                        int count = 0;
                        long total = 0L;
                        byte[] buffer = new byte[0x4000];
                        this.LogInfo("[StdInFile] Start sending \"" + path + "\".");
                        // The progress log is written after every 16 KiB chunk, so it shows a
                        // running total of bytes sent.
                        while ((count = reader.ReadInto(buffer, 0, buffer.Length)) > 0)
                        {
                            this.Channel.SendRange(buffer, 0, count);
                            total += count;
                            this.LogInfo(string.Concat(new object[] { "[StdInFile] ", total, " bytes sent for \"", path, "\"." }));
                            // A non-null ekk ends the transfer after the current chunk, logs
                            // ekk.A() and suppresses the "Finish sending" message.
                            if (null != this.ekk)
                            {
                                this.LogInfo("[StdInFile] " + this.ekk.A());
                                interrupted = true;
                                break;
                            }
                        }
                        if (!interrupted)
                        {
                            this.LogInfo("[StdInFile] Finish sending \"" + path + "\".");
                        }
                    }
                    catch (IOException exception)
                    {
                        throw new ArchiveException(0x131, "An I/O exception has occurred: " + ArchiveException.A(exception));
                    }
                }
                finally
                {
                    if (null != reader)
                    {
                        try
                        {
                            reader.CloseStream();
                        }
                        catch (Exception)
                        {
                        }
                        reader = null;
                    }
                    // Clearing the pending path in finally means a file is attempted once, even
                    // when the send fails, so ExecuteCommand will not resend it.
                    this.StdInFile = "";
                }
            }
            else
            {
                this.StdInFile = path;
            }
        }

        public override void OnConnectionReset()
        {
            // Local state is reset before the base class handles the reset.
            this.ResetState();
            base.OnConnectionReset();
        }

        public override void Write(byte[] data)
        {
            this.WriteChannel(data, 0, data.Length);
        }

        /// <summary>
        /// When no channel is open the data is dropped silently, without an error.
        /// </summary>
        public virtual void WriteChannel(byte[] data, int offset, int length)
        {
            if (null != this.Channel)
            {
                this.Channel.SendRange(data, offset, length);
            }
        }

        public override void Disconnect()
        {
            this.CloseConnection();
        }

        /// <summary>
        /// Each known key works in two ways: a bare key returns the current value as text, and a
        /// key with a value sets it and returns "". Booleans come back as "True" or "False". Keys
        /// not matched here go to the base class.
        /// </summary>
        protected internal override string ApplyConfigOption(ConfigEntry entry)
        {
            if (entry.KeyIs("CommandEOL"))
            {
                if (entry.IsBareKey())
                {
                    return this.GetHostKeyList();
                }
                this.SetEncryptionList(entry.GetValue());
            }
            else if (entry.KeyIs("TerminalModes"))
            {
                if (entry.IsBareKey())
                {
                    return this.GetServerCaKey();
                }
                this.SetKeyExchangeList(entry.GetValue());
            }
            else if (entry.KeyIs("EncodedTerminalModes"))
            {
                if (entry.IsBareKey())
                {
                    return StringHelper.rf(this.EncodedTerminalModes);
                }
                this.EncodedTerminalModes = StringHelper.rZ(entry.GetValue());
            }
            else if (entry.KeyIs("TerminalWidth"))
            {
                if (entry.IsBareKey())
                {
                    return (this.TerminalWidth + "");
                }
                this.TerminalWidth = entry.GetInt();
            }
            else if (entry.KeyIs("TerminalHeight"))
            {
                if (entry.IsBareKey())
                {
                    return (this.TerminalHeight + "");
                }
                this.TerminalHeight = entry.GetInt();
            }
            else if (entry.KeyIs("TerminalUsePixel"))
            {
                if (entry.IsBareKey())
                {
                    return (this.TerminalUsePixel + "");
                }
                this.TerminalUsePixel = entry.GetBoolean();
            }
            else if (!entry.KeyIs("StdInFile") || entry.IsBareKey())
            {
                if (entry.KeyIs("DisconnectOnChannelClose"))
                {
                    if (entry.IsBareKey())
                    {
                        return (this.DisconnectOnChannelClose + "");
                    }
                    this.DisconnectOnChannelClose = entry.GetBoolean();
                }
                else if (entry.KeyIs("UseTerminal"))
                {
                    if (entry.IsBareKey())
                    {
                        return (this.UseTerminal + "");
                    }
                    this.UseTerminal = entry.GetBoolean();
                }
                else if (entry.KeyIs("TerminalType"))
                {
                    if (entry.IsBareKey())
                    {
                        return this.GetKeyExchangeList();
                    }
                    // TerminalType is taken from GetRawValue, while the other keys use GetValue,
                    // GetInt or GetBoolean.
                    this.SetHostKeyList(entry.GetRawValue());
                }
                else
                {
                    return base.ApplyConfigOption(entry);
                }
            }
            else
            {
                this.SendStdInFile(entry.GetValue());
            }
            return "";
        }

        /// <summary>
        /// Clears the previous command text and the finished flag before a new run, then calls fQ.
        /// </summary>
        internal void GetSignatureList()
        {
            this.Command = "";
            this.CommandFinished = false;
            this.fQ();
        }

        /// <summary>
        /// Events for other channels are ignored. CommandFinished is set before
        /// SystemUtils.PulseAll so that a waiter in WaitForCommandExit sees it true when it wakes.
        /// </summary>
        protected internal override void OnChannelClosed(SshChannel channel)
        {
            if (channel == this.Channel)
            {
                this.CommandFinished = true;
                SystemUtils.PulseAll(((ByteConstants) this).P);
                // CommandSession turns this off, so closing its channel does not log off the
                // session.
                if (this.DisconnectOnChannelClose)
                {
                    this.Logoff();
                }
            }
        }

        /// <summary>
        /// Raw bytes go to StdOutStream before filtering, so the copy stream keeps escape sequences
        /// while OnStdOutData receives the filtered bytes.
        /// </summary>
        protected internal override void OnChannelDataReceived(SshChannel channel, PacketBuffer packet)
        {
            if (channel == this.Channel)
            {
                byte[] buffer = packet.ReadBlock();
                if (null != this.StdOutStream)
                {
                    try
                    {
                        this.StdOutStream.WriteRange(buffer, 0, buffer.Length);
                    }
                    catch (IOException exception)
                    {
                        this.OnError(0x130, "Could not write to StdOutStream: " + ArchiveException.A(exception));
                        // After a failed write the stream is dropped, so later packets do not try
                        // it again and report the error only once.
                        this.StdOutStream = null;
                    }
                }
                if (null != this.OutputFilter)
                {
                    buffer = this.OutputFilter.FilterInput(buffer);
                }
                this.OnStdOutData(buffer);
            }
        }

        protected internal override void OnChannelExtendedData(SshChannel channel, PacketBuffer packet)
        {
            if (channel == this.Channel)
            {
                int dataType = packet.ReadInt32();
                // Type 1 is the SSH stderr data type; data of any other type is reported through
                // OnError with code 0x130 and not read.
                if (dataType == 1)
                {
                    byte[] buffer = packet.ReadBlock();
                    if (null != this.StdErrStream)
                    {
                        try
                        {
                            this.StdErrStream.WriteRange(buffer, 0, buffer.Length);
                        }
                        catch (IOException exception)
                        {
                            this.OnError(0x130, "Could not write to StdErrStream: " + ArchiveException.A(exception));
                            this.StdErrStream = null;
                        }
                    }
                    if (null != this.OutputFilter)
                    {
                        buffer = this.OutputFilter.FilterInput(buffer);
                    }
                    this.OnStdErrData(buffer);
                }
                else
                {
                    this.OnError(0x130, "Unexpected channel extended data type: " + dataType + ".");
                }
            }
        }

        /// <summary>
        /// result is a one-element array used as an out value. It is set to true for every request,
        /// including those on other channels, except an OpenSSH keepalive when IsOpenSshCompatible
        /// is true.
        /// </summary>
        protected internal override void OnChannelRequest(SshChannel channel, string request, PacketBuffer packet, bool[] result)
        {
            if (channel == this.Channel)
            {
                if (request.Equals("exit-status"))
                {
                    // The status is overwritten by each later exit-status request; it starts at 0
                    // after ResetState.
                    this.ExitStatus = packet.ReadInt32();
                }
                else if (request.Equals("exit-signal"))
                {
                    // Of the four exit-signal fields, only the third, a UTF-8 string, is kept; the
                    // other three are read so that the packet is consumed in order.
                    packet.ReadString();
                    packet.ReadBool();
                    string signal = packet.ReadEncodedString("UTF-8");
                    packet.ReadString();
                    this.ExitSignal = signal;
                }
                else if (this.IsOpenSshCompatible() && request.Equals("keepalive@openssh.com"))
                {
                    result[0] = false;
                    return;
                }
            }
            result[0] = true;
        }

        public abstract void ExecuteCommand(string command);
        public abstract void OnStdErrData(byte[] data);
        public abstract void OnStdOutData(byte[] data);
    }

    /// <summary>
    /// Runs single commands without a terminal by default and reports all output and errors to an
    /// ICommandObserver.
    /// </summary>
    internal sealed class CommandSession : TerminalSessionBase
    {
        private ICommandObserver observer = null;

        public CommandSession(object owner, object context) : base(owner, context)
        {
            if (owner is ICommandObserver)
            {
                this.observer = (ICommandObserver) owner;
            }
            this.F(true);
            ((ComponentBase) this).s(true);
            // Both defaults differ from the base: no pseudo-terminal, and closing the channel does
            // not log off.
            this.DisconnectOnChannelClose = false;
            this.UseTerminal = false;
        }

        public override void OnConnectionReset()
        {
            base.OnConnectionReset();
            // ResetState in the base sets DisconnectOnChannelClose back to true, so it is turned
            // off again here.
            this.DisconnectOnChannelClose = false;
        }

        public override void AttachHandlers(object handler)
        {
            // A handler that does not implement ICommandObserver leaves the current observer in
            // place.
            if (handler is ICommandObserver)
            {
                this.observer = (ICommandObserver) handler;
            }
            base.AttachHandlers(handler);
        }

        public override void DetachHandlers()
        {
            this.observer = null;
            base.DetachHandlers();
        }

        protected internal override string ApplyConfigOption(ConfigEntry entry)
        {
            // CommandHasExited is read-only: it returns the finished flag whether or not a value
            // is given.
            if (entry.KeyIs("CommandHasExited"))
            {
                return (this.CommandFinished + "");
            }
            if (!entry.KeyIs("CloseStdIn"))
            {
                return base.ApplyConfigOption(entry);
            }
            // CloseStdIn waits for the command to finish, and fV runs even when the wait throws.
            try
            {
                this.WaitForCommandExit();
            }
            finally
            {
                this.fV();
            }
            return "";
        }

        public override void ExecuteCommand(string command)
        {
            object syncRoot = null;
            bool lockTaken = false;
            try
            {
                // The whole run happens under a monitor, so ExecuteCommand calls do not overlap,
                // and WaitForCommandExit can re-enter on the same thread.
                Monitor.Enter(syncRoot = ((ByteConstants)this).P, ref lockTaken);
                // Worked out before this call connects: when Sb() is false and ekr is above 0, the
                // finally block calls SetConnected(false) after the command.
                bool disconnectAfter = !this.Sb() && (this.ekr > 0);
                // For a null or empty command the method takes and releases the lock and does
                // nothing else.
                if ((command != null) && (command.Length > 0))
                {
                    try
                    {
                        this.GetSignatureList();
                        // With CommandEol "\n", "ls" becomes "ls\n", and "ls\n" is left as it is;
                        // the comparison is ordinal.
                        if (!command.EndsWith(this.GetHostKeyList(), StringComparison.Ordinal))
                        {
                            command = command + this.GetHostKeyList();
                        }
                        this.Command = command;
                        if (!this.Sb())
                        {
                            this.SetConnected(true);
                        }
                        // Blocks by calling fy until Sb() returns true before any channel is
                        // opened.
                        while (!this.Sb())
                        {
                            this.fy();
                        }
                        if (0 == this.ekr)
                        {
                            this.fV();
                        }
                        // The order matters: the terminal request has to come before "exec", and
                        // stdin can only be sent once the command has started.
                        this.Channel = this.OpenChannel("session");
                        if (this.UseTerminal)
                        {
                            this.OpenTerminal(this.Channel, this.TerminalType, this.TerminalWidth, this.TerminalHeight, this.TerminalUsePixel, StringHelper.rf(this.EncodedTerminalModes));
                        }
                        this.StartChannelService(this.Channel, "exec", this.Command);
                        this.GetPassword();
                        // A path stored by SendStdInFile before the channel existed is sent now,
                        // after the stdin stream.
                        if (!StringHelper.yC(this.StdInFile))
                        {
                            this.SendStdInFile(this.StdInFile);
                        }
                        // Sends close straight after the input. Output is only waited for when ekr
                        // is above 0; otherwise the method returns and output arrives through the
                        // callbacks.
                        this.Channel.SendClose();
                        if (this.ekr > 0)
                        {
                            this.WaitForCommandExit();
                        }
                    }
                    catch (Exception exception)
                    {
                        string message = "Error executing command: " + ArchiveException.A(exception);
                        // An ArchiveException with code 0x12d keeps its own message; any other
                        // failure gets the "Error executing command" prefix. Both are wrapped with
                        // code 0x409 and passed to ct.
                        if (exception is ArchiveException && (((ArchiveException) exception).U() == 0x12d))
                        {
                            message = ArchiveException.A(exception);
                        }
                        this.ct(new ArchiveException(exception, 0x409, message));
                    }
                    finally
                    {
                        if (disconnectAfter)
                        {
                            this.SetConnected(false);
                        }
                        if (this.ekr > 0)
                        {
                            this.fV();
                        }
                        ((ByteConstants)this).H();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Waits with the lock held, calling fy until OnChannelClosed sets CommandFinished. The
        /// caller must already hold an open Channel.
        /// </summary>
        private void WaitForCommandExit()
        {
            object syncRoot = null;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(syncRoot = ((ByteConstants)this).P, ref lockTaken);
                while (!this.CommandFinished)
                {
                    this.fy();
                    // If Sb() is false while the command is still unfinished, the channel is
                    // dropped and code 0x3e9 is thrown, so the wait does not loop forever.
                    if (!this.CommandFinished && !this.Sb())
                    {
                        this.Channel = null;
                        string message = "Command execution failed: server disconnected before the process exited.";
                        throw new ArchiveException(0x3e9, message);
                    }
                }
                try
                {
                    if (null != this.Channel)
                    {
                        this.Channel.SendEof();
                    }
                }
                catch (ArchiveException exception)
                {
                    // EOF failures are reported through OnError instead of being thrown, because
                    // the command has already finished.
                    this.OnError(exception.U(), exception.A());
                }
                finally
                {
                    // Channel is cleared on every path, so later Write calls are dropped until the
                    // next ExecuteCommand.
                    this.Channel = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// This and the callbacks below forward to the observer when one is set; with no observer
        /// the event is dropped.
        /// </summary>
        public override void OnSessionError(int code, string message)
        {
            if (this.observer != null)
            {
                this.observer.Nc(code, message);
            }
        }

        public override void OnSessionClosed(int code, string message)
        {
            if (this.observer != null)
            {
                this.observer.Nf(code, message);
            }
        }

        public override void OnError(int code, string message)
        {
            if (this.observer != null)
            {
                this.observer.NS(code, message);
            }
        }

        public override void OnStdErrData(byte[] data)
        {
            if (this.observer != null)
            {
                this.observer.bXM(data);
            }
        }

        /// <summary>
        /// Receives output after OutputFilter when a filter is set; StdOutStream has already had
        /// the unfiltered bytes.
        /// </summary>
        public override void OnStdOutData(byte[] data)
        {
            if (this.observer != null)
            {
                this.observer.bXk(data);
            }
        }
    }
}
