using System;
using System.ComponentModel;
using System.Globalization;

namespace SelneVio.Elasticsearch {
  /// <summary>
  /// Lets the string settings of ElasticsearchConnectionStringBuilder that carry a CandidateValueAttribute
  /// offer its comma-separated values as a drop-down in the property grid.
  /// </summary>
  public class ElasticsearchConnectionStringBuilderConverter : TypeConverter {
    public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destType) {
      return true;
    }

    public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }

    public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destType) {
      // The settings are strings; anything else comes back as null.
      return value as String;
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value) {
      return value as String;
    }

    public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attr != null) {
        // Split as written, without trimming.
        return new StandardValuesCollection(attr.Value.Split(','));
      }
      return base.GetStandardValues(context);
    }
  }
}
