/*
 * Holds one role's details; strings start empty, IsHidden starts false and Permissions starts at
 * -1 until a role row sets them.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal sealed class RoleInfo 
	{
		
		public bool IsHidden = false;
		
		public string Description = "";
		
		public string Id = "";
		
		public string Name = "";
		
		public string RoleType = "";
		
		public long Permissions = -1L;
	}
}
