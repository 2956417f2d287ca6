using System;
using System.ComponentModel;
using System.Globalization;

namespace TorreDex {
    /// <summary>
    /// Type converter for connection settings that are plain strings, offering a drop-down of fixed
    /// choices when the property carries a CandidateValueAttribute.
    /// </summary>
    public class AuthorizeDotNetConnectionStringBuilderConverter : TypeConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            // Any non-string value becomes null, since the cast uses "as".
            return value as String;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return value as String;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            // Assumes a property descriptor in the context. Without one this throws instead of
            // falling back to the base list.
            CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
            if (attr != null) {
                string archs = attr.Value;
                // The comma-separated list is split as is, so spaces around commas stay in the
                // choices, e.g. "A, B" gives "A" and " B".
                return new StandardValuesCollection(archs.Split(','));
            }
            else {
                return base.GetStandardValues(context);
            }
            
        }
    }
}
