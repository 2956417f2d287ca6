/*
 * Filters a list of items in the pass where dhn equals (PhJ)1, and only while the dhp check does
 * not hold. A Pen item counts as removable only when keepLiterals and preserveLiterals are both
 * false. The constructor derives preserveLiterals from the query's h() and pM(). The later
 * branches build a single replacement column. It comes from the connection's column data for pM(),
 * from the first column of a subquery, or is a Pen constant named COLUMN0.
 */
using System;
namespace cao220w
{
	internal sealed class PPY : YRP
	{
		private YWK connection;
		private bool keepLiterals;
		private PAD query;
		private bool preserveLiterals;
		public PPY(PAD query, bool keepLiterals, YWK connection)
		{
			this.query = query;
			this.keepLiterals = keepLiterals;
			this.connection = connection;
			// preserveLiterals becomes true only when h() is non-null and either pM() is null or
			// POg.s holds for pM().K(); otherwise it keeps its default of false.
			bool flag = query.h() == null || (query.h().pM() != null && !POg.s(query.h().pM().K()));
			if (!flag)
			{
				this.preserveLiterals = true;
			}
		}
		protected internal override Peg<T> lf<T>(Peg<T> items)
		{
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
					bool removed = false;
					Peg<T> remaining = new Peg<T>();
					PeM<T> enumerator = items.K();
					try
					{
						while (enumerator.MoveNext())
						{
							T current = enumerator.get_Current();
							flag2 = (current is Pen && !this.keepLiterals && !this.preserveLiterals);
							if (flag2)
							{
								removed = true;
							}
							else
							{
								remaining.Add(current);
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
					// If any Pen was left out, or the list is empty, the original list object is
					// returned. Otherwise the copy in remaining, which then holds every item, is
					// returned.
					flag2 = (removed || items.V() == 0);
					if (flag2)
					{
						result = items;
					}
					else
					{
						flag2 = (remaining.V() > 0);
						if (flag2)
						{
							result = remaining;
						}
						else
						{
							PAx table = this.query.h().pM();
							flag2 = (this.connection == null);
							if (flag2)
							{
								remaining.Add((T)((object)new Pen("COLUMN0", new POi((POT)4, "1"))));
								result = remaining;
							}
							else
							{
								flag2 = (null == table);
								if (flag2)
								{
									remaining.Add((T)((object)new Pen("COLUMN0", new POi((POT)4, "1"))));
									result = remaining;
								}
								else
								{
									flag2 = table.vP();
									if (flag2)
									{
										// The first column whose z() is true is used. Failing
										// that, the first listed column is used, and with no
										// columns at all a Pen constant is used.
										PQU[] tableColumns = this.connection.gv(table.r(), table.G(), table.K());
										Pei column = null;
										PQU[] candidates = tableColumns;
										int i = 0;
										while (i < candidates.Length)
										{
											PQU candidate = candidates[i];
											flag2 = candidate.z();
											if (flag2)
											{
												column = new PVl(table, candidate.j(), candidate.j());
												break;
											}
											i++;
										}
										flag2 = (column == null);
										if (flag2)
										{
											flag2 = (tableColumns.Length > 0);
											if (flag2)
											{
												column = new PVl(table, tableColumns[0].j(), tableColumns[0].j());
											}
											else
											{
												column = new Pen("COLUMN0", new POi((POT)4, "1"));
											}
										}
										remaining.Add((T)((object)column));
									}
									else
									{
										// For a pM() that is not vP(), a reference to the first
										// select column of table.x() is added under that column's
										// t(). A null or empty column list adds nothing.
										PAf subquery = table.x();
										Peg<Pei> subqueryColumns = subquery.pZ();
										flag2 = (subqueryColumns != null && subqueryColumns.V() > 0);
										if (flag2)
										{
											Pei first = subqueryColumns.j(0);
											PVl reference = new PVl(table, first.t());
											remaining.Add((T)((object)reference));
										}
									}
									result = remaining;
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
