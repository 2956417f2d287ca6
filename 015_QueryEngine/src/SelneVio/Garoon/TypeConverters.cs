/*
 * Provides design-time support for editing connection settings in a PropertyGrid. A string
 * converter offers drop-down choices read from a CandidateValueAttribute on the property. An
 * expandable converter lists child properties in a fixed order unless the grid is sorted
 * alphabetically. Two modal editors fill a property with a file path or a folder path picked in a
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;
using System.Reflection;
using System.Web.UI.Design;
using System.Drawing.Design;

namespace SelneVio.Garoon
{
    /// <summary>
    /// Passes strings through unchanged in both directions, and supplies standard values for the
    /// property grid's drop-down.
    /// </summary>
    public class GaroonConnectionStringBuilderConverter : TypeConverter
    {
    	public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    	{
            return true;
    	}

    	public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    	{
            return true;
    	}

    	/// <summary>
    	/// The "as" cast gives null for any value that is not a string.
    	/// </summary>
    	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    	{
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

        /// <summary>
        /// Drop-down entries come from the property's CandidateValueAttribute.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var attribute = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
            if (attribute != null)
            {
                var list = attribute.Value;
                // Splitting on commas without trimming means "Basic,Digest" gives two entries,
                // while "Basic, Digest" gives "Basic" and " Digest" with a leading space.
                return new StandardValuesCollection(list.Split(','));
            }
            else
            {
                // With no attribute, the base TypeConverter implementation returns null, so no
                // drop-down list is shown.
                return base.GetStandardValues(context);
            }
        }
    }

    /// <summary>
    /// Orders a nested object's properties when it is expanded in the grid.
    /// </summary>
    public class GaroonConnectionStringBuilderPropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);

            // The alphabetical check runs only when the editor service object is a Control whose
            // parent is a PropertyGrid; in every other case the fixed order below is used.
            Control ctl = context.GetService(typeof(IWindowsFormsEditorService)) as Control;
            if (ctl != null && ctl.Parent is PropertyGrid)
            {
                if (((PropertyGrid)ctl.Parent).PropertySort == PropertySort.Alphabetical)
                    return pdc;
            }

            // Names in this array come first, in array order. Properties not named here follow,
            // sorted alphabetically. Names with no matching property have no effect.
            return pdc.Sort(new string[]{"URL","BasicAuthUser","User","BasicAuthPassword","Password","SSLClientCert","SSLClientCertType","SSLClientCertPassword","SSLClientCertSubject","AutoCache","CacheConnection","CacheLocation","CacheMetadata","CacheProvider","CacheTolerance","Offline","FirewallType","FirewallServer","FirewallUser","FirewallPassword","FirewallPort","Logfile","MaxLogFileCount","MaxLogFileSize","Verbosity","MaxRows","Other","Readonly","SSLServerCert","SupportEnhancedSQL","Timeout","UseClientSidePaging","Pagesize","ProxyAutoDetect","ProxyServer","ProxyAuthScheme","ProxyUser","ProxyPassword","ProxyPort","ProxySSLType","ProxyExceptions","Location","Tables","Views"});
        }
    }

    public class FileSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// If the user cancels the dialog, the incoming value is returned unchanged, so the
        /// property keeps its old path.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // Lets the user choose a path to a file that does not exist yet.
            ofd.CheckFileExists = false;
            DialogResult dr = ofd.ShowDialog();
            if (dr == DialogResult.OK)
            {
                value = ofd.FileName;
            }
            return value;
        }
    }

    public class FolderSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// If the user cancels the dialog, the incoming value is returned unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            DialogResult dr = fbd.ShowDialog();
            if (dr == DialogResult.OK)
            {
                value = fbd.SelectedPath;
            }
            return value;
        }
    }
    
    /// <summary>
    /// Holds a comma-separated list of candidate values, which
    /// GaroonConnectionStringBuilderConverter splits into drop-down entries.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class CandidateValueAttribute : Attribute
    {
    	private readonly string _value;
    	public string Value { get { return _value; } }
    	
    	public CandidateValueAttribute(string value)
    	{
    		_value = value;
    	}
    }

    /// <summary>
    /// Carries one integer, set as a named argument, for example [MyBrowsable(NamedInt = 1)].
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class MyBrowsableAttribute : Attribute
    {
    	public MyBrowsableAttribute()
    	{
    		
    	}
    	
    	private int namedInt;
    	public int NamedInt 
    	{
    		get
    		{
    			return namedInt;
    		}
    		set
    		{
    			namedInt = value;
    		}
    	}
    }
}
