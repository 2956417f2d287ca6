using System.Security.Cryptography.X509Certificates;

namespace App.Failures
{
	internal class ListPermissionsClient : SoapClientBase
	{
		public ListPermissionsClient(object oSite) : this(oSite, null){}

		private SiteContext site = null;

		public ListPermissionsClient(object oSite, object oOwner) : base(oOwner)
		{
			// Any other argument type, or null, leaves site null without an error.
			if (oSite is SiteContext)
			{
				site = (SiteContext)oSite;
			}
			
			base.ResetState();
		}

		public void GetPermissionCollection(string sName, string sObjectType)
		{
			TextBuffer2 cComposition = new TextBuffer2();
			TextBuffer2 cComposition2 = new TextBuffer2();
			TextBuffer2 cComposition4 = new TextBuffer2();
			TextBuffer2 cColumn = new TextBuffer2();
			int nCount = 0;
			bool bInherited = false;
			bool bHasuniqueListPermissions = false;
			
			// Each request method in these clients opens with this call before composing.
			base.j();
			e("GetPermissionCollection", "directory/", cComposition);
			//'Send the members to the composition
			e("objectName", sName);
			e("objectType", sObjectType);

			//'parse the result set
			b(got.b(), cComposition.b() + "/GetPermissionCollection/Permissions/*/");
		}
        #region Cast Inherited methods

		protected internal override string ReadOption(OptionReader oOption)
		{
			// No options of its own, so every name reaches the base class.
			return (base.ReadOption(oOption));
		}
		#endregion
	}
}
