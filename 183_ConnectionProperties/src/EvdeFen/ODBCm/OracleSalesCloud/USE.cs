namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// Represents a USE [catalog] SQL statement.
    /// </summary>
    class Use : CoC
    {
        /// <summary>
        /// Name of the catalog
        /// </summary>
        private string catalogName;

        /// <summary>
		/// Parse a USE query
		/// </summary>
		/// <param name="q">The query containing 'USE'</param>
		/// <param name="catalog">OUtside support objects</param>
		public Use(CAE q, CCJ catalog):base(catalog)
		{
			q.g();
            // The rest of the statement is taken as the catalog name.
            this.catalogName = q.O();

			// Any trailing part of the statement is handled by the shared parser helper.
			CmG.W(this, q);
		}
		
		/// <summary>
		/// Generate an empty object without initialising the subexpressions
		/// Intended to be used before item.copy(obj)
		/// </summary>
		private Use(CCJ catalog):base(catalog)
		{}

		public override void pX(WZ visitor) { }

        /// <returns> The name of the catalog</returns>
        public string GetCatalogName()
        {
            return catalogName;
        }

		/// <returns> empty USE object to copy onto </returns>
		public override object pG()
		{
			Use n = new Use(null);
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
			Use n = (Use) o;
            this.catalogName = n.catalogName;
		}
    }
}
