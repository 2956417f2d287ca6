/*
 * Base class for the SSH session channels. It stores pty settings, pending input with its line
 * ending, the command string and the stdin source, and routes incoming data and requests. Channel
 * data goes through Vec to OnData, and extended data goes through OnReply to OnStdout; each
 * reports to kyv when kyv is set. OnRequestReply records the exit status and the exit-signal
 * message. OnDisconnected sets the started flag, and subclasses clear it and wait on it through
 * GetPosition.
 */
using System;
namespace QueryRewriting
{
    internal class SshChannel2 : SshSession
    {
        /// <summary>
        /// The pty is requested by default; ExecChannel turns this off.
        /// </summary>
        private bool ptyRequested = true;
        private string terminalType = "vt100";
        private int terminalWidth = 80;
        private int terminalHeight = 24;
        private bool extendedMode = false;
        private byte[] terminalModes = PlatformInfo.j;
        private bool started = false;
        private int exitCode = 0;
        /// <summary>
        /// Counts stdin file bytes sent; subclasses reset it and add to it.
        /// </summary>
        protected internal long bytesSent = 0L;
        private string pendingInput = "";
        /// <summary>
        /// Suffix that SetPendingInput appends; it defaults to PlatformInfo.X.
        /// </summary>
        private string lineEnding = PlatformInfo.X;
        private string exitSignalMessage = "";
        protected internal string command = "";
        protected internal CipherStream stdinSource = default;
        public SshChannel2(string name) : base(name)
        {
        }
        /// <summary>
        /// Resets only per-run state; pty settings and terminal modes stay the same across a close.
        /// </summary>
        public override void OnClosed()
        {
            started = false;
            exitCode = 0;
            bytesSent = 0L;
            ExitStatus = 0;
            pendingInput = "";
            lineEnding = PlatformInfo.X;
            command = "";
            stdinSource = default;
        }
        /// <summary>
        /// other must be an SshChannel2. stdinSource is shared by reference, and started, the exit
        /// code and bytes sent are not copied.
        /// </summary>
        public override void OnChildClosed(SshSession other)
        {
            pendingInput = ((SshChannel2)other).pendingInput;
            lineEnding = ((SshChannel2)other).lineEnding;
            command = ((SshChannel2)other).command;
            stdinSource = ((SshChannel2)other).stdinSource;
            ptyRequested = ((SshChannel2)other).ptyRequested;
            terminalType = ((SshChannel2)other).terminalType;
            terminalWidth = ((SshChannel2)other).terminalWidth;
            terminalHeight = ((SshChannel2)other).terminalHeight;
            extendedMode = ((SshChannel2)other).extendedMode;
            terminalModes = ((SshChannel2)other).terminalModes;
        }
        public void SetStarted(bool value)
        {
            started = value;
        }
        public void SetLineEnding(string value)
        {
            lineEnding = value;
        }
        public void SetCommand(string value)
        {
            command = value;
        }
        /// <summary>
        /// Setter names do not match their fields: SetWantReply sets the pty flag, SetPending the
        /// width and SetAuthenticated the extended-mode flag.
        /// </summary>
        public void SetWantReply(bool value)
        {
            ptyRequested = value;
        }
        public void SetTerminalType(string value)
        {
            terminalType = value;
        }
        public void SetPending(int value)
        {
            terminalWidth = value;
        }
        public void SetTerminalHeight(int value)
        {
            terminalHeight = value;
        }
        public void SetAuthenticated(bool value)
        {
            extendedMode = value;
        }
        public void SetModes(byte[] value)
        {
            terminalModes = value;
        }
        /// <summary>
        /// Getter names do not match their fields: GetPosition returns started, GetPending the exit
        /// code, GetFlushThreshold the pending input and IsTerminatorFound the command.
        /// GetRequestedBytes returns the pty flag, HasData the terminal type, GetBufferedCount and
        /// ReadBuffered the width and height, GetChannelType extended mode and GetArgument the
        /// terminal modes.
        /// </summary>
        public bool GetPosition()
        {
            bool value = started;
            return value;
        }
        public int GetPending()
        {
            int value = exitCode;
            return value;
        }
        public string GetFlushThreshold()
        {
            string value = pendingInput;
            return value;
        }
        public string GetTerminator()
        {
            string value = lineEnding;
            return value;
        }
        public string IsTerminatorFound()
        {
            string value = command;
            return value;
        }
        public bool GetRequestedBytes()
        {
            bool value = ptyRequested;
            return value;
        }
        public string HasData()
        {
            string value = terminalType;
            return value;
        }
        public int GetBufferedCount()
        {
            int value = terminalWidth;
            return value;
        }
        public int ReadBuffered()
        {
            int value = terminalHeight;
            return value;
        }
        public bool GetChannelType()
        {
            bool value = extendedMode;
            return value;
        }
        public byte[] GetArgument()
        {
            byte[] value = terminalModes;
            return value;
        }
        /// <summary>
        /// Appends the line ending unless the value is empty or already ends with it, so
        /// SetLineEnding must come first. For example, "ls" with "\n" is stored as "ls\n".
        /// </summary>
        public void SetPendingInput(string value)
        {
            if (!StringHelper.qE(value) && !value.EndsWith(lineEnding, StringComparison.Ordinal))
            {
                value += lineEnding;
            }
            pendingInput = value;
        }
        public virtual void OnStdout(byte[] data)
        {
            if (kyv != default)
            {
                kyv.C(UserName, this, data);
            }
        }
        public virtual void OnData(byte[] data)
        {
            if (kyv != default)
            {
                kyv.s(UserName, this, data);
            }
        }
        public override void OnDisconnected()
        {
            // Marks started so that loops waiting on it end when the channel goes away, then
            // clears the session data.
            started = true;
            DictionaryHelper.i(SessionData);
            Reset();
        }
        public override void Vec(FrameBuffer message)
        {
            byte[] data = message.Gu();
            OnData(data);
        }
        public override void OnReply(FrameBuffer message)
        {
            int dataType = message.s();
            byte[] data = default;
            // SSH extended data type 1 is stderr; any other type is reported as error 304.
            if (dataType == 1)
            {
                data = message.Gu();
                OnStdout(data);
            }
            else
            {
                kyv.j(UserName, 304, "Unexpected channel extended data type: " + dataType + ".");
            }
        }
        public override void OnRequestReply(string requestType, FrameBuffer message, bool[] handled)
        {
            if (requestType.Equals("exit-status"))
            {
                // exit-status carries one uint32, which is kept as the exit code that GetPending
                // returns.
                exitCode = message.s();
            }
            else
            {
                if (requestType.Equals("exit-signal"))
                {
                    // exit-signal fields follow the layout in SshRequestCodec's table: signal
                    // name, core-dumped flag, error message and language tag. Only the message is
                    // kept.
                    message.GG();
                    message.v();
                    exitSignalMessage = message.qy("UTF-8");
                    message.GG();
                }
                else
                {
                    if (kyv.Bk() && requestType.Equals("keepalive@openssh.com"))
                    {
                        handled[0] = false;
                        return;
                    }
                }
            }
            handled[0] = true;
        }
    }
}
