/*
 * A property-grid type converter that passes values through as strings and fills a drop-down list
 * from a StandardValuesAttribute placed on the edited property.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace App.Identity {
  internal class DelimitedValuesConverter : TypeConverter {

    /// <summary>
    /// Both CanConvert methods accept any type, but the conversions below only cast to string, so a
    /// value that is not a string comes back as null.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
      return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
      return true;
    }

    public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType) {
      Object converted = (value as string);
      return converted;
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value) {
      Object converted = value as string;
      return converted;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      // Reads the attribute from the property being edited, so context and its PropertyDescriptor
      // must both be non-null here.
      StandardValuesAttribute attribute = (StandardValuesAttribute)context.PropertyDescriptor.Attributes[typeof(StandardValuesAttribute)];
      string values; System.ComponentModel.TypeConverter.StandardValuesCollection standardValues;
      if (attribute != null) {
        values = attribute.GetDelimitedValues();
        // Splits on commas only and does not trim, so "TRUE,FALSE" yields TRUE and FALSE, while
        // "A, B" yields "A" and " B".
        standardValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(values.Split(','));
      } else {
        standardValues = base.GetStandardValues(context);
      }
      return standardValues;
    }

  }

}
