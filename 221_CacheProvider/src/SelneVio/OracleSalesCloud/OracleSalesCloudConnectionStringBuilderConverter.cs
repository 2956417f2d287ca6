/*
 * Design-time support for editing a connection-string builder in a Windows Forms PropertyGrid. A
 * property tagged with CandidateValueAttribute gets a drop-down from
 * OracleSalesCloudConnectionStringBuilderConverter, whose entries come from splitting that
 * attribute's text on commas. The property sorter puts the properties in a fixed order unless the
 * grid is in alphabetical mode. FileSelector and FolderSelector open modal dialogs, return the
 * chosen path and keep the old value on cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelneVio.OracleSalesCloud {
  #region OracleSalesCloudConnectionStringBuilderConverter
  public class OracleSalesCloudConnectionStringBuilderConverter : TypeConverter {
    /// <summary>
    /// Accepts every destination type, but the conversion itself only passes strings through.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
      // A value that is not a string converts to null, because the as cast yields null instead of
      // throwing.
      return (value as string);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
      return (value as string);
    }

    /// <summary>
    /// Returning true makes the grid show a drop-down. The base exclusivity check stays false, so
    /// the user can still type values that are not in the list.
    /// </summary>
    public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context) {
      // Needs a context with a PropertyDescriptor, which the grid supplies; a null context throws
      // here.
      CandidateValueAttribute att = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (att != null) {
        string v = att.Value;
        // Splitting keeps spaces, so "A, B" yields "A" and " B", and an empty string yields one
        // empty entry.
        return new StandardValuesCollection(v.Split(new char[] { ',' }));
      }
      else {
        // Properties without the attribute fall back to the base answer.
        return base.GetStandardValues(context);
      }
    }
  }
  #endregion

  #region OracleSalesCloudConnectionStringBuilderPropertySorter
  public class OracleSalesCloudConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection orig = TypeDescriptor.GetProperties(value, attributes);

      //determine if we're setting the sort list
      Control ctl = context.GetService(typeof(IWindowsFormsEditorService)) as Control;
      // The editor service is cast to Control to reach its parent. If the cast fails, or the
      // parent is not a PropertyGrid, the fixed order below is used.
      if ((ctl != null) && (ctl.Parent is PropertyGrid)) {
        // Alphabetical mode returns the descriptors unsorted and lets the grid order them by name.
        if (((PropertyGrid)ctl.Parent).PropertySort == PropertySort.Alphabetical) {
          return orig;
        }
      }

      // Listed names come first in this order. Sort drops no property, and a name with no matching
      // property is skipped.
      return orig.Sort(new string[] {
        "HostURL",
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
        "Other", 
        "Readonly",
        "SSLServerCert",
        "SupportEnhancedSQL",
        "Timeout",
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
    }
  }
  #endregion

  #region FileSelector
  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      OpenFileDialog dialog = new OpenFileDialog();
      // Turned off so the user can name a file that does not exist yet, such as a new log file.
      dialog.CheckFileExists = false;
      DialogResult result = dialog.ShowDialog();
      if (result == DialogResult.OK) {
        return dialog.FileName;
      }
      else {
        // Cancelling or closing the dialog keeps the previous value unchanged.
        return value;
      }
    }
  }
  #endregion

  #region FolderSelector
  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      FolderBrowserDialog folder = new FolderBrowserDialog();
      DialogResult result = folder.ShowDialog();
      if (result == DialogResult.OK) {
        return folder.SelectedPath;
      }
      else {
        return value;
      }
    }
  }
  #endregion

  #region CandidateValueAttribute
  /// <summary>
  /// Holds a comma-separated list of candidates that GetStandardValues splits into drop-down
  /// entries. Each property can carry at most one.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    private string _value;
    public string Value {
      get { return _value; }
    }
    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }
  #endregion

  #region MyBrowsableAttribute
  /// <summary>
  /// NamedInt can be set only as a named argument, for example [MyBrowsable(NamedInt = 2)].
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : System.Attribute {
    public MyBrowsableAttribute() { }

    private int namedInt;
    public int NamedInt {
      get { return namedInt; }
      set { this.namedInt = value; }
    }
  }
  #endregion

}
