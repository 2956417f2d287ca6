/*
 * Holds what terminal-style channels share: the terminal request settings, the command and its
 * line ending, the stdin sources, the closed flag and the exit status. Regular data goes to
 * OnErrorData and extended data of type 1 to OnData, and both forward to D when it is set.
 * HandleChannelRequest records exit-status and exit-signal requests. ResetChannel clears only the
 * per-run state, while CopyFrom copies the configuration from another channel.
 */
using System;
namespace QueryRewriting
{
	internal class TerminalChannelBase : ChannelBase2
	{
		/// <summary>
		/// ResetChannel does not touch the terminal settings below, so they carry over between runs
		/// unless a subclass resets them.
		/// </summary>
		private bool wantReply = true;

		private string terminalType = "vt100";

		private int terminalWidth = 80;

		private int terminalHeight = 24;

		private bool modesSent = false;

		private byte[] terminalModes = EmptyBytes.D;

		private bool closed = false;

		private int exitStatus = 0;

		/// <summary>
		/// Counts the bytes sent from the stdin file; ExecChannel sets it to zero when it opens the
		/// file.
		/// </summary>
		protected internal long bytesSent = 0L;

		private string command = "";

		private string lineEnding = EmptyBytes.q;

		private string exitErrorMessage = "";

		protected internal string stdInFile = "";

		protected internal OutputStream stdIn = null;

		public TerminalChannelBase(string name) : base(name)
		{
		}

		/// <summary>
		/// Per-run fields return to their defaults and the state goes back to 0. The command and
		/// stdin file are dropped, so they must be set again before the next run.
		/// </summary>
		public override void ResetChannel()
		{
			this.closed = false;
			this.exitStatus = 0;
			this.bytesSent = 0L;
			base.ktb = 0;
			this.command = "";
			this.lineEnding = EmptyBytes.q;
			this.stdInFile = "";
			this.stdIn = null;
		}

		/// <summary>
		/// Copies configuration only, leaving closed, exitStatus, bytesSent and the state with this
		/// channel. source must be a TerminalChannelBase or the casts throw.
		/// </summary>
		public override void CopyFrom(ChannelBase2 source)
		{
			this.command = ((TerminalChannelBase)source).command;
			this.lineEnding = ((TerminalChannelBase)source).lineEnding;
			this.stdInFile = ((TerminalChannelBase)source).stdInFile;
			this.stdIn = ((TerminalChannelBase)source).stdIn;
			this.wantReply = ((TerminalChannelBase)source).wantReply;
			this.terminalType = ((TerminalChannelBase)source).terminalType;
			this.terminalWidth = ((TerminalChannelBase)source).terminalWidth;
			this.terminalHeight = ((TerminalChannelBase)source).terminalHeight;
			this.modesSent = ((TerminalChannelBase)source).modesSent;
			this.terminalModes = ((TerminalChannelBase)source).terminalModes;
		}

		public void SetClosed(bool value)
		{
			this.closed = value;
		}

		public void SetLineEnding(string value)
		{
			this.lineEnding = value;
		}

		public void SetStdInFile(string value)
		{
			this.stdInFile = value;
		}

		public void SetWantReply(bool value)
		{
			this.wantReply = value;
		}

		public void SetTerminalType(string value)
		{
			this.terminalType = value;
		}

		public void SetTerminalWidth(int value)
		{
			this.terminalWidth = value;
		}

		public void SetTerminalHeight(int value)
		{
			this.terminalHeight = value;
		}

		public void SetModesSent(bool value)
		{
			this.modesSent = value;
		}

		public void SetTerminalModes(byte[] value)
		{
			this.terminalModes = value;
		}

		public bool IsChannelClosed()
		{
			bool result = this.closed;
			return result;
		}

		public int GetExitStatus()
		{
			int result = this.exitStatus;
			return result;
		}

		public string GetCommand()
		{
			string result = this.command;
			return result;
		}

		public string GetLineEnding()
		{
			string result = this.lineEnding;
			return result;
		}

		public string GetStdInFile()
		{
			string result = this.stdInFile;
			return result;
		}

		public bool GetWantReply()
		{
			bool result = this.wantReply;
			return result;
		}

		public string GetTerminalType()
		{
			string result = this.terminalType;
			return result;
		}

		public int GetTerminalWidth()
		{
			int result = this.terminalWidth;
			return result;
		}

		public int GetTerminalHeight()
		{
			int result = this.terminalHeight;
			return result;
		}

		public bool GetModesSent()
		{
			bool result = this.modesSent;
			return result;
		}

		public byte[] GetTerminalModes()
		{
			byte[] result = this.terminalModes;
			return result;
		}

		/// <summary>
		/// Adds the line ending unless StringHelper2.LL(value) is true or the value already ends
		/// with it. With ending E, "ls" is stored as "ls"+E, and "ls"+E is stored unchanged. A
		/// later SetLineEnding does not change a command already stored.
		/// </summary>
		public void SetCommand(string value)
		{
			bool flag = StringHelper2.LL(value) || value.EndsWith(this.lineEnding, StringComparison.Ordinal);
			if (!flag)
			{
				value += this.lineEnding;
			}
			this.command = value;
		}

		public virtual void OnData(byte[] data)
		{
			bool flag = this.D != null;
			if (flag)
			{
				this.D.m(this.r, this, data);
			}
		}

		public virtual void OnErrorData(byte[] data)
		{
			bool flag = this.D != null;
			if (flag)
			{
				this.D.i(this.r, this, data);
			}
		}

		public override void OnClosed()
		{
			this.closed = true;
			global::ArrayHelper.L(this.t);
			this.g();
		}

		/// <summary>
		/// Regular data is handed to OnErrorData, which ShellChannel overrides to look for prompts.
		/// </summary>
		public override void OnDataMessage(EncodeBuffer message)
		{
			byte[] data = message.CL();
			this.OnErrorData(data);
		}

		/// <summary>
		/// Extended data other than type 1 is reported as error 304 and not delivered.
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
				this.OnData(data);
			}
		}

		/// <summary>
		/// The answer is written to handled[0], so callers must pass an array with at least one
		/// element.
		/// </summary>
		public override void HandleChannelRequest(string requestType, EncodeBuffer message, bool[] handled)
		{
			bool flag = !requestType.Equals("exit-status");
			if (flag)
			{
				flag = !requestType.Equals("exit-signal");
				if (flag)
				{
					flag = !(this.D.tQ() && requestType.Equals("keepalive@openssh.com"));
					if (flag)
					{
						handled[0] = true;
					}
					else
					{
						handled[0] = false;
					}
				}
				else
				{
					message.CA();
					message.y();
					this.exitErrorMessage = message.SM("UTF-8");
					message.CA();
					handled[0] = true;
				}
			}
			else
			{
				this.exitStatus = message.CS();
				handled[0] = true;
			}
		}
	}
}
