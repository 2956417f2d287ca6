/*
 * Each of the three guards throws MetadataException with the text "A value must be specified for
 * [name]", using the name it was given. RequireSetting tests a ConverterContext entry and
 * RequireElement an XmlNodeBuilder entry with StringUtil.xf, and each throws when xf returns true;
 * RequireCount throws when cv yields 0.
 */
using System.Data;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Web.UI;
using System.Web;

namespace DataProviderCore 
 
{ 	internal class RequiredSettings
	{
		public static void RequireElement(string b, XmlNodeBuilder p0)
		{
			bool d = !(StringUtil.xf(p0.cM(b)));
			if (!(d)) 
			{
				throw new MetadataException("CoreException", "A value must be specified for [" + b + "]");
			}
		}
		public static void RequireSetting(string b, ConverterContext p0)
		{
			bool d = !(StringUtil.xf(p0.KK(b)));
			if (!(d)) 
			{
				throw new MetadataException("CoreException", "A value must be specified for [" + b + "]");
			}
		}
		public static void RequireCount(string b, XmlNodeBuilder p0)
		{
			bool d = !(p0.cv(b) == 0);
			if (!(d)) 
			{
				throw new MetadataException("CoreException", "A value must be specified for [" + b + "]");
			}
		}
	}
}
