/*
 * Rewrites parts of a parsed SQL expression tree for the target dialect before the base translator
 * handles them. FS turns a SEARCH function with at least two arguments into MATCH with the
 * configured full-text mode appended. WW turns three-argument DATEDIFF and DATEADD calls with a
 * minute, millisecond or day unit into two-argument DATEDIFF and DATE_ADD. Nodes that match none
 * of these reach the base methods unchanged.
 */
using System;

namespace dmp220p
{
	 internal sealed class WYl : lgY
	 {
		 protected internal override lKN FS(lKt node)
		 {
			 if (node.c() is lra)
			 {
				 lra function = (lra) node.c();
				 if (Bd.hy("SEARCH", function.w()))
				 {
					 lKV<lKI> arguments = function.M();
					 if (arguments.X() >= 2)
					 {
						 // The mode is read from the FullTextSearchMode setting on each rewrite,
						 // so an unrecognized setting makes the rewrite throw.
						 string mode = ToPhysicalSearchMode(bmj.Wr("FullTextSearchMode"));
						 lKV<lKI> op = new lKV<lKI>();
						 op.i(arguments);
						 // All original arguments are kept, and the mode becomes one extra
						 // trailing argument.
						 op.Add(new ldd(new ldI(ldx.d, mode)));
						 lra matchExp = new lra("MATCH", op);
						 return new lKt(matchExp, node.k(), "PREDICT TRUE", node.n());
					 }
				 }
			 }

			 return base.FS(node);
		 }

		 /// <summary>
		 /// parses the search mode string to the equivalent physical mode in DB.
		 /// </summary>
		 /// <param name="mode"> search mode: FTS_FULLTEXT|FTS_NATURAL|FTS_BOOLEAN </param>
		 /// <returns> physical search mode string </returns>
		 private static string ToPhysicalSearchMode(string mode)
		 {
			 const string naturalMode = "IN NATURAL LANGUAGE MODE";
			 const string booleanMode = "IN BOOLEAN MODE";
			 if (Bd.hy("NATURAL", mode))
			 {
				 return naturalMode;
			 }
			 else if (Bd.hy("BOOLEAN", mode))
			 {
				 return booleanMode;
			 }
			 else if (Bd.Qf(mode))
			 {
				 return naturalMode;
			 }
			 else
			 {
				 const string errorMessage = "Unrecognized full text search mode was found: [{0}].";
				 throw new Exception(Bd.WT(errorMessage, mode));
			 }
		 }

		 /// <summary>
		 /// Transformation of the expression tree to string.
		 /// </summary>
		 /// <param name="node"> the AST element </param>
		 /// <returns> transformed AST </returns>
		 protected override lKd WW(lKd node)
		 {
			 // DATEDIFF(unit, a, b) is rewritten as the two-argument DATEDIFF(b, a), which counts
			 // days, then scaled to the unit; other units are left alone.
			 if ((node is lra) && Bd.hy("DATEDIFF", node.w()))
			 {
				 lra expr = (lra) node;
				 if (expr.M().X() == 3)
				 {
					 lKI leftOperand = expr.M().k(0);
					 if (leftOperand.Vh())
					 {
						 // Units are compared with case-sensitive string.Equals, so only these
						 // lowercase spellings are rewritten.
						 string time = leftOperand.VW().i("");
						 if ("minute".Equals(time))
						 {
							 node = ScaleDateDiff(MinutesPerDay, ToDateDiff(expr), expr);
						 }
						 else if ("millisecond".Equals(time))
						 {
							 node = ScaleDateDiff(MillisecondsPerDay, ToDateDiff(expr), expr);
						 }
						 else if ("day".Equals(time))
						 {
							 // Day needs no scaling, so only the argument swap happens.
							 node = ScaleDateDiff(null, ToDateDiff(expr), expr);
						 }
					 }
				 }
			 }
			 if ((node is lra) && Bd.hy("DATEADD", node.w()))
			 {
				 lra expr = (lra) node;
				 if (expr.M().X() == 3)
				 {
					 lKI leftOperand = expr.M().k(0);
					 lKI rightOperand = expr.M().k(1);
					 if (leftOperand.Vh())
					 {
						 string time = leftOperand.VW().i("");
						 lrd interval = null;
						 if ("minute".Equals(time))
						 {
							 // The interval pairs the amount argument with a unit constant chosen
							 // per unit; an unmatched unit leaves interval null and the call
							 // untouched.
							 interval = new lrd(true,rightOperand,new lrx(lre.o),null);
						 }
						 else if ("millisecond".Equals(time))
						 {
							 interval = new lrd(true,rightOperand,new lrx(lre.q),null);
						 }
						 else if ("day".Equals(time))
						 {
							 interval = new lrd(true,rightOperand,new lrx(lre.h), null);
						 }
						 if (interval != null)
						 {
							 node = ToDateAdd(expr, interval);
						 }
					 }
				 }
			 }
			 // The base transformation always runs, on the rewritten node when a rewrite happened.
			 return base.WW(node);
		 }

		 private static lra ToDateDiff(lra expr)
		 {
			 lKV<lKI> operands = new lKV<lKI>();
			 // The operand order is reversed, and D() is carried over only when VY() is true.
			 operands.Add(expr.M().k(2));
			 operands.Add(expr.M().k(1));

			 lra datediff;
			 if (expr.VY())
			 {
				 datediff = new lra("DATEDIFF",expr.D(),operands);
			 }
			 else
			 {
				 datediff = new lra("DATEDIFF", operands);
			 }
			 return datediff;
		 }

		 private static lKd ScaleDateDiff(lKI factor, lra dateDiff, lra original)
		 {
			 lIa mulExpr = null;
			 if (factor != null)
			 {
				 mulExpr = new lIa(lIV.uk,factor,dateDiff);
			 }

			 // Example: DATEDIFF(minute, a, b) becomes 1440 combined with DATEDIFF(b, a) through
			 // lIV.uk and wrapped in lIY, while the day case returns the bare DATEDIFF.
			 if (mulExpr == null)
			 {
				 return dateDiff;
			 }
			 else if (original.VY())
			 {
				 return new lIY(original.D(),mulExpr);
			 }
			 else
			 {
				 return new lIY(mulExpr);
			 }
		 }
		 private static lra ToDateAdd(lra expr, lrd interval)
		 {
			 lKV<lKI> operands = new lKV<lKI>();
			 // The date (third argument) comes first and the interval second, so DATEADD(day, 3,
			 // d) becomes DATE_ADD(d, interval of 3 days).
			 operands.Add(expr.M().k(2));
			 operands.Add(interval);

			 lra dateAdd;
			 if (expr.VY())
			 {
				 dateAdd = new lra("DATE_ADD", expr.D(), operands);
			 }
			 else
			 {
				 dateAdd = new lra("DATE_ADD", operands);
			 }
			 return dateAdd;
		 }

		 // Conversion factors from days to minutes and to milliseconds.
		 private static readonly ldd MinutesPerDay = new ldd(ldx.g, "1440");
		 private static readonly ldd MillisecondsPerDay = new ldd(ldx.g, "86400000");
	 }
}
