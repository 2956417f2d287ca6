/*
 * Supplies the connectors for the deployment types that DeploymentProfile.Create maps here,
 * CRM2011IFD and CRM2013IFD. Every factory returns a new, non-null instance on each call. The set
 * matches Crm2011Profile except for the entity counter. The session check also demands assertion
 * and proof-token data alongside the security data.
 */
namespace CrmConnector {
    internal sealed class ClaimsProfile : DeploymentProfile {
        /// <summary>
        /// Valid only when StringUtil.Na flags none of _securitydata, _assertionid and _proofToken,
        /// and the base expiry check also passes. Because of &amp;&amp;, the base check is not run
        /// at all once any of the three is missing.
        /// </summary>
        public override bool IsNotExpired(ClientSettings settings) {
            bool valid = true;
            string securityData = settings.ns("_securitydata");
            string assertionId = settings.ns("_assertionid");
            string proofToken = settings.ns("_proofToken");
            bool result;
            bool hasAll = !StringUtil.Na(securityData) && !StringUtil.Na(assertionId) && !StringUtil.Na(proofToken);
            if (!hasAll) {
                valid = false;
            }
            result = valid && base.IsNotExpired(settings);
            return result;
        }
        /// <summary>
        /// This is the one factory whose connector differs from Crm2011Profile.
        /// </summary>
        public override IConnector CreateEntityCounter() {
            IConnector connector = new aCL();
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
        /// Returns the same connector type as CreateIdReader, but as a separate instance.
        /// </summary>
        public override IConnector CreateOrgReader() {
            IConnector connector = new PagedFetchReader();
            return connector;
        }
        public override IConnector CreateMetadataProvider() {
            IConnector connector = new anB();
            return connector;
        }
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
        /// <summary>
        /// Paging, the aux handler and the optional handler are all non-null here, unlike in the
        /// two CRM 4.0 profiles.
        /// </summary>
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
        /// ExecuteCrm2011Connector is the handler that AssociateRequest and DisassociateRequest
        /// dispatch through under this profile.
        /// </summary>
        public override IConnector CreateSessionHandler() {
            IConnector connector = new ExecuteCrm2011Connector();
            return connector;
        }
        public ClaimsProfile() {
        }
    }
}
