/*
 * Runs commands over an interactive shell channel and detects when the remote side is ready for
 * input. ssN optionally requests a terminal, starts the shell and blocks until a ready prompt or
 * pattern shows up in the output. After that, pu sends each command and waits for the next ready
 * prompt. Received data flows from sse through the optional outputDecoder into ssv, which collects
 * it in outputBuffer. ssv answers a first or second prompt with its stored response, or otherwise
 * sets the ready flag that base.m() reads. The ready waits in ssN and pu are used only when
 * readyPrompt is non-empty or readyPattern is non-null and non-empty.
 */
using System;
using System.Security;

using rxo130u;
using rxo131u;
using rxo132u;
using rxo142u;
using rxo70u;
using rxo71u;

namespace rxo220u
{
	internal sealed class AVO : AVf
	{
		/// <summary>
		/// ssN sends the terminal request only while this is true. Every field default here is
		/// repeated in ssg, so change both places together.
		/// </summary>
		private bool requestPty = true; 
		private bool ptyOption = false; 
		private int terminalWidth = 80; 
		private int terminalHeight = 24; 
		/// <summary>
		/// A prompt array of length 0 never matches in MatchesPrompt, so that prompt or response
		/// pair is effectively switched off.
		/// </summary>
		private Byte [] terminalModes = Wkl.H; 
		private Byte [] firstPrompt = Wkl.H; 
		private Byte [] firstResponse = Wkl.H; 
		private Byte [] secondPrompt = Wkl.H; 
		private Byte [] secondResponse = Wkl.H; 
		private Byte [] readyPrompt = Wkl.H; 
		private String terminalType = "vt100"; 
		private String readyPattern = ""; 
		/// <summary>
		/// Holds received output for prompt matching. It is cleared with f() before each command,
		/// after the shell is ready and in ssg, so text from earlier output cannot satisfy a later
		/// wait.
		/// </summary>
		private AMZ outputBuffer = new AMZ(); 
		/// <summary>
		/// When set, sse and sso pass every payload through its h() before the data is matched or
		/// forwarded.
		/// </summary>
		private AVh outputDecoder = null; 

		public AVO(String c) : base(c)
		{
		}

		public void i(bool c)
		{
			this.requestPty = c;
		}

		public void b(bool c)
		{
			this.ptyOption = c;
		}

		public void A(int c)
		{
			this.terminalWidth = c;
		}

		public void w(int c)
		{
			this.terminalHeight = c;
		}

		public void j(Byte [] c)
		{
			this.terminalModes = c;
		}

		public void n(Byte [] c)
		{
			this.firstPrompt = c;
		}

		public void l(Byte [] c)
		{
			this.firstResponse = c;
		}

		public void Y(Byte [] c)
		{
			this.secondPrompt = c;
		}

		public void S(Byte [] c)
		{
			this.secondResponse = c;
		}

		public void G(Byte [] c)
		{
			this.readyPrompt = c;
		}

		public void q(String c)
		{
			this.terminalType = c;
		}

		public void R(String c)
		{
			this.readyPattern = c;
		}

		public bool x()
		{
			bool result = this.requestPty;
			return result;
		}

		public bool p()
		{
			bool result = this.ptyOption;
			return result;
		}

		public int V()
		{
			int result = this.terminalWidth;
			return result;
		}

		public int h()
		{
			int result = this.terminalHeight;
			return result;
		}

		public Byte [] q()
		{
			Byte [] result = this.terminalModes;
			return result;
		}

		public Byte [] E()
		{
			Byte [] result = this.firstPrompt;
			return result;
		}

		public Byte [] K()
		{
			Byte [] result = this.firstResponse;
			return result;
		}

		public Byte [] m()
		{
			Byte [] result = this.secondPrompt;
			return result;
		}

		public Byte [] l()
		{
			Byte [] result = this.secondResponse;
			return result;
		}

		public Byte [] f()
		{
			Byte [] result = this.readyPrompt;
			return result;
		}

		public String w()
		{
			String result = this.terminalType;
			return result;
		}

		public String z()
		{
			String result = this.readyPattern;
			return result;
		}

		public AMZ px()
		{
			AMZ result = this.outputBuffer;
			return result;
		}

		public void z(AVh c)
		{
			this.outputDecoder = c;
		}

		public AVh pp()
		{
			AVh result = this.outputDecoder;
			return result;
		}

