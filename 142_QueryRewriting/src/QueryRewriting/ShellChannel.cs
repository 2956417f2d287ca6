/*
 * Runs a shell on a channel and sends commands to it, answering user and password prompts and
 * spotting the shell prompt in the received data. StartChannel sends an optional terminal request
 * and a shell request, then waits for the prompt when one is set. GetStdInFile then drives a state
 * machine in ktb that sends the command, waits for the prompt or the close, and reports through
 * D.L. OnErrorData stores the shell prompt match in the base closed flag, which is cleared before
 * each command. Several accessors share names with base members but return prompt data, so
 * base-qualified calls reach the terminal settings.
 */
using System;
namespace QueryRewriting
{
	internal sealed class ShellChannel : TerminalChannelBase
	{
		private byte[] userPrompt = EmptyBytes.D;

		private byte[] user = EmptyBytes.D;

		private byte[] passwordPrompt = EmptyBytes.D;

		private byte[] password = EmptyBytes.D;

		private byte[] shellPrompt = EmptyBytes.D;

		private string shellPromptPattern = "";

		private ByteAccumulator outputBuffer = new ByteAccumulator();

		private OutputTransform outputTransform = null;

		public ShellChannel(string name) : base(name)
		{
		}

		/// <summary>
		/// Setter names do not follow the fields. SetPromptBytes sets the user prompt,
		/// SetExpectBytes the user answer, SetEchoBytes the password prompt, SetPasswordPromptBytes
		/// the password answer, SetPasswordBytes the shell prompt, and SetPasswordPattern the shell
		/// prompt pattern.
		/// </summary>
		public void SetPromptBytes(byte[] value)
		{
			this.userPrompt = value;
		}

		public void SetExpectBytes(byte[] value)
		{
			this.user = value;
		}

		public void SetEchoBytes(byte[] value)
		{
			this.passwordPrompt = value;
		}

		public void SetPasswordPromptBytes(byte[] value)
		{
			this.password = value;
		}

		public void SetPasswordBytes(byte[] value)
		{
			this.shellPrompt = value;
		}

		public void SetPasswordPattern(string value)
		{
			this.shellPromptPattern = value;
		}

		/// <summary>
		/// Returns the user prompt and hides the base GetTerminalType string. In the same way,
		/// GetTerminalHeight returns the password prompt, GetExitStatus the password answer, and
		/// GetModesSent the shell prompt pattern.
		/// </summary>
		public byte[] GetTerminalType()
		{
			byte[] result = this.userPrompt;
			return result;
		}

		public byte[] GetExpectBytes()
		{
			byte[] result = this.user;
			return result;
		}

		public byte[] GetTerminalHeight()
		{
			byte[] result = this.passwordPrompt;
			return result;
		}

		public byte[] GetExitStatus()
		{
			byte[] result = this.password;
			return result;
		}

		public byte[] GetPasswordBytes()
		{
			byte[] result = this.shellPrompt;
			return result;
		}

		public string GetModesSent()
		{
			string result = this.shellPromptPattern;
			return result;
		}

		public ByteAccumulator GetOutputBuffer()
		{
			ByteAccumulator result = this.outputBuffer;
			return result;
		}

		public void SetOutputTransform(OutputTransform value)
		{
			this.outputTransform = value;
		}

		/// <summary>
		/// Returns the output transform; the base line ending string is reached through
		/// base.GetLineEnding().
		/// </summary>
		public OutputTransform GetLineEnding()
		{
			OutputTransform result = this.outputTransform;
			return result;
		}

		/// <summary>
		/// Terminal settings are restored here because the base ResetChannel leaves them alone. The
		/// defaults are an 80 by 24 vt100 terminal, a terminal request wanted, and no modes.
		/// </summary>
		public override void ResetChannel()
		{
			base.SetWantReply(true);
			base.SetTerminalType("vt100");
			base.SetTerminalWidth(80);
			this.SetTerminalHeight(24);
			base.SetModesSent(false);
			base.SetTerminalModes(EmptyBytes.D);
			this.userPrompt = EmptyBytes.D;
			this.user = EmptyBytes.D;
			this.passwordPrompt = EmptyBytes.D;
			this.password = EmptyBytes.D;
			this.shellPrompt = EmptyBytes.D;
			this.shellPromptPattern = "";
			this.outputBuffer.K();
			base.ResetChannel();
		}

