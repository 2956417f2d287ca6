namespace DataProviders {
	///<summary>
	///<para>The implementation of the CDS data access provider on the ODBCm connection mode.</para>
	///</summary>
	internal class CdsDataAccess : DataAccessBase {
		///<summary>
		///<para>Creates a new instance of CdsDataAccess class.</para>
		///</summary>
		/// <exclude/>
		public CdsDataAccess(ConnectionProperties properties) : base(properties) {}
		///<summary>
		///<para>Gets the name of the ODBCm provider.</para>
		///</summary>
		public override string ProviderName() {
				string name = "CDS";
				return name;
		}
		///<summary>
		///<para>Applies the custom options of the connection.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		protected internal override void ApplyCustomOptions(bool enabled) {
				base.ApplyCustomOptions(enabled);
				EnableOptions();
		}
		///<summary>
		///<para>Indicates if the provider name matches for this connection mode.</para>
		///</summary>
		public static bool IsCdsName(string name) {
				bool matches = (!KeywordValidator.uh(name)) && (KeywordValidator.Qn(name, "CDS") || KeywordValidator.Qn(name, "System.Data.CData.CDS"));
				return matches;
		}
        private void EnableOptions() {
			axe = CreateOptions();
			axe.C = true;
		}
		///<summary>
		///<para>Gets the name of the data access component that matches the connection mode.</para>
		///</summary>
		public override string DataAccessTypeName() {
				string name = "CDATACDSDataAccess";
				return name;
		}
	}
}
