namespace EvdeFen.ODBCm.OracleSalesCloud
{
	using System;
	
	/// <summary>
	/// A general 'DELETE FROM x WHERE' query
	/// </summary>
	class Delete:CoC
	{
		/// <summary>
		/// Subselect of a 'WHERE EXISTS' clause
		/// </summary>
		private CJS subSelect;
		
		/// <summary>
		/// Boolean expressions of the 'WHERE' clause
		/// </summary>
		private Cor whereClause;
	    
		public override void pX(WZ visitor) { }


		public override Cor pX()
		{
			return whereClause;
		}
		
		public override void py(Cor expr)
		{
			whereClause = expr;
		}
	
		public override void pu(Cor expr)
		{
			if (whereClause == null)
			{
				whereClause = expr;
			}
			else
			{
                whereClause = new CoH(whereClause, CJK.AND, expr);
			}
		}

		/// <summary>
		/// Generate an empty 'Delete' object
		/// </summary>
		public Delete(CCJ catalog):base(catalog)
		{
			
		}
		
		/// <summary>
		/// Parses an 'DELETE FROM' query and instantiates the object
		/// </summary>
		/// <param name="q">'DELETE FROM QUERY'</param>
		/// <param name="catalog">Support objects</param>
		public Delete(CAE q, CCJ catalog):base(catalog)
		{
			q.g("DELETE");
			ParseTableName(q);

			int currIndex = q.m();
			// Both tokens are consumed on the way, so the position is restored when they are not
			// WHERE then EXISTS.
			if (!q.g().Equals("WHERE") || !q.g().Equals("EXISTS"))
			{
				// not a WHERE EXISTS predicate, reset to current
				q.A(currIndex);
				// The WHERE clause is parsed from the saved position, followed by any trailing
				// part of the statement.
				this.whereClause = CmG.b(q, this);
				CmG.W(this, q);
			}
			else
			{
				// condition is a WHERE EXISTS (SELECT) statement
				this.subSelect = CmG.R(q, catalog);
			}
		}


		/// <returns> empty object that may be merged with this one</returns>
		public override object pG()
		{
			Delete n = new Delete(null);
			n.pV(this);
			return n;
		}

        protected override void pV(CoC o)
		{
			base.pV(o);
			Delete d = (Delete) o;
			// The subselect and WHERE clause are deep-copied; either may be null.
			this.subSelect = (d.subSelect == null) ? null:(CJS) d.subSelect.pG();
			this.whereClause = (d.whereClause == null) ? null:(Cor) d.whereClause.pG();
		}

        private void ParseTableName(CAE p)
		{
			p.c("FROM"); 
			String[] tableParts = CmG.j(p);
			// The third part holds the table name; the first two are passed on as qualifiers.
			if (WI.pm(tableParts[2]))
			{
				throw p.v(CmT.l("Expected table name but statement ended prematurely.", new object[] {}));
			}
			bjo = tableParts[2];
			h = new CmI(tableParts[0], tableParts[1], bjo, bjo);
		}

        /// <returns> The subselect of the WHERE EXISTS clause</returns>
        public CJS GetSubSelect()
        {
            return subSelect;
        }
    }
}
