/*
 * Rewrites an expression tree copy-on-write by type dispatch, returning the same instance for
 * every subtree that nothing changed, so callers can detect change by reference. G stores the
 * input in A, runs eI and keeps the output for c to return. The GFF entry point splits into GFB
 * and GBE handlers. Each handler recurses through that overridable entry point, so a subclass that
 * overrides one kind sees it at every depth. GXY, GZB and GBA come back untouched here.
 */
using System;

namespace ixberia {
  internal abstract partial class GNA	{
		protected internal GFF A;

		/// <summary>
		/// Records the kind of the first node eI(GFF) meets: dn.A for a GFB, dn.y for a GBE. It is
		/// overwritten only while it still holds dn.n.
		/// </summary>
		protected internal GNA.dn y;

		private GFF transformed;

		protected internal GNA()
		{
			this.y = GNA.dn.n;
		}

    protected internal bool G(GFF gFF) {
			this.A = gFF;
			this.transformed = this.eI(this.A);
			// This is a reference comparison, so an override that builds an equal but new node
			// still reports a change.
			bool result = this.transformed != this.A;
			return result;
		}

		protected internal GFF c()
		{
			GFF result = this.transformed;
			return result;
		}

		protected internal virtual GFF eI(GFF gFF)
		{
			GFF result = gFF;
			if (gFF is GFB)
			{
				if (this.y == GNA.dn.n)
				{
					this.y = GNA.dn.A;
				}
				result = this.eI((GFB)gFF);
			}
			else
			{
				if (gFF is GBE)
				{
					if (this.y == GNA.dn.n)
					{
						this.y = GNA.dn.y;
					}
					result = this.eI((GBE)gFF);
				}
			}
			return result;
		}

		protected internal virtual GFB eI(GFB gFB)
		{
			GFB result = gFB;
			if (gFB is GXY)
			{
				result = this.eI((GXY)gFB);
			}
			else
			{
				if (gFB is GFX)
				{
					result = this.eI((GFX)gFB);
				}
				else
				{
					if (gFB is GZR)
					{
						result = this.eI((GZR)gFB);
					}
					else
					{
						if (gFB is GBA)
						{
							result = this.eI((GBA)gFB);
						}
						else
						{
							if (gFB is GZB)
							{
								result = this.eI((GZB)gFB);
							}
						}
					}
				}
			}
			return result;
		}

		protected internal virtual GFB eI(GXY gXY)
		{
			GFB result = gXY;
			return result;
		}

		protected internal virtual GFB eI(GFX gFX)
		{
			GBL<GFF> gBL = new GBL<GFF>();
			bool changed = false;
			// While arguments are visited, y is forced to dn.A and then restored, so a GBE
			// argument cannot claim it.
			GNA.dn dn = this.y;
			this.y = GNA.dn.A;
			GBV<GFF> gBV = gFX.JU().S();
			try
			{
				while (gBV.MoveNext())
				{
					GFF gFF = gBV.Current;
					GFF gFF2 = this.eI(gFF);
					gBL.Add(gFF2);
					// One changed argument is enough to rebuild; otherwise gFX itself is reused,
					// so its parents stay unchanged too.
					changed |= gFF2 != gFF;
				}
			}
			finally
			{
                if (gBV != null)
				{
					((System.IDisposable)gBV).Dispose();
				}
			}
			this.y = dn;
			GFB result;
			if (!changed)
			{
				result = gFX;
			}
			else if (gFX is GFZ)
			{
				// Builds a new function node when an argument changed.
				result = new GFZ(gFX.j(), gFX.u(), gBL, gFX.Q(), gFX.JD(), ((GFZ)gFX).K());
			}
			else
			{
				result = new GFX(gFX.j(), gFX.u(), gBL, gFX.Q(), gFX.JD());
			}
			return result;
		}

		protected internal virtual GFB eI(GZR gZR)
		{
			GZL gZL = (GZL)gZR.JP();
			GZL gZL2 = gZL;
			GFF zFF = gZL.i();
			GFF zFF2 = gZL.E();
			GFF gFF = this.eI(zFF);
			GFF gFF2 = this.eI(zFF2);
			// Either operand changing produces a new GZL, and the GZR is rebuilt only if that
			// happened.
			if (gFF != zFF || gFF2 != zFF2)
			{
				gZL2 = new GZL(gZL.v(), gFF, gFF2);
			}
			GFB result;
			if (gZL2 != gZL)
			{
				result = new GZR(gZR.u(), gZL2, gZR.Q());
			}
			else
			{
				result = gZR;
			}
			return result;
		}

		protected internal virtual GFB eI(GZB gZB)
		{
			GFB result = gZB;
			return result;
		}

		protected internal virtual GFB eI(GBA gBA)
		{
			GFB result = gBA;
			return result;
		}

		protected internal virtual GBE eI(GBE gBE)
		{
			GBE result;
			if (gBE is GBP)
			{
				GBP gBP = (GBP)gBE;
				GFF gFF = gBP.x();
				GFF gFF2 = this.eI(gFF);
				GFF gFF3 = gBP.a();
				GFF gFF4 = this.eI(gFF3);
				// Each GBE kind is rebuilt with its non-operand parts copied; kinds other than
				// GBP, GBK and GBj, and unchanged nodes, fall through and return the input.
				if (gFF2 != gFF || gFF4 != gFF3)
				{
					gBE = new GBP(gFF2, gBP.d(), gFF4);
					result = gBE;
					return result;
				}
			}
			else
			{
				if (gBE is GBK)
				{
					GBK gBK = (GBK)gBE;
					GFF gFF = gBK.i();
					GFF gFF2 = this.eI(gFF);
					GFF gFF3 = gBK.y();
					GFF gFF4 = this.eI(gFF3);
					if (gFF2 != gFF || gFF4 != gFF3)
					{
						gBE = new GBK(gFF2, gBK.n(), gBK.E(), gFF4, gBK.m());
						result = gBE;
						return result;
					}
				}
				else
				{
					if (gBE is GBj)
					{
						GBj gBj = (GBj)gBE;
						GFF gFF5 = gBj.K();
						GFF gFF6 = this.eI(gFF5);
						if (gFF6 != gFF5)
						{
							result = new GBj(gFF6);
							return result;
						}
					}
				}
			}
			result = gBE;
			return result;
		}
	}
}
