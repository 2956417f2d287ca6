/*
 * mF can turn one query on a dependent table into several queries, one for each gathered value of
 * the table's key column. For a matching statement it stores the lowercase table name in i and
 * collects column comparisons into k with a pBF. It then lets the subclass register tables and key
 * columns in csz through OE, and splits. csz and k are cleared at the end of every matching call,
 * so OE must refill csz on each call. mF returns null when no queries were produced.
 */
using System;
using evdefen.util;
using evdefen.core.meta.jpp;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.meta.jqj;
using evdefen.core.servlet.serveroperations;
using evdefen.core.meta.json;
using evdefen.core.meta.util;
namespace fn200a
{
	internal abstract class ppF : IW
	{
		protected internal ha X;
		protected internal string i;
		public abstract void OE();
		public jQE [] mF(Lj context, jQE query)
		{
			if (!context.Wl())
			{
					// When Wl() is false, null is returned and X is not updated.
					return null;
			}
			X = context;
			jhv statement = query.Fc();
			jQE [] result = null;
			// Only statements whose o() is jaa.p are processed; any other kind returns null.
			if (statement.o() == jaa.p)
			{
					this.i = statement.S().f().ToLower();
					CollectCriteria((jhv) statement.tc());
					OE();
					SplitQuery(query);
					if (queries.ts() > 0)
					{
							// The list is cleared after its contents become the result, so a later
							// call does not return them again.
							result = (jQE[])(queries.ud(typeof(jQE)));
							queries.Clear();
					}
					csz.Clear();
					k.Clear();
			}
			return result;
		}
		private void SplitQuery(jQE query)
		{
			jhv statement = query.Fc();
			if (IsDependentTable(i))
			{
					jSQ criteria = statement.U().tk();
					if (criteria != null)
					{
							string[] keys = csz.FO(i);
							// Keys are tried in order, and only the first key that yields any
							// values is used, because the method returns once its queries are
							// built. If tripid yields 1 and 2, two queries are queued, each
							// filtered by its own pBF to one tripid.
							for (int s = 0; s < keys.Length; s++)
							{
									string key = keys[s];
									jBS<string> values = new jBS<string>();
									if (a > 0)
									{
											dF.X((jSh) criteria, values, key, a);
									}
									else
									{
											dF.L(criteria, values, key);
									}
									if (values.ts() > 0)
									{
											WXL<string> iterator = values.X();
											try
											{
													while (iterator.MoveNext())
													{
															string value = iterator.Current;
															try
															{
																	// Each value gets a new pBF and a new statement from
																	// tc(), which is queued with 1 as the second jQE
																	// argument.
																	pBF filter = new pBF(key, value, a);
																	jhv copy = (jhv) statement.tc();
																	filter.mx(copy);
																	queries.Add(new jQE(copy, 1));
															}
															catch (Exception ex)
															{
																	throw new kv("", FO.gM(ex));
															}
													}
											}
											finally
											{
													// The enumerator is disposed even when building a
													// query throws.
													if (iterator != null)
													{
															((IDisposable) iterator).Dispose();
													}
											}
											return;
									}
							}
					}
			}
		}
		private bool IsDependentTable(string table)
		{
			bool found = csz.ContainsKey(table);
			return found;
		}
		private void CollectCriteria(jhv statement)
		{
			pBF collector = new pBF(k);
			try
			{
					collector.mx(statement);
			}
			catch (Exception ex)
			{
					throw new kv("", FO.gM(ex));
			}
		}
		protected internal WjL<string, string[]> csz = new WjL<string, string[]>();
		protected internal WjL<string, pBS> k = new WjL<string, pBS>();
		/// <summary>
		/// a stays -1 unless a subclass sets it. That keeps the dF.L path and makes pBF compare a
		/// single quoted value instead of an IN list.
		/// </summary>
		protected internal int a = -1;
		private jBS<jQE> queries = new jBS<jQE>();
	}

}
