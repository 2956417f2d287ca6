/*
 * Rewrites query expression nodes before they reach the base class. In SR, an OQx named "SEARCH"
 * with at least two arguments becomes a MATCH call with a full-text mode clause appended, and that
 * result is returned without calling base.SR. In Yh, three-argument DATEDIFF and DATEADD calls
 * whose first argument passes gq() are rebuilt for the minute, millisecond and day units. DATEDIFF
 * becomes a two-operand DATEDIFF, scaled where needed, and DATEADD becomes DATE_ADD with an
 * interval; Yh then always finishes in base.Yh.
 */
using System;

namespace dmp200O
{
	internal sealed class VhI : Odr
	{
		protected internal override OQI SR(OQC a)
		{
			OQx func;
			Oek<Oer> args;
			string mode;
			Oek<Oer> newData;
			OQx match;
			OQI result;
			if (a.r() is OQx && NU.ku("SEARCH", (func = (OQx) a.r()).B()))
			{
				if ((args = func.y()).P() >= 2)
				{
					// The clause comes from GetFullTextSearchMode applied to
					// r.VY("FullTextSearchMode") and is added as one final literal after all the
					// original arguments.
					mode = GetFullTextSearchMode(r.VY("FullTextSearchMode"));
					(newData = new Oek<Oer>()).v(args);
					newData.Add(new OLt(new OLk((OLs) 2, mode)));
					match = new OQx("MATCH", newData);
					// The new node keeps a.K() and a.A() from the input and carries "PREDICT
					// TRUE".
					result = new OQC((Oer) match, a.K(), "PREDICT TRUE", a.A());
					return result;
				}
			}
			result = base.SR(a);
			return result;
		}

		/// <summary>
		/// NATURAL and BOOLEAN as checked by NU.ku map to their clauses, and a value for which
		/// NU.Iz holds also gives natural language mode. Any other value throws, so a bad setting
		/// fails every SEARCH rewrite.
		/// </summary>
		private static string GetFullTextSearchMode(string mode)
		{
			string nl = "IN NATURAL LANGUAGE MODE";
			string bm = "IN BOOLEAN MODE";
			string result;
			if (NU.ku("NATURAL", mode))
			{
				result = nl;
				return result;
			}
			else
			{
				if (NU.ku("BOOLEAN", mode))
				{
					result = bm;
					return result;
				}
				else
				{
					if (NU.Iz(mode))
					{
						result = nl;
						return result;
					}
					else
					{
						throw new Exception(NU.QM("Unrecognized full text search mode was found: [{0}].", 
						
						mode));
					}
				}
			}
		}

		protected override OeF Yh(OeF a)
		{
			OQx diffFunc;
			Oer unitArg;
			string unit;
			OQx addFunc;
			Oer amount;
			OQr interval;
			OeF result;
			if (a is OQx && NU.ku("DATEDIFF", a.B()))
			{
				if ((diffFunc = (OQx) a).y().P() == 3)
				{
					if ((unitArg = diffFunc.y().B(0)).gq())
					{
						// Only minute, millisecond and day are rewritten; any other unit leaves a
						// untouched for the DATEADD check and base.Yh.
						switch (unit = unitArg.ga().j(""))
						{
							case "minute":
								// The rebuilt call is combined with 1440 (24 × 60), so a
								// difference of 2 days becomes 2880.
								a = ScaleDateDiff(MinutesPerDay, BuildDateDiff(diffFunc), diffFunc);
								break;
							case "millisecond":
								a = ScaleDateDiff(MillisecondsPerDay, BuildDateDiff(diffFunc), diffFunc);
								break;
							case "day":
								// A null factor makes ScaleDateDiff return the rebuilt call
								// unchanged.
								a = ScaleDateDiff(null, BuildDateDiff(diffFunc), diffFunc);
								break;
							default:
								break;
						}
					}
				}
			}

			if (a is OQx && NU.ku("DATEADD", a.B()))
			{
				if ((addFunc = (OQx) a).y().P() == 3)
				{
					if ((unitArg = addFunc.y().B(0)).gq())
					{
						amount = addFunc.y().B(1);
						// The amount is the second argument, and each recognised unit picks its
						// own OQU code for the interval; an unrecognised unit leaves interval null
						// and a unchanged.
						switch (unit = unitArg.ga().j(""))
						{
							case "minute":
								interval = new OQr(true, amount, new OQF((OQU) 4, new OLk[0]), null);
								break;
							case "millisecond":
								interval = new OQr(true, amount, new OQF((OQU) 6, new OLk[0]), null);
								break;
							case "day":
								interval = new OQr(true, amount, new OQF((OQU) 2, new OLk[0]), null);
								break;
							default:
								interval = null;
								break;
						}

						if (interval != null)
						{
							a = BuildDateAdd(addFunc, interval);
						}
					}
				}
			}

			result = base.Yh(a);
			return result;
		}

		/// <summary>
		/// Drops the unit argument and passes the two date operands in reverse order.
		/// </summary>
		private static OQx BuildDateDiff(OQx func)
		{
			Oek<Oer> args;
			(args = new Oek<Oer>()).Add(func.y().B(2));
			args.Add(func.y().B(1));
			OQx result;
			
			// When func.gS() holds, func.F() is passed to the new node so that value survives the
			// rewrite.
			if (func.gS())
				result = new OQx("DATEDIFF", ((OeF)func).F(), args);
			else
				result = new OQx("DATEDIFF", args);

			return result;
		}

		/// <summary>
		/// With a factor, it is combined with the rebuilt call in an Owx node, which is wrapped in
		/// OwP and given original.F() when original.gS() holds. With no factor the rebuilt call
		/// comes back alone.
		/// </summary>
		private static OeF ScaleDateDiff(Oer factor, OQx diff, OQx original)
		{
			Owx product = null;
			OeF result;

			if (factor != null)
			{
				product = new Owx((OwB) 3, factor, diff);
			}

			if (product == null)
			{
				result = diff;
				return result;
			}
			else
			{
				if (original.gS())
				{
					result = new OwP(((OeF)original).F(), product);
					return result;
				}
				else
				{
					result = new OwP(product);
					return result;
				}
			}
		}

		/// <summary>
		/// DATEADD(unit, n, d) becomes DATE_ADD(d, interval), with the unit and amount carried only
		/// inside the interval.
		/// </summary>
		private static OQx BuildDateAdd(OQx func, OQr interval)
		{
			Oek<Oer> args;
			(args = new Oek<Oer>()).Add(func.y().B(2));
			args.Add(interval);
			OQx result;

			if (func.gS())
				result = new OQx("DATE_ADD", ((OeF)func).F(), args);
			else
				result = new OQx("DATE_ADD", args);

			return result;
		}

		private static readonly OLt MinutesPerDay = new OLt((OLs)4, "1440");
		private static readonly OLt MillisecondsPerDay = new OLt((OLs)4, "86400000");
	}
}
