/*
 * Concrete HeO that runs its statement through the rY provider chain from c(). dP adds the HWz and
 * HWp passes. HWp receives per-table columns fetched through the first HTr found in that chain. dQ
 * rewrites t for stored procedures and inlinable subqueries, reporting whether anything changed.
 * dm either reuses the request prepared in cas or prepares a new one carrying DataMetadata.
 */
using System;
namespace belmelia
{
	internal class HeT : HeO
	{
		protected internal override void dR()
		{
			// e() is called whenever caq.FT() is false.
			bool flag = !this.caq.FT();
			if (flag)
			{
				this.e();
			}
		}

		protected internal override void dP()
		{
			base.dP();
			// The column passes run only when cay.o() is false and t has at least one of the
			// listed parts.
			bool flag = !this.cay.o() && (this.t.i() != null || this.t.ae() != null || this.t.ac() != null || this.t.@as() != null || this.t.ao() != null || this.t.aG() != null);
			if (flag)
			{
				new HWz(this.car).Ig(this.t);
				rY provider = this.c();
				vJd<string, pd> tableColumns = new vJd<string, pd>();
				while (provider != null)
				{
					// Only the first HTr in the JN() chain is used, and the loop stops there.
					// Columns come from a fresh HTr built on car, keyed by table M(). Exceptions
					// are swallowed, so HWp still runs with the columns gathered before the
					// failure.
					bool flag2 = provider is HTr;
					if (flag2)
					{
						try
						{
							HTr metadataProvider = new HTr(this.car, null);
							Hpd<HzG> tables = vUI.HQ(this.t.s());
							bool flag3 = tables != null;
							if (flag3)
							{
								HpO<HzG> enumerator = tables.M();
								try
								{
									while (enumerator.MoveNext())
									{
										HzG table = enumerator.Current;
										vvU[] columns = metadataProvider.P(table.s(), table.j(), table.M(), null);
										bool flag4 = columns != null;
										if (flag4)
										{
											tableColumns.k(table.M(), new pd(columns));
										}
									}
								}
								finally
								{
									bool flag5 = enumerator != null;
									if (flag5)
									{
										((IDisposable)enumerator).Dispose();
									}
								}
							}
						}
						catch (Exception)
						{
						}
						break;
					}
					provider = provider.JN();
				}
				new HWp(this.car, tableColumns).Ig(this.t);
			}
		}

		protected internal override We Sy(We result)
		{
			result = base.Sy(result);
			// After the base step, cav, t and the result are handed to car.aE().q.
			HQx postProcessor = this.car.aE();
			postProcessor.q(this.cav, this.t, result);
			return result;
		}

		protected internal override We dm()
		{
			int num = this.Y();
			rY provider = this.c();
			We result;
			// cas is reused only when cat is set and cas's text e() equals t.e() ordinally.
			// Otherwise a new request carrying u() under "DataMetadata" is prepared through aO and
			// stored in cas.
			bool flag = this.cas != null && this.cat != null && String.Equals(this.cas.UU().h().e(), this.t.e(), StringComparison.Ordinal);
			if (flag)
			{
				result = provider.fv(this.cas, this.J, num);
			}
			else
			{
				vQN request = new vQN(this.t, this.F(), null, null);
				vJd<string, object> metadata = new vJd<string, object>();
				metadata.k("DataMetadata", this.u());
				request.X(metadata);
				this.cas = this.aO(provider, request);
				result = provider.fv(this.cas, this.J, num);
			}
			return result;
		}

		public override bool dQ()
		{
			// Returns true when any step changed the statement. base.dQ's result is OR'd in last.
			bool flag = false;
			bool flag2 = this.t.i() != null;
			if (flag2)
			{
				vUI.HA(this.t.i());
			}
			HYx originalStatement = this.t.s();
			this.Sl(this.t);
			// The stored-procedure rewrite needs a non-sa() cav with a name for which rH.Le is
			// false, StoredProcedureRewrite on and cay.o() false. It applies only if Fv.k yields
			// something not Equal to t.
			bool flag3 = this.cav != null && !rH.Le(this.cav.M()) && !this.cav.sa() && this.car.TI(vvW.StoredProcedureRewrite, false) && !this.cay.o();
			if (flag3)
			{
				Hzr rewritten = Fv.k(this.t, this);
				bool flag4 = !rewritten.Equals(this.t);
				if (flag4)
				{
					flag = true;
					this.b(rewritten);
				}
			}
			bool flag5 = this.CanInlineSubquery();
			if (flag5)
			{
				vUr state = this.t.i().PS().PE();
				bool flag6 = state.X() == vUW.Pending;
				if (flag6)
				{
					// If o(true) on the pending state is false, m becomes 2. Otherwise the
					// source's dI is cleared and t is re-applied through b.
					bool flag7 = !state.o(true);
					if (flag7)
					{
						this.m = 2;
					}
					else
					{
						this.t.i().dI(null);
						this.b(this.t);
						flag = true;
					}
				}
			}
			bool flag8 = this.t.i() != null;
			if (flag8)
			{
				bool flag9 = this.t.i().X() == 0;
				if (flag9)
				{
					this.m = 2;
				}
			}
			// A reference comparison: any rewrite that replaced t.s() triggers e().
			bool flag10 = originalStatement != this.t.s();
			if (flag10)
			{
				flag = true;
				this.e();
			}
			flag |= base.dQ();
			return flag;
		}

		public override bool dS()
		{
			bool skipValidation = this.car.TI(vvW.SkipTableValidation, false);
			bool result;
			// Validation is treated as passed when cay.o() is true, SkipTableValidation is on,
			// there is no source, or the source table's M() fails vUI.p. A source without PN()
			// yields false.
			bool flag = this.cay.o() || skipValidation || this.t.i() == null || (this.t.i().PN() != null && !vUI.p(this.t.i().PN().M()));
			if (flag)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool CanInlineSubquery()
		{
			// Inlining requires SupportsSubqueries (default true), a non-null PS(), and PS().Pv().
			// It is refused when the source table's ss() exists and is sa().
			bool flag = !this.car.TI(vvW.SupportsSubqueries, true);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				Hzl source = this.t.i();
				flag = (source == null || source.PS() == null);
				if (flag)
				{
					result = false;
				}
				else
				{
					flag = (source.PN() == null || source.PN().ss() == null || !source.PN().ss().sa());
					if (!flag)
					{
						result = false;
					}
					else
					{
						flag = source.PS().Pv();
						if (flag)
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
				}
			}
			return result;
		}
	}
}
