/*
 * Base for session channels. It holds terminal options (pty flag, type, an 80x24 default size,
 * strip flag, payload), the command with its line delimiter, the stdin path and stream, and the
 * finished flag and exit status. Subclasses read these options in Execute. Incoming data is routed
 * as follows: OnChannelData goes to OnStandardOutput, and extended type 1 goes to OnStandardError;
 * both forward to M together with B. OnRequest records the exit status and exit-signal text, and
 * OnClose sets finished and pulses lcg.
 */
using System;

namespace ConnectionProperties
{
	class SessionChannelBase : ChannelBase2
	{
		// terminal option
		private bool ptyRequested = true;
		private System.String terminalType = "vt100";
		private int terminalWidthCharacters = 80;
		private int terminalHeightRows = 24;
		private bool stripAnsi = false;
		private byte [] payload = ArrayDefaults.U;

		private bool finished = false;
		private int exitStatus = 0;
		protected internal long bytesSent = 0L;
		private System.String terminalLineDelimiter = ArrayDefaults.R;
		private System.String shellCommand = "";
		private System.String exitSignalMessage = "";
		protected internal System.String stdInPath = "";
		protected internal BodyStream window = null;

		public SessionChannelBase(System.String methodName) : base(methodName)
		{}

		/// <summary>
		/// Clears run state and G but keeps the terminal options, so subclasses must reset those
		/// themselves.
		/// </summary>
		public override void Reset()
		{
			finished = false;
			exitStatus = 0;
			bytesSent = 0L;
			G = 0;
			terminalLineDelimiter = ArrayDefaults.R;
			shellCommand = "";
			stdInPath = "";
			window = null;
		}

		public override void CopyFrom(ChannelBase2 fromObject)
		{
			// fromObject must be a SessionChannelBase or the cast throws. finished, exitStatus and
			// bytesSent are not copied, and the payload array and window stream are shared by
			// reference.
			shellCommand = ((SessionChannelBase) fromObject).shellCommand;
			terminalLineDelimiter = ((SessionChannelBase) fromObject).terminalLineDelimiter;
			stdInPath = ((SessionChannelBase) fromObject).stdInPath;
			window = ((SessionChannelBase) fromObject).window;
			// terminal
			ptyRequested = ((SessionChannelBase) fromObject).ptyRequested;
			terminalType = ((SessionChannelBase) fromObject).terminalType;
			terminalWidthCharacters = ((SessionChannelBase) fromObject).terminalWidthCharacters;
			terminalHeightRows = ((SessionChannelBase) fromObject).terminalHeightRows;
			stripAnsi = ((SessionChannelBase) fromObject).stripAnsi;
			payload = ((SessionChannelBase) fromObject).payload;
		}

		public void SetFinished(bool Val)
		{
			finished = Val;
		}

		public void SetCommand(System.String S)
		{
			// The delimiter is appended unless the command is empty per qR or already ends with
			// it. With delimiter "\n", "ls" becomes "ls\n" and "ls\n" stays unchanged. The
			// delimiter is read at call time, so a later SetLineEnding does not alter a stored
			// command.
			if (!(StringUtil.qR(S) || S.EndsWith(terminalLineDelimiter, StringComparison.Ordinal)))
			{S = S + terminalLineDelimiter;}
			shellCommand = S;
		}

		public void SetStdInPath(System.String S)
		{
			stdInPath = S;
		}

		public void SetPtyRequested(bool yes)
		{
			ptyRequested = yes;
		}
		public void SetTerminalType(System.String type)
		{
			terminalType = type;
		}
		public void SetTerminalWidth(int O)
		{
			terminalWidthCharacters = O;
		}
		public void SetTerminalHeight(int O)
		{
			terminalHeightRows = O;
		}
		public void SetStripAnsi(bool yes)
		{
			stripAnsi = yes;
		}
		public void SetPayload(byte [] val)
		{
			payload = val;
		}

		public bool IsFinished()
		{
			bool val;
			val = finished;

			return val;
		}

		public int GetExitStatus()
		{
			int val;
			val = exitStatus;

			return val;
		}

		public System.String GetCommand()
		{
			System.String S;
			S = shellCommand;

			return S;
		}

		public System.String GetLineEnding()
		{
			System.String delim;
			delim = terminalLineDelimiter;

			return delim;
		}

		public System.String GetStdInPath()
		{
			System.String S;
			S = stdInPath;

			return S;
		}

		public bool GetPtyRequested()
		{
			bool yes;
			yes = ptyRequested;

			return yes;
		}
		public System.String GetTerminalType()
		{
			System.String Type;
			Type = terminalType;

			return Type;
		}
		public int GetTerminalWidth()
		{
			int O;
			O = terminalWidthCharacters;

			return O;
		}
		public int GetTerminalHeight()
		{
			int O;
			O = terminalHeightRows;

			return O;
		}
		public bool GetStripAnsi()
		{
			bool yes;
			yes = stripAnsi;

			return yes;
		}
		public byte [] GetPayload()
		{
			byte [] val;
			val = payload;

			return val;
		}

		/// <summary>
		/// Sets the terminal line delimiter.
		/// </summary>
		public void SetLineEnding(System.String delim)
		{
			terminalLineDelimiter = delim;
		}

		public virtual void OnStandardError(byte[] data)
		{
			// Output and error data are dropped while M is null.
			if (M != null)
			{
				M.D(B, this, data);
			}
		}

		public virtual void OnStandardOutput(byte[] data)
		{
			if (M != null)
			{
				M.y(B, this, data);
			}
		}

		public override void OnClose()
		{
			// Finished is set before lcg is pulsed, so a woken waiter sees the channel as done.
			finished = true;
			SystemUtil.PulseAll(lcg);
			base.s();
		}

		public override void OnChannelData(SshPacket Data)
		{
			byte[] Packet = Data.R();
			OnStandardOutput(Packet);
		}

		public override void OnExtendedData(SshPacket Data)
		{
			// Only extended type 1 goes to standard error. Any other type is reported with code
			// 304 and its data is discarded.
			int dataType = Data.H();
			if (dataType == 1)
			{
				OnStandardError(Data.R());
			}
			else
			{
				M.g(B, 304, "Unexpected channel extended data type: " + dataType + ".");
			}
		}

		public override void OnRequest(System.String requestType, SshPacket Data, bool[] reply)
		{
			if (requestType.Equals("exit-status"))
			{
				// Stores the value read by H. Every request except the keepalive case below ends
				// with reply[0] set to true, including unknown types.
				exitStatus = Data.H();
			}
			else if (requestType.Equals("exit-signal"))
			{
				// Of the exit-signal fields only the third, read as UTF-8, is kept; the others are
				// read only to advance through the packet.
				Data.w();
				Data.N();
				exitSignalMessage = Data.tO("UTF-8");
				Data.w();
			}
			else if (M.GetOpenSshCompatible() && requestType.Equals("keepalive@openssh.com"))
			{
				// In OpenSSH-compatible mode a keepalive gets a false reply and the method returns
				// early.
				reply[0] = false;
				return;
			}
			reply[0] = true;
		}
	}
}
