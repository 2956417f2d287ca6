/*
 * Runs a GEA pass over a GFH, with a GKU built from the context when one is given, and keeps the
 * exceptions it collects as one summary error that n() returns until the next run. The static
 * helpers work on a list of GFB entries. i(list) gives GFX entries whose name occurs only once a
 * new text. i(node, list) rewrites GXY references in a tree to the list entry that GKG.wI matches,
 * and p does the same inside GBE conditions. p and m turn collected exceptions into a fatal or
 * common summary.
 */
using System;

namespace ixberia
{
	internal sealed class GNH
	{
		private YT normalizationError;

		public GFH n(GFL gFL, GFH gFH, Pd context)
		{
			GqI<System.Exception> gqI = new GqI<System.Exception>();
            GKU gKU = null;
			if (context != null)
			{
				gKU = new GKU(context);
			}
			GEA gEA = new GEA(gFL, gKU, gqI);
			gEA.x(gFH);
			if (gKU != null)
			{
				// gKU.G() runs only after gEA.x has finished with gFH.
				gKU.G();
			}
			// The argument itself is returned; any change is whatever gEA.x made to it.
			GFH result = gFH;
			// The stored error is cleared, then set only when something failed.
			this.normalizationError = null;
			if (gqI.ek() > 0)
			{
                this.normalizationError = GNH.p(gqI);
			}
			return result;
		}

		public System.Exception n()
		{
			System.Exception result = this.normalizationError;
			return result;
		}

