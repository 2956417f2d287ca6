using System;
using DataProvider;

namespace DataProvider {

  // Shell command implementation class
  internal sealed class InteractiveShell : TerminalSessionBase {

    // Private variables
    private byte[] shellPrompt = ByteConstants.DefaultKey;   // shell prompt
    private byte[] extraUserPrompt = ByteConstants.DefaultKey;   // extra user prompt
    private byte[] extraUser = ByteConstants.DefaultKey;   // extra user response
    private byte[] extraPasswordPrompt = ByteConstants.DefaultKey;   // extra password prompt
    private byte[] extraPassword = ByteConstants.DefaultKey;   // extra password response
    private string shellPromptExpression = "";     // shell prompt expression
    private ByteBuffer outputBuffer = new ByteBuffer();   // session output reader
    private IShellHandler handler = null;   // terminal output consumer

    // Constructors

    public InteractiveShell(object aa,object ab) : base(aa,ab) {
      // The first constructor argument doubles as the output consumer only when it implements
      // IShellHandler; otherwise output and errors are dropped.
      bool ac = !(aa is IShellHandler);
      if (!ac) {
        this.handler = (IShellHandler)aa;
      }
      InitializeDefaults();
    }

    // Private methods

    private void InitializeDefaults ()
    {
      // Every setting goes back to its empty default here, so both the constructor and a
      // connection reset leave no prompt or reply from an earlier session behind.
      this.shellPrompt = ByteConstants.DefaultKey;
      this.UseTerminal = true;
      this.TerminalType = "vt100";
      this.extraUserPrompt = ByteConstants.DefaultKey;
      this.extraUser = ByteConstants.DefaultKey;
      this.extraPasswordPrompt = ByteConstants.DefaultKey;
      this.extraPassword = ByteConstants.DefaultKey;
      this.shellPromptExpression = "";
      // A fresh buffer drops any output captured before the reset, so an old tail cannot complete
      // a prompt match in the new session.
      this.outputBuffer = new ByteBuffer();
    }

    // Implementation

    // Take over the output consumer if one is given.
    public override void AttachHandlers (object aa)
    {
      bool ab = !(aa is IShellHandler);
      if (!ab) {
        this.handler = (IShellHandler)aa;
      }
      base.AttachHandlers(aa);
    }

    public override void DetachHandlers ()
    {
      this.handler = null;
      base.DetachHandlers();
    }

    public override void OnConnectionReset ()
    {
      // The base reset runs first and the defaults are reapplied afterwards, so base state cannot
      // overwrite them.
      base.OnConnectionReset();
      InitializeDefaults();
    }

