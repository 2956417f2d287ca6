/*
 * Rewrites parsed SQL expressions into forms this dialect accepts. Rm turns a subquery built on
 * SEARCH with two or more arguments into a MATCH call that ends in a mode modifier taken from the
 * FullTextSearchMode setting. mQ tries four rewrites in order and keeps the first that applies.
 * DATEDIFF and DATEADD with a unit first become a reordered, scaled DATEDIFF or a DATE_ADD with an
 * interval. TIMESTAMPDIFF and TIMESTAMPADD get their SQL_TSI_ units mapped to plain keywords.
 */
using System;

namespace dmp230t
{
	internal sealed class Njy : LfQ
	{
		/// <summary>
		/// Multipliers for DATEDIFF results, which count days: 24 × 60 minutes and 24 × 60 × 60 ×
		/// 1000 milliseconds per day.
		/// </summary>
		private static readonly Lxm MinutesPerDay = new Lxm(LxH.Number, "1440");

		private static readonly Lxm MillisecondsPerDay = new Lxm(LxH.Number, "86400000");

		protected internal override Ljc Rm(LyL subquery)
		{
			bool flag = !(subquery.h() is LyE);
			if (!flag)
			{
				LyE function = (LyE)subquery.h();
				flag = !fi.RO("SEARCH", function.n());
				if (!flag)
				{
					LjW<Ljj> arguments = function.F();
					flag = arguments.M() < 2;
					if (!flag)
					{
						// The setting is read only once a SEARCH call qualifies, so a bad mode
						// fails only such queries.
						string modifier = Njy.GetSearchModifier(base.g.mf("FullTextSearchMode"));
						LjW<Ljj> matchArguments = new LjW<Ljj>();
						matchArguments.j(arguments);
						// The modifier is added after every SEARCH argument as a text token; for
						// example, SEARCH(a, b) gives MATCH(a, b, modifier).
						matchArguments.Add(new Lxm(new Lxx(LxH.Text, modifier)));
						LyE match = new LyE("MATCH", matchArguments);
						return new LyL((Ljj)match, subquery.u(), "PREDICT TRUE", subquery.C());
					}
				}
			}
			return base.Rm(subquery);
		}

		private static string GetSearchModifier(string mode)
		{
			string naturalMode = "IN NATURAL LANGUAGE MODE";
			string booleanMode = "IN BOOLEAN MODE";
			string result;
			// NATURAL and BOOLEAN are matched through fi.RO. A mode for which fi.hz holds falls
			// back to natural language mode, and any other value throws with the mode in the
			// message.
			bool flag = !fi.RO("NATURAL", mode);
			if (!flag)
			{
				result = naturalMode;
			}
			else
			{
				flag = !fi.RO("BOOLEAN", mode);
				if (!flag)
				{
					result = booleanMode;
				}
				else
				{
					flag = !fi.hz(mode);
					if (!flag)
					{
						result = naturalMode;
					}
					else
					{
						string message = "Unrecognized full text search mode was found: [{0}].";
						string[] arguments = new string[1];
						arguments[0] = mode;
						throw new Exception(fi.Jz(message, arguments));
					}
				}
			}
			return result;
		}

		protected override Ljy mQ(Ljy expression)
		{
			Ljy rewritten = null;
			bool flag = rewritten == null;
			if (flag)
			{
				Ljy dateDiff = Njy.RewriteDateDiff(expression);
				flag = dateDiff == null;
				// RewriteDateDiff returns the expression itself for any DATEDIFF it cannot
				// rewrite, so such a call also ends the chain and goes through base.mQ unchanged.
				if (!flag)
				{
					rewritten = base.mQ(dateDiff);
				}
			}
			flag = rewritten == null;
			if (flag)
			{
				Ljy dateAdd = Njy.RewriteDateAdd(expression);
				flag = dateAdd == null;
				if (!flag)
				{
					rewritten = base.mQ(dateAdd);
				}
			}
			flag = rewritten == null;
			if (flag)
			{
				// The TIMESTAMP rewrites are returned as built, without passing through base.mQ.
				rewritten = Njy.RewriteTimestampDiff(expression);
			}
			flag = rewritten == null;
			if (flag)
			{
				rewritten = Njy.RewriteTimestampAdd(expression);
			}
			Ljy result;
			if (rewritten != null)
			{
				result = rewritten;
			}
			else
			{
				result = base.mQ(expression);
			}
			return result;
		}

