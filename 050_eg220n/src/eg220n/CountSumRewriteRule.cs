/*
 * Rewrites a select whose columns are all COUNT or SUM calls with a constant argument, and whose
 * condition compares such a call with a constant, into an outer select over an inner select that
 * computes one COUNT call. Rewrite returns null whenever a check fails, and then the rule yields
 * no plan. TryCollectAggregate fills pushableAggregates as it goes, from both the columns and the
 * condition. Rewrite needs at least one entry there before it builds the result.
 */
namespace eg220n
{
	internal sealed class CountSumRewriteRule : TableRewriteRule
	{
		public CountSumRewriteRule(cnu context, cmI functionResolver) : base(context, functionResolver)
		{
		}

		private EoX CreateCountCall()
		{
			EIT<EID> arguments = new EIT<EID>();
			arguments.Add(new EqI());
			return new EoX(CountSumRewriteRule.CountFunction, arguments);
		}

		private EoX GetCountCall()
		{
			EoX eoX = this.CreateCountCall();
			return eoX;
		}

		/// <summary>
		/// True only when Pl gives a non-null value whose c() is 11; with requireOne set, c(-1000)
		/// must also equal 1.
		/// </summary>
		private bool IsConstantArgument(EID argument, bool requireOne)
		{
			EqD eqD = argument.Pl();
			return !(eqD == null || eqD.c() != 11 || requireOne && eqD.c(-1000) != 1);
		}

		/// <summary>
		/// Returns true for a resolved COUNT or SUM call that has exactly one argument passing
		/// IsConstantArgument with requireOne. Only native functions are added to
		/// pushableAggregates, so a non-native match still returns true but is not recorded.
		/// </summary>
		private bool TryCollectAggregate(EID expression)
		{
			cqo function = this.ResolveFunction(expression);
			bool flag = function == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = bRh.s(function.mE(), CountSumRewriteRule.CountFunction) || bRh.s(function.mE(), CountSumRewriteRule.SumFunction);
				if (flag2)
				{
					EIT<EID> arguments = ((EoX)expression).Y();
					flag2 = (arguments != null && arguments.M() == 1 && this.IsConstantArgument(arguments.w(0), true));
					if (flag2)
					{
						flag2 = this.IsNativeFunction(function);
						if (flag2)
						{
							this.pushableAggregates.Add((EoX)expression);
						}
						result = true;
						return result;
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Accepts only an EIu comparison. The side holding the aggregate is replaced by a column
		/// reference built from the COUNT call's V(), and the operator j() and the constant side
		/// are kept.
		/// </summary>
		private EIu RewriteCondition(EIq condition)
		{
			EIu result;
			if (!(condition is EIu))
			{
				result = null;
			}
			else
			{
				EIu comparison = (EIu)condition;
				bool flag = this.TryCollectAggregate(comparison.e()) && this.IsConstantArgument(comparison.s(), false);
				if (flag)
				{
					result = new EIu(new Eow(this.GetCountCall().V()), comparison.j(), comparison.s());
				}
				else
				{
					flag = (this.TryCollectAggregate(comparison.s()) && this.IsConstantArgument(comparison.e(), false));
					if (flag)
					{
						result = new EIu(comparison.e(), comparison.j(), new Eow(this.GetCountCall().V()));
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}

		protected override ERR Rewrite(cnu context)
		{
			ERR err = context.mC().M().a();
			bool flag = !(err is ERm);
			ERR result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (err.Ph() != null && err.Ph().M() > 0);
				if (flag)
				{
					result = null;
				}
				else
				{
					flag = (err.Pv() != null && err.Pv().M() > 0);
					if (flag)
					{
						result = null;
					}
					else
					{
						ERZ erz = err.XG();
						flag = (erz.VG() || erz.a() || erz.Z() || erz.Ve());
						if (flag)
						{
							result = null;
						}
						else
						{
							using (EIS<EIJ> eis = err.Xz().Q())
							{
								while (eis.MoveNext())
								{
									EIJ eij = eis.Current;
									flag = !this.TryCollectAggregate(eij);
									if (flag)
									{
										return null;
									}
								}
							}
							EIu eiu = this.RewriteCondition(((ERm)err).i());
							if (eiu == null)
							{
								result = null;
							}
							else
							{
								// Every column and the condition may match while none is native;
								// then nothing is recorded and the rule gives up.
								flag = (this.pushableAggregates.Xb() == 0);
								if (flag)
								{
									result = null;
								}
								else
								{
									// erm becomes the inner select and receives only the single
									// COUNT call. erm2, a second copy, is given innerTable, the
									// rewritten comparison and one reference per original column.
									ERm erm = (ERm)err.XS();
									ERZ innerTable = new ERZ(erm, err.B(), err.XG().i());
									EIT<EIJ> eit = new EIT<EIJ>();
									using (EIS<EIJ> eis = err.Xz().Q())
									{
										while (eis.MoveNext())
										{
											EIJ eij2 = eis.Current;
											eit.Add(new Eow(innerTable, this.GetCountCall().V(), eij2.V()));
										}
									}
									ERm erm2 = (ERm)err.XS();
									erm2.f(null);
									EIT<EIJ> eit2 = new EIT<EIJ>();
									eit2.Add(this.GetCountCall());
									erm.f(null);
									erm.vy(eit2);
									erm2.vC(innerTable);
									erm2.vq(eiu);
									erm2.vy(eit);
									result = erm2;
								}
							}
						}
					}
				}
			}
			return result;
		}

		private static string CountFunction = "COUNT";

		private static string SumFunction = "SUM";

		private EDh<EoX> pushableAggregates = new EDh<EoX>();
	}
}
