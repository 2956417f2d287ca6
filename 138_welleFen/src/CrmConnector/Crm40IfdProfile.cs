/*
 * Supplies connectors for the CRM4.0IFD deployment type. ExecuteCrm40Connector is the session
 * handler, and FetchXmlConnector2 and RetrieveMultipleConnector serve as readers.
 * CreateOptionalHandler, CreateAuxHandler and CreatePaging return null, so callers must test for
 * null before using them. The session check requires a stored CRM ticket besides the shared expiry
 * rule.
 */
namespace CrmConnector {
    internal sealed class Crm40IfdProfile : DeploymentProfile {
        /// <summary>
        /// A _crmticket value flagged by StringUtil.Na fails the check. The base expiry check
        /// always runs too, and both must pass.
        /// </summary>
        public override bool IsNotExpired(ClientSettings settings) {
            bool valid = true;
            string ticket = settings.ns("_crmticket");
            bool result;
            bool hasTicket = !StringUtil.Na(ticket);
            if (!hasTicket) {
                valid = false;
            }
            result = !base.IsNotExpired(settings) ? false : valid;
            return result;
        }
        /// <summary>
        /// DiscoveryTicketAuthenticator is the entity counter here; Crm40Profile uses
        /// DirectAuthenticator and otherwise returns the same connector types.
        /// </summary>
        public override IConnector CreateEntityCounter() {
            IConnector connector = new DiscoveryTicketAuthenticator();
            return connector;
        }
        public override IConnector CreateStringReader() {
            IConnector connector = new aHk();
            return connector;
        }
        public override IConnector CreateDateReader() {
            IConnector connector = new LegacyDescribeEntityOperation();
            return connector;
        }
        public override IConnector CreateIdReader() {
            IConnector connector = new FetchXmlConnector2();
            return connector;
        }
        public override IConnector CreateOrgReader() {
            IConnector connector = new RetrieveMultipleConnector();
            return connector;
        }
        public override IConnector CreateMetadataProvider() {
            IConnector connector = new ann();
            return connector;
        }
        /// <summary>
        /// No optional handler exists for this profile; null is returned on purpose and reaches the
        /// caller as is.
        /// </summary>
        public override IConnector CreateOptionalHandler() {
            IConnector connector = null;
            return connector;
        }
        public override IConnector CreateSchemaLoader() {
            IConnector connector = new ank();
            return connector;
        }
        public override IConnector CreateListReader() {
            IConnector connector = new anC();
            return connector;
        }
        public override IConnector CreateFormatter() {
            IConnector connector = new DeleteEntityWebOperation();
            return connector;
        }
        public override IConnector CreateEntityWriter() {
            IConnector connector = new aCJ();
            return connector;
        }
        public override IConnector CreateFieldReader() {
            IConnector connector = new aCx();
            return connector;
        }
        public override IConnector CreateFilterBuilder() {
            IConnector connector = new aCE();
            return connector;
        }
        public override IConnector CreateAuxHandler() {
            IConnector connector = null;
            return connector;
        }
        /// <summary>
        /// Null as well: no paging connector under this deployment type.
        /// </summary>
        public override IConnector CreatePaging() {
            IConnector connector = null;
            return connector;
        }
        public override IConnector CreateUserMapper() {
            IConnector connector = new aCu();
            return connector;
        }
        public override IConnector CreateTicketReader() {
            IConnector connector = new aHa();
            return connector;
        }
        public override IConnector CreateCacheWriter() {
            IConnector connector = new OnPremiseDiscoveryConnector();
            return connector;
        }
        /// <summary>
        /// Associate and disassociate requests dispatch through ExecuteCrm40Connector here.
        /// </summary>
        public override IConnector CreateSessionHandler() {
            IConnector connector = new ExecuteCrm40Connector();
            return connector;
        }
        public Crm40IfdProfile() {
        }
    }
}
