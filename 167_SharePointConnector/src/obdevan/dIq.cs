namespace obdevan
{
	/// <summary>
	/// Registers the rest schema with its options: the metadata tables, dIc as product type, * as
	/// default select, pushdown on, SUBSTRINGOF as the only filter and pushdown function, and no
	/// filter precedence.
	/// </summary>
	internal class dIq : gLe
	{
		// Public Members
		public override void Dc()
		{
			gKY options = new gKY();
			dpN.J(options);
			options.d(gKb.MetadataTables, new string[] {"Tables", "Views", "Columns", "Procedures", "SPParameters"});
			options.d(gKb.ProductType, typeof(dIc));
			options.d(gKb.DefaultSelect, "*");
			options.d(gKb.SupportsPushdown, true);
			options.d(gKb.FilterFunctions, new string[] {"SUBSTRINGOF"});
			options.d(gKb.PushdownFunctions, new string[] {"SUBSTRINGOF"});
			options.d(gKb.FilterPrecedence, "WithoutPrecedence");
			this.v("rest", options);
		}

		// Protected Members
		protected internal override string DY()
		{
			// The schema name is the connection's schema property passed through Lc.vq.
			string schema = Lc.vq(DW().gP("schema"));
			return schema;
		}
	}
}
