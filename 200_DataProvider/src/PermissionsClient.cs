/*
 * Sends GetPermissionCollection requests for a named object and object type to the permissions
 * service, using the SOAP request helpers of its base class.
 */
namespace DataProvider {
    internal class PermissionsClient: SharePointClient {
        public PermissionsClient(object log) : this(log, null) {}

        private IIndexLog indexLog = null;

        /// <summary>
        /// Keeps the log only when it is an IIndexLog, then runs the base Initialize, since this
        /// class declares none of its own.
        /// </summary>
        public PermissionsClient(object log, object parent) : base(parent) {
            bool notLog = !(log is IIndexLog);

            if (!notLog) {
                indexLog = (IIndexLog)log;
            }

            base.Initialize();
        }

        public void GetPermissions(string objectName, string objectType) {
            TextBuilder3 responsePath = new TextBuilder3();

            this.ReloadCredentials();
            this.BuildSoapEnvelope("GetPermissionCollection", "directory/", responsePath);
            this.SendNormalized("objectName", objectName);
            this.SendNormalized("objectType", objectType);
            this.SendRequestWithHeaders(this.PermissionsServicePath.GetText(), responsePath.GetText() + "/GetPermissionCollection/Permissions/*/");
        }

        /// <summary>
        /// Handles no keys itself; every setting is passed to the base class unchanged.
        /// </summary>
        protected internal override string ReadConfigValue(KeyValueSetting setting) {
            string result = base.ReadConfigValue(setting);

            return result;
        }
    }
}
