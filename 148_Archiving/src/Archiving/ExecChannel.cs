/*
 * Runs one remote command over an SSH session channel and feeds it standard input. OpenChannel
 * optionally requests a pty, sends an "exec" request with the pending command line and resets the
 * step state. RunCommand then advances a small state machine: it streams input first from
 * stdInStream and then from a file, in chunks of up to 16384 bytes, sends EOF and, when there are
 * subscribers, waits for the channel to close. In synchronous mode RunCommand loops to completion
 * and rethrows the stored error; in asynchronous mode each call takes one step, and outcomes reach
 * the session through ReportStatus and NotifyRemoved.
 */
namespace Archiving {
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    
    internal sealed class ExecChannel : SessionChannel {
        
        /// <summary>
        /// Reader for the file named by the stdin path. It is opened once the stream source is
        /// absent or drained, and closed and set to null when it is drained or a step fails.
        /// </summary>
        private FileReader stdInFile = null;
        
        public ExecChannel(string a) : 
                base(a) {
            // Exec channels start without a pty, overriding the SessionChannel default of true.
            this.SetPtyEnabled(false);
        }
        
        public override void ResetChannel() {
            // The pty flag is cleared here because SessionChannel.ResetChannel resets only per-run
            // state and leaves terminal settings alone.
            this.SetPtyEnabled(false);
            base.ResetChannel();
        }
        
        public override void OpenChannel(SessionController a) {
            base.OpenChannel(a);
            // Here GetTerminalHeight and IsRequestReply are the inherited int and bool getters,
            // and the pty request is sent before the exec request.
            if (this.IsPtyEnabled()) {
                a.RequestPty(this, this.GetTerminalType(), this.GetTerminalWidth(), this.GetTerminalHeight(), this.IsRequestReply(), ByteConverter.ToText(this.GetModes()));
            }
            a.SendChannelRequest(this, "exec", this.GetPendingLine());
            // The closed flag is cleared so WaitForExit waits for this run instead of ending at
            // once on a flag left by an earlier one. State 0 makes the next RunCommand start
            // fresh.
            this.SetClosed(false);
            this.state = 0;
        }
        
        public override void CopyFrom(SshChannel a) {
            base.CopyFrom(a);
        }
        
        /// <summary>
        /// Only runs already started by an explicit RunCommand call are advanced, since state 0
        /// means no run is in progress.
        /// </summary>
        public override void RunIfNeeded() {
            if ((this.isAsync && (this.state != 0))) {
                this.RunCommand();
            }
        }
        