		/// <summary>
		/// Works in place on gBL. Example: for [SUM(a), SUM(b), COUNT(c)], all with Q() false, only
		/// COUNT has a single name match, so only index 2 is replaced, while SUM has two matches
		/// and is left.
		/// </summary>
		public static void i(GBL<GFB> gBL)
		{
			// Names are gathered first; replacements keep j(), so earlier replacements do not
			// affect the counts in the second pass.
			GqI<GFX> gqI = new GqI<GFX>();
			for (int i = 0; i < gBL.F(); i++)
			{
				GFB gFB = gBL.H(i);
				if (gFB is GFX)
				{
					gqI.Add((GFX)gFB);
				}
			}
			for (int j = 0; j < gBL.F(); j++)
			{
				GFB gFB = gBL.H(j);
				if (gFB is GFX)
				{
					GFX gFX = (GFX)gFB;
					if (!gFX.Q())
					{
						int num = 0;
						for (int k = 0; k < gqI.ek(); k++)
						{
							GFX gFX2 = gqI.fA(k);
							if (OG.YI(gFX2.j(), gFX.j()))
							{
								num++;
							}
						}
						if (1 == num)
						{
							// When OG.YI holds for "UDF" and Jq(), the existing u() is kept as the
							// text; otherwise the name j() is used.
							bool flag = gFX.Jq() != null && OG.YI("UDF", gFX.Jq());
							string text = flag ? gFX.u() : gFX.j();
							GFX gFX3 = null;
							if (gFX is GFZ)
							{
								gFX3 = new GFZ(gFX.j(), text, gFX.JU(), true, gFX.JD(), ((GFZ)gFX).K());
							}
							else
							{
								gFX3 = new GFX(gFX.j(), text, gFX.JU(), gFX.JD());
							}
							gBL.Q(j, gFX3);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns gFB itself when nothing under a GFX changed. A GZR is always rebuilt, and WsM
		/// and kinds other than GFX, GZR and GXY pass through.
		/// </summary>
		public static GFB i(GFB gFB, GBL<GFB> gBL)
		{
			GFB gFB2 = gFB;
			if (gFB is GFX)
			{
				GFX gFX = (GFX)gFB;
				GBL<GFF> gBL2 = new GBL<GFF>();
				bool flag = false;
				GBV<GFF> gBV = gFX.JU().S();
				try
				{
					while (gBV.MoveNext())
					{
						GFF gFF = gBV.Current;
						if (gFF is GFB)
						{
							GFB gFB3 = GNH.i((GFB)gFF, gBL);
							gBL2.Add(gFB3);
							if (gFB3 != gFF)
							{
								flag = true;
							}
						}
						else
						{
							if (gFF is GBE)
							{
								GBE gBE = GNH.p((GBE)gFF, gBL);
								gBL2.Add(gBE);
								if (gBE != gFF)
								{
									flag = true;
								}
							}
							else
							{
								gBL2.Add(gFF);
							}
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
				if (flag)
				{
					if (gFX is GFZ)
					{
						gFB2 = new GFZ(gFX.j(), gFX.u(), gBL2, true, gFX.JD(), ((GFZ)gFX).K());
					}
					else
					{
						gFB2 = new GFX(gFX.j(), gFX.u(), gBL2, gFX.JD());
					}
				}
				else
				{
					GFB result = gFX;
                    return result;
				}
			}
			else
			{
				if (gFB is GZR)
				{
					GZR gZR = (GZR)gFB;
					GZL gZL = (GZL)gZR.JP();
					GFF gFF2 = gZL.i();
					GFF gFF3 = gZL.E();
					if (gFF2 is GFB)
					{
						gFF2 = GNH.i((GFB)gFF2, gBL);
					}
					if (gFF3 is GFB)
					{
						gFF3 = GNH.i((GFB)gFF3, gBL);
					}
					gFB2 = new GZR(gZR.u(), new GZL(gZL.v(), gFF2, gFF3), gZR.Q());
				}
				else
				{
					if (!(gFB is WsM))
					{
						if (gFB is GXY)
						{
							GXY gXY = (GXY)gFB;
							// A column that already has an alias is kept as is.
							if (gXY.Q())
							{
								gFB2 = gXY;
							}
							else
							{
								// The first entry that GKG.wI accepts wins; with no match, gFB2
								// stays gXY.
								GKG gKG = new GKG();
								GFB gFB4 = null;
								GBV<GFB> gBV = gBL.S();
								try
								{
									while (gBV.MoveNext())
									{
										GFB gFB5 = gBV.Current;
										if (gKG.wI(gXY, gFB5))
										{
											gFB4 = gFB5;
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
								if (gFB4 is GXY)
								{
									// The reference's own JO() is preferred and the match's JO()
									// is used only when it has none, while the match's j() is
									// always taken.
									bool b = (gXY.JO() != null);
									if (b)
									{
										gFB2 = new GXY(gXY.JO(), gFB4.j());
									}
									else
									{
										gFB2 = new GXY(gFB4.JO(), gFB4.j());
									}
								}
								else
								{
									// A matched GFX with Q() true is copied with false as the
									// flag; other matches are returned as they are.
									bool b = (gFB4 is GFX && gFB4.Q());
									if (b)
									{
										if (gFB4 is GFZ)
										{
											gFB2 = new GFZ(gFB4.j(), gFB4.u(), ((GFZ)gFB4).JU(), false, ((GFZ)gFB4).JD(), ((GFZ)gFB4).K());
										}
										else
										{
											gFB2 = new GFX(gFB4.j(), gFB4.u(), ((GFX)gFB4).JU(), false, ((GFX)gFB4).JD());
										}
									}
									else
									{
										if (gFB4 != null)
										{
											gFB2 = gFB4;
										}
									}
								}
							}
						}
					}
				}
			}
			return gFB2;
		}

		/// <summary>
		/// GBP is always rebuilt, while GBN, GBH, and GBj over a non-GBE operand come back
		/// unchanged. GBK operands that are GFB go through i.
		/// </summary>
		private static GBE p(GBE gBE, GBL<GFB> gBL)
		{
			GBE result = gBE;
			if (gBE is GBP)
			{
				GBP gBP = (GBP)gBE;
				GFF gFF = gBP.x();
				GFF gFF2 = gBP.a();
				if (gFF is GBE)
				{
					gFF = GNH.p((GBE)gFF, gBL);
				}
				if (gFF2 is GBE)
				{
					gFF2 = GNH.p((GBE)gFF2, gBL);
				}
				result = new GBP(gFF, gBP.d(), gFF2);
				return result;
			}
			if (gBE is GBN)
			{
				return result;
			}
			if (gBE is GBj)
			{
				GBj gBj = (GBj)gBE;
				GFF gFF3 = gBj.K();
				if (gFF3 is GBE)
				{
					GBE gBE2 = GNH.p((GBE)gFF3, gBL);
					result = new GBj(gBE2);
					return result;
				}
			}
			else
			{
				if (gBE is GBH)
				{
					return result;
				}
				if (gBE is GBK)
				{
					GBK gBK = (GBK)gBE;
					GFF gFF = gBK.i();
					GFF gFF2 = gBK.y();
					if (gFF is GFB)
					{
						gFF = GNH.i((GFB)gFF, gBL);
					}
					if (gFF2 is GFB)
					{
						gFF2 = GNH.i((GFB)gFF2, gBL);
					}
					result = new GBK(gFF, gBK.n(), gBK.E(), gFF2);
				}
			}
			return result;
		}

		private static YT p(GqI<System.Exception> gqI)
		{
			WGN wGN = new WGN();
			bool flag = false;
			// Messages are joined with OG.s between them. A single exception for which m holds, on
			// itself or on its InnerException, makes the whole summary fatal.
			IYX<System.Exception> exceptions = gqI.a();
			try
			{
				while (exceptions.MoveNext())
				{
					System.Exception ex = exceptions.Current;
					bool flag2 = wGN.H() > 0;
					if (flag2)
					{
						wGN.PD(OG.s);
					}
					wGN.PD(OG.kX(ex));
					bool flag3 = GNH.m(ex);
					if (flag3)
					{
						flag = true;
					}
					else
					{
						flag3 = GNH.m(ex.InnerException);
						if (flag3)
						{
							flag = true;
						}
					}
				}
			}
			finally
			{
                if (exceptions != null)
				{
					((System.IDisposable)exceptions).Dispose();
				}
			}
			bool flag4 = flag;
			YT result;
			if (flag4)
			{
				result = YT.Q("Fatal error on normalization", wGN.ToString(), new object[0]);
			}
			else
			{
				result = YT.Q("Common error on normalization", wGN.ToString(), new object[0]);
			}
			return result;
		}

		/// <summary>
		/// A null argument, as from a missing InnerException, fails every is YT test and yields
		/// false.
		/// </summary>
		public static bool m(System.Exception ex)
		{
			bool result;
			if (ex is YT && OG.YI("Column Ambiguous Exception", ((YT)ex).x()))
			{
				result = true;
			}
			else
			{
				if (ex is YT && OG.YI("Table Ambiguous Exception", ((YT)ex).x()))
				{
					result = true;
				}
				else
				{
					if (ex is YT && !OG.YI("Normalization No Support Exception", ((YT)ex).x()))
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		public static bool O = false;
	}
}
