/*
 * Design-time property-grid support for a connection-string builder. A string-only type converter
 * offers a dropdown of values read from a property's CandidateValueAttribute. An expandable
 * converter returns the builder's sub-properties in a fixed order unless the grid is sorted
 * alphabetically. Two modal editors fill a property from a file or folder picker. The pieces are
 * linked only through the component model: the grid reads attributes from property descriptors and
 * calls these converters and editors.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using SelneVio;

namespace SelneVio.QuickBooks
{
	public class QuickBooksConnectionStringBuilderConverter : TypeConverter
	{
		// Methods
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			// Reports every type as convertible, yet the conversions below only pass strings
			// through.
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
		{
			return true;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			// Returns the value only when it is already a string; any other value, such as an int
			// 5, becomes null whatever destType is.
			return (value as string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return (value as string);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Looks up the candidate list on the property being edited; context and its
			// PropertyDescriptor are dereferenced directly.
			var stringValue = (CandidateValueAttribute) context.PropertyDescriptor.Attributes[typeof (CandidateValueAttribute)];
			if (stringValue != null)
			{
				string strValue = stringValue.Value;
				char[] chrCom = new char[]{','};
				// Splits on commas without trimming, so "A,B,C" yields three entries, and "A, B"
				// yields "A" and " B" with a leading space.
				return new StandardValuesCollection(strValue.Split(chrCom));
			}
			// Properties without the attribute fall back to the base behaviour.
			return base.GetStandardValues(context);
		}
	}

	public class QuickBooksConnectionStringBuilderPropertySorter : ExpandableObjectConverter
	{
		// Methods
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
			// The editor service is cast to Control to reach its parent grid; if it is not a
			// control, or the parent is not a PropertyGrid, the fixed order below is used.
			var control = context.GetService(typeof (IWindowsFormsEditorService)) as Control;
			if ((control != null) && (control.Parent is PropertyGrid))
			{
				if (((PropertyGrid) control.Parent).PropertySort == PropertySort.Alphabetical)
				{
					return properties;
				}
			}
			// Listed names come first in this order, and properties not named here follow them.
			return properties.Sort(new[]{"ConnectDirectly", "DelayAfterClose", "IncludeLineItems", "IncludeLinkedTxns", "QBXMLVersion", "SSLAcceptServerCert", "Timeout", "UseRDS", "CustomFieldMode", "Other", "Pagesize", "Readonly", "SSLServerCert", "SupportEnhancedSQL", "CompanyFile", "ApplicationName", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "Offline", "QueryCache", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "Logfile", "MaxLogFileSize", "Verbosity", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "User", "Password", "URL", "Location", "Tables"});
		}
	}

	public class FileSelector : UITypeEditor
	{
		// Methods
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var objDialog = new OpenFileDialog();
			// Allows a name for a file that does not exist yet to be chosen.
			objDialog.CheckFileExists = false;

			DialogResult discardedValue1 = objDialog.ShowDialog();
			if (discardedValue1 == DialogResult.OK)
			{
				return objDialog.FileName;
			}
			// Cancelling the dialog keeps the previous value.
			return value;
		}
	}

	public class FolderSelector : UITypeEditor
	{
		// Methods
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var objDialog = new FolderBrowserDialog();

			DialogResult discardedValue1 = objDialog.ShowDialog();
			if (discardedValue1 == DialogResult.OK)
			{
				return objDialog.SelectedPath;
			}
			// Cancelling leaves the existing path unchanged.
			return value;
		}
	}

	/// <summary>
	/// Value holds the comma-separated list that GetStandardValues turns into dropdown entries.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class CandidateValueAttribute : Attribute
	{
		// Fields
		private string _value;

		// Properties
		public string Value
		{
			get
			{
				return _value;
			}
		}

		public CandidateValueAttribute(string value)
		{
			_value = value;
		}
	}

	/// <summary>
	/// NamedInt is set with named-argument syntax in the attribute usage.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class MyBrowsableAttribute : Attribute
	{
		// Methods
		public MyBrowsableAttribute()
		{
		}

		// Properties
		public int NamedInt { get; set; }
	}
}
