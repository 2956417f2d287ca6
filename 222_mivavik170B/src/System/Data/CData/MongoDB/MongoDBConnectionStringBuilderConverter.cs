namespace System.Data.CData.MongoDB {
  using System.Windows.Forms;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data.Common;
  using System.Data.CData.MongoDB;
  using System.Drawing.Design;

  /// <summary>
  /// Provides a drop-down list of candidate values for connection string properties.
  /// </summary>
  internal class MongoDBConnectionStringBuilderConverter : TypeConverter {
    /// <summary>
    /// Gets a collection of standard values for the data type this type converter is designed for.
    /// </summary>
    /// <param name="context">Provides the context in which the GetStandardValues will take place.</param>
    /// <returns>A collection of type StandardValueCollection.</returns>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {

      if(context == null)
        throw new ArgumentNullException("context");

      // Boolean properties always get the two values true and false, whatever attributes they
      // carry.
      if (context.PropertyDescriptor.PropertyType == typeof(System.Boolean)) {
        ArrayList values = new ArrayList();
        values.Add(true);
        values.Add(false);
        return new StandardValuesCollection(values);
      }

      if (context.PropertyDescriptor.PropertyType == typeof(System.String)) {
        ArrayList values = new ArrayList();
        // Wizard entries are listed first, followed by CandidateValue entries. Duplicates are not
        // removed.
        if (context.PropertyDescriptor.Attributes[typeof(WizardConfigurationAttribute)] != null) {
          values.AddRange(((WizardConfigurationAttribute)context.PropertyDescriptor.Attributes[typeof(WizardConfigurationAttribute)]).WizardConfigurations);
        }
        if (context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)] != null) {
          values.AddRange(((CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)]).CandidateValues);
        }
        return new StandardValuesCollection(values);
      }
      else {
        // Any property type other than Boolean or String gets an empty list.
        return new StandardValuesCollection(new ArrayList());
      }
    }

    /// <summary>
    /// Gets a value indicating whether the list of standard values returned from GetStandardValues is an exclusive list.
    /// </summary>
    /// <param name="context">Provides the context in which the GetStandardValuesExclusive will take place.</param>
    /// <returns>True if the collection returned from GetStandardValues is an exhaustive list of possible values; 
    /// false if other values are possible.</returns>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
      // The list is never exclusive, so the grid also accepts values typed in that are not in the
      // drop-down.
      return false;
    }

    /// <summary>
    /// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
    /// </summary>
    /// <param name="context">Provides the context in which the GetStandardValuesSupported will take place.</param>
    /// <returns>False for the connection string builder type itself; otherwise true.</returns>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      // This returns false only for a property whose type is the builder itself, so the builder
      // does not offer a value list for itself.
      if (context.PropertyDescriptor.PropertyType == typeof(MongoDBConnectionStringBuilder)) {
        return false;
      }
      else {
        return true;

      }
    }
  }
}
