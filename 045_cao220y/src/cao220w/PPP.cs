/*
 * Replaces column references with columns taken from a fixed list of select columns. The
 * constructor keeps only the columns whose Ju() is true. In the pass where dhn equals (PhJ)5, lf
 * swaps a PVl with a null Jf() for the result of PCx().d(match).O() when one of those columns
 * matches it, and passes other expression types to the base class.
 */
using System;
namespace cao220w
{
	internal sealed class PPP : YRP
	{
		private Peg<Pei> aliasedColumns;
		private readonly Peg<Pei> columns;
		public PPP(Peg<Pei> columns)
		{
			this.columns = columns;
			PeM<Pei> enumerator = this.columns.K();
			try
			{
				while (enumerator.MoveNext())
				{
					Pei current = enumerator.get_Current();
					bool flag = current.Ju();
					if (flag)
					{
						// aliasedColumns is created on the first hit, so it stays null when no
						// column qualifies; lf then returns every expression untouched.
						bool flag2 = this.aliasedColumns == null;
						if (flag2)
						{
							this.aliasedColumns = new Peg<Pei>();
						}
						this.aliasedColumns.Add(current);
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
		protected internal override Pei lf(Pei expression)
		{
			bool flag = this.aliasedColumns == null;
			Pei result;
			if (flag)
			{
				result = expression;
			}
			else
			{
				bool flag2 = dhp.c() || dhp.d().O == (PhJ)0;
				if (flag2)
				{
					result = expression;
				}
				else
				{
					bool flag3 = this.dhn != (PhJ)5;
					if (flag3)
					{
						result = expression;
					}
					else
					{
						flag3 = (expression is PVl);
						if (flag3)
						{
							// A PVl whose Jf() is set is returned as it is, without a lookup or a
							// call to the base class.
							flag3 = (expression.Jf() != null);
							if (flag3)
							{
								result = expression;
							}
							else
							{
								Pei match = null;
								PeM<Pei> enumerator = this.aliasedColumns.K();
								try
								{
									while (enumerator.MoveNext())
									{
										Pei current = enumerator.get_Current();
										// The first kept column whose t() equals the reference's
										// r() under YTT.aR is used, and later matches are ignored.
										flag3 = YTT.aR(current.t(), expression.r());
										if (flag3)
										{
											match = current;
											break;
										}
									}
								}
								finally
								{
									flag3 = (enumerator != null);
									if (flag3)
									{
										((System.IDisposable)enumerator).Dispose();
									}
								}
								flag3 = (match != null);
								if (flag3)
								{
									expression = (Pei)new PCx().d(match).O();
								}
								result = expression;
							}
						}
						else
						{
							result = base.lf(expression);
						}
					}
				}
			}
			return result;
		}
	}
}
