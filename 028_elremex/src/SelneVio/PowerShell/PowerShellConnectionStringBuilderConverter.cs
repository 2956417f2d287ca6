using System;
using System.ComponentModel;
using System.Globalization;

namespace SelneVio.PowerShell
{
  /// <summary>
  /// Type converter for connection settings that are plain strings, offering a drop-down of fixed
  /// choices when the property carries a CandidateValueAttribute.
  /// </summary>
  public class PowerShellConnectionStringBuilderConverter : TypeConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
      return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    {
      return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      // Any non-string value becomes null, since the cast uses "as".
      return value as string;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      return value as string;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // The property being edited is read from the context; a property without
      // CandidateValueAttribute falls back to the base list.
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attr != null)
      {
        // Split as is, so "None,SSH" gives "None" and "SSH".
        return new StandardValuesCollection(attr.Value.Split(','));
      }
      else
      {
        return base.GetStandardValues(context);
      }
    }
  }
}
