/*
 * Rewrites GZZ sources and GFB and GFF nodes so that any GZR or GZL inside them goes through GNB,
 * and moves a NEGATE out of a single-argument function when GNX.y returns true. K and t detect
 * whether a node contains a GZR or GZL. The Bf overloads apply GNB where one is found and
 * otherwise defer to the Ts base. For a GZZ, subqueries, nested sources and join parts are
 * rewritten, and the GZZ is rebuilt only when one of them changed.
 */
using System;

namespace ixberia
{
	internal sealed class GNj : Ts
	{
		private static bool K(GFF gFF)
		{
			bool result = false;
			if (gFF is GZR)
			{
				result = true;
			}
			else
			{
				if (gFF is GZL)
				{
					result = true;
				}
				else
				{
					if (gFF is GFX)
					{
						GFX gFX = (GFX)gFF;
						GBV<GFF> gBV = gFX.JU().S();
						try
						{
							while (gBV.MoveNext())
							{
								GFF gFF2 = gBV.Current;
								// A null argument ends the scan with the result so far, which is
								// false because an earlier match would already have broken out.
								if (gFF2 == null)
								{
									return result;
								}
								result = GNj.K(gFF2);
								if (result)
								{
									break;
								}
							}
						}
						finally
						{
                            if (gBV != null)
							{
								((System.IDisposable)gBV).Dispose();
							}
						}
					}
					else
					{
						if (gFF is GBE)
						{
							GBE gBE = (GBE)gFF;
							result = GNj.t(gBE);
						}
					}
				}
			}
			return result;
		}

		private static bool t(GBE gBE)
		{
			bool result = false;
			if (gBE is GBK)
			{
				GBK gBK = (GBK)gBE;
				GFF gFF = gBK.i();
				GFF gFF2 = gBK.y();
				if (GNj.K(gFF) || GNj.K(gFF2))
				{
					result = true;
				}
			}
			else
			{
				if (gBE is GBP)
				{
					GBP gBP = (GBP)gBE;
					if (gBP.x() is GBE)
					{
						result = GNj.t((GBE)gBP.x());
					}
					if (!result && gBP.x() is GFX)
					{
						result = GNj.K(gBP.x());
					}
					if (!result && gBP.a() is GBE)
					{
						result = GNj.t((GBE)gBP.a());
					}
					if (!result && gBP.a() is GFX)
					{
						result = GNj.K(gBP.a());
					}
				}
			}
			return result;
		}

		protected override GZZ Bf(GZZ zZZ)
		{
			GZP gZP = zZZ.If();
			GZZ gZZ = zZZ.IV();
			GXM join = zZZ.IC();
			bool flag = false;
			if (gZP != null)
			{
				GNj gNj = new GNj();
				// A fresh GNj handles the subquery; only Be's boolean decides whether it counts as
				// changed, and the same gZP goes into the rebuild.
				flag = gNj.Be(new GZU(gZP));
			}
			if (gZZ != null)
			{
				GZZ gZZ2 = this.Bf(gZZ);
				if (gZZ2 != gZZ)
				{
					gZZ = gZZ2;
					flag = true;
				}
			}
			if (join != null)
			{
				GZZ gZZ3 = this.Bf(join.K());
				GBE gBE = this.Bf(join.Q());
				if (gZZ3 != join.K() || gBE != join.Q())
				{
					join = new GXM(join.n(), gZZ3, gBE, join.r(), join.t());
					flag = true;
				}
			}
			if (flag)
			{
				zZZ = GZZ.G(zZZ.Ih(), zZZ.IB(), zZZ.Iw()).i(zZZ.Ik()).v(join).x(gZZ).d(gZP).p(zZZ.Ie()).a(zZZ.IT()).c(zZZ.IN()).i();
			}
			return zZZ;
		}

		protected override GFB Bf(GFB gFB)
		{
			GFB result;
			if (GNj.K(gFB))
			{
				GNB gNB = new GNB();
				gNB.G(gFB);
				result = (GFB)gNB.c();
			}
			else
			{
				// When the node itself holds no GZR or GZL but JT() does, the rewritten JT() is
				// wrapped in a new GXY named with j().
				if (gFB.JT() != null && GNj.K(gFB.JT()))
				{
					GNB gNB2 = new GNB();
					gNB2.G(gFB.JT());
					result = new GXY(gFB.j(), gNB2.c());
				}
				else
				{
					if (GNX.y(gFB))
					{
						GFX gFX = (GFX)gFB;
						if (1 == gFX.JU().F() && gFX.JU().H(0) is GFX)
						{
							GFX gFX2 = (GFX)gFX.JU().H(0);
							if (OG.YI("NEGATE", gFX2.j()))
							{
								// MIN(NEGATE(x)) becomes NEGATE(MAX(x)) and MAX(NEGATE(x)) becomes
								// NEGATE(MIN(x)), since negation reverses order; any other
								// function f becomes NEGATE(f(x)) with its name kept. Only
								// NEGATE's first argument is kept.
								GFF gFF = gFX2.JU().H(0);
								if (OG.YI("MIN", gFX.j()))
								{
									gFX = new GFX("MAX", gFX.u(), gFX.JU());
									gFX.JU().Q(0, gFF);
								}
								else
								{
									if (OG.YI("MAX", gFX.j()))
									{
										gFX = new GFX("MIN", gFX.u(), gFX.JU());
										gFX.JU().Q(0, gFF);
									}
									else
									{
										gFX.JU().Q(0, gFF);
									}
								}
								gFX2.JU().Q(0, gFX);
								gFX2 = new GFX("NEGATE", gFX.u(), gFX2.JU());
								result = gFX2;
								return result;
							}
							result = base.Bf(gFB);
							return result;
						}
					}
					result = base.Bf(gFB);
				}
			}
			return result;
		}

		protected override GFF Bf(GFF gFF)
		{
			GFF result;
			if (gFF is GZL)
			{
				GNB gNB = new GNB();
				gNB.G(gFF);
				result = gNB.c();
			}
			else
			{
				result = base.Bf(gFF);
			}
			return result;
		}
	}
}
