/*
 * Runs one remote command on a session channel and feeds it standard input. Attach may send a
 * terminal request, sends the exec request with the stored command line, and sets the state
 * counter errorCount back to 0. GetCommand then uses that counter as a state machine. State 0
 * picks a label, state 1 streams StdinStream and opens any stdin file, state 2 sends the file in
 * blocks, and state 3 closes the channel and waits for the exit. OnReset marks the channel closed
 * and reports the last error and the exit status.
 */
using System;

namespace DataProvider {

  // Command to execute a remote command on a remote host
  internal sealed class ExecChannel : SessionChannel2 {

    // Variables
    private FileReadStream fileStream = null;

    // Constructors

    public ExecChannel (string aa) : base(aa)
    {
      // A command gets no pseudo terminal unless the flag is set again after OnOpened, either by
      // SetPtyRequested(true) or by copying it from a peer in OnPeerChannel.
      this.SetPtyRequested(false);
    }

    // Implementation

    // Clear out settings
    public override void OnOpened ()
    {
      // The flag is cleared here because the base OnOpened does not reset it.
      this.SetPtyRequested(false);
      base.OnOpened();
    }

    // Execute the command.
    public override void Attach (SshSession aa)
    {
      base.Attach(aa);

      // Update the terminal size
      bool ac = !this.IsPtyRequested();
      // The terminal request goes out before the exec request. It uses the type, size, pixel flag
      // and modes stored in SessionChannel2.
      if (!ac) {
        aa.s(this,this.GetTerminalType(),this.GetTerminalWidth(),this.GetTerminalHeight(),this.UsesPixelSize(),StringHelper.rf(this.GetTerminalModes()));
      }

      // Execute the command
      aa.F(this,"exec",this.GetErrorCount());

      // Exit
      this.SetClosed(false);
      // State 0 makes the next GetCommand pass start from the beginning. SetClosed(false) just
      // above clears the flag that IsConnected returns, and WaitForExit polls that flag.
      this.errorCount = 0;
    }

    // Update the command with the options of a given command.
    public override void OnPeerChannel (SessionChannel aa)
    {
      base.OnPeerChannel(aa);
    }

    public override void OnClosed ()
    {
      // GetCommand runs only when connected is set and the state is past 0, so only while a
      // command is in progress.
      bool aa = !this.connected || this.errorCount == 0;
      if (!aa) {
        this.GetCommand();
      }
    }

    // Drive the command channel, sending standard input.
    public string GetCommand ()
    {
      bool ai;
      // When connected is true, each call runs one state and returns. When it is false, the loop
      // keeps stepping until state 3 is reached.
      for(;;) {

        // Catch channel state exceptions.
        try {
          // If a stored error exists while the state is nonzero, it is rethrown here. The catch
          // below then moves to state 3, so the channel still gets closed.
          ai = this.errorCount == 0 || this.lastError == null;
          if (!ai) {
            throw this.lastError;
          }
          switch (this.errorCount) {
            case 0:
              this.lastError = null;

              ai = !this.connected;
              if (!ai) {
                this.Label = this.d.NextChannelKey();
              }

              this.errorCount = 1;
              break;
            case 1:
              // Stream in from a Input Stream
              ai = this.StdinStream == null;
              // Whenever the stream yields data, the block is sent and the state stays at 1, so
              // the next pass reads again. Only a read of 0 or fewer bytes falls through to the
              // file step.
              if (!ai) {
                int aa = 0;
                byte[] ad = new byte[16384];
                try {
                  aa = this.StdinStream.ReadInto(ad,0,ad.Length);
                  if (aa > 0) {
                    this.SendRange(ad,0,aa);
                  }
                } catch (System.IO.IOException ae) {
                  throw new ArchiveException(305,"Could not send std in to executing command: " + ArchiveException.A(ae));
                }
                if (aa > 0) {
                  break;
                }
              }

              ai = StringHelper.yC(this.GetStdinFilePath());
              // If no file is opened here and fileStream is null, the SendFileData call below goes
              // straight to state 3.
              if (!ai) {
                // Stream in from a file on disk
                try {
                  this.fileStream = new FileReadStream(this.GetStdinFilePath());
                  this.d.LogInfo("[StdInFile] Start sending \"" + this.StdinFilePath + "\".");
                  // The counter is reset so that progress logging counts from zero for this file.
                  this.BytesSent = 0L;
                } catch (Exception ag) {
                  throw new ArchiveException(305,"An I/O exception has occurred: " + ArchiveException.A(ag));
                }
              }
              // State 2 is set before the first block is sent, so later passes keep calling
              // SendFileData until it sets state 3.
              this.errorCount = 2;
              this.SendFileData();
              break;
            case 2:
              this.SendFileData();
              break;
            default:
              break;
          }
        } catch (Exception ay) {
          // Closing is attempted even when no file is open. Any exception from the close is
          // ignored, so the error that gets reported is the original one.
          try {
            this.fileStream.CloseStream();
          } catch (Exception) {
          }
          this.fileStream = null;
          // Other exception types are wrapped, so lastError always has a code and text for
          // ReportStatus.
          ai = !(ay is ArchiveException);
          if (!ai) {
            this.lastError = (ArchiveException)ay;
          } else {
            this.lastError = new ArchiveException(ay);
          }

          // Log the exception
          this.d.ReportStatus(this.Label,this.lastError.U(),this.lastError.A());
          this.errorCount = 3;
        }
        ai = !(this.errorCount == 3);
        if (!ai) {
          this.SendClose();
          // WaitForExit runs only when a session exists and its fw() result is positive.
          ai = this.GetSession() == null || !(this.GetSession().fw() > 0);
          if (!ai) {
            this.WaitForExit();
          }
          // State 0 lets the next command start fresh.
          this.errorCount = 0;
          break;
        }
        ai = !this.connected;
        if (!ai) {
          break;
        }
      }
      // Only a caller that is not connected receives the stored error as an exception. When
      // connected, the error reaches the caller through ReportStatus and OnReset instead.
      ai = this.connected || this.lastError == null;
      if (!ai) {
        throw this.lastError;
      }
      string al = this.Label;
      return al;
    }

