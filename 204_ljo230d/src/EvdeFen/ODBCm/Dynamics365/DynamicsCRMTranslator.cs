using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365 {
	/// <summary>
	/// Translates ODBC queries for use with the Dynamics CRM ODBCm Driver.
	/// </summary>
	internal sealed class DynamicsCRMTranslator : SQL92Translator {
		
        /// <summary>
        /// Uses the CRM-specific constraint alias together with the Oracle rewriter chain, so the
        /// reported dialect is Oracle.
        /// </summary>
        public DynamicsCRMTranslator() : base(new CrmConstraintAlias()) {
			RegisterRewriter(RewriterChains.Oracle.Build());
		}

        ///<inheritdoc/>
        public override string GetDialect()
		{
			return "Oracle";
		}

		///<inheritdoc/>
		public override SQL92Translator Create() { return new DynamicsCRMTranslator(); }

	}
}
