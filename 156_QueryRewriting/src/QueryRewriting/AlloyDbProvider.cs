/*
 * Supplies fixed identifiers for the AlloyDB provider: dL ignores its three arguments and wraps
 * the same provider name that PQ returns in a ProviderDescriptor, while PP returns a separate
 * fixed base name.
 */
namespace QueryRewriting {
	internal class AlloyDbProvider : ProviderBase {
		public AlloyDbProvider(IConnectionHost connectionHost) : base(connectionHost) {}
		protected internal override ProviderDescriptor dL(string znTisDynamic, string znSource, PropertyDictionary<string, string> znConIndependentProps) {
			string providerName = "System.Data.CData.AlloyDB";
			ProviderDescriptor connection = ProviderDescriptor.J(providerName);
			return connection;
		}
		public override string PQ() {
			string providerName = "System.Data.CData.AlloyDB";
			return providerName;
		}
		// Check whether or not the given type name refers to this provider
		public static bool IsAlloyDbName(string type) {
			bool isThisClass;
			// The name matches on either the short alias or the full provider name, each tested
			// with StringUtil2.um, and only when StringUtil2.CZ is false.
			if (!StringUtil2.CZ(type) && (StringUtil2.um(type, "alloydb") || StringUtil2.um(type, "System.Data.CData.AlloyDB"))) {
				isThisClass = true;
			} else {
				isThisClass = false;
			}
			return isThisClass;
		}
		public override string PP() {
			string baseName = "CDATAAlloyDBDataAccess";
			return baseName;
		}
	}
}