    // Send the next block of the standard input file.
    private void SendFileData ()
    {
      // Each call sends at most one 16384-byte block and leaves the state at 2. If every read
      // fills the buffer, a 40000-byte file takes three sending calls (16384, 16384, 7232 bytes)
      // and a fourth call that reads 0, closes the file and sets state 3.
      bool ai = this.fileStream == null;
      if (!ai) {
        try {
          int ao = 0;
          byte[] ar = new byte[16384];
          ai = (ao = this.fileStream.ReadInto(ar,0,ar.Length)) <= 0;
          if (!ai) {
            this.SendRange(ar,0,ao);
            this.BytesSent += ao;
            this.d.LogInfo("[StdInFile] " + this.BytesSent + " bytes sent for \"" + this.StdinFilePath + "\".");
            return;
          }
          this.d.LogInfo("[StdInFile] Finish sending \"" + this.StdinFilePath + "\".");
        } catch (System.IO.IOException at) {
          throw new ArchiveException(305,"An I/O exception has occurred: " + ArchiveException.A(at));
        }
        try {
          this.fileStream.CloseStream();
        } catch (Exception) {
        }
        this.fileStream = null;
      }
      // The path is cleared and state 3 is set even when no file was open.
      this.StdinFilePath = "";
      this.errorCount = 3;
    }

    public void WaitForExit ()
    {
      // Polls until the flag that IsConnected returns is set, which OnReset does. Each round calls
      // fy() on d, and a false Sb() ends the wait with error 1001.
      while (!this.IsConnected()) {
        this.d.fy();
        bool aa = !this.IsConnected();
        if (!aa) {
          break;
        }
        aa = this.d.Sb();
        if (!aa) {
          throw new ArchiveException(1001,"Command execution failed: server disconnected before the process exited.");
        }
      }
      // A failure in SendEof is reported rather than thrown, so the wait still ends normally.
      try {
        this.SendEof();
      } catch (ArchiveException ab) {
        this.d.ReportStatus(this.Label,ab.U(),ab.A());
      }
    }

    // Mark the channel closed and report the result.
    public override void OnReset ()
    {
      this.SetClosed(true);
      bool ac = !this.connected;
      if (!ac) {
        // With no stored error, OnRequestComplete receives code 0 and an empty message. IsAttached
        // supplies the exit status that was stored from the exit-status request.
        int aa = this.lastError != null ? this.lastError.U() : 0;
        string ab = this.lastError != null ? this.lastError.A() : "";
        this.d.OnRequestComplete(this.Label,aa,ab,this.IsAttached());
      }
      SystemUtils.PulseAll(this.target);
      ((SessionChannel)this).Detach();
    }
  }
}
