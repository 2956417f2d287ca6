/*
 * Base for rules that decide whether a value suits an Edm type name. Subclasses supply
 * IsCompatible. The base holds a type namespace and name plus default, reference and alternate
 * values, all set together by Initialize, along with a separately set current value and flag. It
 * also offers type-name tests for the Edm date/time and boolean types.
 */
namespace DataProvider.Metadata {
    internal abstract class EdmValueRuleBase {
        /// <summary>
        /// The five Edm date and time type names that IsDateType hands to StringUtil.ww.
        /// </summary>
        private readonly string[] dateTypes = new string[]{"Edm.Date", "Edm.DateTime", "Edm.DateTimeOffset", "Edm.Time", "Edm.TimeOfDay"};
        private string currentValue;
        private string typeNamespace;
        private string typeName;
        private string defaultValue;
        private string referenceValue;
        private string alternateValue;
        private bool isFlagged;
        public abstract bool IsCompatible(string typeName, string value);
        /// <summary>
        /// Sets all five descriptive values at once; currentValue and isFlagged are left untouched.
        /// </summary>
        public void Initialize(string typeNamespace, string typeName, string defaultValue, string referenceValue, string alternateValue) {
            this.typeNamespace = typeNamespace;
            this.typeName = typeName;
            this.defaultValue = defaultValue;
            this.referenceValue = referenceValue;
            this.alternateValue = alternateValue;
        }
        public string GetCurrentValue() {
            string value = currentValue;
            return value;
        }
        public void SetCurrentValue(string value) {
            currentValue = value;
        }
        public string GetTypeNamespace() {
            string value = typeNamespace;
            return value;
        }
        public string GetTypeName() {
            string value = typeName;
            return value;
        }
        public string GetDefaultValue() {
            string value = defaultValue;
            return value;
        }
        public string GetReferenceValue() {
            string value = referenceValue;
            return value;
        }
        public string GetAlternateValue() {
            string value = alternateValue;
            return value;
        }
        public bool GetIsFlagged() {
            bool value = isFlagged;
            return value;
        }
        /// <summary>
        /// Returns only the negation of its argument and leaves isFlagged unchanged. Subclasses may
        /// override the result.
        /// </summary>
        public virtual bool InvertFlag(bool flag) {
            bool inverted = !flag;
            return inverted;
        }
        public void SetIsFlagged(bool flag) {
            isFlagged = flag;
        }
        public bool IsDateType(string type) {
            bool isDate = StringUtil.ww(dateTypes, type, false);
            return isDate;
        }
        public bool IsBooleanType(string type) {
            // Exact, case-sensitive match; a null type throws NullReferenceException.
            bool isBoolean = type.Equals("Edm.Boolean");
            return isBoolean;
        }
    }
}
