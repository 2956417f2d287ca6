/*
 * Base for command and shell channels. It keeps the terminal settings, the command text and its
 * line ending, the standard input sources, the exit code and an EOF-received flag, and it turns
 * incoming channel messages into session reports. Accessor names do not match the fields they use:
 * GetOpen returns the EOF flag, GetChannelType the exit code, GetMaxPacketSize the command,
 * IsDelimiterFound the input file name, GetWindowSize the pty flag, GetPosition the width, HasData
 * the pixel flag and GetRequestedLength the modes. SetWantReply sets the pixel flag and
 * SetDelimiter sets the line ending.
 */
namespace ConnectionProperties {
    internal class ExecutableChannel : SessionChannel {
        private bool usePty = true;
        private string terminalType = "vt100";
        private int terminalWidth = 80;
        private int terminalHeight = 24;
        private bool usePixels = false;
        private byte[] terminalModes = BinaryDefaults.Empty;

        private bool eofReceived = false;

        private int exitCode = 0;

        /// <summary>Number of standard input bytes sent.</summary>
        protected internal long bytesSent = 0L;
        /// <summary>Command string to execute.</summary>
        private string command = "";
        /// <summary>Line ending appended to commands.</summary>
        private string lineEnding = BinaryDefaults.DefaultLineEnding;
        /// <summary>Error message received from server with the exit signal.</summary>
        private string exitSignalMessage = "";

        /// <summary>Standard input file name for reading and piping to command.</summary>
        protected internal string stdInFile = "";
        /// <summary>Standard input stream for reading and piping to command.</summary>
        protected internal ByteStream stdInStream = null;

        public ExecutableChannel(string name) : base(name) {
        }

        /// <summary>
        /// Resets only per-run state; terminal settings are left as they are.
        /// </summary>
        public override void OnEstablished() {
            eofReceived = false;
            exitCode = 0;
            bytesSent = 0L;
            base.ExitStatus = 0;
            command = "";
            lineEnding = BinaryDefaults.DefaultLineEnding;
            stdInFile = "";
            stdInStream = null;
        }

        public override void OnSubChannel(SessionChannel source) {
            // Copies another channel's configuration. The cast throws if source is not an
            // ExecutableChannel. The modes array and the input stream are shared by reference, and
            // the exit code and EOF flag are not copied.
            ExecutableChannel other = (ExecutableChannel) source;
            command = other.command;
            lineEnding = other.lineEnding;
            stdInFile = other.stdInFile;
            stdInStream = other.stdInStream;
            usePty = other.usePty;
            terminalType = other.terminalType;
            terminalWidth = other.terminalWidth;
            terminalHeight = other.terminalHeight;
            usePixels = other.usePixels;
            terminalModes = other.terminalModes;
        }

        public void SetEof(bool value) {
            eofReceived = value;
        }

        public void SetDelimiter(string value) {
            lineEnding = value;
        }

        public void SetStdInFile(string value) {
            stdInFile = value;
        }

        public void SetUsePty(bool value) {
            usePty = value;
        }

        public void SetTerminalType(string value) {
            terminalType = value;
        }

        public void SetTerminalWidth(int value) {
            terminalWidth = value;
        }

        public void SetTerminalHeight(int value) {
            terminalHeight = value;
        }

        public void SetWantReply(bool value) {
            usePixels = value;
        }

        public void SetModes(byte[] value) {
            terminalModes = value;
        }

        public bool GetOpen() {
            return eofReceived;
        }

        public int GetChannelType() {
            return exitCode;
        }

        public string GetMaxPacketSize() {
            return command;
        }

        public string GetLineEnding() {
            return lineEnding;
        }

        public string IsDelimiterFound() {
            return stdInFile;
        }

        public bool GetWindowSize() {
            return usePty;
        }

        public string GetTerminalType() {
            return terminalType;
        }

        public int GetPosition() {
            return terminalWidth;
        }

        public int GetTerminalHeight() {
            return terminalHeight;
        }

        public bool HasData() {
            return usePixels;
        }

        public byte[] GetRequestedLength() {
            return terminalModes;
        }

        public void SetCommand(string value) {
            // Appends the current line ending unless the text is null, empty or already ends with
            // it. For example, with ending "\r\n", "ls" becomes "ls\r\n" and "ls\r\n" is kept as
            // is. SetDelimiter must be called first for a different ending to take effect.
            if (!StringUtil.IsNullOrEmpty(value) && !value.EndsWith(lineEnding, System.StringComparison.Ordinal)) {
                value += lineEnding;
            }
            command = value;
        }

        /// <summary>
        /// Reports standard output to the session as channel data tagged with LastMessage; with no
        /// session, the output is dropped.
        /// </summary>
        public virtual void OnOutput(byte[] data) {
            if (this.Session != null) {
                this.Session.ReportChannelData(LastMessage, (DataChannel2) this, data);
            }
        }

        public virtual void WriteExtended(byte[] data) {
            if (this.Session != null) {
                this.Session.ReportExtendedData(LastMessage, this, data);
            }
        }

        public override void OnEofReceived() {
            // Sets the flag that GetOpen reports, then wakes whatever is waiting on
            // SessionContext.
            eofReceived = true;
            CollectionUtil.Signal(SessionContext);
            base.GetRequestedLength();
        }

        public override void OnMessage(ByteBuffer message) {
            // The message payload goes to WriteExtended, which reports it as extended data.
            byte[] data = message.ReadBytes();
            WriteExtended(data);
        }

        public override void OnRequestReply(ByteBuffer message) {
            // The leading integer gives the data type. Only type 1 is read and passed to OnOutput;
            // any other type is left unread and reported as warning 304.
            int dataType = message.ReadInt32();
            if (dataType == 1) {
                byte[] data = message.ReadBytes();
                OnOutput(data);
            } else {
                this.Session.ReportWarning(LastMessage, 304, string.Concat((object) "Unexpected channel extended data type: ", (object) dataType, (object) "."));
            }
        }

        /// <summary>Handles a CHANNEL_REQUEST received from the server: stores the
        ///  exit-status or the error message of an exit-signal, and refuses the
        ///  confirmation for an OpenSSH keepalive request.</summary>
        ///<param name="requestType">
        ///The type of channel request received from the server.
        ///</param>
        ///<param name="request">
        ///Structure with this channel request object's data contents.
        ///</param>
        ///<param name="confirmRequested">
        ///Set to true to indicate a confirmation response is to be sent.
        ///Set to false to indicate it is not necessary to respond.
        ///</param>
        public override void OnRequest(string requestType, ByteBuffer request, bool[] confirmRequested) {
            // Fields are read in order, so the exit-signal branch must skip the signal name and
            // read the flag before it reaches the message, then skip the trailing string.
            if (requestType.Equals("exit-status")) {
                exitCode = request.ReadInt32();
            } else if (requestType.Equals("exit-signal")) {
                request.SkipString();
                request.ReadBoolean();
                exitSignalMessage = request.ReadString("UTF-8");
                request.SkipString();
            } else if (this.Session.IsOpenSshCompatible() && requestType.Equals("keepalive@openssh.com")) {
                confirmRequested[0] = false;
                return;
            }
            confirmRequested[0] = true;
        }
    }
}