		private static Ljy RewriteDateDiff(Ljy expression)
		{
			Ljy result;
			// null means the expression is not a DATEDIFF call. A DATEDIFF without three
			// arguments, with a non-LgU unit or with another unit name comes back unchanged.
			bool flag = !(expression is LyE) || !fi.RO("DATEDIFF", expression.n());
			if (!flag)
			{
				LyE function = (LyE)expression;
				flag = !(function.F().M() == 3);
				if (!flag)
				{
					Ljj unitArgument = function.F().L(0);
					flag = !(unitArgument is LgU);
					if (!flag)
					{
						string unit = ((LgU)unitArgument).I();
						// Units are compared case-sensitively with Equals, so only lower-case
						// spellings match; DATEDIFF('minute', x, y) becomes 1440 * DATEDIFF(y, x).
						flag = !"minute".Equals(unit);
						if (!flag)
						{
							expression = Njy.ScaleDayDiff(MinutesPerDay, Njy.CreateDayDiff(function), function);
						}
						else
						{
							flag = !"millisecond".Equals(unit);
							if (!flag)
							{
								expression = Njy.ScaleDayDiff(Njy.MillisecondsPerDay, Njy.CreateDayDiff(function), function);
							}
							else
							{
								flag = !"day".Equals(unit);
								if (!flag)
								{
									// Days need no scaling, so the bare DATEDIFF(end, start) is
									// returned.
									expression = Njy.ScaleDayDiff(null, Njy.CreateDayDiff(function), function);
								}
							}
						}
					}
				}
				result = expression;
			}
			else
			{
				result = null;
			}
			return result;
		}

		private static Ljy RewriteDateAdd(Ljy expression)
		{
			Ljy result;
			bool flag = !(expression is LyE) || !fi.RO("DATEADD", expression.n());
			if (!flag)
			{
				LyE function = (LyE)expression;
				flag = !(function.F().M() == 3);
				if (!flag)
				{
					Ljj unitArgument = function.F().L(0);
					Ljj amount = function.F().L(1);
					flag = !(unitArgument is LgU);
					if (!flag)
					{
						string unit = ((LgU)unitArgument).I();
						Lym interval = null;
						flag = !"minute".Equals(unit);
						if (!flag)
						{
							// The amount, the second argument, becomes an interval of the named
							// unit.
							interval = new Lym(true, amount, new LyH(LyK.Minute, new Lxx[0]), null);
						}
						else
						{
							flag = !"millisecond".Equals(unit);
							if (!flag)
							{
								interval = new Lym(true, amount, new LyH(LyK.Millisecond, new Lxx[0]), null);
							}
							else
							{
								flag = !"day".Equals(unit);
								if (!flag)
								{
									interval = new Lym(true, amount, new LyH(LyK.Day, new Lxx[0]), null);
								}
							}
						}
						flag = interval == null;
						if (!flag)
						{
							expression = Njy.CreateDateAdd(function, interval);
						}
					}
				}
				result = expression;
			}
			else
			{
				result = null;
			}
			return result;
		}

		private static Ljy RewriteTimestampDiff(Ljy expression)
		{
			bool flag = !(expression is LyE);
			if (!flag)
			{
				string name = expression.n();
				flag = !((LyE)expression).D();
				if (!flag)
				{
					// Calls marked by D() carry an "fn " prefix, which is cut off so the name
					// check and the rebuilt call both use the bare name.
					name = NNz.L(name, "fn ".Length, name.Length);
				}
				flag = !fi.RO("TIMESTAMPDIFF", name);
				if (!flag)
				{
					LjW<Ljj> arguments = Njy.MapIntervalUnits(((LyE)expression).F());
					// The rebuilt call keeps the original q() and L() values but takes the mapped
					// arguments.
					return new LyE(name, expression.q(), arguments, ((LyE)expression).L());
				}
			}
			return null;
		}

		private static Ljy RewriteTimestampAdd(Ljy expression)
		{
			bool flag = !(expression is LyE);
			if (!flag)
			{
				string name = expression.n();
				flag = !((LyE)expression).D();
				if (!flag)
				{
					name = NNz.L(name, "fn ".Length, name.Length);
				}
				flag = !fi.RO("TIMESTAMPADD", name);
				if (!flag)
				{
					LjW<Ljj> arguments = Njy.MapIntervalUnits(((LyE)expression).F());
					return new LyE(name, expression.q(), arguments, ((LyE)expression).L());
				}
			}
			return null;
		}

