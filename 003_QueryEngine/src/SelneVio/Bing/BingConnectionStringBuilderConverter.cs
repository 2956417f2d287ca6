/*
 * Type converter for connection-string properties in a property grid. Both conversion directions
 * report as supported, but each conversion returns the value cast to String, so any non-string
 * value becomes null. The drop-down choices come from a CandidateValueAttribute on the edited
 * property.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Data.Common;

namespace SelneVio.Bing {
  public class BingConnectionStringBuilderConverter : TypeConverter {
    public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destType) {
      return true;
    }

    public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }

    public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destType) {
      return value as String;
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value) {
      return value as String;
    }

    public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      // Needs a non-null PropertyDescriptor in the context. For example, a Value of "A,B,C" yields
      // three choices. Split does not trim, so "A, B" yields " B".
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attr != null) {
        String valueString = attr.Value;
        return new StandardValuesCollection(valueString.Split(','));
      }
      // Properties without the attribute fall back to the base converter's choices.
      return base.GetStandardValues(context);
    }
  }
}
