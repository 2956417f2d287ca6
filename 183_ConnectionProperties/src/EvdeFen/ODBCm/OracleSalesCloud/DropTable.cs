namespace EvdeFen.ODBCm.OracleSalesCloud
{
	using System;
	
	/// <summary>
	/// Represents a DROP TABLE SQL Statement
	/// </summary>
	class DropTable:CoC
	{
		/// <summary>
		/// If "IF EXISTS" was specified
		/// </summary>
		private bool ifExists = false;

        public bool IfExists()
        {
            return ifExists;
        }

        /// <summary>
		/// Constructs an empty DROP TABLE expression
		/// </summary>
		/// <param name="catalog">the metadata catalog of the schema</param>
		public DropTable(CCJ catalog):base(catalog)
		{
		}

        public override void pX(WZ visitor) { }
		
		
		/// <summary>
		/// Constructs a drop table statement
		/// </summary>
		/// <param name="q">An SQLQuery with the 'Drop Table ...' statement</param>
		/// <param name="catalog">the metadata catalog of the schema</param>
		public DropTable(CAE q, CCJ catalog):base(catalog)
		{
			q.g();
			q.g("TABLE");
			ParseTableName(q);
		}
		
		/// <summary>
		/// Creates a DROP TABLE statement
		/// </summary>
		/// <returns> empty object to copy on top of</returns>
		public override object pG()
		{
			DropTable n = new DropTable(null);
			n.pV(this);
			return n;
		}
		
		/// <summary>
		/// Copies the given object on top of this one.
		/// This copies the Super and the DROP TABLE info
		/// </summary>
		/// <param name="o">The object to copy from</param>
		protected override void pV(CoC o)
		{
			base.pV(o);
			DropTable n = (DropTable) o;
			// Only the IF EXISTS flag is added to what the base copies.
			ifExists = n.ifExists;
		}

        private void ParseTableName(CAE p)
        {
            CAC t = p.g();

            // IF must be followed by EXISTS; the next token is then the table name.
            if (t.Equals("IF"))
            {
                p.c("EXISTS");
                ifExists = true;

                t = p.g();
            }

            // Reaching the end of the statement instead of a name is a parse error.
            if (t.b())
            {
                throw p.v(CmT.l("Expected table name but statement ended prematurely.", new object[] { }));
            }
            bjo = t.K;
            h = new CmI(bjo);
        }
    }
}
