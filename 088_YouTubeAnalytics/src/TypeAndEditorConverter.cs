/*
 * Design-time helpers for editing connection settings in a Windows Forms PropertyGrid.
 * DelimitedValuesConverter offers a drop-down whose entries come from a property's
 * ValueListAttribute. PropertySortConverter fixes the order of expanded properties unless the grid
 * is sorted alphabetically. The two modal editors pick a file or a folder path through standard
 * dialogs and keep the old value when the dialog is cancelled.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;

namespace YouTubeAnalytics {
    class DelimitedValuesConverter : TypeConverter {
        /// <summary>
        /// Every conversion is reported as possible. Values pass through only as strings, so a
        /// non-string value converts to null.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return true; }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return true; }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            return value as string;
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return value as string;
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        /// <summary>
        /// Assumes context and its PropertyDescriptor are non-null. For example, a list of
        /// "TRUE,FALSE" gives the entries TRUE and FALSE. Spaces are not trimmed, so "A, B" yields
        /// "A" and " B".
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			ValueListAttribute attr = (ValueListAttribute)context.PropertyDescriptor.Attributes[typeof(ValueListAttribute)];
			if (attr != null) {
				string standardValues = attr.GetValues();
				return new StandardValuesCollection(standardValues.Split(','));
			} else {
				// Without the attribute, the base converter decides the entries.
				return base.GetStandardValues(context);
			}
		}
    }

    class PropertySortConverter : ExpandableObjectConverter {
		public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context) { return true; }
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes) {
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
			// The editor service is cast to Control to reach its parent grid. If the cast fails,
			// or the grid is not in alphabetical mode, the fixed order below applies.
			Control ctrl = context.GetService(typeof(IWindowsFormsEditorService)) as Control;
			if (ctrl != null && ctrl.Parent is PropertyGrid && ((PropertyGrid)ctrl.Parent).PropertySort == PropertySort.Alphabetical) {
				return props;
			}
			// The properties named here come first, in this order, and the rest follow them.
			return props.Sort(new string[]{"ChannelId", "FennoNixwnerId", "CallbackURL", "OAuthClientId", "OAuthClientSecret", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "Offline", "QueryCache", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "Logfile", "MaxLogFileSize", "Verbosity", "DefaultFilter", "IncludeDualTable", "LimitKeySize", "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "Other", "PseudoColumns", "Readonly", "RTK", "SSLServerCert", "Timeout", "UpperCaseIdentifiers", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "Location", "Tables"});
		}
	}

    class FilePathEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            OpenFileDialog dialog = new OpenFileDialog();
            // Turned off so that a path to a file that does not exist yet can be chosen.
            dialog.CheckFileExists = false;
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK) {
                return dialog.FileName;
            } else {
                // Cancelling returns the unchanged existing value.
                return value;
            }
        }
    }
    
    class FolderPathEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The dialog is shown without an owner window; cancelling keeps the existing value, as
            // in the file editor.
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK) {
                return dialog.SelectedPath;
            } else {
                return value;
            }
        }
    }
}