		/// <summary>
		/// Drops the unit argument (index 0) and passes start and end in reverse order,
		/// carrying over the qualifier when the source call has one.
		/// </summary>
		private static LyE CreateDayDiff(LyE function)
		{
			LjW<Ljj> arguments = new LjW<Ljj>();
			arguments.Add(function.F().L(2));
			arguments.Add(function.F().L(1));
			LyE result;
			bool flag = !function.Hf();
			if (!flag)
			{
				result = new LyE("DATEDIFF", function.q(), arguments);
			}
			else
			{
				result = new LyE("DATEDIFF", arguments);
			}
			return result;
		}

		private static Ljy ScaleDayDiff(Ljj factor, LyE dayDiff, LyE original)
		{
			LgE product = null;
			// Without a factor the bare DATEDIFF is returned; otherwise the product is wrapped in
			// an LgR that takes the original q() when Hf() holds.
			bool flag = factor == null;
			if (!flag)
			{
				product = new LgE(Lgt.Multiply, factor, (Ljj)dayDiff);
			}
			flag = product == null;
			if (flag)
			{
				return dayDiff;
			}
			flag = !original.Hf();
			if (!flag)
			{
				return new LgR(original.q(), (Ljj)product);
			}
			return new LgR((Ljj)product);
		}

		private static LyE CreateDateAdd(LyE function, Lym interval)
		{
			LjW<Ljj> arguments = new LjW<Ljj>();
			// Gives DATE_ADD(date, interval), where the date is the third source argument; the
			// unit and amount are folded into the interval.
			arguments.Add(function.F().L(2));
			arguments.Add(interval);
			LyE result;
			bool flag = !function.Hf();
			if (!flag)
			{
				result = new LyE("DATE_ADD", function.q(), arguments);
			}
			else
			{
				result = new LyE("DATE_ADD", arguments);
			}
			return result;
		}

		private static LjW<Ljj> MapIntervalUnits(LjW<Ljj> arguments)
		{
			bool flag = arguments == null || arguments.M() <= 0 || !(arguments.L(0) is LgU);
			if (!flag)
			{
				arguments = (LjW<Ljj>)arguments.@do();
				string unit = ((LgU)arguments.L(0)).I();
				string text = "";
				// SQL_TSI_FRAC_SECOND maps to MILLISECOND; each other listed unit loses its
				// SQL_TSI_ prefix, so SQL_TSI_QUARTER becomes QUARTER.
				flag = !fi.RO(unit, "SQL_TSI_FRAC_SECOND");
				if (!flag)
				{
					text = "MILLISECOND";
				}
				else
				{
					flag = !fi.RO(unit, "SQL_TSI_SECOND");
					if (!flag)
					{
						text = "SECOND";
					}
					else
					{
						flag = !fi.RO(unit, "SQL_TSI_MINUTE");
						if (!flag)
						{
							text = "MINUTE";
						}
						else
						{
							flag = !fi.RO(unit, "SQL_TSI_HOUR");
							if (!flag)
							{
								text = "HOUR";
							}
							else
							{
								flag = !fi.RO(unit, "SQL_TSI_DAY");
								if (!flag)
								{
									text = "DAY";
								}
								else
								{
									flag = !fi.RO(unit, "SQL_TSI_WEEK");
									if (!flag)
									{
										text = "WEEK";
									}
									else
									{
										flag = !fi.RO(unit, "SQL_TSI_MONTH");
										if (!flag)
										{
											text = "MONTH";
										}
										else
										{
											flag = !fi.RO(unit, "SQL_TSI_QUARTER");
											if (!flag)
											{
												text = "QUARTER";
											}
											else
											{
												flag = !fi.RO(unit, "SQL_TSI_YEAR");
												if (!flag)
												{
													text = "YEAR";
												}
											}
										}
									}
								}
							}
						}
					}
				}
				flag = fi.hz(text);
				if (!flag)
				{
					// The mapped unit replaces the first argument as a keyword token.
					arguments.L(0, (Ljj)new Lxm(LxH.Keyword, text));
				}
			}
			return arguments;
		}
	}
}
