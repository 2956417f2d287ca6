/*
 * Runs an interactive shell for an owner that may be a ChannelListener, and forwards status,
 * warning, info and received data to that listener. RunSession and SendInput both lock on c and
 * send their request or input. When a shell prompt or prompt expression is set, they then pump HI
 * until ProcessInput sets kqg. ProcessInput checks the received output, answers the extra user and
 * password prompts, and sets kqg when the shell prompt or expression matches. HandleRequest reads
 * and writes the prompt settings by option name, and Reset clears them.
 */
using System;
namespace QueryRewriting
{
	internal sealed class InteractiveShellChannel : SessionChannelBase
	{
		/// <summary>
		/// Every prompt and answer starts empty, and an empty prompt never matches in
		/// EndsWithPrompt.
		/// </summary>
		private byte[] shellPrompt = StringUtil.E;

		private byte[] extraUserPrompt = StringUtil.E;

		private byte[] extraUser = StringUtil.E;

		private byte[] extraPasswordPrompt = StringUtil.E;

		private byte[] extraPassword = StringUtil.E;

		private string shellPromptExpression = "";

		private ByteAccumulator outputBuffer = new ByteAccumulator();

		private ChannelListener listener = null;

		/// <summary>
		/// The listener is taken only when the owner is a ChannelListener. Otherwise it stays null,
		/// and all forwarding does nothing until AttachTo supplies one.
		/// </summary>
		public InteractiveShellChannel(object owner, object context) : base(owner, context)
		{
			bool flag = !(owner is ChannelListener);
			if (!flag)
			{
				this.listener = (ChannelListener)owner;
			}
			this.ResetState();
		}

		/// <summary>
		/// Called from the constructor and from Reset, so a reused channel starts with no prompts,
		/// a new output buffer, kqd on and s set to "vt100".
		/// </summary>
		private void ResetState()
		{
			this.shellPrompt = StringUtil.E;
			this.kqd = true;
			this.s = "vt100";
			this.extraUserPrompt = StringUtil.E;
			this.extraUser = StringUtil.E;
			this.extraPasswordPrompt = StringUtil.E;
			this.extraPassword = StringUtil.E;
			this.shellPromptExpression = "";
			this.outputBuffer = new ByteAccumulator();
		}

		/// <summary>
		/// A target that is not a listener leaves the current listener in place.
		/// </summary>
		public override void AttachTo(object target)
		{
			bool flag = !(target is ChannelListener);
			if (!flag)
			{
				this.listener = (ChannelListener)target;
			}
			base.AttachTo(target);
		}

		public override void Detach()
		{
			this.listener = null;
			base.Detach();
		}

		public override void Reset()
		{
			base.Reset();
			this.ResetState();
		}