		public override void StartChannel(ClientSession session)
		{
			base.StartChannel(session);
			bool flag = this.GetWantReply();
			if (flag)
			{
				// base. selects the terminal type, height and modes flag, because the methods with
				// those names in this class return prompt data.
				session.X(this, base.GetTerminalType(), this.GetTerminalWidth(), base.GetTerminalHeight(), base.GetModesSent(), StringHelper2.ic(this.GetTerminalModes()));
			}
			session.Q(this, "shell", null);
			// With a prompt set, HI is pumped until OnErrorData or OnClosed sets the closed flag,
			// so the first prompt is consumed before any command.
			flag = (this.shellPrompt.Length > 0 || (this.shellPromptPattern != null && this.shellPromptPattern.Length > 0));
			if (flag)
			{
				while (!this.IsChannelClosed())
				{
					this.D.HI();
				}
			}
			// The flag is cleared again so that waiting for the next command starts fresh.
			base.SetClosed(false);
			this.GetOutputBuffer().K();
			base.ktb = 0;
		}

		public override void CopyFrom(ChannelBase2 source)
		{
			// source must be a ShellChannel or the casts throw InvalidCastException. Prompts,
			// pattern and transform are taken from it, and then the base copies the terminal
			// settings.
			this.userPrompt = ((ShellChannel)source).userPrompt;
			this.user = ((ShellChannel)source).user;
			this.passwordPrompt = ((ShellChannel)source).passwordPrompt;
			this.password = ((ShellChannel)source).password;
			this.shellPrompt = ((ShellChannel)source).shellPrompt;
			this.shellPromptPattern = ((ShellChannel)source).shellPromptPattern;
			// Each channel keeps its own output buffer, so prompts are matched against its own data.
			this.outputBuffer = new ByteAccumulator();
			this.outputTransform = ((ShellChannel)source).outputTransform;
			base.CopyFrom(source);
		}

		public override void ProcessPending()
		{
			// Advances the command state machine by one step, and only when S is true.
			bool flag = this.S;
			if (flag)
			{
				this.GetStdInFile();
			}
		}

		/// <summary>
		/// Runs the command state machine and returns r. It hides the base GetStdInFile, which
		/// returns the stdin file name.
		/// </summary>
		public string GetStdInFile()
		{
			byte[] commandBytes;
			int errorCode;
			string errorMessage;
			string result;
			bool flag;
			do
			{
				try
				{
					// State 0 sends the command, state 2 waits for the prompt or the close, and
					// state 3 reports and returns to 0. An empty command leaves the state at 0, or
					// in blocking mode passes through 3 so the call returns.
					switch (base.ktb)
					{
					case 0:
						flag = !StringHelper2.LL(this.GetCommand());
						if (!flag)
						{
							if (!this.S)
							{
								base.ktb = 3;
							}
							break;
						}
						// When S is true, a new r is taken from D.ECH() for this command before
						// the command bytes are sent.
						flag = this.S;
						if (flag)
						{
							this.r = this.D.ECH();
						}
						commandBytes = StringHelper2.iU(this.GetCommand());
						this.d = null;
						base.SetClosed(false);
						this.GetOutputBuffer().K();
						base.i(commandBytes, 0, commandBytes.Length);
						base.ktb = 2;
						break;
					case 2:
						// With S false this loop pumps HI until the prompt is seen or the channel
						// closes. With S true it pumps once per call and stays in state 2 until
						// the flag is set.
						flag = (this.shellPrompt.Length > 0 || (this.shellPromptPattern != null && this.shellPromptPattern.Length > 0));
						if (flag)
						{
							do
							{
								this.D.HI();
								flag = (!this.S && !this.IsChannelClosed());
							}
							while (flag);
							flag = this.IsChannelClosed();
							if (flag)
							{
								base.ktb = 3;
							}
						}
						else
						{
							// Without a prompt to wait for, the command counts as finished as soon
							// as it is sent.
							base.ktb = 3;
						}
						break;
					case 3:
						break;
					}
				}
				catch (Exception ex)
				{
					// A failure is wrapped as an InteropException when it is not one already,
					// reported with r, and ends the command in state 3.
					flag = !(ex is InteropException);
					if (flag)
					{
						this.d = new InteropException(ex);
					}
					else
					{
						this.d = (InteropException)ex;
					}
					this.D.L(this.r, this.d.ErrorCode(), this.d.GetMessageText());
					base.ktb = 3;
				}
				flag = (base.ktb == 3);
				if (flag)
				{
					// When S is true, the result is reported with the base exit status and the
					// command is reset through SetCommand("").
					flag = this.S;
					if (flag)
					{
						errorCode = ((this.d != null) ? this.d.ErrorCode() : 0);
						errorMessage = ((this.d != null) ? this.d.GetMessageText() : "");
						this.D.L(this.r, errorCode, errorMessage, base.GetExitStatus());
						this.SetCommand("");
					}
					base.ktb = 0;
					break;
				}
			}
			while (!this.S);
			// Errors reach the caller only when S is false.
			flag = (this.S || this.d == null);
			if (!flag)
			{
				throw this.d;
			}
			result = this.r;
			return result;
		}

