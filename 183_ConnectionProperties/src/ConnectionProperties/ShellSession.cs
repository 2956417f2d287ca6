/*
 * Settings arrive through GetProperty, which either returns the current value for a name-only
 * entry or stores a new one. Run opens a "session" channel into kye, sends the pty and shell
 * requests, and pumps Jh until u is set. WriteLine sends one command ending in N() and then waits
 * the same way. OnDataReceived feeds the prompt matcher, which answers the extra user and password
 * prompts through eW and sets u when the shell prompt matches. Run and WriteLine both hold
 * SyncRoot and always call Jl on exit.
 */
using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Interactive shell on a session channel. It answers extra user and
	/// password prompts and waits for the shell prompt.
	/// </summary>
	sealed class ShellSession : Channel
	{
		private byte[] shellPrompt = ConfigurableBase.EmptyBytes;
		private byte[] extraUserPrompt = ConfigurableBase.EmptyBytes;
		private byte[] extraUser = ConfigurableBase.EmptyBytes;
		private byte[] extraPasswordPrompt = ConfigurableBase.EmptyBytes;
		private byte[] extraPassword = ConfigurableBase.EmptyBytes;
		private string shellPromptExpression = "";
		private ByteBuffer extraPromptBuffer = new ByteBuffer();
		/// <summary>
		/// Set by the constructor or by Attach only when the reason is a ChannelEventSink, and
		/// cleared by Detach. While it is null, the On* callbacks drop their events.
		/// </summary>
		private ChannelEventSink sessionChannel = null;

		public ShellSession(Object reason, Object creator) : base(reason, creator)
		{
			if (reason is ChannelEventSink) {sessionChannel = (ChannelEventSink) reason;}
			InitBlock();
		}

		/// <summary>
		/// Called from the constructor and after base.Reset, so these defaults override whatever
		/// the base restored.
		/// </summary>
		private void InitBlock()
		{
			this.shellPrompt = ConfigurableBase.EmptyBytes;
			kyb = true;
			kyc = "vt100";
			this.extraUserPrompt = ConfigurableBase.EmptyBytes;
			this.extraUser = ConfigurableBase.EmptyBytes;
			this.extraPasswordPrompt = ConfigurableBase.EmptyBytes;
			this.extraPassword = ConfigurableBase.EmptyBytes;
			shellPromptExpression = "";
			extraPromptBuffer = new ByteBuffer();
		}

		public override void Attach(Object reason)
		{
			if (reason is ChannelEventSink) {sessionChannel = (ChannelEventSink) reason;}
			base.Attach(reason);
		}

		public override void Detach()
		{
			sessionChannel = null;
			base.Detach();
		}

		public override void Reset()
		{
			base.Reset();
			InitBlock();
		}

		protected internal override String GetProperty(SettingEntry Args)
		{
			// For each key, a name-only entry returns the current value as text. Otherwise the
			// value is stored and the method returns an empty string.
			if (Args.MatchesKey("ShellPrompt"))
			{
				if (Args.IsNameOnly())
				{return StringUtil.nR(shellPrompt);}
				shellPrompt = StringUtil.nx(Args.GetValue());
			}
			else if (Args.MatchesKey("ShellPromptExpression"))
			{
				if (Args.IsNameOnly())
				{
					return shellPromptExpression;
				}
				shellPromptExpression = Args.GetValue();
			}
			else if (Args.MatchesKey("ExtraUserPrompt"))
			{
				if (Args.IsNameOnly())
				{
					return StringUtil.nR(extraUserPrompt);
				}
				extraUserPrompt = StringUtil.nx(Args.GetValue());
			}
			else if (Args.MatchesKey("ExtraUser"))
			{
				if (Args.IsNameOnly())
				{
					return StringUtil.nR(extraUser);
				}
				extraUser = StringUtil.nx(Args.GetValue());
			}
			else if (Args.MatchesKey("ExtraPasswordPrompt"))
			{
				if (Args.IsNameOnly())
				{
					return StringUtil.nR(extraPasswordPrompt);
				}
				extraPasswordPrompt = StringUtil.nx(Args.GetValue());
			}
			else if (Args.MatchesKey("ExtraPassword"))
			{
				if (Args.IsNameOnly())
				{
					return StringUtil.nR(extraPassword);
				}
				extraPassword = StringUtil.nx(Args.GetValue());
			}
			else if (Args.MatchesKey("UpdateTerminalSize") && Args.IsNameOnly() )
			{
				if (kyb)
				{
					D(kye, kyi, kyj, n);
				}
			}
			else if (Args.MatchesKey("StripANSI"))
			{
				if (Args.IsNameOnly())
				{
					// Answers with the literal strings "True" or "False".
					return (K() ? "True" : "False");
				}
				O(Args.GetBool());
			}
			else
			{return base.GetProperty(Args);}
			return "";
		}

		protected internal override void Run()
		{
			lock (SyncRoot)
			{
				try
				{
					// open channel
					base.Run();

					// request session terminal
					kye = OpenChannel("session");
					// The terminal and shell requests go over the channel kye that was just
					// opened.
					if (kyb)
					{
						Yo(kye, y(), kyi, kyj, n, StringUtil.nR(S));
					}

					// request session shell
					w(kye, "shell", (string) null);

					// look for shell prompt
					if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
					{
						// u is set by OnDataReceived when the shell prompt matches; without prompt
						// settings there is no wait.
						while (!u)
						{
							// read the shell prompt
							Jh();
						}
					}
				}
				finally
				{
					// Jl runs even when opening the channel or sending a request fails.
					Jl();
				}
			}
		}

		public override void WriteLine(System.String Cmd)
		{
			lock (SyncRoot)
			{
				try
				{
					// A null or empty command sends nothing, but Jl still runs.
					if (Cmd != null && Cmd.Length > 0)
					{
						// When BY() reports false, H is called with E() and the connect timeout
						// before sending.
						if (!BY())
						{this.H(this.E(), ((SshSession) this).GetConnectTimeout());}
						// Old output is cleared so that text from before this command cannot
						// satisfy the prompt match.
						extraPromptBuffer.Reset();
						this.T();

						// send command
						if (!Cmd.EndsWith(N(), StringComparison.Ordinal))
						{Cmd = Cmd + N();}
						// e keeps the command as sent, including its line ending.
						e = Cmd;
						kye.P(StringUtil.nx(e));

						// look for shell prompt
						if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
						{
							while (!u)
							{
								// read the shell prompt
								Jh();
							}
						}
					}
				}
				finally
				{
					Jl();
				}
			}
		}

		public override void OnError(int eventID, System.String eventDescription)
		{
			if (sessionChannel != null)
			{sessionChannel.SA(eventID, eventDescription);}
		}

		public override void OnStdErr(int eventID, System.String eventDescription)
		{
			if (sessionChannel != null)
			{sessionChannel.Sh(eventID, eventDescription);}
		}

		public override void OnNotify(int eventID, System.String eventDescription)
		{
			if (sessionChannel != null)
			{sessionChannel.Su(eventID, eventDescription);}
		}

		public override void OnData(byte[] bufferPointer)
		{
			if (sessionChannel != null)
			{sessionChannel.YtW(bufferPointer);}
		}

		public override void OnDataReceived(byte[] bufferPointer)
		{
			if (sessionChannel != null)
			{sessionChannel.Ytl(bufferPointer);}

			if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
			{
				// Appending to the previous chunk lets a prompt split across two chunks still
				// match.
				extraPromptBuffer.Append(bufferPointer);

				// found an extra user prompt
				if (match(extraPromptBuffer.ToArray(), extraUserPrompt))
				{
					// An empty extraUserPrompt never matches, so with no extra prompts configured
					// only the shell prompt check runs.
					eW(WithLineDelimiter(extraUser));
				}

				// found an extra password prompt
				else if (match(extraPromptBuffer.ToArray(), extraPasswordPrompt))
				{
					eW(WithLineDelimiter(extraPassword));
				}

				// found a shell prompt
				else
				{
					// u is recomputed on each chunk, checking the byte pattern first and then the
					// expression. A later chunk without the prompt resets u to false.
					u = match(extraPromptBuffer.ToArray(), shellPrompt) || match(extraPromptBuffer.ToArray(), shellPromptExpression);
				}

				// keep only the latest data for the next match
				extraPromptBuffer.AssignAll(bufferPointer);

			}

		}

		private byte [] WithLineDelimiter(byte [] Pattern)
		{
			System.String S;

			S = StringUtil.nR(Pattern);
			// For example, if N() returns "\r\n", "pw" becomes "pw\r\n".
			if (!S.EndsWith(N(), StringComparison.Ordinal))
			{
				S = S + N();
			}
			return StringUtil.nx(S);
		}

		/// <summary>
		/// An empty pattern never matches. Buffer "login:   " matches pattern "login:" only through
		/// the copy with trailing space bytes (32) trimmed, and a buffer of only spaces is never
		/// trimmed.
		/// </summary>
		private bool match(byte [] Buffer, byte [] Match)
		{
			int I;
			if (Match.Length == 0)
			{return false;}

			if (ByteBuffer.EndsWith(Buffer, Match))
			{return true;
			}else
			{
				I = Buffer.Length;
				while (I > 0 && Buffer[I - 1] == 32)
				{I--;}
				if (I > 0 && I < Buffer.Length)
				{
					byte [] B;
					B = new byte[I];
					IoUtil.CopyArray(Buffer, 0, B, 0, I);
					return ByteBuffer.EndsWith(B, Match);
				}
			}

			return false;
		}

		private bool match(byte [] Buffer, System.String ExpectedOutput)
		{
			// Null or empty expressions never match. Otherwise the buffer decoded by nR is tested
			// by a PatternReplacer built with 2.
			if (ExpectedOutput != null && ExpectedOutput.Length > 0)
			{
				PatternReplacer Matcher;
				Matcher = new PatternReplacer(ExpectedOutput, 2);
				return Matcher.IsMatch(StringUtil.nR(Buffer));
			}
			return false;
		}
	}
}
