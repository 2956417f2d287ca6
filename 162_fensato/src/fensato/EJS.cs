/*
 * Exposes typed setters and name-to-code setters over a QfU settings object held in A, and
 * forwards event-style callbacks to an optional VUQ receiver. The constructor creates A, passing
 * itself and an owner object (itself when none is given), then applies a fixed list of defaults.
 * Each setter calls into A directly, through A.db(), or through A cast to Egy and its SB() object,
 * and rethrows any yOE as hEV. The name setters uppercase their input and turn a known name into
 * an integer code before calling an integer setter. Dispose releases A and clears it.
 */
using System;
using System.Data.Common;

namespace fensato
{
	internal class EJS : EJK, EJP, EJL, VM, IDisposable
	{
		/// <summary>
		/// Chains to the two-argument constructor with no receiver and no owner, so callbacks are
		/// dropped and this instance is passed as A's owner.
		/// </summary>
		public EJS() : this(null)
		{
		}

		public EJS(VUQ a) : this(a, null)
		{
		}

		/// <summary>
		/// c chooses the object passed to QfU as its second argument; null means this instance.
		/// </summary>
		public EJS(VUQ a, object c)
		{
			this.A = null;
			this.dfk = null;
			this.dfk = a;
			// Defaults for A: empty strings and zeros for most settings, false for g, a fixed
			// string for jd that SU can replace, and 60 for xq, which Se can overwrite. A yOE
			// raised while these are applied is caught and not rethrown, so construction completes
			// with the defaults set before the failure.
			try
			{
				this.A = new QfU(this, (c == null) ? this : c);
				this.A.w("");
				this.A.j(0);
				this.A.h("");
				this.A.S(0);
				this.A.VF(0);
				this.A.Y("");
				this.A.g(false);
				this.A.jd("us-east-1");
				this.A.jS("");
				this.A.by(0);
				this.A.xq(60);
			}
			catch (yOE ex)
			{
			}
		}

		/// <summary>
		/// Disposes A at most once, because the null check and reset make a second call do nothing.
		/// Setters called afterwards dereference a null A, and the NullReferenceException that
		/// results is not a yOE, so it is not wrapped in hEV.
		/// </summary>
		public void Dispose()
		{
			bool flag = this.A != null;
			if (flag)
			{
				this.A.Dispose();
				this.A = null;
			}
		}

