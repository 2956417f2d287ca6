/*
 * Splits a statement whose projections involve UnsupportedProjections items into two query levels.
 * ue maps each projected column to replacement columns through collectReplacements. It builds an
 * inner query, under a fresh name, that projects the collected columns plus the skip items. An
 * outer query over it projects the basic replacements. When no columns are collected, the columns
 * implied by the first base select are added to the collected list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dpp230u
{
	internal sealed class NoPlainSelectStarTranslator : NoBatchTranslator
	{
		public NoPlainSelectStarTranslator(SqlConversionPipeline pipeline)
			: base(pipeline)
		{
		}

		protected override GTz ue(SqlConversionPipeline pipeline, IDerivedColumns derCols)
		{
			Gnn<object> attSkip = pipeline.p(GzX.UnsupportedProjections);

			// Does nothing when there are no unsupported projections, and GXU statements are left
			// unchanged.
			if (attSkip == null || attSkip.oP() == 0)
			{
				return null;
			}

			if (pipeline.V() is GXU)
			{
				return null;
			}

			cN shaveOut = collectReplacements(pipeline, attSkip);

			GOn<GOT> all = pipeline.V().oS();

			GXd q = (GXd)pipeline.V().oN();

			GOn<GOT> all_skipped = new GOn<GOT>();
			GOn<GOT> all_basic = new GOn<GOT>();

			GOE<GOT> it = all.T();
			try
			{
				while (it.MoveNext())
				{
					var c = it.get_Current();
					// A column with no entry is copied into the inner list. A column with
					// replacements adds each one there, and each replacement that is not the
					// column itself also goes to the outer list.
					GOn<GOT> match = shaveOut.B(c);
					if (match == null)
					{
						all_skipped.Add((GOT)c.oN());
						continue;
					}

					GOE<GOT> it2 = match.T();
					try
					{
						while (it2.MoveNext())
						{
							var attr = it2.get_Current();
							if (attr != c) { all_basic.Add(attr); }
							all_skipped.Add(attr);
						}
					}
					finally
					{
						if (it2 != null)
						{
							it2.Dispose();
						}
					}
				}
			}
			finally
			{
				if (it != null)
				{
					it.Dispose();
				}
			}

			// The inner list is empty only when every column had an empty replacement list or
			// there were no columns.
			bool all_is_wild = all_skipped.B() == 0;

			q = new dXI(q, true, dXI.fI.Inner);
			q.yh(all_skipped);

			string cand = X("mq1234567890");
			var subq = F(q, cand, null);

			GOn<GOT> taut = subq.oS();

			if (all_is_wild)
			{
				if (dEE.cjn)
				{
					dEE.Y("\n[!!!] Mocking with nested query having an empty SELECT list.");
				}

				taut.Clear();

				GXr baseSel = firstBaseSelect(q.J());

				if (baseSel != null)
				{
					GOn<GOT> implied = dIJ.V(pipeline.Y(), baseSel);
					all_skipped.V(implied);

					if (dEE.cjn && implied != null && implied.B() > 0)
					{
						GOr printer = GOr.s();
						BBB msg = new BBB("[!!!] Empty SELECT list is expanded implicitly with:\"\n");

						GOE<GOT> it3 = implied.T();
						try
						{
							while (it3.MoveNext())
							{
								var col = it3.get_Current();
								msg.Mj("\t\tSqlColumn: ").Mj(printer.LB(col));
								msg.Mj("\n");
							}
						}
						finally
						{
							if (it3 != null)
							{
								it3.Dispose();
							}
						}

						dEE.Y(msg.ToString());
					}
				}
			}

			// Each GOT skip item is appended to the inner projection once, tracked by the set, and
			// items that are not GOT are ignored.
			var added = new HashSet<object>();
			BdT<object> it4 = attSkip.q();
			try
			{
				while (it4.MoveNext())
				{
					var attr = it4.get_Current();
					if (!(attr is GOT) || added.Contains(attr)) continue;
					taut.Add((GOT)attr);
					added.Add(attr);
				}
			}
			finally
			{
				if (it4 != null)
				{
					it4.Dispose();
				}
			}

			dXI out1 = new dXI(subq, false, dXI.fI.Outer);
			out1.V().V(all_basic);

			return out1;
		}

		/// <summary>
		/// Returns null for a null source or when Gi() or GW() holds. Returns sub itself if GY()
		/// holds, or if Gq() holds without GF(). Otherwise it searches the left side under Gq(),
		/// then the right side under GR().
		/// </summary>
		private static GXr findBaseSelect(GXr sub)
		{
			if (!(sub != null && !sub.Gi() && !sub.GW()))
			{
				return null;
			}

			if (sub.GY())
			{
				return sub;
			}

			if (sub.Gq())
			{
				if (!sub.GF())
				{
					return sub;
				}

				GXr left = findBaseSelect(sub.i().n());
				if (left != null)
				{
					return left;
				}
			}

			if (sub.GR())
			{
				GXr right = findBaseSelect(sub.Y());
				if (right != null)
				{
					return right;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first non-null result of findBaseSelect over subs in order, or null.
		/// </summary>
		private static GXr firstBaseSelect(GOn<GXr> subs)
		{
			if (subs == null)
			{
				return null;
			}

			GOE<GXr> x = subs.T();
			try
			{
				while (x.MoveNext())
				{
					var found = findBaseSelect(x.get_Current());
					if (found != null)
					{
						return found;
					}
				}
			}
			finally
			{
				if (x != null)
				{
					x.Dispose();
				}
			}

			return null;
		}

		/// <summary>
		/// Pairs every projected column with the list that q fills from shaveMe, and stores empty
		/// lists too.
		/// </summary>
		private cN collectReplacements(SqlConversionPipeline pipeline, Gnn<object> shaveMe)
		{
			GOn<GOT> all = pipeline.V().oS();
			var shaveOut = new cN();

			GOE<GOT> it = all.T();
			try
			{
				while (it.MoveNext())
				{
					var col = it.get_Current();
					var replacements = new GOn<GOT>();
					q(col, shaveMe, replacements, pipeline, true);
					shaveOut.d(col, replacements);
				}
			}
			finally
			{
				if (it != null)
				{
					it.Dispose();
				}
			}

			return shaveOut;
		}
	}
}