        /// <summary>
        /// State 0 clears the error and, in async mode, takes a new request id; state 1 sends one
        /// chunk from stdInStream; state 2 sends one chunk from the stdin file; state 3 sends EOF,
        /// waits for exit and returns to 0. For example, a 40000-byte stream goes out as 16384,
        /// 16384 and 7232 bytes. A read of 0 then moves the run to state 2, and with no file the
        /// next check moves it to state 3.
        /// </summary>
        public string RunCommand() {
            do {
                try {
                    if (((this.state != 0) 
                                && (this.lastError != null))) {
                        throw this.lastError;
                    }
                    switch (this.state) {
                        case 0:
                            {
                                this.lastError = null;
                                if (this.isAsync) {
                                    this.channelId = this.session.NextRequestId();
                                }
                                this.state = 1;
                                break;
                            }
                        case 1:
                        case 2:
                            {
                                bool chunkSent = false;
                                // Only state 1 reads the stream. A chunk sent here keeps the state
                                // at 1, so the next pass reads the stream again.
                                if ((this.state == 1)) {
                                    if ((this.stdInStream != null)) {
                                        try {
                                            int a = 0;
                                            byte[] o = new byte[0x4000];
                                            // A read of 0 or less means the stream is drained, and
                                            // the file source is tried next.
                                            if ((0 < (a = this.stdInStream.Read(o, 0, o.Length)))) {
                                                this.Send(o, 0, a);
                                                chunkSent = true;
                                            }
                                        }
                                        catch (System.IO.IOException u) {
                                            throw new ProtocolException(305, ("Could not send std in to executing command: " + ProtocolException.GetMessage(u)));
                                        }
                                    }
                                    // When the stream is absent or drained, the file is opened if
                                    // a path is set and the byte count restarts at 0. The state
                                    // moves to 2 whether or not a file was opened.
                                    if (!chunkSent) {
                                        if (!ByteConverter.IsNullOrEmpty(this.GetStdInPath())) {
                                            try {
                                                this.stdInFile = new FileReader(this.GetStdInPath());
                                                this.session.LogInfo(("[StdInFile] Start sending \"" 
                                                                + (this.stdInPath + "\".")));
                                                this.bytesSent = 0;
                                            }
                                            catch (System.Exception v) {
                                                throw new ProtocolException(305, ("An I/O exception has occurred: " + ProtocolException.GetMessage(v)));
                                            }
                                        }
                                        this.state = 2;
                                    }
                                }
                                // This is also reached in the same pass right after the move to
                                // state 2, so a drained stream flows straight into the first file
                                // chunk.
                                if (!chunkSent) {
                                    if ((this.stdInFile != null)) {
                                        try {
                                            int a = 0;
                                            byte[] o = new byte[0x4000];
                                            if ((0 < (a = this.stdInFile.Read(o, 0, o.Length)))) {
                                                this.Send(o, 0, a);
                                                // bytesSent counts only file bytes, and the running
                                                // total is logged after each chunk.
                                                this.bytesSent = (this.bytesSent + a);
                                                this.session.LogInfo(("[StdInFile] " + (this.bytesSent + (" bytes sent for \"" 
                                                                + (this.stdInPath + "\".")))));
                                                chunkSent = true;
                                            }
                                            else {
                                                this.session.LogInfo(("[StdInFile] Finish sending \"" 
                                                                + (this.stdInPath + "\".")));
                                            }
                                        }
                                        catch (System.IO.IOException ac) {
                                            throw new ProtocolException(305, ("An I/O exception has occurred: " + ProtocolException.GetMessage(ac)));
                                        }
                                        // A drained file is closed and its reader dropped; any
                                        // error from Close is ignored.
                                        if (!chunkSent) {
                                            try {
                                                this.stdInFile.Close();
                                            }
                                            catch (System.Exception) {
                                            }
                                            this.stdInFile = null;
                                        }
                                    }
                                    // When neither source yields a chunk, the path is cleared so a
                                    // later run does not resend the file, and the run ends.
                                    if (!chunkSent) {
                                        this.stdInPath = "";
                                        this.state = 3;
                                    }
                                }
                                break;
                            }
                    }
                }
                catch (System.Exception bf) {
                    // The close is wrapped so that a null or failing reader cannot replace the
                    // error being handled.
                    try {
                        this.stdInFile.Close();
                    }
                    catch (System.Exception) {
                    }
                    this.stdInFile = null;
                    // Non-protocol exceptions are wrapped so that lastError always carries a code
                    // and a description for ReportStatus.
                    if ((bf is ProtocolException)) {
                        this.lastError = ((ProtocolException)(bf));
                    }
                    else {
                        this.lastError = new ProtocolException(bf);
                    }
                    this.session.ReportStatus(this.channelId, this.lastError.GetCode(), this.lastError.GetDescription());
                    this.state = 3;
                }
                // This block sits outside the try, so an exception from SendEof or WaitForExit
                // reaches the caller directly instead of being stored in lastError.
                if ((this.state == 3)) {
                    this.SendEof();
                    // The method waits for exit only when there are subscribers; otherwise it
                    // returns right after EOF.
                    if (((this.GetSubscribers() != null) 
                                && (this.GetSubscribers().Count() > 0))) {
                        this.WaitForExit();
                    }
                    this.state = 0;
                    break;
                }
            }
            while (!this.isAsync);
            // Only synchronous callers get the error thrown; async callers learn of it through
            // ReportStatus and Finish.
            if (!this.isAsync) {
                if (this.lastError != null) {
                    throw this.lastError;
                }
            }
            // In async mode this is the id taken in state 0; in sync mode it is whatever channelId
            // already holds.
            string ag = this.channelId;
            return ag;
        }
        
        /// <summary>
        /// Pumps session events until the channel is marked closed, and checks again after each
        /// pump so that a close during ProcessEvents ends the loop before the connection test. A
        /// dropped connection throws code 1001. Errors from CloseChannel are only reported, not
        /// thrown.
        /// </summary>
        public void WaitForExit() {
            while (!this.IsClosed()) {
                this.session.ProcessEvents();
                if (this.IsClosed()) {
                    break;
                }
                if (!this.session.IsConnected()) {
                    throw new ProtocolException(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }
            try {
                this.CloseChannel();
            }
            catch (ProtocolException a) {
                this.session.ReportStatus(this.channelId, a.GetCode(), a.GetDescription());
            }
        }
        
        /// <summary>
        /// Async channels report the outcome before pending items are cleared and resources
        /// released: the error code and description, or 0 and an empty string when there was no
        /// error, plus the exit code.
        /// </summary>
        public override void Finish() {
            this.SetClosed(true);
            if (this.isAsync) {
                int a = ((this.lastError != null) ? this.lastError.GetCode() : 0);
                string o = ((this.lastError != null) ? this.lastError.GetDescription() : "");
                this.session.NotifyRemoved(this.channelId, a, o, this.GetExitCode());
            }
            DictionaryHelper.Clear(this.pendingItems);
            this.ReleaseResources();
        }
    }
}
