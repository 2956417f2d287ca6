/*
 * Rule for Edm.Int16 and Edm.Int32. IsCompatible joins a negated StringUtil.Mc test on the type
 * name list with a test on NaN, INF and -INF, and either one is enough.
 */
namespace DataProvider.Metadata {
    internal class IntegerSpecialValueRule : EdmValueRuleBase {
        protected internal string[] IntegerTypeNames = new string[]{"Edm.Int16", "Edm.Int32"};
        protected internal string[] SpecialNumericValues = new string[]{"NaN", "INF", "-INF"};
        public override bool IsCompatible(string typeName, string value) {
            bool compatible = !StringUtil.Mc(IntegerTypeNames, typeName) || StringUtil.Mc(SpecialNumericValues, value);
            return compatible;
        }
    }
}
