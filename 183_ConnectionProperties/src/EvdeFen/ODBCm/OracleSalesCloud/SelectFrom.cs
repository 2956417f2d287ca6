namespace EvdeFen.ODBCm.OracleSalesCloud
{
    using System;
    
    /// <summary>
    /// A SELECT ... [FROM ...] [WHERE ...]
    /// </summary>
    class SelectFrom:CoC
    {
        /// <summary>
        /// Boolean expressions of the 'WHERE' clause
        /// </summary>
        private Cor whereClause;

        /// <summary>
		/// Parse a SELECT [FROM][WHERE] statement
		/// </summary>
		/// <param name="q">The query containing 'SELECT [FROM][WHERE]'</param>
		/// <param name="catalog">OUtside support objects</param>
		public SelectFrom(CAE q, CCJ catalog):base(catalog)
		{
			// Consumes SELECT and requires FROM before the table name.
			q.g();
			q.c("FROM");
			ParseTableName(q);
			ParseWhere(q);

		}
		
		/// <summary>
		/// Generate an empty object without initialising the subexpressions
		/// Intended to be used before item.copy(obj)
		/// </summary>
		private SelectFrom(CCJ catalog):base(catalog)
		{}
	
		
		/// <returns> empty SELECT FROM WHERE object to copy onto</returns>
		public override object pG()
		{
			SelectFrom n = new SelectFrom(null);
			n.pV(this);
			return n;
		}
		
		/// <summary>
		/// Copies the given query onto this one
		/// </summary>
		/// <param name="o">The query to copy from</param>
		protected override void pV(CoC o)
		{
			base.pV(o);
			SelectFrom n = (SelectFrom) o;
			whereClause = (n.whereClause==null)?null:(Cor) n.whereClause.pG();
		}
		
		/// <summary>
		/// Does nothing
		/// </summary>
		public override void pX(WZ visitor) { }
		
		/// <summary>
		/// Read the "Where" clause
		/// </summary>
		/// <param name="q"></param>
		private void ParseWhere(CAE q)
		{
			// The WHERE clause is optional; without one, whereClause stays null.
			CAC t = q.S();
			if (t.Equals("WHERE"))
			{
				whereClause = CmG.b(q, this);
			}
		}

	    public override Cor pX() { return whereClause;}

	    /// <summary>
		/// Read the table name of the statement
		/// </summary>
		/// <param name="q">The query to read from</param>
		private void ParseTableName(CAE q)
		{
			// The name is peeked first so both a missing name and a bare WHERE give their own
			// error.
			CAC t = q.S();
			if (t.b())
			{
				throw q.v(CmT.l("Expected table name but statement ended prematurely.", new object[] {}));
			}
			// WHERE in the table position means the name was left out.
			if (t.Equals("WHERE"))
			{
				throw q.v(CmT.l("Expected table name before WHERE keyword.", new object[] {}));
			}
			bjo = t.K;
			h = new CmI(bjo);
			// The name token is consumed only after it is known to be valid.
			q.g();
		}
    }
}
