/*
 * Reads a stored procedure's results and then fetches its output parameters with a follow-up
 * query. LoadOutParameters first drains the remaining results. QueryOutParameters then builds
 * SELECT @`a` AS `a`, ... and runs it through an Nji command into a new Ntc. That result's row
 * feeds US (the column list) and ek (a value by name), and it is loaded on the first of those
 * calls.
 */
using System;

namespace dmp230t
{
	internal class Njc : Ntc, tf
	{
		private LRQ columns;

		private oy outParameterResults;

		private dUz parameters;

		public Njc(NjU b, Njd d) : base(b, d)
		{
		}

		public override bool Up()
		{
			return true;
		}

		public void s(dUz b)
		{
			this.parameters = b;
		}

		private static string QuoteName(string name)
		{
			// Wraps the name in backticks and doubles any inner ones, so a`b becomes `a``b`.
			return "`" + (name ?? "").Replace("`", "``") + "`";
		}

		private oy QueryOutParameters(dUz b)
		{
			oy results = null;
			bool flag = b != null;
			if (flag)
			{
				bool first = true;
				bool selected = false;
				NQN query = new NQN("SELECT ");
				LjE<dUc> enumerator = b.C();
				try
				{
					while (enumerator.MoveNext())
					{
						dUc current = enumerator.Current;
						// Parameters whose n() is 1 or 2 are left out; each other one is added,
						// with a comma before all but the first.
						flag = (current.n() != 1 && current.n() != 2);
						if (flag)
						{
							selected = true;
							flag = !first;
							if (flag)
							{
								query.YX(",");
							}
							else
							{
								first = false;
							}
							string name = Njc.QuoteName(current.w());
							query.YX("@");
							query.YX(name);
							query.YX(" AS ");
							query.YX(name);
						}
					}
				}
				finally
				{
					flag = (enumerator != null);
					if (flag)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				// The semicolon is always appended, but the query runs only when a parameter was
				// selected; otherwise the result is null.
				query.YX(";");
				flag = selected;
				if (flag)
				{
					NjN logger = this.dum.fI();
					Njj connection = this.due;
					flag = (logger != null);
					if (flag)
					{
						logger.F(2, "MySQLQuerySPResult", "Retrieve Stored Procedure Out Parameters");
					}
					Ntc resultSet = new Ntc(null, this.dum);
					Nji command = new Nji();
					command.w(connection, query.ToString(), logger);
					command.v(resultSet);
					results = resultSet;
				}
			}
			return results;
		}

		public dLQ[] US()
		{
			bool flag = this.u();
			dLQ[] result;
			if (flag)
			{
				// When u() is false, null is returned and nothing is loaded.
				this.LoadOutParameters();
				dLQ[] array = this.columns.h();
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public object ek(string name, int type)
		{
			this.LoadOutParameters();
			// Positions follow the SELECT list, and -1 means no such name, which gives null. The
			// row was already advanced by mR during loading.
			int index = this.columns.E(name);
			bool flag = index > -1;
			object result;
			if (flag)
			{
				result = this.outParameterResults.Qa(index, type);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public object mo(int index)
		{
			object result = null;
			return result;
		}

		protected internal override bool id()
		{
			this.mR();
			return true;
		}

		protected internal override bool iR()
		{
			bool result = true;
			return result;
		}

		protected internal override bool aX(byte[] packet)
		{
			bool result = false;
			Ngi reader = NjA.n(new NWg(packet), this.due.y(), this.due.r());
			// Header fields are read in this order; a count of zero or less is stored as null. The
			// method always returns false.
			this.c = reader.E(8);
			this.dug = reader.I();
			int num = reader.B();
			bool flag = num > 0;
			if (flag)
			{
				this.N = new int?(num);
			}
			else
			{
				this.N = null;
			}
			this.duh = true;
			return result;
		}

		/// <summary>
		/// Runs once, while columns is still null. Every remaining result is consumed first, as the
		/// follow-up query cannot run until the call's results are read. Any failure clears the
		/// column list again and is passed on, so a later call tries again.
		/// </summary>
		private void LoadOutParameters()
		{
			bool flag = this.columns == null;
			if (flag)
			{
				this.columns = new LRQ();
				try
				{
					bool flag2;
					do
					{
						flag2 = this.UH();
					}
					while (flag2);
					this.outParameterResults = this.QueryOutParameters(this.parameters);
					// With nothing selected or no row returned, columns stays an empty non-null
					// list, so later calls do not query again.
					flag2 = (this.outParameterResults != null && this.outParameterResults.mR());
					if (flag2)
					{
						dUL[] resultColumns = this.outParameterResults.md();
						for (int i = 0; i < resultColumns.Length; i++)
						{
							dUL column = resultColumns[i];
							this.columns.C(new dLQ(i, "", null, null, null, column.q(), 4, column.C(), column.s(), column.M(), column.z(), false, true, column.pn(), null, null));
						}
					}
				}
				catch (Exception)
				{
					this.columns = null;
					this.outParameterResults = null;
					throw;
				}
			}
		}
	}
}
