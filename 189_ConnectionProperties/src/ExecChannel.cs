/*
 * Runs a remote command over an "exec" session channel and feeds it standard input. The pty flag
 * is turned off both in the constructor and in OnEstablished. AttachToSession starts "exec" with
 * the stored command and resets the step counter ExitStatus to 0. GetPacketLimit then walks
 * ExitStatus from 0 (take an identifier) through 1 (input stream) and 2 (input file) to 3 (send
 * EOF, wait for the exit, close), sending at most one 16384-byte chunk per pass.
 */
namespace ConnectionProperties {
    internal sealed class ExecChannel : ExecutableChannel {
        private FileInputSource stdInReader = null;

        public ExecChannel(string name) : base(name) {
            this.SetUsePty(false);
        }

        public override void OnEstablished() {
            // The flag is cleared before the base reset, which leaves terminal settings alone, so
            // each new connection stays without a pty.
            this.SetUsePty(false);
            base.OnEstablished();
        }

        public override void AttachToSession(SshSession2 session) {
            base.AttachToSession(session);
            // GetWindowSize returns the pty flag. The arguments are the terminal type, width,
            // height, pixel flag and the modes turned into text.
            if (this.GetWindowSize()) {
                session.OpenTerminal((DataChannel2) this, GetTerminalType(), this.GetPosition(), this.GetTerminalHeight(), this.HasData(), StringUtil.FromBytes(GetRequestedLength()));
            }
            session.StartSubsystem((DataChannel2) this, "exec", GetMaxPacketSize());
            SetEof(false);
            ExitStatus = 0;
        }

        public override void OnSubChannel(SessionChannel source) {
            base.OnSubChannel(source);
        }

        public override void OnCloseRequested() {
            // Only a run already started (ExitStatus not 0) is advanced, one pass per call.
            if (IsOpen && ExitStatus != 0) {
                this.GetPacketLimit();
            }
        }

