/*
 * Pairs an optional name with an optional TypedValue as a value node that can render itself as a
 * placeholder string. Every constructor funnels into the name-and-value constructor, so a
 * parameter may have no name, no value, or neither. ResolveValue, GetRawValue and GetValueCode
 * each treat a missing value as null, answering with the shared null TypedValue, null or -1. Clone
 * passes the name through the constructor and then deep-copies the value through CopyFrom.
 */
using CacheProvider;

namespace CacheProvider
{

    internal sealed class NamedParameter : ValueNode {
        
        private TypedValue value;

        private readonly string name;

        public NamedParameter(ValueKind kind, string text) : 
                this(((string)(null)), new TypedValue(kind, text)) {
        }

        public NamedParameter(string parameterName) : 
                this(parameterName, ((TypedValue)(null))) {
        }

        /// <summary>
        /// Rebuilds the value from its kind and string form only, so the culture and formats of
        /// source are not carried over.
        /// </summary>
        public NamedParameter(TypedValue source) : 
                this(source.GetKind(), source.GetString(null)) {
        }


        public NamedParameter(string parameterName, TypedValue parameterValue) {
            this.value = parameterValue;
            name = parameterName;
        }

        public override TypedValue ResolveValue() {
            TypedValue result;
            bool hasValue = !(this.value == null);
            if (!hasValue) {
                result = TypedValue.GetNullValue();
            }
            else {
                result = this.value;
            }
            return result;
        }

        public override bool HasValue() {
            bool result = !(this.value == null);
            return result;
        }

        public bool HasName() {
            bool result = (name != null 
                        && !name.Equals(""));
            return result;
        }

        public string GetName() {
            string result = name;
            return result;
        }

        public object GetRawValue(){
            object result;
            bool isNull = this.value == null;
            if (!isNull) {
                result = this.value.GetRaw();
            }
            else {
                result = null;
            }
            return result;
        }

        public int GetValueCode(){
            int result;
            bool isNull = this.value == null;
            if (!isNull) {
                result = this.value.GetTypeCode();
            }
            else {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// The template comes from StringUtil.u with context.t() and the literal "@{0}", and
        /// StringUtil.JC fills it from a one-element array. The suffix stays empty when there is no
        /// name; otherwise TextUtil.x(name, 1) supplies it.
        /// </summary>
        public string BuildParameter(NameContext context) {
            string format = StringUtil.u(context.t(), "@{0}");
            string suffix = "";
            string result;
            bool noName = (name == null 
                        || (name.Length <= 0));
            if (!noName) {
                suffix = TextUtil.x(name, 1);
            }
            string template = format;
            string[] args = new string[1];
            args[0] = suffix;
            result = StringUtil.JC(template, args);
            return result;
        }

        public void SetValue(TypedValue newValue) {
            this.value = newValue;
        }

        public override object Clone() {
            // The name goes in here because CopyFrom copies only the value.
            NamedParameter copy = new NamedParameter(name, ((TypedValue)(null)));
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }

        protected override void CopyFrom(ValueNode other) {
            NamedParameter source = ((NamedParameter)(other));
            // Cloning the value keeps the copy from sharing a TypedValue object with the original;
            // a null value stays null.
            this.value = ((source.value == null) ? null : ((TypedValue)(source.value.Clone())));
        }
    }

}
