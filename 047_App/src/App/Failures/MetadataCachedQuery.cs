/*
 * Adds metadata handling to the cached query. Configure annotates E with column lists obtained
 * from the first nlY in the provider chain. BuildResult runs E through a provider session, reusing
 * ekv when its settings report the same w() as E. RefreshCache applies rewrites and reports
 * whether any changed the command. NeedsRewrite gives the condition whose negation
 * CachedQueryBase.BuildQuery uses to send a query to nJg.
 */
using System;
using rxo224B;
namespace App.Failures
{
	internal class MetadataCachedQuery : CachedQueryBase
	{
		protected internal override void Configure()
		{
			base.Configure();
			bool a = elf.U();
			if (!a)
			{
				// Skipped when E has none of these six parts. Otherwise gEQ runs, then the chain
				// from z() is followed through QG() to the first nlY, and column lists are fetched
				// for each table, keyed by K().
				bool a2 = this.E.O() == null && this.E.z() == null && this.E.CD() == null && this.E.b() == null && this.E.CN() == null && this.E.CF() == null;
				if (!a2)
				{
					new gEQ(this.eku).Wf(this.E);
					ExportProvider provider = this.z();
					KeyValueMap<string, IndexList> tableColumns = new KeyValueMap<string, IndexList>();
					while (provider != null)
					{
						bool flag = provider as nlY != null;
						if (flag)
						{
							try
							{
								nlY metadata = new nlY(this.eku, null);
								ExpressionList<Expr> tables = nmK.Y(this.E.e());
								bool flag2 = tables != null;
								if (flag2)
								{
									ExpressionCursor<Expr> enumerator = tables.q();
									try
									{
										while (enumerator.MoveNext())
										{
											Expr current = enumerator.Current;
											ColumnInfo[] array = metadata.rA(current.j(), current.q(), current.K());
											bool flag3 = array != null;
											if (flag3)
											{
												tableColumns.Qr(current.K(), new IndexList(array));
											}
										}
									}
									finally
									{
										bool flag4 = enumerator != null;
										if (flag4)
										{
											((IDisposable)enumerator).Dispose();
										}
									}
								}
							}
							catch (System.Exception)
							{
							}
							// Any exception while fetching is swallowed, and gEJ still runs with
							// whatever was collected, possibly nothing.
							break;
						}
						provider = provider.QG();
					}
					new gEJ(this.eku, tableColumns).Wf(this.E);
				}
			}
		}
		protected internal override IQueryResult RegisterResult(IQueryResult a)
		{
			a = base.RegisterResult(a);
			this.eku.Wf().d(this.i, this.E, a);
			return a;
		}
		protected internal override IQueryResult BuildResult()
		{
			int a = base.L();
			ExportProvider provider = this.z();
			// Reuse requires both ekv and ekw to be set and the ordinal strings to match.
			// Otherwise a new session is created through Jo.
			bool flag = this.ekv != null && this.ekw != null && String.Equals(this.ekv.GetSettings().F().w(), this.E.w(), StringComparison.Ordinal);
			IQueryResult result;
			if (flag)
			{
				result = provider.rD(this.ekv, this.ekt, a);
			}
			else
			{
				DbCommandRequest request = new DbCommandRequest(this.E, this.x(), null, null);
				// When W option 50 is on, HF() is attached to the request under "DataMetadata".
				bool flag2 = this.W.vP((PgY)50, false);
				if (flag2)
				{
					KeyValueMap<string, object> metadata = new KeyValueMap<string, object>();
					metadata.Qr("DataMetadata", this.HF());
					request.R(metadata);
				}
				this.ekv = this.Jo(provider, request);
				result = provider.rD(this.ekv, this.ekt, a);
			}
			return result;
		}
		public override bool RefreshCache()
		{
			// flag records whether any step below changed the command. The final | rather than ||
			// makes base.RefreshCache run even when flag is already true.
			bool flag = false;
			if (this.E.O() != null)
			{
				nmK.x(this.E.O());
			}
			Node previous = this.E.e();
			this.SetContext(this.E);
			bool flag2 = this.i != null && !StringUtil2.TU(this.i.K()) && !this.i.jq() && this.eku.vP((PgY)51, false) && !this.elf.U();
			if (flag2)
			{
				NativeCommand rewritten = gEH.c(this.E, this);
				bool flag3 = !rewritten.Equals(this.E);
				if (flag3)
				{
					flag = true;
					this.Y(rewritten);
				}
			}
			bool flag4 = this.IsJoinRewritable();
			if (flag4)
			{
				nmQ optimizer = this.E.O().CJ().CW();
				// For an optimizer whose N() is 3, a failed x(true) sets eky to 2. Success clears
				// Gk, reapplies E through Y and counts as a change.
				bool flag5 = optimizer.N() == (nmH)3;
				if (flag5)
				{
					bool flag6 = !optimizer.x(true);
					if (flag6)
					{
						this.eky = 2;
					}
					else
					{
						this.E.O().Gk(null);
						this.Y(this.E);
						flag = true;
					}
				}
			}
			bool flag7 = this.E.O() != null;
			if (flag7)
			{
				// A source whose q() is 0 also sets eky to 2.
				bool flag8 = this.E.O().q() == 0;
				if (flag8)
				{
					this.eky = 2;
				}
			}
			// Compares against the node captured before SetContext, so any step that replaced
			// E.e() triggers Hj().
			bool flag9 = previous != this.E.e();
			if (flag9)
			{
				flag = true;
				this.Hj();
			}
			bool result= (flag | base.RefreshCache());
			return result;
		}
		public override bool NeedsRewrite()
		{
			bool flag = this.eku.vP((PgY)140, false);
			return this.elf.U() || flag || this.E.O() == null || (this.E.O().CX() != null && !nmK.q(this.E.O().CX().K()));
		}
		private bool IsJoinRewritable()
		{
			bool result;
			// Returns false when option 10 (default true) is off, when the source has no CJ(), or
			// when the source function's a() is jq(). Otherwise CJ().CE() decides.
			if (!this.eku.vP((PgY)10, true))
			{
				result = false;
			}
			else
			{
				ChildrenNode source = this.E.O();
				if (source == null || source.CJ() == null)
				{
					result = false;
				}
				else
				{
					bool flag = source.CX() != null && source.CX().a() != null && source.CX().a().jq();
					if (flag)
					{
						result = false;
					}
					else
					{
						result = source.CJ().CE();
					}
				}
			}
			return result;
		}
	}
}
