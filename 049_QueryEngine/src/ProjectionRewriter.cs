/*
 * Rewrites column references using the statement's own table sources, gathered once in the
 * constructor. ResultColumn and ColumnReference2 sources become candidate outputs, and
 * RoutineReference sources become named routine outputs. In the Select phase, a ResultColumn is
 * normalised against the outputs through NormalizationPass2, but only when star columns are
 * disabled. In GroupBy, a ResultColumn whose h() matches a routine's explicit name is replaced by
 * a new RoutineReference; otherwise it is normalised in the same way as in Select. OrderBy items
 * reuse the column logic. List rewriting returns the original list unless some element changed by
 * reference.
 */
using System.Data;

namespace QueryEngine
{
    internal class ProjectionRewriter : SqlTreeRewriter
    {
        private readonly bool enableStarColumns;
        private ColumnList<ColumnBase> outputs;
        private ColumnList<RoutineReference> plaintOutputs;
        private SqlText subq;

        public ProjectionRewriter(SqlText iSubq, bool iEnableStarColumns)
        {
            enableStarColumns = iEnableStarColumns;
            this.subq = iSubq;
            // Resolve runs only here, so later changes to the table sources are not seen by this
            // instance.
            Resolve();
        }

        private void Resolve()
        {
            outputs = new ColumnList<ColumnBase>();
            plaintOutputs = new ColumnList<RoutineReference>();
            using (ItemSequence<ColumnBase> it = subq.B().GetTableSources().n())
            {
                while (it.MoveNext())
                {
                    ColumnBase output = it.Current;
                    if (output is ResultColumn)
                    {
                        outputs.Add(output);
                        continue;
                    }
                    if (output is RoutineReference)
                    {
                        plaintOutputs.Add((RoutineReference)output);
                        continue;
                    }
                    // Table sources of any other kind are ignored.
                    if (output is ColumnReference2)
                    {
                        outputs.Add(output);
                        continue;
                    }
                }
            }
        }

        private bool IsStarReplacementEnabled()
        {
            // Returns true exactly when enableStarColumns is false.
            bool enabled = (enableStarColumns == true) ? false : true;
            return enabled;
        }


        protected override ColumnBase Rewrite(ColumnBase b)
        {
            ColumnBase a = b;
            // Nothing is rewritten unless savedStates.g() holds or savedStates.a().y is
            // ResolveMode.None.
            if (!(savedStates.g() || savedStates.a().y == ResolveMode.None))
            {
                return a;
            }

            if (a is ResultColumn)
            {
                if (currentPhase == ResolveMode.Select)
                {
                    if (IsStarReplacementEnabled())
                    {
                        a = NormalizationPass2.NormalizeExpression(a, this.outputs);
                    }

                }
                else if (currentPhase == ResolveMode.GroupBy)
                {
                    bool found = false;
                    RoutineReference match = null;
                    using (ItemSequence<RoutineReference> it = plaintOutputs.n())
                    {
                        while (it.MoveNext())
                        {
                            RoutineReference candidate = it.Current;
                            // The first routine that has an explicit name and whose n() matches
                            // a.h() by StringUtil.Qn wins. Its h(), arguments and options are used
                            // to build a new RoutineReference.
                            if (candidate.HasExplicitName() && StringUtil.Qn(candidate.n(), a.h()))
                            {
                                found = true;
                                match = candidate;
                                break;
                            }
                        }
                    }

                    if (found)
                    {
                        a = new RoutineReference(match.h(), match.GetArguments(), match.GetOptions());
                    }
                    else if (IsStarReplacementEnabled())
                    {
                        a = NormalizationPass2.NormalizeExpression(a, this.outputs);
                        // In GroupBy, the normalised column is also passed through WithoutAlias
                        // when wT() is true.
                        if (a.wT())
                        {
                            a = WithoutAlias(a);
                        }
                    }  
                }
            }

            return a; 
        }

        protected override OrderItem Rewrite(OrderItem b)
        {
            if (currentPhase != ResolveMode.OrderBy)
			{
				return b;
			}
			if (b.v() is ColumnBase)
			{
				ColumnBase or1 = (ColumnBase)b.v();
				ColumnBase or2 = Rewrite((ColumnBase)b.v());
				// Reference inequality decides whether a new OrderItem is built, keeping the
				// item's other three parts. Rewrite therefore has to return the same instance when
				// it changes nothing.
				if (or1 != or2)
				{
					b = new OrderItem(or2, b.M(), b.g(), b.R());
				}
			}
            return b;
        }

        protected override ColumnList<T> Rewrite<T>(ColumnList<T> b)
        {
            ColumnList<T> result = new ColumnList<T>();
            bool s = false;
            using (ItemSequence<T> it = b.n())
            {
                while (it.MoveNext())
                {
                    object objX = it.Current;
                    if (objX is ColumnBase)
                    {
                        ColumnBase fy = Rewrite((ColumnBase)objX);
                        if (fy != objX)
                        {
                            s = true;
                        }
                        result.Add((T)(object)fy);
                        continue;
                    }
                    if (objX is OrderItem)
                    {
                        OrderItem c = Rewrite((OrderItem)objX);
                        if (c != objX)
                        {
							// A null OrderItem drops the item from the list but still counts as a
							// change.
							if (c != null)
							{
								result.Add((T)(object)c);
							}
                            s = true;
                        }
                        else
                        {
                            result.Add((T)objX);
                        }
                        continue;
                    }
                    result.Add((T)objX);
                }
            }

            // The new list is returned only if some element changed. Otherwise the caller gets
            // back the same instance it passed in.
            if (s)
            {
                return result;
            }   
            return b;
        }

		/// <summary>
		/// When wT() is true, rebuilds a ResultColumn from its table, h() and expression, or a
		/// ColumnReference2 from its target alone. Other node kinds, and nodes where wT() is false,
		/// pass through unchanged.
		/// </summary>
		private static ColumnBase WithoutAlias(ColumnBase b)
		{
			ColumnBase result = b;
			if (b.wT())
			{
				if (b is ResultColumn)
				{
					ResultColumn tmp = (ResultColumn)b;
					result = new ResultColumn(tmp.GetTable(), tmp.h(), tmp.GetExpression());
				}
				else if (b is ColumnReference2)
				{
					ColumnReference2 tmp = (ColumnReference2)b;
					result = new ColumnReference2((ColumnRef)tmp.GetTarget());
				}
			}
			return result;
		}

    }
}
