/*
 * Holds one role from the role listing; Permissions stays -1 and IsHidden false until Jty's Q
 * callback sets them.
 */
namespace rso150C
{
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	internal sealed class RoleInfo
	{
		public bool IsHidden = false;

		public string Description = "";

		public string Id = "";

		public string Name = "";

		public string RoleType = "";
		
		public long Permissions = -1L;
		
		public RoleInfo()
		{
		}
	}
}
