using System;
using DataProvider;

namespace DataProvider {

  // Shell command implementation class
  internal sealed class ShellChannel : SessionChannel2 {

    // Private variables
    private byte[] userPrompt = EnvironmentInfo.v;   // extra user prompt
    private byte[] userReply = EnvironmentInfo.v;   // extra user response
    private byte[] passwordPrompt = EnvironmentInfo.v;   // extra password prompt
    private byte[] passwordReply = EnvironmentInfo.v;   // extra password response
    private byte[] shellPrompt = EnvironmentInfo.v;   // shell prompt
    private string shellPromptExpression = "";   // shell prompt expression
    private ByteBuffer matchBuffer = new ByteBuffer();   // session output reader
    private EscapeSequenceFilter dataFilter = null;   // channel data filter

    // Constructors

    public ShellChannel (string aa) : base(aa)
    {
    }

    // Handlers
    public void SetPromptPattern (byte[] aa)
    {
      this.userPrompt = aa;
    }
    public void SetPromptReply (byte[] aa)
    {
      this.userReply = aa;
    }
    public void SetExtraPromptPattern (byte[] aa)
    {
      this.passwordPrompt = aa;
    }
    public void SetExtraPromptReply (byte[] aa)
    {
      this.passwordReply = aa;
    }
    public void SetPasswordPattern (byte[] aa)
    {
      this.shellPrompt = aa;
    }
    public void SetPasswordText (string aa)
    {
      this.shellPromptExpression = aa;
    }
    public byte[] GetCommand ()
    {
      return this.userPrompt;
    }
    public byte[] GetPromptReply ()
    {
      return this.userReply;
    }
    public byte[] GetIsDirectory ()
    {
      return this.passwordPrompt;
    }
    public byte[] GetPendingBytes ()
    {
      return this.passwordReply;
    }
    public byte[] GetPasswordPattern ()
    {
      return this.shellPrompt;
    }
    public string GetPasswordText ()
    {
      return this.shellPromptExpression;
    }
    public ByteBuffer GetMatchBuffer ()
    {
      return this.matchBuffer;
    }
    public void SetDataFilter (EscapeSequenceFilter aa)
    {
      this.dataFilter = aa;
    }
    public EscapeSequenceFilter HasBufferedData ()
    {
      return this.dataFilter;
    }

    // Implementation

    // Clear out settings
    public override void OnOpened ()
    {
      // Shell channels always ask for a pseudo terminal, reset to 80x24 characters, before the
      // base clears its own fields.
      base.SetPtyRequested(true);
      base.SetTerminalType("vt100");
      base.SetTerminalWidth(80);
      base.SetTerminalHeight(24);
      base.SetUsesPixelSize(false);
      base.SetTerminalModes(EnvironmentInfo.v);
      this.userPrompt = EnvironmentInfo.v;
      this.userReply = EnvironmentInfo.v;
      this.passwordPrompt = EnvironmentInfo.v;
      this.passwordReply = EnvironmentInfo.v;
      this.shellPrompt = EnvironmentInfo.v;
      this.shellPromptExpression = "";
      this.matchBuffer.ResetCapacity();
      base.OnOpened();
    }

    // Open a shell on the session.
    public override void Attach (SshSession aa)
    {
      base.Attach(aa);

      // Update the terminal size
      bool ac = !base.IsPtyRequested();
      if (!ac) {
        aa.s(this,this.GetTerminalType(),this.GetTerminalWidth(),this.GetTerminalHeight(),this.UsesPixelSize(),StringHelper.rf(this.GetTerminalModes()));
      }

      // Request a shell
      aa.F(this,"shell",(string)null);

      // Capture output until prompt found
      ac = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
      if (!ac) {
        // This waits until the shell prompt is seen; the closed flag here means the prompt
        // arrived.
        while (!this.IsConnected()) {
          this.d.fy();
        }
      }

      // Exit
      this.SetClosed(false);
      this.GetMatchBuffer().ResetCapacity();
      this.errorCount = 0;
    }

    // Update the command with the options of a given command.
    public override void OnPeerChannel (SessionChannel aa)
    {
      this.userPrompt = ((ShellChannel)aa).userPrompt;
      this.userReply = ((ShellChannel)aa).userReply;
      this.passwordPrompt = ((ShellChannel)aa).passwordPrompt;
      this.passwordReply = ((ShellChannel)aa).passwordReply;
      this.shellPrompt = ((ShellChannel)aa).shellPrompt;
      this.shellPromptExpression = ((ShellChannel)aa).shellPromptExpression;
      // The match buffer is not shared with the peer; each channel matches its own data.
      this.matchBuffer = new ByteBuffer();
      this.dataFilter = ((ShellChannel)aa).dataFilter;
      base.OnPeerChannel(aa);
    }

    public override void OnClosed ()
    {
      bool aa = !this.connected;
      if (!aa) {
        this.RunStateMachine();
      }
    }

