/*
 * A shell channel that writes a command as bytes and, when expected bytes or a pattern are set,
 * waits until output matches, answering up to two prompt and response pairs along the way.
 * IsFinished() drives a state machine in X: 0 sends the command, 2 waits and 3 reports through
 * kbe.w. Incoming data passes through the optional outputFilter before HandleInput scans
 * promptBuffer and sets the base finished flag, which SendShellRequest and step 2 poll.
 */
using System;

namespace NetSuiteConnector
{
	internal sealed class ShellChannel : SessionChannelBase
	{
		private byte[] promptBytes = ChannelDefaults.Q;

		private byte[] responseBytes = ChannelDefaults.Q;

		private byte[] extraPromptBytes = ChannelDefaults.Q;

		private byte[] extraResponseBytes = ChannelDefaults.Q;

		private byte[] expectedBytes = ChannelDefaults.Q;

		private string expectedText = "";

		private ByteBuffer promptBuffer = new ByteBuffer();

		private IOutputFilter outputFilter = null;


		public ShellChannel(string c) : base(c)
		{
		}


		public void SetPromptBytes(byte[] c)
		{
			promptBytes = c;

			return;
		}

		public void SetResponseBytes(byte[] c)
		{
			responseBytes = c;

			return;
		}

		public void SetExtraPromptBytes(byte[] c)
		{
			extraPromptBytes = c;

			return;
		}

		public void SetExtraResponseBytes(byte[] c)
		{
			extraResponseBytes = c;

			return;
		}

		public void SetExpectedBytes(byte[] c)
		{
			expectedBytes = c;

			return;
		}

		public void SetExpectedText(string c)
		{
			expectedText = c;

			return;
		}


		/// <summary>
		/// Returns promptBytes and hides the base GetTerminalType, so SendShellRequest calls
		/// base.GetTerminalType() for the terminal name.
		/// </summary>
		public byte[] GetTerminalType()
		{
			byte[] c;


			c = promptBytes;

			return c;
		}

		public byte[] GetResponseBytes()
		{
			byte[] c;


			c = responseBytes;

			return c;
		}

		public byte[] GetExtraPromptBytes()
		{
			byte[] c;


			c = extraPromptBytes;

			return c;
		}

		public byte[] GetExtraResponseBytes()
		{
			byte[] c;


			c = extraResponseBytes;

			return c;
		}

		/// <summary>
		/// Returns expectedBytes and hides the base GetCommand; the state machine reads the command
		/// through base.GetCommand().
		/// </summary>
		public byte[] GetCommand()
		{
			byte[] c;


			c = expectedBytes;

			return c;
		}

		public string GetExpectedText()
		{
			string c;


			c = expectedText;

			return c;
		}

		/// <summary>
		/// Returns promptBuffer and hides the base GetExitStatus; the result report uses
		/// base.GetExitStatus().
		/// </summary>
		public ByteBuffer GetExitStatus()
		{
			ByteBuffer c;


			c = promptBuffer;

			return c;
		}

		public void SetOutputFilter(IOutputFilter c)
		{
			outputFilter = c;

			return;
		}

		public IOutputFilter GetOutputFilter()
		{
			IOutputFilter c;


			c = outputFilter;

			return c;
		}

		/// <summary>
		/// Unlike the base Reset, this also restores the pty and terminal defaults and empties the
		/// prompt settings; outputFilter is kept.
		/// </summary>
		public override void Reset()
		{
			SetPtyEnabled(true);
			SetTerminalType("vt100");
			SetTerminalWidth(80);
			SetTerminalHeight(24);
			SetAnsiStripped(false);

			SetTerminalModes(ChannelDefaults.Q);

			promptBytes = ChannelDefaults.Q;
			responseBytes = ChannelDefaults.Q;
			extraPromptBytes = ChannelDefaults.Q;
			extraResponseBytes = ChannelDefaults.Q;
			expectedBytes = ChannelDefaults.Q;

			expectedText = "";
			promptBuffer.G();

			base.Reset();

			return;
		}

