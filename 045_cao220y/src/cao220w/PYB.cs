/*
 * Expands select items into the columns they refer to, in the pass where the inherited dhn equals
 * (PhJ)1. The constructor takes pM() as the table and snapshots the PVl and Pen items of the
 * select list. lf keeps a PVP item as it is only when POg.i accepts its r() and IsResolvable
 * passes. Every other item is replaced by the columns ExpandColumns finds in it. With
 * skipDuplicates set, the shared DuplicateMatcher drops any column already in the output.
 * Expanding an item whose Ju() is true also rewrites the JI() and Jb() lists of dho through PJJ
 * visitors.
 */
using System;
namespace cao220w
{
	internal sealed class PYB : YRP
	{
		/// <summary>
		/// Comparator handed to POg.K. CH returns 0 for a candidate that matches the stored target
		/// and -1 otherwise. The target persists between calls, so SetTarget must be called before
		/// each search.
		/// </summary>
		private sealed class DuplicateMatcher<TJ> : PYZ<TJ> where TJ : Pei
		{
			private Pei target;
			public void SetTarget(Pei column)
			{
				this.target = column;
			}
			public int CH(TJ candidate)
			{
				bool flag = candidate == null || null == this.target;
				int result;
				if (flag)
				{
					result = -1;
				}
				else
				{
					flag = !(candidate is PVl);
					if (flag)
					{
						result = -1;
					}
					else
					{
						flag = !YTT.aR(this.target.t(), candidate.t());
						if (flag)
						{
							result = -1;
						}
						else
						{
							flag = !YTT.aR(this.target.r(), candidate.r());
							if (flag)
							{
								result = -1;
							}
							else
							{
								// Two PVl with equal t() and r() match when neither has a Jf(), or
								// when both have one and those agree on P() and K(). If only one
								// has a Jf(), they never match.
								flag = (this.target.Jf() == null && candidate.Jf() == null);
								if (flag)
								{
									result = 0;
								}
								else
								{
									flag = (this.target.Jf() != null && candidate.Jf() != null && YTT.aR(this.target.Jf().P(), candidate.Jf().P()) && YTT.aR(this.target.Jf().K(), candidate.Jf().K()));
									if (flag)
									{
										result = 0;
									}
									else
									{
										result = -1;
									}
								}
							}
						}
					}
				}
				return result;
			}
		}
		private readonly Yxs resolver;
		private readonly PAx table;
		private readonly PAD query;
		private Peg<Pei> selectColumns;
		private readonly bool skipDuplicates;
		/// <summary>
		/// One matcher instance is shared by every lookup in lf, which is why each lookup resets
		/// its target first.
		/// </summary>
		private readonly PYB.DuplicateMatcher<Pei> matcher = new PYB.DuplicateMatcher<Pei>();
		public PYB(Yxs resolver, PAD query, bool skipDuplicates)
		{
			this.resolver = resolver;
			this.query = query;
			this.table = query.h().pM();
			this.skipDuplicates = skipDuplicates;
			this.CollectColumns();
		}
		/// <summary>
		/// Defaults skipDuplicates to true; PYC.O uses this overload.
		/// </summary>
		public PYB(Yxs resolver, PAD query) : this(resolver, query, true)
		{
		}
		/// <summary>
		/// Only PVl and Pen items are kept, so no other select item can be a mapping target for
		/// PCY.F in ExpandColumns.
		/// </summary>
		private void CollectColumns()
		{
			this.selectColumns = new Peg<Pei>();
			PeM<Pei> enumerator = this.query.h().pZ().K();
			try
			{
				while (enumerator.MoveNext())
				{
					Pei current = enumerator.get_Current();
					bool flag = current is PVl;
					if (flag)
					{
						this.selectColumns.Add(current);
					}
					else
					{
						flag = (current is Pen);
						if (flag)
						{
							this.selectColumns.Add(current);
						}
					}
				}
			}
			finally
			{
				bool flag = enumerator != null;
				if (flag)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Walks the expression tree and returns false only when some PVP inside it is rejected by
		/// columnResolver.Hk for this table. PVl, Pen, POi and any unlisted type count as
		/// resolvable. Example: a PeW whose E() is a PVl and whose G() is a PVP refused by Hk gives
		/// true &amp;&amp; false, so false.
		/// </summary>
		private bool IsResolvable(PeD expression, Yxs columnResolver)
		{
			bool result;
			bool flag = expression is PVl;
			if (flag)
			{
				result = true;
			}
			else
			{
				flag = (expression is Pen);
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = (expression is POi);
					if (flag)
					{
						result = true;
					}
					else
					{
						flag = (expression is PAY);
						if (flag)
						{
							PAY wrapper = (PAY)expression;
							// A PAY is unwrapped through JR() into a PAP pair, and both c() and
							// m() must pass.
							PAP pair = (PAP)wrapper.JR();
							result = (this.IsResolvable(pair.c(), columnResolver) && this.IsResolvable(pair.m(), columnResolver));
						}
						else
						{
							flag = (expression is PeW);
							if (flag)
							{
								PeW binary = (PeW)expression;
								result = (this.IsResolvable(binary.E(), columnResolver) && this.IsResolvable(binary.G(), columnResolver));
							}
							else
							{
								flag = (expression is PeO);
								if (flag)
								{
									PeO unary = (PeO)expression;
									result = this.IsResolvable(unary.O(), columnResolver);
								}
								else
								{
									flag = (expression is PeV);
									if (flag)
									{
										result = (this.IsResolvable(((PeV)expression).K(), columnResolver) && this.IsResolvable(((PeV)expression).L(), columnResolver));
									}
									else
									{
										flag = !(expression is PVP);
										if (flag)
										{
											result = true;
										}
										else
										{
											PVP aliased = (PVP)expression;
											flag = !columnResolver.Hk(this.table, aliased);
											if (flag)
											{
												result = false;
											}
											else
											{
												result = true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		protected internal override Peg<T> lf<T>(Peg<T> items)
		{
			// Outside the (PhJ)1 pass, or while the dhp check holds, the list is returned
			// untouched.
			bool flag2 = this.dhn != (PhJ)1;
			Peg<T> result;
			if (flag2)
			{
				result = items;
			}
			else
			{
				flag2 = (dhp.c() || dhp.d().O == (PhJ)0);
				if (flag2)
				{
					result = items;
				}
				else
				{
					Peg<T> rewritten = new Peg<T>();
					bool changed = false;
					Peg<Pei> duplicates = new Peg<Pei>();
					PeM<T> enumerator = items.K();
					try
					{
						while (enumerator.MoveNext())
						{
							T current = enumerator.get_Current();
							// expand ends up true for any non-PVP item, for a PVP whose r() fails
							// POg.i, and for a PVP that IsResolvable rejects. Only the remaining
							// PVP items are copied without expansion.
							bool expand = false;
							flag2 = !(current is PVP);
							if (flag2)
							{
								expand = true;
							}
							flag2 = (expand || !(current is PVP) || !POg.i(((Pei)((object)current)).r()));
							if (flag2)
							{
								expand = true;
							}
							flag2 = (expand || !this.IsResolvable((PeD)((object)current), this.resolver));
							if (flag2)
							{
								expand = true;
							}
							flag2 = !expand;
							if (flag2)
							{
								flag2 = this.skipDuplicates;
								if (flag2)
								{
									this.matcher.SetTarget((Pei)((object)current));
									// duplicates is cleared before POg.K collects the already
									// rewritten items that the matcher accepts. An empty result
									// therefore means the item is new.
									duplicates.Clear();
									POg.K<Pei>((Peg<Pei>)((object)rewritten), duplicates, this.matcher);
									flag2 = (0 == duplicates.V());
									if (flag2)
									{
										rewritten.Add(current);
									}
								}
								else
								{
									rewritten.Add(current);
								}
							}
							else
							{
								// A PVl or Pen comes back from ExpandColumns as a one-item list
								// holding itself. It still passes through, but the list is marked
								// as changed.
								Peg<Pei> expanded = this.ExpandColumns((PeD)((object)current), this.selectColumns, this.resolver);
								PeM<Pei> expandedEnumerator = expanded.K();
								try
								{
									while (expandedEnumerator.MoveNext())
									{
										Pei column = expandedEnumerator.get_Current();
										flag2 = this.skipDuplicates;
										if (flag2)
										{
											this.matcher.SetTarget(column);
											duplicates.Clear();
											POg.K<Pei>((Peg<Pei>)((object)rewritten), duplicates, this.matcher);
											flag2 = (0 == duplicates.V());
											if (flag2)
											{
												rewritten.Add((T)((object)column));
											}
										}
										else
										{
											rewritten.Add((T)((object)column));
										}
									}
								}
								finally
								{
									flag2 = (expandedEnumerator != null);
									if (flag2)
									{
										((System.IDisposable)expandedEnumerator).Dispose();
									}
								}
								// Runs when an item with Ju() true has been expanded. The JI()
								// list of dho, and then its Jb() list, is each run through a PJJ
								// visitor with (PhJ)4. The visitor works on a throwaway PAe whose
								// source is a PAx with an empty name and whose only column is this
								// item, and the visited list is written back to dho.
								flag2 = (current is Pei && ((Pei)((object)current)).Ju());
								if (flag2)
								{
									PAf select = (PAf)this.dho;
									flag2 = (select.JI().V() > 0);
									if (flag2)
									{
										PJJ groupVisitor = new PJJ(null, null, (PhJ)4);
										PAe groupSelect = new PAe(null);
										groupSelect.bu(new PAx(""));
										Peg<Pei> groupColumns = new Peg<Pei>();
										groupColumns.Add((Pei)((object)current));
										groupSelect.bY(groupColumns);
										// The JS() value of dho goes with JI() both into the
										// temporary select and into the write-back through K().
										groupSelect.K(select.JI(), select.JS());
										groupVisitor.i(groupSelect, null);
										((PAe)this.dho).K(groupSelect.JI(), select.JS());
									}
									flag2 = (select.Jb().V() > 0);
									if (flag2)
									{
										PJJ orderVisitor = new PJJ(null, null, (PhJ)4);
										PAe orderSelect = new PAe(null);
										orderSelect.bu(new PAx(""));
										Peg<Pei> orderColumns = new Peg<Pei>();
										orderColumns.Add((Pei)((object)current));
										orderSelect.bY(orderColumns);
										orderSelect.bb(select.Jb());
										orderVisitor.i(orderSelect, null);
										select.bb(orderSelect.Jb());
									}
								}
								// changed is set for every expanded item, even one that produced
								// no columns.
								changed = true;
							}
						}
					}
					finally
					{
						flag2 = (enumerator != null);
						if (flag2)
						{
							((System.IDisposable)enumerator).Dispose();
						}
					}
					flag2 = changed;
					if (flag2)
					{
						// The new list is returned only if some item went through expansion;
						// otherwise the caller gets the original object back.
						result = rewritten;
					}
					else
					{
						result = items;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Recursively collects the columns an expression refers to, left to right. A Pei that
		/// IsResolvable accepts is returned as itself. Example: a PVP rejected by Hk whose n()
		/// holds two PVl children yields those two PVl in order, each unchanged because a PVl is
		/// always resolvable.
		/// </summary>
		private Peg<Pei> ExpandColumns(PeD expression, Peg<Pei> columns, Yxs columnResolver)
		{
			Peg<Pei> found = new Peg<Pei>();
			bool flag = expression is Pei && this.IsResolvable(expression, columnResolver);
			Peg<Pei> result;
			if (flag)
			{
				found.Add((Pei)((object)expression));
				result = found;
			}
			else
			{
				flag = (expression is PVP);
				if (flag)
				{
					PVP aliased = (PVP)expression;
					// Children of a PVP are added exactly as returned, without the PCY.F mapping
					// the other branches apply.
					PeM<PeD> enumerator = aliased.n().K();
					try
					{
						while (enumerator.MoveNext())
						{
							PeD current = enumerator.get_Current();
							Peg<Pei> nested = this.ExpandColumns(current, columns, columnResolver);
							PeM<Pei> nestedEnumerator = nested.K();
							try
							{
								while (nestedEnumerator.MoveNext())
								{
									Pei column = nestedEnumerator.get_Current();
									found.Add(column);
								}
							}
							finally
							{
								flag = (nestedEnumerator != null);
								if (flag)
								{
									((System.IDisposable)nestedEnumerator).Dispose();
								}
							}
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							((System.IDisposable)enumerator).Dispose();
						}
					}
					result = found;
				}
				else
				{
					flag = (expression is PAY);
					if (flag)
					{
						// A PAY is replaced by its JR() so the PAP test below sees the wrapped
						// pair.
						expression = ((PAY)expression).JR();
					}
					flag = (expression is PAP);
					if (flag)
					{
						PAP pair = (PAP)expression;
						Peg<Pei> leftColumns = this.ExpandColumns(pair.c(), columns, columnResolver);
						PeM<Pei> leftEnumerator = leftColumns.K();
						try
						{
							while (leftEnumerator.MoveNext())
							{
								Pei column = leftEnumerator.get_Current();
								// Each column found under a pair or operator is passed through
								// PCY.F against the snapshot of select columns before it is added.
								found.Add(PCY.F(column, columns));
							}
						}
						finally
						{
							flag = (leftEnumerator != null);
							if (flag)
							{
								((System.IDisposable)leftEnumerator).Dispose();
							}
						}
						PeD right = pair.m();
						Peg<Pei> rightColumns = this.ExpandColumns(right, columns, columnResolver);
						PeM<Pei> rightEnumerator = rightColumns.K();
						try
						{
							while (rightEnumerator.MoveNext())
							{
								Pei column = rightEnumerator.get_Current();
								found.Add(PCY.F(column, columns));
							}
						}
						finally
						{
							flag = (rightEnumerator != null);
							if (flag)
							{
								((System.IDisposable)rightEnumerator).Dispose();
							}
						}
						result = found;
					}
					else
					{
						flag = (expression is PVl);
						if (flag)
						{
							found.Add(PCY.F((Pei)expression, columns));
							result = found;
						}
						else
						{
							flag = (expression is PeV);
							if (flag)
							{
								Peg<Pei> operandColumns = this.ExpandColumns(((PeV)expression).K(), columns, columnResolver);
								PeM<Pei> operandEnumerator = operandColumns.K();
								try
								{
									while (operandEnumerator.MoveNext())
									{
										Pei column = operandEnumerator.get_Current();
										found.Add(PCY.F(column, columns));
									}
								}
								finally
								{
									flag = (operandEnumerator != null);
									if (flag)
									{
										((System.IDisposable)operandEnumerator).Dispose();
									}
								}
								operandColumns = this.ExpandColumns(((PeV)expression).L(), columns, columnResolver);
								operandEnumerator = operandColumns.K();
								try
								{
									while (operandEnumerator.MoveNext())
									{
										Pei column = operandEnumerator.get_Current();
										found.Add(PCY.F(column, columns));
									}
								}
								finally
								{
									flag = (operandEnumerator != null);
									if (flag)
									{
										((System.IDisposable)operandEnumerator).Dispose();
									}
								}
								result = found;
							}
							else
							{
								flag = (expression is PeW);
								if (flag)
								{
									Peg<Pei> operandColumns = this.ExpandColumns(((PeW)expression).E(), columns, columnResolver);
									PeM<Pei> operandEnumerator = operandColumns.K();
									try
									{
										while (operandEnumerator.MoveNext())
										{
											Pei column = operandEnumerator.get_Current();
											found.Add(PCY.F(column, columns));
										}
									}
									finally
									{
										flag = (operandEnumerator != null);
										if (flag)
										{
											((System.IDisposable)operandEnumerator).Dispose();
										}
									}
									operandColumns = this.ExpandColumns(((PeW)expression).G(), columns, columnResolver);
									operandEnumerator = operandColumns.K();
									try
									{
										while (operandEnumerator.MoveNext())
										{
											Pei column = operandEnumerator.get_Current();
											found.Add(PCY.F(column, columns));
										}
									}
									finally
									{
										flag = (operandEnumerator != null);
										if (flag)
										{
											((System.IDisposable)operandEnumerator).Dispose();
										}
									}
									result = found;
								}
								else
								{
									flag = (expression is PeO);
									if (flag)
									{
										Peg<Pei> operandColumns = this.ExpandColumns(((PeO)expression).O(), columns, columnResolver);
										PeM<Pei> operandEnumerator = operandColumns.K();
										try
										{
											while (operandEnumerator.MoveNext())
											{
												Pei column = operandEnumerator.get_Current();
												found.Add(PCY.F(column, columns));
											}
										}
										finally
										{
											flag = (operandEnumerator != null);
											if (flag)
											{
												((System.IDisposable)operandEnumerator).Dispose();
											}
										}
										result = found;
									}
									else
									{
										// Any other expression type contributes no columns, so an
										// item made only of such parts leaves nothing in the
										// output list.
										result = found;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
