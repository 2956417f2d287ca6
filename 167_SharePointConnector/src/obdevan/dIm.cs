namespace obdevan
{
	/// <summary>
	/// Builds REST query text for one table: Eq applies expansion only to small lists or when
	/// forced, D refuses gIK filter expressions, and ET switches to a compact select list when the
	/// normal one is too long. O must set the table before Eq runs; b and m are optional.
	/// </summary>
	internal class dIm : dNZ
	{
		// Member Variables
		private gaY table;
		private string maxSelectLength;
		private bool forceExpand = false;

		// Constructors
		public dIm()
		{
			F = true;
		}

		// Exposed Methods
		public override void Eq(gbb query)
		{
			// Returns without calling base.Eq when itemcount is 4950 or more and forceExpand is
			// off, e.g. 5000 items stops here while 120 items continues.
			if (!(Lc.MY(table.RV("other:itemcount"), 0) < 4950 || forceExpand))
			{
				return;
			}
			// List tables and the Lists view get ExpandAll before the base query is built.
			if (Lc.MN(table.RV("other:islist"), false) || Lc.Mx("Lists", table.K()))
			{
				dfj = "ExpandAll";
			}
			base.Eq(query);
		}
		public void O(gaY value)
		{
			table = value;
		}
		public void b(bool value)
		{
			forceExpand = value;
		}

		// Helper Overridable Methods
		protected internal override dNZ.Vs D(Uhg builder, Uhg filter, gIe expression, bool negated, UTF<string, string> parameters, string prefix)
		{
			if (expression is gIK)
			{
				return dNZ.Vs.Unsupported;
			}
			else
			{
				return base.D(builder, filter, expression, negated, parameters, prefix);
			}
		}

		protected internal override string ET(gbb query)
		{
			string select = base.ET(query);
			// The limit is 1000 characters when m was not called. Beyond it the select becomes *
			// plus the first dotted segment of each qualifying column's internalcolumnname, each
			// once, e.g. Author.Title and Author.Id add only Author.
			if (select.Length > Lc.MY(maxSelectLength, 1000))
			{
				Uhg columns = new Uhg("*");
				foreach (gKN column in dfo.t())
				{
					if (!(!column.ob() && column.oe()) && Lc.MN(column.RV("other:supportsselect"), true) && Lc.MU(column.RV("other:internalcolumnname"), null) != null)
					{
						string[] parts = Lc.RK(Lc.MU(column.RV("other:internalcolumnname"), null), ".");
						if (!Lc.J(columns.ToString(), parts[0], false))
						{
							columns.FT(",").FT(parts[0]);
						}
					}
				}
				return columns.ToString();
			}
			else
			{
				return select;
			}
		}

		public void m(string value)
		{
			maxSelectLength = value;
		}
	}
}
