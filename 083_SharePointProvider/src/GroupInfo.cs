/*
 * Holds one SharePoint group's details; strings start empty and OwnerType starts at -1 until a
 * group row sets them.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal sealed class GroupInfo 
	{
		
		public string DefaultLogin = "";
		
		public string Description = "";
		
		public string Id = "";
		
		public string Name = "";
		
		public string OwnerLogin = "";
		
		public int OwnerType = -1;
	}
}
