/*
 * Resolves column references against the query's own select list. The constructor sorts the select
 * items: PVl and Pen go to plainColumns, and PVP goes to aliasedColumns. In the (PhJ)1 pass a PVl
 * is mapped through PCY.F to plainColumns. In the (PhJ)5 pass it is first replaced by a copy of a
 * matching PVP, and otherwise mapped and stripped. The list overload applies this to each item,
 * and to PAl items in the (PhJ)6 pass, returning the original list when nothing changed.
 */
using System;
namespace cao220w
{
	internal class PYQ : YRP
	{
		private readonly bool keepAliases;
		private Peg<Pei> plainColumns;
		private Peg<PVP> aliasedColumns;
		private PAD query;
		public PYQ(PAD query, bool keepAliases)
		{
			this.keepAliases = keepAliases;
			this.query = query;
			this.CollectColumns();
		}
		private void CollectColumns()
		{
			this.plainColumns = new Peg<Pei>();
			this.aliasedColumns = new Peg<PVP>();
			PeM<Pei> enumerator = this.query.h().pZ().K();
			try
			{
				while (enumerator.MoveNext())
				{
					Pei current = enumerator.get_Current();
					bool flag = current is PVl;
					if (flag)
					{
						this.plainColumns.Add(current);
					}
					else
					{
						flag = (current is PVP);
						if (flag)
						{
							this.aliasedColumns.Add((PVP)current);
						}
						else
						{
							flag = (current is Pen);
							if (flag)
							{
								this.plainColumns.Add(current);
							}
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
		/// Mapping through plainColumns happens only when keepAliases is false. Matching a PVP in
		/// the (PhJ)5 pass does not depend on it.
		/// </summary>
		private bool ShouldResolve()
		{
			bool result = !this.keepAliases;
			return result;
		}
		protected internal override Pei lf(Pei expression)
		{
			// While the dhp check holds, every expression is returned as is. Only PVl expressions
			// are ever rewritten.
			bool skip = dhp.c() || dhp.d().O == (PhJ)0;
			Pei result;
			if (skip)
			{
				result = expression;
			}
			else
			{
				bool flag = expression is PVl;
				if (flag)
				{
					bool flag2 = this.dhn == (PhJ)1;
					if (flag2)
					{
						bool flag3 = this.ShouldResolve();
						if (flag3)
						{
							expression = PCY.F(expression, this.plainColumns);
						}
					}
					else
					{
						flag2 = (this.dhn == (PhJ)5);
						if (flag2)
						{
							bool found = false;
							PVP match = null;
							flag2 = (expression is PVl);
							if (flag2)
							{
								PeM<PVP> enumerator = this.aliasedColumns.K();
								try
								{
									while (enumerator.MoveNext())
									{
										PVP current = enumerator.get_Current();
										// A PVP qualifies only if its Ju() is true and its t()
										// equals the reference's r(); the first such PVP is used.
										flag2 = (current.Ju() && YTT.aR(current.t(), expression.r()));
										if (flag2)
										{
											found = true;
											match = current;
											break;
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
							}
							flag2 = found;
							if (flag2)
							{
								// A new PVP node is built from the match's r(), n() and F() in
								// place of the reference.
								expression = new PVP(match.r(), match.n(), match.F());
							}
							else
							{
								flag2 = this.ShouldResolve();
								if (flag2)
								{
									expression = PCY.F(expression, this.plainColumns);
									flag2 = expression.Ju();
									if (flag2)
									{
										// Example: if PCY.F returns a PVl whose Ju() is true,
										// StripAlias rebuilds it from its Jf(), r() and JY().
										expression = PYQ.StripAlias(expression);
									}
								}
							}
						}
					}
				}
				result = expression;
			}
			return result;
		}
		protected internal override PAl lf(PAl item)
		{
			bool flag = this.dhn != (PhJ)6;
			PAl result;
			if (flag)
			{
				result = item;
			}
			else
			{
				flag = (item.d() is Pei);
				if (flag)
				{
					Pei original = (Pei)item.d();
					Pei resolved = this.lf((Pei)item.d());
					// Change is detected by reference, so lf(Pei) has to return the same instance
					// when it leaves an expression alone. Only a different instance causes a new
					// PAl to be built.
					flag = !((object)original == (object)resolved);
					if (flag)
					{
						item = new PAl(resolved, item.r(), item.W(), item.c());
					}
				}
				result = item;
			}
			return result;
		}
		protected internal override Peg<T> lf<T>(Peg<T> items)
		{
			Peg<T> rewritten = new Peg<T>();
			bool changed = false;
			PeM<T> enumerator = items.K();
			try
			{
				while (enumerator.MoveNext())
				{
					T current = enumerator.get_Current();
					bool flag2 = current is Pei;
					if (flag2)
					{
						Pei expression = this.lf((Pei)((object)current));
						flag2 = ((object)expression != (object)current);
						if (flag2)
						{
							changed = true;
						}
						rewritten.Add((T)((object)expression));
					}
					else
					{
						flag2 = (current is PAl);
						if (flag2)
						{
							PAl item = this.lf((PAl)((object)current));
							flag2 = ((object)item != (object)current);
							if (flag2)
							{
								// A PAl rewritten to null is dropped but still counts as a change.
								flag2 = (item != null);
								if (flag2)
								{
									rewritten.Add((T)((object)item));
								}
								changed = true;
							}
							else
							{
								rewritten.Add(current);
							}
						}
						else
						{
							rewritten.Add(current);
						}
					}
				}
			}
			finally
			{
				bool flag2 = enumerator != null;
				if (flag2)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			bool flag3 = changed;
			Peg<T> result;
			if (flag3)
			{
				result = rewritten;
			}
			else
			{
				result = items;
			}
			return result;
		}
		/// <summary>
		/// Rebuilds a PVl from its Jf(), r() and JY(), and a Pen from its JR() value cast to POi.
		/// Any other type, or an expression whose Ju() is false, is returned unchanged.
		/// </summary>
		private static Pei StripAlias(Pei expression)
		{
			Pei stripped = expression;
			bool flag = expression.Ju();
			if (flag)
			{
				bool flag2 = expression is PVl;
				if (flag2)
				{
					PVl column = (PVl)((object)expression);
					stripped = new PVl(column.Jf(), column.r(), column.JY());
				}
				else
				{
					flag2 = (expression is Pen);
					if (flag2)
					{
						Pen constant = (Pen)((object)expression);
						stripped = new Pen((POi)((object)constant.JR()));
					}
				}
			}
			return stripped;
		}
	}
}
