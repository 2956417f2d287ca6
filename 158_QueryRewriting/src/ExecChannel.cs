/*
 * Runs a remote command over an SSH exec channel and feeds it standard input through a small state
 * machine kept in ExitStatus. InitializeSession may send a pty request, then sends the exec
 * request carrying the pending input text, and resets the state to 0. GetArgument moves from state
 * 0 (clear the error, record UserName) through states 1 and 2 (send stdinSource chunks, then
 * chunks of the file named by command) to state 3 (send EOF, wait for the channel to end, close).
 * When Authenticated is false, one call runs the whole sequence and throws any LastError. When
 * Authenticated is true, each call does one step, and OnEstablished drives the steps.
 * OnDisconnected sets the started flag that IsConnected waits on.
 */
using System;
using System.IO;
namespace QueryRewriting
{
    internal sealed class ExecChannel : SshChannel2
    {
        /// <summary>
        /// Open only while the command file is being sent in state 2; it is set back to default
        /// once the file is used up or a step fails.
        /// </summary>
        private FileReaderStream stdinFile = default;
        /// <summary>
        /// Exec channels start with the pty flag off, while the base class starts with it on.
        /// </summary>
        public ExecChannel(string name) : base(name)
        {
            SetWantReply(false);
        }
        /// <summary>
        /// The base OnClosed leaves the pty flag alone, so it is switched off again here before the
        /// base resets the run state.
        /// </summary>
        public override void OnClosed()
        {
            SetWantReply(false);
            base.OnClosed();
        }
        public override void InitializeSession(ChannelManager manager)
        {
            base.InitializeSession(manager);
            // GetRequestedBytes returns the pty flag. The pty request carries the terminal type,
            // width, height, extended-mode flag and terminal modes as text. base.GetArgument is
            // needed here because this class declares its own GetArgument, which returns a string
            // and runs the command.
            if (GetRequestedBytes())
            {
                manager.M(this, HasData(), GetBufferedCount(), ReadBuffered(), GetChannelType(), StringHelper.qu(base.GetArgument()));
            }
            // The exec request is sent after any pty request and carries the pending input that
            // GetFlushThreshold returns.
            manager.N(this, "exec", GetFlushThreshold());
            // Clearing started lets IsConnected wait for a later disconnect, and state 0 makes the
            // next GetArgument call begin a new run.
            SetStarted(false);
            ExitStatus = 0;
        }
        public override void OnChildClosed(SshSession other)
        {
            base.OnChildClosed(other);
        }
        public override void OnEstablished()
        {
            // Only continues a run already under way; state 0 is left for an explicit GetArgument
            // call.
            if (Authenticated && ExitStatus != 0)
            {
                GetArgument();
            }
        }
        /// <summary>
        /// Advances the exec state machine and returns UserName. When not Authenticated it loops
        /// until state 3 has been handled, then throws LastError if one was recorded.
        /// </summary>
        public string GetArgument()
        {
            int count = default;
            byte[] chunk = default;
            Exception error = default;
            bool chunkSent = default;
            string result = default;
            do
            {
                try
                {
                    // A LastError present once a run is past state 0 is rethrown, so the catch
                    // below ends the run through state 3.
                    if (ExitStatus != 0 && LastError != default)
                    {
                        throw LastError;
                    }
                    switch (ExitStatus)
                    {
                        case 0:
                            LastError = default;
                            if (Authenticated)
                            {
                                // In Authenticated mode, the value from kyv.Vgl() becomes
                                // UserName, which is passed to the kyv reports and returned.
                                UserName = kyv.Vgl();
                            }
                            ExitStatus = 1;
                            break;
                        case 1:
                        case 2:
                            // Reset on each pass so that a pass which sends a chunk can stop early
                            // and resume in the same state on the next call.
                            chunkSent = false;
                            if (ExitStatus == 1)
                            {
                                // stdinSource is drained first, at most 16384 bytes per pass. The
                                // state stays 1 until a read returns 0 or less.
                                if (stdinSource != default)
                                {
                                    try
                                    {
                                        count = 0;
                                        chunk = new byte[16384];
                                        if ((count = stdinSource.pU(chunk, 0, chunk.Length)) > 0)
                                        {
                                            SendData(chunk, 0, count);
                                            chunkSent = true;
                                        }
                                    }
                                    catch (IOException ex)
                                    {
                                        throw new As4Exception(305, "Could not send std in to executing command: " + As4Exception.t(ex));
                                    }
                                }
                                if (chunkSent)
                                {
                                    break;
                                }
                                // IsTerminatorFound returns command. A non-empty value is opened
                                // as a FileReaderStream whose contents follow as more input, and
                                // bytesSent counts from zero.
                                if (!StringHelper.qE(IsTerminatorFound()))
                                {
                                    try
                                    {
                                        stdinFile = new FileReaderStream(IsTerminatorFound());
                                        kyv.Lc("[StdInFile] Start sending \"" + command + "\".");
                                        bytesSent = 0L;
                                    }
                                    catch (Exception ex)
                                    {
                                        error = ex;
                                        throw new As4Exception(305, "An I/O exception has occurred: " + As4Exception.t(error));
                                    }
                                }
                                // State 2 is set only after the source is used up, so the file is
                                // opened once even though the method is entered repeatedly.
                                ExitStatus = 2;
                            }
                            // Sends one chunk per pass and logs the running total. For example, a
                            // 40000-byte file read in full buffers goes out as 16384, 16384 and
                            // 7232 bytes, and then a read of 0 ends it.
                            if (stdinFile != default)
                            {
                                try
                                {
                                    count = 0;
                                    chunk = new byte[16384];
                                    if ((count = stdinFile.pU(chunk, 0, chunk.Length)) > 0)
                                    {
                                        SendData(chunk, 0, count);
                                        bytesSent += count;
                                        kyv.Lc("[StdInFile] " + bytesSent + " bytes sent for \"" + command + "\".");
                                        chunkSent = true;
                                    }
                                    else
                                    {
                                        kyv.Lc("[StdInFile] Finish sending \"" + command + "\".");
                                    }
                                }
                                catch (IOException ex)
                                {
                                    throw new As4Exception(305, "An I/O exception has occurred: " + As4Exception.t(ex));
                                }
                                if (chunkSent)
                                {
                                    break;
                                }
                                // A failure while closing the file is kept in error, not rethrown,
                                // and the run still moves on to state 3.
                                try
                                {
                                    stdinFile.VKd();
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                }
                                stdinFile = default;
                            }
                            // command is emptied so that a later run does not open the same file
                            // again.
                            command = "";
                            ExitStatus = 3;
                            break;
                        case 3:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure closes the file if one is open, wraps errors that are not
                    // As4Exception, reports them through kyv.j and jumps to state 3, so EOF and
                    // close still happen.
                    error = ex;
                    try
                    {
                        stdinFile.VKd();
                    }
                    catch (Exception)
                    {
                    }
                    stdinFile = default;
                    if (error is As4Exception)
                    {
                        LastError = (As4Exception)error;
                    }
                    else
                    {
                        LastError = new As4Exception(error);
                    }
                    kyv.j(UserName, LastError.N(), LastError.t());
                    ExitStatus = 3;
                }
                // State 3 finishes in the same pass: EOF, then a wait for the channel to end if
                // GetConnection().XZ() is above zero, then back to state 0.
                if (ExitStatus == 3)
                {
                    SendEof();
                    if (GetConnection() != default && GetConnection().XZ() > 0)
                    {
                        IsConnected();
                    }
                    ExitStatus = 0;
                    break;
                }
            } while (!Authenticated);
            // Only the blocking mode surfaces errors as exceptions; in Authenticated mode they
            // reach callers through kyv.j and LastError.
            if (!Authenticated && LastError != default)
            {
                throw LastError;
            }
            result = UserName;
            return result;
        }
        /// <summary>
        /// Pumps kyv.HO() until started is set, which OnDisconnected does, and throws 1001 if
        /// kyv.Hm() returns false first. A failing SendClose is reported through kyv.j instead of
        /// thrown.
        /// </summary>
        public void IsConnected()
        {
            while (!GetPosition())
            {
                kyv.HO();
                if (GetPosition())
                {
                    break;
                }
                if (!kyv.Hm())
                {
                    throw new As4Exception(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }
            try
            {
                SendClose();
            }
            catch (As4Exception ex)
            {
                kyv.j(UserName, ex.N(), ex.t());
            }
        }
        public override void OnDisconnected()
        {
            // Setting started first releases any wait in IsConnected. The error code and message
            // fall back to 0 and empty text when there is no LastError, and GetPending supplies
            // the exit code stored from exit-status.
            SetStarted(true);
            if (Authenticated)
            {
                int errorCode = default;
                string errorMessage = default;
                errorCode = LastError != default ? LastError.N() : 0;
                errorMessage = LastError != default ? LastError.t() : "";
                kyv.t(UserName, errorCode, errorMessage, GetPending());
            }
            DictionaryHelper.i(SessionData);
            Reset();
        }
    }
}
