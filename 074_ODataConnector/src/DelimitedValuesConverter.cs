/*
 * Supplies a property-grid converter that passes string values through unchanged and offers a
 * drop-down list of choices. The choices come from the ValueListAttribute on the property being
 * edited, whose comma-separated text is split into standard values. When the property has no such
 * attribute, the base converter's answer is used.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ODataConnector
{
    #region Custom Editors
    internal class DelimitedValuesConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        /// <summary>
        /// Both directions use 'as string'. A string comes back unchanged, and any other object,
        /// including null, yields null. Culture and destinationType play no part.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object converted = value as string;
            return converted;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object result;
            object converted = value as string;
            result = converted;
            return result;
        }

        /// <summary>
        /// Returning true makes the grid show a drop-down filled from GetStandardValues.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Reads the attribute from the property descriptor the grid passes in. For this
            // attribute type, which has no default instance, the indexer yields null when the
            // property carries none, and that selects the base branch below.
            ValueListAttribute attribute = (ValueListAttribute)context.PropertyDescriptor.Attributes[typeof(ValueListAttribute)];
            string values;
            System.ComponentModel.TypeConverter.StandardValuesCollection result;
            bool missing = attribute == null;
            if (!missing)
            {
                values = attribute.GetValue();
                string list = values;
                char[] separators = new char[1];
                separators[0] = ',';
                // Example: the text 'Json,Xml' yields the two entries Json and Xml. Spaces next to
                // a comma stay part of the entries.
                result = new System.ComponentModel.TypeConverter.StandardValuesCollection(list.Split(separators));
            }
            else
            {
                result = base.GetStandardValues(context);
            }
            return result;
        }
    }
    #endregion
}
