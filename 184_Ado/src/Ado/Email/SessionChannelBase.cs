using System;
namespace Ado.Email
{
    /// <summary>
    /// The base class of the session channels that run a shell or a command.
    /// </summary>
    internal class SessionChannelBase : ChannelBase
    {
        /// <summary>
        /// Indicates whether a pseudo terminal is requested.
        /// </summary>
        private bool pty = true;
        /// <summary>
        /// The terminal type for pseudo terminal emulation.
        /// </summary>
        private string terminalType = "vt100";
        /// <summary>
        /// The characterWidth of the terminal.
        /// </summary>
        private int width = 80;
        /// <summary>
        /// The characterHeight of the terminal.
        /// </summary>
        private int height = 24;
        /// <summary>
        /// A flag passed with the pseudo terminal request.
        /// </summary>
        private bool requestFlag = false;
        /// <summary>
        /// The terminal modes passed with the pseudo terminal request.
        /// </summary>
        private byte[] terminalModes = SshProtocol.O;
        /// <summary>
        /// Indicates whether the channel is open.
        /// </summary>
        private bool opened = false;
        /// <summary>
        /// The exit status coming from the exit-status request.
        /// </summary>
        private int exitStatus = 0;
        /// <summary>
        /// A counter to indicate the number of bytes sent on a StdIn file
        /// upload.
        /// </summary>
        protected internal long bytesSent = 0L;
        /// <summary>
        /// A command to execute.
        /// </summary>
        private string command = "";
        /// <summary>
        /// The line ending appended to the command.
        /// </summary>
        private string lineEnding = SshProtocol.P;
        /// <summary>
        /// Hold a description of the exit signal, if sent from the 
        /// remote host.
        /// </summary>
        private string exitSignalMessage = "";
        /// <summary>
        /// Provide a local filename to stream through the protected stream.
        /// </summary>
        protected internal string stdinName = "";
        /// <summary>
        /// The source of data to send to the remote host
        /// </summary>
        protected internal ReadableStream stdinStream = null;
        /// <summary>
        /// Constructs a session channel.
        /// </summary>
        /// <param name="c">passed on to the base channel</param>
        public SessionChannelBase(string c) : base(c)
        {
        }
        /// <summary>
        /// Resets the values of this channel type to their defaults, allowing
        /// this type of channel to be reused.
        /// </summary>
        public override void Reset()
        {
            // Pty, terminal type, size and modes are not reset here. Subclasses set those
            // themselves in their own Reset.
            this.opened = false;
            this.exitStatus = 0;
            this.bytesSent = 0L;
            // Returns the step counter to 0, the step at which a command run starts anew.
            this.kbm = 0;
            this.command = "";
            this.lineEnding = SshProtocol.P;
            this.stdinName = "";
            this.stdinStream = null;
        }
        /// <summary>
        /// Copies the settings of another channel to this channel.
        /// </summary>
        ///<param name="c">the source channel</param>
        public override void CopyFrom(ChannelBase c)
        {
            // Every cast assumes the source is a SessionChannelBase; any other channel type throws
            // InvalidCastException. The open state, exit status and byte count are left as they
            // are.
            this.command = ((SessionChannelBase)c).command;
            this.lineEnding = ((SessionChannelBase)c).lineEnding;
            this.stdinName = ((SessionChannelBase)c).stdinName;
            // Copies the same stream instance, so both channels read from one source.
            this.stdinStream = ((SessionChannelBase)c).stdinStream;
            this.pty = ((SessionChannelBase)c).pty;
            this.terminalType = ((SessionChannelBase)c).terminalType;
            this.width = ((SessionChannelBase)c).width;
            this.height = ((SessionChannelBase)c).height;
            this.requestFlag = ((SessionChannelBase)c).requestFlag;
            // Shares the same modes array instead of copying it.
            this.terminalModes = ((SessionChannelBase)c).terminalModes;
        }
        /// <summary>
        /// Assigns whether this channel is open.
        /// </summary>
        public void SetOpened(bool c)
        {
            this.opened = c;
        }
        /// <summary>
        /// Assigns the eol string.
        /// </summary>
        /// <param name="c">the eol string</param>
        public void SetLineEnding(string c)
        {
            this.lineEnding = c;
        }
        /// <summary>
        /// Assigns the local file name whose content is sent as StdIn.
        /// </summary>
        /// <param name="c"> local file name </param>
        public void SetStdinName(string c)
        {
            this.stdinName = c;
        }
        /// <summary>
        /// Assigns whether a pseudo terminal is requested.
        /// </summary>
        public void SetPty(bool c)
        {
            this.pty = c;
        }
        /// <summary>
        /// Assigns the terminal type.
        /// </summary>
        public void SetTerminalType(string c)
        {
            this.terminalType = c;
        }
        /// <summary>
        /// Assigns the width of the terminal measured in characters.
        /// </summary>
        public void SetWidth(int c)
        {
            this.width = c;
        }
        /// <summary>
        /// Assigns the height of the terminal measured in characters.
        /// </summary>
        public void SetHeight(int c)
        {
            this.height = c;
        }
        /// <summary>
        /// Assigns the flag passed with the pseudo terminal request.
        /// </summary>
        public void SetRequestFlag(bool c)
        {
            this.requestFlag = c;
        }
        /// <summary>
        /// Assigns the terminal modes.
        /// </summary>
        public void SetTerminalModes(byte[] c)
        {
            this.terminalModes = c;
        }
        /// <summary>
        /// Retrieves whether this channel is open.
        /// </summary>
        public bool IsOpened()
        {
            bool c = this.opened;
            return c;
        }
        /// <summary>
        /// Retrieves the exit status as coming from an exit-status request
        /// </summary>
        /// <returns>the exit status</returns>
        public int GetExitStatus()
        {
            int c = this.exitStatus;
            return c;
        }
        /// <summary>
        /// Retrieves the remote command.
        /// </summary>
        /// <returns> The command to execute.</returns>
        public string GetCommand()
        {
            string c = this.command;
            return c;
        }
        /// <summary>
        /// Retrieves the End Of Line string.
        /// </summary>
        /// <returns>the end-of-line string</returns>
        public string GetLineEnding()
        {
            string c = this.lineEnding;
            return c;
        }
        /// <summary>
        /// Retrieves a StdIn file path to load and send
        /// </summary>
        /// <returns> the local file path to load and send</returns>
        public string GetStdinName()
        {
            string c = this.stdinName;
            return c;
        }
        /// <summary>
        /// Retrieves whether a pseudo terminal is requested.
        /// </summary>
        public bool GetPty()
        {
            bool c = this.pty;
            return c;
        }
        /// <summary>
        /// Retrieves the terminal type.
        /// </summary>
        public string GetTerminalType()
        {
            string c = this.terminalType;
            return c;
        }
        /// <summary>
        /// Retrieves the width of the terminal measured in characters.
        /// </summary>
        /// <returns>the width</returns>
        public int GetWidth()
        {
            int c = this.width;
            return c;
        }
        /// <summary>
        /// Retrieves the height of the terminal measured in characters.
        /// </summary>
        /// <returns>the height</returns>
        public int GetHeight()
        {
            int c = this.height;
            return c;
        }
        /// <summary>
        /// Retrieves the flag passed with the pseudo terminal request.
        /// </summary>
        public bool GetRequestFlag()
        {
            bool c = this.requestFlag;
            return c;
        }
        /// <summary>
        /// Retrieves the terminal modes.
        /// </summary>
        public byte[] GetTerminalModes()
        {
            byte[] c = this.terminalModes;
            return c;
        }
        /// <summary>
        /// Assigns a command to run at the remote host. The line ending is
        /// appended when missing.
        /// </summary>
        /// <param name="c">the command to run</param>
        public void SetCommand(string c)
        {
            // An empty command is stored as given. Example: "ls" with line ending "\n" becomes
            // "ls\n". A line ending changed afterwards does not update a command that is already
            // stored.
            bool h = ByteArrayUtil.hz(c) || c.EndsWith(this.lineEnding, StringComparison.Ordinal);
            if (!h)
            {
                c += this.lineEnding;
            }
            this.command = c;
        }
        /// <summary>
        /// Passes received extended data to the connection.
        /// </summary>
        public virtual void OnStdout(byte[] c)
        {
            bool h = this.l == null;
            if (!h)
            {
                this.l.P(this.jwv, this, c);
            }
        }
        /// <summary>
        /// Passes received data to the connection.
        /// </summary>
        public virtual void OnStderr(byte[] c)
        {
            bool h = this.l == null;
            if (!h)
            {
                this.l.w(this.jwv, this, c);
            }
        }
        /// <summary>
        /// Marks the channel as open.
        /// </summary>
        public override void OnOpen()
        {
            this.opened = true;
            // The shown code does not bear out what these two calls do. Keep them in this order
            // after the flag is set.
            DictionaryHelper.K(base.M);
            this.A();
        }
        /// <summary>
        /// Handles incoming data.
        /// </summary>
        ///<param name="c">message containing the received data.</param>
        public override void OnData(ByteBuffer3 c)
        {
            byte[] h = c.Nv();
            this.OnStderr(h);
        }
        /// <summary>
        /// Handles incoming extended data.
        /// </summary>
        /// <param name="c">packet containing the extended channel data</param>
        public override void OnExtendedData(ByteBuffer3 c)
        {
            int h = c.Ng();
            byte[] p;
            // Type 1 is the stderr data type defined by SSH. Any other type is reported with code
            // 304 and its data is discarded.
            bool s = h != 1;
            if (!s)
            {
                p = c.Nv();
                this.OnStdout(p);
            }
            else
            {
                this.l.H(this.jwv, 304, "Unexpected channel extended data type: " + h + ".");
            }
        }
        /// <summary>
        /// Handles a channel-specific request from a request packet
        /// </summary>
        ///<param name="c"> request type
        ///</param>
        ///<param name="h"> request information
        ///</param>
        ///<param name="p"> receives whether the request succeeded
        ///</param>
        public override void OnRequest(string c, ByteBuffer3 h, bool[] p)
        {
            bool s = !c.Equals("exit-status");
            if (!s)
            {
                // Stores the status so GetExitStatus can report it after the command ends.
                this.exitStatus = h.Ng();
            }
            else
            {
                s = !c.Equals("exit-signal");
                if (!s)
                {
                    // The field order is signal name, core-dumped flag, error message, language
                    // tag, as in the exit-signal layout. Only the message is kept, decoded as
                    // UTF-8.
                    h.NH();
                    h.t();
                    this.exitSignalMessage = h.If("UTF-8");
                    h.NH();
                }
                else
                {
                    // The keepalive request is answered as failed when l.HJ() is true. The server
                    // only checks that the peer answers, so failure is still a valid reply.
                    s = !this.l.HJ() || !c.Equals("keepalive@openssh.com");
                    if (!s)
                    {
                        p[0] = false;
                        return;
                    }
                }
            }
            // Every other request, including unknown types, is reported as succeeded.
            p[0] = true;
        }
    }
}
