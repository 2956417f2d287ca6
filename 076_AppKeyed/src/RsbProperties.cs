/*
 * Design-time helpers for showing connection properties in a Windows Forms PropertyGrid. A
 * property carries its allowed choices as one comma-separated string in ValueListAttribute, and
 * DelimitedValuesConverter splits that string into the grid's drop-down list.
 * SortedPropertiesConverter lays expanded properties out in a fixed order unless the grid is
 * sorted alphabetically. The two editors open modal folder or file pickers that return the chosen
 * path.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace App.Keyed {
	/// <summary>
	/// Holds the choices exactly as written; the splitting happens only in
	/// DelimitedValuesConverter.GetStandardValues.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	sealed class ValueListAttribute : Attribute {
		private String values;
		public string GetValueList() {
			return values;
		}
		public ValueListAttribute(String values) {
			this.values = values;
		}
	}

	/// <summary>
	/// Has no data, so only its presence on a property can matter.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	sealed class MarkerAttribute : Attribute {
		public MarkerAttribute() {
		}
	}


	/// <summary>
	/// Shows properties in the fixed order below, so related groups such as the firewall or proxy
	/// settings sit together.
	/// </summary>
	class SortedPropertiesConverter : ExpandableObjectConverter {
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
			return true;
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
		{            
			PropertyDescriptorCollection col = TypeDescriptor.GetProperties(value, attributes);
			// The editor service is used as a Control only to reach its parent. If the service is
			// absent or is not a Control, the custom order is applied.
			Control ctrl = context.GetService(typeof(IWindowsFormsEditorService)) as Control;

			// When the user has chosen alphabetical sorting in the grid, the collection is
			// returned unsorted so that choice is respected.
			if (ctrl != null && ctrl.Parent is PropertyGrid && ((PropertyGrid)ctrl.Parent).PropertySort == PropertySort.Alphabetical)
				return col;

			PropertyDescriptorCollection newCol = col;
			// The listed names come first in this order, and any other properties follow them.
			newCol = newCol.Sort(new String[] { "HostURL",
	"Username",
	"Password",
	"AutoCache",
	"CacheConnection",
	"CacheLocation",
	"CacheMetadata",
	"CacheProvider",
	"Offline",
	"QueryCache",
	"FirewallPassword",
	"FirewallPort",
	"FirewallServer",
	"FirewallType",
	"FirewallUser",
	"Logfile",
	"MaxLogFileSize",
	"Verbosity",
	"IncludeDualTable",
	"LimitKeySize",
	"MapToInt",
	"MapToLongVarchar",
	"MapToWVarchar",
	"MaximumColumnSize",
	"Other",
	"PseudoColumns",
	"Readonly",
	"RTK",
	"SSLServerCert",
	"SupportEnhancedSQL",
	"Timeout",
	"UpperCaseIdentifiers",
	"ProxyAuthScheme",
	"ProxyAutoDetect",
	"ProxyPassword",
	"ProxyPort",
	"ProxyServer",
	"ProxySSLType",
	"ProxyUser",
	"Location",
	"Tables"

              });
			return newCol;
		}

	}
		
	class FolderPathEditor : UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			DialogResult result = dialog.ShowDialog();
			// Only OK replaces the value; cancelling returns the current value unchanged.
			if (result == DialogResult.OK) {
				return dialog.SelectedPath;
			}
			return value;
		}
	}

    class FilePathEditor : UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			OpenFileDialog dialog = new OpenFileDialog();
			// Lets the user name a file that does not exist yet, such as a new log file.
			dialog.CheckFileExists = false;
			DialogResult result = dialog.ShowDialog();
			if (result == DialogResult.OK) {
				return dialog.FileName;
			}
			return value;
		}
	}

	/// <summary>
	/// Treats values as plain strings and offers drop-down choices from ValueListAttribute.
	/// Exclusive standard values are not requested, so the user can still type a value that is not
	/// in the list.
	/// </summary>
	class DelimitedValuesConverter : TypeConverter {
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
			return true;
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
			return true;
		}
		public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destType) {

			// A non-string value becomes null, because the as cast returns null instead of
			// converting.
			return value as String;
		}
		public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value) {

			return value as String;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			// Looks the attribute up on the property being edited through the context, so this
			// needs a context that has a PropertyDescriptor.
			ValueListAttribute attr = (ValueListAttribute)context.PropertyDescriptor.Attributes[typeof(ValueListAttribute)];
			if (attr != null) {
				String values = attr.GetValueList();
				// The split does not trim: "NONE,TUNNEL,SOCKS4,SOCKS5" gives four entries, but "A,
				// B" gives "A" and " B".
				return new StandardValuesCollection(values.Split(new char[] { ',' }));
			}
			else {

				return base.GetStandardValues(context);
			}
		}

	}

}
