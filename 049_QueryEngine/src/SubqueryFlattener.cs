/*
 * Flattens SELECT items during the Select phase. An item is kept whole if it is not a
 * RoutineReference, if DataTypeMapper.f accepts its h(), or if IsHard accepts it. Any other
 * routine call is replaced by the columns CollectColumns finds in its arguments, normalised
 * against outputs where CollectColumns does so. Kept and extracted columns can be de-duplicated
 * through RowComparer and DataTypeMapper.L. When a replaced item has wT() true, the current node's
 * joins and select items are rerun through a nested ProjectionRewriter2 pass. The outputs come
 * from the statement's table sources, gathered once in the constructor.
 */
using System.Data;

namespace QueryEngine
{
	internal sealed class SubqueryFlattener : SqlTreeRewriter
	{
		private readonly Lookup lookup;
		private readonly QueryField defaultSelList;
		private readonly SqlText subq;
		private ColumnList<ColumnBase> outputs;
		private readonly bool removeDuplicateNames;
		private readonly RowComparer<ColumnBase> comparer = new RowComparer<ColumnBase>();

		public SubqueryFlattener(Lookup lookup, SqlText subq, bool removeDuplicateNames)
		{
			this.lookup = lookup;
			this.subq = subq;
			// defaultSelList is taken once here and is what lookup.GD is asked about in IsHard.
			this.defaultSelList = this.subq.B().GetPrimaryField();
			this.removeDuplicateNames = removeDuplicateNames;
			Resolve();
		}

		/// <summary>
		/// The two-argument form turns duplicate removal on.
		/// </summary>
		public SubqueryFlattener(Lookup lookup, SqlText subq)
			: this(lookup, subq, true)
		{}

