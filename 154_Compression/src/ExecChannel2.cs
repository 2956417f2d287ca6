/*
 * Runs one command on an SSH "session" channel through an "exec" request and sends stdin, first
 * from StdInStream and then from the file named by StdInText. When ekx is positive it also blocks
 * until the base class marks the channel closed. Output, errors and status go to an IChannelEvents
 * handler, taken from the owner or from SetHandler. The lock on ekt and the fields Channel,
 * ChannelClosed and PendingCommand are shared with TerminalChannelBase. Terminal allocation and
 * disconnect-on-close are off by default, unlike in the base class.
 */
namespace Compression {
  using System;

  sealed class ExecChannel2 : TerminalChannelBase {
    /// <summary>
    /// While null, the Notify* and Write* overrides below drop their events without error.
    /// </summary>
    private IChannelEvents handler = null;

    public ExecChannel2(Object owner, Object config) : base(owner, config) {
      if (owner is IChannelEvents) {
        this.handler = (IChannelEvents) owner;
      }
      P(true);
      X(true);
      // The base constructor's ResetState has already set this to true, so it must be turned off
      // again here for OnChannelClose not to call qRF.
      this.DisconnectOnChannelClose = false;
      this.UseTerminal = false;
    }

    public override void ResetChannel() {
      base.ResetChannel();
      // base.ResetChannel runs ResetState, which sets DisconnectOnChannelClose back to true, so it
      // is turned off again afterwards.
      this.DisconnectOnChannelClose = false;
    }

    public override void SetHandler(Object value) {
      // A value that is not IChannelEvents leaves the earlier handler in place but is still passed
      // to the base class.
      if (value is IChannelEvents) {
        this.handler = (IChannelEvents) value;
      }
      base.SetHandler(value);
    }

    public override void ClearHandler() {
      this.handler = null;
      base.ClearHandler();
    }

    protected internal override String HandleRequest(ConfigReader request) {
      if (request.a("CommandHasExited")) {
        // String.Concat of a bool yields "True" or "False".
        return String.Concat(this.ChannelClosed);
      } else if (request.a("CloseStdIn")) {
        try {
          this.WaitForExit();
        } finally {
          // HA runs in the finally block, so it is still called when WaitForExit throws.
          this.HA();
        }
      } else {
        return base.HandleRequest(request);
      }
      return "";
    }

    public override void ExecuteCommand(String command) {
      lock (this.ekt) {
        // This is taken before any state changes, so the finally block knows whether HR(false) is
        // needed. It is true only when tS() is false on entry and ekx is positive.
        Boolean restoreState = !this.tS() && this.ekx > 0;
        // A null or empty command does nothing inside the lock.
        if (command != null && command.Length > 0) {
          try {
            try {
              this.ClearPendingCommand();
              // The end-of-line is appended once: with "\n", "ls" becomes "ls\n" and "ls\n" stays
              // as it is. An empty CommandEol always matches, so nothing is appended.
              if (!command.EndsWith(this.GetCommandEol(), StringComparison.Ordinal)) {
                command = command + this.GetCommandEol();
              }
              this.PendingCommand = command;
              if (!this.tS()) {
                this.HR(true);
              }
              // There is no timeout here, so this spins for as long as tS() stays false.
              while (!this.tS()) {
                this.tI();
              }
              if (this.ekx == 0) {
                this.HA();
              }
              // OnStdOut, OnStdErr and OnChannelClose in the base class act only on events for
              // this exact Channel.
              this.Channel = this.ml("session");
              if (this.UseTerminal) {
                this.w(this.Channel, this.TerminalType, this.TerminalWidth, this.TerminalHeight, this.TerminalUsePixel, ArrayUtilities.iO(this.TerminalModes));
              }
              this.o(this.Channel, "exec", this.PendingCommand);
              this.SendStdIn();
              // Stdin order is StdInStream first, then the file named by StdInText.
              if (!ArrayUtilities.iV(this.StdInText)) {
                this.SendStdInFile(this.StdInText);
              }
              this.Channel.Tb();
              // With ekx at zero the method returns while the command may still be running.
              if (this.ekx > 0) {
                this.WaitForExit();
              }
            } catch (System.Exception e) {
              String msg = "Error executing command: " + PgpException.o(e);
              if (e is PgpException) {
                // A PgpException whose y() is 301 keeps its own message without the prefix. All
                // failures are rethrown through SE as code 1033.
                if (((PgpException) e).y() == 301) {
                  msg = PgpException.o(e);
                }
              }
              this.SE(new PgpException(e, 1033, msg));
            }
          } finally {
            if (restoreState) {
              this.HR(false);
            }
            if (this.ekx > 0) {
              this.HA();
            }
            this.l();
          }
        }
      }
    }

    /// <summary>
    /// Loops until OnChannelClose sets ChannelClosed. If that has not happened after tI returns and
    /// tS() is false, it throws code 1001. Once closed, it closes Channel; a PgpException from that
    /// is reported through NotifyError rather than thrown. Channel is null afterwards in every
    /// case.
    /// </summary>
    private void WaitForExit() {
      lock (this.ekt) {
        while (!this.ChannelClosed) {
          this.tI();
          if (!this.ChannelClosed) {
            if (this.tS() == false) {
              this.Channel = null;
              String msg = "Command execution failed: server disconnected before the process exited.";
              throw new PgpException(1001, msg);
            }
          }
        }

        try {
          if (this.Channel != null) {
            this.Channel.Tc();
          }
        } catch (PgpException ex) {
          this.NotifyError(ex.y(), ex.o());
        } finally {
          this.Channel = null;
        }
      }
    }

    /// <summary>
    /// This and the four forwarders below do nothing when no handler is set.
    /// </summary>
    public override void NotifyFailure(Int32 code, String message) {
      if (this.handler != null) {
        this.handler.dK(code, message);
      }
    }

    public override void NotifySuccess(Int32 code, String message) {
      if (this.handler != null) {
        this.handler.dV(code, message);
      }
    }

    public override void NotifyError(Int32 code, String message) {
      if (this.handler != null) {
        this.handler.dI(code, message);
      }
    }

    public override void WriteStdErr(Byte[] data) {
      if (this.handler != null) {
        this.handler.qRH(data);
      }
    }

    public override void WriteStdOut(Byte[] data) {
      if (this.handler != null) {
        this.handler.qRt(data);
      }
    }
  }
}
