namespace EvdeFen.ODBCm.OracleSalesCloud
{
	using System;

	/// <summary>
	/// Represents a column, optionally qualified by a table and carrying a value expression
	/// </summary>
	class ColumnExpr : Con, CIl
	{
		/// <summary>
		/// Table the column belongs to
		/// </summary>
		protected readonly CmI table;

		/// <summary>
		/// Value assigned to the column
		/// </summary>
		private readonly Cov value;

		/// <summary>
		/// True if the target name was given explicitly
		/// </summary>
		private readonly bool explicitName;

		/// <summary>
		/// A single name is used as both source and target and is not explicit.
		/// </summary>
		public ColumnExpr(string name) : this(null, name, name, null, false) { }

		/// <summary>
		/// Separate source and target names mark the name as explicit.
		/// </summary>
		public ColumnExpr(string source, string target) : this(null, source, target, null, true) { }

		public ColumnExpr(string name, Cov value) : this(null, name, name, value, false) { }

		public ColumnExpr(CmI table, string name) : this(table, name, name, null, false) { }

		public ColumnExpr(CmI table, string source, string target) : this(table, source, target, null, true) { }

		public ColumnExpr(CmI table, string source, string target, Cov value) : this(table, source, target, value, true) { }

		public ColumnExpr(CmI table, string name, Cov value) : this(table, name, name, value, false) { }

		private ColumnExpr(CmI table, string source, string target, Cov value, bool explicitName) : base(source, target)
		{
			// The table is copied here so later changes to the caller's table do not reach this
			// column.
			this.table = table == null ? null : (CmI)table.pG();
			this.value = value;
			this.explicitName = explicitName;
		}

		public override Cov pJ()
		{
			return value;
		}

		public override bool pz()
		{
			return CmG.A(value);
		}

		/// <returns> true if the value evaluates to a NULL</returns>
		public override bool En()
		{
			// Any failure while evaluating the value counts as not NULL.
			try
			{
				Cov expr = this.pJ();
				if (expr != null)
				{
					return expr.pB().O() == Cmd.NULL;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		public override object pG()
		{
			// The copy shares the value expression; the table is copied again by the constructor.
			ColumnExpr n = new ColumnExpr(table, D(), t(), value, explicitName);
			n.pz(this);
			return n;
		}

		public override bool Equals(string val)
		{
			return (WI.pm(val)) ? false : ECB.U(val, D());
		}

		/// <summary>
		/// A column is never evaluable on its own, so filters over columns yield the default value.
		/// </summary>
		public override bool pr()
		{
			return false;
		}

		public override CmA pB()
		{
			return CmA.D();
		}

		/// <returns> the text of a literal value, else null</returns>
		public string GetValueText()
		{
			// Only a literal value has text; other value expressions give null.
			if (pz())
			{
				return ((Cmp)value).D();
			}
			return null;
		}

		public override CmI pV()
		{
			// Returns a copy so callers cannot change this column's table.
			return table == null ? null : (CmI)table.pG();
		}

		public override bool EC()
		{
			return explicitName;
		}
	}
}
