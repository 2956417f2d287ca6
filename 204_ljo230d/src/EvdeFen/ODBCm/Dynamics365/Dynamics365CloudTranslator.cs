using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365 {
	/// <summary>
	/// Translates ODBC queries for use with the Dynamics 365 Cloud ODBCm Driver.
	/// </summary>
	internal sealed class Dynamics365CloudTranslator : SQL92Translator {
		
        /// <summary>
        /// Passes no constraint alias to the base, unlike the MySQL and CRM translators, and
        /// registers the SQLite rewriter chain.
        /// </summary>
        public Dynamics365CloudTranslator() : base(null) {
			RegisterRewriter(RewriterChains.Sqlite.Build());
		}

        public override string GetDialect()
		{
			// The dialect name must agree with the rewriter chain registered in the constructor.
			return "Sqlite";
		}

		public override SQL92Translator Create() { return new Dynamics365CloudTranslator(); }
	}
}
