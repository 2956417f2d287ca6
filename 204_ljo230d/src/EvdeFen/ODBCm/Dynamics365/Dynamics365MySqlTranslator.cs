using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365 {
	/// <summary>
	/// Translates ODBC queries into the MySQL dialect.
	/// </summary>
	internal sealed class Dynamics365MySqlTranslator : SQL92Translator {
		
		/// <summary>
		/// Pairs the MySQL rewriter chain with a ConstraintAlias; the dialect string below must
		/// stay in step with this chain.
		/// </summary>
		public Dynamics365MySqlTranslator() : base(new ConstraintAlias()) {
            RegisterRewriter(RewriterChains.MySql.Build());
		}

        ///<inheritdoc/>
        public override string GetDialect()
		{
			return "MySQL";
		}

		///<inheritdoc/>
		public override SQL92Translator Create() { return new Dynamics365MySqlTranslator(); }
	}
}