        /// <summary>Sends the command's standard input, from the input stream and then
        ///  from the input file, and completes the execution once all input is sent.</summary>
        public string GetPacketLimit() {
            // The loop repeats only while IsOpen is false, so such a caller runs the whole
            // sequence in one call. With IsOpen true, each call makes one pass and returns, and it
            // must be called again.
            do {
                try {
                    // A failure stored by an earlier pass is rethrown, so the catch below sends
                    // the run straight to step 3.
                    if (ExitStatus != 0 && LastException != null) {
                        throw LastException;
                    }
                    // Step 0 clears the last failure and, when IsOpen, takes the identifier that
                    // later warnings and the done report carry.
                    if (ExitStatus == 0) {
                        LastException = null;
                        if (IsOpen) {
                            LastMessage = this.Session.NextIdentifier();
                        }
                        ExitStatus = 1;
                    } else if (ExitStatus == 1 || ExitStatus == 2) {
                        bool chunkSent = false;
                        // Step 1 sends one stream chunk per pass. A read of 0 bytes ends the
                        // stream: the named input file, if any, is opened, ExitStatus becomes 2,
                        // and the file branch below runs in this same pass.
                        if (ExitStatus == 1) {
                            if (stdInStream != null) {
                                try {
                                    byte[] buffer = new byte[16384];
                                    int count = stdInStream.Read(buffer, 0, buffer.Length);
                                    if (count > 0) {
                                        this.WriteSegment(buffer, 0, count);
                                        chunkSent = true;
                                    }
                                } catch (System.IO.IOException ex) {
                                    throw new EdiException(305, string.Concat("Could not send std in to executing command: ", EdiException.Describe((System.Exception) ex)));
                                }
                            }
                            if (!chunkSent) {
                                if (!StringUtil.IsNullOrEmpty(IsDelimiterFound())) {
                                    try {
                                        stdInReader = new FileInputSource(IsDelimiterFound());
                                        this.Session.LogInfo(string.Concat("[StdInFile] Start sending \"", stdInFile, "\"."));
                                        bytesSent = 0L;
                                    } catch (System.Exception ex) {
                                        throw new EdiException(305, string.Concat("An I/O exception has occurred: ", EdiException.Describe(ex)));
                                    }
                                }
                                ExitStatus = 2;
                            }
                        }
                        // Step 2 sends one file chunk per pass. At end of file the reader is
                        // closed and dropped, the file name is cleared and step 3 follows.
                        if (!chunkSent) {
                            if (stdInReader != null) {
                                try {
                                    byte[] buffer = new byte[16384];
                                    int count = stdInReader.Read(buffer, 0, buffer.Length);
                                    if (count > 0) {
                                        this.WriteSegment(buffer, 0, count);
                                        bytesSent += count;
                                        this.Session.LogInfo(string.Concat("[StdInFile] ", bytesSent, " bytes sent for \"", stdInFile, "\"."));
                                        chunkSent = true;
                                    } else {
                                        this.Session.LogInfo(string.Concat("[StdInFile] Finish sending \"", stdInFile, "\"."));
                                    }
                                } catch (System.IO.IOException ex) {
                                    throw new EdiException(305, string.Concat("An I/O exception has occurred: ", EdiException.Describe((System.Exception) ex)));
                                }
                                if (!chunkSent) {
                                    try {
                                        stdInReader.Close();
                                    } catch (System.Exception) {
                                    }
                                    stdInReader = null;
                                }
                            }
                            if (!chunkSent) {
                                stdInFile = "";
                                ExitStatus = 3;
                            }
                        }
                    }
                } catch (System.Exception ex) {
                    // On any failure, the reader is closed, the error is stored as an EdiException
                    // and reported as a warning, and the run jumps to step 3, which still sends
                    // EOF.
                    try {
                        stdInReader.Close();
                    } catch (System.Exception) {
                    }
                    stdInReader = null;
                    if (ex is EdiException) {
                        LastException = (EdiException) ex;
                    } else {
                        LastException = new EdiException(ex);
                    }
                    this.Session.ReportWarning(LastMessage, LastException.GetCode(), LastException.GetMessageText());
                    ExitStatus = 3;
                }
                // Step 3 signals end of input and waits for the exit only when the session still
                // has open channels. ExitStatus is then reset to 0 for the next run.
                if (ExitStatus == 3) {
                    SendEof();
                    if (GetSession() != null && GetSession().GetOpenChannelCount() > 0) {
                        this.DrainStatus();
                    }
                    ExitStatus = 0;
                    break;
                }
            } while (!IsOpen);
            if (!IsOpen && LastException != null) {
                throw LastException;
            }
            return LastMessage;
        }

        /// <summary>Waits until the command has exited, then closes the channel.
        ///  Fails if the server disconnects before the process exits.</summary>
        public void DrainStatus() {
            // GetOpen returns the EOF-received flag, which OnEofReceived sets. Events are pumped
            // until that flag is set. A dropped connection ends the wait with error 1001.
            while (!GetOpen()) {
                this.Session.ProcessEvents();
                if (!GetOpen() && !this.Session.IsConnected()) {
                    throw new EdiException(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }
            // A failure to send the close is only reported as a warning, so DrainStatus still
            // returns normally.
            try {
                SendClose();
            } catch (EdiException ex) {
                this.Session.ReportWarning(LastMessage, ex.GetCode(), ex.GetMessageText());
            }
        }

        public override void OnEofReceived() {
            // This override does not call the base method; it sets the flag and signals
            // SessionContext itself. When IsOpen, it first reports the run as done, with the
            // stored failure code (or 0 and an empty message) and the exit code from
            // GetChannelType.
            SetEof(true);
            if (IsOpen) {
                int code = LastException != null ? LastException.GetCode() : 0;
                string message = LastException != null ? LastException.GetMessageText() : "";
                this.Session.ReportOperationDone(LastMessage, code, message, this.GetChannelType());
            }
            CollectionUtil.Signal(SessionContext);
            ((SessionChannel) this).GetRequestedLength();
        }
    }
}
