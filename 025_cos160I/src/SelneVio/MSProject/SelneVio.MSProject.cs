/*
 * Supplies design-time editing support for a connection-string builder shown in a Windows Forms
 * PropertyGrid. CandidateValueAttribute holds a comma-separated list of allowed values, and
 * MSProjectConnectionStringBuilderConverter reads it from the edited property to offer a drop-down
 * while passing strings through unchanged. MSProjectConnectionStringBuilderPropertySorter presents
 * the builder's properties in a fixed order unless the grid is in alphabetical mode. FileSelector
 * and FolderSelector open modal dialogs to pick a path and keep the old value when the dialog is
 * cancelled.
 */
namespace SelneVio.MSProject {
  using System;
  using System.ComponentModel;
  
  using System.Xml.Serialization;
  
  
  using System.Windows.Forms.Design;
  using System.Windows.Forms;
  
  
  /// <summary>
  /// Allowed once per property and not inherited; its Value is a comma-separated list that the
  /// converter's GetStandardValues splits into drop-down entries.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    
    private string _value;
    
    public string Value {
      get {
        return _value;
      }
    }
    
    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }
  
  /// <summary>
  /// Carries one integer, set as a named argument such as [MyBrowsable(NamedInt = 1)]; the shown
  /// code does not read it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    
    private int namedInt;
    
    public MyBrowsableAttribute() {
    }
    
    // Properties for named parameter(s)
    public int NamedInt {
      get {
        return namedInt;
      }
      set {
        namedInt = value;
      }
    }
  }
  
  /// <summary>
  /// Treats property values as plain strings and, where the property carries
  /// CandidateValueAttribute, offers that attribute's list as standard values.
  /// </summary>
  public class MSProjectConnectionStringBuilderConverter : TypeConverter {
    
    /// <summary>
    /// Overrides
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      // Returns true for every destination type, so whether a conversion yields anything is
      // decided only by ConvertTo.
      return true;
    }
    
    /// <summary>
    /// Overrides
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }
    
    /// <summary>
    /// Overrides
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
      // An as-cast: a string passes through unchanged, while any other value, such as the integer
      // 5, becomes null; culture is not consulted.
      return ((value as string));
    }
    
    /// <summary>
    /// Overrides
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
      // Same rule as ConvertTo: strings pass through and non-strings come back as null.
      return ((value as string));
    }
    
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }
    
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      // Looks up the attribute on the property being edited, so context and its PropertyDescriptor
      // must be non-null here.
      CandidateValueAttribute attr = ((CandidateValueAttribute)(context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)]));
      
      if ((attr != null)) {
        string s = attr.Value;
        char[] separator = new char[1];
        separator[0] = ',';
        // Split keeps spaces and empty items, so a value of "A, B," yields the entries "A", " B"
        // and "".
        return new StandardValuesCollection(s.Split(separator));
      }
      
      // With no CandidateValueAttribute on the property, the base TypeConverter result is
      // returned, which supplies no list.
      return base.GetStandardValues(context);
    }
  }
  
  /// <summary>
  /// Lets the builder expand in the grid and controls the order of its child properties.
  /// </summary>
  public class MSProjectConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }
    
    
    // Sort properties
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection unsortedCollection = TypeDescriptor.GetProperties(value, attributes);
      // The editor service is cast to Control; if it is absent or not a Control the cast gives
      // null, and the fixed order below is used.
      Control designControl = (context.GetService(typeof(IWindowsFormsEditorService)) as Control);
      // Only when the hosting PropertyGrid is set to alphabetical sorting is the unsorted
      // collection returned, leaving the grid to sort by name itself.
      if (((designControl != null) && (designControl.Parent is PropertyGrid) && (((PropertyGrid)(designControl.Parent)).PropertySort == PropertySort.Alphabetical))) {
        return unsortedCollection;
      }
      // Names listed here appear first, in this order; under PropertyDescriptorCollection.Sort,
      // properties not in the list follow, sorted alphabetically.
      return unsortedCollection.Sort(new string[49] {"Url",
              "User",
              "Password",
              "AuthScheme",
              "AuthCookie",
              "OAuthVersion",
              "OAuthAccessTokenURL",
              "OAuthAuthorizationURL",
              "OAuthRequestTokenURL",
              "OAuthParams",
              "CallbackURL",
              "OAuthClientId",
              "OAuthClientSecret",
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
              "ContinueOnError",
              "CustomHeaders",
              "CustomUrlParams",
              "DataFormat",
              "KerberosSPN",
              "ODataVersion",
              "Other",
              "Readonly",
              "SSLServerCert",
              "Timeout",
              "UseEtags",
              "UseIdUrl",
              "ProxyAuthScheme",
              "ProxyAutoDetect",
              "ProxyPassword",
              "ProxyPort",
              "ProxyServer",
              "ProxySSLType",
              "ProxyUser",
              "Location",
              "Tables"});
    }
  }
  
  public class FileSelector : System.Drawing.Design.UITypeEditor {
    
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // Modal style makes the grid show a button that calls EditValue.
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }
    
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      OpenFileDialog OpenFileDialog = new OpenFileDialog();
      // Turning off the existence check lets the user name a file that does not exist yet.
      OpenFileDialog.CheckFileExists = false;
      System.Windows.Forms.DialogResult dialogResult = OpenFileDialog.ShowDialog();
      if ((dialogResult == System.Windows.Forms.DialogResult.OK)) {
        return OpenFileDialog.FileName;
      }
      else {
        // On Cancel or any other non-OK result, the current value is returned unchanged.
        return value;
      }
    }
  }
  
  public class FolderSelector : System.Drawing.Design.UITypeEditor {
    
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }
    
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // Same pattern as FileSelector, but returns a folder path.
      FolderBrowserDialog FolderSelectDialog = new FolderBrowserDialog();
      System.Windows.Forms.DialogResult dialogResult = FolderSelectDialog.ShowDialog();
      if ((dialogResult == System.Windows.Forms.DialogResult.OK)) {
        return FolderSelectDialog.SelectedPath;
      }
      else {
        // A cancelled dialog keeps the existing value.
        return value;
      }
    }
  }
}
