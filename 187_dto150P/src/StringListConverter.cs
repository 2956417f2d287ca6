using System;
using System.ComponentModel;
using System.Globalization;

namespace dto150P {
  /// <summary>
  /// Type converter for connection settings that are plain strings, offering a drop-down of the
  /// choices the property's AllowedValuesAttribute names.
  /// </summary>
  internal class StringListConverter : TypeConverter {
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
      AllowedValuesAttribute attr = (AllowedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(AllowedValuesAttribute)];
      if (attr != null) {
        return new StandardValuesCollection(attr.Value.Split(','));
      }
      return base.GetStandardValues(context);
    }
  }
}