		public override void ssg()
		{
			this.requestPty = true;
			this.ptyOption = false;
			this.terminalWidth = 80;
			this.terminalHeight = 24;
			this.terminalModes = Wkl.H;
			this.firstPrompt = Wkl.H;
			this.firstResponse = Wkl.H;
			this.secondPrompt = Wkl.H;
			this.secondResponse = Wkl.H;
			this.readyPrompt = Wkl.H;
			this.terminalType = "vt100";
			this.readyPattern = "";
			this.outputBuffer.f();
			base.ssg();
		}

		/// <summary>
		/// The terminal request comes before the "shell" request, so the shell starts with that
		/// terminal. Afterwards the ready flag is cleared with G(false) and the buffer is emptied,
		/// so the first command waits for a fresh prompt rather than the login prompt.
		/// </summary>
		public override void ssN(AVR c)
		{
			base.ssN(c);
			if (this.requestPty)
			{
				c.j(this, this.terminalType, this.terminalWidth, this.terminalHeight, this.ptyOption, AMf.Tc(this.terminalModes));
			}
			c.R(this, "shell", null);
			if (this.readyPrompt.Length > 0 || (this.readyPattern != null && this.readyPattern.Length > 0))
			{
				// Pumps J.bA() until base.m() reports true. In this class the flag is set through
				// base.G in ssv when the ready prompt or pattern matches.
				while (!base.m())
				{
					this.J.bA();
				}
			}
			base.G(false);
			this.px().f();
			((AVB) this).q = 0;
		}

		/// <summary>
		/// c must be an AVO, otherwise the cast throws InvalidCastException. Byte arrays and
		/// outputDecoder are shared by reference with c, not copied.
		/// </summary>
		public override void QX(AVB c)
		{
			this.requestPty = ((AVO) c).requestPty;
			this.ptyOption = ((AVO) c).ptyOption;
			this.terminalWidth = ((AVO) c).terminalWidth;
			this.terminalHeight = ((AVO) c).terminalHeight;
			this.terminalModes = ((AVO) c).terminalModes;
			this.firstPrompt = ((AVO) c).firstPrompt;
			this.firstResponse = ((AVO) c).firstResponse;
			this.secondPrompt = ((AVO) c).secondPrompt;
			this.secondResponse = ((AVO) c).secondResponse;
			this.readyPrompt = ((AVO) c).readyPrompt;
			this.terminalType = ((AVO) c).terminalType;
			this.readyPattern = ((AVO) c).readyPattern;
			this.outputBuffer = ((AVO) c).outputBuffer;
			this.outputDecoder = ((AVO) c).outputDecoder;
			base.QX(c);
		}

		public override void ssX()
		{
			// When e is set, each ssX call advances pu by one pass instead of blocking.
			if (this.e)
			{
				this.pu();
			}
		}

		/// <summary>
		/// Runs the command state machine: 0 sends the command, 2 waits for readiness, and 3
		/// finishes and resets to 0. When e is false it loops until state 3 and then throws any
		/// stored error. When e is true it makes one pass per call and reports the outcome through
		/// J.G. It returns base.V.
		/// </summary>
		public String pu()
		{
			do
			{
				try
				{
					switch (((AVB) this).q)
					{
						case 0:
						{
							// An empty command sends nothing. When e is false, the state passes
							// through 3 so the do/while ends.
							if (!AMf.Tf(base.q()))
							{
								if (this.e)
								{
									base.V = this.J.ssQ();
								}
								Byte [] command = AMf.TI(base.q());
								// The error, ready flag and buffer are reset before sending, so
								// only output produced after this command can mark it done.
								base.j = null;
								base.G(false);
								this.px().f();
								this.x(command, 0, command.Length);
								((AVB) this).q = 2;
							}
							else if (!this.e)
							{
								((AVB) this).q = 3;
							}
							break;
						}
						case 2:
						{
							if (this.readyPrompt.Length > 0 || (this.readyPattern != null && this.readyPattern.Length > 0))
							{
								// With e set, this runs bA only once per call and stays in state 2
								// until m() turns true on a later call.
								do
								{
									this.J.bA();
								}
								while (!this.e && !base.m());
								if (base.m())
								{
									((AVB) this).q = 3;
								}
							}
							else
							{
								((AVB) this).q = 3;
							}
							break;
						}
					}
				}
				catch (Exception ex)
				{
					// Any failure is wrapped as Adl, reported through J.V and forced to state 3,
					// so the completion step still runs.
					if (ex is Adl)
					{
						base.j = (Adl) ex;
					}
					else
					{
						base.j = new Adl(ex);
					}
					this.J.V(base.V, base.j.m(), base.j.f());
					((AVB) this).q = 3;
				}
				if (((AVB) this).q == 3)
				{
					if (this.e)
					{
						// A run without an error is reported with code 0 and an empty message.
						int errorCode = base.j != null ? base.j.m() : 0;
						String errorMessage = base.j != null ? base.j.f() : "";
						this.J.G(base.V, errorCode, errorMessage, base.f());
						this.A("");
					}
					((AVB) this).q = 0;
					break;
				}
			}
			while (!this.e);
			// Only synchronous callers see the error as an exception. Callers running with e get
			// it only through J.V and J.G.
			if (!this.e && base.j != null)
			{
				throw base.j;
			}
			String result = base.V;
			return result;
		}

