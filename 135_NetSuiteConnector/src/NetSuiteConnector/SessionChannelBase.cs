/*
 * Common base for session channels: it holds terminal settings, the command, the line ending, the
 * standard-input source and exit results, and turns channel events into calls on kbe with kbd.
 * Channel data goes to HandleInput and extended data of type 1 to HandleOutput. Exit-status and
 * exit-signal requests fill exitStatus and exitErrorMessage. OnClose sets the finished flag that
 * the waiting loops in ExecChannel and ShellChannel poll.
 */
using System;

namespace NetSuiteConnector
{
	internal class SessionChannelBase : ChannelBase
	{
		/// <summary>
		/// Defaults are pty on, vt100, and 80 columns by 24 rows; ShellChannel.Reset restores them,
		/// but this class's Reset does not.
		/// </summary>
		private bool ptyEnabled = true;

		private string terminalType = "vt100";

		private int terminalWidth = 80;

		private int terminalHeight = 24;

		private bool ansiStripped = false;

		private byte[] terminalModes = ChannelDefaults.Q;

		private bool finished = false;

		private int exitStatus = 0;

		protected internal long bytesSent = 0;

		private string command = "";

		private string lineEnding = ChannelDefaults.u;

		private string exitErrorMessage = "";

		protected internal string stdInPath = "";

		protected internal ByteSink stdInStream = null;


		public SessionChannelBase(string c) : base(c)
		{
		}

		/// <summary>
		/// Clears run state, the command, the line ending and the input source; terminal settings
		/// and exitErrorMessage are kept, and the base Reset is not called.
		/// </summary>
		public override void Reset()
		{
			finished = false;

			exitStatus = 0;
			bytesSent = 0;

			X = 0;

			command = "";

			lineEnding = ChannelDefaults.u;

			stdInPath = "";

			stdInStream = null;

			return;
		}

		public override void CopyFrom(ChannelBase c)
		{
			// The cast throws for a ChannelBase that is not a SessionChannelBase. Array and stream
			// references are shared rather than copied, and run state is left alone.
			command = ((SessionChannelBase)c).command;

			lineEnding = ((SessionChannelBase)c).lineEnding;
			stdInPath = ((SessionChannelBase)c).stdInPath;

			stdInStream = ((SessionChannelBase)c).stdInStream;


			ptyEnabled = ((SessionChannelBase)c).ptyEnabled;

			terminalType = ((SessionChannelBase)c).terminalType;
			terminalWidth = ((SessionChannelBase)c).terminalWidth;
			terminalHeight = ((SessionChannelBase)c).terminalHeight;
			ansiStripped = ((SessionChannelBase)c).ansiStripped;

			terminalModes = ((SessionChannelBase)c).terminalModes;

			return;
		}


		public void SetFinished(bool c)
		{
			finished = c;

			return;
		}

		public void SetLineEnding(string c)
		{
			lineEnding = c;

			return;
		}

		public void SetStdInPath(string c)
		{
			stdInPath = c;

			return;
		}

		public void SetPtyEnabled(bool c)
		{
			ptyEnabled = c;

			return;
		}

		public void SetTerminalType(string c)
		{
			terminalType = c;

			return;
		}

		public void SetTerminalWidth(int c)
		{
			terminalWidth = c;

			return;
		}

		public void SetTerminalHeight(int c)
		{
			terminalHeight = c;

			return;
		}

		public void SetAnsiStripped(bool c)
		{
			ansiStripped = c;

			return;
		}

		public void SetTerminalModes(byte[] c)
		{
			terminalModes = c;

			return;
		}


		public bool IsFinished()
		{
			bool c;


			c = finished;

			return c;
		}

		public int GetExitStatus()
		{
			int c;


			c = exitStatus;

			return c;
		}

		public string GetCommand()
		{
			string c;


			c = command;

			return c;
		}

		public string GetLineEnding()
		{
			string c;


			c = lineEnding;

			return c;
		}

		public string GetStdInPath()
		{
			string c;


			c = stdInPath;

			return c;
		}

		public bool IsPtyEnabled()
		{
			bool c;


			c = ptyEnabled;

			return c;
		}

		public string GetTerminalType()
		{
			string c;


			c = terminalType;

			return c;
		}

		public int GetTerminalWidth()
		{
			int c;


			c = terminalWidth;

			return c;
		}

		public int GetTerminalHeight()
		{
			int c;


			c = terminalHeight;

			return c;
		}

		public bool IsAnsiStripped()
		{
			bool c;


			c = ansiStripped;

			return c;
		}

		public byte[] GetTerminalModes()
		{
			byte[] c;


			c = terminalModes;

			return c;
		}


		public void SetCommand(string c)
		{
			bool e;


			// The current lineEnding is appended unless EdiText.eU(c) is true or it is already
			// there, so set the line ending before the command; with "\r\n", "dir" becomes
			// "dir\r\n".
			e = EdiText.eU(c) || c.EndsWith(lineEnding, StringComparison.Ordinal);

			if (!e)
			{
				c += lineEnding;
			}

			command = c;

			return;
		}

		public virtual void HandleOutput(byte[] c)
		{
			bool e;


			e = kbe != null;

			if (e)
			{
				kbe.V(kbd, this, c);
			}

			return;
		}

		public virtual void HandleInput(byte[] c)
		{
			bool e;


			e = kbe != null;

			if (e)
			{
				kbe.N(kbd, this, c);
			}

			return;
		}

		public override void OnClose()
		{
			finished = true;

			DictionaryHelper.d(kbf);
 
			base.C();

			return;
		}

		public override void OnChannelData(ByteStream c)
		{
			byte[] e;


			e = c.FQ();

			HandleInput(e);

			return;
		}

		public override void OnExtendedData(ByteStream c)
		{
			int e;

			byte[] j;

			bool n;


			e = c.Fb();

			// Only type 1, which the SSH connection protocol uses for stderr, is passed on; any
			// other type is reported with code 304 and dropped.
			n = !(e == 1);

			if (!n)
			{
				j = c.FQ();

				HandleOutput(j);
			}
			else
			{
				kbe.x(kbd, 304, "Unexpected channel extended data type: " + e + ".");
			}

			return;
		}

		public override void OnRequest(string c, ByteStream e, bool[] j)
		{
			bool n;

			n = !c.Equals("exit-status");

			if (!n)
			{
				exitStatus = e.Fb();
			}
			else
			{
				n = !c.Equals("exit-signal");

				if (!n)
				{
					// The exit-signal payload holds the signal name, a core-dump flag, the error
					// message and a language tag, in that order; only the third, read as UTF-8, is
					// kept.
					e.FC();
					e.H();
					exitErrorMessage = e.YJ("UTF-8");
					e.FC();
				}
				else
				{
					n = !kbe.WV() || !c.Equals("keepalive@openssh.com");

					if (!n)
					{
						j[0] = false;

						return;
					}
				}
			}

			j[0] = true;

			return;
		}
	}
}