    protected internal override string ApplyConfigOption (ConfigEntry aa)
    {
      // For each recognised key a bare key returns the current value and a key with a value stores
      // it; the code never does both.
      bool ac = !aa.KeyIs("ShellPrompt");
      if (!ac) {
        ac = !aa.IsBareKey();
        if (!ac) {
          return StringHelper.rf(this.shellPrompt);
        }
        this.shellPrompt = StringHelper.rZ(aa.GetValue());
      } else {
        ac = !aa.KeyIs("ShellPromptExpression");
        if (!ac) {
          ac = !aa.IsBareKey();
          if (!ac) {
            return this.shellPromptExpression;
          }
          this.shellPromptExpression = aa.GetValue();
        } else {
          ac = !aa.KeyIs("ExtraUserPrompt");
          if (!ac) {
            ac = !aa.IsBareKey();
            if (!ac) {
              return StringHelper.rf(this.extraUserPrompt);
            }
            this.extraUserPrompt = StringHelper.rZ(aa.GetValue());
          } else {
            ac = !aa.KeyIs("ExtraUser");
            if (!ac) {
              ac = !aa.IsBareKey();
              if (!ac) {
                return StringHelper.rf(this.extraUser);
              }
              this.extraUser = StringHelper.rZ(aa.GetValue());
            } else {
              ac = !aa.KeyIs("ExtraPasswordPrompt");
              if (!ac) {
                ac = !aa.IsBareKey();
                if (!ac) {
                  return StringHelper.rf(this.extraPasswordPrompt);
                }
                this.extraPasswordPrompt = StringHelper.rZ(aa.GetValue());
              } else {
                ac = !aa.KeyIs("ExtraPassword");
                if(!ac) {
                  ac = !aa.IsBareKey();
                  if (!ac) {
                    return StringHelper.rf(this.extraPassword);
                  }
                  this.extraPassword = StringHelper.rZ(aa.GetValue());
                } else {
                  // UpdateTerminalSize takes no value and only acts when a terminal is in use;
                  // with a value it falls through to the later keys.
                  ac = !aa.KeyIs("UpdateTerminalSize") || !aa.IsBareKey();
                  if (!ac) {
                    ac = !this.UseTerminal;
                    if (!ac) {
                      this.C(this.Channel,this.TerminalWidth,this.TerminalHeight,this.TerminalUsePixel);
                    }
                  } else {
                    ac = !aa.KeyIs("StripANSI");
                    if (!ac) {
                      ac = !aa.IsBareKey();
                      if (!ac) {
                        // StripANSI reads back as the literal text "True" or "False".
                        return (this.GetCompressionList() ? "True" : "False");
                      }
                      this.SetFilterEnabled(aa.GetBoolean());
                    } else {
                      // Keys not handled here go to the base class, which may return a value of
                      // its own.
                      return base.ApplyConfigOption(aa);
                    }
                  }
                }
              }
            }
          }
        }
      }
      // A key that was stored or acted on returns an empty string.
      return "";
    }

    // Open an interactive shell and wait for the prompt
    protected internal override void ResetTransportState ()
    {
      // Let other threads finish first
      lock(((ByteConstants)this).P) {
        try {
          // The base reset must finish before the session channel is opened, because the open uses
          // the state it leaves.
          base.ResetTransportState();

          // Establish an interactive shell session
          this.Channel = this.OpenChannel("session");

          // Update the terminal size
          bool ac = !this.UseTerminal;
          if (!ac) {
            // The terminal request has to come before the shell request, since the shell takes its
            // terminal settings when it starts.
            this.s(this.Channel, this.GetKeyExchangeList(), this.TerminalWidth, this.TerminalHeight, this.TerminalUsePixel, StringHelper.rf(this.EncodedTerminalModes));
          }

          // Request a shell
          this.F(this.Channel, "shell", (string)null);

          // Capture output until prompt found
          ac = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
          if (!ac) {
            while (!this.CommandFinished) {
              this.fy();
            }
          }
        } finally {
          // This runs on both success and exception, so it is reached even when the prompt wait
          // throws.
          this.fV();
        }
      }
    }

    // Write a line to the session channel.
    public override void ExecuteCommand (string aa)
    {
      lock (((ByteConstants)this).P) {
        try {

          // Get ready to write
          bool ac = aa == null || !(aa.Length > 0);
          if (!ac) {
            ac = this.Sb();
            if (!ac) {
              this.n(this.GetRemoteIdentity(), this.GetSocketTimeout());
            }
            // Output from the previous command is dropped so that its trailing prompt does not end
            // this command straight away.
            this.outputBuffer.ResetCapacity();
            this.GetSignatureList();

            // Write the line to the remote host
            ac = aa.EndsWith(this.GetHostKeyList(), StringComparison.Ordinal);
            // The line ending is appended only when it is missing; for example, "ls" becomes "ls"
            // plus the ending, and a command that already has it is sent unchanged.
            if (!ac) {
              aa = aa + this.GetHostKeyList();
            }
            this.Command = aa;
            this.Channel.Send(StringHelper.rZ(this.Command));

            // Capture output until prompt found
            ac = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
            if (!ac) {
              while (!this.CommandFinished) {
                this.fy();
              }
            }
          }
        } finally {
          this.fV();
        }
      }
    }