		public override void ssr(Byte [] c)
		{
			if (this.J != null)
			{
				this.J.K(base.V, this, c);
			}
		}

		public override void ssv(Byte [] c)
		{
			base.ssv(c);
			// Checking order: the first prompt beats the second, and both beat the ready check.
			// Sending a response leaves the ready flag unchanged. Otherwise the flag is set to
			// true or false on every chunk, depending on whether the ready prompt or pattern
			// matches the buffer.
			if (this.readyPrompt.Length > 0 || (this.readyPattern != null && this.readyPattern.Length > 0))
			{
				this.outputBuffer.m(c);
				if (this.MatchesPrompt(this.outputBuffer.j(), this.firstPrompt))
				{
					base.S(this.WithLineEnding(this.firstResponse));
				}
				else
				{
					if (this.MatchesPrompt(this.outputBuffer.j(), this.secondPrompt))
					{
						base.S(this.WithLineEnding(this.secondResponse));
					}
					else
					{
						base.G(this.MatchesPrompt(this.outputBuffer.j(), this.readyPrompt) || this.MatchesPattern(this.outputBuffer.j(), this.readyPattern));
					}
				}
				this.outputBuffer.U(c);
			}
		}

		public override void sse(WZM c)
		{
			Byte [] data = c.po();
			if (this.outputDecoder != null)
			{
				data = this.outputDecoder.h(data);
			}
			this.ssv(data);
		}

		public override void sso(WZM c)
		{
			int dataType = c.j();
			// Only extended data of type 1 is decoded and forwarded through ssr. Any other type is
			// reported with code 304 and dropped.
			if (dataType == 1)
			{
				Byte [] data = c.po();
				if (this.outputDecoder != null)
				{
					data = this.outputDecoder.h(data);
				}
				this.ssr(data);
			}
			else
			{
				this.J.V(base.V, 304, "Unexpected channel extended data type: " + dataType + ".");
			}
		}

		/// <summary>
		/// Appends the string from i() unless the response already ends with it (ordinal
		/// comparison). For example, if i() were "\n", then "yes" becomes "yes\n" and "yes\n" stays
		/// the same.
		/// </summary>
		private Byte [] WithLineEnding(Byte [] response)
		{
			String text = AMf.Tc(response);
			if (!text.EndsWith(this.i(), StringComparison.Ordinal))
			{
				text += this.i();
			}
			Byte [] result = AMf.TI(text);
			return result;
		}

		/// <summary>
		/// An empty prompt returns false. Otherwise AMZ.h is tried on the whole buffer, then once
		/// more with trailing spaces (byte 32) removed. For example, a 6-byte buffer ending in two
		/// spaces is retried on its first 4 bytes. An all-space buffer, or one with no trailing
		/// space, is not retried.
		/// </summary>
		private bool MatchesPrompt(Byte [] buffer, Byte [] prompt)
		{
			bool result;
			if (prompt.Length <= 0)
			{
				result = false;
			}
			else
			{
				result = AMZ.h(buffer, prompt);
				if (!result)
				{
					int length = buffer.Length;
					while (length > 0 && buffer[length - 1] == 32)
					{
						length--;
					}
					if (length > 0 && length < buffer.Length)
					{
						Byte [] trimmed = new Byte [length];
						AtB.A(buffer, 0, trimmed, 0, length);
						result = AMZ.h(trimmed, prompt);
					}
				}
			}
			return result;
		}

		private bool MatchesPattern(Byte [] buffer, String pattern)
		{
			bool result;
			if (pattern != null && pattern.Length > 0)
			{
				// A new AMu is built from the pattern on every call and tested against the text of
				// the whole buffer.
				AMu matcher = new AMu(pattern, 2);
				result = matcher.U(AMf.Tc(buffer));
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
