/*
 * Same shape as the integer rule, but over eight Edm numeric types from Byte to Decimal.
 * IsCompatible is true when either the negated type-list check or the NaN, INF and -INF check
 * passes.
 */
namespace DataProvider.Metadata {
    internal class NumericSpecialValueRule : EdmValueRuleBase {
        private readonly string[] numericTypeNames = new string[]{"Edm.Byte", "Edm.SByte", "Edm.Int16", "Edm.Int32", "Edm.Int64", "Edm.Single", "Edm.Double", "Edm.Decimal"};
        private readonly string[] specialValues = new string[]{"NaN", "INF", "-INF"};
        public override bool IsCompatible(string typeName, string value) {
            bool compatible = !StringUtil.Mc(numericTypeNames, typeName) || StringUtil.Mc(this.specialValues, value);
            return compatible;
        }
    }
}
