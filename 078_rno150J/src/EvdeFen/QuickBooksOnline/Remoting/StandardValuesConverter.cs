using System;
using System.ComponentModel;
using System.Globalization;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Type converter for string settings, offering the choices of the property's
  /// StandardValuesAttribute as a drop-down list.
  /// </summary>
  internal class StandardValuesConverter : TypeConverter {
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
      StandardValuesAttribute attr = (StandardValuesAttribute)context.PropertyDescriptor.Attributes[typeof(StandardValuesAttribute)];
      if (attr != null) {
        return new StandardValuesCollection(attr.Values.Split(','));
      }
      return base.GetStandardValues(context);
    }
  }
}