		public override void SendShellRequest(ChannelSession c)
		{
			base.SendShellRequest(c);

			bool j = !IsPtyEnabled();

			if (!j)
			{
				c.s(this, base.GetTerminalType(), GetTerminalWidth(), GetTerminalHeight(), IsAnsiStripped(), EdiText.ey(GetTerminalModes()));
			}

			c.V(this, "shell", null);

			// With an expected value set, this waits for the shell's first match before any
			// command runs. It then lowers the finished flag and calls G() on promptBuffer, so
			// that match does not end the first command's wait.
			j = expectedBytes.Length <= 0 && (expectedText == null || !(expectedText.Length > 0));

			if (!j)
			{
				while (!base.IsFinished())
				{
					kbe.XX();
				}
			}

			SetFinished(false);
			GetExitStatus().G();
			X = 0;

			return;
		}

		public override void CopyFrom(ChannelBase c)
		{
			// promptBuffer and the byte arrays are shared with the source channel, so both
			// channels then use the same buffer; the cast throws for any other channel type.
			ShellChannel j = (ShellChannel)c;

			promptBytes = j.promptBytes;
			responseBytes = j.responseBytes;
			extraPromptBytes = j.extraPromptBytes;
			extraResponseBytes = j.extraResponseBytes;
			expectedBytes = j.expectedBytes;
			expectedText = j.expectedText;
			promptBuffer = j.promptBuffer;
			outputFilter = j.outputFilter;

			base.CopyFrom(j);

			return;
		}
	
		public override void Execute()
		{
			bool c;


			// Unlike ExecChannel.Execute, this runs whenever G is true, whatever X holds.
			c = !G;

			if (!c)
			{
				IsFinished();
			}

			return;
		}

		public string IsFinished()
		{
			byte[] c;

			int n;
			string z;
			string aa;

			bool ac;


			for (;;)
			{
				try
				{
					switch (X)
					{
					case 0:
					{
						// When there is no command, step 0 does nothing; the loop ends through
						// step 3 when G is false, or through the G check otherwise.
						kbg = null;

						ac = !EdiText.eU(base.GetCommand());

						if (!ac)
						{
							if (!G)
							{
								X = 3;
							}

							break;
						}

						ac = !G;

						if (!ac)
						{
							kbd = kbe.kjU();
						}

						// The finished flag is lowered before sending so a match from earlier
						// output cannot end this wait; there is no step 1, and X goes from 0 to 2.
						c = EdiText.ee(base.GetCommand());

						SetFinished(false);

						f(c, 0, c.Length);

						X = 2;

						break;
					}
					case 2:
					{
						// With no expected bytes or text there is nothing to wait for, and step 2
						// goes straight to 3.
						ac = expectedBytes.Length <= 0 && (expectedText == null || !(expectedText.Length > 0));

						if (!ac)
						{
							// The loop calls kbe.XX() at least once. With G false it repeats until
							// finished; with G true each call makes one pass and X stays at 2
							// until a match.
							do
							{
								kbe.XX();

								ac = !G && !base.IsFinished();
							} while (ac);

							ac = !base.IsFinished();

							if (!ac)
							{
								X = 3;
							}
						}
						else
						{
							X = 3;
						}

						break;
					}
					}
				}
				catch (Exception j)
				{
					ac = !(j is EdiException);

					if (!ac)
					{
						kbg = (EdiException)j;
					}
					else
					{
						kbg = new EdiException(j);
					}

					kbe.x(kbd, kbg.J(), kbg.V());

					X = 3;
				}

				ac = !(X == 3);

				// With G true, the outcome is reported, using code 0 and "" when kbg is null, and
				// "" is handed to SetCommand before X returns to 0.
				if (!ac)
				{
					ac = !G;

					if (!ac)
					{
						n = (kbg != null) ? kbg.J() : 0;
						z = (kbg != null) ? kbg.V() : "";

						kbe.w(kbd, n, z, base.GetExitStatus());

						SetCommand("");
					}

					X = 0;

					break;
				}

				ac = !G;

				if (!ac)
				{
					break;
				}
			}

			ac = G || kbg == null;

			if (!ac)
			{
				throw kbg;
			}

			aa = kbd;

			return aa;
		}

