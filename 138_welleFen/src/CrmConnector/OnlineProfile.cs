/*
 * Supplies connectors for the CRMOnline and CRMOnlineOffice365 deployment types, which
 * DeploymentProfile.Create both map here. Every factory returns a new, non-null instance per call,
 * and ExecuteCrm2011Connector is the session handler. Apart from OnlineTrustAuthenticator as
 * entity counter, the connector types are the same as in Crm2011Profile.
 */
namespace CrmConnector {
    internal sealed class OnlineProfile : DeploymentProfile {
        /// <summary>
        /// Requires _securitydata not flagged by StringUtil.Na plus a passing base expiry check.
        /// The base check is always evaluated, and both must hold.
        /// </summary>
        public override bool IsNotExpired(ClientSettings settings) {
            bool valid = true;
            string securityData = settings.ns("_securitydata");
            bool result;
            bool hasData = !StringUtil.Na(securityData);
            if (!hasData) {
                valid = false;
            }
            result = !base.IsNotExpired(settings) ? false : valid;
            return result;
        }
        /// <summary>
        /// OnlineTrustAuthenticator is the only connector that sets this profile apart from
        /// Crm2011Profile.
        /// </summary>
        public override IConnector CreateEntityCounter() {
            IConnector connector = new OnlineTrustAuthenticator();
            return connector;
        }
        public override IConnector CreateStringReader() {
            IConnector connector = new aHw();
            return connector;
        }
        public override IConnector CreateDateReader() {
            IConnector connector = new RetrieveEntityOperation();
            return connector;
        }
        public override IConnector CreateIdReader() {
            IConnector connector = new PagedFetchReader();
            return connector;
        }
        /// <summary>
        /// Shares its connector type with CreateIdReader, as a separate instance.
        /// </summary>
        public override IConnector CreateOrgReader() {
            IConnector connector = new PagedFetchReader();
            return connector;
        }
        public override IConnector CreateMetadataProvider() {
            IConnector connector = new anB();
            return connector;
        }
        /// <summary>
        /// Non-null here but null in OnlineWlidProfile, which otherwise returns nearly the same
        /// set.
        /// </summary>
        public override IConnector CreateOptionalHandler() {
            IConnector connector = new aCg();
            return connector;
        }
        public override IConnector CreateSchemaLoader() {
            IConnector connector = new anw();
            return connector;
        }
        public override IConnector CreateListReader() {
            IConnector connector = new anH();
            return connector;
        }
        public override IConnector CreateFormatter() {
            IConnector connector = new DeleteEntityOperation();
            return connector;
        }
        public override IConnector CreateEntityWriter() {
            IConnector connector = new aCM();
            return connector;
        }
        public override IConnector CreateFieldReader() {
            IConnector connector = new aCs();
            return connector;
        }
        public override IConnector CreateFilterBuilder() {
            IConnector connector = new aCB();
            return connector;
        }
        public override IConnector CreateAuxHandler() {
            IConnector connector = new aCY();
            return connector;
        }
        public override IConnector CreatePaging() {
            IConnector connector = new aCf();
            return connector;
        }
        public override IConnector CreateUserMapper() {
            IConnector connector = new SetStateConnector();
            return connector;
        }
        public override IConnector CreateTicketReader() {
            IConnector connector = new aHL();
            return connector;
        }
        public override IConnector CreateCacheWriter() {
            IConnector connector = new OrganizationDiscoveryConnector();
            return connector;
        }
        /// <summary>
        /// Associate and disassociate requests are dispatched through this handler under this
        /// profile.
        /// </summary>
        public override IConnector CreateSessionHandler() {
            IConnector connector = new ExecuteCrm2011Connector();
            return connector;
        }
        public OnlineProfile() {
        }
    }
}