		public override void OnData(byte[] data)
		{
			bool flag = this.D != null;
			if (flag)
			{
				this.D.m(this.r, this, data);
			}
		}

		/// <summary>
		/// Receives regular channel data from OnDataMessage. After forwarding, the data is checked
		/// for the user prompt and then the password prompt, and either match is answered with its
		/// value plus the line ending. Otherwise the shell prompt result, true or false, becomes
		/// the closed flag.
		/// </summary>
		public override void OnErrorData(byte[] data)
		{
			base.OnErrorData(data);
			bool flag = (this.shellPrompt.Length > 0 || (this.shellPromptPattern != null && this.shellPromptPattern.Length > 0));
			if (flag)
			{
				this.outputBuffer.X(data);
				flag = this.EndsWithPrompt(this.outputBuffer.g(), this.userPrompt);
				if (flag)
				{
					this.rL(this.AppendLineEnding(this.user));
				}
				else
				{
					flag = this.EndsWithPrompt(this.outputBuffer.g(), this.passwordPrompt);
					if (flag)
					{
						this.rL(this.AppendLineEnding(this.password));
					}
					else
					{
						base.SetClosed(this.EndsWithPrompt(this.outputBuffer.g(), this.shellPrompt) || this.MatchesPattern(this.outputBuffer.g(), this.shellPromptPattern));
					}
				}
				this.outputBuffer.g(data);
			}
		}

		/// <summary>
		/// When a transform is set it is applied first, so prompts are matched on the transformed
		/// bytes.
		/// </summary>
		public override void OnDataMessage(EncodeBuffer message)
		{
			byte[] data = message.CL();
			bool flag = this.outputTransform != null;
			if (flag)
			{
				data = this.outputTransform.A(data);
			}
			this.OnErrorData(data);
		}

		/// <summary>
		/// Only extended data of type 1 goes on, after the transform, to OnData. Any other type is
		/// reported as error 304 and its data dropped.
		/// </summary>
		public override void OnExtendedDataMessage(EncodeBuffer message)
		{
			int dataType = message.CS();
			bool flag = dataType != 1;
			if (flag)
			{
				this.D.L(this.r, 304, string.Concat(new object[]
				{
					"Unexpected channel extended data type: ",
					dataType,
					"."
				}));
			}
			else
			{
				byte[] data = message.CL();
				flag = (this.outputTransform != null);
				if (flag)
				{
					data = this.outputTransform.A(data);
				}
				this.OnData(data);
			}
		}

		/// <summary>
		/// Adds the base line ending string only when it is not already at the end.
		/// </summary>
		private byte[] AppendLineEnding(byte[] value)
		{
			string text = StringHelper2.ic(value);
			byte[] result;
			bool flag = text.EndsWith(base.GetLineEnding(), StringComparison.Ordinal);
			if (!flag)
			{
				text += base.GetLineEnding();
			}
			result = StringHelper2.iU(text);
			return result;
		}

		/// <summary>
		/// An empty prompt returns false. Otherwise, if the first try fails, trailing spaces are
		/// removed and the test is retried, so the two-byte output "&gt; " is retried as "&gt;".
		/// </summary>
		private bool EndsWithPrompt(byte[] output, byte[] prompt)
		{
			bool matched;
			int length;
			byte[] trimmed;
			bool result;
			bool flag = prompt.Length > 0;
			if (flag)
			{
				matched = ByteAccumulator.L(output, prompt);
				flag = matched;
				if (!flag)
				{
					length = output.Length;
					while (length > 0 && output[length - 1] == 32)
					{
						length--;
					}
					flag = (length > 0 && length < output.Length);
					if (flag)
					{
						trimmed = new byte[length];
						ArrayHelper.b(output, 0, trimmed, 0, length);
						matched = ByteAccumulator.L(trimmed, prompt);
					}
				}
				result = matched;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A null or empty pattern never matches. Otherwise a WildcardMatcher with option 2 tests
		/// the decoded output.
		/// </summary>
		private bool MatchesPattern(byte[] output, string pattern)
		{
			WildcardMatcher matcher;
			bool result;
			bool flag = pattern != null && pattern.Length > 0;
			if (flag)
			{
				matcher = new WildcardMatcher(pattern, 2);
				result = matcher.L(StringHelper2.ic(output));
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
