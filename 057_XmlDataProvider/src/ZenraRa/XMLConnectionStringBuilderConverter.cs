using System;
using System.ComponentModel;
using System.Globalization;

namespace ZenraRa {
    /// <summary>
    /// Type converter for connection settings that are plain strings, offering a drop-down of fixed
    /// choices when the property carries a CandidateValueAttribute.
    /// </summary>
    public class XMLConnectionStringBuilderConverter : TypeConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            return value as String;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return value as String;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
            if (attr != null) {
                return new StandardValuesCollection(attr.Value.Split(','));
            }
            else {
                return base.GetStandardValues(context);
            }
        }
    }
}
