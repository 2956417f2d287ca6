/*
 * Interactive shell on a session channel. Execute requests a pty if enabled and then a shell. If
 * an expected prompt or text is set, it pumps M.Jh until OnStandardOutput marks the channel
 * finished. OnStandardOutput answers the shell and password prompts with the configured responses,
 * and sets finished when the expected prompt bytes or pattern match. GetStripAnsi hides the base
 * getter: it sends the command and waits the same way, moving through states 0, 2 and 3. Several
 * getters named after base members are hidden with new and return prompt fields, so code that
 * needs the terminal values calls base.
 */
using System;

namespace ConnectionProperties
{
	sealed class ShellChannel : SessionChannelBase
	{
		private byte[] shellPrompt = ArrayDefaults.U;
		private byte[] shellResponse = ArrayDefaults.U;
		private byte[] passwordPrompt = ArrayDefaults.U;
		private byte[] passwordResponse = ArrayDefaults.U;
		private byte[] expectedPrompt = ArrayDefaults.U;
		private System.String expectedText = "";
		private ByteBuffer outputBuffer = new ByteBuffer();
		private OutputFilter outputFilter = null;

		public ShellChannel(System.String methodName) : base(methodName)
		{}

		public void SetShellPrompt(byte[] val)
		{
			shellPrompt = val;
		}
		public void SetShellResponse(byte[] val)
		{
			shellResponse = val;
		}
		public void SetPasswordPrompt(byte[] val)
		{
			passwordPrompt = val;
		}
		public void SetPasswordResponse(byte[] val)
		{
			passwordResponse = val;
		}
		public void SetExpectedPrompt(byte[] val)
		{
			expectedPrompt = val;
		}
		public void SetExpectedText(System.String val)
		{
			expectedText = val;
		}

		public byte[] GetShellPrompt()
		{
			byte[] val;
			val = shellPrompt;

			return val;
		}
		public byte[] GetShellResponse()
		{
			byte[] val;
			val = shellResponse;

			return val;
		}
		/// <summary>
		/// Returns the password prompt; the real exit status comes from base.GetExitStatus.
		/// </summary>
		public new byte[] GetExitStatus()
		{
			byte[] val;
			val = passwordPrompt;

			return val;
		}
		public byte[] GetPasswordResponse()
		{
			byte[] val;
			val = passwordResponse;

			return val;
		}
		/// <summary>
		/// Returns the expected prompt; Execute uses base.GetTerminalType for the terminal name.
		/// </summary>
		public new byte[] GetTerminalType()
		{
			byte[] val;
			val = expectedPrompt;

			return val;
		}
		public new System.String GetTerminalWidth()
		{
			System.String val;
			val = expectedText;

			return val;
		}
		/// <summary>
		/// Returns the live output buffer, which Execute resets through this getter.
		/// </summary>
		public new ByteBuffer GetTerminalHeight()
		{
			ByteBuffer val;
			val = outputBuffer;

			return val;
		}

		public void SetOutputFilter(OutputFilter filter)
		{
			outputFilter = filter;
		}
		public OutputFilter GetOutputFilter()
		{
			OutputFilter filter;
			filter = outputFilter;

			return filter;
		}

		public override void Reset()
		{
			// The base Reset leaves the terminal options alone, so they are restored here, with
			// pty on by default.
			base.SetPtyRequested(true);
			base.SetTerminalType("vt100");
			SetTerminalWidth(80);
			SetTerminalHeight(24);
			base.SetStripAnsi(false);
			SetPayload(ArrayDefaults.U);
			shellPrompt = ArrayDefaults.U;
			shellResponse = ArrayDefaults.U;
			passwordPrompt = ArrayDefaults.U;
			passwordResponse = ArrayDefaults.U;
			expectedPrompt = ArrayDefaults.U;
			expectedText = "";
			outputBuffer.Reset();
			base.Reset();
		}

		public override void Execute(ChannelSession session)
		{
			base.Execute(session);

			// request session terminal
			if (GetPtyRequested())
			{
				session.Yo(this, base.GetTerminalType(), base.GetTerminalWidth(), base.GetTerminalHeight(), base.GetStripAnsi(), StringUtil.nR(GetPayload()));
			}

			// request session shell
			session.w(this, "shell", (string) null);

			// look for shell prompt
			if (expectedPrompt.Length > 0 || (expectedText != null && expectedText.Length > 0))
			{
				// Blocks on M.Jh until OnStandardOutput sets finished after matching the expected
				// prompt or text.
				while (!IsFinished())
				{
					M.Jh();
				}
			}
			// Clears finished and the buffer after the login prompt, so the first command's wait
			// starts fresh.
			base.SetFinished(false);
			GetTerminalHeight().Reset();
			G = 0;
		}

		public override void CopyFrom(ChannelBase2 fromObject)
		{
			shellPrompt = ((ShellChannel) fromObject).shellPrompt;
			shellResponse = ((ShellChannel) fromObject).shellResponse;
			passwordPrompt = ((ShellChannel) fromObject).passwordPrompt;
			passwordResponse = ((ShellChannel) fromObject).passwordResponse;
			expectedPrompt = ((ShellChannel) fromObject).expectedPrompt;
			expectedText = ((ShellChannel) fromObject).expectedText;
			// Each copy gets its own empty output buffer rather than sharing the source's.
			outputBuffer = new ByteBuffer();
			outputFilter = ((ShellChannel) fromObject).outputFilter;
			base.CopyFrom(fromObject);
		}