		public override void HandleOutput(byte[] c)
		{
			bool j;


			j = kbe != null;

			if (j)
			{
				kbe.V(kbd, this, c);
			}

			return;
		}

		public override void HandleInput(byte[] c)
		{
			bool j;


			base.HandleInput(c);


			// After the base forwarding, a chunk is scanned only when an expected value is set.
			// promptBytes is answered with responseBytes, else extraPromptBytes with
			// extraResponseBytes, and only when neither matches is finished set from the expected
			// match.
			j = expectedBytes.Length <= 0 && (expectedText == null || !(expectedText.Length > 0));

			if (!j)
			{
				promptBuffer.A(c);

				j = !MatchesPrompt(promptBuffer.u(), promptBytes);

				if (!j)
				{
					Q(AppendLineEnding(responseBytes));
				}
				else
				{
					j = !MatchesPrompt(promptBuffer.u(), extraPromptBytes);

					if (!j)
					{
						Q(AppendLineEnding(extraResponseBytes));
					}
					else
					{
						SetFinished(MatchesPrompt(promptBuffer.u(), expectedBytes) || MatchesExpression(promptBuffer.u(), expectedText));
					}
				}

				promptBuffer.b(c);
			}

			return;
		}
	
		public override void OnChannelData(ByteStream c)
		{
			byte[] j;


			j = c.FQ();

			// The filter runs before HandleInput, so prompt matching sees the filtered bytes.
			if (outputFilter != null)
			{
				j = outputFilter.u(j);
			}

			HandleInput(j);

			return;
		}
	
		public override void OnExtendedData(ByteStream c)
		{
			int j;

			byte[] n;

			bool z;


			j = c.Fb();

			z = !(j == 1);

			if (!z)
			{
				n = c.FQ();

				if (outputFilter != null)
				{
					n = outputFilter.u(n);
				}

				HandleOutput(n);
			}
			else
			{
				kbe.x(kbd, 304, "Unexpected channel extended data type: " + j + ".");
			}

			return;
		}

	
		private byte[] AppendLineEnding(byte[] c)
		{
			string j;

			byte[] n;

			bool z;


			j = EdiText.ey(c);

			z = j.EndsWith(GetLineEnding(), StringComparison.Ordinal);

			if (!z)
			{
				j += GetLineEnding();
			}

			n = EdiText.ee(j);

			return n;
		}

		private bool MatchesPrompt(byte[] c, byte[] j)
		{
			bool n;

			int z;

			byte[] aa;

			bool ab;


			bool ac = j.Length > 0;

			if (!ac)
			{
				ab = false;
			}
			else
			{
				n = ByteBuffer.l(c, j);

				ac = n;
				if (!ac)
				{
					z = c.Length;

					while (z > 0 && c[z - 1] == 32)
					{
						z--;
					}

					ac = z <= 0 || !(z < c.Length);

					if (!ac)
					{
						aa = new byte[z];

						ArrayCopier.N(c, 0, aa, 0, z);

						n = ByteBuffer.l(aa, j);
					}
				}

				ab = n;
			}

			return ab;
		}

		private bool MatchesExpression(byte[] c, string j)
		{
			PatternMatcher n;

			bool z;


			bool aa = j == null || !(j.Length > 0);

			if (!aa)
			{
				n = new PatternMatcher(j, 2);

				z = n.s(EdiText.ey(c));
			}
			else
			{
				z = false;
			}

			return z;
		}
	}
}
