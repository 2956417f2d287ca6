/*
 * Base for data engines that split a Select into detail queries. Hq records the lowercased table
 * name, clears u and w, applies the column mappings, and calls the subclass jK to fill u.
 * BuildDetailQueries then clones the query once for each key found on the first usable detail
 * column. The results are returned and the lists cleared, so no state is carried into the next
 * call.
 */
using ceo200D;
using ceo200R;
using System;

namespace ceo200D
{
	internal abstract class rKr : XA
	{
		protected internal Kp W;
		/// <summary>
		/// Table name mapped to the columns that may drive detail queries; jK fills it on each Hq
		/// call.
		/// </summary>
		protected internal ftZ<string, string[]> u = new ftZ<string, string[]>();
		/// <summary>
		/// Column mappings handed to rOn in ApplyColumnMappings.
		/// </summary>
		protected internal ftZ<string, rOr> w = new ftZ<string, rOr>();
		protected internal string cxj;
		/// <summary>
		/// Passed to vd.Q and rOn only when above zero; with the default -1, the vd.Q overload
		/// without it is used.
		/// </summary>
		protected internal int E = -1;
		private tnc<tyq> detailQueries = new tnc<tyq>();
		public abstract void jK();
		public tyq[] Hq(SS connection, tyq source)
		{
			// When connection.Jg() holds, nothing is built and null is returned. A non-Select
			// query, or a Select that yields no keys, also returns null.
			bool flag = connection.Jg();
			tyq[] result;
			tyq[] array;
			if (flag)
			{
				result = null;
			}
			else
			{
				this.W = connection;
				tKp query = source.i();
				array = null;
				flag = (query.F() == tOl.Select);
				if (flag)
				{
					this.cxj = query.C().x().ToLower();
					this.detailQueries.Clear();
					this.u.Clear();
					this.w.Clear();
					this.ApplyColumnMappings((tKp)query.Xc());
					// jK must run after the clears above and before BuildDetailQueries, which
					// reads u.
					this.jK();
					this.BuildDetailQueries(source);
					flag = (this.detailQueries.Xt() > 0);
					if (flag)
					{
						array = this.detailQueries.N(typeof(tyq));
						this.detailQueries.Clear();
					}
					this.u.Clear();
					this.w.Clear();
				}
				result = array;
			}
			return result;
		}
		private void BuildDetailQueries(tyq source)
		{
			tKp masterQuery = source.i();
			bool flag = this.HasDetailColumns(this.cxj);
			if (flag)
			{
				tuf values = masterQuery.y().XW();
				flag = (values != null);
				if (flag)
				{
					string[] array = this.u.w(this.cxj);
					// Columns are tried in order, and the break below stops after the first column
					// that yields any key, so later columns are ignored. For example, if vd.Q
					// gives two keys for calendarId, two cloned queries are made, each wrapped as
					// tyq(detailQuery, 1).
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i];
						tnc<string> keys = new tnc<string>();
						flag = (this.E > 0);
						if (flag)
						{
							vd.Q(values, keys, text, this.E);
						}
						else
						{
							vd.Q(values, keys, text);
						}
						flag = (keys.Xt() > 0);
						if (flag)
						{
							fAZ<string> enumerator = keys.F();
							try
							{
								while (enumerator.MoveNext())
								{
									string current = enumerator.Current;
									try
									{
										rOn mapping = new rOn(text, current, this.E);
										tKp detailQuery = (tKp)masterQuery.Xc();
										mapping.e(detailQuery);
										this.detailQueries.Add(new tyq(detailQuery, 1));
									}
									catch (Exception ex)
									{
										// Any failure while building a detail query is rethrown as
										// qd with an empty code and the text from ex.Qt().
										throw new qd("", ex.Qt());
									}
								}
							}
							finally
							{
								flag = enumerator != null;
								if (flag)
								{
									((IDisposable)enumerator).Dispose();
								}
							}
							break;
						}
					}
				}
			}
		}
		private bool HasDetailColumns(string table)
		{
			return this.u.ContainsKey(table);
		}
		private void ApplyColumnMappings(tKp query)
		{
			rOn mapping = new rOn(this.w);
			try
			{
				mapping.e(query);
			}
			catch (Exception ex)
			{
				throw new qd("", ex.Qt());
			}
		}
	}
}
