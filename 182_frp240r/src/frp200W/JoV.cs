/*
 * Drives a command through a chain of handlers that subclasses supply through UE, then reports
 * completion on the command's b() object. The private n checks that the command's a() holds,
 * optionally asks g, registers with b().r, and runs handlers until one reports p() true. That
 * handler is kept in pendingHandler, so a later call resumes from it. After the run, the command's
 * e() messages are joined into errorText and b().I is told whether to treat the run as finished.
 */
using System;

namespace frp200W
{
	internal abstract class JoV<JoR> : Jlc where JoR : Jcx
	{
		/// <summary>
		/// Passes a null command, and its UE yields null every time, so it never offers a handler.
		/// </summary>
		internal sealed class AE : JoV<Jcx>
		{
			internal AE() : base(null)
			{
			}
			protected internal override JPZ<Jcx> UE(JPZ<Jcx> b)
			{
				JPZ<Jcx> c = null;
				return c;
			}
		}
		private string errorText;
		private JoR command;
		/// <summary>
		/// Handler that reported p() true on the last run; the next run starts from it rather than
		/// asking UE for a first handler.
		/// </summary>
		private JPZ<JoR> pendingHandler;
		/// <summary>
		/// Counter that numbers timeout messages; because the field is static in a generic class,
		/// each JoR type keeps its own count.
		/// </summary>
		private static int U = 1;
		/// <summary>
		/// Given the previous handler (null on the first request), returns the next one; null ends
		/// the chain.
		/// </summary>
		protected internal abstract JPZ<JoR> UE(JPZ<JoR> b);
		protected internal JoV(JoR b)
		{
			this.command = b;
		}
		public void Uy(bool b)
		{
			this.n(true, b);
		}
		public void RP()
		{
			this.n(false, false);
		}
		public void Rh()
		{
			bool flag = this.command.t() == null;
			if (!flag)
			{
				this.command.t().D(true);
			}
		}
		private void n(bool b, bool c)
		{
			bool flag = !this.command.a();
			if (!flag)
			{
				bool flag2;
				if (b)
				{
					flag2 = this.command.g(c);
				}
				else
				{
					flag2 = true;
				}
				bool flag3 = !flag2;
				if (!flag3)
				{
					bool flag4 = false;
					try
					{
						Jbk jbk = this.command.b().r(this);
						bool flag5;
						// Rechecked after registering with r: the chain runs only if a() has
						// become false or a paused handler is waiting.
						if (this.command.a())
						{
							flag5 = this.Rd();
						}
						else
						{
							flag5 = true;
						}
						bool flag6 = !flag5;
						if (!flag6)
						{
							JPZ<JoR> jPZ;
							if (this.pendingHandler != null)
							{
								jPZ = this.pendingHandler;
							}
							else
							{
								jPZ = this.H(null);
							}
							JPZ<JoR> jPZ2 = jPZ;
							// Cleared before the loop, so afterwards it holds only a handler that
							// paused during this run.
							this.pendingHandler = null;
							while (jPZ2 != null)
							{
								JJy jJy = jPZ2.o(this.command, jbk);
								jPZ2.e(jJy, jbk);
								bool flag7 = jPZ2.p();
								if (flag7)
								{
									this.pendingHandler = jPZ2;
									break;
								}
								// H returns null once the command has an error list, so an error
								// stops the chain.
								jPZ2 = this.H(jPZ2);
							}
						}
					}
					catch (JxZ)
					{
						// A JxZ skips all reporting below, leaving errorText and the b().I call
						// untouched.
						flag4 = true;
					}
					catch (System.Exception ex)
					{
						// Any other exception is recorded on the command through Q and is then
						// reported like a normal run.
						this.command.Q(ex.Message);
					}
					finally
					{
						bool flag8 = !flag4;
						if (flag8)
						{
							Uxx<string> uxx = this.command.e();
							bool flag9 = uxx != null;
							if (flag9)
							{
								// Rebuilt from scratch each time, with a newline after every
								// message: messages "a" and "b" give "a\nb\n".
								this.errorText = "";
								PHT<string> pHT = uxx.n();
								try
								{
									while (pHT.MoveNext())
									{
										string value = pHT.Current;
										this.errorText = this.errorText + value + "\n";
									}
								}
								finally
								{
									if (pHT != null)
									{
										((System.IDisposable)pHT).Dispose();
									}
								}
							}
							JxR jxR = this.command.b();
							JoV<JoR> jbk2 = this;
							bool flag10;
							// Uy runs always report true; RP runs report true only when the error
							// list has at least one entry.
							if (!b)
							{
								if (uxx != null)
								{
									flag10 = (uxx.dv() > 0);
								}
								else
								{
									flag10 = false;
								}
							}
							else
							{
								flag10 = true;
							}
							jxR.I(jbk2, flag10);
						}
					}
				}
			}
		}
		protected internal virtual void e(JoR b)
		{
		}
		protected internal virtual JoV<JoR> t(JPZ<JoR> b, JoR c)
		{
			JoV<JoR> result = null;
			return result;
		}
		public bool Rd()
		{
			return this.pendingHandler != null;
		}
		public bool Rk()
		{
			bool result;
			if (this.command.t() != null)
			{
				result = this.command.t().w();
			}
			else
			{
				result = false;
			}
			return result;
		}
		public string Rl()
		{
			return this.errorText;
		}
		public JlT RO()
		{
			return (JlT)((object)this.command);
		}
		/// <summary>
		/// Asks the subclass for the next handler only while the command's e() is null.
		/// </summary>
		private JPZ<JoR> H(JPZ<JoR> b)
		{
			JPZ<JoR> jPZ = (this.command.e() == null) ? this.UE(b) : null;
			return jPZ;
		}
		public override string ToString()
		{
			return base.ToString() + " <-> " + this.command.ToString();
		}
		/// <summary>
		/// Throws when b is zero or negative, after logging through Jcd.a the same text, which
		/// carries the per-type counter and g.
		/// </summary>
		public static void s(int b, JxR c, string g)
		{
			bool flag = b > 0;
			if (!flag)
			{
				string text = string.Format("{0} {1} [{2}]", "Timeout has been expired", JoV<JoR>.U++, g);
				Jcd.a(1, c, text);
				throw new System.Exception(text);
			}
		}
	}
}