    // Pass a session error on to the output consumer.
    public override void OnSessionError (int aa,string ab)
    {
      bool ac = this.handler == null;
      if (!ac) {
        this.handler.OR(aa,ab);
      }
    }

    // Pass a session close on to the output consumer.
    public override void OnSessionClosed (int aa,string ab)
    {
      bool ac = this.handler == null;
      if (!ac) {
        this.handler.OV(aa,ab);
      }
    }

    // Pass an encountered error on to the output consumer.
    public override void OnError (int aa,string ab)
    {
      bool ac = this.handler == null;
      if (!ac) {
        this.handler.Ow(aa,ab);
      }
    }

    // Dump out the standard error.
    public override void OnStdErrData (byte[] aa)
    {
      bool ab = this.handler == null;
      if (!ab) {
        this.handler.bXP(aa);
      }
    }

    // Handle the command's stdout channel.
    public override void OnStdOutData (byte[] aa)
    {
      // The consumer gets the raw output before any prompt checks, so it sees every byte,
      // including prompts that get answered.
      bool ab = this.handler == null;
      if (!ab) {
        this.handler.bXc(aa);
      }

      // Check the output for prompts
      ab = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
      if (!ab) {
        this.outputBuffer.Append(aa);

        // Login prompts are checked before the shell prompt, so an extra user or password request
        // is answered and does not count as the end of the command.
        ab = !this.EndsWithPrompt(this.outputBuffer.ToArray(),this.extraUserPrompt);
        if (!ab) {
          this.Write(this.AppendLineEnding(this.extraUser));
        } else {
          ab = !this.EndsWithPrompt(this.outputBuffer.ToArray(),this.extraPasswordPrompt);
          if (!ab) {
            this.Write(this.AppendLineEnding(this.extraPassword));
          } else {
            // A match on either the byte prompt or the expression ends the command.
            this.CommandFinished = this.EndsWithPrompt(this.outputBuffer.ToArray(),this.shellPrompt) || this.MatchesPromptExpression(this.outputBuffer.ToArray(),this.shellPromptExpression);
          }
        }
        // Only the latest chunk is kept for the next call, so a prompt split across two chunks is
        // matched only when the earlier chunk's bytes plus the new ones contain it.
        this.outputBuffer.AssignBytes(aa);
      }
    }

    // Append an end of line to the given bytes.
    private byte[] AppendLineEnding (byte[] aa)
    {
      string ab = StringHelper.rf(aa);
      // The reply gets the line ending unless it already ends with it, so a reply never ends up
      // with two.
      bool ae = ab.EndsWith(this.GetHostKeyList(), StringComparison.Ordinal);
      if (!ae) {
        ab += this.GetHostKeyList();
      }
      byte[] ac = StringHelper.rZ(ab);
      return ac;
    }

    // Check if read bytes possibly end with a given prompt character.
    private bool EndsWithPrompt (byte[] aa,byte[] ab)
    {
      bool ac;
      // An empty prompt never matches; without this check every output would end with it.
      bool ai = !(ab.Length > 0);
      if (!ai) {
        ac = ByteBuffer.HasSuffix(aa,ab);
        ai = ac;
        if (!ai) {
          // Search for the last non space character
          int ae = aa.Length;
          // Trailing spaces (byte 32) are trimmed so that a prompt like "$ " followed by extra
          // padding still matches. For example, "user$   " trimmed to "user$" matches the prompt
          // "$".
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

    // Check if stdout bytes possibly end with a given prompt expression
    private bool MatchesPromptExpression (byte[] aa,string ab)
    {
      bool ai = !(ab != null && ab.Length > 0);
      if (!ai) {
        // A new matcher is built for every chunk, and the expression is tested against the current
        // buffer text as a whole.
        PatternMatcher ac = new PatternMatcher(ab,2);
        bool ae = ac.IsMatch(StringHelper.rf(aa));
        return ae;
      }
      return false;
    }
  }
}
