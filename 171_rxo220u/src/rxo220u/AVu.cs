/*
 * Runs one command over an exec channel and can stream a local file to it as standard input. ssN
 * sends the "exec" request with the command from q(). V steps a state machine: 0 initialises, 1
 * opens the file named by w(), 2 sends it in 16384-byte chunks, and 3 finishes, optionally waiting
 * through d() for the process to end. Errors are kept in j, reported through J.V and raised to
 * synchronous callers. AVk is a plain holder of public fields.
 */
using System;

using rxo130u;
using rxo131u;
using rxo132u;
using rxo70u;
using rxo71u;

namespace rxo220u
{
	internal sealed class AVu : AVf
	{
		/// <summary>
		/// Non-null only while standard input is being streamed. It is closed and set to null at
		/// end of file or on any failure.
		/// </summary>
		private Atu stdInFile = null;

		public AVu(string c) : base(c)
		{
		}

		public override void ssg()
		{
			base.ssg();
		}

		public override void ssN(AVR c)
		{
			base.ssN(c);
			c.R(this, "exec", this.q());
			this.G(false);
			((AVB) this).q = 0;
		}

		public override void QX(AVB c)
		{
			base.QX(c);
		}

		public override void ssX()
		{
			// State 0 is not advanced here, so a run must be started by calling V().
			if (this.e && ((AVB) this).q != 0)
			{
				this.V();
			}
		}

		public string V()
		{
			do
			{
				try
				{
					// An error stored in j by an earlier step is raised at the start of the next
					// step, so it goes through the same catch and finish path.
					if (((AVB) this).q != 0 && this.j != null)
					{
						throw this.j;
					}
					switch (((AVB) this).q)
					{
						case 0:
						{
							this.j = null;
							if (this.e)
							{
								base.V = this.J.ssQ();
							}
							((AVB) this).q = 1;
							break;
						}
						case 1:
						{
							// When a file is already open in state 1, one chunk is sent and the
							// state stays 1.
							if (this.stdInFile != null)
							{
								try
								{
									int count = 0;
									Byte [] chunk = new Byte [16384];
									if ((count = this.stdInFile.HF(chunk, 0, chunk.Length)) > 0)
									{
										this.x(chunk, 0, count);
										break;
									}
								}
								catch (System.IO.IOException ex)
								{
									throw new Adl(305, "Could not send std in to executing command: " + Adl.O(ex));
								}
							}
							if (!AMf.Tf(this.w()))
							{
								try
								{
									this.stdInFile = new Atu(this.w());
									this.J.Xm("[StdInFile] Start sending \"" + this.p + "\".");
									this.N = 0;
								}
								catch (System.Exception ex)
								{
									throw new Adl(305, "An I/O exception has occurred: " + Adl.O(ex));
								}
							}
							((AVB) this).q = 2;
							this.SendStdInChunk();
							break;
						}
						case 2:
						{
							this.SendStdInChunk();
							break;
						}
					}
				}
				catch (System.Exception ex)
				{
					// On any failure the file is closed (close errors are ignored), and the error
					// is stored, reported and forced to state 3.
					try
					{
						this.stdInFile.XD();
					}
					catch (System.Exception)
					{
					}
					this.stdInFile = null;
					if (ex is Adl)
					{
						this.j = (Adl) ex;
					}
					else
					{
						this.j = new Adl(ex);
					}
					this.J.V(base.V, this.j.m(), this.j.f());
					((AVB) this).q = 3;
				}
				if (((AVB) this).q == 3)
				{
					this.Pb();
					// Waits for the process to end through d() only when Pm() is non-null and its
					// S() is above 0.
					if (this.Pm() != null && ((Wfu) this.Pm()).S() > 0)
					{
						this.d();
					}
					((AVB) this).q = 0;
					break;
				}
			}
			while (!this.e);
			if (!this.e && this.j != null)
			{
				throw this.j;
			}
			string result = base.V;
			return result;
		}

		/// <summary>
		/// Each call sends at most one chunk, adds its size to N and keeps the current state. At
		/// end of file it closes the stream, clears p and sets state 3. For example, a 40000-byte
		/// file takes four calls: 16384, 16384, 7232, then end of file.
		/// </summary>
		private void SendStdInChunk()
		{
			if (this.stdInFile != null)
			{
				try
				{
					int count = 0;
					Byte [] chunk = new Byte [16384];
					if ((count = this.stdInFile.HF(chunk, 0, chunk.Length)) > 0)
					{
						this.x(chunk, 0, count);
						this.N += count;
						this.J.Xm("[StdInFile] " + this.N + " bytes sent for \"" + this.p + "\".");
						return;
					}
					this.J.Xm("[StdInFile] Finish sending \"" + this.p + "\".");
				}
				catch (System.IO.IOException ex)
				{
					throw new Adl(305, "An I/O exception has occurred: " + Adl.O(ex));
				}
				try
				{
					this.stdInFile.XD();
				}
				catch (System.Exception)
				{
				}
				this.stdInFile = null;
			}
			this.p = "";
			((AVB) this).q = 3;
		}

		/// <summary>
		/// Pumps J.bA() until m() is true. It throws Adl 1001 if J.Xi() reports false first. Adl
		/// errors from Pq() are reported through J.V rather than thrown.
		/// </summary>
		public void d()
		{
			while (!this.m())
			{
				this.J.bA();
				if (this.m())
				{
					break;
				}
				if (!this.J.Xi())
				{
					throw new Adl(1001, "Command execution failed: server disconnected before the process exited.");
				}
			}
			try
			{
				this.Pq();
			}
			catch (Adl ex)
			{
				this.J.V(base.V, ex.m(), ex.f());
			}
		}

		public override void ssZ()
		{
			this.G(true);
			if (this.e)
			{
				int errorCode = this.j != null ? this.j.m() : 0;
				string errorMessage = this.j != null ? this.j.f() : "";
				this.J.G(base.V, errorCode, errorMessage, this.f());
			}
			AMG.n(this.n);
			((AVB) this).f();
		}
	}

	/// <summary>
	/// Data holder with public fields and default values and no behaviour of its own.
	/// </summary>
	internal sealed class AVk
	{
		public bool V = true; 
		public long grl = 0L; 
		public Wkt a = null; 
		public string grm = ""; 
		public string q = ""; 
		public string W = ""; 
		public string h = ""; 
		public bool M = false; 

		public AVk()
		{
		}
	}
}
