/*
 * Binds the CData driver access layer to HubSpot with fixed provider and data access names, a name
 * check through vO and tN, and an IsDateTimeType that returns true for any input.
 */
namespace DataProvider {
    internal class HubSpotAccess : CDataDriverAccess {
        public HubSpotAccess(IDatabase itm) : base(itm) { }
        public override string GetProviderName() { return "HubSpot"; }
        protected internal override bool IsDateTimeType(string str) { return true; }
        public static bool IsRedshift(string str) {
            return !StringUtil.vO(str) && (StringUtil.tN(str, "HubSpot") ||
                StringUtil.tN(str, "System.Data.CData.HubSpot"));
        }
        public override string GetDataAccessName() { return "CDATAHubSpotDataAccess"; }
    }
}