		private void Resolve()
		{
			outputs = new ColumnList<ColumnBase>();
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
					else if (output is ColumnReference2)
					{
						outputs.Add(output);
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Returns true for ResultColumn, ColumnReference2 and ColumnRef leaves and for any node
		/// kind not listed here. It recurses into both operands of binary and leaf nodes and into
		/// the inner node of a ConditionWrapper, combining results with AND. It returns false only
		/// where a RoutineReference is rejected by orAcceptor.GD for defaultSelList.
		/// </summary>
		private bool IsHard(ExpressionBase node, Lookup orAcceptor)
		{
			if (node is ResultColumn)
			{
				return true;
			}
			if (node is ColumnReference2)
			{
				return true;
			}
			if (node is ColumnRef)
			{
				return true;
			}
			if (node is SchemaNode)
			{
				SchemaNode fc = (SchemaNode)node;
				// wA() is cast to the global BinaryExpression type, which is a different type from
				// the QueryEngine BinaryExpression handled below. The cast throws if wA() returns
				// anything else.
				global::BinaryExpression shFc = (global::BinaryExpression)fc.wA();
				return IsHard(shFc.p(), orAcceptor) && IsHard(shFc.g(), orAcceptor);
			}
			if (node is BinaryExpression)
			{
				BinaryExpression fc = (BinaryExpression)node;
				return IsHard(fc.v(), orAcceptor) && IsHard(fc.t(), orAcceptor);
			}
			if (node is ConditionWrapper)
			{
				ConditionWrapper fc = (ConditionWrapper)node;
				return IsHard(fc.GetInner(), orAcceptor);
			}
			if (node is LeafExpression)
			{
				return IsHard(((LeafExpression)node).L(), orAcceptor) 
					&& IsHard(((LeafExpression)node).M(), orAcceptor);
			}
			if (!(node is RoutineReference))
			{
				return true;
			}
			RoutineReference plainOutput = (RoutineReference)node;
			if (!orAcceptor.GD(defaultSelList, plainOutput))
			{
				return false;
			}
			return true;
		}

		protected override ColumnList<T> Rewrite<T>(ColumnList<T> b)
		{
			if (currentPhase != ResolveMode.Select)
			{
				return b;
			}

			if (!(savedStates.g() || savedStates.a().y == ResolveMode.None))
			{
				return b;
			}

			ColumnList<T> result = new ColumnList<T>();

			bool s = false;


			ColumnList<ColumnBase> names = new ColumnList<ColumnBase>();
			using (ItemSequence<T> it = b.n())
			{
				while (it.MoveNext())
				{
					T fc = it.Current;

					// jf marks an item to keep whole. An item is split only when it is a
					// RoutineReference, DataTypeMapper.f rejects its h(), and IsHard returns
					// false.
					bool jf = false;
					if (!(fc is RoutineReference))
					{
						jf = true;
					}
					if (!jf)
					{
						if (DataTypeMapper.f(((ColumnBase)(object)fc).h()))
						{
							jf = true;
						}
					}
					if (!jf)
					{
						if (IsHard((ExpressionBase)(object)fc, lookup))
						{
							jf = true;
						}
					}
					if (jf)
					{
						if (removeDuplicateNames)
						{
							// The comparer is primed with the candidate, then DataTypeMapper.L
							// fills names from result using it. The candidate is added only when
							// names comes back empty.
							comparer.Remember((ColumnBase)(object)fc);
							names.Clear();
							DataTypeMapper.L<ColumnBase>((ColumnList<ColumnBase>)(object)result, names, comparer);
							if (0 == names.C())
							{
								result.Add(fc);
							}
						}
						else
						{
							result.Add(fc);
						}
						continue;
					}
					// The routine item itself is not added; only the columns found inside it are.
					ColumnList<ColumnBase> fw = CollectColumns((ExpressionBase)(object)fc, outputs, lookup);
					using (ItemSequence<ColumnBase> it2 = fw.n())
					{
						while (it2.MoveNext())
						{
							ColumnBase fx = it2.Current;
							if (removeDuplicateNames)
							{
								comparer.Remember(fx);
								names.Clear();
								DataTypeMapper.L<ColumnBase>((ColumnList<ColumnBase>)(object)result, names, comparer);
								if (0 == names.C())
								{
									result.Add((T)(object)fx);
								}
							}
							else
							{
								result.Add((T)(object)fx);
							}
						}
					}
					if (fc is ColumnBase && ((ColumnBase)(object)fc).wT())
					{
						// currentNode is cast to ColumnSource and later to QueryBlock, so this
						// branch needs the visited node to be a query block. Each pass builds a
						// temporary QueryBlock with this item as its only table source, runs
						// ProjectionRewriter2 in Nested mode, and copies the resulting joins or
						// select items back.
						ColumnSource subqc = (ColumnSource)currentNode;
						if (subqc.GetJoinList().C() > 0)
						{
							ProjectionRewriter2 options = new ProjectionRewriter2(null, null, ResolveMode.Nested);
							QueryBlock lp = new QueryBlock((SqlDialect2)null);
							lp.SetPrimaryField(new QueryField(""));
							ColumnList<ColumnBase> output = new ColumnList<ColumnBase>();
                            output.Add((ColumnBase)(object)fc);
							lp.SetTableSources(output);
							lp.SetJoins(subqc.GetJoinList(), subqc.IsAggregate());
							options.R(lp, null);
							((QueryBlock)subqc).SetJoins(lp.GetJoinList(), subqc.IsAggregate());
						}
						if (subqc.GetSelectItems().C() > 0)
						{
							ProjectionRewriter2 options = new ProjectionRewriter2(null, null, ResolveMode.Nested);
							QueryBlock lp = new QueryBlock((SqlDialect2)null);
							lp.SetPrimaryField(new QueryField(""));
							ColumnList<ColumnBase> output = new ColumnList<ColumnBase>();
                            output.Add((ColumnBase)(object)fc);
							lp.SetTableSources(output);
							lp.SetSelectItems(subqc.GetSelectItems());
							options.R(lp, null);
							subqc.SetSelectItems(lp.GetSelectItems());
						}
					}
					// s is set for every split item, even one that yields no columns, so the new
					// list is returned and the routine is dropped.
					s = true;
				}
			}
			if (s)
			{
				return result;
			}

			return b;
		}

		private ColumnList<ColumnBase> CollectColumns(ExpressionBase node, ColumnList<ColumnBase> outputs, Lookup acceptor)
		{
			// Returns the columns an expression references. A ColumnBase accepted by IsHard is
			// returned alone. A RoutineReference contributes its arguments' columns without
			// normalising them. Binary, leaf and ConditionWrapper nodes contribute their operands'
			// columns, each normalised against outputs. A node of any other kind yields an empty
			// list.
			ColumnList<ColumnBase> ret = new ColumnList<ColumnBase>();
			if (node is ColumnBase  && IsHard(node, acceptor))
			{
				ret.Add((ColumnBase)node);
				return ret;
			}
			else if (node is RoutineReference)
			{
				RoutineReference o = (RoutineReference)node;
				using (ItemSequence<ExpressionBase> it = o.GetArguments().n())
				{
					while (it.MoveNext())
					{
						ExpressionBase jc = it.Current;
						ColumnList<ColumnBase> fv = CollectColumns(jc, outputs, acceptor);
						using (ItemSequence<ColumnBase> it2 = fv.n())
						{
							while (it2.MoveNext())
							{
								ColumnBase fw = it2.Current;
								ret.Add(fw);
							}
						}
					}
				}
				return ret;
			}
			else if (node is SchemaNode)
			{
				// A SchemaNode is replaced by its wA() node and then goes through the type checks
				// that follow.
				node = ((SchemaNode)node).wA();
			}
			if (node is global::BinaryExpression)
			{
				global::BinaryExpression fc = (global::BinaryExpression)node;
				{
					ColumnList<ColumnBase> fw = CollectColumns(fc.p(), outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				{
					ExpressionBase a = fc.g();
					ColumnList<ColumnBase> fw = CollectColumns(a, outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				return ret;
			}
			if (node is ResultColumn)
			{
				ret.Add(NormalizationPass2.NormalizeExpression((ColumnBase)(ResultColumn)node, outputs));
				return ret;
			}
			if (node is LeafExpression)
			{
				{
					ColumnList<ColumnBase> fw = CollectColumns(((LeafExpression)node).L(), outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				{
					ColumnList<ColumnBase> fw = CollectColumns(((LeafExpression)node).M(), outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				return ret;
			}
			if (node is BinaryExpression)
			{
				{
					ColumnList<ColumnBase> fw = CollectColumns(((BinaryExpression)node).v(), outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				{
					ColumnList<ColumnBase> fw = CollectColumns(((BinaryExpression)node).t(), outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				return ret;
			}
			if (node is ConditionWrapper)
			{
				{
					ColumnList<ColumnBase> fw = CollectColumns(((ConditionWrapper)node).GetInner(), outputs, acceptor);
					using (ItemSequence<ColumnBase> it = fw.n())
					{
						while (it.MoveNext())
						{
							ColumnBase fx = it.Current;
							ret.Add(NormalizationPass2.NormalizeExpression(fx, outputs));
						}
					}
				}
				return ret;
			}
			return ret;
		}

		/// <summary>
		/// Rank2222 returns 0 only when the candidate is a ResultColumn whose n() and h() match the
		/// remembered column by StringUtil.Qn, and whose bN() is either null on both or matches in
		/// alias and column name. Every other case returns -1, including a null candidate or
		/// nothing remembered.
		/// </summary>
		private sealed class RowComparer<T> : IRanker<T> where T : ColumnBase
        {
            public void Remember(ColumnBase b)
            {
                this.remembered = b;
            }

            public int Rank2222(T b)
            {
                if (b == null || null == this.remembered)
                {
                    return -1;
                }

                if (!(b is ResultColumn))
                {
                    return -1;
                }

                if (!StringUtil.Qn(this.remembered.n(), b.n()))
                {
                    return -1;
                }
                if (!StringUtil.Qn(this.remembered.h(), b.h()))
                {
                    return -1;
                }

                if (this.remembered.bN() == null && b.bN() == null)
                {
                    return 0;
                }
                if (this.remembered.bN() != null && b.bN() != null
                    && StringUtil.Qn(this.remembered.bN().GetAlias(), b.bN().GetAlias())
                    && StringUtil.Qn(this.remembered.bN().GetColumnName(), b.bN().GetColumnName()))
                {
                    return 0;
                }
                return -1;
            }

            /// <summary>
            /// Holds the column most recently passed to Remember. A single instance is shared by
            /// all checks in this flattener.
            /// </summary>
            private ColumnBase remembered;
        }

	}
}