    // Drive the shell channel through its states.
    public string RunStateMachine ()
    {
      bool ai;
      for(;;) {

        // Catch channel state exception
        try {
          // Process the channel as specified by current state
          switch (this.errorCount) {
            case 0:
              // With no command pending, nothing is sent; when not connected the state passes
              // through 3 so the call returns.
              ai = !StringHelper.yC(this.GetErrorCount());
              if (!ai) {
                if (!this.connected) {
                  this.errorCount = 3;
                }
                break;
              }

              ai = !this.connected;
              if (!ai) {
                this.Label = this.d.NextChannelKey();
              }

              // Send the command
              byte[] aa = StringHelper.rZ(this.GetErrorCount());
              this.lastError = null;
              this.SetClosed(false);
              this.SendRange(aa,0,aa.Length);
              this.errorCount = 2;

              break;
            case 2:
              ai = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
              if (!ai) {
                do {
                  this.d.fy();
                  // When the channel is not connected, waiting continues until the prompt closes
                  // the flag.
                  ai = !this.connected && !this.IsConnected();
                } while (ai);
                ai = !this.IsConnected();
                if (!ai) {
                  this.errorCount = 3;
                }
              } else {
                this.errorCount = 3;
              }
              break;
            case 3:
              break;
          }
        } catch (Exception ab) {
          ai = !(ab is ArchiveException);
          if (!ai) {
            this.lastError = (ArchiveException)ab;
          } else {
            this.lastError = new ArchiveException(ab);
          }

          // Log the exception
          this.d.ReportStatus(this.Label,this.lastError.U(),this.lastError.A());
          // Any failure goes straight to state 3 so the result is still reported.
          this.errorCount = 3;
        }
        ai = !(this.errorCount == 3);
        if (!ai) {
          ai = !this.connected;
          if (!ai) {
            int ac = this.lastError != null ? this.lastError.U() : 0;
            string ae = this.lastError != null ? this.lastError.A() : "";

            // Capture exit status and message
            this.d.OnRequestComplete(this.Label,ac,ae,this.IsAttached());
            // The command is cleared after it is reported, so a later pass does not send it again.
            this.SetCommandLine("");
          }
          this.errorCount = 0;
          break;
        }
        ai = !this.connected;
        if (!ai) {
          break;
        }
      }
      ai = this.connected || this.lastError == null;
      if (!ai) {
        // Errors are thrown only in disconnected mode; connected callers get them through the
        // report.
        throw this.lastError;
      }
      string af = this.Label;
      return af;
    }

    // Pass extended data on to the session.
    public override void OnExtendedData (byte[] aa)
    {
      bool ab = this.d == null;
      if (!ab) {
        this.d.OnDataReceived(this.Label,this,aa);
      }
    }

    // Pass output on and answer any prompts.
    public override void OnData (byte[] aa)
    {
      base.OnData(aa);

      // Check the output for prompts
      bool ab = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
      if (!ab) {
        this.matchBuffer.Append(aa);

        ab = !this.EndsWithPrompt(this.matchBuffer.ToArray(),this.userPrompt);
        if (!ab) {
          // The replies go out with the channel's line ending, and a reply that already ends with
          // it is not given a second one.
          this.Send(this.AppendLineEnding(this.userReply));
        } else {
          ab = !this.EndsWithPrompt(this.matchBuffer.ToArray(),this.passwordPrompt);
          if (!ab) {
            this.Send(this.AppendLineEnding(this.passwordReply));
          } else {
            this.SetClosed(this.EndsWithPrompt(this.matchBuffer.ToArray(),this.shellPrompt) || this.MatchesPromptExpression(this.matchBuffer.ToArray(),this.shellPromptExpression));
          }
        }
        // Only the latest chunk is kept, as in InteractiveShell.
        this.matchBuffer.AssignBytes(aa);
      }
    }

    // Process an incoming datagram on a channel.
    public override void OnData (PacketBuffer aa)
    {
      byte[] ab = aa.ReadBlock();

      // Pass the datagram to the terminal channel event handler.
      bool ac = this.dataFilter == null;
      if (!ac) {
        // Escape-sequence filtering happens before the prompt match, so prompts are matched on the
        // filtered text.
        ab = this.dataFilter.FilterInput(ab);
      }

      OnData(ab);
    }

    // Process an incoming extended data datagram on a channel.
    public override void OnExtended (PacketBuffer aa)
    {
      int ab = aa.ReadInt32();
      bool ac = !(ab == 1);
      if (!ac) {
        byte[] ae = aa.ReadBlock();

        // Pass the datagram to the terminal channel event handler.
        ac = this.dataFilter == null;
        if (!ac) {
          ae = this.dataFilter.FilterInput(ae);
        }

        this.OnExtendedData(ae);
      } else {
        this.d.ReportStatus(this.Label,304,"Unexpected channel extended data type: " + ab + ".");
      }
    }

    // Append an end of line to the given bytes.
    private byte[] AppendLineEnding (byte[] aa)
    {
      string ab = StringHelper.rf(aa);
      bool ae = ab.EndsWith(this.Detach(), StringComparison.Ordinal);
      if (!ae) {
        ab += this.Detach();
      }
      byte[] ac = StringHelper.rZ(ab);
      return ac;
    }

    // Check if read bytes match a given prompt character.
    private bool EndsWithPrompt (byte[] aa,byte[] ab)
    {
      bool ac;
      bool ai = !(ab.Length > 0);
      if (!ai) {
        ac = ByteBuffer.HasSuffix(aa,ab);
        ai = ac;
        if (!ai) {
          // Search for the last non space character
          int ae = aa.Length;
          while (ae > 0 && aa[ae-1] == (byte)32) {
            ae--;
          }

          // Get the last non pace characters
          ai = ae <= 0 || !(ae < aa.Length);
          if (!ai) {
            byte[] af = new byte[ae];
            IoUtil.CopyRange(aa,0,af,0,ae);

            // Check if the last non space character is a match
            ac = ByteBuffer.HasSuffix(af,ab);
          }
        }
        return ac;
      }
      return false;
    }

    // Check if read bytes match a given prompt expression
    private bool MatchesPromptExpression (byte[] aa,string ab)
    {
      bool ai = !(ab != null && ab.Length > 0);
      if (!ai) {
        PatternMatcher ac = new PatternMatcher(ab,2);
        bool ae = ac.IsMatch(StringHelper.rf(aa));
        return ae;
      }
      return false;
    }
  }
}