		public override void Process()
		{
			// Unlike ExecChannel.Process, this runs in any state, including 0, whenever n is set.
			if (n)
			{
				GetStripAnsi();
			}
		}

		public new System.String GetStripAnsi()
		{
			byte[] Command;
			int errorCode;
			System.String errorText;

			do
			{
				try
				{
					switch (G)
					{
						case 0:
							// With an empty command nothing is sent and the state stays 0, or
							// when n is false it passes through 3 so the call returns.
							if (StringUtil.qR(GetCommand()))
							{
								if (!n)
								{
									G = 3;
								}
								break;
							}
							if (n)
							{
								B = M.YGd();
							}
							// send command
							Command = StringUtil.nx(GetCommand());
							// lch and finished are cleared before sending, so the state-2 wait
							// watches only this command's output. State 1 is not used in this
							// class.
							lch = null;
							base.SetFinished(false);
							a(Command, 0, Command.Length);
							G = 2;
							break;
						case 2:
							// look for shell prompt
							if (expectedPrompt.Length > 0 || (expectedText != null && expectedText.Length > 0))
							{
								// With n false this loops until finished. With n true, Jh runs
								// once per call and G stays at 2 until a later call sees finished.
								do
								{
									M.Jh();
								} while (!n && !IsFinished());
								if (IsFinished())
								{
									G = 3;
								}
							}
							else
							{
								G = 3;
							}
							break;
						case 3:
							break;
					}
				}
				catch (System.Exception ex)
				{
					if (ex is PgpException)
					{
						lch = (PgpException) ex;
					}
					else
					{
						lch = new PgpException(ex);
					}
					M.g(B, lch.w(), lch.N());
					G = 3;
				}

				if (G == 3)
				{
					if (n)
					{
						// Reports through M.P with base.GetExitStatus, then clears the command so
						// that later state-0 passes send nothing.
						errorCode = lch != null ? lch.w() : 0;
						errorText = lch != null ? lch.N() : "";
						M.P(B, errorCode, errorText, base.GetExitStatus());
						SetCommand("");
					}
					G = 0;
					break;
				}
			} while (!n);

			if (!n && lch != null)
			{
				throw lch;
			}
			return B;
		}

		public override void OnStandardError(byte[] data)
		{
			if (M != null)
			{
				M.D(B, this, data);
			}
		}

		public override void OnStandardOutput(byte[] data)
		{
			base.OnStandardOutput(data);

			// Prompt tracking runs only when an expected prompt or text is set.
			if (expectedPrompt.Length > 0 || (expectedText != null && expectedText.Length > 0))
			{
				outputBuffer.Append(data);

				// found a prompt to answer
				if (MatchesPrompt(outputBuffer.ToArray(), shellPrompt))
				{
					P(WithLineEnding(shellResponse));
				}

				// found a password prompt
				else if (MatchesPrompt(outputBuffer.ToArray(), passwordPrompt))
				{
					P(WithLineEnding(passwordResponse));
				}

				// found the expected prompt
				else
				{
					// Recomputed for every chunk, so a chunk without the prompt sets finished back
					// to false.
					base.SetFinished(MatchesPrompt(outputBuffer.ToArray(), expectedPrompt) || MatchesExpression(outputBuffer.ToArray(), expectedText));
				}

				// The buffer keeps only this chunk, so a match can span at most two chunks. For
				// example, "$" followed by " " matches the prompt "$ ", but a prompt split over
				// three chunks does not match.
				outputBuffer.AssignAll(data);
			}
		}

		public override void OnChannelData(SshPacket Data)
		{
			byte[] Packet = Data.R();
			// Filtering happens first, so prompts are matched against the filtered bytes.
			if (outputFilter != null)
			{
				Packet = outputFilter.H(Packet);
			}
			OnStandardOutput(Packet);
		}

		public override void OnExtendedData(SshPacket Data)
		{
			int dataType = Data.H();
			byte[] Packet;
			if (dataType == 1)
			{
				Packet = Data.R();
				if (outputFilter != null)
				{
					Packet = outputFilter.H(Packet);
				}
				OnStandardError(Packet);
			}
			else
			{
				M.g(B, 304, "Unexpected channel extended data type: " + dataType + ".");
			}
		}

		private byte[] WithLineEnding(byte[] Pattern)
		{
			System.String S;

			S = StringUtil.nR(Pattern);
			// For example, with line ending "\n", "yes" is sent as "yes\n", and "yes\n" is sent
			// unchanged.
			if (!S.EndsWith(GetLineEnding(), StringComparison.Ordinal))
			{
				S = S + GetLineEnding();
			}
			return StringUtil.nx(S);
		}

		/// <summary>
		/// An empty pattern never matches. Otherwise the buffer must end with the pattern, either
		/// as is or after trailing space bytes (32) are trimmed. For example, pattern "#" matches
		/// "root#  " after trimming to "root#". A buffer made only of spaces is not trimmed.
		/// </summary>
		private bool MatchesPrompt(byte[] Buffer, byte[] Match)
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
					byte[] Trimmed;
					Trimmed = new byte[I];
					IoUtil.CopyArray(Buffer, 0, Trimmed, 0, I);
					return ByteBuffer.EndsWith(Trimmed, Match);
				}
			}

			return false;
		}

		private bool MatchesExpression(byte[] Buffer, System.String ExpectedOutput)
		{
			// Null or empty text never matches. Otherwise the buffer is decoded with nR and tested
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