		/// <summary>
		/// For each known option name, the current value is returned when option.T() is false;
		/// otherwise option.h() is stored and an empty string is returned. Byte options are
		/// converted with StringHelper2.iU on store and ic on read. Unknown names go to the base
		/// handler.
		/// </summary>
		protected internal override string HandleRequest(OptionReader option)
		{
			string result;
			bool flag = !option.D("ShellPrompt");
			if (!flag)
			{
				flag = !option.T();
				if (!flag)
				{
					result = StringHelper2.ic(this.shellPrompt);
				}
				else
				{
					this.shellPrompt = StringHelper2.iU(option.h());
					result = "";
				}
			}
			else
			{
				flag = !option.D("ShellPromptExpression");
				if (!flag)
				{
					flag = !option.T();
					if (!flag)
					{
						result = this.shellPromptExpression;
					}
					else
					{
						this.shellPromptExpression = option.h();
						result = "";
					}
				}
				else
				{
					flag = !option.D("ExtraUserPrompt");
					if (!flag)
					{
						flag = !option.T();
						if (!flag)
						{
							result = StringHelper2.ic(this.extraUserPrompt);
						}
						else
						{
							this.extraUserPrompt = StringHelper2.iU(option.h());
							result = "";
						}
					}
					else
					{
						flag = !option.D("ExtraUser");
						if (!flag)
						{
							flag = !option.T();
							if (!flag)
							{
								result = StringHelper2.ic(this.extraUser);
							}
							else
							{
								this.extraUser = StringHelper2.iU(option.h());
								result = "";
							}
						}
						else
						{
							flag = !option.D("ExtraPasswordPrompt");
							if (!flag)
							{
								flag = !option.T();
								if (!flag)
								{
									result = StringHelper2.ic(this.extraPasswordPrompt);
								}
								else
								{
									this.extraPasswordPrompt = StringHelper2.iU(option.h());
									result = "";
								}
							}
							else
							{
								flag = !option.D("ExtraPassword");
								if (!flag)
								{
									flag = !option.T();
									if (!flag)
									{
										result = StringHelper2.ic(this.extraPassword);
									}
									else
									{
										this.extraPassword = StringHelper2.iU(option.h());
										result = "";
									}
								}
								else
								{
									// UpdateTerminalSize acts only when T() is true, and sends the
									// size only when kqd is on. When T() is false, the name falls
									// through to the StripANSI check and then to the base handler.
									flag = !option.D("UpdateTerminalSize") || !option.T();
									if (!flag)
									{
										flag = !this.kqd;
										if (!flag)
										{
											this.X(this.Y, this.w, this.D, this.kqh);
										}
										result = "";
									}
									else
									{
										flag = !option.D("StripANSI");
										if (!flag)
										{
											flag = !option.T();
											if (!flag)
											{
												// A read returns the flag as the text "True" or
												// "False".
												result = (this.j() ? "True" : "False");
											}
											else
											{
												this.L(option.L());
												result = "";
											}
										}
										else
										{
											result = base.HandleRequest(option);
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		protected internal override void RunSession()
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				// Both RunSession and SendInput lock on c, so they never run at the same time on
				// this channel.
				System.Threading.Monitor.Enter(lockObject = this.c, ref lockTaken);
				try
				{
					base.RunSession();
					// Opens the session channel into Y, sends the X request only when kqd is on,
					// and then asks for a shell.
					this.Y = this.mp("session");
					bool flag = this.kqd;
					if (flag)
					{
						this.X(this.Y, this.P(), this.w, this.D, this.kqh, StringHelper2.ic(this.G));
					}
					this.Q(this.Y, "shell", null);
					// With no prompt or expression set there is nothing to wait for, so the call
					// returns after the shell request.
					flag = (this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0));
					if (flag)
					{
						while (!this.kqg)
						{
							this.HI();
						}
					}
				}
				finally
				{
					// Hx runs on every exit path, exceptions included.
					this.Hx();
				}
			}
			finally
			{
				bool flag;
				if (flag = lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public override void SendInput(string input)
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = this.c, ref lockTaken);
				try
				{
					// Null or empty input sends nothing, though Hx still runs.
					bool flag = input != null && input.Length > 0;
					if (flag)
					{
						flag = !this.Ys();
						if (flag)
						{
							this.X(this.m(), this.i());
						}
						this.outputBuffer.K();
						this.L();
						// The i() line ending is appended only once: "ls" is sent as "ls" followed
						// by i(), and input already ending with i() is sent unchanged.
						flag = !input.EndsWith(this.i(), StringComparison.Ordinal);
						if (flag)
						{
							input += this.i();
						}
						// The final text is kept in N and then sent as bytes on Y.
						this.N = input;
						this.Y.rL(StringHelper2.iU(this.N));
						flag = (this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0));
						if (flag)
						{
							while (!this.kqg)
							{
								this.HI();
							}
						}
					}
				}
				finally
				{
					this.Hx();
				}
			}
			finally
			{
				bool flag;
				if (flag = lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public override void NotifyStatus(int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.pV(code, message);
			}
		}

		public override void NotifyWarning(int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.pa(code, message);
			}
		}

		public override void NotifyInfo(int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.px(code, message);
			}
		}

		public override void NotifyDataOut(byte[] data)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.ErN(data);
			}
		}

		/// <summary>
		/// Every packet is forwarded to the listener, but prompt checks run only when a shell
		/// prompt or expression is set.
		/// </summary>
		public override void ProcessInput(byte[] data)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.ErV(data);
			}
			flag = (this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0));
			if (flag)
			{
				this.outputBuffer.X(data);
				// The user prompt is checked first, then the password prompt, and the shell prompt
				// only when neither matches. A packet that triggers an answer leaves kqg
				// unchanged.
				flag = this.EndsWithPrompt(this.outputBuffer.g(), this.extraUserPrompt);
				if (flag)
				{
					this.lN(this.AppendLineEnding(this.extraUser));
				}
				else
				{
					flag = this.EndsWithPrompt(this.outputBuffer.g(), this.extraPasswordPrompt);
					if (flag)
					{
						this.lN(this.AppendLineEnding(this.extraPassword));
					}
					else
					{
						this.kqg = (this.EndsWithPrompt(this.outputBuffer.g(), this.shellPrompt) || this.MatchesPattern(this.outputBuffer.g(), this.shellPromptExpression));
					}
				}
				this.outputBuffer.g(data);
			}
		}

		/// <summary>
		/// Decodes the value, adds i() only if it is not already at the end, and re-encodes it, so
		/// each answer is sent as one line.
		/// </summary>
		private byte[] AppendLineEnding(byte[] value)
		{
			string text = StringHelper2.ic(value);
			byte[] result;
			bool flag = text.EndsWith(this.i(), StringComparison.Ordinal);
			if (!flag)
			{
				text += this.i();
			}
			result = StringHelper2.iU(text);
			return result;
		}

		/// <summary>
		/// An empty prompt returns false. Otherwise ByteAccumulator.L is tried on the full output,
		/// and once more with trailing spaces (byte 32) removed. For example, the three-byte output
		/// "$  " is retried as "$", while output made only of spaces, or with no trailing space,
		/// gets no retry.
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
		/// A null or empty pattern never matches. Otherwise the whole decoded output is tested by a
		/// WildcardMatcher built with option 2.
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
