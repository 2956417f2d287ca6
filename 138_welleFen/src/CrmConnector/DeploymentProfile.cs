/*
 * Base for the per-deployment profiles. Each subclass answers every factory with the connector
 * type its deployment uses, and may tighten the session check. Create maps a deployment type
 * string to a new profile. IsNotExpired holds the expiry rule that most overrides combine with
 * their own stored-value checks; only Crm40Profile adds nothing.
 */
using System;

namespace CrmConnector {
    internal abstract class DeploymentProfile {
        /// <summary>
        /// One factory per connector role. Implementations may return null for roles their
        /// deployment lacks.
        /// </summary>
        public abstract IConnector CreateEntityCounter();
        public abstract IConnector CreateStringReader();
        public abstract IConnector CreateDateReader();
        public abstract IConnector CreateIdReader();
        public abstract IConnector CreateOrgReader();
        public abstract IConnector CreateMetadataProvider();
        public abstract IConnector CreateOptionalHandler();
        public abstract IConnector CreateSchemaLoader();
        public abstract IConnector CreateListReader();
        public abstract IConnector CreateFormatter();
        public abstract IConnector CreateEntityWriter();
        public abstract IConnector CreateFieldReader();
        public abstract IConnector CreateFilterBuilder();
        public abstract IConnector CreateAuxHandler();
        public abstract IConnector CreatePaging();
        public abstract IConnector CreateUserMapper();
        public abstract IConnector CreateTicketReader();
        public abstract IConnector CreateCacheWriter();
        public abstract IConnector CreateSessionHandler();
        /// <summary>
        /// A session counts as valid only if _expiredtime is set and the time from aMw.S() does not
        /// sort after it. Both use the yyyy-MM-dd'T'HH:mm:ss plus Z layout, where text order
        /// follows time order; the stored value must use that layout too.
        /// </summary>
        public virtual bool IsNotExpired(ClientSettings settings) {
            bool valid = true;
            string expiry = settings.ns("_expiredtime");
            string now = aMw.S().i("yyyy-MM-dd'T'HH:mm:ss") + "Z";
            bool result;
            // A now value equal to the expiry still counts as valid, because only a strictly
            // greater now fails.
            bool ok = !StringUtil.Na(expiry) && !(now.CompareTo(expiry) > 0);
            if (!ok) {
                valid = false;
            }
            result = valid;
            return result;
        }
        /// <summary>
        /// Checks names in a fixed order and stops at the first one NameMatcher.J accepts. CRM2013
        /// and CRM2011 give Crm2011Profile; the two IFD names give ClaimsProfile;
        /// CRMOnlineOffice365 and CRMOnline give OnlineProfile; CRMOnlineWLID gives
        /// OnlineWlidProfile.
        /// </summary>
        public static DeploymentProfile Create(string deploymentType) {
            DeploymentProfile profile = null;
            DeploymentProfile result;
            bool noMatch = !NameMatcher.J(deploymentType, "CRM4.0IFD");
            if (!noMatch) {
                profile = new Crm40IfdProfile();
            }
            else {
                noMatch = !NameMatcher.J(deploymentType, "CRM4.0");
                if (!noMatch) {
                    profile = new Crm40Profile();
                }
                else {
                    noMatch = !NameMatcher.J(deploymentType, "CRM2013");
                    if (!noMatch) {
                        profile = new Crm2011Profile();
                    }
                    else {
                        noMatch = !NameMatcher.J(deploymentType, "CRM2011");
                        if (!noMatch) {
                            profile = new Crm2011Profile();
                        }
                        else {
                            noMatch = !NameMatcher.J(deploymentType, "CRM2011IFD");
                            if (!noMatch) {
                                profile = new ClaimsProfile();
                            }
                            else {
                                noMatch = !NameMatcher.J(deploymentType, "CRM2013IFD");
                                if (!noMatch) {
                                    profile = new ClaimsProfile();
                                }
                                else {
                                    noMatch = !NameMatcher.J(deploymentType, "CRMOnlineOffice365");
                                    if (!noMatch) {
                                        profile = new OnlineProfile();
                                    }
                                    else {
                                        noMatch = !NameMatcher.J(deploymentType, "CRMOnline");
                                        if (!noMatch) {
                                            profile = new OnlineProfile();
                                        }
                                        else {
                                            noMatch = !NameMatcher.J(deploymentType, "CRMOnlineWLID");
                                            if (!noMatch) {
                                                profile = new OnlineWlidProfile();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Remains null when no name matched, so an unknown deployment type yields null.
            result = profile;
            return result;
        }
        protected DeploymentProfile() {
        }
    }
}
