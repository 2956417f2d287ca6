/*
 * Rewrites a GXd query so that the leading joins it can keep go into a nested source, and
 * everything from the first rejected join on stays outside. ue walks the join chain from oM() and
 * checks each join against UnsupportedJoinConditions. A skip item that is one conjunct of an inner
 * join's condition is split off and hoisted into the outer filter, so it does not stop the walk.
 * The kept joins are rebuilt into one chain and wrapped under a fresh alias together with the
 * remaining join.
 */
namespace dpp230u
{
	internal class NoJoinConditionTranslator : NoExpandStarTranslator
	{
		public NoJoinConditionTranslator(SqlConversionPipeline pipeline)
			: base(pipeline)
		{
		}

		public override bool MN()
		{
			return true;
		}

		/// <summary>
		/// Returns null when the statement is not a GXd, has no oM(), or keeps no join at all.
		/// </summary>
		protected override GTz ue(SqlConversionPipeline pipeline, IDerivedColumns derCols)
		{
			GOU stmt = pipeline.V();

			if (!(stmt is GXd))
			{
				return null;
			}

			Gnn<object> attSkip = pipeline.p(GzX.UnsupportedJoinConditions);
			GXr cur = stmt.oM();

			if (cur == null)
			{
				return null;
			}

			GXd outQuery = (GXd)stmt.oN();
			GOn<GFJ> joins = null;
			Gnn<GOJ> conditions = null;
			GOJ hoisted = null;
			GXr restLeft = null;
			GEE restType = GEE.None;
			GOJ restCondition = null;

			// Each step reads the join on cur and moves cur to that join's n(), so at a stop
			// restLeft holds the part after the rejected join.
			while (cur != null && cur.i() != null)
			{
				GFJ join = cur.i();
				GXr right = cur.Y();
				cur = join.n();
				bool keep = true;
				GOJ condition = join.p();

				if (attSkip != null)
				{
					BdT<object> it = attSkip.q();
					try
					{
						while (it.MoveNext())
						{
							var att = it.get_Current();

							if (att == null)
							{
								continue;
							}

							// Skip items match by reference: the join, its current condition, the
							// right side or the right side's i().
							if (att == (object)join || att == (object)condition)
							{
								keep = false;
								break;
							}

							if (right != null && (att == (object)right || att == (object)right.i()))
							{
								keep = false;
								break;
							}

							if (SqlConversionPipeline.A(condition, att) != SqlConversionPipeline.cL.References)
							{
								continue;
							}

							// Only inner joins can give up a conjunct to the outer filter; a join
							// of any other type that references the item stops the walk.
							if (join.T() != GEE.Inner)
							{
								keep = false;
								break;
							}

							GOJ[] split = splitConjunct(condition, att);
							if (split == null)
							{
								keep = false;
								break;
							}

							// Hoisted conjuncts are chained with And, and condition keeps the
							// remainder for the skip items that follow.
							hoisted = hoisted == null ? split[0] : new GOz(hoisted, GTB.And, split[0]);
							condition = split[1];
						}
					}
					finally
					{
						if (it != null)
						{
							it.Dispose();
						}
					}
				}

				if (!keep)
				{
					restLeft = cur;
					restCondition = condition;
					restType = join.T();
					break;
				}

				if (joins == null)
				{
					joins = new GOn<GFJ>();
				}

				if (conditions == null)
				{
					conditions = new Gnn<GOJ>();
				}

				joins.Add(join);
				conditions.Add(condition);
			}

			if (joins == null)
			{
				return null;
			}

			GFJ chain = null;
			// H copies each join's n() with the chain built so far attached, so going backwards
			// puts join 0 outermost.
			for (int k = joins.B() - 1; k >= 0; k--)
			{
				GXr left = H(joins.c(k).n(), chain);
				GOJ joinCondition = conditions.yy(k);
				GEE joinType = joins.c(k).T();
				chain = new GFJ(joinType, left, joinCondition);
			}

			GXr top = H(outQuery.oM(), chain);
			GFJ rest = restLeft == null ? null : new GFJ(restType, restLeft, restCondition);
			string alias = X("mj1234567890");
			GXr wrapped = new GXr((string)null, (string)null, alias, alias, rest, top, (GTz)null, (GXY)null);
			outQuery.Db(wrapped);

			GOJ filter = outQuery.oa();
			if (hoisted != null)
			{
				if (filter != null)
				{
					outQuery.yv(new GOz(filter, GTB.And, hoisted));
				}
				else
				{
					outQuery.yv(hoisted);
				}
			}

			return outQuery;
		}

		/// <summary>
		/// Returns a copy of b with c as the fifth constructor argument, taking every other
		/// argument from b.
		/// </summary>
		public static GXr H(GXr b, GFJ c)
		{
			return new GXr(b.c(), b.J(), b.F(), b.R(), c, b.Y(), b.W(), b.q(), b.Gc(), b.GJ());
		}

		/// <summary>
		/// Returns {conjunct, rest}, where conjunct is att found inside a tree of And nodes and
		/// rest is the And of the other operands. Returns null when a node on the path is not an
		/// And of two GOJ operands, or when att is not reached. Example: for (A And B) And C with
		/// att B, the inner call returns {B, A}, so the result is {B, A And C}.
		/// </summary>
		private GOJ[] splitConjunct(GOJ cond, object att)
		{
			if (cond is GOz)
			{
				GOz binop = (GOz)cond;

				if (binop.A() != GTB.And)
				{
					return null;
				}

				GOF leftOp = binop.U();
				if (!(leftOp is GOJ))
				{
					return null;
				}

				GOJ left = (GOJ)leftOp;

				GOF rightOp = binop.H();
				if (!(rightOp is GOJ))
				{
					return null;
				}

				GOJ right = (GOJ)rightOp;

				if (left == att)
				{
					return new GOJ[] { left, right };
				}

				if (right == att)
				{
					return new GOJ[] { right, left };
				}

				if (SqlConversionPipeline.A(left, att) == SqlConversionPipeline.cL.References)
				{
					GOJ[] inner = splitConjunct(left, att);
					if (inner == null)
					{
						return null;
					}

					return new GOJ[] { inner[0], new GOz(inner[1], GTB.And, right) };
				}

				if (SqlConversionPipeline.A(right, att) == SqlConversionPipeline.cL.References)
				{
					GOJ[] inner = splitConjunct(right, att);
					if (inner == null)
					{
						return null;
					}

					return new GOJ[] { inner[0], new GOz(inner[1], GTB.And, left) };
				}
			}

			return null;
		}
	}
}
