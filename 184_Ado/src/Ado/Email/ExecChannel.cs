/*
 * Runs a remote command over a session channel and feeds it standard input, first from a stream
 * and then from a local file, in chunks of 16384 bytes. OnOpen(connection) may request a pseudo
 * terminal, sends the exec request, then clears the opened flag and the step counter kbm.
 * SendStdin moves kbm through 0 (start), 1 (stream), 2 (file) and 3 (finish). When J is set, each
 * call does one step and OnIdle drives the next; otherwise SendStdin loops until done and rethrows
 * any stored error. Finishing may call WaitForExit, which pumps the connection until the
 * parameterless OnOpen sets the opened flag and reports the exit status.
 */
using System;
using System.IO;
namespace Ado.Email
{
    /// <summary>
    /// Executes a command on the remote host. Data from a stream or from a
    /// local file can be sent to the command as standard input.
    /// </summary>
    internal sealed class ExecChannel : SessionChannelBase
    {
        /// <summary>
        /// Represents the uploaded StdIn file stream, if a local filename was provided to upload.
        /// </summary>
        private FileReaderStream stdinFile = null;
        public ExecChannel(string c) : base(c)
        {
            // Exec channels request no pseudo terminal unless SetPty(true) is called later,
            // because OnOpen checks this flag before sending the terminal request.
            this.SetPty(false);
        }
        /// <summary>
        /// Resets the values of this channel type to their defaults, allowing
        /// this type of channel to be reused.
        /// </summary>
        public override void Reset()
        {
            // The base Reset leaves the pty flag untouched, so it is restored here to the exec
            // default before the shared fields are reset.
            this.SetPty(false);
            base.Reset();
        }
        /// <summary>
        /// Handles an open channel success. It sends the exec request.
        /// </summary>
        /// <param name="c">the connection of the channel</param>
        public override void OnOpen(SshConnection c)
        {
            base.OnOpen(c);
            bool h;
            h = !this.GetPty();
            // The pty request carries the terminal type, width, height, request flag and the
            // terminal modes converted by hy, and it is sent before the exec request.
            if (!h)
            {
                c.I(this, this.GetTerminalType(), this.GetWidth(), this.GetHeight(), this.GetRequestFlag(), ByteArrayUtil.hy(this.GetTerminalModes()));
            }
            c.E(this, "exec", this.GetCommand());
            // Clearing the flag and setting kbm to 0 lets WaitForExit and SendStdin start fresh
            // for this command.
            this.SetOpened(false);
            this.kbm = 0;
        }
        /// <summary>
        /// Initializes the channel with values from another channel.
        /// </summary>
        /// <param name="c"> the source channel </param>
        public override void CopyFrom(ChannelBase c)
        {
            base.CopyFrom(c);
        }
        /// <summary>
        /// Continues sending standard input while the connection is active.
        /// </summary>
        public override void OnIdle()
        {
            bool c;
            // More input is pushed only when J is set and a run has already started; with kbm at 0
            // nothing happens until SendStdin is called.
            c = !this.J || this.kbm == 0;
            if (!c)
            {
                this.SendStdin();
            }
        }
        /// <summary>
        /// Sends the next chunk of standard input from the stream or the local
        /// file and finishes the command when all input was sent.
        /// </summary>
        public string SendStdin()
        {
            int c;
            byte[] h;
            string ac;
            bool ad;
            bool sent;
            do
            {
                try
                {
                    // Once a run has started, an error stored by an earlier step is rethrown so
                    // that the catch below reports it and moves to the finish step.
                    ad = this.kbm == 0 || this.f == null;
                    if (!ad)
                    {
                        throw this.f;
                    }
                    if (this.kbm == 0)
                    {
                        this.f = null;
                        ad = !this.J;
                        if (!ad)
                        {
                            // jwv is taken once per run, passed with each report, and returned to
                            // the caller.
                            this.jwv = this.l.kGa();
                        }
                        this.kbm = 1;
                    }
                    else if (this.kbm == 1 || this.kbm == 2)
                    {
                        sent = false;
                        if (this.kbm == 1)
                        {
                            ad = this.stdinStream == null;
                            if (!ad)
                            {
                                try
                                {
                                    // At most one chunk is sent per pass. For example, a
                                    // 40000-byte stream takes three passes in state 1 (16384,
                                    // 16384 and 7232 bytes), and a fourth pass whose empty read
                                    // moves on to the file.
                                    h = new byte[16384];
                                    c = this.stdinStream.cT(h, 0, h.Length);
                                    if (c > 0)
                                    {
                                        this.w(h, 0, c);
                                        sent = true;
                                    }
                                }
                                catch (IOException p)
                                {
                                    throw new PgpException(305, "Could not send std in to executing command: " + PgpException.I(p));
                                }
                            }
                            // When the stream is absent or its read returns nothing, the same pass
                            // opens the file and falls through to the file block below.
                            if (!sent)
                            {
                                ad = ByteArrayUtil.hz(this.GetStdinName());
                                if (!ad)
                                {
                                    try
                                    {
                                        this.stdinFile = new FileReaderStream(this.GetStdinName());
                                        this.l.Lh("[StdInFile] Start sending \"" + this.stdinName + "\".");
                                        this.bytesSent = 0L;
                                    }
                                    catch (Exception ap)
                                    {
                                        throw new PgpException(305, "An I/O exception has occurred: " + PgpException.I(ap));
                                    }
                                }
                                // State 2 is set even when no file was opened; in that case the
                                // file block finds stdinFile null and finishes at once.
                                this.kbm = 2;
                            }
                        }
                        if (!sent)
                        {
                            ad = this.stdinFile == null;
                            if (!ad)
                            {
                                try
                                {
                                    h = new byte[16384];
                                    c = this.stdinFile.cT(h, 0, h.Length);
                                    if (c > 0)
                                    {
                                        this.w(h, 0, c);
                                        this.bytesSent += c;
                                        this.l.Lh("[StdInFile] " + this.bytesSent + " bytes sent for \"" + this.stdinName + "\".");
                                        sent = true;
                                    }
                                    else
                                    {
                                        this.l.Lh("[StdInFile] Finish sending \"" + this.stdinName + "\".");
                                    }
                                }
                                catch (IOException v)
                                {
                                    throw new PgpException(305, "An I/O exception has occurred: " + PgpException.I(v));
                                }
                                // A read of zero bytes ends the file, which is then closed, with
                                // any close failure ignored, and released.
                                if (!sent)
                                {
                                    try
                                    {
                                        this.stdinFile.ZV();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    this.stdinFile = null;
                                }
                            }
                            if (!sent)
                            {
                                // Clearing the name keeps a later run from sending the same file
                                // again.
                                this.stdinName = "";
                                this.kbm = 3;
                            }
                        }
                    }
                }
                catch (Exception aw)
                {
                    try
                    {
                        // stdinFile can already be null here; the call then fails, and the empty
                        // catch absorbs that failure.
                        this.stdinFile.ZV();
                    }
                    catch (Exception)
                    {
                    }
                    this.stdinFile = null;
                    // Errors that are not PgpException are wrapped, so f always holds a
                    // PgpException whose code and message go to l.H.
                    ad = !(aw is PgpException);
                    if (!ad)
                    {
                        this.f = (PgpException)aw;
                    }
                    else
                    {
                        this.f = new PgpException(aw);
                    }
                    this.l.H(this.jwv, this.f.H(), this.f.w());
                    this.kbm = 3;
                }
                ad = !(this.kbm == 3);
                if (!ad)
                {
                    // After DJ, WaitForExit runs only when DH() is non-null and its Nh() is
                    // positive. kbm then returns to 0 so the channel can run again.
                    this.DJ();
                    ad = this.DH() == null || !(this.DH().Nh() > 0);
                    if (!ad)
                    {
                        this.WaitForExit();
                    }
                    this.kbm = 0;
                    break;
                }
                ad = !this.J;
            }
            while (ad);
            // Without J, the caller sees a failure as the stored exception; with J set, failures
            // are only reported.
            ad = this.J || this.f == null;
            if (!ad)
            {
                throw this.f;
            }
            ac = this.jwv;
            return ac;
        }
        /// <summary>
        /// Waits until the command has finished, then closes the channel.
        /// </summary>
        public void WaitForExit()
        {
            bool h;
            // Ne is called until the parameterless OnOpen sets the flag. If Tc returns false, the
            // connection is gone and waiting stops with error 1001.
            while (!this.IsOpened())
            {
                this.l.Ne();
                h = !this.IsOpened();
                if (!h)
                {
                    break;
                }
                h = this.l.Tc();
                if (!h)
                {
                    throw new PgpException(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }
            try
            {
                // Errors from DE are reported through l.H rather than thrown, so the method still
                // returns normally.
                this.DE();
            }
            catch (PgpException c)
            {
                this.l.H(this.jwv, c.H(), c.w());
            }
        }
        /// <summary>
        /// Marks the channel as open and reports the exit status of the command.
        /// </summary>
        public override void OnOpen()
        {
            // Setting the flag here is what ends the waiting loop in WaitForExit.
            this.SetOpened(true);
            int c;
            string h;
            bool p;
            p = !this.J;
            if (!p)
            {
                // When no error was stored, code 0 and an empty message are reported along with
                // the exit status.
                c = this.f != null ? this.f.H() : 0;
                h = this.f != null ? this.f.w() : "";
                this.l.U(this.jwv, c, h, this.GetExitStatus());
            }
            DictionaryHelper.K(this.M);
            this.A();
        }
    }
}
