/*
 * Prepares, plans and possibly rewrites a select command before it runs. When online and any of
 * the listed clauses is present, PrepareExecution applies ylt, then walks the transaction chain
 * from q() through Begin() to the first RealDbWrapper to get the main table's column list, and
 * applies ylq with it. ShouldRefreshCache returns true whenever the command was rewritten or its
 * column spec was replaced.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal class QueryCommand : QueryCommandBase
	{
		protected internal override void PrepareExecution()
		{
			base.PrepareExecution();
			bool flag = this.R.IsOffline();
			if (!flag)
			{
				bool flag2 = this.f.i() != null || this.f.o() != null || this.f.rN() != null || this.f.B() != null || this.f.e() != null || this.f.rJ() != null;
				if (flag2)
				{
					new ylt(this.R).U(this.f);
					ITransaction transaction = this.q();
					ColumnDefinition[] array = null;
					while (transaction != null)
					{
						bool flag3 = transaction is RealDbWrapper;
						if (flag3)
						{
							try
							{
								RealDbWrapper wrapper = (RealDbWrapper)transaction;
								IQueryClause clause = this.f.U().vK();
								bool flag4 = clause != null;
								if (flag4)
								{
									array = wrapper.GetColumnList(clause.t(), clause.L(), clause.a());
								}
								// The loop stops at the first wrapper even when there is no clause
								// or the lookup throws, so array can remain null when ylq receives
								// it.
								break;
							}
							catch (Exception)
							{
								break;
							}
						}
						transaction = transaction.Begin();
					}
					new ylq(array).U(this.f);
				}
			}
		}

		protected internal override IResultSet ApplyNamedColumns(IResultSet result)
		{
			result = base.ApplyNamedColumns(result);
			BatchRequest batch = this.R.GetAttributes();
			batch.n(this.h, this.f, result);
			return result;
		}

		protected internal override IResultSet CreateSelectPlan()
		{
			int addlRecsUpstream = this.cN();
			ITransaction transaction = this.q();
			IResultSet result;
			// cnr is reused only when cnr.M().H() equals f.H(); otherwise a fresh DbCommandRequest
			// is built from f.
			bool flag = this.cnr != null && this.cnr.M().H() == this.f.H();
			if (flag)
			{
				result = transaction.CreateCommandWith(this.cnr, this.X, addlRecsUpstream);
			}
			else
			{
				DbCommandRequest request = new DbCommandRequest(this.f, this.cw(), null, null);
				result = transaction.CreateCommandWith(request, this.X, addlRecsUpstream);
			}
			return result;
		}

		public override bool ShouldRefreshCache()
		{
			bool left = false;
			bool flag = this.f.i() != null;
			if (flag)
			{
				TableNameHelper.p(this.f.i());
			}
			ColumnSpec spec = this.f.U();
			this.ApplyCommandText(this.f);
			// A rewrite happens only online, with EnableQueryRewrite on and a non-empty clause
			// name from h; a result that differs from f replaces the command.
			bool flag2 = this.R.IsOffline() || !this.R.GetBoolSetting(SettingKey.EnableQueryRewrite, false) || this.h == null || StringHelper.Ev(this.h.a());
			if (!flag2)
			{
				ColumnCheck rewritten = QueryCompiler.r(this.f, this);
				bool flag3 = !rewritten.Equals(this.f);
				if (flag3)
				{
					left = true;
					this.L(rewritten);
				}
			}
			bool flag4 = this.R.GetBoolSetting(SettingKey.OptimizeConstantFilters, true) && this.f.i() != null && this.f.i().vP() != null && this.f.i().vP().vY();
			if (flag4)
			{
				ColumnSchema schema = this.f.i().vP().vR();
				// A constant Boolean filter for which B(true) is false sets cnn to 2, which
				// BuildResult tests through yAv.j. A filter equal to true makes the command be
				// regenerated through ErrorFormatter2.
				bool flag5 = schema.j() == LiteralKind.Boolean && !schema.B(true);
				if (flag5)
				{
					this.cnn = 2;
				}
				else
				{
					bool flag6 = schema.Equals(true);
					if (flag6)
					{
						ErrorFormatter2 formatter = ErrorFormatter2.B();
						formatter.d(this.f.i());
						formatter.L(null);
						this.L(ColumnCheck.n(formatter.x()));
						left = true;
					}
				}
			}
			// A reference comparison detects any replacement of the spec captured at the start,
			// after which j() is called.
			bool flag7 = object.ReferenceEquals(spec, this.f.U());
			if (!flag7)
			{
				left = true;
				this.j();
			}
			left |= base.ShouldRefreshCache();
			return left;
		}
	}
}
