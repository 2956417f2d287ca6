/*
 * Design-time helpers for editing properties in a PropertyGrid: a converter that offers a comma
 * list of choices, a converter that orders nested properties by a fixed name list, and modal file
 * and folder pickers. StandardValuesAttribute feeds StandardValuesConverter its list;
 * PropertyMarkerAttribute carries no data and serves only as a tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace djo160V
{
	/// <summary>
	/// Treats every value as a string in both directions and offers a drop-down list taken from the
	/// property's StandardValuesAttribute.
	/// </summary>
	internal class StandardValuesConverter : System.ComponentModel.TypeConverter
	{
		public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return true;
		}
		
		public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}
		
		public override System.Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, System.Object value, Type destinationType)
		{
			// A non-string value becomes null here, since the "as" cast yields null instead of
			// throwing.
			System.Object result=value as System.String;
			
			return result;
		}
		
		public override System.Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, System.Object value)
		{
			System.Object result=value as System.String;
			
			return result;
		}
		
		public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Needs a context with a PropertyDescriptor; the attribute is looked up by its type on
			// that property.
			StandardValuesAttribute attribute=(StandardValuesAttribute)(context.PropertyDescriptor.Attributes[typeof(StandardValuesAttribute)]);
			System.String values;
			System.ComponentModel.TypeConverter.StandardValuesCollection result;
			
			if((attribute!=null))
			{
				values=attribute.Values;
				// The list is split on commas with no trimming, so "a,b, c" yields "a", "b" and "
				// c" with its leading space.
				result=new System.ComponentModel.TypeConverter.StandardValuesCollection(values.Split(','));
			}
			else
			{
				result=base.GetStandardValues(context);
			}
			
			return result;
		}
	}
	
	/// <summary>
	/// Expands a nested object in the grid and shows its properties in a fixed order unless the
	/// grid is sorted alphabetically.
	/// </summary>
	internal class PropertyOrderConverter : System.ComponentModel.ExpandableObjectConverter
	{
		public override Boolean GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, System.Object value, System.Attribute[] attributes)
		{
			PropertyDescriptorCollection properties=TypeDescriptor.GetProperties(value,attributes);

			Control editorControl=context.GetService(typeof(IWindowsFormsEditorService)) as Control;
			
			PropertyDescriptorCollection result;
			
			// The editor service is cast to Control to find the hosting PropertyGrid; if it is
			// absent or not inside a grid, the fixed order applies.
			if((editorControl!=null)&&(editorControl.Parent is PropertyGrid)&&((PropertyGrid)(editorControl.Parent)).PropertySort==PropertySort.Alphabetical)
			{
				return properties;
			}
			
			// Sorting with a name array puts the listed properties first in this order; any
			// property not named follows, sorted by name, and names with no matching property are
			// skipped.
			result=properties.Sort(new System.String[]{"AutoCache","CacheConnection","CacheLocation","CacheMetadata","CacheProvider","Offline","QueryCache","AuthScheme","Password","URI",
			                         "User","FirewallPassword","FirewallPort","FirewallServer","FirewallType","FirewallUser","Logfile","MaxLogFileSize",
			                         "Verbosity","IncludeDualTable","LimitKeySize","MapToInt","MapToLongVarchar","MapToWVarchar","MaximumColumnSize",
			                         "Other","PseudoColumns","Readonly","RTK","SSLServerCert","Timeout","UpperCaseIdentifiers",
			                         "CallbackURL","OAuthClientId","OAuthClientSecret","ProxyAuthScheme","ProxyAutoDetect","ProxyPassword","ProxyPort",
			                         "ProxyServer","ProxySSLType","ProxyUser","Location","Tables"});				
			
			return result;
		}
	}
	
	/// <summary>
	/// Modal editor that lets the user pick a file path for a string property.
	/// </summary>
	internal class FilePathEditor : System.Drawing.Design.UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		
		public override System.Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, System.Object value)
		{
			OpenFileDialog dialog=new OpenFileDialog();
			// Allows choosing a file that does not exist yet.
			dialog.CheckFileExists=false;
			DialogResult dialogResult=dialog.ShowDialog();
			
			System.Object result;
			
			if((dialogResult==DialogResult.OK))
			{
				result=dialog.FileName;
			}
			else
			{
				// Cancelling keeps the current value unchanged.
				result=value;
			}
			
			return result;
		}
	}
	
	/// <summary>
	/// Modal editor that fills a string property with a folder chosen in a browse dialog;
	/// cancelling keeps the old value.
	/// </summary>
	internal class FolderPathEditor : System.Drawing.Design.UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		
		public override System.Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, System.Object value)
		{
			FolderBrowserDialog dialog=new FolderBrowserDialog();
			DialogResult dialogResult=dialog.ShowDialog();
			
			System.Object result;
			
			if((dialogResult==DialogResult.OK))
			{
				result=dialog.SelectedPath;
			}
			else
			{
				result=value;
			}
			
			return result;
		}
	}
	
	/// <summary>
	/// Carries the comma-separated list of allowed values read by StandardValuesConverter; one per
	/// property and not inherited by overrides.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	sealed internal class StandardValuesAttribute : Attribute
	{
		private System.String m_values;
		
		public System.String Values
		{
			get
			{
				return this.m_values;
			}
		}
		
		public StandardValuesAttribute(System.String values)
		{
			m_values=values;
		}
	}
	
	/// <summary>
	/// Tag attribute with no data; one per property, not inherited.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	sealed internal class PropertyMarkerAttribute : Attribute
	{
		public PropertyMarkerAttribute()
		{}
	}
}
