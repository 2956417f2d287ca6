/*
 * Looks up permissions for a named object of a given type in one request. It follows the same base
 * steps as the directory calls but hands dwp's text to d, and it adds no settings of its own.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal class PermissionService : ServiceBase {
      public PermissionService(object host) : this(host, null) {
      }
    
      /// <summary>
      /// Only a PermissionHost is kept; anything else, null included, leaves permissionHost null.
      /// </summary>
      public PermissionService(object host, object options) : base(options) {
         bool notHost = !(host is PermissionHost);
         if (!notHost) {
            this.permissionHost = (PermissionHost)host;
         }
         this.Reset();
         return;
      }
    
      public void GetPermissions(string objectName, string objectType) {
         TextBuilder path = new TextBuilder();
         this.t();
         this.G("GetPermissionCollection", "directory/", path);
         this.f("objectName", objectName);
         this.f("objectType", objectType);
         this.d(this.dwp.t(), path.t() + "/GetPermissionCollection/Permissions/*/");
         return;
      }
    
      protected internal override string ResolveValue(SettingRequest request) {
         string result = base.ResolveValue(request);
         return result;
      }
      
      private PermissionHost permissionHost = null;
   }

}
