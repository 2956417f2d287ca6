/*
 * Adapts the shared CData driver access layer to Sybase. It supplies fixed provider and access
 * names and a name test that detects Sybase providers, and it overrides IsTinyIntType.
 */
namespace DataProvider {
    using System.Transactions;
    using System.Data.Common;


    internal class SybaseDataAccess : CDataDriverAccess {

        public SybaseDataAccess(IDatabase database) : base(database) {
        }


        public override string  GetProviderName() {
            string name = "Sybase";
            return name;
        }


        /// <summary>
        /// Returns true only when vO(name) is false and tN matches either "sybase" or the CData
        /// Sybase provider name.
        /// </summary>
        public static bool  IsSybaseName(string name) {
            bool result = !StringUtil.vO(name) && (StringUtil.tN(name, "sybase") || StringUtil.tN(name, "System.Data.CData.Sybase"));
            return result;
        }


        public override string  GetDataAccessName() {
            string name = "CDATASyBaseDataAccess";
            return name;
        }


        /// <summary>
        /// Returns true when tA matches typeName against UNSIGNED BIGINT, UNSIGNED INT, UNSIGNED
        /// INTEGER or TINYINT, and false for anything else. The checks run in that order and stop
        /// at the first match.
        /// </summary>
        protected internal override bool  IsTinyIntType(string typeName) {
            bool result;
            bool notMatched = !StringUtil.tA(typeName, "UNSIGNED BIGINT");
            if (!notMatched) {
                result = true;
            }
            else {
                notMatched = !StringUtil.tA(typeName, "UNSIGNED INT") && !StringUtil.tA(typeName, "UNSIGNED INTEGER");
                if (!notMatched) {
                    result = true;
                }
                else {
                    notMatched = !StringUtil.tA(typeName, "TINYINT");
                    if (!notMatched) {
                        result = true;
                    }
                    else {
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
