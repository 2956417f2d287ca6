namespace System.Data.CData.MongoDB {
  using System;
  using System.ComponentModel;
  using System.Globalization;

  /// <summary>
  /// Provides a type converter to convert MongoDBConnectionStringBuilderPropertySorter expandable object to and from various other representations.
  /// </summary>
  class MongoDBConnectionStringBuilderPropertySorter : ExpandableObjectConverter {

    /// <summary>
    /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext object that provides a format context.</param>
    /// <param name="sourceType">A Type object that represents the type of the source object that is being evaluated for conversion.</param>
    /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
      // Accepting strings lets the grid take a whole connection string typed into the top-level
      // builder entry.
      if (sourceType == typeof(string)) {
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Converts the given value to the type of this converter, using the specified context and culture information.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext object that provides a format context.</param>
    /// <param name="culture">The CultureInfo to use as the current culture.</param>
    /// <param name="value">The object to convert.</param>
    /// <returns>An object that represents the converted value.</returns>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
      string s = value as string;
      if (s != null && context != null && context.PropertyDescriptor != null) {
        // The typed builder is needed: its ConnectionString hides the base one and parses the string.
        MongoDBConnectionStringBuilder builder =
          context.PropertyDescriptor.GetValue(context.Instance) as MongoDBConnectionStringBuilder;
        if (builder != null) {
          builder.ConnectionString = s;
          return builder;
        }
      }
      return base.ConvertFrom(context, culture, value);
    }
  }

}
