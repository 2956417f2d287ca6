/*
 * Reports the "CDS" provider and data access names and recognizes matching connection names.
 * Initialization runs the base setup first, then replaces the inherited ave object with a fresh
 * CreateCapabilities result that has Validate turned on.
 */
using System.Data.SqlClient;

namespace DataProvider {
    internal class CdsDataAccess : CDataDriverAccess {
        // Constructors, destructor
        public CdsDataAccess(IDatabase database) : base(database) {
        }
        // Operations - Public
        public override string GetProviderName() {
            string result = "CDS";
            return result;
        }
        protected internal override void Initialize(bool flag) {
            base.Initialize(flag);
            // Runs after base initialization, so ave is reassigned only once the base setup has
            // finished.
            ConfigureCapabilities();
        }
        public static bool IsCdsConnection(string name) {
            // True only when vO is false for the name and tN matches either "CDS" or
            // "System.Data.CData.CDS".
            bool result = !StringUtil.vO(name) && (StringUtil.tN(name, "CDS") || StringUtil.tN(name, "System.Data.CData.CDS"));
            return result;
        }
        // Operations - Private, Internal, Protected
        private void ConfigureCapabilities() {
            ave = CreateCapabilities();
            ave.Validate = true;
        }
        public override string GetDataAccessName() {
            string result = "CDATACDSDataAccess";
            return result;
        }
    }
}
