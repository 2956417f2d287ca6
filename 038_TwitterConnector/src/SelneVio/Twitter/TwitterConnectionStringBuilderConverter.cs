/*
 * Provides design-time support for a property grid that edits a Twitter connection-string builder.
 * A type converter passes strings through and offers a drop-down of choices taken from a
 * CandidateValueAttribute on the property being edited. An expandable converter orders the
 * builder's properties by a fixed name list unless the hosting grid sorts alphabetically. Two
 * modal editors fill a property with a chosen file path or folder path.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SelneVio.Twitter {
  public class TwitterConnectionStringBuilderConverter : TypeConverter {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
      // Any non-string value becomes null, and destType is ignored even though CanConvertTo
      // accepts every type.
      return value as string;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
      return value as string;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      // AttributeCollection's indexer yields null when the property lacks this attribute, because
      // the attribute defines no static Default, so the null check below decides whether a list is
      // shown.
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];

      if (attr != null) {
        string str = attr.Value;
        // The split does not trim, so "A,B" gives {"A","B"} but "A, B" gives {"A"," B"} with a
        // leading space.
        return new StandardValuesCollection(str.Split(','));
      }
      else {
        // The base TypeConverter returns null here, so the grid shows no drop-down list.
        return base.GetStandardValues(context);
      }
    }
  }

  public class TwitterConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
                                                               Attribute[] attributes) {
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
      
      // Under a PropertyGrid the editor service is a control hosted inside the grid, so its parent
      // identifies the grid and its sort mode.
      System.Windows.Forms.Control ctrl = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      // Sorting also applies when no grid can be found, so only a grid in alphabetical mode keeps
      // its own ordering.
      if (ctrl == null || ctrl.Parent as System.Windows.Forms.PropertyGrid == null || ((System.Windows.Forms.PropertyGrid)ctrl.Parent).PropertySort != System.Windows.Forms.PropertySort.Alphabetical) {
        //Otherwise sort by property name.
        return props.Sort(new string[] 
        {
          "CallbackURL", "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthClientId", "OAuthClientSecret", "AccountId", 
          "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheQueryResult", "Offline", 
          "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "Logfile", "MaxLogFileSize", "Verbosity", 
          "SearchTerms", "MaxRateLimitDelay", "Other", "Readonly", "SSLServerCert", "StreamPageSize", "StreamTimeout", "SupportEnhancedSQL", "Timeout", 
          "ProxyAuthScheme", "ProxyAutoDetect", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", 
          "Location", "Tables", "Views", 
          "Password", "User" 
        });
      }

      // In alphabetical mode the collection is returned in its original order and the grid sorts
      // it.
      return props;
    }
  }

  public class FileSelector : System.Drawing.Design.UITypeEditor {
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
      // With the existence check off, the dialog also accepts a name for a file that does not
      // exist yet.
      dlg.CheckFileExists = false;
      
      System.Windows.Forms.DialogResult result = dlg.ShowDialog();
      if (result == System.Windows.Forms.DialogResult.OK) {
        return dlg.FileName;
      }

      // Cancelling or closing the dialog keeps the current value unchanged.
      return value;
    }
  }

  public class FolderSelector : System.Drawing.Design.UITypeEditor {
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

      System.Windows.Forms.DialogResult result = dlg.ShowDialog();
      if (result == System.Windows.Forms.DialogResult.OK) {
        return dlg.SelectedPath;
      }

      // Any result other than OK leaves the property's current value in place.
      return value;
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    /// <summary>
    /// Holds the comma-separated candidate list that GetStandardValues splits into drop-down
    /// entries.
    /// </summary>
    string _value;

    public string Value {
      get {
        return _value;
      }
    }

    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    public MyBrowsableAttribute() {
    }

    private int namedInt;
    /// <summary>
    /// Settable as a named argument in the attribute's usage; the constructor takes no arguments.
    /// </summary>
    public int NamedInt {
      get {
        return namedInt;
      }
      set {
        namedInt = value;
      }
    }
  }
}
