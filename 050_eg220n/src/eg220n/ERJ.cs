namespace eg220n
{
	/// <summary>
	/// Specialized operator to be use as wrapper for proprietary SQL statements.
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal class ERJ : EnZ
	{

		private string sqlStatement;

		public ERJ(cIP pScopeFactory) : base(pScopeFactory)
		{
		}

		/// <summary>
		/// Keeps the remaining input from the current position, trimmed, then consumes every token
		/// so nothing after it is parsed as another statement.
		/// </summary>
		public ERJ(Eqb st, cIP pScopeFactory) : base(pScopeFactory)
		{
			string sqlExpr = st.g().Substring(st.f());
			this.sqlStatement = sqlExpr.Trim();

			// Skip the entire expression
			while (!st.p())
			{
				st.B();
			}
		}

		/// <summary>
		/// Opaque text exposes no children to visitors.
		/// </summary>
		public override void vn(Enw visitor)
		{
		}

		public override object XS()
		{
			// The copy starts with no scope factory, and vI then copies the base state and the
			// text.
			ERJ outer = new ERJ(null);
			outer.vI(this);
			return outer;
		}

		protected override void vI(EnZ pOperator)
		{
			base.vI(pOperator);
			ERJ cOperator = (ERJ)pOperator;
			this.sqlStatement = cOperator.sqlStatement;
		}

		public string c()
		{
			return this.sqlStatement;
		}

		public void g(string sql)
		{
			this.sqlStatement = sql;
		}
	}

}
