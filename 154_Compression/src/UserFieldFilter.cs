/*
 * Hides some user properties from the generated schema unless the current operation is
 * fetchadditionaluserfields.
 */
namespace Compression {
    internal class UserFieldFilter : ODataSchemaBuilder, IRequestPart {
        /// <summary>
        /// With operationname fetchadditionaluserfields every property is available; otherwise a
        /// property is unavailable if its name is in unsupportedUserFields or starts with
        /// mailboxSettings or signInActivity, so birthday is hidden from ordinary queries.
        /// </summary>
        protected internal virtual bool IsFieldAvailable(EdmPropertyInfo p) {
            bool available = true;
            bool allowed = StringUtil.EqualsIgnoreCase(Parameters.Get("operationname"), "fetchadditionaluserfields") || !StringUtil.ArrayContains(unsupportedUserFields, p.name, true) && !StringUtil.StartsWith(p.name, "mailboxSettings", true) && !StringUtil.StartsWith(p.name, "signInActivity", true);
            if (!allowed) {
                available = false;
            }
            return available;
        }

        public string GetEmptyValue() {
            return "";
        }

        protected internal bool fieldsFiltered = false;

        /// <summary>
        /// Names listed here are left out of ordinary schema output but stay available to
        /// fetchadditionaluserfields.
        /// </summary>
        protected internal static string[] unsupportedUserFields = new string[] { "interests", "pastProjects", "responsibilities", "schools", "skills", "aboutMe", "birthday", "deviceEnrollmentLimit", "mailboxSettings", "mySite", "preferredName", "hireDate", "ageGroup", "assignedPlans", "consentProvidedForMinor", "creationType", "customSecurityAttributes", "externalUserState", "externalUserStateChangeDateTime", "faxNumber", "legalAgeGroupClassification", "licenseAssignmentStates", "passwordPolicies", "passwordProfile", "preferredDataLocation", "provisionedPlans", "proxyAddresses", "showInAddressList", "signInSessionsValidFromDateTime", "usageLocation" };
    }
}
