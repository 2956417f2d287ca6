/*
 * Rewrites a single-table select whose columns are all MIN or MAX calls over one shared argument.
 * The result is an outer select that applies the same function to an inner select sorted on that
 * argument and limited to one row. Rewrite returns null on any failed check, so no plan is made.
 * TryCollectAggregate records non-native calls in aggregates, and only those feed the rewrite.
 * BuildPlan then uses the planner's support status to decide whether a plan is built.
 */
namespace eg220n
{
	internal sealed class MinMaxRewriteRule : TableRewriteRule
	{
		public MinMaxRewriteRule(cnu context, cmI functionResolver) : base(context, functionResolver)
		{
		}

		/// <summary>
		/// Returns true for a resolved MIN or MAX call with a single Eow argument, whether or not
		/// it is recorded; only calls that IsNativeFunction rejects go into aggregates.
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
				bool flag2 = bRh.s(function.mE(), MinMaxRewriteRule.MinFunction) || bRh.s(function.mE(), MinMaxRewriteRule.MaxFunction);
				if (flag2)
				{
					EIT<EID> arguments = ((EoX)expression).Y();
					flag2 = (arguments != null && arguments.M() == 1 && arguments.w(0) is Eow);
					if (flag2)
					{
						flag2 = this.IsNativeFunction(function);
						if (!flag2)
						{
							this.aggregates.Add((EoX)expression);
						}
						result = true;
						return result;
					}
				}
				result = false;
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
						// Further checks require no i() condition, exactly one p() entry and none
						// of the four XG flags set.
						ERm erm = (ERm)err;
						flag = (erm.i() != null);
						if (flag)
						{
							result = null;
						}
						else
						{
							EIT<ERZ> eit = erm.p();
							flag = (eit == null || eit.M() != 1);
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
											EIJ column = eis.Current;
											flag = !this.TryCollectAggregate(column);
											if (flag)
											{
												return null;
											}
										}
									}
									Eow eow = null;
									EoX eoX = null;
									EIT<EIJ> eit2 = null;
									using (bZl<EoX> enumerator = this.aggregates.R())
									{
										while (enumerator.MoveNext())
										{
											EoX eoX2 = enumerator.Current;
											EIT<EID> eit3 = eoX2.Y();
											flag = (eit3 == null || eit3.M() > 1);
											if (flag)
											{
												return null;
											}
											EID eid = eit3.w(0);
											flag = !(eid is Eow);
											if (flag)
											{
												return null;
											}
											Eow eow2 = (Eow)eid;
											// The first recorded call fixes the argument and the
											// function. Any later call whose argument K() or
											// function K() differs from them aborts the rewrite.
											flag = (eow == null);
											if (flag)
											{
												eow = eow2;
												eoX = eoX2;
											}
											else
											{
												flag = (!bRh.s(eow.K(), eow2.K()) || !bRh.s(((EIJ)eoX).K(), ((EIJ)eoX2).K()));
												if (flag)
												{
													return null;
												}
											}
											Eow column2 = new Eow((ERZ)erz.XS(), eow2.K(), eoX2.V());
											flag = (eit2 == null);
											if (flag)
											{
												eit2 = new EIT<EIJ>();
											}
											eit2.Add(column2);
										}
									}
									// If every matched call was native, aggregates is empty and no
									// rewrite is made.
									flag = (eow == null);
									if (flag)
									{
										result = null;
									}
									else
									{
										// MIN sorts ascending and MAX descending, so under the
										// limit of one row the inner select keeps the first row in
										// that order, and the outer call then reads from it.
										bool flag2 = bRh.s(((EIJ)eoX).K(), MinMaxRewriteRule.MinFunction);
										ERm erm2 = (ERm)err.XS();
										erm2.vy(eit2);
										Eow sortColumn = new Eow((ERZ)erz.XS(), eow.K());
										ERw item = new ERw(sortColumn, flag2 ? Eny.Ascending : Eny.Descending, true, false);
										EIT<ERw> eit4 = new EIT<ERw>();
										eit4.Add(item);
										erm2.vF(eit4);
										erm2.V(new EqJ(Eqn.Limit, "1"));
										EIT<EIJ> eit5 = new EIT<EIJ>();
										using (EIS<EIJ> eis = eit2.Q())
										{
											while (eis.MoveNext())
											{
												EIJ column3 = eis.Current;
												EIT<EID> eit6 = new EIT<EID>();
												eit6.Add(new Eow(column3.V()));
												EoX item2 = new EoX(flag2 ? MinMaxRewriteRule.MinFunction : MinMaxRewriteRule.MaxFunction, eit6);
												eit5.Add(item2);
											}
										}
										// The outer select takes err.p() and reads from the inner
										// select, which is wrapped as a table with erz.i().
										ERZ innerTable = new ERZ(erm2, erz.i());
										ERm erm3 = new ERm(err.p());
										erm3.vC(innerTable);
										erm3.vy(eit5);
										result = erm3;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// With Partial support, the plan is built only if a bIw check over eeu passes M().
		/// Unsupported gives no plan, and any other status uses the table rule's plan.
		/// </summary>
		protected override bnh BuildPlan(bJE planner, bJP query, bool pushDown)
		{
			EGI egi = query.mC();
			EEu eeu = planner.hT(egi);
			EGS egs = eeu.Wv();
			bnh result;
			switch (egs)
			{
			case EGS.Partial:
			{
				bIw checker = new bIw(egi.M().R(), planner.dG(), planner.rk());
				checker.Y(eeu, false);
				bool flag = checker.M();
				if (flag)
				{
					result = base.BuildPlan(planner, query, pushDown);
				}
				else
				{
					result = null;
				}
				break;
			}
			case EGS.Unsupported:
				result = null;
				break;
			default:
				result = base.BuildPlan(planner, query, pushDown);
				break;
			}
			return result;
		}

		private static string MinFunction = "MIN";

		private static string MaxFunction = "MAX";

		private EDh<EoX> aggregates = new EDh<EoX>();
	}
}