		/// <summary>
		/// Like every setter below, it turns a yOE from A into hEV so callers see one exception
		/// type; other exception types pass through unchanged.
		/// </summary>
		public void S(string a)
		{
			try
			{
				this.A.h(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void U(int a)
		{
			try
			{
				this.A.db().a(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Maps a name to the code passed to U, ignoring case through ToUpper: NONE 0, TUNNEL 1,
		/// SOCKS4 2, SOCKS5 3, SOCKS4A 10. For example "socks5" becomes "SOCKS5" and calls U(3). A
		/// null or unknown name throws yOE inside the try, so the caller gets it wrapped as hEV.
		/// </summary>
		public void o(string a)
		{
			try
			{
				bool flag = a == null;
				if (flag)
				{
					throw new yOE("The Enum string value can't be null.");
				}
				string text = a.ToUpper();
				// ToUpper does not return null for a non-null string, so this check passes and an
				// unmatched name falls through to the throw below.
				if (text != null)
				{
					if (!(text == "NONE"))
					{
						if (!(text == "TUNNEL"))
						{
							if (!(text == "SOCKS4"))
							{
								if (!(text == "SOCKS5"))
								{
									if (text == "SOCKS4A")
									{
										this.U(10);
										return;
									}
								}
								else
								{
									this.U(3);
									return;
								}
							}
							else
							{
								this.U(2);
								return;
							}
						}
						else
						{
							this.U(1);
							return;
						}
					}
					else
					{
						this.U(0);
						return;
					}
				}
				throw new yOE("The Enum string value '" + a + "' is invalid.");
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void D(string a)
		{
			try
			{
				this.A.db().e(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void e(string a)
		{
			try
			{
				this.A.db().V(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void Y(int a)
		{
			try
			{
				this.A.db().Y(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void h(string a)
		{
			try
			{
				this.A.db().c(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Returns A.I() outside any try, so a yOE from it reaches the caller without being
		/// wrapped.
		/// </summary>
		public byte[] w()
		{
			byte[] result = this.A.I();
			return result;
		}

		public void g(byte[] a)
		{
			try
			{
				this.A.X(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void T(bool a)
		{
			try
			{
				this.A.g(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// The cast requires A to also be an Egy; an InvalidCastException is not caught and
		/// propagates as it is. The same holds for the other setters that go through SB().
		/// </summary>
		public void j(int a)
		{
			try
			{
				((Egy)this.A).SB().c(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Name-to-code mapping for j: BASIC 0, DIGEST 1, PROPRIETARY 2, NONE 3, NTLM 4, NEGOTIATE
		/// 5; a null or other name ends in hEV.
		/// </summary>
		public void Q(string a)
		{
			try
			{
				bool flag = a == null;
				if (flag)
				{
					throw new yOE("The Enum string value can't be null.");
				}
				string text = a.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "BASIC"))
					{
						if (!(text2 == "DIGEST"))
						{
							if (!(text2 == "PROPRIETARY"))
							{
								if (!(text2 == "NONE"))
								{
									if (text2 == "NTLM")
									{
										this.j(4);
										return;
									}
									if (text2 == "NEGOTIATE")
									{
										this.j(5);
										return;
									}
								}
								else
								{
									this.j(3);
									return;
								}
							}
							else
							{
								this.j(2);
								return;
							}
						}
						else
						{
							this.j(1);
							return;
						}
					}
					else
					{
						this.j(0);
						return;
					}
				}
				throw new yOE("The Enum string value '" + a + "' is invalid.");

			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void r(bool a)
		{
			try
			{
				((Egy)this.A).SB().I(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void n(string a)
		{
			try
			{
				((Egy)this.A).SB().T(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void V(int a)
		{
			try
			{
				((Egy)this.A).SB().m(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void w(string a)
		{
			try
			{
				((Egy)this.A).SB().j(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void L(int a)
		{
			try
			{
				((Egy)this.A).SB().e(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Name-to-code mapping for L: AUTOMATIC 0, ALWAYS 1, NEVER 2, TUNNEL 3. In o the same
		/// TUNNEL text maps to 1, so a code only has meaning for its own target setter.
		/// </summary>
		public void Si(string a)
		{
			try
			{
				bool flag = a == null;
				if (flag)
				{
					throw new yOE("The Enum string value can't be null.");
				}
				string text = a.ToUpper();
				if (text != null)
				{
					if (!(text == "AUTOMATIC"))
					{
						if (!(text == "ALWAYS"))
						{
							if (!(text == "NEVER"))
							{
								if (text == "TUNNEL")
								{
									this.L(3);
									return;
								}
							}
							else
							{
								this.L(2);
								return;
							}
						}
						else
						{
							this.L(1);
							return;
						}
					}
					else
					{
						this.L(0);
						return;
					}
				}
				throw new yOE("The Enum string value '" + a + "' is invalid.");
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void SS(string a)
		{
			try
			{
				((Egy)this.A).SB().o(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void SU(string a)
		{
			try
			{
				this.A.jd(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void SB(int a)
		{
			try
			{
				this.A.jI(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Maps fourteen names to codes for SB. The thirteen names tested before CUSTOM take 0
		/// through 12 in the order tested, and CUSTOM takes 255, so this method never passes 13 to
		/// 254. It uses if/else without early returns, and the unknown-name throw sits in the
		/// innermost else.
		/// </summary>
		public void So(string a)
		{
			try
			{
				bool flag = a == null;
				if (flag)
				{
					throw new yOE("The Enum string value can't be null.");
				}
				string text = a.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "AMAZON_S3"))
					{
						if (!(text2 == "DIGITAL_OCEAN"))
						{
							if (!(text2 == "GOOGLE_STORAGE"))
							{
								if (!(text2 == "WASABI"))
								{
									if (!(text2 == "BACKBLAZE_B2"))
									{
										if (!(text2 == "HUAWEI"))
										{
											if (!(text2 == "ALIBABA"))
											{
												if (!(text2 == "IBM"))
												{
													if (!(text2 == "ORACLE"))
													{
														if (!(text2 == "LINODE"))
														{
															if (!(text2 == "CLOUDFLARE_R2"))
															{
																if (!(text2 == "SEAGATE_LYVE_CLOUD"))
																{
																	if (!(text2 == "OORT_DSS"))
																	{
																		if (text2 == "CUSTOM")
																		{
																			this.SB(255);
																		}
																		else
																		{
																			throw new yOE("The Enum string value '" + a + "' is invalid.");
																		}
																	}
																	else
																	{
																		this.SB(12);
																	}
																}
																else
																{
																	this.SB(11);
																}
															}
															else
															{
																this.SB(10);
															}
														}
														else
														{
															this.SB(9);
														}
													}
													else
													{
														this.SB(8);
													}
												}
												else
												{
													this.SB(7);
												}
											}
											else
											{
												this.SB(6);
											}
										}
										else
										{
											this.SB(5);
										}
									}
									else
									{
										this.SB(4);
									}
								}
								else
								{
									this.SB(3);
								}
							}
							else
							{
								this.SB(2);
							}
						}
						else
						{
							this.SB(1);
						}
					}
					else
					{
						this.SB(0);
					}
				}
				else
				{
					throw new yOE("The Enum string value '" + a + "' is invalid.");
				}
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// SD and the four-argument h both build a QbV and pass it to xp; they differ only in which
		/// QbV constructor they use.
		/// </summary>
		public void SD(string a)
		{
			try
			{
				this.A.xp(new QbV(a));
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void h(int a, string c, string f, string i)
		{
			try
			{
				this.A.xp(new QbV(a, c, f, i));
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Replaces the value 60 that the constructor gives xq.
		/// </summary>
		public void Se(int a)
		{
			try
			{
				this.A.xq(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public string SY(string a)
		{
			try
			{
				return this.A.xs(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void Sh(string a)
		{
			try
			{
				this.A.jl(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public string I()
		{
			try
			{
				return this.A.hc();
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		public void Sk(string a)
		{
			try
			{
				this.A.jk(a);
			}
			catch (yOE yoe)
			{
				throw new hEV(yoe);
			}
		}

		/// <summary>
		/// Each virtual callback from here on passes its arguments unchanged to the matching method
		/// on dfk and does nothing when there is no receiver; a subclass can override one to handle
		/// the event itself.
		/// </summary>
		public virtual void WR(string a, string c, string f, string i)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.tF(a, c, f, i);
			}
		}

		public virtual void B(int a)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.Ai(a);
			}
		}

		public virtual void E(int a, string c)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.Jp(a, c);
			}
		}

		public virtual void Jv(int a, int c, bool[] f)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.NE(a, c, f);
			}
		}

		public virtual void Ay(string a, string c)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.Jz(a, c);
			}
		}

		public virtual void Jx(int a, string c, string f)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.NA(a, c, f);
			}
		}

		public virtual void Aq(string a, string c)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.ku(a, c);
			}
		}

		public virtual void t(string a, string c, string f, long i, string k, string l, string m, string p, string q, bool s, bool v)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.u(a, c, f, i, k, l, m, p, q, s, v);
			}
		}

		public virtual void J(int a, string c, string f, long i, string k, string l, string m)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.N(a, c, f, i, k, l, m);
			}
		}

		public virtual void Ax(string a, string c)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.kt(a, c);
			}
		}

		public virtual void WH(int a, long c, long f, int i)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.tp(a, c, f, i);
			}
		}

		public virtual void u(byte[] a, string c, string f, string i, bool[] k)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.x(a, c, f, i, k);
			}
		}

		public virtual void O(string a)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.As(a);
			}
		}

		public virtual void d(int a)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.AG(a);
			}
		}

		public virtual void t(int a, long c, int f, byte[] i)
		{
			bool flag = this.dfk != null;
			if (flag)
			{
				this.dfk.tz(a, c, f, i);
			}
		}

		/// <summary>
		/// Optional receiver for forwarded callbacks, set at construction; null turns forwarding
		/// off.
		/// </summary>
		private VUQ dfk;
	}
}
