namespace App {
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Type converter for string connection settings: offers the property grid a drop-down of the
    /// choices named by the property's AllowedValues (or ValidValues, ValueList) attribute.
    /// </summary>
    internal class ValueListConverter : TypeConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            return value as string;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return value as string;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            // The property being edited comes from the context; one without a value list falls
            // back to the base list.
            if (context != null && context.PropertyDescriptor != null) {
                foreach (Attribute attribute in context.PropertyDescriptor.Attributes) {
                    AllowedValuesAttribute allowed = attribute as AllowedValuesAttribute;
                    if (allowed != null) {
                        return new StandardValuesCollection(allowed.Values.Split(','));
                    }
                }
            }
            return base.GetStandardValues(context);
        }
    }
}
