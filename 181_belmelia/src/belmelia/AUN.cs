/*
 * Decides which comparisons the source can evaluate and records certain unsupported ones for
 * later. Na loads the schema for the statement's table before handing the statement to the base
 * class. Nv checks each comparison's operator against the column's other:supportedoperators in
 * that schema and, for HFF.o comparisons, records the column in lookupColumns. TU reads that
 * record to choose the kind of vpJ it returns.
 */
using System;

using ceo;
using cs;

namespace belmelia
{
	internal class AUN : HvU
	{
		private pd tableSchema = null;
		internal string h;
		/// <summary>
		/// Keys are lower-cased table names and values are lower-cased column names.
		/// </summary>
		private readonly vJd<string, HBv<string>> lookupColumns = new vJd<string, HBv<string>>();

		public override HvH Na(SJ statement)
		{
			vQN parsed = statement.UU();
			h = parsed.h().s().Y();
			HvH result;
			bool noTable = rH.Le(h);
			if (! noTable)
			{
				tableSchema = ez.ss(bsn, h);
			}
			result = base.Na(statement);
			return result;
		}

		protected internal override bool Nv(HYF criteria)
		{
			bool supported;
			bool result;
			// Hpx criteria, and anything that is not an HpJ, go to the base class.
			bool skip = criteria is Hpx || !(criteria is HpJ);
			if (! skip)
			{
				HpJ comparison = (HpJ)criteria;
				HFF op = comparison.h();
				GJ column = new GJ();
				GJ other = new GJ();
				try
				{
					supported = (ez.N(comparison, column, other, tableSchema, op, "other:internalname") && ez.sw(column.r.dE("other:supportedoperators"), op));
				}
				catch (OW)
				{
					// A comparison that cannot be resolved counts as unsupported instead of
					// propagating the error.
					supported = false;
				}
				skip = supported;
				if (! skip)
				{
					// An unsupported HFF.o comparison on a column that lists HFF.n is recorded for
					// its table, and only its operand o() is passed to u. Other unsupported
					// criteria are passed to u whole.
					skip = !(op == HFF.o);
					if (! skip)
					{
						skip = !ez.sw(column.r.dE("other:supportedoperators"), HFF.n);
						if (! skip)
						{
							skip = !(lookupColumns.b(h.ToLower()) == null);
							HBv<string> columns;
							if (! skip)
							{
								columns = new HBv<string>();
							}
							else
							{
								columns = lookupColumns.b(h.ToLower());
							}
							columns.Add(column.Wl().w().ToLower());
							lookupColumns.k(h.ToLower(), columns);
						}
						u(((HpJ)criteria).o(), vQH.ase);
					}
					else
					{
						u(criteria, vQH.ase);
					}
				}
				result = supported;
			}
			else
			{
				result = base.Nv(criteria);
			}
			return result;
		}

		protected internal override object TU(HpJ comparison, HzG table, string columnName)
		{
			// Recorded columns get gsf and all others get gsm. The table key here comes from
			// rH.pQ, not ToLower.
			bool notLookup = !lookupColumns.ContainsKey(rH.pQ(table.M())) || !rH.Ca(lookupColumns.b(rH.pQ(table.M())), columnName, true);
			object result;
			if (notLookup)
			{
				result = new vpJ(vpJ.lm.gsm, -1);
			}
			else
			{
				result = new vpJ(vpJ.lm.gsf, -1);
			}
			return result;
		}
	}

}
